using System;
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace CrossProduct.Common.DataSets
{
    /// <summary>
    /// A typed row: each public property of a subclass is the column of that name.
    /// </summary>
    public abstract class TypedRow : DataRow
    {
        protected TypedRow(DataRowBuilder builder) : base(builder) { }

        protected T Get<T>([CallerMemberName] string column = null)
        {
            return (T)this[column];
        }

        protected void Set(object value, [CallerMemberName] string column = null)
        {
            this[column] = value;
        }
    }

    /// <summary>
    /// A typed table whose columns are the properties of its row type.
    /// </summary>
    public abstract class TypedTable<TRow> : DataTable where TRow : TypedRow
    {
        private readonly Func<DataRowBuilder, TRow> newRow;

        protected TypedTable(string name, Func<DataRowBuilder, TRow> newRow) : base(name)
        {
            this.newRow = newRow;
            foreach (PropertyInfo column in typeof(TRow).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                Columns.Add(column.Name, column.PropertyType);
            }
        }

        protected override Type GetRowType()
        {
            return typeof(TRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return newRow(builder);
        }
    }
}

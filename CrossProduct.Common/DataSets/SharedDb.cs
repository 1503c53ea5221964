/*
 * Defines the shared DataSet of two typed tables: per-library settings, and mappings from a value
 * to its code filed by library and product. Smacker reads MaxLength from the first settings row
 * only. CAdvantage holds one instance and filters both tables into fresh copies for Smacker.
 */
using System.Data;

namespace CrossProduct.Common.DataSets
{
    /// <summary>
    /// The data shared by every practice: the code mapping settings of each library, and the
    /// mappings made, each from a value to its shorter code.
    /// </summary>
    public class SharedDb : DataSet
    {
        public SharedDb()
        {
            Tables.Add(HL7SmackSettings);
            Tables.Add(HL7Smack);
        }

        public HL7SmackSettingsDataTable HL7SmackSettings { get; } = new HL7SmackSettingsDataTable();
        public HL7SmackDataTable HL7Smack { get; } = new HL7SmackDataTable();

        public class HL7SmackSettingsDataTable : TypedTable<HL7SmackSettingsRow>
        {
            public HL7SmackSettingsDataTable() : base("HL7SmackSettings", builder => new HL7SmackSettingsRow(builder)) { }

            public HL7SmackSettingsRow AddHL7SmackSettingsRow(string library, int maxLength)
            {
                // Rows.Add takes values in column order, which is the order in which TypedTable
                // added the row's properties, so the arguments must come as Library then
                // MaxLength. The returned row is typed because NewRow builds it through the
                // table's factory.
                return (HL7SmackSettingsRow)Rows.Add(library, maxLength);
            }
        }

        public class HL7SmackDataTable : TypedTable<HL7SmackRow>
        {
            public HL7SmackDataTable() : base("HL7Smack", builder => new HL7SmackRow(builder)) { }

            public HL7SmackRow AddHL7SmackRow(string library, string product, string value, string smackValue)
            {
                // The arguments map to Library, Product, Value and SmackValue in that order;
                // swapping value and smackValue would store the mapping reversed without any
                // error.
                return (HL7SmackRow)Rows.Add(library, product, value, smackValue);
            }
        }

        public class HL7SmackSettingsRow : TypedRow
        {
            internal HL7SmackSettingsRow(DataRowBuilder builder) : base(builder) { }

            public string Library { get => Get<string>(); set => Set(value); }
            public int MaxLength { get => Get<int>(); set => Set(value); }
        }

        public class HL7SmackRow : TypedRow
        {
            internal HL7SmackRow(DataRowBuilder builder) : base(builder) { }

            public string Library { get => Get<string>(); set => Set(value); }
            public string Product { get => Get<string>(); set => Set(value); }
            public string Value { get => Get<string>(); set => Set(value); }
            public string SmackValue { get => Get<string>(); set => Set(value); }
        }
    }
}

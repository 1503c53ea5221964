/*
 * Defines the typed DataSet that carries one patient's HL7 data: a patient table plus provider,
 * insurer and guarantor tables. Each table is a TypedTable whose columns come from the properties
 * of its row class. The constructor registers the four tables, so the set and each table property
 * share the same instances. A filler gets a detached row from a table's NewXRow, sets its columns
 * through the row properties, and then adds it to Rows, using the AddXRow helper where one exists
 * and Rows.Add otherwise.
 */
using System;
using System.Data;

namespace CrossProduct.Common.DataSets
{
    /// <summary>
    /// One patient as the HL7 interface sends it: the patient, the case's providers and insurers,
    /// and the guarantor.
    /// </summary>
    public class Patient : DataSet
    {
        /// <summary>
        /// The property initializers below run before this body, so each table already exists when
        /// it is added. The four names differ, as Tables.Add requires: a second table of the same
        /// name in the set throws DuplicateNameException.
        /// </summary>
        public Patient()
        {
            // Tables are added in this order, so Tables[0] is PatientTbl and Tables[3] is
            // GuarantorTbl.
            Tables.Add(PatientTbl);
            Tables.Add(ProviderTbl);
            Tables.Add(InsuranceTbl);
            Tables.Add(GuarantorTbl);
        }

        /// <summary>
        /// Get-only, so code holding the set always sees the same table that was added to Tables,
        /// and no table can be swapped for another after construction.
        /// </summary>
        public PatientTblDataTable PatientTbl { get; } = new PatientTblDataTable();
        public ProviderTblDataTable ProviderTbl { get; } = new ProviderTblDataTable();
        public InsuranceTblDataTable InsuranceTbl { get; } = new InsuranceTblDataTable();
        public GuarantorTblDataTable GuarantorTbl { get; } = new GuarantorTblDataTable();

        /// <summary>
        /// The name PatientTbl becomes the DataTable's TableName. The lambda is how NewRow produces
        /// a PatientTblRow rather than a plain DataRow, which lets the casts here and in the
        /// example succeed.
        /// </summary>
        public class PatientTblDataTable : TypedTable<PatientTblRow>
        {
            public PatientTblDataTable() : base("PatientTbl", builder => new PatientTblRow(builder)) { }

            public PatientTblRow NewPatientTblRow()
            {
                // NewRow goes through TypedTable's NewRowFromBuilder, so this cast cannot fail.
                // The row is detached and its columns hold DBNull until set. This table has no add
                // helper, so the row joins it only through Rows.Add.
                return (PatientTblRow)NewRow();
            }
        }

        public class ProviderTblDataTable : TypedTable<ProviderTblRow>
        {
            public ProviderTblDataTable() : base("ProviderTbl", builder => new ProviderTblRow(builder)) { }

            public ProviderTblRow NewProviderTblRow()
            {
                return (ProviderTblRow)NewRow();
            }

            public void AddProviderTblRow(ProviderTblRow row)
            {
                // Rows.Add throws ArgumentException if the row already belongs to this or another
                // table, so each new row is added exactly once.
                Rows.Add(row);
            }
        }

        public class InsuranceTblDataTable : TypedTable<InsuranceTblRow>
        {
            public InsuranceTblDataTable() : base("InsuranceTbl", builder => new InsuranceTblRow(builder)) { }

            public InsuranceTblRow NewInsuranceTblRow()
            {
                return (InsuranceTblRow)NewRow();
            }

            public void AddInsuranceTblRow(InsuranceTblRow row)
            {
                // As with AddProviderTblRow, adding a row twice, or adding a row from another
                // table, throws.
                Rows.Add(row);
            }
        }

        public class GuarantorTblDataTable : TypedTable<GuarantorTblRow>
        {
            public GuarantorTblDataTable() : base("GuarantorTbl", builder => new GuarantorTblRow(builder)) { }

            /// <summary>
            /// Like PatientTbl, this table has no add helper: the caller must put the returned row
            /// into Rows, or it never becomes part of the set.
            /// </summary>
            public GuarantorTblRow NewGuarantorTblRow()
            {
                return (GuarantorTblRow)NewRow();
            }
        }

        /// <summary>
        /// Each property reads and writes the column of its own name, because Get and Set take the
        /// caller's member name; renaming a property renames its column. A column never set holds
        /// DBNull, and reading it throws InvalidCastException, since DBNull cannot be cast to
        /// string, DateTime or int. Every column that is read back must therefore be set first.
        /// </summary>
        public class PatientTblRow : TypedRow
        {
            /// <summary>
            /// The constructor is internal, and a DataRowBuilder comes only from a DataTable, so
            /// these rows can be made only through the table's NewRow.
            /// </summary>
            internal PatientTblRow(DataRowBuilder builder) : base(builder) { }

            public string PatientID { get => Get<string>(); set => Set(value); }
            public string Last_Name { get => Get<string>(); set => Set(value); }
            public string First_Name { get => Get<string>(); set => Set(value); }
            public string Middle_Initial { get => Get<string>(); set => Set(value); }
            public string Address_1 { get => Get<string>(); set => Set(value); }
            public string Address_2 { get => Get<string>(); set => Set(value); }
            public string City { get => Get<string>(); set => Set(value); }
            public string State { get => Get<string>(); set => Set(value); }
            public string Zip_Code { get => Get<string>(); set => Set(value); }
            public string Home_Phone { get => Get<string>(); set => Set(value); }
            public string Work_Phone { get => Get<string>(); set => Set(value); }
            public string Cell_Phone { get => Get<string>(); set => Set(value); }
            public string Email { get => Get<string>(); set => Set(value); }
            /// <summary>
            /// DateTime and int columns cannot take null. An unknown date must either be given some
            /// DateTime value or be left unset and never read.
            /// </summary>
            public DateTime Birth_Date { get => Get<DateTime>(); set => Set(value); }
            public DateTime Death_Date { get => Get<DateTime>(); set => Set(value); }
            public int Marital_Status { get => Get<int>(); set => Set(value); }
            public string Sex { get => Get<string>(); set => Set(value); }
            public string Social_Security { get => Get<string>(); set => Set(value); }
            public string Patient_Code { get => Get<string>(); set => Set(value); }
            public int CaseID { get => Get<int>(); set => Set(value); }
            public string Attending_Provider { get => Get<string>(); set => Set(value); }
            public string Referring_Provider { get => Get<string>(); set => Set(value); }
            public string Guarantor { get => Get<string>(); set => Set(value); }
            public string Primary_Insurance { get => Get<string>(); set => Set(value); }
            public string Secondary_Insurance { get => Get<string>(); set => Set(value); }
            public string Tertiary_Insurance { get => Get<string>(); set => Set(value); }
            public string Primary_Insurance_PolicyHolder_Name { get => Get<string>(); set => Set(value); }
            public string Primary_Insurance_Relation { get => Get<string>(); set => Set(value); }
            public string Secondary_Insurance_PolicyHolder_Name { get => Get<string>(); set => Set(value); }
            public string Secondary_Insurance_Relation { get => Get<string>(); set => Set(value); }
            public string Tertiary_Insurance_PolicyHolder_Name { get => Get<string>(); set => Set(value); }
            public string Tertiary_Insurance_Relation { get => Get<string>(); set => Set(value); }
        }

        /// <summary>
        /// Column names here run together (Address1, HomePhone), while the other rows use
        /// underscores (Address_1, Home_Phone), so code that copies between tables must use each
        /// row's own names.
        /// </summary>
        public class ProviderTblRow : TypedRow
        {
            internal ProviderTblRow(DataRowBuilder builder) : base(builder) { }

            public string ProviderID { get => Get<string>(); set => Set(value); }
            public string Last_Name { get => Get<string>(); set => Set(value); }
            public string First_Name { get => Get<string>(); set => Set(value); }
            public string Middle_Initial { get => Get<string>(); set => Set(value); }
            public string Credentials { get => Get<string>(); set => Set(value); }
            public string Address1 { get => Get<string>(); set => Set(value); }
            public string Address2 { get => Get<string>(); set => Set(value); }
            public string City { get => Get<string>(); set => Set(value); }
            public string State { get => Get<string>(); set => Set(value); }
            public string Zip { get => Get<string>(); set => Set(value); }
            public string HomePhone { get => Get<string>(); set => Set(value); }
            public string WorkPhone { get => Get<string>(); set => Set(value); }
            public string CellPhone { get => Get<string>(); set => Set(value); }
            public string FaxNumber { get => Get<string>(); set => Set(value); }
            public string Email { get => Get<string>(); set => Set(value); }
        }

        /// <summary>
        /// The example prints every row of InsuranceTbl, so any number of insurers may be added,
        /// unlike PatientTbl, where only the first row is read.
        /// </summary>
        public class InsuranceTblRow : TypedRow
        {
            internal InsuranceTblRow(DataRowBuilder builder) : base(builder) { }

            public string Code { get => Get<string>(); set => Set(value); }
            public string Name { get => Get<string>(); set => Set(value); }
            public string Address_1 { get => Get<string>(); set => Set(value); }
            public string Address_2 { get => Get<string>(); set => Set(value); }
            public string City { get => Get<string>(); set => Set(value); }
            public string State { get => Get<string>(); set => Set(value); }
            public string Zip_Code { get => Get<string>(); set => Set(value); }
            public string Phone { get => Get<string>(); set => Set(value); }
            public string Contact { get => Get<string>(); set => Set(value); }
            public string PlanID { get => Get<string>(); set => Set(value); }
            public string Policy_Number { get => Get<string>(); set => Set(value); }
            public string Group_Number { get => Get<string>(); set => Set(value); }
            public string Group_Name { get => Get<string>(); set => Set(value); }
            /// <summary>
            /// Both plan dates are non-nullable DateTime columns that the example formats as
            /// yyyy-MM-dd, so both must be set on every insurer row.
            /// </summary>
            public DateTime Plan_Effective_Date { get => Get<DateTime>(); set => Set(value); }
            public DateTime Plan_Expiration_Date { get => Get<DateTime>(); set => Set(value); }
            public string Insured_Last_Name { get => Get<string>(); set => Set(value); }
            public string Insured_First_Name { get => Get<string>(); set => Set(value); }
            public string Insured_Middle_Initital { get => Get<string>(); set => Set(value); }
            public string Insured_Sex { get => Get<string>(); set => Set(value); }
            public DateTime Insured_Birth_Date { get => Get<DateTime>(); set => Set(value); }
            public string Insured_Address_1 { get => Get<string>(); set => Set(value); }
            public string Insured_Address_2 { get => Get<string>(); set => Set(value); }
            public string Insured_City { get => Get<string>(); set => Set(value); }
            public string Insured_State { get => Get<string>(); set => Set(value); }
            public string Insured_Zip_Code { get => Get<string>(); set => Set(value); }
        }

        public class GuarantorTblRow : TypedRow
        {
            internal GuarantorTblRow(DataRowBuilder builder) : base(builder) { }

            public string GuarantorID { get => Get<string>(); set => Set(value); }
            public string Last_Name { get => Get<string>(); set => Set(value); }
            public string First_Name { get => Get<string>(); set => Set(value); }
            public string Middle_Initial { get => Get<string>(); set => Set(value); }
            public string Address_1 { get => Get<string>(); set => Set(value); }
            public string Address_2 { get => Get<string>(); set => Set(value); }
            public string City { get => Get<string>(); set => Set(value); }
            public string State { get => Get<string>(); set => Set(value); }
            public string Zip_Code { get => Get<string>(); set => Set(value); }
            public string Home_Phone { get => Get<string>(); set => Set(value); }
            public string Work_Phone { get => Get<string>(); set => Set(value); }
            public DateTime Birth_Date { get => Get<DateTime>(); set => Set(value); }
            public string Sex { get => Get<string>(); set => Set(value); }
            public string Social_Security { get => Get<string>(); set => Set(value); }
        }
    }
}

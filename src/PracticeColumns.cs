/*
 * Declares four enums naming the columns read from the patient, case, insurer and provider tables.
 * Each member's numeric value is its reader index. Utils.BuildColumnList turns the names into a
 * SELECT list, for example Chart_Number into [Chart Number], so one enum fixes both the query text
 * and the index each column is read at.
 */
namespace HL7.DataLayer.AdvantageDL
{
    // The columns of the practice program's tables that are read, in the order of the readers'
    // indexes; each name is the column's with its spaces as underscores.

    public enum PatientColumns
    {
        /// <summary>
        /// Values run from 0 here to 17 at EMail; inserting or moving a member shifts every later
        /// index and the query column it points to.
        /// </summary>
        Chart_Number,
        Last_Name,
        First_Name,
        Middle_Initial,
        Street_1,
        Street_2,
        City,
        State,
        Zip_Code,
        Phone_1,
        Work_Phone,
        Social_Security_Number,
        Patient_Type,
        Sex,
        Date_of_Birth,
        Employer,
        Cell_Phone,
        EMail
    }

    public enum CaseColumns
    {
        Chart_Number,
        Case_Number,
        Guarantor,
        Insurance_Carrier_1,
        Insurance_Carrier_2,
        Insurance_Carrier_3,
        Policy_Number_1,
        Policy_Number_2,
        Policy_Number_3,
        Policy_1_Start_Date,
        Policy_2_Start_Date,
        Policy_3_Start_Date,
        Policy_1_End_Date,
        Policy_2_End_Date,
        Policy_3_End_Date,
        Group_Number_1,
        Group_Number_2,
        Group_Number_3,
        /// <summary>
        /// Date_Modified is index 18, between the group numbers and the providers.
        /// </summary>
        Date_Modified,
        Referring_Provider,
        Assigned_Provider,
        Insured_1,
        Insured_Relationship_1,
        Insured_2,
        Insured_Relationship_2,
        Insured_3,
        Insured_Relationship_3
    }

    public enum InsuranceColumns
    {
        Name,
        Street_1,
        Street_2,
        City,
        State,
        Zip_Code,
        Phone,
        Contact
    }

    public enum ProviderColumns
    {
        Last_Name,
        First_Name,
        Middle_Initial,
        Credentials,
        Street_1,
        Street_2,
        City,
        State,
        Zip_Code,
        Office_Phone,
        Home_Phone,
        Fax,
        Cell_Phone,
        EMail
    }
}

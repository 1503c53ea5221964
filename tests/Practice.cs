/*
 * Builds a throwaway practice database for the data layer tests and runs raw SQL against it.
 * Create writes a GUID-named SQLite file in the temp folder and fills it with the schema script
 * and the Rows fixture. It then points the shared CPatientDemographics at that file with the given
 * parent, so a test must call Create before using that instance. Run opens a new connection for
 * each call and closes it afterwards.
 */
using System;
using System.IO;
using Advantage.Data.Provider;
using HL7.DataLayer.AdvantageDL;
using Xunit;

// CPatientDemographics is one instance, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HL7.DataLayer.AdvantageDL.Tests
{
    /// <summary>
    /// A new practice database from stubs/PracticeTables.sql and a few rows, set up in
    /// CPatientDemographics as the host does it.
    /// </summary>
    static class Practice
    {
        /// <summary>
        /// DOEJO000 has three cases: case 1 filled in full, and cases 2 and 3 with only a Date
        /// Modified and provider SMITHK. Phone numbers come in mixed formats so tests can check
        /// their normalised form, and MWOPT starts with Case Default 0.
        /// </summary>
        const string Rows = @"
INSERT INTO MWPAT VALUES ('DOEJO000', 'Doe', 'John', 'Q', '1 Main St', 'Apt 2', 'Springfield', 'IL', '62701',
  '217-555-1234', '(217) 555 9876', '123-45-6789', '', 'Male', '1970-01-02', '', '5551234', 'john@example.com');
INSERT INTO MWPAT VALUES ('ROEJA000', 'Roe', 'Jane', 'A', '9 Elm St', '', 'Shelbyville', 'IL', '62565',
  '2175550000', 'ext 12', '', '', 'Female', '1972-03-04', '', '', '');
INSERT INTO MWCAS VALUES ('DOEJO000', 1, 'ROEJA000', 'A', 'A', 'B', 'POL1', 'POL2', 'POL3',
  '2024-01-01', '2024-01-02', '2024-01-03', '2024-12-31', '2025-12-31', '2026-12-31', 'GRP1', 'GRP2', 'GRP3',
  '2024-05-01', 'R1', 'SMITHJ', 'DOEJO000', 'Self', 'ROEJA000', 'Spouse', 'NOBODY', 'Other');
INSERT INTO MWCAS ([Chart Number], [Case Number], [Date Modified], [Assigned Provider])
  VALUES ('DOEJO000', 2, '2024-06-01', 'SMITHK'), ('DOEJO000', 3, '2024-01-01', 'SMITHK');
INSERT INTO MWINS VALUES ('A', 'Acme Health', 'PO Box 1', '', 'Chicago', 'IL', '60601', '312.555.0100', 'Pat Payer');
INSERT INTO MWINS VALUES ('B', 'Best Care', '2 Oak Ave', '', 'Peoria', 'IL', '61602', '', '');
INSERT INTO MWPHY VALUES ('SMITHJ', 'Smith', 'John', 'J', 'MD', '5 Clinic Rd', 'Suite 1', 'Springfield', 'IL',
  '62701', '2175551000', '2175552000', '2175553000', '2175554000', 'jsmith@example.com');
INSERT INTO MWPHY ([Code], [Last Name], [First Name]) VALUES ('SMITHK', 'Smith', 'Kate');
INSERT INTO MWRPH ([Code], [Last Name], [First Name], [Credentials]) VALUES ('R1', 'Jones', 'Rita', 'DO');
INSERT INTO MWOPT VALUES (0);";

        /// <returns>the database's ADS connection string</returns>
        public static string Create(CAdvantage parent)
        {
            // TableType only mirrors an ADS connection string; the stub uses just the quoted Data
            // Source.
            string connection = "Data Source = \"" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db") + "\"; TableType = ADT";
            // PracticeTables.sql is read relative to the current working directory.
            Run(connection, File.ReadAllText("PracticeTables.sql") + Rows);
            CPatientDemographics pdem = CPatientDemographics.GetPDem();
            pdem.SetConnection(connection);
            pdem.Parent = parent;
            return connection;
        }

        public static object Run(string connection, string sql)
        {
            AdsCommand command = new AdsCommand(sql, new AdsConnection(connection));
            command.Connection.Open();
            try
            {
                // The tests rely on one command running a whole multi-statement script, and they
                // compare the value returned here for their SELECTs.
                return command.ExecuteScalar();
            }
            finally
            {
                // Closing in the finally releases the file even when the SQL fails.
                command.Connection.Close();
            }
        }
    }
}

/*
 * Tests AdsCreateTables against SQLite files in a new temporary folder for each test, reading
 * results back with raw SQL. They check that a repeated call keeps existing rows and indexes, that
 * a single version row holds this assembly's major and minor version, that logging leaves out the
 * password, and that an unreachable file throws.
 */
using System;
using System.IO;
using CrossProduct.Common;
using Xunit;

namespace HL7.DataLayer.AdvantageDL.Tests
{
    public class HL7TablesTests
    {
        // The folder's name holds a semicolon, which splits an unquoted Data Source.
        readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ";hl7")).FullName;

        CLoginInfo Login()
        {
            // Server is the database file path handed to AdsCreateTables, and Query reads the same
            // file back; User and Pass stay empty because the connection stub ignores them.
            return new CLoginInfo { User = "", Pass = "", Server = Path.Combine(folder, "practice.db"), ServerType = "ADS_LOCAL_SERVER" };
        }

        object Query(string sql)
        {
            // Quoting the path keeps the semicolon in the folder name inside the Data Source value
            // when the connection string is parsed.
            return Practice.Run("Data Source = \"" + Login().Server + "\"", sql);
        }

        [Fact]
        public void CreateHL7TablesMakesTheTablesWithIndexesAndKeepsThemOnASecondCall()
        {
            new AdsCreateTables().CreateHL7Tables(Login());
            Query("INSERT INTO HL7Trigger (ID) VALUES (1); INSERT INTO HL7Messages (ID) VALUES (1); INSERT INTO HL7MessageData (ID) VALUES (1)");

            new AdsCreateTables().CreateHL7Tables(Login());

            // Each table got one row before the second call, so a sum of 3 shows the repeated call
            // dropped nothing.
            Assert.Equal(3, Query("SELECT (SELECT COUNT(*) FROM HL7Trigger) + (SELECT COUNT(*) FROM HL7Messages) + (SELECT COUNT(*) FROM HL7MessageData)"));
            // Counts indexes whose SQL ends in "(ID)", and one per HL7 table is expected, so a
            // repeat that added another index would fail here.
            Assert.Equal(3, Query("SELECT COUNT(*) FROM sqlite_master WHERE type = 'index' AND sql LIKE '%(ID)'"));
        }

        [Fact]
        public void CreateSharedHL7TablesMakesTheTablesAndKeepsOneVersionRow()
        {
            Version version = typeof(AdsCreateTables).Assembly.GetName().Version;
            string expected = version.Major + "." + version.Minor;

            new AdsCreateTables().CreateSharedHL7Tables(Login());
            Assert.Equal(0, Query("SELECT (SELECT COUNT(*) FROM HL7Connections) + (SELECT COUNT(*) FROM HL7Activity)"));
            Assert.Equal(expected, Query("SELECT MajorVersion || '.' || MinorVersion FROM HL7Version"));

            new AdsCreateTables().CreateSharedHL7Tables(Login());
            Assert.Equal(1, Query("SELECT COUNT(*) FROM HL7Version"));

            // Changing the stored version shows that a later call rewrites the row, not only fills
            // an empty table.
            Query("UPDATE HL7Version SET MajorVersion = '99'");
            new AdsCreateTables().CreateSharedHL7Tables(Login());
            Assert.Equal(expected, Query("SELECT MajorVersion || '.' || MinorVersion FROM HL7Version"));
        }

        [Fact]
        public void CreateHL7TablesLogsItsEventsWithoutThePassword()
        {
            CLoginInfo login = Login();
            login.Pass = "s3cret";
            // Deleting the log first means the read below sees only this call's entries.
            File.Delete(Resource.HL7EventLog);
            // LogEvents sits on a shared settings object, so the finally turns it off again even
            // when creation throws.
            ApplicationSettings.appSettings().LogEvents = true;
            try
            {
                new AdsCreateTables().CreateHL7Tables(login);
            }
            finally
            {
                ApplicationSettings.appSettings().LogEvents = false;
            }
            string log = File.ReadAllText(Resource.HL7EventLog);
            Assert.Contains(login.Server, log);
            Assert.DoesNotContain("s3cret", log);
        }

        [Fact]
        public void CreateHL7TablesInAMissingFolderThrows()
        {
            CLoginInfo login = Login();
            // The missing subfolder is never created, so the file cannot be opened and the call
            // must fail with HL7DBException.
            login.Server = Path.Combine(folder, "missing", "practice.db");
            Assert.Throws<HL7DBException>(() => new AdsCreateTables().CreateHL7Tables(login));
        }
    }
}

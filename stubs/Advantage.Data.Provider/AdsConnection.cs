// Stand-in for the Advantage Database Server data provider's connection, written for this project:
// the ADS connection string's Data Source names one SQLite file, which Microsoft.Data.Sqlite opens.
// User ID, Password, TableType and ServerType are accepted and not used.
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace Advantage.Data.Provider
{
    public class AdsConnection
    {
        public AdsConnection(string connectionString)
        {
            ConnectionString = connectionString;
            DbConnectionStringBuilder ads = new DbConnectionStringBuilder { ConnectionString = connectionString };
            Sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = (string)ads["Data Source"] }.ToString());
        }

        public string ConnectionString { get; }

        public ConnectionState State => Sqlite.State;

        internal SqliteConnection Sqlite { get; }

        public void Open() => AdsException.Wrap(() => { Sqlite.Open(); return true; });

        public void Close() => Sqlite.Close();

        public void Dispose() => Sqlite.Dispose();

        public string[] GetTableNames()
        {
            List<string> names = new List<string>();
            AdsDataReader reader = new AdsCommand("SELECT name FROM sqlite_master WHERE type = 'table'", this).ExecuteReader();
            while (reader.Read())
                names.Add(reader.GetString(0));
            reader.Close();
            return names.ToArray();
        }
    }
}

// Stand-in for the Advantage Database Server data provider's command, parameters and reader,
// written for this project: the SQL runs on SQLite. `?` markers take the parameters in list order,
// EXECUTE PROCEDURE sp_CreateIndex becomes CREATE INDEX IF NOT EXISTS, and an integer that
// ExecuteScalar gives comes back as Int32, as an ADS Integer does.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Advantage.Data.Provider
{
    public class AdsCommand
    {
        /// <summary>
        /// Only the table, tag and expression arguments are kept. The file name and everything
        /// after the expression, such as the condition and options that sp_CreateIndex takes, are
        /// dropped, so a conditional or unique index is made here as a plain one, unlike Advantage,
        /// which applies them.
        /// </summary>
        private static readonly Regex CreateIndex = new Regex(
            @"EXECUTE\s+PROCEDURE\s+sp_CreateIndex\s*\(\s*'([^']*)'\s*,\s*'[^']*'\s*,\s*'([^']*)'\s*,\s*'([^']*)'[^)]*\)",
            RegexOptions.IgnoreCase);

        private SqliteCommand command;

        public AdsCommand() { }

        public AdsCommand(string commandText, AdsConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        public AdsConnection Connection { get; set; }

        public AdsParameterCollection Parameters { get; } = new AdsParameterCollection();

        public DbParameter CreateParameter() => new SqliteParameter();

        public int ExecuteNonQuery() => AdsException.Wrap(() => Prepare().ExecuteNonQuery());

        public AdsDataReader ExecuteReader() => new AdsDataReader(AdsException.Wrap(() => Prepare().ExecuteReader()));

        public object ExecuteScalar()
        {
            object value = AdsException.Wrap(() => Prepare().ExecuteScalar());
            return value is long integer ? (int)integer : value;
        }

        public void Dispose() => command?.Dispose();

        private SqliteCommand Prepare()
        {
            // Each `?` outside quotes and brackets becomes @p0, @p1, ... in turn.
            StringBuilder sql = new StringBuilder();
            char closing = '\0';
            int marker = 0;
            foreach (char c in CreateIndex.Replace(CommandText, "CREATE INDEX IF NOT EXISTS [${1}_${2}] ON [${1}] (${3})"))
            {
                if (closing != '\0')
                    closing = c == closing ? '\0' : closing;
                else if (c == '\'' || c == '"')
                    closing = c;
                else if (c == '[')
                    closing = ']';
                else if (c == '?')
                {
                    sql.Append("@p").Append(marker++);
                    continue;
                }
                sql.Append(c);
            }
            command = Connection.Sqlite.CreateCommand();
            command.CommandText = sql.ToString();
            for (int i = 0; i < Parameters.Count; i++)
                command.Parameters.AddWithValue("@p" + i, Parameters[i].Value ?? DBNull.Value);
            return command;
        }
    }

    public class AdsParameterCollection : List<DbParameter>
    {
        public void Add(int position, object value) => Insert(position, new SqliteParameter { Value = value });
    }

    public class AdsDataReader
    {
        private readonly SqliteDataReader reader;

        internal AdsDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public bool Read() => AdsException.Wrap(reader.Read);

        public void Close() => reader.Close();

        public bool IsDBNull(int i) => reader.IsDBNull(i);

        public string GetString(int i) => reader.GetString(i);

        public int GetInt32(int i) => reader.GetInt32(i);

        public DateTime GetDateTime(int i) => reader.GetDateTime(i);
    }
}

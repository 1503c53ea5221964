/*
 * Creates the Advantage database tables and index files used for HL7 message handling, and records
 * the assembly version in the database. Each public method first opens a connection only to read
 * the existing table names, then closes it. It then runs embedded SQL scripts through RunScripts,
 * which reopens and closes that same connection around each statement. Table scripts run only for
 * tables missing from the catalog, while an index is built whenever its .adi file is missing from
 * the data source's folder. CreateSharedHL7Tables ends with SetVersion, which inserts or updates
 * the version row so it matches the executing assembly's major and minor numbers.
 */
using System;
using System.IO;

using CrossProduct.Common;
using Advantage.Data.Provider;
using CrossProduct.Common.Logging;
using CrossProduct.Common.Utilities;

namespace HL7.DataLayer.AdvantageDL
{
    public class AdsCreateTables
    {
        /// <summary>
        /// The logging properties are set through the type name, so they are static: building any
        /// instance redirects later logging in the process to the HL7 log files.
        /// </summary>
        public AdsCreateTables()
        {
            CrossProductLogging.ErrorLogFile = Resource.HL7ErrorLog;
            CrossProductLogging.MessageLogFile = Resource.HL7MessageLog;
            CrossProductLogging.EventLogFile = Resource.HL7EventLog;
            CrossProductLogging.ErrorLogViewFile = Resource.HL7ErrorLogView;
            CrossProductLogging.ErrorLogFileArchive = Resource.HL7ErrorLogArchive;
        }

        /// <summary>
        /// Builds the practice-level HL7 tables and their ID indexes. Failures while reading the
        /// catalog become HL7DBException, AdsException failures in each table step are only logged,
        /// and any other failure is rethrown as HL7DBException.
        /// </summary>
        public void CreateHL7Tables(CLoginInfo Info)
        {
            string aUsername = Info.User;
            string aPassword = Info.Pass;
            string aServer = Info.Server;
            string aServerType = Info.ServerType;

            // Both flags start true and are cleared only when the catalog lists the table, so an
            // empty catalog leads to creating both tables.
            bool createMessageTable = true, createMessageDataTable = true;

            string ConnectionString = String.Format("Data Source = \"{0}\"; User ID = \"{1}\"; Password = \"{2}\"; TableType = ADT; ServerType = {3}", aServer, aUsername, aPassword, aServerType);
            AdsConnection connection = new AdsConnection(ConnectionString);
            try
            {
                connection.Open();
                // Names are matched with ==, which is exact and case-sensitive, so a differently
                // cased name leaves its flag set.
                String[] tableNames = connection.GetTableNames();
                foreach (string s in tableNames)
                {
                    if (s == "HL7Messages")
                    {
                        createMessageTable = false;
                    }
                    if (s == "HL7MessageData")
                    {
                        createMessageDataTable = false;
                    }
                }
            }
            catch (Exception e)
            {
                // A failure here stops the method before any script runs, and the cause is kept as
                // the inner exception.
                throw new HL7DBException("CreateHL7Tables", e);
            }
            finally
            {
                // The connection is closed here on purpose; RunScripts opens it again for each
                // statement it executes.
                connection.Close();
            }

            try
            {
                if (ApplicationSettings.appSettings().LogEvents)
                {
                    CrossProductLogging.WriteEventLogFile("creating practice tables in advantage database.");
                    CrossProductLogging.WriteEventLogFile("ConnectionString: " + connection.ConnectionString.Replace("Password = \"" + aPassword + "\"", "Password = \"*****\""));
                }
                string fileName = "";
                FileInfo fInfo = null;

                try
                {
                    // The trigger table script has no existence flag and runs on every call. The
                    // whole resource is passed as one single-element array, so it runs as a single
                    // statement.
                    string[] sScript = {Utils.GetEmbeddedResourceString
                        ("HL7.DataLayer.AdvantageDL.Scripts.TriggerTblCreate.txt",
                        System.Reflection.Assembly.GetExecutingAssembly())};
                    RunScripts(sScript, connection);

                    // Index files sit beside the data source. For example, a Server value of
                    // C:\Data\practice.add gives C:\Data\HL7Trigger.adi.
                    fileName = Path.GetDirectoryName(Info.Server) + "\\HL7Trigger.adi";
                    fInfo = new FileInfo(fileName);
                    if (!fInfo.Exists)
                    {
                        string[] newLogIndexScript = 
                            {"EXECUTE PROCEDURE sp_CreateIndex('HL7Trigger', 'HL7Trigger.adi', 'ID', 'ID', '', 0, 512 );"};
                        RunScripts(newLogIndexScript, connection);
                    }
                }
                catch (AdsException e)
                {
                    // Only AdsException is caught here. Any other exception falls through to the
                    // outer catch and aborts the remaining steps.
                    CrossProductLogging.WriteErrorLogFile("Error creating Trigger table index. The Trigger table is probably being used by Medisoft. This is ok, the index will be built at a later execution. " + e.Message + e.StackTrace);
                }

                try
                {
                    if (createMessageTable)
                    {
                        // When the catalog does not list the table, a leftover .adt file with that
                        // name is deleted first, so the create script starts from no file.
                        fileName = Path.GetDirectoryName(Info.Server) + "\\HL7Messages.adt";
                        fInfo = new FileInfo(fileName);
                        if (fInfo.Exists)
                            File.Delete(fileName);
                        string[] sScript2 = {Utils.GetEmbeddedResourceString
                       ("HL7.DataLayer.AdvantageDL.Scripts.MessagesTblCreate.txt",
                                                System.Reflection.Assembly.GetExecutingAssembly())};

                        RunScripts(sScript2, connection);
                    }
                    // The index check runs even when the table already existed, so a missing index
                    // is rebuilt on a later call.
                    fileName = Path.GetDirectoryName(Info.Server) + "\\HL7Messages.adi";
                    fInfo = new FileInfo(fileName);
                    if (!fInfo.Exists)
                    {
                        string[] newLogIndexScript = { "EXECUTE PROCEDURE sp_CreateIndex('HL7Messages', 'HL7Messages.adi', 'ID', 'ID', '', 0, 512 );" };
                        RunScripts(newLogIndexScript, connection);
                    }
                }
                catch (AdsException e)
                {
                    CrossProductLogging.WriteErrorLogFile("Error creating Message table indexes. The Messages table is probably being used by Medisoft. This is ok, the index will be built at a later execution. " + e.Message + e.StackTrace);
                }

                try
                {
                    if (createMessageDataTable)
                    {
                        fileName = Path.GetDirectoryName(Info.Server) + "\\HL7MessageData.adt";
                        fInfo = new FileInfo(fileName);
                        if (fInfo.Exists)
                            File.Delete(fileName);
                        // The table's .adm file is removed along with the .adt before the create
                        // script runs.
                        fileName = Path.GetDirectoryName(Info.Server) + "\\HL7MessageData.adm";
                        fInfo = new FileInfo(fileName);
                        if (fInfo.Exists)
                            File.Delete(fileName);

                        string[] sScript3 = {Utils.GetEmbeddedResourceString
                       ("HL7.DataLayer.AdvantageDL.Scripts.MessageDataTblCreate.txt",
                                                System.Reflection.Assembly.GetExecutingAssembly())};

                        RunScripts(sScript3, connection);
                    }

                    // As with the messages table, the index is built whenever the .adi file is
                    // absent, whether or not the table was just created.
                    fileName = Path.GetDirectoryName(Info.Server) + "\\HL7MessageData.adi";
                    fInfo = new FileInfo(fileName);
                    if (!fInfo.Exists)
                    {
                        string[] newLogIndexScript = 
                            {"EXECUTE PROCEDURE sp_CreateIndex('HL7MessageData', 'HL7MessageData.adi', 'ID', 'ID', '', 0, 512 );"};
                        RunScripts(newLogIndexScript, connection);
                    }
                }
                catch (AdsException e)
                {
                    CrossProductLogging.WriteErrorLogFile("Error creating MessageData table and adding index. The MessageData table is probably being used by Medisoft. This is ok, the index will be built at a later execution. " + e.Message + e.StackTrace);
                }

                if (ApplicationSettings.appSettings().LogEvents)
                {
                    CrossProductLogging.WriteEventLogFile("All practice tables created successfully.");
                }
            }
            catch (Exception exc)
            {
                // Only the message text is carried into the new exception; the original exception
                // object and its stack trace are not attached.
                throw new HL7DBException("Unable to initialize HL7 practice tables.  Error: " + exc.Message);
            }
        }

        /// <summary>
        /// Executes each non-empty string in order as one non-query statement. It opens the
        /// connection just before each statement and closes it afterwards, so callers must pass a
        /// closed connection. The first AdsException is logged with the failing statement and
        /// rethrown, which skips any later statements.
        /// </summary>
        private void RunScripts(string[] script, AdsConnection tempConnection)
        {
            AdsCommand command = new AdsCommand();
            foreach (string statement in script)
            {
                // Empty strings are skipped without opening the connection.
                if (statement != "")
                {
                    try
                    {
                        command.CommandText = statement;
                        command.Connection = tempConnection;
                        command.Connection.Open();
                        command.ExecuteNonQuery();
                    }
                    catch (AdsException)
                    {
                        CrossProductLogging.WriteErrorLogFile("Error running script: " + command.CommandText);
                        // A bare throw keeps the original stack trace, so each caller's own catch
                        // decides whether the failure is logged or fatal.
                        throw;
                    }
                    finally
                    {
                        command.Connection.Close();
                        command.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the shared HL7 tables, then stamps the version. Unlike CreateHL7Tables, the
        /// script steps here have no catch, so an AdsException from RunScripts reaches the caller
        /// unwrapped.
        /// </summary>
        public void CreateSharedHL7Tables(CLoginInfo Info)
        {
            string aUsername = Info.User;
            string aPassword = Info.Pass;
            string aServer = Info.Server;
            string aServerType = Info.ServerType;

            // Both flags start true and are cleared only when the catalog lists the table.
            bool createActivityTable = true, createVersionTable = true;

            string fileName = "";
            FileInfo fInfo = null;

            string ConnectionString = String.Format("Data Source = \"{0}\"; User ID = \"{1}\"; Password = \"{2}\"; TableType = ADT; ServerType = {3}", aServer, aUsername, aPassword, aServerType);
            AdsConnection connection = new AdsConnection(ConnectionString);
            try
            {
                connection.Open();
                String[] tableNames = connection.GetTableNames();
                foreach (string s in tableNames)
                {
                    if (s == "HL7Activity")
                    {
                        createActivityTable = false;
                    }
                    if (s == "HL7Version")
                    {
                        createVersionTable = false;
                    }
                }

            }
            catch (Exception e)
            {
                // A failure here stops the method before any script runs or the version is
                // written.
                throw new HL7DBException("CreateSharedHL7Tables", e);
            }
            finally
            {
                connection.Close();
            }

            // The connections table script runs on every call, whatever the catalog check found.
            string[] sScript = {Utils.GetEmbeddedResourceString
                    ("HL7.DataLayer.AdvantageDL.Scripts.ConnectionsTblCreate.txt",
                    System.Reflection.Assembly.GetExecutingAssembly())};
            RunScripts(sScript, connection);

            if (createActivityTable)
            {
                // A leftover .adt file is deleted before the create script runs, as in the
                // practice tables.
                fileName = Path.GetDirectoryName(Info.Server) + "\\HL7Activity.adt";
                fInfo = new FileInfo(fileName);
                if (fInfo.Exists)
                    File.Delete(fileName);

                string[] sScript3 = {Utils.GetEmbeddedResourceString
                       ("HL7.DataLayer.AdvantageDL.Scripts.ActivityTblCreate.txt",
                                                System.Reflection.Assembly.GetExecutingAssembly())};

                RunScripts(sScript3, connection);
            }

            if (createVersionTable)
            {
                fileName = Path.GetDirectoryName(Info.Server) + "\\HL7Version.adt";
                fInfo = new FileInfo(fileName);
                if (fInfo.Exists)
                    File.Delete(fileName);

                string[] sScript2 = {Utils.GetEmbeddedResourceString
                       ("HL7.DataLayer.AdvantageDL.Scripts.VersionTblCreate.txt",
                                                System.Reflection.Assembly.GetExecutingAssembly())};

                RunScripts(sScript2, connection);

            }
            // SetVersion runs even when both tables already existed, so an existing row is brought
            // up to the current assembly version.
            SetVersion(connection);
        }

        /// <summary>
        /// Reads the first version row and compares it as strings with the executing assembly's
        /// major and minor numbers. It then writes one statement: an UPDATE if they differ, an
        /// INSERT if the table is empty, or nothing if they match.
        /// </summary>
        private void SetVersion(AdsConnection tempConnection)
        {
            string eMajorCP = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major.ToString();
            string eMinorCP = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString();

            string sql;
            bool NEWVERSION = false;
            bool UPDATEVERSION = false;
            AdsDataReader reader = null;
            sql = "select MajorVersion, MinorVersion from [HL7Version]";
            try
            {
                AdsCommand command = new AdsCommand(sql, tempConnection);
                command.Connection.Open();
                reader = command.ExecuteReader();

                if (reader.Read())
                {
                    string tMajor = reader.GetString(0);
                    string tMinor = reader.GetString(1);

                    if (tMajor != eMajorCP || tMinor != eMinorCP)
                    {
                        UPDATEVERSION = true;
                    }
                }
                else
                {
                    // An empty table means no version has been stored yet, so a row is inserted.
                    NEWVERSION = true;
                }
            }
            catch (Exception e)
            {
                // If the read fails, both flags stay false and the method returns without writing
                // anything.
                CrossProductLogging.WriteErrorLogFile("Error reading HL7Version. " + e.Message + e.StackTrace);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                // The connection is closed before the write, because the write command opens it
                // again.
                tempConnection.Close();
            }

            if (UPDATEVERSION)
            {
                sql = "UPDATE [HL7Version] set MajorVersion=?, MinorVersion=?";
            }
            else if (NEWVERSION)
            {
                // The positional VALUES list fills four columns: the two version numbers, then two
                // empty strings.
                sql = "INSERT into [HL7Version] values(?, ?, '', '')";
            }
            else
                return;
            // The ? placeholders are positional, so the parameters must be added in the order
            // major then minor.
            AdsCommand command2 = new AdsCommand(sql, tempConnection);
            System.Data.Common.DbParameter majorParam = command2.CreateParameter();
            majorParam.Value = eMajorCP;
            command2.Parameters.Add(majorParam);
            System.Data.Common.DbParameter minorParam = command2.CreateParameter();
            minorParam.Value = eMinorCP;
            command2.Parameters.Add(minorParam);
            try
            {
                command2.Connection.Open();
                command2.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // Write failures are only logged, so the caller is not told the version was not
                // stored.
                CrossProductLogging.WriteErrorLogFile("Error writing HL7Version. " + e.Message + e.StackTrace);
            }
            finally
            {
                command2.Connection.Close();
            }
        }
    }
}

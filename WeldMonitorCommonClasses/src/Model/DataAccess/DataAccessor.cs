/*
 * Stores welding waveforms and user-defined waveform properties in a SQLite file and reads them
 * back. Each accessor opens one connection in its constructor. If the file is missing, it offers
 * to build the file, its tables and a version row. Every query method then runs against that
 * shared SqLiteConnection until CloseDatabaseConnection is called. Waveforms are written with a
 * GUID key, a culture-formatted CreatedWhen text and a CreatedWhenInt tick count: the tick count
 * drives ordering and date filters, and the text is parsed back through ParseCreatedWhen. The
 * header-only loaders return waveforms without sample data and lay out each waveform's property
 * values in the order of the definition list the caller passes in.
 */
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace WeldMonitorCommonClasses.Model.DataAccess
{

    public partial class DataAccessor
    {
        /// <summary>
        /// Shared by all instances. Every failure path below logs here, and only the database
        /// creation and opening paths also show a message box.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Supplies the folder, filename, table definition SQL and schema version used when the
        /// file is built or opened.
        /// </summary>
        private DataAccessDefinitions dataAccessDefinitions =
            new DataAccessDefinitions();

        /// <summary>
        /// The one connection used by every query method. Only OpenDatabaseConnection assigns it,
        /// and it stays unassigned when the user declines to create a missing file or when creation
        /// fails.
        /// </summary>
        public SQLiteConnection SqLiteConnection;

        /// <summary>
        /// Joins the configured folder and filename with a backslash and opens that path. The
        /// boolean result of OpenDatabaseConnection is discarded, so callers cannot tell from
        /// construction alone whether the connection is open.
        /// </summary>
        public DataAccessor()
        {
            var fullDbFilename = 
                dataAccessDefinitions.DbFolder + @"\" +
                dataAccessDefinitions.DbFilename;
            OpenDatabaseConnection(fullDbFilename);
        }

        /// <summary>
        /// Opens the given file. If it is missing, the new database file is built at dbFileName.
        /// </summary>
        public DataAccessor(string dbFileName)
        {
            // The result is discarded here too, so a declined or failed creation leaves
            // SqLiteConnection unassigned.
            OpenDatabaseConnection(dbFileName);
        }

        /// <summary>
        /// Builds the database at the configured location only when both folder and filename are
        /// set and no file exists there yet. It returns true only if the file and all tables were
        /// made. An existing file is logged as an error and left untouched, so a call on an
        /// installed system returns false. Exceptions, such as an unwritable folder, are logged and
        /// also give false.
        /// </summary>
        public bool CreateDatabase()
        {
            bool db_made = false;
            try
            {
                if (!String.IsNullOrEmpty(dataAccessDefinitions.DbFolder))
                {
                    if (!Directory.Exists(dataAccessDefinitions.DbFolder))
                    {
                        // The folder is made first so the file creation below has somewhere to go;
                        // Directory.CreateDirectory also makes any missing parent folders.
                        Directory.CreateDirectory(dataAccessDefinitions.DbFolder);
                    }
                    if (!String.IsNullOrEmpty(dataAccessDefinitions.DbFilename))
                    {
                        var fullDbFilename =
                            dataAccessDefinitions.DbFolder + @"\" +
                            dataAccessDefinitions.DbFilename;
                        // Checking the joined path here keeps an existing database from being
                        // replaced by a new empty one.
                        if (!System.IO.File.Exists( fullDbFilename ))
                        {
                            // On failure the user is warned here.
                            db_made = CreateDatabaseFile();
                            if( !db_made )
                            {
                                MessageBox.Show( "Error creating database. You should not continue to use this software" );
                            }
                        }
                        else
                        {
                            logger.Error("The specified database " + fullDbFilename + " already exists");
                        }
                    }
                    else
                    {
                        logger.Error("No filename specified for database");
                    }
                }
                else
                {
                    logger.Error("No folder specified for database");
                }

            }
            catch (Exception e)
            {
                logger.Error( e, "Error creating database");
            }
            return db_made;
        }

        /// <summary>
        /// Targets the configured folder and filename, joined the same way as in the parameterless
        /// constructor.
        /// </summary>
        private bool CreateDatabaseFile()
        {
            return CreateDatabaseFile(
                dataAccessDefinitions.DbFolder + @"\" +
                dataAccessDefinitions.DbFilename);
        }

        /// <summary>
        /// Creates the file, opens a separate short-lived connection to build the tables, closes
        /// it, then grants the Everyone group full control of the file. The result reflects table
        /// creation only. If the access rule step throws after the tables were made, the exception
        /// is logged and true is still returned, because data_base_created was already set.
        /// </summary>
        private bool CreateDatabaseFile(string fullDbFilename)
        {
            bool data_base_created = false;
            try
            {
                // A relative name is resolved against the current directory, so its parent folder
                // can be made before the file is created.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fullDbFilename)));
                SQLiteConnection.CreateFile(fullDbFilename);
                // Version=3 selects the SQLite 3 file format; the same connection string form is
                // used when the file is opened later.
                var sqlite_conn = "Data Source=" + fullDbFilename + ";Version=3;";
                SQLiteConnection db =
                    new SQLiteConnection(sqlite_conn);
                db.Open();
                data_base_created = CreateDatabaseTables(db);
                db.Close();

                // Fix security rights
                if (File.Exists(fullDbFilename))
                {
                    // The world SID is translated to an account name so the rule names the group
                    // as the local Windows installation spells it, not with a fixed English name.
                    SecurityIdentifier everyoneSecurityIdentifier = 
                        new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    NTAccount everyoneAccount = 
                        everyoneSecurityIdentifier.Translate(
                            typeof (NTAccount)) as NTAccount;
                    string everyoneUserName = everyoneAccount.ToString();

                    FileSecurity fileSecurity = File.GetAccessControl(fullDbFilename);
                    fileSecurity.AddAccessRule(
                        new FileSystemAccessRule(
                            everyoneUserName, 
                            FileSystemRights.FullControl, 
                            AccessControlType.Allow));
                    File.SetAccessControl(fullDbFilename, fileSecurity);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Error creating database");
            }
            return data_base_created;
        }

        /// <summary>
        /// Runs the schema steps in a fixed order on the given open connection: the DBInfo table,
        /// its single version row, then the waveform, property definition and property value
        /// tables. Any failure stops the remaining steps and returns false, and the tables made
        /// before the failure stay in the file.
        /// </summary>
        private bool CreateDatabaseTables(SQLiteConnection sqLiteConnection)
        {
            bool tables_created = false;
            try
            {
                SQLiteCommand sql_cmd;
                sql_cmd = new SQLiteCommand(dataAccessDefinitions.DbInfoTableDefinition);
                sql_cmd.Connection = sqLiteConnection;
                sql_cmd.ExecuteNonQuery();
                // The version goes in as a bare number, which GetDBVersion later reads back with
                // GetInt32.
                var init_data = "Insert into [DBInfo] (DBVersion) Values (" + 
                                 dataAccessDefinitions.DatabaseVersion.ToString() + ")";
                sql_cmd.CommandText = init_data;
                sql_cmd.ExecuteNonQuery();
                sql_cmd.CommandText = dataAccessDefinitions.WaveformTableDefinition;
                sql_cmd.ExecuteNonQuery();
                sql_cmd.CommandText = dataAccessDefinitions.UserDefinedWaveformPropertyDefinitionTableDefinition;
                sql_cmd.ExecuteNonQuery();
                sql_cmd.CommandText = dataAccessDefinitions.UserDefinedWaveformPropertyValueTableDefinition;
                sql_cmd.ExecuteNonQuery();
                tables_created = true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error creating database tables.");
            }
            return tables_created;
        }

        /// <summary>
        /// Returns false when the file is missing and the user cancels, when creation fails, or
        /// when opening throws; each case is reported by a message box or the log. A missing file
        /// is created at the given path before the connection string is built, so a new database is
        /// opened straight after it is made.
        /// </summary>
        private bool OpenDatabaseConnection(string fullDbFilename)
        {
            try
            {
                if (!File.Exists(fullDbFilename))
                {
                    MessageBoxResult messageBoxResult =
                        MessageBox.Show("WeldMonitor database not found.  Create?",
                            "WeldMonitor Database Error",
                            MessageBoxButton.OKCancel);
                    // Only OK creates the file. Cancel, or closing the box, leads to the refusal
                    // message and false.
                    if (messageBoxResult == MessageBoxResult.OK)
                    {
                        if (!CreateDatabaseFile(fullDbFilename))
                        {
                            MessageBox.Show( "Error creating database. You should not continue to use this software" );
                            return false;
                        }
                    }
                    else
                    {
                        MessageBox.Show( "This program requires a database. You should not continue to use this software" );
                        return false;
                    }
                }
                var sqlite_conn = "Data Source=" + fullDbFilename + ";Version=3;";
                // The field is assigned before Open, so if Open throws it holds a connection that
                // is not open.
                SqLiteConnection = new SQLiteConnection(sqlite_conn);
                SqLiteConnection.Open();
            }
            catch (Exception e)
            {
                logger.Error("Error opening database");
                logger.Error(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Nothing in this class reopens the shared connection, so query methods called afterwards
        /// fail until a new accessor is made.
        /// </summary>
        public void CloseDatabaseConnection()
        {
            SqLiteConnection.Close();
        }

        /// <summary>
        /// Returns the DBVersion from the last row read, or 0 when DBInfo has no rows; creation
        /// inserts exactly one row.
        /// </summary>
        public int GetDBVersion()
        {
            int dbVersion = 0;
            var sqlCommand = "Select DBVersion from DBInfo";
            SQLiteCommand cmdGetDbVersion;
            cmdGetDbVersion = new SQLiteCommand(sqlCommand);
            cmdGetDbVersion.Connection = SqLiteConnection;
            cmdGetDbVersion.ExecuteNonQuery();
            SQLiteDataReader sqlite_datareader = cmdGetDbVersion.ExecuteReader();
            while (sqlite_datareader.Read())
            {
                var idx = 0;
                dbVersion= sqlite_datareader.GetInt32( idx++ );
            }
            sqlite_datareader.Close();
            return dbVersion;
        }

        /// <summary>
        /// Runs a statement on the shared connection for its side effects. The result is true
        /// whenever the method returns, since any SQL error surfaces as an exception rather than as
        /// false.
        /// </summary>
        public bool ExecuteQuery(string sqlQuery)
        {
            bool success = false;
            SQLiteCommand cmdExecuteQuery;
            cmdExecuteQuery = new SQLiteCommand(sqlQuery);
            cmdExecuteQuery.Connection = SqLiteConnection;
            cmdExecuteQuery.ExecuteNonQuery();
            success = true;
            return success;
        }

        /// <summary>
        /// Reads every property definition, sorted by DisplayOrder with DisplayName breaking ties.
        /// SaveWaveformPropertyDefinition writes CreatedWhen as the machine culture's DateTime
        /// text, and Convert.ToDateTime reads it back under the same culture.
        /// </summary>
        public List<WaveformProperty> GetWaveformPropertyDefinitions()
        {
            var waveformPropertyDefinitions = new List<WaveformProperty>();
            var sqlCommand = "Select ";
            sqlCommand += "Guid,CreatedWhen,DisplayOrder,DisplayName from UserDefinedWaveformPropertyDefinition";
            sqlCommand += " order by DisplayOrder, DisplayName";
            SQLiteCommand sqlCommandCmd;
            sqlCommandCmd = new SQLiteCommand(sqlCommand);
            sqlCommandCmd.Connection = SqLiteConnection;
            sqlCommandCmd.ExecuteNonQuery();
            SQLiteDataReader sqlite_datareader = sqlCommandCmd.ExecuteReader();
            while (sqlite_datareader.Read())
            {
                var waveformProperty = new WaveformProperty();
                var idx = 0;
                // Columns are read in the order of the select list, with idx tracking the
                // position, so the select text and these lines must change together.
                waveformProperty.DbGuid = Guid.Parse( sqlite_datareader.GetString( idx++ ) );
                waveformProperty.CreatedWhen = Convert.ToDateTime(sqlite_datareader.GetString(idx++));
                waveformProperty.DisplayOrder = sqlite_datareader.GetInt32( idx++ );
                waveformProperty.DisplayName = sqlite_datareader.GetString( idx++ );
                waveformPropertyDefinitions.Add(waveformProperty);
            }
            sqlite_datareader.Close();
            return waveformPropertyDefinitions;
        }

        /// <summary>
        /// Inserts a new definition keyed by the object's DbGuid, with the current time as
        /// CreatedWhen. The display name is passed as a parameter, and null becomes an empty
        /// string.
        /// </summary>
        public void SaveWaveformPropertyDefinition(WaveformProperty wp)
        {
            var sqlCommand = "Insert into UserDefinedWaveformPropertyDefinition (Guid, CreatedWhen, DisplayOrder, DisplayName) Values (";
            sqlCommand += "'" + wp.DbGuid.ToString() + "',";
            sqlCommand += "'" + DateTime.Now.ToString() + "',";
            sqlCommand += "'" + wp.DisplayOrder.ToString() + "',";
            sqlCommand += "@DisplayName";
            sqlCommand += ");";
            SQLiteCommand sqlCmd;
            sqlCmd = new SQLiteCommand(sqlCommand);
            sqlCmd.Parameters.AddWithValue("@DisplayName", wp.DisplayName ?? "");
            sqlCmd.Connection = SqLiteConnection;
            sqlCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Changes only DisplayOrder and DisplayName on the row whose Guid matches. CreatedWhen is
        /// kept, and an unknown Guid updates no rows without raising an error.
        /// </summary>
        public void UpdateWaveformPropertyDefinition(WaveformProperty wp)
        {
            var sqlCommand = "Update UserDefinedWaveformPropertyDefinition Set ";
            sqlCommand += "DisplayOrder='" + wp.DisplayOrder.ToString() + "',";
            sqlCommand += "DisplayName=@DisplayName ";
            sqlCommand += "Where Guid = '" + wp.DbGuid.ToString() + "'";
            SQLiteCommand sqlCmd;
            sqlCmd = new SQLiteCommand(sqlCommand);
            sqlCmd.Parameters.AddWithValue("@DisplayName", wp.DisplayName ?? "");
            sqlCmd.Connection = SqLiteConnection;
            sqlCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns one waveform's stored values, each with its definition's GUID and display name,
        /// sorted like the definitions. The inner join drops any value whose definition row does
        /// not exist. WaveformGuid is not filled on these objects.
        /// </summary>
        public List<WaveformPropertyValue> GetWaveformPropertyValues(Guid waveformGuid)
        {
            var waveformPropertyValues = new List<WaveformPropertyValue>();
            var sqlCommand = "Select ";
            sqlCommand += "def.Guid,def.DisplayName,val.Value from UserDefinedWaveformPropertyValue val " +
                           " join UserDefinedWaveformPropertyDefinition def on val.PropertyGuid = def.Guid";
            sqlCommand += " where val.WaveformGuid = '" + waveformGuid.ToString() + "'";
            sqlCommand += " order by def.DisplayOrder, def.DisplayName";
            SQLiteCommand sqlCommandCmd;
            sqlCommandCmd = new SQLiteCommand(sqlCommand);
            sqlCommandCmd.Connection = SqLiteConnection;
            sqlCommandCmd.ExecuteNonQuery();
            SQLiteDataReader sqlite_datareader = sqlCommandCmd.ExecuteReader();
            while (sqlite_datareader.Read())
            {
                var waveformPropertyValue = new WaveformPropertyValue();
                var idx = 0;
                waveformPropertyValue.PropertyGuid = Guid.Parse(sqlite_datareader.GetString(idx++));
                waveformPropertyValue.DisplayName = sqlite_datareader.GetString(idx++);
                waveformPropertyValue.PropertyValue = sqlite_datareader.GetString(idx++);
                waveformPropertyValues.Add(waveformPropertyValue);
            }
            sqlite_datareader.Close();
            return waveformPropertyValues;
        }

        /// <summary>
        /// Runs the same join for every waveform at once, sorted by WaveformGuid first. This
        /// overload also fills WaveformGuid, so the header loaders can split the flat list per
        /// waveform.
        /// </summary>
        public List<WaveformPropertyValue> GetWaveformPropertyValues()
        {
            var waveformPropertyValues = new List<WaveformPropertyValue>();
            var sqlCommand = "Select ";
            sqlCommand += "def.Guid,def.DisplayName,val.Value,val.WaveformGuid from UserDefinedWaveformPropertyValue val " +
                           " join UserDefinedWaveformPropertyDefinition def on val.PropertyGuid = def.Guid";
            sqlCommand += " order by val.WaveformGuid, def.DisplayOrder, def.DisplayName";
            SQLiteCommand sqlCommandCmd;
            sqlCommandCmd = new SQLiteCommand(sqlCommand);
            sqlCommandCmd.Connection = SqLiteConnection;
            sqlCommandCmd.ExecuteNonQuery();
            SQLiteDataReader sqlite_datareader = sqlCommandCmd.ExecuteReader();
            while (sqlite_datareader.Read())
            {
                var waveformPropertyValue = new WaveformPropertyValue();
                var idx = 0;
                waveformPropertyValue.PropertyGuid = Guid.Parse(sqlite_datareader.GetString(idx++));
                waveformPropertyValue.DisplayName = sqlite_datareader.GetString(idx++);
                waveformPropertyValue.PropertyValue = sqlite_datareader.GetString(idx++);
                waveformPropertyValue.WaveformGuid = Guid.Parse(sqlite_datareader.GetString(idx++));
                waveformPropertyValues.Add(waveformPropertyValue);
            }
            sqlite_datareader.Close();
            return waveformPropertyValues;
        }

        // AddWaveform writes Waveform.CreatedWhen month-first in this form, in the machine's culture.
        private const string CreatedWhenFormat = "M/d/yyyy h:mm:ss.fffff tt";

        /// <summary>
        /// Reads Waveform.CreatedWhen in AddWaveform's form, under the machine's culture or the
        /// invariant one; text in another form goes through Convert.ToDateTime.
        /// </summary>
        public static DateTime ParseCreatedWhen(string text)
        {
            DateTime value;
            // The write uses the machine's culture, so its date and time separators and AM/PM
            // designators are tried first. The invariant culture covers text written with the
            // invariant separators and designators. Text matching neither, such as a value without
            // five fractional digits, falls through to Convert.ToDateTime, which throws
            // FormatException when it cannot read it.
            if (DateTime.TryParseExact(text, CreatedWhenFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out value) ||
                DateTime.TryParseExact(text, CreatedWhenFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
            {
                return value;
            }
            return Convert.ToDateTime(text);
        }

        /// <summary>
        /// Gives the waveform a fresh DbGuid, overwriting any it had, and inserts its row, then
        /// inserts one property value row per entry in UserDefinedProperties. CreatedWhen is stored
        /// twice: as text for display and parsing, and as its Ticks in CreatedWhenInt, which every
        /// ordering and date filter uses. The property value rows reference waveform.DbGuid, so the
        /// new GUID must be set before they are written.
        /// </summary>
        public void AddWaveform(DataVector waveform)
        {
            waveform.DbGuid = Guid.NewGuid();
            var sqlCommand = "Insert into Waveform (Guid, ID, Description, CreatedWhen, Data, SampleRateInHz, Units,";
            sqlCommand += "ChannelName, CreatedWhenInt) Values (";
            sqlCommand += "'" + waveform.DbGuid.ToString() + "',";
            sqlCommand += "@Id,";
            sqlCommand += "@Description,";
            // CreatedWhen must have a value, or .Value throws. The fixed text format keeps five
            // fractional digits, so the round trip through ParseCreatedWhen keeps sub-second
            // precision.
            sqlCommand += "'" + waveform.CreatedWhen.Value.ToString( CreatedWhenFormat ) + "',";
            sqlCommand += "@ChannelData,";
            sqlCommand += waveform.DataRateHz.ToString() + ",";
            sqlCommand += "@Units,";
            sqlCommand += "@ChannelName,";
            // Ticks count 100-nanosecond intervals, so integer comparison on this column orders
            // rows by time whatever the culture.
            sqlCommand += waveform.CreatedWhen.Value.Ticks.ToString() ?? "";
            sqlCommand += ");";

            SQLiteCommand sqlCmd = new SQLiteCommand( sqlCommand );
            sqlCmd.Parameters.AddWithValue( "@Id", waveform.Id ?? "" );
            sqlCmd.Parameters.AddWithValue( "@Description", waveform.Description ?? "" );
            // Each sample becomes its BitConverter bytes in the machine's byte order, and the
            // pieces are concatenated. The blob length is therefore the sample count times the
            // element size. On load, this blob is handed to LoadDataVectorDataFromDbData.
            sqlCmd.Parameters.Add( "@ChannelData", DbType.Binary ).Value =
                waveform.Data.SelectMany( x => BitConverter.GetBytes( x ) ).ToArray();
            sqlCmd.Parameters.AddWithValue( "@Units", waveform.Units ?? "" );
            sqlCmd.Parameters.AddWithValue( "@ChannelName", waveform.ChannelName ?? "" );
            sqlCmd.Connection = SqLiteConnection;
            sqlCmd.ExecuteNonQuery();

            // A null property list writes no value rows. A value whose PropertyGuid names no
            // existing definition is stored but later dropped by the joins in
            // GetWaveformPropertyValues.
            if (waveform.UserDefinedProperties != null)
            {
                foreach (var property in waveform.UserDefinedProperties)
                {
                    sqlCommand = "Insert into UserDefinedWaveformPropertyValue (WaveformGuid, PropertyGuid, Value) Values (";
                    sqlCommand += "'" + waveform.DbGuid.ToString() + "',";
                    sqlCommand += "'" + property.PropertyGuid.ToString() + "',";
                    sqlCommand += "@Value";
                    sqlCommand += ");";
                    sqlCmd = new SQLiteCommand(sqlCommand);
                    sqlCmd.Parameters.AddWithValue("@Value", property.PropertyValue ?? "");
                    sqlCmd.Connection = SqLiteConnection;
                    sqlCmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Loads the first waveform whose Id matches, including its sample data but, unlike the
        /// Guid overload, not its user-defined properties. When nothing matches, the new DataVector
        /// is returned with none of these fields set here. A null id is searched as an empty
        /// string.
        /// </summary>
        public DataVector LoadWaveform(string waveformId)
        {
            var waveform = new DataVector();
            var sqlCommand = "Select ";
            sqlCommand += "Guid,Id,Description,CreatedWhen,SampleRateInHz,Units,length(Data),Data,ChannelName from Waveform";
            sqlCommand += " where Id = @Id";
            SQLiteCommand sqlCommandCmd;
            sqlCommandCmd = new SQLiteCommand(sqlCommand);
            sqlCommandCmd.Parameters.AddWithValue("@Id", waveformId ?? "");
            sqlCommandCmd.Connection = SqLiteConnection;
            sqlCommandCmd.ExecuteNonQuery();
            SQLiteDataReader sqlite_datareader = sqlCommandCmd.ExecuteReader();
            if (sqlite_datareader.Read())
            {
                var idx = 0;
                waveform.DbGuid = Guid.Parse(sqlite_datareader.GetString(idx++));
                waveform.Id = sqlite_datareader.GetString(idx++);
                waveform.Description = sqlite_datareader.GetString(idx++);
                waveform.CreatedWhen = ParseCreatedWhen(sqlite_datareader.GetString(idx++));
                waveform.DataRateHz = sqlite_datareader.GetFloat(idx++);
                waveform.Units = sqlite_datareader.GetString(idx++);
                // length(Data) gives the blob's byte count, so the buffer is sized exactly before
                // GetBytes copies the column into it.
                var length = sqlite_datareader.GetInt32(idx++);
                var bytes = new byte[length];
                sqlite_datareader.GetBytes(idx++, 0, bytes, 0, length);
                waveform.LoadDataVectorDataFromDbData( bytes );
                waveform.ChannelName = sqlite_datareader.GetString(idx++);
            }
            sqlite_datareader.Close();
            return waveform;
        }

        /// <summary>
        /// Loads the waveform with this GUID and its samples, then its stored property values. The
        /// property query runs after the reader is closed, so when no row matched it runs with
        /// whatever DbGuid the new DataVector holds.
        /// </summary>
        public DataVector LoadWaveform(Guid waveformGuid)
        {
            var waveform = new DataVector();
            var sqlCommand = "Select ";
            sqlCommand += "Guid,Id,Description,CreatedWhen,SampleRateInHz,Units,length(Data),Data,ChannelName from Waveform";
            sqlCommand += " where Guid = '" + waveformGuid.ToString() + "'";
            SQLiteCommand sqlCommandCmd;
            sqlCommandCmd = new SQLiteCommand(sqlCommand);
            sqlCommandCmd.Connection = SqLiteConnection;
            sqlCommandCmd.ExecuteNonQuery();
            SQLiteDataReader sqlite_datareader = sqlCommandCmd.ExecuteReader();
            if (sqlite_datareader.Read())
            {
                var idx = 0;
                waveform.DbGuid = Guid.Parse(sqlite_datareader.GetString(idx++));
                waveform.Id = sqlite_datareader.GetString(idx++);
                waveform.Description = sqlite_datareader.GetString(idx++);
                waveform.CreatedWhen = ParseCreatedWhen(sqlite_datareader.GetString(idx++));
                waveform.DataRateHz = sqlite_datareader.GetFloat(idx++);
                waveform.Units = sqlite_datareader.GetString(idx++);
                var length = sqlite_datareader.GetInt32(idx++);
                var bytes = new byte[length];
                sqlite_datareader.GetBytes(idx++, 0, bytes, 0, length);
                waveform.LoadDataVectorDataFromDbData(bytes);
                waveform.ChannelName = sqlite_datareader.GetString(idx++);
            }
            sqlite_datareader.Close();
            waveform.UserDefinedProperties = GetWaveformPropertyValues(waveform.DbGuid);
            return waveform;
        }

        /// <summary>
        /// Reads the header columns of every waveform, without sample data or rate, and numbers
        /// RowId from 0 in the order SQLite returns rows; no ORDER BY fixes that order. Each
        /// waveform then gets one blank slot per entry in waveformPropertyDefinitions, in that
        /// list's order, and each stored value replaces the slot of its definition. For definitions
        /// A, B, C and a stored value only for C, the list becomes blank A, blank B, stored C.
        /// </summary>
        public List<DataVector> LoadWaveformsHeaderInfoOnly(List<WaveformProperty> waveformPropertyDefinitions)
        {
            var waveforms = new List<DataVector>();
            var sqlCommand = "Select ";
            sqlCommand += "Guid,ID,Description,CreatedWhen,ChannelName from Waveform s;";
            SQLiteCommand sqlCommandCmd;
            sqlCommandCmd = new SQLiteCommand(sqlCommand);
            sqlCommandCmd.Connection = SqLiteConnection;
            sqlCommandCmd.ExecuteNonQuery();
            SQLiteDataReader sqlite_datareader = sqlCommandCmd.ExecuteReader();
            int rowId = 0;
            while (sqlite_datareader.Read())
            {
                var waveform = new DataVector();
                var idx = 0;
                waveform.DbGuid = Guid.Parse(sqlite_datareader.GetString(idx++));
                waveform.Id = sqlite_datareader.GetString(idx++);
                waveform.Description = sqlite_datareader.GetString(idx++);
                waveform.CreatedWhen = ParseCreatedWhen(sqlite_datareader.GetString(idx++));
                waveform.ChannelName = sqlite_datareader.GetString(idx++);
                waveform.RowId = rowId++;
                waveform.UserDefinedProperties = new List<WaveformPropertyValue>();
                waveforms.Add(waveform);
            }
            sqlite_datareader.Close();
            var allWaveformPropertyValues = GetWaveformPropertyValues();
            // When no property values are stored at all, the padding is skipped and every
            // UserDefinedProperties list stays empty, even if definitions exist.
            if (allWaveformPropertyValues.Count > 0)
            {
                foreach (var wf in waveforms)
                {
                    for (int i = 0; i < waveformPropertyDefinitions.Count; i++)
                    {
                        wf.UserDefinedProperties.Add(
                            new WaveformPropertyValue()
                            {
                                WaveformGuid = wf.DbGuid,
                                PropertyValue = "",
                                DisplayName = waveformPropertyDefinitions[i].DisplayName,
                                DisplayOrder = waveformPropertyDefinitions[i].DisplayOrder,
                                PropertyGuid = waveformPropertyDefinitions[i].DbGuid
                            });
                    }

                    var waveformPropertyValues = 
                        allWaveformPropertyValues.FindAll( x => x.WaveformGuid == wf.DbGuid );
                    foreach (WaveformPropertyValue wpv in waveformPropertyValues)
                    {
                        // The definition with the value's PropertyGuid must be in the list passed
                        // in. Otherwise FirstOrDefault yields null, IndexOf gives -1 for a list
                        // without null entries, and the indexer throws
                        // ArgumentOutOfRangeException. The replacing object carries only the
                        // fields the parameterless GetWaveformPropertyValues sets.
                        var idx = waveformPropertyDefinitions.IndexOf(waveformPropertyDefinitions.FirstOrDefault(
                            x => x.DbGuid == wpv.PropertyGuid));
                        wf.UserDefinedProperties[idx] = wpv;
                    }
                }
            }
            return waveforms;
        }

        /// <summary>
        /// Works like LoadWaveformsHeaderInfoOnly but returns only the nLatest newest waveforms by
        /// CreatedWhenInt, so RowId 0 is the newest. SQLite treats a negative LIMIT as no limit,
        /// and 0 returns no waveforms.
        /// </summary>
        public List<DataVector> GetLatestWaveformsHeaderInfoOnly(List<WaveformProperty> waveformPropertyDefinitions, int nLatest)
        {
            var waveforms = new List<DataVector>();
            var sqlCommand = "Select ";
            sqlCommand +=
                "Guid,ID,Description,CreatedWhen,ChannelName from Waveform s order by CreatedWhenInt desc limit " +
                nLatest.ToString();
            SQLiteCommand sqlCommandCmd;
            sqlCommandCmd = new SQLiteCommand(sqlCommand);
            sqlCommandCmd.Connection = SqLiteConnection;
            sqlCommandCmd.ExecuteNonQuery();
            SQLiteDataReader sqlite_datareader = sqlCommandCmd.ExecuteReader();
            int rowId = 0;
            while (sqlite_datareader.Read())
            {
                var waveform = new DataVector();
                var idx = 0;
                waveform.DbGuid = Guid.Parse(sqlite_datareader.GetString(idx++));
                waveform.Id = sqlite_datareader.GetString(idx++);
                waveform.Description = sqlite_datareader.GetString(idx++);
                waveform.CreatedWhen = ParseCreatedWhen(sqlite_datareader.GetString(idx++));
                waveform.ChannelName = sqlite_datareader.GetString(idx++);
                waveform.RowId = rowId++;
                waveform.UserDefinedProperties = new List<WaveformPropertyValue>();
                waveforms.Add(waveform);
            }
            sqlite_datareader.Close();
            var allWaveformPropertyValues = GetWaveformPropertyValues();
            if (allWaveformPropertyValues.Count > 0)
            {
                foreach (var wf in waveforms)
                {
                    for (int i = 0; i < waveformPropertyDefinitions.Count; i++)
                    {
                        wf.UserDefinedProperties.Add(
                            new WaveformPropertyValue()
                            {
                                WaveformGuid = wf.DbGuid,
                                PropertyValue = "",
                                DisplayName = waveformPropertyDefinitions[i].DisplayName,
                                DisplayOrder = waveformPropertyDefinitions[i].DisplayOrder,
                                PropertyGuid = waveformPropertyDefinitions[i].DbGuid
                            });
                    }

                    var waveformPropertyValues =
                        allWaveformPropertyValues.FindAll(x => x.WaveformGuid == wf.DbGuid);
                    foreach (WaveformPropertyValue wpv in waveformPropertyValues)
                    {
                        var idx = waveformPropertyDefinitions.IndexOf(waveformPropertyDefinitions.FirstOrDefault(
                            x => x.DbGuid == wpv.PropertyGuid));
                        wf.UserDefinedProperties[idx] = wpv;
                    }
                }
            }
            return waveforms;
        }

        /// <summary>
        /// Returns two entries, the earliest and then the latest CreatedWhen, found by the minimum
        /// and maximum CreatedWhenInt. DISTINCT collapses rows that share that tick count and have
        /// identical text, and the first row read is used. With an empty table each entry is
        /// DateTime.Now, taken at separate moments.
        /// </summary>
        public List<DateTime?> GetDateRangeAllWaveforms()
        {
            var ret = new List<DateTime?>();
            SQLiteCommand sqlCommand = new SQLiteCommand() {Connection = SqLiteConnection};
            string query = "Select ";
            query += "distinct CreatedWhen from waveform where CreatedWhenInt = (select Min(CreatedWhenInt) from waveform)";
            sqlCommand.CommandText = query;
            sqlCommand.ExecuteNonQuery();
            SQLiteDataReader sqlite_datareader = sqlCommand.ExecuteReader();
            if (sqlite_datareader.Read())
            {
                ret.Add(ParseCreatedWhen(sqlite_datareader.GetString(0)));
            }
            else
            {
                ret.Add(DateTime.Now);
            }
            sqlite_datareader.Close();
            query = "Select ";
            query += "distinct CreatedWhen from waveform where CreatedWhenInt = (select Max(CreatedWhenInt) from waveform)";
            sqlCommand.CommandText = query;
            sqlCommand.ExecuteNonQuery();
            sqlite_datareader = sqlCommand.ExecuteReader();
            if (sqlite_datareader.Read())
            {
                ret.Add(ParseCreatedWhen(sqlite_datareader.GetString(0)));
            }
            else
            {
                ret.Add(DateTime.Now);
            }
            sqlite_datareader.Close();
            return ret;
        }

        /// <summary>
        /// The range runs from startDate's ticks, inclusive, to one day (864,000,000,000 ticks)
        /// past endDate's ticks, exclusive, newest first. With both dates at midnight of the same
        /// day, the window is that day's 24 hours. If endDate carries a time of day, the window
        /// ends 24 hours after that time. Property slots are filled as in
        /// LoadWaveformsHeaderInfoOnly.
        /// </summary>
        public List<DataVector> GetWaveformsByDateHeaderInfoOnly(
            List<WaveformProperty> waveformPropertyDefinitions,
            DateTime startDate, DateTime endDate)
        {
            var waveforms = new List<DataVector>();
            var sqlCommand = "Select ";
            sqlCommand +=
                "Guid,ID,Description,CreatedWhen,ChannelName from Waveform s where CreatedWhenInt>=" +
                startDate.Ticks.ToString() + " and CreatedWhenInt<" + (endDate.Ticks + TimeSpan.TicksPerDay).ToString() +
                " order by CreatedWhenInt desc";
            SQLiteCommand sqlCommandCmd;
            sqlCommandCmd = new SQLiteCommand(sqlCommand);
            sqlCommandCmd.Connection = SqLiteConnection;
            sqlCommandCmd.ExecuteNonQuery();
            SQLiteDataReader sqlite_datareader = sqlCommandCmd.ExecuteReader();
            int rowId = 0;
            while (sqlite_datareader.Read())
            {
                var waveform = new DataVector();
                var idx = 0;
                waveform.DbGuid = Guid.Parse(sqlite_datareader.GetString(idx++));
                waveform.Id = sqlite_datareader.GetString(idx++);
                waveform.Description = sqlite_datareader.GetString(idx++);
                waveform.CreatedWhen = ParseCreatedWhen(sqlite_datareader.GetString(idx++));
                waveform.ChannelName = sqlite_datareader.GetString(idx++);
                waveform.RowId = rowId++;
                waveform.UserDefinedProperties = new List<WaveformPropertyValue>();
                waveforms.Add(waveform);
            }
            sqlite_datareader.Close();
            var allWaveformPropertyValues = GetWaveformPropertyValues();
            if (allWaveformPropertyValues.Count > 0)
            {
                foreach (var wf in waveforms)
                {
                    for (int i = 0; i < waveformPropertyDefinitions.Count; i++)
                    {
                        wf.UserDefinedProperties.Add(
                            new WaveformPropertyValue()
                            {
                                WaveformGuid = wf.DbGuid,
                                PropertyValue = "",
                                DisplayName = waveformPropertyDefinitions[i].DisplayName,
                                DisplayOrder = waveformPropertyDefinitions[i].DisplayOrder,
                                PropertyGuid = waveformPropertyDefinitions[i].DbGuid
                            });
                    }

                    var waveformPropertyValues =
                        allWaveformPropertyValues.FindAll(x => x.WaveformGuid == wf.DbGuid);
                    foreach (WaveformPropertyValue wpv in waveformPropertyValues)
                    {
                        var idx = waveformPropertyDefinitions.IndexOf(waveformPropertyDefinitions.FirstOrDefault(
                            x => x.DbGuid == wpv.PropertyGuid));
                        wf.UserDefinedProperties[idx] = wpv;
                    }
                }
            }
            return waveforms;
        }

        /// <summary>
        /// Reads the header columns for one GUID, then replaces the empty property list with that
        /// waveform's stored values. These are sorted by definition order rather than padded to a
        /// definition list as in the multi-waveform loaders.
        /// </summary>
        public DataVector GetSingleWaveformHeaderInfoOnly(Guid guid)
        {
            var waveform = new DataVector();
            var sqlCommand = "Select ";
            sqlCommand +=
                "Guid,ID,Description,CreatedWhen,ChannelName from Waveform s where Guid = '" + guid.ToString() + "'";
            SQLiteCommand sqlCommandCmd;
            sqlCommandCmd = new SQLiteCommand(sqlCommand);
            sqlCommandCmd.Connection = SqLiteConnection;
            sqlCommandCmd.ExecuteNonQuery();
            SQLiteDataReader sqlite_datareader = sqlCommandCmd.ExecuteReader();
            if (sqlite_datareader.Read())
            {
                var idx = 0;
                waveform.DbGuid = Guid.Parse(sqlite_datareader.GetString(idx++));
                waveform.Id = sqlite_datareader.GetString(idx++);
                waveform.Description = sqlite_datareader.GetString(idx++);
                waveform.CreatedWhen = ParseCreatedWhen(sqlite_datareader.GetString(idx++));
                waveform.ChannelName = sqlite_datareader.GetString(idx++);
                // The single result always takes row position 0.
                waveform.RowId = 0;
                waveform.UserDefinedProperties = new List<WaveformPropertyValue>();
            }
            sqlite_datareader.Close();
            // This runs even when no row matched, using the new DataVector's DbGuid.
            waveform.UserDefinedProperties = GetWaveformPropertyValues(waveform.DbGuid);
            return waveform;
        }
    }
}

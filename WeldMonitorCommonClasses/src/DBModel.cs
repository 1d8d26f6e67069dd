/*
 * Stores welding sample data in a SQLite file and reads it back: sample sets (SampleSet rows),
 * their channel samples (Sample rows holding raw bytes in a blob), and a SampleSetSample link
 * table that joins the two. A DBModel is built with a file path, opened with Connect and closed
 * with Disconnect or Dispose. Every query and insert in between uses that one shared connection.
 * Writes go through AddSampleSetToDB, which inserts the set row and then each container, and
 * report changes through the OnDbModelChanged event unless notifications are suspended. Reads
 * build SQL from an IDBQuery's filter flags and return metadata, while sample arrays are pulled
 * later through a lazy loader or LoadSampleBlob.
 */
namespace WeldMonitorCommonClasses {
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.IO;
    using System.Linq;

    public sealed class DBModel : IDisposable {
        /// <summary>
        /// The column order here is the contract for ReadSampleData, which reads fields by ordinal
        /// 0 to 16. SampleItems (the blob) is left out, so listing samples never pulls sample
        /// arrays; LoadSampleBlob reads them separately. Callers append their own "from ..."
        /// clause, which is why the string ends with a space.
        /// </summary>
        internal const string SampleSelectStr = "select Sample.SampleID, Sample.SampleDataType, Sample.SampleItemCount, Sample.CreationDate, Sample.SampleRateInHz, Sample.DurationInSeconds, Sample.provenance, Sample.IsSynthetic, Sample.GUID, Sample.Name, Sample.Description, Sample.Scale, Sample.Offset, Sample.Units, Sample.SerialNumber, Sample.ItemNumber, Sample.WeldmentNumber ";

        /// <summary>
        /// The column order matches the ordinals 0 to 14 read by ReadSampleSetData.
        /// ExecuteSampleSetQuery and GetAllSampleSets build their own copy of this list, so a
        /// column change must be made in all three places.
        /// </summary>
        internal const string SampleSetSelectStr =
            "select SampleSet.SampleSetID, SampleSet.Version, SampleSet.Name, SampleSet.NChannels, SampleSet.Source, SampleSet.MaxValue, SampleSet.CreationDateTime, SampleSet.Comment, SampleSet.AnalogDataType, SampleSet.ItemNumber, SampleSet.SerialNumber, SampleSet.WeldmentNumber, SampleSet.ViewFilter, SampleSet.Description, SampleSet.GUID ";

        private const long NOTNULL = 1;
        private const long ISNULL = 0;

        /// <summary>
        /// Set by ValidateDataBase when at least one ALTER TABLE statement was run.
        /// </summary>
        private bool isDbUpgraded;
        /// <summary>
        /// When true, GetSampleCount and GetSampleSetCount query the database only while the cached
        /// total is zero.
        /// </summary>
        private bool _isCachingEnabled = true;
        /// <summary>
        /// Row totals kept in memory: the last count read from the database plus the rows added
        /// through this model since then.
        /// </summary>
        private DBModelCache _dbCache = new DBModelCache();
        
        /// <summary>
        /// Receives a short text naming the operation that changed the model.
        /// </summary>
        public event Action<string> OnDbModelChanged;


        /// <summary>
        /// Counts inserts since the last reset. InsertSampleSetData and InsertSampleContainerData
        /// raise it; AddSampleSetToDB and a successful Connect set it back to zero.
        /// </summary>
        private int _changesSinceLastCallToOnDbModelChanged;
        private SQLiteConnection _dbConnection;
        private bool _dbConnectionIsInitialized;
        private string _dbPathName;
        /// <summary>
        /// Set to true by every insert; in the shown code it is cleared only through the IsModified
        /// setter.
        /// </summary>
        private bool _isModified;
        /// <summary>
        /// Number of change events swallowed while notifications were suspended; used only to
        /// decide whether one catch-up event is owed on resume.
        /// </summary>
        private int _suspendedChangeNotificationsCount;
        private bool _suspendModelChangedNotifications;

        public DBModel(string dbPathName) {
            _dbPathName = dbPathName;
        }

        public int ChangesSinceLastCallToOnDbModelChanged {
            get { return _changesSinceLastCallToOnDbModelChanged; }
            private set { _changesSinceLastCallToOnDbModelChanged = value; }
        }

        //Database Name - eg c:\temp\mydata.db3

        public string DbPathName {
            get { return _dbPathName; }
            set { _dbPathName = value; }
        }

        public bool IsConnected {
            get { return _dbConnectionIsInitialized; }
            set { _dbConnectionIsInitialized = value; }
        }

        public bool IsModified {
            get { return _isModified; }
            set { _isModified = value; }
        }

        /// <summary>
        /// Setting true starts a batch by resetting the suppressed count. Setting false fires a
        /// single "SuppressModelChangedNotification ended" event if anything was suppressed. For
        /// example, three AddSampleSetToDB calls while suspended raise the count to 3, and the
        /// listener then gets one event instead of three.
        /// </summary>
        public bool SuspendModelChangedNotifications {
            get { return _suspendModelChangedNotifications; }
            set {
                _suspendModelChangedNotifications = value;
                if (_suspendModelChangedNotifications) _suspendedChangeNotificationsCount = 0;
                else {
                    if (_suspendedChangeNotificationsCount > 0) OnModelChangedInternal("SuppressModelChangedNotification ended");
                }
            }
        }

        /// <summary>
        /// When caching is off, the count methods skip the database query and return whatever
        /// totals the cache already holds.
        /// </summary>
        public bool CachingON {
            get { return _isCachingEnabled; }
            set { _isCachingEnabled = value; }
        }

        private SQLiteConnection DbConnection {
            get { return _dbConnection; }
            set { _dbConnection = value; }
        }

        public bool IsDbUpgraded {
            get {
                return isDbUpgraded;
            }

            set {
                isDbUpgraded = value;
            }
        }

        /// <summary>
        /// Returns false without throwing when the file already exists, so an existing database is
        /// never overwritten. Otherwise it creates an empty file, opens it, creates the three
        /// tables and runs ValidateDataBase. On a fresh schema that validation should find no
        /// missing columns. The temporary model is disconnected before returning.
        /// </summary>
        public static bool CreateNewDB(string dbPathName) {
            var mRetVal = false;

            try {
                // don't create a new SQlite Database file if it already exists
                if (File.Exists(dbPathName)) {

                    return false;

                }

                // CreateDBFile checks for the file again and throws if SQLite cannot create it; a
                // false return leaves nothing created.
                if (!CreateDBFile(dbPathName)) {
                    return false;
                }

                // A separate model instance is used only for schema creation, so the caller's own
                // connections are not involved.
                var sqLmodel = new DBModel(dbPathName);

                if (sqLmodel.Connect()) {
                    // LoadSchema issues plain CREATE TABLE statements, so it works only on an
                    // empty file, which the File.Exists check above ensures.
                    mRetVal = sqLmodel.LoadSchema();

                    if (mRetVal) {
                        // Runs the column check against the schema just created, which also sets
                        // IsDbUpgraded on this temporary instance.
                        mRetVal = sqLmodel.ValidateDataBase();
                    }

                    sqLmodel.Disconnect(); // Important to DB has time to recover before some other process attempts to connect to it
                }
                else {
                    mRetVal = false;
                }
            }
            catch (Exception ex) {
                Log(ex.Message + "/n" + ex.StackTrace);
                throw;
            }
            return mRetVal;
        }

        /// <summary>
        /// Writes the set row first, then one Sample row (or link) per container. A failure part
        /// way through rethrows and leaves the rows already written in place, since no transaction
        /// wraps the inserts. SampleSet.Name is UNIQUE, so a duplicate name throws at the first
        /// insert. SampleSetNameIsAlreadyInDataSet can be used beforehand to pick a free name.
        /// </summary>
        public bool AddSampleSetToDB(SimultaneousSamplesSet sampleSet) {
            try {
                Log("AddSampleSetToDB(" + sampleSet.Name + ")");
                {
                    // The GUID is stored as its string form, and ReadSampleSetData turns it back
                    // with Guid.Parse.
                    InsertSampleSetData(sampleSet.Version, sampleSet.Name, sampleSet.NChannels, sampleSet.Source,
                        sampleSet.MaxValue, sampleSet.CreationTime, sampleSet.Comment, sampleSet.AnalogDataType,
                        sampleSet.ItemNumber, sampleSet.SerialNumber, sampleSet.WeldmentNumber, sampleSet.ViewFilter,
                        sampleSet.Description, sampleSet.SampleSetGUID.ToString());

                    // The new set's ID is taken as max(SampleSetID). With AUTOINCREMENT that is
                    // the row just inserted, provided no other writer inserted in between on this
                    // file.
                    var ID = GetLastSampleSetIDInserted();

                    foreach (var samp in sampleSet.ListOfSamples) {
                        // The set ID is passed both as the original parent (written into
                        // Sample.OriginalParent for newly stored containers) and as the link
                        // target.
                        InsertSampleContainerData(samp, ID, ID);
                    }

                    _isModified = true;

                    _dbCache.IncrementSampleSetsAddedToDBCounter();

                    // The per-insert counts gathered above are dropped, and the whole set is
                    // reported as a single change.
                    _changesSinceLastCallToOnDbModelChanged = 0;

                    // One event is raised per set, not per container, unless notifications are
                    // suspended.
                    OnModelChangedInternal("AddSampleSetToDB");
                }
            }
            catch (Exception ex) {
                Log(ex.StackTrace + "\n" + ex.Message);
                throw;
            }
            return true;
        }

        /// <summary>
        /// Tries the given name, then name(1), name(2) and so on, issuing one count query each
        /// time, until one is unused. For example, with "Run" and "Run(1)" already stored: "Run"
        /// gives count 1, so the suggestion becomes "Run(1)"; that gives count 1, so it becomes
        /// "Run(2)"; that gives 0 and the loop ends. The method returns true with "Run(2)". If the
        /// first name is free, it returns false and the suggestion equals the input.
        /// </summary>
        public bool SampleSetNameIsAlreadyInDataSet(String sampleSetName, ref String suggestedSampleSetName) {
            /* return if the sample set name was found and the suggested sample set name
             * think of class sample set is named "English1" there is already a sample set named "EnglishEnglish1"
             * so the suggested sample set name would be 'EnglishEnglish1(1)'
             */
            int count = 0;
            int suggestionNum = 1;
            // The suggestion always starts as the input, so callers can use it whether or not a
            // clash was found.
            suggestedSampleSetName = sampleSetName;

            bool mRetVal = false;


            // loop until it find "empty" name'
            // this may not be efficient
            do {
                // Quotes in the name are doubled by EscapeSql before the name is placed inside the
                // literal.
                string sql = "Select count(*) from SampleSet where Name = '" + EscapeSql(suggestedSampleSetName) + "'";
                count = ExecuteDBQueryGetInt(sql);
                if (count > 0) {
                    // Suffixes are always appended to the original name, never to the last
                    // suggestion, so the result is "Run(2)" and not "Run(1)(2)".
                    suggestedSampleSetName = sampleSetName + "(" + suggestionNum.ToString() + ")";
                    suggestionNum++;
                    mRetVal = true;
                }
            } while (count != 0);
            return mRetVal;
        }

        /// <summary>
        /// Opens a new connection to DbPathName, using SQLite format version 3 in the connection
        /// string. If Open fails, the previous connection object is put back and false is returned,
        /// so a model that was connected keeps working. On success it resets the change count and
        /// fires an event.
        /// </summary>
        public bool Connect() {
            var mRetVal = false;
            try {
                var m_dbConnectionString = "Data Source=" + DbPathName + ";Version=3;";
                var holdonToOldConnection = DbConnection;
                // The previous connection is not closed here. It is kept only so it can be
                // restored if the new one fails to open.
                DbConnection = new SQLiteConnection(m_dbConnectionString);
                if (DbConnection != null) {
                    try {
                        DbConnection.Open();
                        mRetVal = true;
                        IsConnected = true;
                    }
                    catch {
                        Log("Error: Failed to Open SQLite connection");
                        Log("Connection string: " + m_dbConnectionString);
                        //holding off on closing  the old connection untill the new one is established
                        DbConnection = holdonToOldConnection;
                        // IsConnected is left unchanged on this path.
                        return false;
                    }
                }
                else {
                    Log("Error: Failed to create SQLite connection using connection string: ");
                    Log(m_dbConnectionString);
                }
                if (mRetVal) {
                    // The event text is "CreateNewDB" even for ordinary reconnects, so listeners
                    // should not rely on the message to tell the two apart.
                    _changesSinceLastCallToOnDbModelChanged = 0;
                    OnModelChangedInternal("CreateNewDB");
                }
            }
            catch (Exception ex) {
                Log(ex.Message + "/n" + ex.StackTrace);
                throw;
            }
            return mRetVal;
        }

        /// <summary>
        /// Clears the connected flag before closing, so IsConnected reads false even if Close
        /// throws. The connection object must have been created by Connect first.
        /// </summary>
        public void Disconnect() {
            try {
                {
                    _dbConnectionIsInitialized = false;
                    IsConnected = false;
                    // Close and then Dispose release the file handle. CreateNewDB relies on this
                    // so another process can open the file afterwards.
                    DbConnection.Close();
                    DbConnection.Dispose();
                    GC.Collect();
                }
            }
            catch (Exception ex) {
                Log(ex.Message + "/n" + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Lets a DBModel be used in a using block; Dispose runs Disconnect and rethrows its
        /// errors.
        /// </summary>
        public void Dispose() {
            try {
                Disconnect();
            }
            catch (Exception ex) {
                Log(ex.StackTrace + "\n" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// The query is cloned because ExecuteSampleQuery and ExecuteSampleSetQuery switch off
        /// filter flags whose values are empty; the clone keeps those changes away from the
        /// caller's object. IsFilterBySampleSet decides whether SampleSet rows or Sample rows are
        /// returned.
        /// </summary>
        public IDBQueryResults Execute(IDBQuery queryIn) {
            try {
                IDBQuery query = (IDBQuery) queryIn.Clone();
                IDBQueryResults qryResults;
                if (query.IsFilterBySampleSet)
                    qryResults = ExecuteSampleSetQuery(query);
                else
                    qryResults = ExecuteSampleQuery(query);

                return qryResults;
            }
            catch (Exception ex) {
                Log(ex.Message + "/n" + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// The total is served from DBModelCache. The database is counted only when caching is on
        /// and the cached total is zero. For example, a query returning 5 followed by two container
        /// inserts gives 7 with no further query. An empty table keeps the total at 0, so every
        /// call queries again.
        /// </summary>
        public int GetSampleCount() {
            try {
                var mRetVal = 0;
                if (CachingON && _dbCache.NSampleContainers == 0) {
                    string sql = "select count(*) from Sample";
                    mRetVal = ExecuteDBQueryGetInt(sql); // This is an expensive operation because it querries the DB embedded

                    // The setter stores the queried count and zeroes the added-since counter, so
                    // rows already counted are not added twice.
                    _dbCache.NSampleContainers = mRetVal;
                }
                mRetVal = _dbCache.NSampleContainers;
                return mRetVal;
            }
            catch (Exception ex) {
                Log(ex.Message + "/n" + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Builds a set-level query with a GUID filter. GUID matching uses LIKE, so a '*' in the
        /// string would act as a wildcard. The first match is returned, so at least one set with
        /// that GUID must exist.
        /// </summary>
        public SimultaneousSamplesSet GetSampleSet(Guid theSampleSetGUID) {
            try {
                var qry = new DBQuery();

                qry.IsFilterBySampleSet = true;
                qry.IsFilterByGUID = true;
                qry.GUID = theSampleSetGUID.ToString();
                return Execute(qry).ListOfSampleSetsFound[0];
            }
            catch (Exception ex) {
                Log(ex.StackTrace + "\n" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Works like GetSampleCount but for SampleSet rows, using the separate NSampleSets cache
        /// total.
        /// </summary>
        public int GetSampleSetCount() {
            try {
                var mRetVal = 0;
                if (CachingON && _dbCache.NSampleSets == 0) {
                    string sql = "select count(*) from SampleSet";
                    mRetVal = ExecuteDBQueryGetInt(sql); // This is an expensive operation because it querries the DB embedded

                    _dbCache.NSampleSets = mRetVal;
                }
                mRetVal = _dbCache.NSampleSets;
                return mRetVal;
            }
            catch (Exception ex) {
                Log(ex.Message + "/n" + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Distinct values are taken on the stored text, which has one-second resolution in UTC.
        /// Each value is then parsed and converted to local time by SQLiteDateTime.
        /// </summary>
        public List<DateTime> GetUniqueSampleDates() {
            var uniqueSampleDates = new List<DateTime>();
            try {
                string sql = "select distinct CreationDate from Sample";
                foreach (var datetimestr in GetStringList(sql)) {
                    // Every stored CreationDate must follow the fixed yyyy-MM-dd HH:mm:ss layout,
                    // or the parse throws and the whole list is lost.
                    uniqueSampleDates.Add(SQLiteDateTime(datetimestr));
                }
            }
            catch (Exception ex) {
                Log(ex.Message + "/n" + ex.StackTrace);
                throw;
            }
            return uniqueSampleDates;
        }

        /// <summary>
        /// Column 0 is read with GetString, so the returned list has one entry per distinct stored
        /// name.
        /// </summary>
        public List<string> GetUniqueSampleNames() {
            try {
                string sql = "select distinct Name from Sample";
                return GetStringList(sql);
            }
            catch (Exception ex) {
                Log(ex.Message + "/n" + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Values come from the SampleSet table, not from the per-sample SerialNumber column.
        /// </summary>
        public List<string> GetUniqueSerialNumbers() {
            try {
                string sql = "select distinct SerialNumber from SampleSet";
                return GetStringList(sql);
            }
            catch (Exception ex) {
                Log(ex.Message + "/n" + ex.StackTrace);
                throw;
            }
        }

        public List<string> GetUniqueWeldmentNumbers() {
            try {
                string sql = "select distinct WeldmentNumber from SampleSet";
                return GetStringList(sql);
            }
            catch (Exception ex) {
                Log(ex.Message + "/n" + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Stores a container and links it to a set. If SampleDBID is 0 the container is new: its
        /// samples are turned into bytes and a Sample row is inserted. Otherwise the existing row
        /// ID is reused and only the link is added. The return value is true only when a new Sample
        /// row was written, so a false here does not mean failure.
        /// </summary>
        public bool InsertSampleContainerData(SamplesContainer samplesContainer, int originalParent, int sampleSetID) {
            bool retVal;
            try {
                long sampleDBID;
                // SampleDBID is 0 only for containers that were never read from or written to the
                // database; ReadSampleData fills it from SampleID.
                if (samplesContainer.SampleDBID == 0) {
                    const string SQL_STATEMENT_INSERT_SAMPLE =
                        "insert into Sample(SampleDataType, SampleItemCount, SampleItems, CreationDate, OriginalParent, SampleRateInHz,DurationInSeconds, IsSynthetic, provenance, Name, Description, GUID, Scale, Offset, Units, SerialNumber, ItemNumber, WeldmentNumber) values ( @SampleDataType, @SampleItemCount, @SampleItems, @CreationDate, @OriginalParent, @SampleRateInHz, @DurationInSeconds, @IsSynthetic, @provenance, @Name, @Description, @GUID, @Scale, @Offset, @Units, @SerialNumber, @ItemNumber, @WeldmentNumber)";
                    var command = new SQLiteCommand(SQL_STATEMENT_INSERT_SAMPLE, DbConnection);

                    byte[] byteArray;
                    // Only two sample types are stored. Any other type throws before the command
                    // runs, so nothing is written for that container.
                    switch (samplesContainer.SampleType) {
                        case (uint) SamplesContainer.SampleTypes.SampleTypeUInt16:
                            // Each UInt16 becomes 2 bytes in the machine's byte order. For
                            // example, 1000 samples give a 2000-byte blob. LoadSampleBlob rebuilds
                            // the array with the same layout.
                            byteArray = samplesContainer.SamplesUInt16.SelectMany(x => BitConverter.GetBytes(x)).ToArray();
                            break;
                        case (uint) SamplesContainer.SampleTypes.SampleTypeDouble:
                            // Each double becomes 8 bytes, so 3 samples give 24 bytes.
                            // LoadSampleBlob expects exactly NSamples × 8 bytes.
                            byteArray = samplesContainer.SamplesDouble.SelectMany(x => BitConverter.GetBytes(x)).ToArray();
                            break;
                        default:
                            throw new NotImplementedException("SimultaneousSamplesSet.AddSampleToDB(): DataType (" +
                                                              samplesContainer.SampleType + ") not supported");
                    }

                    command.Parameters.Add(new SQLiteParameter("@SampleDataType", samplesContainer.SampleType));
                    command.Parameters.Add(new SQLiteParameter("@SampleItemCount", samplesContainer.NSamples));
                    // The blob is passed as a parameter rather than written into the SQL text, so
                    // binary data needs no escaping.
                    command.Parameters.Add(new SQLiteParameter("@SampleItems", byteArray));
                    // Dates are written as UTC text in the fixed layout that SQLiteDateTime parses
                    // back.
                    command.Parameters.Add(new SQLiteParameter("@CreationDate", DateTimeSQLite(samplesContainer.CreationTime)));
                    command.Parameters.Add(new SQLiteParameter("@OriginalParent", originalParent));
                    command.Parameters.Add(new SQLiteParameter("@SampleRateInHz", samplesContainer.SampleRateInHz));
                    command.Parameters.Add(new SQLiteParameter("@DurationInSeconds", samplesContainer.DurationInSeconds));
                    command.Parameters.Add(new SQLiteParameter("@IsSynthetic", samplesContainer.IsSyntheticSample));
                    command.Parameters.Add(new SQLiteParameter("@Provenance", samplesContainer.Provenance));
                    command.Parameters.Add(new SQLiteParameter("@Name", samplesContainer.Name));
                    command.Parameters.Add(new SQLiteParameter("@Description", samplesContainer.Description));
                    command.Parameters.Add(new SQLiteParameter("@GUID", samplesContainer.GUID.ToString()));
                    command.Parameters.Add(new SQLiteParameter("@Scale", samplesContainer.Scale));
                    command.Parameters.Add(new SQLiteParameter("@Offset", samplesContainer.Offset));
                    command.Parameters.Add(new SQLiteParameter("@Units", samplesContainer.Units));
                    command.Parameters.Add(new SQLiteParameter("@SerialNumber", samplesContainer.SerialNumber));
                    command.Parameters.Add(new SQLiteParameter("@ItemNumber", samplesContainer.ItemNumber));
                    command.Parameters.Add(new SQLiteParameter("@WeldmentNumber", samplesContainer.WeldmentNumber));
                    // Sample.GUID is UNIQUE NOT NULL, so inserting a new row whose GUID is already
                    // stored throws here.
                    command.ExecuteNonQuery();

                    // As with sets, the new ID is taken as max(SampleID) right after the insert.
                    sampleDBID = GetLastSampleIDInserted();
                    retVal = true;
                }
                else {
                    retVal = false;
                    sampleDBID = samplesContainer.SampleDBID;
                }


                // A link row is added on both paths, so the same stored sample can belong to
                // several sets.
                var strSampleSetSample = "insert into SampleSetSample (SampleSetID, SampleID) values(" +
                                         sampleSetID.ToString() + "," + sampleDBID.ToString() + ")";

                ExecuteDBNonQueryCommand(strSampleSetSample);



                // The cache counter is raised once per call, whether a new row was inserted or an
                // existing one was linked.
                _dbCache.IncrementSampleContainersAddedToDBCounter();

                _isModified = true;
                // AddSampleSetToDB later resets this count, so it mainly matters when this method
                // is called directly.
                _changesSinceLastCallToOnDbModelChanged++;
            }
            catch (Exception ex) {
                Log(ex.Message + "/n" + ex.StackTrace);
                throw;
            }
            return retVal;
        }

        /// <summary>
        /// Inserts one SampleSet row by building the SQL text. Text values have their quotes
        /// doubled by EscapeSql. The date is written as UTC text, and the view filter is stored as
        /// its ToString form. Name is UNIQUE NOT NULL in this table, so a duplicate name makes the
        /// insert throw.
        /// </summary>
        public void InsertSampleSetData(string version, string name, int nChannels, string source, double maxValue,
            DateTime creationTime, string comment, uint analogDataType, string ItemNumber, string serialNumber,
            string weldmentNumber, NamedFilterSet viewFilter, string description, string guid) {
            try {
                // The order in the column list (SerialNumber before ItemNumber) differs from the
                // parameter order, and the values follow the column list. ReadSampleSetData reads
                // ViewFilter back with NamedFilterSet.DeSerializeFromStringStatic, so ToString
                // must produce that serialized form.
                var strSampleSet = "insert into SampleSet (version, Name, NChannels, Source, MaxValue, CreationDateTime, Comment, AnalogDataType,SerialNumber, ItemNumber, WeldmentNumber, ViewFilter, Description, GUID) values('" +
                                   EscapeSql(version) + "','" + EscapeSql(name)
                                   + "'," + nChannels.ToString() + ",'" + EscapeSql(source) + "'," + maxValue.ToString() + ",'" +
                                   DateTimeSQLite(creationTime) + "','" + EscapeSql(comment) + "'," + analogDataType.ToString()
                                   + ",'" + EscapeSql(serialNumber) + "','" + EscapeSql(ItemNumber) + "','" + EscapeSql(weldmentNumber) + "','" +
                                   EscapeSql(viewFilter.ToString()) + "','" + EscapeSql(description) + "','" + EscapeSql(guid) + "')";
                // No ID is returned; callers read it with GetLastSampleSetIDInserted right
                // afterwards.
                ExecuteDBNonQueryCommand(strSampleSet);


                _isModified = true;
                _changesSinceLastCallToOnDbModelChanged++;
            }
            catch (Exception ex) {
                Log(ex.Message + "/n" + ex.StackTrace);
                throw;
            }
        }

        public bool ValidateDataBase() {
            IsDbUpgraded = false;
            var mRetVal = false;

            // Load current definitions
            var curSampleSetSchema = new TableSchema("SampleSet");
            var curSampleSchema = new TableSchema("Sample");
            // The expected column list in LoadCurrentTablesSchema must be kept in step with the
            // CREATE TABLE text in LoadSchema.
            LoadCurrentTablesSchema(curSampleSetSchema, curSampleSchema);



            var dbSampleSetSchema = new TableSchema("DSSampleSet");
            var dbSampleSchema = new TableSchema("DSSample");


            SQLiteDataReader reader = null;
            var columnName = "";
            var colSchema = "";
            long notNull=0;
            var defaultValue = "";

            try {
                //select columns from SampleSet
                reader = new SQLiteCommand("PRAGMA table_info(SampleSet)", DbConnection).ExecuteReader();

                while (reader.Read()) {
                    columnName = reader.GetString(1);
                    colSchema = reader.GetString(2);
                    notNull = reader.GetInt64(3);
                    defaultValue = reader.GetValue(4).ToString();

                    var col = new TableColumn(columnName, colSchema, notNull, defaultValue);
                    dbSampleSetSchema.Columns.Add(col);
                }

                // The reader variable is reused, so only the last reader opened is the one closed
                // in the finally block.
                reader = new SQLiteCommand("PRAGMA table_info(Sample)", DbConnection).ExecuteReader();

                while (reader.Read()) {
                    columnName = reader.GetString(1);
                    colSchema = reader.GetString(2);
                    notNull = reader.GetInt64(3);
                    defaultValue = reader.GetValue(4).ToString();

                    var col = new TableColumn(columnName, colSchema, notNull, defaultValue);
                    dbSampleSchema.Columns.Add(col);
                }

                var sqls = new List<String>();

                //compare current with db columns and create alter statements

                foreach (var curDBCol in curSampleSetSchema.Columns) {
                    // The name match is exact and case-sensitive, so a column stored under
                    // different casing counts as missing.
                    TableColumn foundDBCol = dbSampleSetSchema.Columns.Find(x => x.Name == curDBCol.Name);
                    if (foundDBCol == null) {
                        sqls.Add(createAlterSql("SampleSet", curDBCol, foundDBCol));
                    }
                }

                // Only missing columns produce statements, so a foundDBCol passed to
                // createAlterSql is always null here.
                foreach (var curDBCol in curSampleSchema.Columns) {
                    TableColumn foundDBCol = dbSampleSchema.Columns.Find(x => x.Name == curDBCol.Name);
                    if (foundDBCol == null) {
                        sqls.Add(createAlterSql("Sample", curDBCol, foundDBCol));
                    }
                }

                foreach (var sqlAlterStr in sqls) {
                    // Empty strings, which createAlterSql returns for columns it will not change,
                    // are skipped.
                    if (sqlAlterStr.Length > 0) {
                        reader = new SQLiteCommand(sqlAlterStr, DbConnection).ExecuteReader();
                        // ExecuteReader is used to run the ALTER statement; IsDbUpgraded is set
                        // once any statement has run.
                        IsDbUpgraded = true;
                    }
                }

                // Reaching this point means every ALTER succeeded; any failure has already been
                // logged and rethrown.
                mRetVal = true;
            }
            catch (Exception ex) {
                Log("ValidateDataBase: " + ex.Message + "/n" + ex.StackTrace);
                throw;
            }
            finally {
                reader.Close();
            }
            return mRetVal;
        }


        /// <summary>
        /// With no existing column, this builds an ADD COLUMN statement. For example, a missing
        /// Units column gives "ALTER TABLE Sample ADD COLUMN 'Units' TEXT NULL ". With an existing
        /// column, it only logs the difference and returns an empty string, which the caller skips.
        /// </summary>
        private string createAlterSql(string table, TableColumn currDBCol, TableColumn oldDBCol) {
            var sql = "ALTER TABLE " + table;
            var defaultValue = "";

            if (oldDBCol == null) {
                // NOT NULL is emitted inside quotes, and the nullable case emits " NULL ".
                string nullableStr = (currDBCol.Null == DBModel.ISNULL) ? " NULL " : " 'NOT NULL'";

                if (currDBCol.Def_value.Length > 0) {
                    defaultValue = " DEFAULT ";
                    if (oldDBCol.Datatype == "TEXT") {
                        defaultValue = defaultValue + "'";
                    }
                    defaultValue = defaultValue + currDBCol.Def_value;
                    if (oldDBCol.Datatype == "TEXT") {
                        defaultValue = defaultValue + "'";
                    }
                }

                // The column name is wrapped in single quotes and placed straight after the type
                // and nullability text.
                sql = sql + " ADD COLUMN '" + currDBCol.Name + "' " + currDBCol.Datatype + nullableStr + defaultValue;
            }
            else {
                Log("column mismatch in table " + table + " column " + currDBCol.Name +
                    " Unable to change it. current col is: " + currDBCol.ToString() + " out of date col is:" +
                    oldDBCol.ToString());
                // An empty result signals "nothing to run" to ValidateDataBase.
                sql = "";
            }
            return sql;
        }

        /// <summary>
        /// Refuses to touch an existing file and returns false for it. SQLiteConnection.CreateFile
        /// makes an empty database file; any error it raises is logged and rethrown.
        /// </summary>
        internal static bool CreateDBFile(string dbName) {
            var retVal = false;

            if (File.Exists(dbName)) {
                Log("Error: Failed to create SQLite DB file using name: File" + dbName + " already Exists!");

                return false;
            }

            try {
                SQLiteConnection.CreateFile(dbName);
                retVal = true;
            }
            catch (Exception ex) {
                Log("Error: Failed to create SQLite DB file using name: ");
                Log(dbName);
                Log(ex.Message);
                throw;
            }
            return retVal;
        }

        /// <summary>
        /// Reads column 0 of the current row in pieces. Each call copies bytes starting at
        /// fieldOffset and returns how many were copied; the loop appends them to a MemoryStream
        /// and moves the offset on until a read returns 0. The caller must have called Read on the
        /// reader and selected the blob as the only column.
        /// </summary>
        internal static Byte[] GetBytes(SQLiteDataReader reader, int blobSize) {
            try {
                const int CHUNK_SIZE = 2048;
                var buffer = new byte[CHUNK_SIZE];
                long bytesRead;
                long fieldOffset = 0;
                using (Stream stream = new MemoryStream()) {
                    while ((bytesRead = reader.GetBytes(0, fieldOffset, buffer, 0, blobSize)) > 0) {
                        stream.Write(buffer, 0, (int) bytesRead);
                        fieldOffset += bytesRead;
                    }
                    // ToArray returns exactly the bytes written, so the result's length equals the
                    // stored blob's length.
                    return ((MemoryStream) stream).ToArray();
                }
            }
            catch (Exception ex) {
                Log(ex.StackTrace + "\n" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Converts to UTC before formatting, so the stored text does not depend on the machine's
        /// time zone. Fields are zero-padded to two digits, for example month 3 becomes "03",
        /// giving the yyyy-MM-dd HH:mm:ss layout that SQLiteDateTime reads back by fixed positions.
        /// Fractions of a second are dropped.
        /// </summary>
        internal string DateTimeSQLite(DateTime datetime) {
            try {
                var dt = datetime.ToUniversalTime();

                // {0,4} pads the year to width 4 with spaces, not zeros; years of four digits are
                // unaffected.
                var sqliteDatetime = string.Format("{0,4}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}", dt.Year, dt.Month, dt.Day,
                    dt.Hour, dt.Minute, dt.Second); // working
                return sqliteDatetime;
            }
            catch (Exception ex) {
                Log(ex.StackTrace + "\n" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Runs one statement on the shared connection. On failure the SQL text is logged before
        /// the exception is rethrown.
        /// </summary>
        internal void ExecuteDBNonQueryCommand(string sqlCommandString) {
            try {
                var command = new SQLiteCommand(sqlCommandString);
                command.Connection = DbConnection;
                command.ExecuteNonQuery();
            }
            catch (Exception ex) {
                Log(ex.StackTrace + "\n" + ex.Message);
                Log("Execute NONquery DB stmt:" + sqlCommandString);
                throw;
            }
        }

        /// <summary>
        /// Reads every row and keeps column 0 of the last one. For single-row queries this is the
        /// only row. No rows returns an empty string.
        /// </summary>
        internal string ExecuteDBQueryGetString(string sqlCommandString) //returns the first row and column it finds
        {
            try {
                var result = "";
                var command = new SQLiteCommand(sqlCommandString, DbConnection);
                var innerReader = command.ExecuteReader();
                // GetString is used on column 0, so the selected value has to be text.
                while (innerReader.Read()) {
                    result = innerReader.GetString(0);
                }
                innerReader.Close();

                return result;
            }
            catch (Exception ex) {
                Log(ex.StackTrace + "\n" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Same pattern as ExecuteDBQueryGetString but reads column 0 as Int32. No rows returns 0.
        /// Used for count(*) and max(ID) queries.
        /// </summary>
        internal int ExecuteDBQueryGetInt(string sqlCommandString) //returns the first row and column it finds
        {
            try {
                var count = 0;
                var command = new SQLiteCommand(sqlCommandString, DbConnection);
                var innerReader = command.ExecuteReader();
                while (innerReader.Read()) {
                    count = innerReader.GetInt32(0);
                }
                innerReader.Close();

                return count;
            }
            catch (Exception ex) {
                Log(ex.StackTrace + "\n" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns the highest SampleID, which AUTOINCREMENT makes the most recent insert.
        /// InsertSampleContainerData calls it straight after its insert.
        /// </summary>
        internal int GetLastSampleIDInserted() {
            try {
                string sql = "select max(SampleID) from Sample";
                var ID = 0;
                var command = new SQLiteCommand(sql, DbConnection);
                var foundReader = command.ExecuteReader();
                while (foundReader.Read()) {
                    ID = foundReader.GetInt32(0);
                }

                foundReader.Close();

                return ID;
            }
            catch (Exception ex) {
                Log(ex.StackTrace + "\n" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Same approach for SampleSet, through ExecuteDBQueryGetInt.
        /// </summary>
        internal int GetLastSampleSetIDInserted() {
            try {
                string sql = "select max(SampleSetID) from SampleSet";
                return ExecuteDBQueryGetInt(sql);
            }
            catch (Exception ex) {
                Log(ex.StackTrace + "\n" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns every Sample linked to the set through SampleSetSample, including samples first
        /// stored under another set. Only metadata is read; each container loads its array lazily.
        /// </summary>
        internal List<SamplesContainer> GetListOfSampleContainers(int sampleSetDBID) {
            try {
                var cmd = new SQLiteCommand(SampleSelectStr + "from SampleSetSample, Sample where sample.sampleID = samplesetsample.sampleID and SampleSetSample.SampleSetID =" + sampleSetDBID,
                    DbConnection);
                return ReadSampleData(cmd);
            }
            catch (Exception ex) {
                Log(ex.StackTrace + "\n" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Finds samples by OriginalParent, so only samples first stored with this set match, not
        /// ones merely linked to it. Only the first match is returned; with no match, indexing the
        /// empty list throws.
        /// </summary>
        internal SamplesContainer GetSampleContainer(int sampleSetDBID) {
            try {
                var cmd = new SQLiteCommand(SampleSelectStr + "from Sample where OriginalParent = " + sampleSetDBID, DbConnection);
                
                return ReadSampleData(cmd)[0];
            }
            catch (Exception ex) {
                Log(ex.StackTrace + "\n" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// A lazy iterator: each container's blob is loaded only when the caller moves to it. The
        /// connection must therefore still be open while the enumeration runs.
        /// </summary>
        internal IEnumerator<SamplesContainer> GetSamplesEnumerator(List<SamplesContainer> listOfSamplesCon) {
            foreach (var samp in listOfSamplesCon) {
                var sampCon = samp;
                try {
                    // sampCon is a local copy because an iteration variable cannot be passed by
                    // ref.
                    LoadSampleBlob(ref sampCon);
                }
                catch (Exception ex) {
                    Log(ex.StackTrace + "\n" + ex.Message);
                    throw;
                }
                yield return sampCon;
            }
        }

        /// <summary>
        /// Returns column 0 of every row as text. GetString requires that column to hold text
        /// values.
        /// </summary>
        internal List<string> GetStringList(string sql) {
            try {
                var innerCommand = new SQLiteCommand(sql, DbConnection);
                var list = new List<string>();
                var innerReader = innerCommand.ExecuteReader();
                while (innerReader.Read()) {
                    list.Add(innerReader.GetString(0));
                }

                innerReader.Close();
                return list;
            }
            catch (Exception ex) {
                Log(ex.StackTrace + "\n" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Fills SamplesUInt16 or SamplesDouble from the stored blob. The expected byte count comes
        /// from NSamples and the element size: 2 bytes per UInt16 and 8 per double, so 1000 doubles
        /// need 8000 bytes. SampleDBID and NSamples must already be set, as ReadSampleData does.
        /// Any other sample type throws.
        /// </summary>
        internal bool LoadSampleBlob(ref SamplesContainer samp) {
            try {
                var sql = "select  SampleItems from Sample where SampleID = " + samp.SampleDBID;

                var blobSize = 0;

                if (samp.SampleType == (uint) SamplesContainer.SampleTypes.SampleTypeUInt16) {
                    blobSize = samp.NSamples*sizeof(short);
                }
                else if (samp.SampleType == (uint) SamplesContainer.SampleTypes.SampleTypeDouble) {
                    blobSize = samp.NSamples*sizeof(double);
                }
                else {
                    throw new Exception("sample type is not int or double!");
                }

                // If no row has this SampleID, the pre-sized zeroed buffer stays in place and the
                // arrays are filled with zeros.
                var blob = new byte[blobSize];

                // The reader is wrapped in using, so it is closed even when GetBytes throws.
                using (var reader = new SQLiteCommand(sql, DbConnection).ExecuteReader()) {
                    // Call Read before accessing data. 
                    while (reader.Read()) {
                        // Reading a BLOB
                        blob = GetBytes(reader, blobSize);
                    }
                }

                // GetBytes always returns an array, so this check does not stop the copy below.
                if (blob == null) return false;

                //get the data back into the array
                if (samp.SampleType == (uint) SamplesContainer.SampleTypes.SampleTypeUInt16) {
                    // BlockCopy copies raw bytes into the typed array, undoing the BitConverter
                    // encoding used on insert when both run with the same byte order.
                    samp.SamplesUInt16 = new ushort[samp.NSamples];
                    System.Buffer.BlockCopy(blob, 0, samp.SamplesUInt16, 0, blobSize);
                }
                else if (samp.SampleType == (uint) SamplesContainer.SampleTypes.SampleTypeDouble) {
                    samp.SamplesDouble = new double[samp.NSamples];
                    System.Buffer.BlockCopy(blob, 0, samp.SamplesDouble, 0, blobSize);
                }

                return true;
            }
            catch (Exception ex) {
                Log(ex.StackTrace + "\n" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Lists the columns a current database must have; ValidateDataBase adds any that are
        /// missing. Columns created by LoadSchema but absent here (such as Version or Source) are
        /// never checked.
        /// </summary>
        private void LoadCurrentTablesSchema(TableSchema sampleSetSchema, TableSchema sampleSchema) {
            sampleSetSchema.Columns.Add(new TableColumn("Name", "TEXT", NOTNULL, ""));
            sampleSetSchema.Columns.Add(new TableColumn("Comment", "TEXT", ISNULL, ""));
            sampleSetSchema.Columns.Add(new TableColumn("ItemNumber", "TEXT", ISNULL, ""));
            sampleSetSchema.Columns.Add(new TableColumn("SerialNumber", "TEXT", ISNULL, ""));
            sampleSetSchema.Columns.Add(new TableColumn("WeldmentNumber", "TEXT", ISNULL, ""));
            sampleSetSchema.Columns.Add(new TableColumn("ViewFilter", "TEXT", ISNULL, ""));
            sampleSetSchema.Columns.Add(new TableColumn("Description", "TEXT", ISNULL, ""));
            sampleSetSchema.Columns.Add(new TableColumn("GUID", "TEXT", ISNULL, ""));

            // These default strings already contain the word DEFAULT. createAlterSql only uses a
            // default when this text is non-empty.
            sampleSchema.Columns.Add(new TableColumn("DataSize", "INTEGER", ISNULL, "DEFAULT 0"));
            sampleSchema.Columns.Add(new TableColumn("SampleDataType", "INTEGER", ISNULL, "DEFAULT 0"));
            sampleSchema.Columns.Add(new TableColumn("SampleItemCount", "INTEGER", ISNULL, "DEFAULT 0"));
            sampleSchema.Columns.Add(new TableColumn("SampleItems", "BLOB", ISNULL, ""));
            sampleSchema.Columns.Add(new TableColumn("CreationDate", "TEXT", NOTNULL, ""));
            sampleSchema.Columns.Add(new TableColumn("OriginalParent", "TEXT", ISNULL, "DEFAULT 0"));
            sampleSchema.Columns.Add(new TableColumn("SampleRateInHz", "INTEGER", ISNULL, "DEFAULT 0"));
            sampleSchema.Columns.Add(new TableColumn("DurationInSeconds", "FLOAT", ISNULL, "DEFAULT 0"));
            sampleSchema.Columns.Add(new TableColumn("SampleRateInHz", "INTEGER", ISNULL, "DEFAULT 0"));
            sampleSchema.Columns.Add(new TableColumn("Provenance", "TEXT", ISNULL, ""));
            sampleSchema.Columns.Add(new TableColumn("IsSynthetic", "INTEGER", ISNULL, "DEFAULT 0"));
            sampleSchema.Columns.Add(new TableColumn("Name", "TEXT", ISNULL, ""));
            sampleSchema.Columns.Add(new TableColumn("Description", "TEXT", ISNULL, ""));
            sampleSchema.Columns.Add(new TableColumn("GUID", "TEXT", NOTNULL, ""));
            sampleSchema.Columns.Add(new TableColumn("Scale", "FLOAT", ISNULL, ""));
            sampleSchema.Columns.Add(new TableColumn("Offset", "FLOAT", ISNULL, ""));
            sampleSchema.Columns.Add(new TableColumn("Units", "TEXT", ISNULL, ""));
            sampleSchema.Columns.Add(new TableColumn("SerialNumber", "TEXT", ISNULL, ""));
            sampleSchema.Columns.Add(new TableColumn("ItemNumber", "TEXT", ISNULL, ""));
            sampleSchema.Columns.Add(new TableColumn("WeldmentNumber", "TEXT", ISNULL, ""));
        }


        internal class TableColumn {
            public TableColumn(string name, string datatype, long notNull, string defValue) {
                _name = name;
                _datatype = datatype;
                _null = notNull;
                _def_value = defValue;
            }

            private string _name;

            public string Name {
                get { return _name; }
            }

            private string _datatype;

            public string Datatype {
                get { return _datatype; }
            }

            private long _null;

            public long Null {
                get { return _null; }
            }

            private string _def_value;

            public string Def_value {
                get { return _def_value; }
            }

            /// <summary>
            /// Two columns match only when name, declared type, notnull flag and default text are
            /// all equal, using ordinal string comparison. A null argument never matches.
            /// </summary>
            public bool Matches(TableColumn colIn) {
                if (colIn == null) {
                    return false;
                }
                else {
                    if (Name.CompareTo(colIn.Name) == 0 && Datatype.CompareTo(colIn.Datatype) == 0) {
                        if (Null.CompareTo(colIn.Null) == 0 && Def_value.CompareTo(colIn.Def_value) == 0) {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// A table name plus its column list. ValidateDataBase fills it either from code or from
        /// the database.
        /// </summary>
        internal class TableSchema {
            public TableSchema(string tableName) {
                _tableName = tableName;
                Columns = new List<TableColumn>();
            }

           

            private string _tableName;

            public string TableName {
                get { return _tableName; }
            }


            public List<TableColumn> Columns = new List<TableColumn>();
        }

        /// <summary>
        /// Keeps row totals without repeated count(*) queries. Each total is the last count read
        /// from the database plus the adds recorded since then. Setting a total stores a fresh
        /// count and zeroes its add counter.
        /// </summary>
        public class DBModelCache {
            private int _nSampleSetsFromQueryingCountFromDB;
            private int _nSampleSetsAddedSinceLastQueryingCountFromDB;
            private int _nSampleContainersFromQueryingCountFromDB;
            private int _nSampleContainersAddedSinceLastQueryingCountFromDB;

            public int NSampleSets {
                get { return _nSampleSetsFromQueryingCountFromDB + _nSampleSetsAddedSinceLastQueryingCountFromDB; }
                set {
                    _nSampleSetsFromQueryingCountFromDB = value;
                    _nSampleSetsAddedSinceLastQueryingCountFromDB = 0;
                }
            }

            public int NSampleContainers {
                get { return _nSampleContainersFromQueryingCountFromDB + _nSampleContainersAddedSinceLastQueryingCountFromDB; }
                set {
                    _nSampleContainersFromQueryingCountFromDB = value;
                    _nSampleContainersAddedSinceLastQueryingCountFromDB = 0;
                }
            }

            /// <summary>
            /// Records one added set and returns the new set total.
            /// </summary>
            public int IncrementSampleSetsAddedToDBCounter() {
                _nSampleSetsAddedSinceLastQueryingCountFromDB++;
                return NSampleSets;
            }

            /// <summary>
            /// Records one added container; the value returned is the set total, not the container
            /// total.
            /// </summary>
            public int IncrementSampleContainersAddedToDBCounter() {
                _nSampleContainersAddedSinceLastQueryingCountFromDB++;
                return NSampleSets;
            }
        }

        /// <summary>
        /// Creates the Sample, SampleSet and SampleSetSample tables with plain CREATE TABLE, so it
        /// throws if any already exists. It is meant for a freshly created file, as in CreateNewDB.
        /// </summary>
        internal bool LoadSchema() {
            var retVal = false;

            try {
                //Create the Sample Table
                var schemaSql = "CREATE TABLE [Sample] (\r\n[SampleID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n[DataSize] INTEGER  NULL,\r\n[SampleDataType] INTEGER DEFAULT '0' NULL,\r\n[SampleItemCount] INTEGER DEFAULT '0' NULL,\r\n[SampleItems] BLOB  NULL,\r\n[CreationDate] TEXT  NOT NULL,\r\n[OriginalParent] INTEGER DEFAULT '0' NULL,\r\n[SampleRateInHz] INTEGER DEFAULT '0' NULL,\r\n[DurationInSeconds] FLOAT DEFAULT '0' NULL,\r\n[Provenance] TEXT  NULL,\r\n[IsSynthetic] INTEGER DEFAULT '0' NULL,\r\n[Name] TEXT  NULL,\r\n[Description] TEXT  NULL,\r\n[GUID] TEXT  UNIQUE NOT NULL,\r\n[Scale] FLOAT NULL,\r\n[Offset] FLOAT NULL,\r\n[Units] TEXT NULL,\r\n[SerialNumber] TEXT NULL,\r\n[ItemNumber] TEXT NULL,\r\n[WeldmentNumber] TEXT NULL\r\n);";

                // Sample.GUID is UNIQUE NOT NULL, and SampleID uses AUTOINCREMENT, which the
                // max(ID) lookups depend on.
                ExecuteDBNonQueryCommand(schemaSql);

                //Create the SampleSet Table
                schemaSql =
                    "CREATE TABLE [SampleSet] (\r\n[SampleSetID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n[Version] TEXT  NULL,\r\n[Name] TEXT  UNIQUE NOT NULL,\r\n[NChannels] INTEGER  NULL,\r\n[Source] TEXT  NULL,\r\n[MaxValue] FLOAT  NULL,\r\n[CreationDateTime] TEXT  NULL,\r\n[Comment] TEXT  NULL,\r\n[AnalogDataType] INTEGER  NULL,\r\n[ItemNumber] TEXT  NULL,\r\n[SerialNumber] TEXT  NULL,\r\n[WeldmentNumber] TEXT  NULL,\r\n[ViewFilter] TEXT  NULL,\r\n[Description] TEXT  NULL,\r\n[GUID] TEXT NULL\r\n); ";

                // SampleSet.Name is UNIQUE NOT NULL, so set names must be distinct across the
                // file.
                ExecuteDBNonQueryCommand(schemaSql);

                // The link table has no keys or constraints, so the same pair can be inserted more
                // than once.
                schemaSql =
                    "CREATE TABLE [SampleSetSample] (\r\n[SampleSetID] INTEGER NOT NULL,\r\n[SampleID]\r\n        INTEGER NOT NULL\r\n);";

                ExecuteDBNonQueryCommand(schemaSql);

                retVal = true;
            }
            catch (Exception ex) {
                Log("Error: Failed to load  database schema: " + ex.Message);
                Log(ex.StackTrace + "\n" + ex.Message);
                throw;
            }
            return retVal;
        }

        //SQLite can't read datetime neatively - it can only write it as a string that it can't decipher
        internal static DateTime SQLiteDateTime(string DTStr) {
            // Parses the fixed layout written by DateTimeSQLite by character position: year 0–3,
            // month 5–6, day 8–9, hour 11–12, minute 14–15, second 17–18. Shorter or differently
            // laid out text throws.
            try {
                // parse "2004-01-01 15:00:00" string
                var year = int.Parse(DTStr.Substring(0, 4)); //2004
                var month = int.Parse(DTStr.Substring(5, 2)); //01
                var day = int.Parse(DTStr.Substring(8, 2)); //01
                var hours = int.Parse(DTStr.Substring(11, 2)); //15
                var minutes = int.Parse(DTStr.Substring(14, 2)); //00
                var seconds = int.Parse(DTStr.Substring(17, 2)); //00
                // The value is built with an unspecified kind, and ToLocalTime treats unspecified
                // values as UTC. That undoes the UTC conversion done on write.
                var dt = new DateTime(year, month, day, hours, minutes, seconds);


                return dt.ToLocalTime();
            }
            catch (Exception ex) {
                Log(ex.StackTrace + "\n" + ex.Message);
                throw;
            }
        }

        private static void Log(string message) {
        }

        /// <summary>
        /// Doubles single quotes so values can sit inside SQL string literals, for example it's
        /// becomes it''s. A null value stays null, and string concatenation then writes it as an
        /// empty literal ''.
        /// </summary>
        private static string EscapeSql(string value) {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds a Sample query from the filter flags and joins each condition with " and ".
        /// Serial, weldment and item filters join SampleSet through SampleSetSample and match with
        /// LIKE, where '*' in the pattern becomes '%'. A filter whose value is null or empty is
        /// switched off on the cloned query. Matches are returned without their sample arrays.
        /// </summary>
        private IDBQueryResults ExecuteSampleQuery(IDBQuery query) {
            var sampleSelectStr = SampleSelectStr;
            try {
                var qryRslts = new DBQueryResults();
                // The name holds the FROM clause; the join tables needed by some filters are
                // appended to it.
                var whereStr = " from sample ";
                var whereCond = "";

                // Compares the stored UTC text against both bounds, each formatted the same way,
                // so the range includes both ends.
                if (query.IsFilterByDate)
                    whereCond =
                        " CreationDate between DateTime('" + DateTimeSQLite(query.StartPeriod) + "') and Datetime('" +
                        DateTimeSQLite(query.EndPeriod) + "')";

                // For example, a date filter with IsSynthetic false gives "... and  not
                // IsSynthetic", treating the stored 0 or 1 as a truth value.
                if (query.IsFilterByType) {
                    if (whereCond.Length > 0) whereCond += " and ";

                    if (query.IsSynthetic)
                        whereCond += "IsSynthetic";
                    else
                        whereCond += " not IsSynthetic";
                }

                // An empty or null name list switches the name filter off instead of producing an
                // empty IN list.
                if (query.IsFilterBySampleNames) {
                    if ((query.SampleNames == null) || query.SampleNames.Count == 0)
                        query.IsFilterBySampleNames = false;
                }
                if (query.IsFilterBySampleNames) {
                    if (whereCond.Length > 0)
                        whereCond += " and  Sample.Name in (";
                    else
                        whereCond = " Sample.Name in (";
                    // For example, names A and B give " Sample.Name in ('A','B')". A comma is
                    // written after every name that differs from the last one.
                    var last = query.SampleNames.Last<string>();
                    foreach (var sampleName in query.SampleNames) {
                        whereCond = whereCond + "'" + EscapeSql(sampleName) + "'";
                        if (sampleName != last) whereCond += ",";
                    }
                    whereCond += ")";
                }

                // A null or empty serial number switches this filter off.
                if (query.IsFilterBySerialNumber) {
                    if ((query.SerialNumber == null) || query.SerialNumber.Length <= 0) {
                        query.IsFilterBySerialNumber = false;
                    }
                }
                if (query.IsFilterBySerialNumber) {
                    whereStr += ",SampleSet, SampleSetSample ";
                    if (whereCond.Length > 0) whereCond += " and ";

                    // These join conditions link each sample to the sets it belongs to, so one
                    // sample can appear once per matching set.
                    whereCond += "Sample.SampleID = SampleSetSample.SampleID and SampleSet.SampleSetID = SampleSetSample.SampleSetID and ";
                    // The user's '*' wildcard becomes SQL LIKE's '%', so "AB*" matches every
                    // serial number starting with "AB".
                    var sn = query.SerialNumber.Replace('*', '%');
                    whereCond = whereCond + "SampleSet.SerialNumber like '" + EscapeSql(sn) + "'";
                }

                if (query.IsFilterByWeldmentNumber) {
                    if ((query.WeldmentNumber == null) || query.WeldmentNumber.Length == 0) {
                        query.IsFilterByWeldmentNumber = false;
                    }
                }

                if (query.IsFilterByWeldmentNumber) {
                    // The join tables are added to FROM here only when the sample-name filter is
                    // off; the join conditions below are added in either case.
                    if (!query.IsFilterBySampleNames)
                        whereStr += ",SampleSet, SampleSetSample ";


                    if (whereCond.Length > 0) whereCond += " and ";

                    whereCond += "Sample.SampleID = SampleSetSample.SampleID and SampleSet.SampleSetID = SampleSetSample.SampleSetID and ";
                    var wm = query.WeldmentNumber.Replace('*', '%');
                    whereCond = whereCond + "SampleSet.WeldmentNumber like '" + EscapeSql(wm) + "'";
                }

                if (query.IsFilterByItemNumber) {
                    if ((query.ItemNumber == null) || query.ItemNumber.Length == 0) {
                        query.IsFilterByItemNumber = false;
                    }
                }

                // The same join rule applies here, checked against the sample-name and weldment
                // flags.
                if (query.IsFilterByItemNumber) {
                    if (!query.IsFilterBySampleNames && !query.IsFilterByWeldmentNumber)
                        whereStr += ",SampleSet, SampleSetSample ";

                    if (whereCond.Length > 0) whereCond += " and ";

                    whereCond += "Sample.SampleID = SampleSetSample.SampleID and SampleSet.SampleSetID = SampleSetSample.SampleSetID and ";
                    var itemN = query.ItemNumber.Replace('*', '%');
                    whereCond = whereCond + "SampleSet.ItemNumber like '" + EscapeSql(itemN) + "'";
                }



                // The WHERE keyword is added only when at least one condition was built; with
                // none, every Sample row is returned.
                sampleSelectStr = sampleSelectStr + whereStr;
                if (whereCond.Length > 0) sampleSelectStr = sampleSelectStr + " where ";
                sampleSelectStr = sampleSelectStr + whereCond;
                try {
                    var cmd = new SQLiteCommand(sampleSelectStr, DbConnection);
                    qryRslts.ListOfSamplesFound = ReadSampleData(cmd);
                    // QuerySuccessful and IsSamplesFound are set only when rows were found;
                    // otherwise they keep the values DBQueryResults was built with.
                    if (qryRslts.ListOfSamplesFound.Count > 0) {
                        qryRslts.QuerySuccessful = true;
                        qryRslts.IsSamplesFound = true;
                    }
                }
                catch (Exception ex) {
                    Log(ex.Message + "/n" + ex.StackTrace);
                    Log("SQL query: " + sampleSelectStr);
                    throw;
                }
                return qryRslts;
            }
            catch (Exception ex) {
                Log(sampleSelectStr);
                Log(ex.Message + "/n" + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Builds a SampleSet query from the date, serial number, GUID, weldment and item filters.
        /// Conditions are joined with " and ", text filters match with LIKE and '*' becomes '%'.
        /// Every set found also has its linked sample metadata loaded. A set list is stored in the
        /// results only when at least one row matched.
        /// </summary>
        private IDBQueryResults ExecuteSampleSetQuery(IDBQuery query) {
            var sampleSetSelectStr = "select SampleSet.SampleSetID, SampleSet.Version, SampleSet.Name, SampleSet.NChannels, SampleSet.Source, SampleSet.MaxValue, SampleSet.CreationDateTime, SampleSet.Comment, SampleSet.AnalogDataType, SampleSet.ItemNumber, SampleSet.SerialNumber, SampleSet.WeldmentNumber, SampleSet.ViewFilter, SampleSet.Description, SampleSet.GUID  from SampleSet";
            try {
                var qryRslts = new DBQueryResults();
                var whereCond = "";

                if (query.IsFilterByDate)
                    whereCond =
                        " CreationDateTime between DateTime('" + DateTimeSQLite(query.StartPeriod) + "') and Datetime('" +
                        DateTimeSQLite(query.EndPeriod) + "')";

                // No extra tables are joined for set queries, so this stays empty.
                var whereStr = "";

                if (query.IsFilterBySerialNumber) {
                    if ((query.SerialNumber == null) || query.SerialNumber.Length <= 0) {
                        query.IsFilterBySerialNumber = false;
                    }
                }
                if (query.IsFilterBySerialNumber) {
                    if (whereCond.Length > 0) whereCond += " and ";
                    var sn = query.SerialNumber.Replace('*', '%');
                    whereCond = whereCond + "SerialNumber like '" + EscapeSql(sn) + "'";
                }

                // Unlike the other filters, a GUID filter is not switched off when its value is
                // empty, so it must hold a string.
                if (query.IsFilterByGUID) {
                    if (whereCond.Length > 0) whereCond += " and ";
                    var sn = query.GUID.Replace('*', '%');
                    whereCond = whereCond + "GUID like '" + EscapeSql(sn) + "'";
                }

                if (query.IsFilterByWeldmentNumber) {
                    if ((query.WeldmentNumber == null) || query.WeldmentNumber.Length == 0) {
                        query.IsFilterByWeldmentNumber = false;
                    }
                }

                if (query.IsFilterByWeldmentNumber) {
                    if (whereCond.Length > 0) whereCond += " and ";

                    var wm = query.WeldmentNumber.Replace('*', '%');
                    whereCond = whereCond + "WeldmentNumber like '" + EscapeSql(wm) + "'";
                }

                if (query.IsFilterByItemNumber) {
                    if ((query.ItemNumber == null) || query.ItemNumber.Length == 0) {
                        query.IsFilterByItemNumber = false;
                    }
                }

                if (query.IsFilterByItemNumber) {
                    if (whereCond.Length > 0) whereCond += " and ";
                    var itemN = query.ItemNumber.Replace('*', '%');
                    whereCond = whereCond + "ItemNumber like '" + EscapeSql(itemN) + "'";
                }

                // The WHERE keyword is added only when at least one condition was built; with
                // none, every set is returned.
                sampleSetSelectStr = sampleSetSelectStr + whereStr;
                if (whereCond.Length > 0) sampleSetSelectStr = sampleSetSelectStr + " where ";
                sampleSetSelectStr = sampleSetSelectStr + whereCond;
                var innerCommand = new SQLiteCommand(sampleSetSelectStr, DbConnection);
                var sampleSets = ReadSampleSetData(innerCommand);

                // ListOfSampleSetsFound is assigned only here, so callers such as GetSampleSet
                // depend on at least one match.
                if (sampleSets.Count() > 0) {
                    qryRslts.QuerySuccessful = true;
                    qryRslts.IsSampleSetsFound = true;
                    qryRslts.ListOfSampleSetsFound = sampleSets;
                }

                return qryRslts;
            }
            catch (Exception ex) {
                Log(sampleSetSelectStr);
                Log(ex.StackTrace + "\n" + ex.Message);
                throw;
            }
        }

        
        /// <summary>
        /// Turns each SampleSet row into a SimultaneousSamplesSet, reading columns by ordinal in
        /// the order of SampleSetSelectStr. Nullable columns are skipped when NULL and keep the
        /// object's defaults. For each row it runs a second query for the set's samples while this
        /// reader is still open. The reader is closed in the finally block.
        /// </summary>
        internal List<SimultaneousSamplesSet> ReadSampleSetData(SQLiteCommand command) {
            var listOfSamples = new List<SimultaneousSamplesSet>();

            SQLiteDataReader reader = null;

            try {
                // A failure here usually means the SQL text is malformed, so the command is logged
                // separately from row-reading errors.
                reader = command.ExecuteReader();
            }
            catch (Exception ex) {
                Log(command.ToString());
                Log(ex.StackTrace + "\n" + ex.Message + " probably sql statement bad");
                throw;
            }

            try {
                while (reader.Read()) {
                    var ss = new SimultaneousSamplesSet();
                    ss.DBId = reader.GetInt32(0);
                    if (!reader.IsDBNull(1))
                        ss.Version = reader.GetString(1);
                    if (!reader.IsDBNull(2))
                        ss.Name = reader.GetString(2);
                    if (!reader.IsDBNull(3))
                        ss.NChannels = reader.GetInt32(3);
                    if (!reader.IsDBNull(4))
                        ss.Source = reader.GetString(4);
                    if (!reader.IsDBNull(5))
                        ss.MaxValue = Convert.IsDBNull(reader.GetDouble(5)) ? (double) 0 : reader.GetDouble(5);
                    // CreationDateTime has to hold the yyyy-MM-dd HH:mm:ss text written by
                    // InsertSampleSetData, because SQLiteDateTime parses it by fixed positions.
                    var strDT = Convert.IsDBNull(reader.GetString(6)) ? "" : reader.GetString(6);
                    ss.CreationTime = SQLiteDateTime(strDT);
                    if (!reader.IsDBNull(7))
                        ss.Comment = (reader.GetString(7));
                    if (!reader.IsDBNull(8))
                        ss.AnalogDataType = (uint) (reader.GetInt32(8));
                    if (!reader.IsDBNull(9))
                        ss.ItemNumber = reader.GetString(9);
                    if (!reader.IsDBNull(10))
                        ss.SerialNumber = reader.GetString(10);
                    if (!reader.IsDBNull(11))
                        ss.WeldmentNumber = reader.GetString(11);
                    // The stored text is the ToString form written by InsertSampleSetData; it is
                    // turned back into a filter set here.
                    if (!reader.IsDBNull(12))
                        ss.ViewFilter = NamedFilterSet.DeSerializeFromStringStatic(reader.GetString(12));
                    if (!reader.IsDBNull(13))
                        ss.Description = (reader.GetString(13));
                    // The GUID text must be in a form Guid.Parse accepts, as Guid.ToString
                    // produces on insert.
                    if (!reader.IsDBNull(14))
                        ss.SampleSetGUID = Guid.Parse(reader.GetString(14));
                    // Each set costs one extra query for its linked samples, so reading N sets
                    // runs N + 1 queries.
                    ss.ListOfSamples = GetListOfSampleContainers(ss.DBId);
                    listOfSamples.Add(ss);
                }
            }
            catch (Exception ex) {
                Log(command.ToString());
                Log(ex.StackTrace + "\n" + ex.Message + "Reading sample set data");
                throw;
            }
            finally {
                reader.Close();
            }

            return listOfSamples;
        }

        /// <summary>
        /// While notifications are suspended, each change is only counted, so the
        /// SuspendModelChangedNotifications setter can fire one catch-up event. Otherwise the event
        /// is raised on the calling thread, if anyone subscribed.
        /// </summary>
        private void OnModelChangedInternal(string msg) {
            if (_suspendModelChangedNotifications) {
                _suspendedChangeNotificationsCount++;
                return;
            }

            if (OnDbModelChanged != null)
                OnDbModelChanged.Invoke(msg); //  Fire the informational library event
        }

        /// <summary>
        /// Turns each Sample row into a SamplesContainer without its sample array. Ordinals follow
        /// SampleSelectStr. NULL columns get fixed fallbacks: 0 for numbers, empty text, Scale 1,
        /// Offset 0 and Units "dBuA". The array is loaded on demand through the lazy loader set on
        /// each container.
        /// </summary>
        private List<SamplesContainer> ReadSampleData(SQLiteCommand command) {
            var listOfSamples = new List<SamplesContainer>();

            SQLiteDataReader reader = null;
            try {
                reader = command.ExecuteReader();
                
                while (reader.Read()) {
                    var samples = new SamplesContainer();
                    // SampleDBID is what InsertSampleContainerData checks later to reuse this row
                    // instead of inserting a copy.
                    samples.SampleDBID = reader.GetInt64(0);
                    // Integer columns are read as Int64, because SQLite stores integers as 64-bit
                    // values, and then narrowed.
                    samples.SampleType = Convert.IsDBNull(reader.GetValue(1)) ? (uint)0 : (uint)reader.GetInt64(1);
                    samples.NSamples = Convert.IsDBNull(reader.GetValue(2)) ? (int)0 : reader.GetInt32(2);
                    var strDT = Convert.IsDBNull(reader.GetValue(3)) ? "" : reader.GetString(3);
                    samples.CreationTime = SQLiteDateTime(strDT);
                    samples.SampleRateInHz = Convert.IsDBNull(reader.GetValue(4)) ? (int)0 : (int)reader.GetInt64(4);
                    samples.DurationInSeconds = Convert.IsDBNull(reader.GetValue(5)) ? (float)0.0 : reader.GetFloat(5);
                    samples.Provenance = Convert.IsDBNull(reader.GetValue(6)) ? "" : reader.GetString(6);
                    samples.IsSyntheticSample = Convert.IsDBNull(reader.GetValue(7))
                        ? false
                        : Convert.ToBoolean(reader.GetInt32(7));
                    // The stored GUID text is parsed back with Guid.Parse; Sample.GUID is NOT NULL
                    // in LoadSchema.
                    samples.GUID = Convert.IsDBNull(reader.GetString(8))
                        ? Guid.Empty
                        : Guid.Parse(reader.GetString(8));
                    samples.Name = Convert.IsDBNull(reader.GetValue(9)) ? "" : reader.GetString(9);
                    samples.Description = Convert.IsDBNull(reader.GetValue(10)) ? "" : reader.GetString(10);
                    // A NULL Scale falls back to 1 and a NULL Offset to 0, so samples from columns
                    // added later by ValidateDataBase keep their raw values.
                    samples.Scale = Convert.IsDBNull(reader.GetValue(11)) ? 1 : reader.GetDouble(11);
                    samples.Offset = Convert.IsDBNull(reader.GetValue(12)) ? 0 : reader.GetDouble(12);
                    samples.Units = Convert.IsDBNull(reader.GetValue(13)) ? "dBuA" : reader.GetString(13);
                    samples.SerialNumber = Convert.IsDBNull(reader.GetValue(14)) ? "" : reader.GetString(14);
                    samples.ItemNumber = Convert.IsDBNull(reader.GetValue(15)) ? "" : reader.GetString(15);
                    samples.WeldmentNumber = Convert.IsDBNull(reader.GetValue(16)) ? "" : reader.GetString(16);
                    // The delegate captures this model, so a lazy load later runs LoadSampleBlob
                    // on this model's current connection. That connection must still be open when
                    // the data is first accessed.
                    samples.LazyLoaderFunctionDel = (aSample => LoadSampleBlob(ref aSample));
                    
                    listOfSamples.Add(samples);
                }
            }
            catch (Exception ex) {
                Log(command.ToString());
                Log(ex.StackTrace + "\n" + ex.Message + "Reading sample data");
                throw;
            }
            finally {
                // The null check covers the case where ExecuteReader itself threw.
                if (reader != null) reader.Close();
            }

            return listOfSamples;
        }
        /// <summary>
        /// Returns every set with its linked sample metadata, using the same column order that
        /// ReadSampleSetData expects. With no sets, the results keep the values DBQueryResults was
        /// built with.
        /// </summary>
        public IDBQueryResults GetAllSampleSets() {
            var sampleSetSelectStr = "select SampleSet.SampleSetID, SampleSet.Version, SampleSet.Name, SampleSet.NChannels, SampleSet.Source, SampleSet.MaxValue, SampleSet.CreationDateTime, SampleSet.Comment, SampleSet.AnalogDataType, SampleSet.ItemNumber, SampleSet.SerialNumber, SampleSet.WeldmentNumber, SampleSet.ViewFilter, SampleSet.Description, SampleSet.GUID  from SampleSet";
            try {
                var qryRslts = new DBQueryResults();
                var sampleSets = new List<SimultaneousSamplesSet>();

                var cmd = new SQLiteCommand(sampleSetSelectStr, DbConnection);
                
                // The empty list created above is replaced by the one returned here.
                sampleSets = ReadSampleSetData(cmd);

                if (sampleSets.Count() > 0) {
                    qryRslts.QuerySuccessful = true;
                    qryRslts.IsSampleSetsFound = true;
                    qryRslts.ListOfSampleSetsFound = sampleSets;
                }

                return qryRslts;
            }
            catch (Exception ex) {
                Log(sampleSetSelectStr);
                Log(ex.StackTrace + "\n" + ex.Message);
                throw;
            }
        }

        private SQLiteConnection GetCurrentSqlConnection() {
            return _dbConnection;
        }
    }
}

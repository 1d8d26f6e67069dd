/*
 * Holds the fixed SQL schema for the weld monitor's local database, along with the version number,
 * folder and file name the database uses. Each table or index is a private string constant holding
 * one complete CREATE statement, and a read-only instance property exposes each constant
 * unchanged. The class has no state, so every instance returns identical strings.
 * ChannelDataIndex1 refers to the ChannelData table, so it can only run after
 * ChannelDataTableDefinition has created that table.
 */
namespace WeldMonitorCommonClasses.Model.DataAccess
{
    public class DataAccessDefinitions
    {
        /// <summary>
        /// Schema version number, exposed through DatabaseVersion. Being a const, it is copied into
        /// callers at build time, so raising it also means rebuilding any assembly that reads the
        /// property.
        /// </summary>
        const int DbVersion = 28;
        /// <summary>
        /// The path begins with a backslash and has no drive letter. On Windows it is therefore
        /// resolved against the root of the current drive, not a fixed volume.
        /// </summary>
        const string dbFolder = @"\ProgramData\EVRARIA Photonics\WeldMonitor";
        const string dbFilename = "WeldMonitor.db";

        /// <summary>
        /// A single integer column with no key, so the schema itself does not limit the table to
        /// one row.
        /// </summary>
        const string DbInfoTableDef = "CREATE TABLE [DBInfo] " +
            "([DBVersion] INTEGER NOT NULL);";
        /// <summary>
        /// CreatedWhen (TEXT) and CreatedWhenInt (INT) are both NOT NULL, so every insert must
        /// supply the creation time in both forms. Data is the only nullable payload column here.
        /// </summary>
        const string WaveformTableDef = "CREATE TABLE [Waveform] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL," +
            "[ID] TEXT NOT NULL," +
            "[Description] TEXT NOT NULL," +
            "[CreatedWhen] TEXT NOT NULL," +
            "[Data] BLOB  NULL," +
            "[SampleRateInHz] FLOAT NOT NULL," +
            "[Units] TEXT NULL," +
            "[ChannelName] TEXT NOT NULL," +
            "[CreatedWhenInt] INT NOT NULL);";
        /// <summary>
        /// DisplayOrder is a required integer, but it carries no UNIQUE constraint, so two
        /// definitions may share the same order value.
        /// </summary>
        const string UserDefinedWaveformPropertyDefinitionTableDef = "CREATE TABLE [UserDefinedWaveformPropertyDefinition] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL," +
            "[CreatedWhen] TEXT NOT NULL," +
            "[DisplayName] TEXT NOT NULL," +
            "[DisplayOrder] INTEGER NOT NULL);";
        /// <summary>
        /// The composite primary key allows one Value per waveform and property pair. A second
        /// insert for the same pair fails unless it is written as a replace or an update.
        /// </summary>
        const string UserDefinedWaveformPropertyValueTableDef = "CREATE TABLE [UserDefinedWaveformPropertyValue] " +
            "([WaveformGuid] TEXT NOT NULL," +
            "[PropertyGuid] TEXT NOT NULL," +
            "[Value] TEXT NOT NULL," +
            "PRIMARY KEY (WaveformGuid,PropertyGuid));";
        /// <summary>
        /// Only the identity columns are stored here. The samples that belong to a data set live in
        /// DataSetSample.
        /// </summary>
        const string DataSetTableDef = "CREATE TABLE [DataSet] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL," +
            "[ID] TEXT NOT NULL," +
            "[Description] TEXT NOT NULL," +
            "[CreatedWhen] TEXT NOT NULL);";
        /// <summary>
        /// Everything past CreatedWhen is nullable, so rows may lack a device, a reference limit,
        /// or the header fields from HeaderVersion through DataSizeBytes. ItemGuid and WeldmentGuid
        /// share one source line but are two separate columns.
        /// </summary>
        const string SampleTableDef = "CREATE TABLE [Sample] " +
            "([Guid] TEXT  PRIMARY KEY NOT NULL," +
            "[ID] TEXT NOT NULL," +
            "[Description] TEXT NOT NULL," +
            "[CreatedWhen] TEXT NOT NULL," +
            "[DeviceGuid] TEXT NULL," +
            "[ReferenceLimitGuid] TEXT NULL," +
            "[Comment] TEXT NULL," +
            "[ReferenceLimitsCheckResult] INT NULL," +
            "[ItemGuid] TEXT NULL,[WeldmentGuid] TEXT NULL," +
            "[SerialNumber] TEXT NULL," +
            "[HeaderVersion] INT NULL," +
            "[SampleDataType] INT NULL," +
            "[WordBytes] INT NULL," +
            "[SamplePeriodNs] INT NULL," +
            "[AnalogChannelCount] INT NULL," +
            "[DigitalChannelCount] INT NULL," +
            "[DataReadingsCount] INT NULL," +
            "[DataReadingSizeBytes] INT NULL," +
            "[DataSizeBytes] INT NULL);";
        /// <summary>
        /// AnalysisParametersGuid has no NOT NULL, so it may be null. ItemGuid, WeldmentGuid and
        /// DeviceGuid are required. SQL type names are case-insensitive, so Text here means the
        /// same as TEXT.
        /// </summary>
        const string ReferenceLimitTableDef = "CREATE TABLE [ReferenceLimit] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL," +
            "[ID] TEXT NOT NULL," +
            "[Description] TEXT NOT NULL," +
            "[CreatedWhen] TEXT NOT NULL," +
            "[AnalysisParametersGuid] Text," +
            "[ItemGuid] Text NOT NULL,[WeldmentGuid] Text NOT NULL," +
            "[DeviceGuid] Text NOT NULL);";
        /// <summary>
        /// Items have only identity columns. Weldment rows point back to an item through their
        /// required ItemGuid.
        /// </summary>
        const string ItemTableDef = "CREATE TABLE [Item] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL,[ID] TEXT NOT NULL," +
            "[Description] TEXT NOT NULL," +
            "[CreatedWhen] TEXT NOT NULL);";
        const string WeldmentTableDef = "CREATE TABLE [Weldment] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL,[ItemGuid] TEXT NOT NULL," +
            "[ID] TEXT NOT NULL," +
            "[Description] TEXT NULL," +
            "[CreatedWhen] TEXT NOT NULL);";
        /// <summary>
        /// StartTime, UpperLimit and LowerLimit are required binary blobs. This schema does not
        /// define how they are laid out, so the reading and writing code must agree on that format.
        /// </summary>
        const string ChannelReferenceLimitTableDef = "CREATE TABLE [ChannelReferenceLimit] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL," +
            "[ChannelGuid] TEXT NOT NULL," +
            "[ReferenceLimitGuid] TEXT NOT NULL," +
            "[Filter] REAL NOT NULL," +
            "[StartTime] BLOB NOT NULL," +
            "[UpperLimit] BLOB NOT NULL," +
            "[LowerLimit] BLOB NOT NULL);";
        /// <summary>
        /// WeldDuration, DataRate and CoalescePeriod are reals, RearmDelay is an integer and
        /// TriggerType is text. All of them are required.
        /// </summary>
        const string ProbeDefinitionTableDef = "CREATE TABLE [ProbeDefinition] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL," +
            "[ID] TEXT NOT NULL," +
            "[Description] TEXT NOT NULL," +
            "[CreatedWhen] TEXT NOT NULL," +
            "[WeldDuration] REAL NOT NULL," +
            "[DataRate] REAL NOT NULL," +
            "[CoalescePeriod] REAL NOT NULL," +
            "[TriggerType] TEXT NOT NULL," +
            "[RearmDelay] INT NOT NULL);";
        /// <summary>
        /// Channels of a probe are linked through ProbeDefinitionProbeChannel, not through a column
        /// in this table.
        /// </summary>
        const string ProbeChannelTableDef = "CREATE TABLE [ProbeChannel] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL," +
            "[ID] TEXT NOT NULL);";
        /// <summary>
        /// FilterAllFrequency and FilterType are the only settings stored directly. Per-channel
        /// frequencies go in FilterFrequency, keyed by AnalysisParameterSetGuid.
        /// </summary>
        const string AnalysisParameterSetTableDef = "CREATE TABLE [AnalysisParameterSet] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL," +
            "[ID] TEXT NOT NULL," +
            "[Description] TEXT NOT NULL," +
            "[CreatedWhen] TEXT NOT NULL," +
            "[FilterAllFrequency] REAL NOT NULL,[FilterType] INT NOT NULL);";
        /// <summary>
        /// This table, ChannelSelector and SampleSelector share one shape: a link to a parameter
        /// set plus an integer Selected flag. None of them has a unique constraint on the pair, so
        /// the schema permits several rows for the same item and set.
        /// </summary>
        const string DataSetSelectorTableDef = "CREATE TABLE [DataSetSelector] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL," +
            "[DataSetGuid] TEXT NOT NULL," +
            "[AnalysisParameterSetGuid] TEXT NOT NULL," +
            "[Selected] INTEGER NOT NULL);";
        const string ChannelSelectorTableDef = "CREATE TABLE [ChannelSelector] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL," +
            "[ChannelGuid] TEXT NOT NULL," +
            "[AnalysisParameterSetGuid] TEXT NOT NULL," +
            "[Selected] INTEGER NOT NULL);";
        const string SampleSelectorTableDef = "CREATE TABLE [SampleSelector] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL," +
            "[SampleGuid] TEXT NOT NULL," +
            "[AnalysisParameterSetGuid] TEXT NOT NULL," +
            "[Selected] INTEGER NOT NULL);";
        /// <summary>
        /// Holds one filter frequency per channel and parameter set. Nothing in the schema stops a
        /// pair from appearing twice.
        /// </summary>
        const string FilterFrequencyTableDef = "CREATE TABLE [FilterFrequency] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL," +
            "[ChannelGuid] TEXT NOT NULL," +
            "[AnalysisParameterSetGuid] TEXT NOT NULL," +
            "[FilterFrequency] REAL NOT NULL);";
        /// <summary>
        /// The table has only a primary key column.
        /// </summary>
        const string ReferenceLimitParametersTableDef = "CREATE TABLE [ReferenceLimitParameters] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL);";
        /// <summary>
        /// The upper and lower limits each carry the same four settings: a Selected flag, an
        /// integer segment size, and real offset and fraction values. All of them are required.
        /// </summary>
        const string ChannelReferenceLimitParametersTableDef = "CREATE TABLE [ChannelReferenceLimitParameters] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL," +
            "[AnalysisParameterSetGuid] TEXT NOT NULL," +
            "[ChannelGuid] TEXT NOT NULL," +
            "[UpperLimitSelected] INTEGER NOT NULL," +
            "[UpperLimitSegmentSize] INTEGER NOT NULL," +
            "[UpperLimitOffset] REAL NOT NULL," +
            "[UpperLimitFraction] REAL NOT NULL," +
            "[LowerLimitSelected] INTEGER NOT NULL," +
            "[LowerLimitSegmentSize] INTEGER NOT NULL," +
            "[LowerLimitOffset] REAL NOT NULL," +
            "[LowerLimitFraction] REAL NOT NULL);";
        /// <summary>
        /// This link table has no primary key or unique constraint, so the same data set and sample
        /// pair can be inserted more than once.
        /// </summary>
        const string DataSetSampleTableDef = "CREATE TABLE [DataSetSample] (" +
            "[DataSetGuid] TEXT NOT NULL," +
            "[SampleGuid] TEXT NOT NULL);";
        /// <summary>
        /// Like DataSetSample, this link table has no key, so repeated pairs are not rejected.
        /// </summary>
        const string ProbeDefinitionProbeChannelTableDef = "CREATE TABLE [ProbeDefinitionProbeChannel] " +
            "([ProbeDefinitionGuid] TEXT NOT NULL," +
            "[ProbeChannelGuid] TEXT NOT NULL);";
        /// <summary>
        /// SupportsBonjour and ManuallyEntered are required integer flags. IPAddress and Port are
        /// nullable, so a device row can exist without a network address.
        /// </summary>
        const string DeviceTableDef = "CREATE TABLE [Device] (" +
            "[Guid] TEXT PRIMARY KEY NOT NULL," +
            "[ID] TEXT NOT NULL," +
            "[SupportsBonjour] INTEGER NOT NULL," +
            "[ManuallyEntered] INTEGER NOT NULL," +
            "[IPAddress] TEXT NULL," +
            "[Port] INTEGER NULL);";
        /// <summary>
        /// Each row stores one channel's data for one sample, identified by ChannelGuid and
        /// SampleGuid. Scale, Offset, Units, Flags and DataValueSizeBits are nullable.
        /// </summary>
        const string ChannelDataTableDef =
            "CREATE TABLE [ChannelData] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL," +
            "[CreatedWhen] TEXT NOT NULL," +
            "[ChannelGuid] Text NOT NULL," +
            "[SampleGuid] Text NOT NULL," +
            "[Data] BLOB  NULL," +
            "[SampleRateInHz] FLOAT NOT NULL," +
            "[Scale] FLOAT NULL," +
            "[Offset] FLOAT NULL," +
            "[Units] TEXT NULL," +
            "[Flags] INT NULL," +
            "[DataValueSizeBits] INT NULL);";
        /// <summary>
        /// Indexes ChannelData by SampleGuid, which speeds up queries that fetch all channel data
        /// for one sample. The table must already exist when this runs.
        /// </summary>
        const string ChannelDataIdx1 = "CREATE INDEX ChannelDataIdxSampleGuid on ChannelData (SampleGuid)";
        /// <summary>
        /// This matches ChannelData except that it has no ChannelGuid column. Digital data is tied
        /// to its channels through DigitalDataDigitalChannel.
        /// </summary>
        const string DigitalChannelDataTableDef =
            "CREATE TABLE [DigitalChannelData] " +
            "([Guid] TEXT PRIMARY KEY NOT NULL," +
            "[CreatedWhen] TEXT NOT NULL," +
            "[SampleGuid] Text NOT NULL," +
            "[Data] BLOB  NULL," +
            "[SampleRateInHz] FLOAT NOT  NULL," +
            "[Scale] FLOAT NULL," +
            "[Offset] FLOAT NULL," +
            "[Units] TEXT NULL," +
            "[Flags] INT NULL," +
            "[DataValueSizeBits] INT NULL);";
        /// <summary>
        /// Channel and DigitalChannel have the same column list, so a change to one is not
        /// reflected in the other unless both strings are edited.
        /// </summary>
        const string ChannelTableDef =
            "CREATE TABLE [Channel] " +
            "([Guid] TEXT  PRIMARY KEY NOT NULL," +
            "[ID] TEXT NOT NULL," +
            "[Description] TEXT NULL," +
            "[DataSize] INT NULL," +
            "[Flags] INT NULL," +
            "[Scale] FLOAT NULL," +
            "[Offset] FLOAT NULL," +
            "[Units] TEXT NULL);";
        const string DigitalChannelTableDef =
           "CREATE TABLE [DigitalChannel] " +
           "([Guid] TEXT  PRIMARY KEY NOT NULL," +
           "[ID] TEXT NOT NULL," +
           "[Description] TEXT NULL," +
           "[DataSize] INT NULL," +
           "[Flags] INT NULL," +
           "[Scale] FLOAT NULL," +
           "[Offset] FLOAT NULL," +
           "[Units] TEXT NULL);";
        /// <summary>
        /// This link table has no key, so the schema allows duplicate pairs, and any number of
        /// channels can point at one digital data row.
        /// </summary>
        const string DigitalDataDigitalChannelTableDef =
            "CREATE TABLE [DigitalDataDigitalChannel] " +
            "([DigitalDataGuid] TEXT NOT NULL," +
            "[DigitalChannelGuid] TEXT NOT NULL);";

        /// <summary>
        /// Returns the same compile-time constant on every call.
        /// </summary>
        public int DatabaseVersion { get { return DbVersion; } }

        public string DbFolder { get { return dbFolder; } }
        public string DbFilename { get { return dbFilename; } }

        /// <summary>
        /// Each property below returns its constant unchanged, so the SQL text is identical for
        /// every instance and every call.
        /// </summary>
        public string DbInfoTableDefinition { get { return DbInfoTableDef; } }
        public string WaveformTableDefinition { get { return WaveformTableDef; } }
        public string UserDefinedWaveformPropertyDefinitionTableDefinition { get { return UserDefinedWaveformPropertyDefinitionTableDef; } }
        public string UserDefinedWaveformPropertyValueTableDefinition { get { return UserDefinedWaveformPropertyValueTableDef; } }
        public string SampleTableDefinition { get { return SampleTableDef; } }
        public string DeviceTableDefinition { get { return DeviceTableDef; } }
        public string ReferenceLimitTableDefinition { get { return ReferenceLimitTableDef; } }
        public string ItemTableDefinition { get { return ItemTableDef; } }
        public string ChannelReferenceLimitTableDefinition { get { return ChannelReferenceLimitTableDef; } }
        public string DataSetTableDefinition { get { return DataSetTableDef; } }
        public string DataSetSampleTableDefinition { get { return DataSetSampleTableDef; } }
        public string WeldmentTableDefinition { get { return WeldmentTableDef; } }
        public string ProbeDefinitionTableDefinition { get { return ProbeDefinitionTableDef; } }
        public string ProbeChannelTableDefinition { get { return ProbeChannelTableDef; } }
        public string ProbeDefinitionProbeChannelTableDefinition { get { return ProbeDefinitionProbeChannelTableDef; } }
        public string AnalysisParameterSetTableDefinition { get { return AnalysisParameterSetTableDef; } }
        public string DataSetSelectorTableDefinition { get { return DataSetSelectorTableDef; } }
        public string ChannelSelectorTableDefinition { get { return ChannelSelectorTableDef; } }
        public string SampleSelectorTableDefinition { get { return SampleSelectorTableDef; } }
        public string FilterFrequencyTableDefinition { get { return FilterFrequencyTableDef; } }
        public string ReferenceLimitParametersTableDefinition { get { return ReferenceLimitParametersTableDef; } }
        public string ChannelReferenceLimitParametersTableDefinition { get { return ChannelReferenceLimitParametersTableDef; } }

        public string ChannelDataTableDefinition { get { return ChannelDataTableDef; } }
        /// <summary>
        /// Unlike the other members, this returns an index statement, which depends on the
        /// ChannelData table already existing.
        /// </summary>
        public string ChannelDataIndex1 { get { return ChannelDataIdx1; } }
        public string ChannelTableDefinition { get { return ChannelTableDef; } }
        public string DigitalChannelDataTableDefinition { get { return DigitalChannelDataTableDef; } }
        public string DigitalChannelTableDefinition { get { return DigitalChannelTableDef; } }
        /// <summary>
        /// The link table returned here joins DigitalChannelData rows to DigitalChannel rows.
        /// </summary>
        public string DigitalDataDigitalChannelTableDefinition { get { return DigitalDataDigitalChannelTableDef; } }
    }
}

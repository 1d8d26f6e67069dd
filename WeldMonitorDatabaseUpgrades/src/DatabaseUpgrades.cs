/*
 * Brings an existing SQLite database up to the version given by
 * DataAccessDefinitions.DatabaseVersion, starting from any stored version of 13 or later.
 * DatabaseRequiresUpgrade reads the stored number into a field. UpgradeDatabase then uses that
 * number to pick the first per-version step and runs each later step in turn, stopping at the
 * first step that returns false. Every step after the first copies the database file to a
 * versioned backup. It then rebuilds each changed table by creating a "New" table from the current
 * definition, copying the rows across with fixed values for columns not read from the old table,
 * and swapping it in with Replace. Finally it writes its number into DBInfo. Errors are logged
 * through NLog and shown in Windows Forms message boxes, and each step turns any exception in its
 * body into a false result.
 */
using System;
using System.Linq;
using System.Text;
using NLog;

namespace WeldMonitorDatabaseUpgrades
{
    public class DatabaseUpgrades
    {
        /// <summary>
        /// Copy of DataAccessDefinitions.DatabaseVersion, taken each time DatabaseRequiresUpgrade
        /// reaches that line.
        /// </summary>
        private int latestDatabaseVersion;
        /// <summary>
        /// Stored version read from the database by DatabaseRequiresUpgrade, and the only input
        /// UpgradeDatabase uses to choose its first step. It is not updated as steps finish. If
        /// UpgradeDatabase runs without that call first, the field keeps its default 0, which
        /// passes the &lt;= 13 test, so the chain starts at the 13-to-14 step.
        /// </summary>
        private int currentDatabaseVersion;

        /// <summary>
        /// Returns false when DataAccessor has no SqLiteConnection, or when the stored version
        /// equals the latest. Any other stored number, lower or higher, gives true. It also fills
        /// both version fields, and UpgradeDatabase depends on them, so this call must come first.
        /// </summary>
        public bool DatabaseRequiresUpgrade()
        {
            // Starts true so that every outcome other than the two explicit false cases reports
            // that an upgrade is needed.
            bool retVal = true;
            WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions dad =
                new WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions();

            // The latest version is read before the connection check, so latestDatabaseVersion is
            // set even when the method then returns false.
            latestDatabaseVersion = dad.DatabaseVersion;

            WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da =
                new WeldMonitorCommonClasses.Model.DataAccess.DataAccessor();

            // Check if database exists
            if (da.SqLiteConnection == null)
            {
                // With no connection, currentDatabaseVersion is left as it was, and the caller is
                // told no upgrade is needed.
                return false;
            }
            // Get the database version
            currentDatabaseVersion = da.GetDBVersion();

            // Only exact equality counts as up to date. With a latest of 28, a stored 26 gives
            // true, 28 gives false, and 30 also gives true, because only the == test can clear
            // retVal.
            if (currentDatabaseVersion == latestDatabaseVersion)
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Returns true only if every step that ran succeeded. A failure in any step stops the
        /// chain there.
        /// </summary>
        public bool UpgradeDatabase()
        {
            // retVal starts false, so when the stored version is above 27 no test below passes, no
            // step runs, and the method reports false.
            bool retVal = false;

            // Every test compares against the starting version, not against what the step before
            // wrote, so once one test passes every later one passes too. For example, a stored 19
            // skips the first six steps. It then runs 19-to-20, 20-to-21 and each later step in
            // order, each working from the version the previous step left.
            if (currentDatabaseVersion <= 13)
            {
                // The 13-to-14 step is the only one that takes no backup before it changes the
                // database.
                retVal = UpgradeDatabaseVersion13to14();
                if (!retVal)
                {
                    // A false result ends the chain here, so later steps never run against a
                    // database whose previous step did not finish.
                    return retVal;
                }
            }

            if (currentDatabaseVersion <= 14)
            {
                retVal = UpgradeDatabaseVersion14to15();
                if (!retVal)
                {
                    return retVal;
                }
            }

            if (currentDatabaseVersion <= 15)
            {
                retVal = UpgradeDatabaseVersion15to16();
                if (!retVal)
                {
                    return retVal;
                }
            }

            if (currentDatabaseVersion <= 16)
            {
                retVal = UpgradeDatabaseVersion16to17();
                if (!retVal)
                {
                    return retVal;
                }
            }

            if (currentDatabaseVersion <= 17)
            {
                retVal = UpgradeDatabaseVersion17to18();
                if (!retVal)
                {
                    return retVal;
                }
            }

            if (currentDatabaseVersion <= 18)
            {
                retVal = UpgradeDatabaseVersion18to19();
                if (!retVal)
                {
                    return retVal;
                }
            }

            if (currentDatabaseVersion <= 19)
            {
                retVal = UpgradeDatabaseVersion19to20();
                if (!retVal)
                {
                    return retVal;
                }
            }

            if (currentDatabaseVersion <= 20)
            {
                retVal = UpgradeDatabaseVersion20to21();
                if (!retVal)
                {
                    return retVal;
                }
            }

            if (currentDatabaseVersion <= 21)
            {
                retVal = UpgradeDatabaseVersion21to22();
                if (!retVal)
                {
                    return retVal;
                }
            }

            // The following steps also stop the chain at the first failure.
            if (currentDatabaseVersion <= 22)
            {
                retVal = UpgradeDatabaseVersion22to23();
                if (!retVal)
                {
                    return retVal;
                }
            }

            if (currentDatabaseVersion <= 23)
            {
                retVal = UpgradeDatabaseVersion23to24();
                if (!retVal)
                {
                    return retVal;
                }
            }

            if (currentDatabaseVersion <= 24)
            {
                retVal = UpgradeDatabaseVersion24to25();
                if (!retVal)
                {
                    return retVal;
                }
            }

            if (currentDatabaseVersion <= 25)
            {
                retVal = UpgradeDatabaseVersion25to26();
                if (!retVal)
                {
                    return retVal;
                }
            }

            if (currentDatabaseVersion <= 26)
            {
            }

            if (currentDatabaseVersion <= 27)
            {
                // Last step in the chain. Its result is returned as it stands, so no early return
                // is needed after it.
                retVal = UpgradeDatabaseVersion27to28();
            }

            return retVal;
        }

        /// <summary>
        /// Creates four tables (Weldment, ProbeDefinition, ProbeChannel and
        /// ProbeDefinitionProbeChannel) straight from their current definitions, copying no data.
        /// It then sets DBVersion to 14. Any exception from these five statements is logged and
        /// shown to the user, and the step returns false.
        /// </summary>
        private bool UpgradeDatabaseVersion13to14()
        {
            bool retVal = false;

            try
            {
                WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessor();

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions dad =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions();

                string q = "";
                q = dad.WeldmentTableDefinition;
                da.ExecuteQuery(q);

                q = dad.ProbeDefinitionTableDefinition;
                da.ExecuteQuery(q);

                q = dad.ProbeChannelTableDefinition;
                da.ExecuteQuery(q);

                q = dad.ProbeDefinitionProbeChannelTableDefinition;
                da.ExecuteQuery(q);

                // Each step except the last writes its own target version. The last step writes
                // dad.DatabaseVersion, the latest version, so the stored number reaches the latest
                // only when the chain finishes.
                q = "Update [DBInfo] set DBVersion = 14";
                da.ExecuteQuery(q);

                retVal = true;
            }
            catch (Exception e)
            {
                // Only the exception is logged here, with no extra text. The modal box blocks
                // until the user closes it, after which the false result stops UpgradeDatabase
                // before any later step.
                logger.Error(e);
                System.Windows.Forms.MessageBox.Show("Error upgrading database. You should not continue to run this software.");
            }
            return retVal;
        }

        /// <summary>
        /// Rebuilds Item, Weldment, Sample, ChannelData, ReferenceLimit, ChannelReferenceLimit and
        /// ProbeDefinition. New GUID columns are filled from the old link tables, and for item and
        /// weldment links, from the number columns of the old Sample table. The step then creates
        /// seven analysis tables and drops nine link tables. Order matters: each lookup must run
        /// while the tables it reads still have their old form, and the link tables are dropped
        /// only after every update that reads them.
        /// </summary>
        private bool UpgradeDatabaseVersion14to15()
        {
            bool retVal = false;

            try
            {
                logger.Info("Upgrading database from version 14 to 15");

                // The backup is named for the version being left, so this call writes a file whose
                // name ends in _14.db. If the copy cannot be made, the step stops before it
                // touches any table.
                bool saveResult = BackupDatabase("14");
                if (false == saveResult)
                {
                    logger.Error("Database backup was not successful");
                    System.Windows.Forms.MessageBox.Show("Unable to create backup copy of current database prior to database upgrade.  You should not continue to use this software.");

                    return retVal;
                }
                logger.Info("Database version 14 successfully backed up");

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessor();

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions dad =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions();

                string q = "";

                // Create new tables
                //  Item
                q = dad.ItemTableDefinition;
                // Only the bracketed form [Item] is rewritten, so the shared definition must spell
                // the table name that way for the side table to be created as ItemNew while the
                // old Item still holds the rows.
                q = q.Replace("[Item]", "[ItemNew]");
                da.ExecuteQuery(q);
                logger.Info("Created table ItemNew");

                // Insert into new Item table
                q = "Insert into [ItemNew] (guid, Id, Description, CreatedWhen) ";
                // Every copied Item row gets the same CreatedWhen. That value is the local time
                // when this string is built, formatted by DateTime.ToString under the current
                // culture, not any time stored in the old row.
                q = q + "Select guid, Id, Description, '" + DateTime.Now.ToString() +"'";
                q = q + "From Item";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Copied Item data to ItemNew");

                //  Drop Item and replace with ItemNew
                Replace(da, "Item");
                logger.Info("Replaced Item table");

                // Weldment
                q = dad.WeldmentTableDefinition;
                q = q.Replace("[Weldment]", "[WeldmentNew]");
                da.ExecuteQuery(q);
                logger.Info("Created table WeldmentNew");

                // Insert into new Weldment table
                q = "Insert into [WeldmentNew] (guid, ItemGuid, Id, Description, CreatedWhen) ";
                // ItemGuid starts as a filler. The update below has no WHERE clause, so it
                // overwrites the column on every Weldment row, with NULL where no sample links the
                // weldment to an item.
                q = q + "Select guid, " + Guid.Empty.ToString() + "," +
                    "Id, Description, '" + DateTime.Now.ToString() + "'";
                q = q + "From Weldment";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Copied Weldment data to WeldmentNew");

                // Import the item guids
                q = "Update [WeldmentNew] ";
                // The correlated subquery finds the Item whose Id equals the ItemNumber of an old
                // Sample row whose WeldmentNumber equals this weldment's Id. [Item] is already the
                // rebuilt table here, with its guid values copied unchanged. Sample is still the
                // old table that holds these number columns. As a scalar subquery, SQLite yields
                // the first matching row, or NULL when none matches.
                q = q + "Set ItemGuid = (Select i.Guid From [Item] i ";
                q = q + "join Sample s on s.ItemNumber = i.Id ";
                q = q + "where s.WeldmentNumber = [WeldmentNew].Id)";
                q = q + ";";
                try
                {
                    // This lookup has its own catch, so its failure is logged with its own text
                    // before the rethrow sends control to the step's outer catch.
                    da.ExecuteQuery(q);
                    logger.Info("Set item guids");
                }
                catch (Exception e)
                {
                    logger.Error(e, "Error updating itemguid in weldment table");
                    throw;
                }

                //  Drop Weldment and replace with WeldmentNew
                Replace(da, "Weldment");
                // Weldment is replaced before SampleNew's WeldmentGuid lookup runs, so that lookup
                // reads the rebuilt table, whose guid values were copied from the old one.
                logger.Info("Replaced Weldment table");

                // Sample
                q = dad.SampleTableDefinition;
                q = q.Replace("[Sample]", "[SampleNew]");
                da.ExecuteQuery(q);
                logger.Info("Created table SampleNew");

                // Insert into new Sample table
                q = "Insert into[SampleNew] (guid, Id, Description, CreatedWhen, Deviceguid, ReferenceLimitGuid, Comment, ReferenceLimitsCheckResult, ItemGuid, WeldmentGuid, SerialNumber) ";
                // Distinct drops rows that are identical in every selected column. DeviceGuid,
                // ReferenceLimitGuid, ItemGuid and WeldmentGuid start as NULL and are filled by
                // the four updates that follow.
                q = q + "Select distinct s.guid, s.Id, s.Description, s.CreatedWhen, null, null, s.Comment, s.ReferenceLimitsCheckResult, null,null, s.SerialNumber ";
                q = q + "from Sample s ";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Copied Sample data to SampleNew");

                // Import sample device guid
                q = "Update [SampleNew] ";
                // If a sample appears more than once in SampleDevice, the scalar subquery takes
                // the first row SQLite returns. A sample with no row keeps NULL.
                q = q + "Set DeviceGuid = (Select DeviceGuid From [SampleDevice] sd ";
                q = q + "where sd.SampleGuid = [SampleNew].Guid)";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Set device guids");

                // Import the sample reference limit guid
                q = "Update [SampleNew] ";
                q = q + "Set ReferenceLimitGuid = (Select ReferenceLimitGuid From [SampleReferenceLimit] srl ";
                q = q + "where srl.SampleGuid = [SampleNew].Guid)";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Set reference limit guids");

                // Import the sample item guid
                q = "Update [SampleNew] ";
                // The old Sample row with the same Guid supplies ItemNumber. Its match against the
                // rebuilt Item's Id gives the GUID, so this must run before Replace swaps Sample
                // below.
                q = q + "Set ItemGuid = (Select i.Guid From [Item] i ";
                q = q + "join Sample s on s.ItemNumber = i.Id ";
                q = q + "where s.Guid = [SampleNew].Guid)";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Set item guids");

                // Import the sample weldment guid
                q = "Update [SampleNew] ";
                // [Weldment] is the rebuilt table, while Sample is still the old one that holds
                // WeldmentNumber. Both facts depend on the replacements happening in this exact
                // order.
                q = q + "Set WeldmentGuid = (Select w.Guid From [Weldment] w ";
                q = q + "join Sample s on s.WeldmentNumber = w.Id ";
                q = q + "where s.Guid = [SampleNew].Guid)";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Set weldment guids");

                //  Drop Sample and replace with SampleNew
                Replace(da, "Sample");
                logger.Info("Replaced Sample table");

                // ChannelData
                q = dad.ChannelDataTableDefinition;
                q = q.Replace("[ChannelData]", "[ChannelDataNew]");
                da.ExecuteQuery(q);
                logger.Info("Created table ChannelDataNew");

                // Insert into new ChannelData table
                q = "Insert into [ChannelDataNew] (Guid, CreatedWhen, ChannelGuid, SampleGuid, Data, SampleRateInHz, Scale, Offset, Units) ";
                // ChannelGuid and SampleGuid are written as Guid.Empty text and then overwritten
                // by the two updates below. Those updates have no WHERE clause, so rows missing
                // from the link tables end up NULL.
                q = q + "Select Distinct Guid, CreatedWhen, '" + Guid.Empty.ToString() + "', '" +
                    Guid.Empty.ToString() + "', Data, SampleRateInHz, Scale, Offset, Units ";
                q = q + "From ChannelData";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Copied ChannelData data to ChannelDataNew");

                // Import the channel data guid
                q = "Update [ChannelDataNew] ";
                // ChannelChannelData and SampleChannelData are read here and dropped at the end of
                // the step, so these updates must stay ahead of the drops.
                q = q + "Set ChannelGuid = (Select ChannelGuid from ChannelChannelData ccd ";
                q = q + "where ccd.ChannelDataGuid = [ChannelDataNew].Guid)";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Set channel guids");

                // Import the sample guid
                q = "Update [ChannelDataNew] ";
                q = q + "Set SampleGuid = (Select SampleGuid from SampleChannelData scd ";
                q = q + "where scd.ChannelDataGuid = [ChannelDataNew].Guid)";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Set sample guids");

                //  Drop ChannelData and replace with ChannelDataNew
                Replace(da, "ChannelData");
                logger.Info("Replaced ChannelData table");

                // ReferenceLimit
                q = dad.ReferenceLimitTableDefinition;
                q = q.Replace("[ReferenceLimit]", "[ReferenceLimitNew]");
                da.ExecuteQuery(q);
                logger.Info("Created table ReferenceLimitNew");

                // Insert into new ReferenceLimit table
                q = "Insert into [ReferenceLimitNew] (Guid, ID, Description, CreatedWhen, AnalysisParametersGuid, ItemGuid, WeldmentGuid, DeviceGuid) ";
                // CreatedWhen is set to the current time, and all four GUID columns get Guid.Empty
                // text. Only ItemGuid and DeviceGuid are looked up afterwards, so
                // AnalysisParametersGuid and WeldmentGuid keep that text on every row.
                q = q + "Select Distinct Guid, ID, Description, '" + DateTime.Now.ToString() + "', '" +
                    Guid.Empty.ToString() + "', '" +
                    Guid.Empty.ToString() + "', '" +
                    Guid.Empty.ToString() + "', '" +
                    Guid.Empty.ToString() + "' ";
                q = q + "From ReferenceLimit";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Copied ReferenceLimit data to ReferenceLimitNew");

                // Import the reference limitItemGuid
                q = "Update [ReferenceLimitNew] ";
                // Rows with no ReferenceLimitItem entry get NULL here, replacing the Guid.Empty
                // text the insert wrote.
                q = q + "Set ItemGuid = (Select ItemGuid from ReferenceLimitItem rli ";
                q = q + "where rli.ReferenceLimitGuid = [ReferenceLimitNew].Guid)";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Set item guids");

                // Import the reference limit DeviceGuid
                q = "Update [ReferenceLimitNew] ";
                q = q + "Set DeviceGuid = (Select DeviceGuid from ReferenceLimitDevice rld ";
                q = q + "where rld.ReferenceLimitGuid = [ReferenceLimitNew].Guid)";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Set device guids");

                //  Drop ReferenceLimit and replace with ReferenceLimitNew
                Replace(da, "ReferenceLimit");
                logger.Info("Replaced ReferenceLimit table");

                // ChannelReferenceLimit
                q = dad.ChannelReferenceLimitTableDefinition;
                q = q.Replace("[ChannelReferenceLimit]", "[ChannelReferenceLimitNew]");
                da.ExecuteQuery(q);
                logger.Info("Created table ChannelReferenceLimitNew");

                // Insert into new ChannelReferenceLimit table
                q = "Insert into [ChannelReferenceLimitNew] (Guid, ChannelGuid, ReferenceLimitGuid, Filter, StartTime, UpperLimit, LowerLimit) ";
                // Filter, StartTime, UpperLimit and LowerLimit are copied as stored. Only the two
                // link GUIDs are new, and they are filled from ChannelReferenceLimitChannel and
                // ReferenceLimitChannelReferenceLimit.
                q = q + "Select Distinct Guid, '" + Guid.Empty.ToString() + "', '" +
                    Guid.Empty.ToString() + "',Filter, StartTime, UpperLimit, LowerLimit ";
                q = q + "From ChannelReferenceLimit";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Copied ChannelReferenceLimit data to ChannelReferenceLimitNew");

                // Import the channel ChannelGuid
                q = "Update [ChannelReferenceLimitNew] ";
                q = q + "Set ChannelGuid = (Select ChannelGuid from ChannelReferenceLimitChannel crlc ";
                q = q + "where crlc.ChannelReferenceLimitGuid = [ChannelReferenceLimitNew].Guid)";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Set channel guids");

                // Import the channel reference limit ReferenceLimitGuid
                q = "Update [ChannelReferenceLimitNew] ";
                q = q + "Set ReferenceLimitGuid = (Select ReferenceLimitGuid from ReferenceLimitChannelReferenceLimit rlcrl ";
                q = q + "where rlcrl.ChannelReferenceLimitGuid = [ChannelReferenceLimitNew].Guid)";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Set reference limit guids");

                //  Drop ChannelReferenceLimit and replace with ChannelReferenceLimitNew
                Replace(da, "ChannelReferenceLimit");
                logger.Info("Replaced ChannelReferenceLimit table");

                // ProbeDefinition
                q = dad.ProbeDefinitionTableDefinition;
                q = q.Replace("[ProbeDefinition]", "[ProbeDefinitionNew]");
                da.ExecuteQuery(q);
                logger.Info("Created table ProbeDefinitionNew");

                // Insert into new ProbeDefinition table
                q = "Insert into [ProbeDefinitionNew] (Guid, ID, Description, CreatedWhen, WeldDuration, DataRate, CoalescePeriod, TriggerType, RearmDelay) ";
                // The same nine columns are copied back, so this only moves the rows into a table
                // built from the current ProbeDefinition definition.
                q = q + "Select Distinct Guid, ID, Description, CreatedWhen, WeldDuration, DataRate, CoalescePeriod, TriggerType, RearmDelay ";
                q = q + "From ProbeDefinition";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Copied ProbeDefinition data to ProbeDefinitionNew");

                //  Drop ProbeDefinition and replace with ProbeDefinitionNew
                Replace(da, "ProbeDefinition");
                logger.Info("Replaced ProbeDefinition table");

                // Add tables for analysis
                // AnalysisParameterSet -  Guid, ID, Description, CreatedWhen, FilterAllFrequency, FilterType
                q = dad.AnalysisParameterSetTableDefinition;
                // The seven analysis tables are created directly under their own names and left
                // empty. Nothing is renamed or copied for them.
                da.ExecuteQuery(q);
                logger.Info("Created table AnalysisParameterSet");

                // DataSetSelector - Guid, DataSetGuid, AnalysisParameterSetGuid, Selected
                q = dad.DataSetSelectorTableDefinition;
                da.ExecuteQuery(q);
                logger.Info("Created table DataSetSelector");

                // ChannelSelector - Guid, ChannelGuid, AnalysisParameterSetGuid, Selected
                q = dad.ChannelSelectorTableDefinition;
                da.ExecuteQuery(q);
                logger.Info("Created table ChannelSelector");

                // SampleSelector - Guid, SampleGuid, AnalysisParameterSetGuid, Selected
                q = dad.SampleSelectorTableDefinition;
                da.ExecuteQuery(q);
                logger.Info("Created table ");

                // FilterFrequency - Guid, ChannelGuid, AnalysisParameterSetGuid, FilterFrequency
                q = dad.FilterFrequencyTableDefinition;
                da.ExecuteQuery(q);
                logger.Info("Created table FilterFrequency ");

                // ReferenceLimitParameters - Guid
                q = dad.ReferenceLimitParametersTableDefinition;
                da.ExecuteQuery(q);
                logger.Info("Created table ReferenceLimitParameters");

                // ChannelReferenceLimitParameters - Guid, AnalysisParameterSetGuid, ChannelGuid, UpperLimitSelected, 
                //     UpperLimitSegmentSize, UpperLimitOffset, UpperLimitFraction, LowerLimitSelected, LowerLimitSegmentSize, 
                //     LowerLimitOffset, LowerLimitFraction
                q = dad.ChannelReferenceLimitParametersTableDefinition;
                da.ExecuteQuery(q);
                logger.Info("Created table ChannelReferenceLimitParameters");

                //  Drop intersection tables
                da.ExecuteQuery("Drop table SampleChannelData;");
                logger.Info("Removed table SampleChannelData");
                da.ExecuteQuery("Drop table DeviceChannel;");
                logger.Info("Removed table DeviceChannel");
                da.ExecuteQuery("Drop table ChannelChannelData;");
                logger.Info("Removed table ChannelChannelData");
                da.ExecuteQuery("Drop table SampleDevice;");
                logger.Info("Removed table SampleDevice");
                da.ExecuteQuery("Drop table SampleReferenceLimit;");
                logger.Info("Removed table SampleReferenceLimit");
                da.ExecuteQuery("Drop table ReferenceLimitItem;");
                logger.Info("Removed table ReferenceLimitItem");
                da.ExecuteQuery("Drop table ReferenceLimitChannelReferenceLimit;");
                logger.Info("Removed table ReferenceLimitChannelReferenceLimit");
                da.ExecuteQuery("Drop table ChannelReferenceLimitChannel;");
                logger.Info("Removed table ChannelReferenceLimitChannel");
                da.ExecuteQuery("Drop table ReferenceLimitDevice;");
                logger.Info("Removed table ReferenceLimitDevice");

                // Update version number in DBInfo table
                q = "Update [DBInfo] set DBVersion = 15";
                // DBVersion moves to 15 only after every table change above has succeeded. Until
                // then the stored number stays 14, so DatabaseRequiresUpgrade still reports the
                // database as needing an upgrade.
                da.ExecuteQuery(q);
                logger.Info("Updated database version number");

                retVal = true;
            }
            catch (Exception e)
            {
                // logger.Error(e, ...) records the exception itself. The modal box then blocks
                // until the user closes it, after which the step reports false.
                logger.Error(e, "Error upgrading database");
                System.Windows.Forms.MessageBox.Show("Error upgrading database. You should not continue to run this software.");
            }
            return retVal;
        }

        /// <summary>
        /// Rebuilds Channel from its current definition. The old table's Guid, ID, Description,
        /// Scale, Offset and Units are copied, and DataSize and Flags are filled with literals.
        /// </summary>
        private bool UpgradeDatabaseVersion15to16()
        {
            // These two strings feed the log text, the backup file name and the DBVersion update.
            // Later steps follow the same pattern and change only these values for those parts.
            string currentDBVersion = "15";
            string newDBVersion = "16";
            bool retVal = false;

            try
            {
                logger.Info("Upgrading database from version " + currentDBVersion + " to " + newDBVersion);

                bool saveResult = BackupDatabase(currentDBVersion);
                if (false == saveResult)
                {
                    logger.Error("Database backup was not successful");
                    System.Windows.Forms.MessageBox.Show("Unable to create backup copy of current database prior to database upgrade.  You should not continue to use this software.");

                    return retVal;
                }
                logger.Info("Database version " + currentDBVersion + " successfully backed up");

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessor();

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions dad =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions();

                string q = "";
                string tableName = "";

                // ChannelReferenceLimit
                tableName = "ChannelReferenceLimit";
                q = dad.ChannelReferenceLimitTableDefinition;
                q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                da.ExecuteQuery(q);
                logger.Info("Created table " + tableName + "New");

                // Channel
                q = dad.ChannelTableDefinition;
                q = q.Replace("[Channel]", "[ChannelNew]");
                da.ExecuteQuery(q);
                logger.Info("Created table ChannelNew");

                // Insert into new Channel table
                q = "Insert into [ChannelNew] (Guid, ID, Description, DataSize, Flags, Scale, Offset, Units) ";
                // DataSize and Flags are not read from the old Channel table; every copied row
                // gets 16 and 1.
                q = q + "Select Distinct Guid, ID, Description, 16, 1, Scale, Offset, Units ";
                q = q + "From Channel";
                q = q + ";";
                da.ExecuteQuery(q);
                logger.Info("Copied Channel data to ChannelNew");

                //  Drop Channel and replace with ChannelNew
                Replace(da, "Channel");
                logger.Info("Replaced Channel table");

                // Update version number in DBInfo table
                q = "Update [DBInfo] set DBVersion = " + newDBVersion;
                da.ExecuteQuery(q);
                logger.Info("Updated database version number");

                retVal = true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error upgrading database");
                System.Windows.Forms.MessageBox.Show("Error upgrading database. You should not continue to run this software.");
            }
            return retVal;
        }

        /// <summary>
        /// Rebuilds twelve tables from their current definitions, in order: ChannelReferenceLimit,
        /// ProbeDefinition, ProbeChannel, AnalysisParameterSet, DataSetSelector, ChannelSelector,
        /// SampleSelector, FilterFrequency, ReferenceLimitParameters,
        /// ChannelReferenceLimitParameters, Sample and ChannelData. The first ten copy their listed
        /// columns unchanged. Sample and ChannelData write 0 into the columns they do not read from
        /// the old table.
        /// </summary>
        private bool UpgradeDatabaseVersion16to17()
        {
            string currentDBVersion = "16";
            string newDBVersion = "17";
            bool retVal = false;

            try
            {
                logger.Info("Upgrading database from version " + currentDBVersion + " to " + newDBVersion);

                bool saveResult = BackupDatabase(currentDBVersion);
                if (false == saveResult)
                {
                    logger.Error("Database backup was not successful");
                    System.Windows.Forms.MessageBox.Show("Unable to create backup copy of current database prior to database upgrade.  You should not continue to use this software.");

                    return retVal;
                }
                logger.Info("Database version " + currentDBVersion + " successfully backed up");

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessor();

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions dad =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions();

                string q = "";
                string tableName = "";

                // ChannelReferenceLimit
                try
                {
                    tableName = "ChannelReferenceLimit";
                    q = dad.ChannelReferenceLimitTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new ChannelReferenceLimit table
                    q = "Insert into [" + tableName + "New] (Guid, ChannelGuid, ReferenceLimitGuid, Filter, StartTime, UpperLimit, LowerLimit) ";
                    q = q + "Select Distinct Guid, ChannelGuid, ReferenceLimitGuid, Filter, StartTime, UpperLimit, LowerLimit ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop ChannelReferenceLimit and replace with ChannelReferenceLimitNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    // Each table has its own catch that logs and shows the table name in tableName
                    // and then rethrows. The outer catch shows its own box as well and makes the
                    // step return false, so the user sees two boxes for one failure.
                    logger.Error("Error upgrading table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // ProbeDefinition
                try
                {
                    tableName = "ProbeDefinition";
                    q = dad.ProbeDefinitionTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new ProbeDefinition table
                    q = "Insert into [" + tableName + "New] (Guid, ID, Description, CreatedWhen, WeldDuration, DataRate, CoalescePeriod, TriggerType, RearmDelay) ";
                    q = q + "Select Distinct Guid, ID, Description, CreatedWhen, WeldDuration, DataRate, CoalescePeriod, TriggerType, RearmDelay ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop ProbeDefinition and replace with ProbeDefinitionNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // ProbeChannel
                try
                {
                    tableName = "ProbeChannel";
                    q = dad.ProbeChannelTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new ProbeChannel table
                    q = "Insert into [" + tableName + "New] (Guid, ID) ";
                    q = q + "Select Distinct Guid, ID ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop ProbeChannel and replace with ProbeChannelNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // AnalysisParameterSet
                try
                {
                    tableName = "AnalysisParameterSet";
                    q = dad.AnalysisParameterSetTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new AnalysisParameterSet table
                    q = "Insert into [" + tableName + "New] (Guid, ID, Description, CreatedWhen, FilterAllFrequency, FilterType) ";
                    q = q + "Select Distinct Guid, ID, Description, CreatedWhen, FilterAllFrequency, FilterType ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop AnalysisParameterSet and replace with AnalysisParameterSetNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // DataSetSelector
                try
                {
                    tableName = "DataSetSelector";
                    q = dad.DataSetSelectorTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new DataSetSelector table
                    q = "Insert into [" + tableName + "New] (Guid, DataSetGuid, AnalysisParameterSetGuid, Selected) ";
                    q = q + "Select Distinct Guid, DataSetGuid, AnalysisParameterSetGuid, Selected ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop DataSetSelector and replace with DataSetSelectorNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // ChannelSelector
                try
                {
                    tableName = "ChannelSelector";
                    q = dad.ChannelSelectorTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new tableName
                    q = "Insert into [" + tableName + "New] (Guid, ChannelGuid, AnalysisParameterSetGuid, Selected) ";
                    q = q + "Select Distinct Guid, ChannelGuid, AnalysisParameterSetGuid, Selected ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop ChannelSelector and replace with ChannelSelectorNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // SampleSelector
                try
                {
                    tableName = "SampleSelector";
                    q = dad.SampleSelectorTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new tableName
                    q = "Insert into [" + tableName + "New] (Guid, SampleGuid, AnalysisParameterSetGuid, Selected) ";
                    q = q + "Select Distinct Guid, SampleGuid, AnalysisParameterSetGuid, Selected ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop SampleSelector and replace with SampleSelectorNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // FilterFrequency
                try
                {
                    tableName = "FilterFrequency";
                    q = dad.FilterFrequencyTableDefinition;
                    // The table has a column of the same name, so the match includes the TABLE
                    // keyword in front. Replacing every [FilterFrequency] would also rename that
                    // column wherever the definition brackets it. String.Replace is
                    // case-sensitive, so the definition must contain exactly "TABLE
                    // [FilterFrequency]".
                    q = q.Replace("TABLE [" + tableName + "]", "TABLE [" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new tableName
                    q = "Insert into [" + tableName + "New] (Guid, ChannelGuid, AnalysisParameterSetGuid, FilterFrequency) ";
                    q = q + "Select Distinct Guid, ChannelGuid, AnalysisParameterSetGuid, FilterFrequency ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop FilterFrequency and replace with FilterFrequencyNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // ReferenceLimitParameters
                try
                {
                    tableName = "ReferenceLimitParameters";
                    q = dad.ReferenceLimitParametersTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new tableName
                    q = "Insert into [" + tableName + "New] (Guid) ";
                    // ReferenceLimitParameters keeps only Guid from the old rows; any other column
                    // in the new definition takes its default.
                    q = q + "Select Distinct Guid ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop ReferenceLimitParameters and replace with ReferenceLimitParametersNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // ChannelReferenceLimitParameters
                try
                {
                    tableName = "ChannelReferenceLimitParameters";
                    q = dad.ChannelReferenceLimitParametersTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new tableName
                    q = "Insert into [" + tableName + "New] (Guid, AnalysisParameterSetGuid, ChannelGuid, UpperLimitSelected, ";
                    q = q + "UpperLimitSegmentSize, UpperLimitOffset, UpperLimitFraction, LowerLimitSelected, LowerLimitSegmentSize, ";
                    q = q + "LowerLimitOffset, LowerLimitFraction) ";
                    q = q + "Select Distinct Guid, AnalysisParameterSetGuid, ChannelGuid, UpperLimitSelected, ";
                    q = q + "UpperLimitSegmentSize, UpperLimitOffset, UpperLimitFraction, LowerLimitSelected, LowerLimitSegmentSize, ";
                    q = q + "LowerLimitOffset, LowerLimitFraction ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop ChannelReferenceLimitParameters and replace with ChannelReferenceLimitParametersNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // Sample
                try
                {
                    tableName = "Sample";
                    q = dad.SampleTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new Sample table
                    q = "Insert into [" + tableName + "New] (Guid, ID, Description, CreatedWhen, DeviceGuid, ReferenceLimitGuid, Comment, ";
                    q = q + "ReferenceLimitsCheckResult, ItemGuid, WeldmentGuid, SerialNumber, HeaderVersion, SampleDataType, ";
                    q = q + "WordBytes, SamplePeriodNs, AnalogChannelCount, DigitalChannelCount, DataReadingsCount, DataReadingSizeBytes, ";
                    q = q + "DataSizeBytes) ";
                    q = q + "Select Distinct Guid, ID, Description, CreatedWhen, DeviceGuid, ReferenceLimitGuid, Comment, ";
                    // HeaderVersion, SampleDataType, WordBytes, SamplePeriodNs,
                    // AnalogChannelCount, DigitalChannelCount, DataReadingsCount,
                    // DataReadingSizeBytes and DataSizeBytes are not read from the old Sample.
                    // Each copied row gets 0 in all nine.
                    q = q + "ReferenceLimitsCheckResult, ItemGuid, WeldmentGuid, SerialNumber, 0,0,";
                    q = q + "0,0,0,0,0,0,";
                    q = q + "0 ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop Sample and replace with SampleNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // ChannelData
                try
                {
                    tableName = "ChannelData";
                    q = dad.ChannelDataTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new ChannelData table
                    q = "Insert into [" + tableName + "New] (Guid, CreatedWhen, ChannelGuid, SampleGuid, Data, SampleRateInHz, Scale, ";
                    q = q + "Offset, Units, Flags, DataValueSizeBits) ";
                    q = q + "Select Distinct Guid, CreatedWhen, ChannelGuid, SampleGuid, Data, SampleRateInHz, Scale, ";
                    // Flags and DataValueSizeBits are not read from the old ChannelData; each
                    // copied row gets 0 in both.
                    q = q + "Offset, Units, 0,0 ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop ChannelData and replace with ChannelDataNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // Update version number in DBInfo table
                q = "Update [DBInfo] set DBVersion = " + newDBVersion;
                da.ExecuteQuery(q);
                logger.Info("Updated database version number");

                retVal = true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error upgrading database");
                System.Windows.Forms.MessageBox.Show("Error upgrading database. You should not continue to run this software.");
            }
            return retVal;
        }

        /// <summary>
        /// Runs the same Sample and ChannelData rebuild as the 16-to-17 step, with the same column
        /// lists. The nine Sample header columns and ChannelData's Flags and DataValueSizeBits are
        /// therefore set to 0 again on every row, not carried over from version 17.
        /// </summary>
        private bool UpgradeDatabaseVersion17to18()
        {
            string currentDBVersion = "17";
            string newDBVersion = "18";
            bool retVal = false;

            try
            {
                logger.Info("Upgrading database from version " + currentDBVersion + " to " + newDBVersion);

                bool saveResult = BackupDatabase(currentDBVersion);
                if (false == saveResult)
                {
                    logger.Error("Database backup was not successful");
                    System.Windows.Forms.MessageBox.Show("Unable to create backup copy of current database prior to database upgrade.  You should not continue to use this software.");

                    return retVal;
                }
                logger.Info("Database version " + currentDBVersion + " successfully backed up");

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessor();

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions dad =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions();

                string q = "";
                string tableName = "";

                // Sample
                try
                {
                    tableName = "Sample";
                    q = dad.SampleTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new Sample table
                    q = "Insert into [" + tableName + "New] (Guid, ID, Description, CreatedWhen, DeviceGuid, ReferenceLimitGuid, Comment, ";
                    q = q + "ReferenceLimitsCheckResult, ItemGuid, WeldmentGuid, SerialNumber, HeaderVersion, SampleDataType, ";
                    q = q + "WordBytes, SamplePeriodNs, AnalogChannelCount, DigitalChannelCount, DataReadingsCount, DataReadingSizeBytes, ";
                    q = q + "DataSizeBytes) ";
                    q = q + "Select Distinct Guid, ID, Description, CreatedWhen, DeviceGuid, ReferenceLimitGuid, Comment, ";
                    q = q + "ReferenceLimitsCheckResult, ItemGuid, WeldmentGuid, SerialNumber, 0,0,";
                    q = q + "0,0,0,0,0,0,";
                    q = q + "0 ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop Sample and replace with SampleNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // ChannelData
                try
                {
                    tableName = "ChannelData";
                    q = dad.ChannelDataTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new ChannelData table
                    q = "Insert into [" + tableName + "New] (Guid, CreatedWhen, ChannelGuid, SampleGuid, Data, SampleRateInHz, Scale, ";
                    q = q + "Offset, Units, Flags, DataValueSizeBits) ";
                    q = q + "Select Distinct Guid, CreatedWhen, ChannelGuid, SampleGuid, Data, SampleRateInHz, Scale, ";
                    q = q + "Offset, Units, 0,0 ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop ChannelData and replace with ChannelDataNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // Update version number in DBInfo table
                q = "Update [DBInfo] set DBVersion = " + newDBVersion;
                da.ExecuteQuery(q);
                logger.Info("Updated database version number");

                retVal = true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error upgrading database");
                System.Windows.Forms.MessageBox.Show("Error upgrading database. You should not continue to run this software.");
            }
            return retVal;
        }

        /// <summary>
        /// Adds DigitalChannelData, DigitalChannel and DigitalDataDigitalChannel straight from
        /// their definitions and leaves them empty. Nothing is copied or renamed.
        /// </summary>
        private bool UpgradeDatabaseVersion18to19()
        {
            string currentDBVersion = "18";
            string newDBVersion = "19";
            bool retVal = false;

            try
            {
                logger.Info("Upgrading database from version " + currentDBVersion + " to " + newDBVersion);

                bool saveResult = BackupDatabase(currentDBVersion);
                if (false == saveResult)
                {
                    logger.Error("Database backup was not successful");
                    System.Windows.Forms.MessageBox.Show("Unable to create backup copy of current database prior to database upgrade.  You should not continue to use this software.");

                    return retVal;
                }
                logger.Info("Database version " + currentDBVersion + " successfully backed up");

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessor();

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions dad =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions();

                string q = "";
                string tableName = "";

                // DigitalChannelData
                try
                {
                    tableName = "DigitalChannelData";
                    q = dad.DigitalChannelDataTableDefinition;
                    // These definitions are run as they stand, with no rename, because there is no
                    // older table to keep the rows of.
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName);
                }
                catch (Exception e)
                {
                    logger.Error("Error creating table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error creating table " + tableName);
                    throw;
                }

                // DigitalChannel
                try
                {
                    tableName = "DigitalChannel";
                    q = dad.DigitalChannelTableDefinition;
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName);
                }
                catch (Exception e)
                {
                    logger.Error("Error creating table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error creating table " + tableName);
                    throw;
                }

                // DigitalDataDigitalChannel
                try
                {
                    tableName = "DigitalDataDigitalChannel";
                    q = dad.DigitalDataDigitalChannelTableDefinition;
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName);
                }
                catch (Exception e)
                {
                    logger.Error("Error creating table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error creating table " + tableName);
                    throw;
                }

                // Update version number in DBInfo table
                q = "Update [DBInfo] set DBVersion = " + newDBVersion;
                da.ExecuteQuery(q);
                logger.Info("Updated database version number");

                retVal = true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error upgrading database");
                System.Windows.Forms.MessageBox.Show("Error upgrading database. You should not continue to run this software.");
            }
            return retVal;
        }

        /// <summary>
        /// Rebuilds Device, keeping only Guid and ID from the old rows.
        /// </summary>
        private bool UpgradeDatabaseVersion19to20()
        {
            string currentDBVersion = "19";
            string newDBVersion = "20";
            bool retVal = false;

            try
            {
                logger.Info("Upgrading database from version " + currentDBVersion + " to " + newDBVersion);

                bool saveResult = BackupDatabase(currentDBVersion);
                if (false == saveResult)
                {
                    logger.Error("Database backup was not successful");
                    System.Windows.Forms.MessageBox.Show("Unable to create backup copy of current database prior to database upgrade.  You should not continue to use this software.");

                    return retVal;
                }
                logger.Info("Database version " + currentDBVersion + " successfully backed up");

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessor();

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions dad =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions();

                string q = "";
                string tableName = "";

                // Device
                try
                {
                    tableName = "Device";
                    q = dad.DeviceTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new Device table
                    q = "Insert into [" + tableName + "New] (Guid, ID, SupportsBonjour, ManuallyEntered, IPAddress, Port) ";
                    // SupportsBonjour, ManuallyEntered, IPAddress and Port are set to 1, 0, an
                    // empty IPAddress and 0 on every row, whatever the old row held.
                    q = q + "Select Distinct Guid, ID, 1, 0, '', 0 ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop Device and replace with DeviceNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    // Here the exception object is logged in a call of its own after the table
                    // name, instead of passing its message as an argument as most other table
                    // catches do.
                    logger.Error("Error upgrading table " + tableName);
                    logger.Error(e);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // Update version number in DBInfo table
                q = "Update [DBInfo] set DBVersion = " + newDBVersion;
                da.ExecuteQuery(q);
                logger.Info("Updated database version number");

                retVal = true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error upgrading database");
                System.Windows.Forms.MessageBox.Show("Error upgrading database. You should not continue to run this software.");
            }
            return retVal;
        }

        /// <summary>
        /// Rebuilds Sample, turning the text in ReferenceLimitsCheckResult into a number, and then
        /// adds ChannelDataIndex1 to ChannelData. The three inserts differ only in the literal they
        /// write for that column and the WHERE filter that picks the old rows.
        /// </summary>
        private bool UpgradeDatabaseVersion20to21()
        {
            string currentDBVersion = "20";
            string newDBVersion = "21";
            bool retVal = false;

            try
            {
                logger.Info("Upgrading database from version " + currentDBVersion + " to " + newDBVersion);

                bool saveResult = BackupDatabase(currentDBVersion);
                if (false == saveResult)
                {
                    logger.Error("Database backup was not successful");
                    System.Windows.Forms.MessageBox.Show("Unable to create backup copy of current database prior to database upgrade.  You should not continue to use this software.");

                    return retVal;
                }
                logger.Info("Database version " + currentDBVersion + " successfully backed up");

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessor();

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions dad =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions();

                string q = "";
                string tableName = "";

                // Sample
                try
                {
                    tableName = "Sample";
                    q = dad.SampleTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new Sample table
                    q = "Insert into [" + tableName + "New] (Guid, ID, Description, CreatedWhen, DeviceGuid, ReferenceLimitGuid, Comment, ";
                    q = q + "ReferenceLimitsCheckResult, ItemGuid, WeldmentGuid, SerialNumber, HeaderVersion, SampleDataType, ";
                    q = q + "WordBytes, SamplePeriodNs, AnalogChannelCount, DigitalChannelCount, DataReadingsCount, DataReadingSizeBytes, ";
                    q = q + "DataSizeBytes) ";
                    q = q + "Select Distinct Guid, ID, Description, CreatedWhen, DeviceGuid, ReferenceLimitGuid, Comment, ";
                    // Old rows whose text is exactly 'Within Limits' are copied with 2 in
                    // ReferenceLimitsCheckResult.
                    q = q + "2, ItemGuid, WeldmentGuid, SerialNumber, 0,0,";
                    q = q + "0,0,0,0,0,0,";
                    q = q + "0 ";
                    q = q + "From " + tableName;
                    q = q + " Where ReferenceLimitsCheckResult='Within Limits'";
                    q = q + ";";
                    da.ExecuteQuery(q);

                    q = "Insert into [" + tableName + "New] (Guid, ID, Description, CreatedWhen, DeviceGuid, ReferenceLimitGuid, Comment, ";
                    q = q + "ReferenceLimitsCheckResult, ItemGuid, WeldmentGuid, SerialNumber, HeaderVersion, SampleDataType, ";
                    q = q + "WordBytes, SamplePeriodNs, AnalogChannelCount, DigitalChannelCount, DataReadingsCount, DataReadingSizeBytes, ";
                    q = q + "DataSizeBytes) ";
                    q = q + "Select Distinct Guid, ID, Description, CreatedWhen, DeviceGuid, ReferenceLimitGuid, Comment, ";
                    // Old rows reading 'Out of Limits' or 'Not Within Limits' are copied with 1.
                    q = q + "1, ItemGuid, WeldmentGuid, SerialNumber, 0,0,";
                    q = q + "0,0,0,0,0,0,";
                    q = q + "0 ";
                    q = q + "From " + tableName;
                    q = q + " Where ReferenceLimitsCheckResult='Out of Limits' ";
                    q = q + "or ReferenceLimitsCheckResult='Not Within Limits'";
                    q = q + ";";
                    da.ExecuteQuery(q);

                    q = "Insert into [" + tableName + "New] (Guid, ID, Description, CreatedWhen, DeviceGuid, ReferenceLimitGuid, Comment, ";
                    q = q + "ReferenceLimitsCheckResult, ItemGuid, WeldmentGuid, SerialNumber, HeaderVersion, SampleDataType, ";
                    q = q + "WordBytes, SamplePeriodNs, AnalogChannelCount, DigitalChannelCount, DataReadingsCount, DataReadingSizeBytes, ";
                    q = q + "DataSizeBytes) ";
                    q = q + "Select Distinct Guid, ID, Description, CreatedWhen, DeviceGuid, ReferenceLimitGuid, Comment, ";
                    q = q + "0, ItemGuid, WeldmentGuid, SerialNumber, 0,0,";
                    q = q + "0,0,0,0,0,0,";
                    q = q + "0 ";
                    q = q + "From " + tableName;
                    // Rows with empty text are copied with 0. A row whose text matches none of the
                    // three filters, NULL included, is inserted by no statement, so it is not
                    // present after Replace drops the old Sample.
                    q = q + " Where ReferenceLimitsCheckResult=''";
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop Sample and replace with SampleNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // ChannelData
                try
                {
                    tableName = "ChannelData";
                    // Only an index is added to ChannelData; its rows are not touched.
                    q = dad.ChannelDataIndex1;
                    da.ExecuteQuery(q);
                    logger.Info("Add index to table " + tableName);
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + tableName);
                    logger.Error(e);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // Update version number in DBInfo table
                q = "Update [DBInfo] set DBVersion = " + newDBVersion;
                da.ExecuteQuery(q);
                logger.Info("Updated database version number");

                retVal = true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error upgrading database");
                System.Windows.Forms.MessageBox.Show("Error upgrading database. You should not continue to run this software.");
            }
            return retVal;
        }

        /// <summary>
        /// Rebuilds ChannelReferenceLimit row by row in C#, because its StartTime, UpperLimit and
        /// LowerLimit blobs are rewritten. Each blob is decoded into a list of floats and written
        /// back as 4-byte floats, whether it was stored at 4 or 8 bytes per value.
        /// </summary>
        private bool UpgradeDatabaseVersion21to22()
        {
            string currentDBVersion = "21";
            string newDBVersion = "22";
            bool retVal = false;

            try
            {
                logger.Info("Upgrading database from version " + currentDBVersion + " to " + newDBVersion);

                bool saveResult = BackupDatabase(currentDBVersion);
                if (false == saveResult)
                {
                    logger.Error("Database backup was not successful");
                    System.Windows.Forms.MessageBox.Show("Unable to create backup copy of current database prior to database upgrade.  You should not continue to use this software.");

                    return retVal;
                }
                logger.Info("Database version " + currentDBVersion + " successfully backed up");

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessor();

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions dad =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions();

                string q = "";
                string tableName = "";

                // ChannelReferenceLimit
                try
                {
                    tableName = "ChannelReferenceLimit";
                    q = dad.ChannelReferenceLimitTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new ChannelReferenceLimit table
                    q = "Select Guid, Channelguid, ReferenceLimitGuid, Filter, StartTime, UpperLimit, LowerLimit from " + tableName;
                    // The select and every insert share da.SqLiteConnection. The reader stays open
                    // while each row is written to ChannelReferenceLimitNew, a different table
                    // from the one being read.
                    System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand(q);
                    cmd.Connection = da.SqLiteConnection;
                    cmd.ExecuteNonQuery();
                    System.Data.SQLite.SQLiteDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        int ix = 0;

                        // Guid.Parse throws on text that is not a GUID, which fails the whole
                        // step. Writing the value back with ToString stores every GUID in the
                        // lowercase hyphenated form.
                        Guid guid = Guid.Parse(rdr.GetString(ix++));
                        Guid channelGuid = Guid.Parse(rdr.GetString(ix++));
                        Guid referenceLimitGuid = Guid.Parse(rdr.GetString(ix++));
                        float filter     = rdr.GetFloat(ix++);
                        // The three blob columns are cast straight to byte[], so a NULL or
                        // non-blob value in any of them throws an InvalidCastException and fails
                        // the step.
                        byte[] startTime = (byte[])rdr[ix++];
                        byte[] upperLimit = (byte[])rdr[ix++];
                        byte[] lowerLimit = (byte[])rdr[ix++];
                        long offset = 0;
                        int numBytes = 4;
                        byte[] b = new byte[numBytes];
                        var startTimeArray = new System.Collections.Generic.List<float>();
                        var upperLimitArray = new System.Collections.Generic.List<float>();
                        var lowerLimitArray = new System.Collections.Generic.List<float>();
                        // The value count comes from startTime alone, so upperLimit and lowerLimit
                        // must be at least as long, or Array.Copy throws. A 16-byte StartTime
                        // reads four 4-byte floats at offsets 0, 4, 8 and 12. A length that is not
                        // a multiple of 4 leaves its last bytes unread.
                        for (int i = 0; i < startTime.Length / numBytes; i++)
                        {
                            Array.Copy(startTime, offset, b, 0, numBytes);
                            // BitConverter reads in the machine's byte order, which is also the
                            // order GetBytes uses when the values are written back below.
                            startTimeArray.Add(System.BitConverter.ToSingle(b,0));
                            Array.Copy(upperLimit, offset, b, 0, numBytes);
                            upperLimitArray.Add(System.BitConverter.ToSingle(b,0));
                            Array.Copy(lowerLimit, offset, b, 0, numBytes);
                            lowerLimitArray.Add(System.BitConverter.ToSingle(b,0));
                            offset = offset + numBytes;
                        }
                        // If StartTime has fewer than 4 bytes, the lists stay empty and Max
                        // throws, which fails the step.
                        float maxUpperLimit = upperLimitArray.Max();
                        float minUpperLimit = upperLimitArray.Min();
                        float maxLowerLimit = lowerLimitArray.Max();
                        float minLowerLimit = lowerLimitArray.Min();
                        float maxStartTime = startTimeArray.Max();
                        float minStartTime = startTimeArray.Min();
                        // One value outside plus or minus 1e10 in any of the three lists switches
                        // all three blobs of this row to the 8-byte decode. NaN fails every
                        // comparison, so it never triggers the switch.
                        if ((maxUpperLimit > 10000000000.0) || (minUpperLimit < -10000000000.0) ||
                            (maxLowerLimit > 10000000000.0) || (minLowerLimit < -10000000000.0) ||
                            (maxStartTime > 10000000000.0) || (minStartTime < -10000000000.0)) 
                        {
                            // If values are too big, the upgrade code has failed in doing the byte conversion.
                            // there are some databases with byte arrays that are 8 bytes long, and this causes
                            // the above values to be huge.  In that case, do the conversion it as an 8 byte data
                            // size.
                            offset = 0;
                            numBytes = 8;
                            b = new byte[numBytes];
                            startTimeArray = new System.Collections.Generic.List<float>();
                            upperLimitArray = new System.Collections.Generic.List<float>();
                            lowerLimitArray = new System.Collections.Generic.List<float>();
                            // With a 16-byte blob, this second pass reads two doubles at offsets 0
                            // and 8 and narrows each with Convert.ToSingle, so each list drops
                            // from four entries to two.
                            for (int i = 0; i < startTime.Length / numBytes; i++)
                            {
                                Array.Copy(startTime, offset, b, 0, numBytes);
                                startTimeArray.Add(System.Convert.ToSingle(System.BitConverter.ToDouble(b, 0)));
                                Array.Copy(upperLimit, offset, b, 0, numBytes);
                                upperLimitArray.Add(System.Convert.ToSingle(System.BitConverter.ToDouble(b, 0)));
                                Array.Copy(lowerLimit, offset, b, 0, numBytes);
                                lowerLimitArray.Add(System.Convert.ToSingle(System.BitConverter.ToDouble(b, 0)));
                                offset = offset + numBytes;
                            }
                            maxUpperLimit = upperLimitArray.Max();
                        }

                        // The values go in as parameters, so blobs and GUID text never pass
                        // through the SQL string; only the table name is concatenated.
                        q = "INSERT INTO " + tableName + "New (Guid, ChannelGuid, ReferenceLimitGuid, Filter, StartTime, UpperLimit, LowerLimit) values (";
                        q = q + "@guid,";
                        q = q + "@channelGuid,";
                        q = q + "@referenceLimitGuid,";
                        q = q + "@filter,";
                        q = q + "@startTime,";
                        q = q + "@upperLimit,";
                        q = q + "@lowerLimit";
                        q = q + ")";

                        System.Data.SQLite.SQLiteCommand cmd2 = new System.Data.SQLite.SQLiteCommand(q);
                        cmd2.Parameters.Add("@guid", System.Data.DbType.String).Value = guid.ToString();
                        cmd2.Parameters.Add("@channelGuid", System.Data.DbType.String).Value = channelGuid.ToString();
                        cmd2.Parameters.Add("@referenceLimitGuid", System.Data.DbType.String).Value = referenceLimitGuid.ToString();
                        cmd2.Parameters.Add("@filter", System.Data.DbType.Single).Value = filter;
                        // SelectMany flattens each float to its 4 bytes, so the stored blob is
                        // always 4 bytes per value. Two decoded doubles come back as an 8-byte
                        // blob, half their original 16.
                        cmd2.Parameters.Add("@startTime", System.Data.DbType.Binary).Value = startTimeArray.SelectMany(x => BitConverter.GetBytes(x)).ToArray();
                        cmd2.Parameters.Add("@upperLimit", System.Data.DbType.Binary).Value = upperLimitArray.SelectMany(x => BitConverter.GetBytes(x)).ToArray();
                        cmd2.Parameters.Add("@lowerLimit", System.Data.DbType.Binary).Value = lowerLimitArray.SelectMany(x => BitConverter.GetBytes(x)).ToArray();

                        cmd2.Connection = da.SqLiteConnection;
                        cmd2.ExecuteNonQuery();                    
                    }
                    // The reader is closed first, so no statement on the old table is still open
                    // when Replace drops it.
                    rdr.Close();

                    //  Drop ChannelReferenceLimit and replace with ChannelReferenceLimitNew
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + tableName, e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + tableName);
                    throw;
                }

                // Update version number in DBInfo table
                q = "Update [DBInfo] set DBVersion = " + newDBVersion;
                da.ExecuteQuery(q);
                logger.Info("Updated database version number");

                retVal = true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error upgrading database");
                System.Windows.Forms.MessageBox.Show("Error upgrading database. You should not continue to run this software.");
            }
            return retVal;
        }

        /// <summary>
        /// Adds three empty tables (Waveform, UserDefinedWaveformPropertyDefinition and
        /// UserDefinedWaveformPropertyValue) straight from their definitions. There is no rename
        /// and no copy.
        /// </summary>
        private bool UpgradeDatabaseVersion22to23()
        {
            string currentDBVersion = "22";
            string newDBVersion = "23";
            bool retVal = false;

            try
            {
                logger.Info("Upgrading database from version " + currentDBVersion + " to " + newDBVersion);

                bool saveResult = BackupDatabase(currentDBVersion);
                if (false == saveResult)
                {
                    logger.Error("Database backup was not successful");
                    System.Windows.Forms.MessageBox.Show("Unable to create backup copy of current database prior to database upgrade.  You should not continue to use this software.");

                    return retVal;
                }
                logger.Info("Database version " + currentDBVersion + " successfully backed up");

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessor();

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions dad =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions();

                string q = "";

                // Waveform
                try
                {
                    string tableName = "Waveform";

                    // The definition is executed directly; tableName in this block only feeds the
                    // log line.
                    da.ExecuteQuery(dad.WaveformTableDefinition);
                    logger.Info("Created table " + tableName);
                }
                catch (Exception e)
                {
                    logger.Error("Error creating table " + "Waveform", e.Message);
                    System.Windows.Forms.MessageBox.Show("Error creating table " + "Waveform");
                    throw;
                }

                // UserDefinedWaveformPropertyDefinition
                try
                {
                    string tableName = "UserDefinedWaveformPropertyDefinition";

                    da.ExecuteQuery(dad.UserDefinedWaveformPropertyDefinitionTableDefinition);
                    logger.Info("Created table " + tableName);
                }
                catch (Exception e)
                {
                    logger.Error("Error creating table " + "UserDefinedWaveformPropertyDefinition", e.Message);
                    System.Windows.Forms.MessageBox.Show("Error creating table " + "UserDefinedWaveformPropertyDefinition");
                    throw;
                }
                // UserDefinedWaveformPropertyValue
                try
                {
                    string tableName = "UserDefinedWaveformPropertyValue";

                    da.ExecuteQuery(dad.UserDefinedWaveformPropertyValueTableDefinition);
                    logger.Info("Created table " + tableName);
                }
                catch (Exception e)
                {
                    logger.Error("Error creating table " + "UserDefinedWaveformPropertyValue", e.Message);
                    System.Windows.Forms.MessageBox.Show("Error creating table " + "UserDefinedWaveformPropertyValue");
                    throw;
                }

                // Update version number in DBInfo table
                q = "Update [DBInfo] set DBVersion = " + newDBVersion;
                da.ExecuteQuery(q);
                logger.Info("Updated database version number");

                retVal = true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error upgrading database");
                System.Windows.Forms.MessageBox.Show("Error upgrading database. You should not continue to run this software.");
            }
            return retVal;
        }

        /// <summary>
        /// Rebuilds Waveform from its current definition, copying the existing columns and writing
        /// an empty ChannelName on every row.
        /// </summary>
        private bool UpgradeDatabaseVersion23to24()
        {
            string currentDBVersion = "23";
            string newDBVersion = "24";
            bool retVal = false;

            try
            {
                logger.Info("Upgrading database from version " + currentDBVersion + " to " + newDBVersion);

                bool saveResult = BackupDatabase(currentDBVersion);
                if (false == saveResult)
                {
                    logger.Error("Database backup was not successful");
                    System.Windows.Forms.MessageBox.Show("Unable to create backup copy of current database prior to database upgrade.  You should not continue to use this software.");

                    return retVal;
                }
                logger.Info("Database version " + currentDBVersion + " successfully backed up");

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessor();

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions dad =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions();

                string q = "";

                // Waveform
                try
                {
                    string tableName = "Waveform";

                    q = dad.WaveformTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new Waveform table
                    q = "Insert into [" + tableName + "New] (Guid, ID, Description, CreatedWhen, Data, SampleRateInHz, ";
                    q = q + "Units, ChannelName) ";
                    // ChannelName is not read from the old table; each row gets the empty literal.
                    q = q + "Select Distinct Guid, ID, Description, CreatedWhen, Data, SampleRateInHz, Units, '' ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop Waveform and replace with WaveformNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + "Waveform", e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + "Waveform");
                    throw;
                }

                 // Update version number in DBInfo table
                q = "Update [DBInfo] set DBVersion = " + newDBVersion;
                da.ExecuteQuery(q);
                logger.Info("Updated database version number");

                retVal = true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error upgrading database");
                System.Windows.Forms.MessageBox.Show("Error upgrading database. You should not continue to run this software.");
            }
            return retVal;
        }

        /// <summary>
        /// Rebuilds ChannelData, DigitalChannelData and Waveform, copying every listed column
        /// unchanged. The step only moves the rows into tables built from the current definitions.
        /// </summary>
        private bool UpgradeDatabaseVersion24to25()
        {
            string currentDBVersion = "24";
            string newDBVersion = "25";
            bool retVal = false;

            try
            {
                logger.Info("Upgrading database from version " + currentDBVersion + " to " + newDBVersion);

                bool saveResult = BackupDatabase(currentDBVersion);
                if (false == saveResult)
                {
                    logger.Error("Database backup was not successful");
                    System.Windows.Forms.MessageBox.Show("Unable to create backup copy of current database prior to database upgrade.  You should not continue to use this software.");

                    return retVal;
                }
                logger.Info("Database version " + currentDBVersion + " successfully backed up");

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessor();

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions dad =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions();

                string q = "";

                // Channel data
                try
                {
                    string tableName = "ChannelData";

                    q = dad.ChannelDataTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new ChannelData table
                    q = "Insert into [" + tableName + "New] (Guid, CreatedWhen, ChannelGuid, SampleGuid, Data, SampleRateInHz,";
                    q = q + "Scale, Offset, Units, Flags, DataValueSizeBits) ";
                    q = q + "Select Distinct Guid, CreatedWhen, ChannelGuid, SampleGuid, Data, SampleRateInHz,";
                    q = q + "Scale, Offset, Units, Flags, DataValueSizeBits ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop ChannelData and replace with ChannelDataNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + "ChannelData", e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + "ChannelData");
                    throw;
                }

                // Digital Channel data
                try
                {
                    string tableName = "DigitalChannelData";

                    q = dad.DigitalChannelDataTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new DigitalChannelData table
                    q = "Insert into [" + tableName + "New] (Guid, CreatedWhen, SampleGuid, Data, SampleRateInHz,";
                    q = q + "Scale, Offset, Units, Flags, DataValueSizeBits) ";
                    q = q + "Select Distinct Guid, CreatedWhen, SampleGuid, Data, SampleRateInHz,";
                    q = q + "Scale, Offset, Units, Flags, DataValueSizeBits ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop DigitalChannelData and replace with DigitalChannelDataNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + "DigitalChannelData", e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + "DigitalChannelData");
                    throw;
                }

                // Waveform
                try
                {
                    string tableName = "Waveform";

                    q = dad.WaveformTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new Waveform table
                    q = "Insert into [" + tableName + "New] (Guid, ID, Description, CreatedWhen, Data, SampleRateInHz, ";
                    q = q + "Units, ChannelName) ";
                    q = q + "Select Distinct Guid, ID, Description, CreatedWhen, Data, SampleRateInHz, Units, ChannelName ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    //  Drop Waveform and replace with WaveformNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + "Waveform", e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + "Waveform");
                    throw;
                }

                // Update version number in DBInfo table
                q = "Update [DBInfo] set DBVersion = " + newDBVersion;
                da.ExecuteQuery(q);
                logger.Info("Updated database version number");

                retVal = true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error upgrading database");
                System.Windows.Forms.MessageBox.Show("Error upgrading database. You should not continue to run this software.");
            }
            return retVal;
        }

        /// <summary>
        /// Drops 23 tables in the listed order through DropTable, copying nothing out of them
        /// first. DropTable rethrows, so the first table that cannot be dropped ends the step with
        /// false, and the tables after it in the list remain.
        /// </summary>
        private bool UpgradeDatabaseVersion25to26()
        {
            string currentDBVersion = "25";
            string newDBVersion = "26";
            bool retVal = false;

            try
            {
                logger.Info("Upgrading database from version " + currentDBVersion + " to " + newDBVersion);

                bool saveResult = BackupDatabase(currentDBVersion);
                if (false == saveResult)
                {
                    logger.Error("Database backup was not successful");
                    System.Windows.Forms.MessageBox.Show("Unable to create backup copy of current database prior to database upgrade.  You should not continue to use this software.");

                    return retVal;
                }
                logger.Info("Database version " + currentDBVersion + " successfully backed up");

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessor();

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions dad =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions();

                string q = "";

                // Each name is dropped with a plain Drop table, so every listed table must exist
                // for the step to reach the DBVersion update.
                DropTable(da, "AnalysisParameterSet");
                DropTable(da, "ChannelReferenceLimit");
                DropTable(da, "ChannelReferenceLimitParameters");
                DropTable(da, "ChannelSelector");
                DropTable(da, "DataSet");
                DropTable(da, "DataSetSample");
                DropTable(da, "DataSetSelector");
                DropTable(da, "Device");
                DropTable(da, "FilterFrequency");
                DropTable(da, "Item");
                DropTable(da, "ProbeChannel");
                DropTable(da, "ProbeDefinition");
                DropTable(da, "ProbeDefinitionProbeChannel");
                DropTable(da, "ReferenceLimit");
                DropTable(da, "ReferenceLimitParameters");
                DropTable(da, "Sample");
                DropTable(da, "SampleSelector");
                DropTable(da, "Weldment");
                DropTable(da, "ChannelData");
                DropTable(da, "DigitalChannelData");
                DropTable(da, "Channel");
                DropTable(da, "DigitalChannel");
                DropTable(da, "DigitalDataDigitalChannel");

                // Update version number in DBInfo table
                q = "Update [DBInfo] set DBVersion = " + newDBVersion;
                da.ExecuteQuery(q);
                logger.Info("Updated database version number");

                retVal = true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error upgrading database");
                System.Windows.Forms.MessageBox.Show("Error upgrading database. You should not continue to run this software.");
            }
            return retVal;
        }
        /// <summary>
        /// Adds CreatedWhenInt to Waveform. It copies the rows with 0 in that column, reads each
        /// row's CreatedWhen text into memory, and converts it in C# to Ticks. It then writes the
        /// ticks with one parameterized update per row, in batches of 10,000 per transaction,
        /// indexes the column and swaps the table in. Progress text goes to
        /// CriticalUserMessageHandler at each phase.
        /// </summary>
        private bool UpgradeDatabaseVersion27to28()
        {
            string currentDBVersion = "27";
            string newDBVersion = "28";
            bool retVal = false;

            try
            {
                // MessageBox.Show is modal, so the upgrade waits here until the user closes the
                // notice.
                System.Windows.Forms.MessageBox.Show("Upgrading database.\r\nThis could take " +
                    "several minutes depending on the size of your database.", "WeldMonitor Database Upgrade");

                // DeleteCriticalMessageBox is called only at the end of the success path; the
                // outer catch does not call it.
                CriticalMessages.Model.CriticalUserMessageHandler.AddCriticalMessageBox("Backing up existing database",
                    "WeldMonitor Database Upgrade");
                logger.Info("Upgrading database from version " + currentDBVersion + " to " + newDBVersion);

                bool saveResult = BackupDatabase(currentDBVersion);
                if (false == saveResult)
                {
                    logger.Error("Database backup was not successful");
                    System.Windows.Forms.MessageBox.Show("Unable to create backup copy of current database prior to database upgrade.  You should not continue to use this software.");

                    return retVal;
                }
                logger.Info("Database version " + currentDBVersion + " successfully backed up");

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessor();

                WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions dad =
                    new WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions();

                string q = "";

                // Waveform
                try
                {
                    CriticalMessages.Model.CriticalUserMessageHandler.ChangeCriticalMessageBox("Creating new table");

                    string tableName = "Waveform";

                    q = dad.WaveformTableDefinition;
                    q = q.Replace("[" + tableName + "]", "[" + tableName + "New]");
                    da.ExecuteQuery(q);
                    logger.Info("Created table " + tableName + "New");

                    // Insert into new Waveform table
                    q = "Insert into [" + tableName + "New] (Guid, ID, Description, CreatedWhen, Data, SampleRateInHz, ";
                    q = q + "Units, ChannelName, CreatedWhenInt ) ";
                    // CreatedWhenInt starts as 0 on every row and is filled by the update loop
                    // below.
                    q = q + "Select Distinct Guid, ID, Description, CreatedWhen, Data, SampleRateInHz, Units, ChannelName, 0 ";
                    q = q + "From " + tableName;
                    q = q + ";";
                    da.ExecuteQuery(q);
                    logger.Info("Copied " + tableName + " data to " + tableName + "New");

                    // The CreatedWhen date could not be converted to long and placed in CreatedWhenInt
                    // because the conversion function in the select statement took longer than 15 seconds,
                    // the default timeout for a SQL statement.  So, we have to do it manually.  I put the 
                    // transaction statements in the code to speed it up.
                    CriticalMessages.Model.CriticalUserMessageHandler.ChangeCriticalMessageBox("Preparing table updates");

                    // The Guid and CreatedWhen of every row are loaded into this list before any
                    // update runs, so memory use grows with the row count.
                    System.Collections.Generic.List<WeldMonitorCommonClasses.Model.DataVector> dataVectors = new System.Collections.Generic.List<WeldMonitorCommonClasses.Model.DataVector>();
                    q = "Select ";
                    q = q + "Guid,CreatedWhen from WaveformNew;";
                    System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand(q);
                    cmd.Connection = da.SqLiteConnection;
                    cmd.ExecuteNonQuery();
                    System.Data.SQLite.SQLiteDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        WeldMonitorCommonClasses.Model.DataVector dataVector = new WeldMonitorCommonClasses.Model.DataVector();
                        int ix = 0;

                        dataVector.DbGuid = System.Guid.Parse(rdr.GetString(ix++));
                        // Any exception from ParseCreatedWhen, or from Guid.Parse above it, goes
                        // to the table catch, is rethrown and ends the step with false.
                        dataVector.CreatedWhen = WeldMonitorCommonClasses.Model.DataAccess.DataAccessor.ParseCreatedWhen(rdr.GetString(ix++));
                        // Ticks count 100-nanosecond intervals from the start of year 1, so a
                        // later time gives a larger number and the indexed column sorts in time
                        // order.
                        dataVector.CreatedWhenInt = dataVector.CreatedWhen.Value.Ticks;
                        dataVectors.Add(dataVector);
                    }
                    rdr.Close();

                    // Update the numeric CreatedWhen.  This must be done manually because
                    // the conversion of CreatedWhen to a long int results in a statement 
                    // that takes longer than 15 second which is the SQL command timeout.
                    CriticalMessages.Model.CriticalUserMessageHandler.ChangeCriticalMessageBox("Updating table 0%");

                    // Begin Transaction and Commit are sent as plain statements on the shared
                    // connection, so every update between them is written in one transaction
                    // instead of one per statement.
                    q = "Begin Transaction;";
                    cmd = new System.Data.SQLite.SQLiteCommand(q);
                    cmd.Connection = da.SqLiteConnection;
                    cmd.ExecuteNonQuery();
                    int cnt = 0;
                    foreach (WeldMonitorCommonClasses.Model.DataVector dataVector in dataVectors)
                    {
                        q = "Update WaveformNew Set ";
                        q = q + "CreatedWhenInt = @createdWhenInt Where Guid = @guid;";
                        // The same command object is reused for every row. Its parameters are
                        // cleared before each pair is added, so no value carries over from the row
                        // before.
                        cmd.CommandText = q;
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add("@createdWhenInt", System.Data.DbType.Int64).Value = dataVector.CreatedWhenInt;
                        cmd.Parameters.Add("@guid", System.Data.DbType.String).Value = dataVector.DbGuid.ToString();
                        cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                        cnt++;
                        // Every 10,000th update commits and opens a new transaction. For 25,000
                        // rows, commits follow rows 10,000 and 20,000, and the final Commit below
                        // covers the last 5,000. With exactly 20,000 rows, the final Commit closes
                        // an empty transaction.
                        if ((cnt % 10000) == 0)
                        {
                            q = "Commit;";
                            cmd.CommandText = q;
                            cmd.ExecuteNonQuery();
                            q = "Begin Transaction;";
                            cmd.CommandText = q;
                            cmd.ExecuteNonQuery();
                        }
                        // The progress text changes every 100 rows. At row 2,500 of 10,000 it is
                        // Round(250,000 / 10,000) = 25, shown as "Updating table 25%".
                        if ((cnt % 100) == 0)
                        {
                            CriticalMessages.Model.CriticalUserMessageHandler.ChangeCriticalMessageBox("Updating table " + 
                                System.Math.Round(System.Convert.ToDouble(cnt * 100) / System.Convert.ToDouble(dataVectors.Count), 0).ToString() + "%");
                        }
                    }
                    // Closes the last transaction opened in the loop, or the first one when there
                    // were fewer than 10,000 rows.
                    q = "Commit;";
                    cmd = new System.Data.SQLite.SQLiteCommand(q);
                    cmd.Connection = da.SqLiteConnection;
                    cmd.ExecuteNonQuery();
                    CriticalMessages.Model.CriticalUserMessageHandler.ChangeCriticalMessageBox("Updating table 100%");
                    logger.Info("Updated " + tableName + "New");

                    // Create the index for efficient query of CreatedWhenInt
                    q = "Create Index CreatedWhenIntIdx on WaveformNew (CreatedWhenInt);";
                    // The index is built on WaveformNew before Replace. SQLite keeps a table's
                    // indexes when the table is renamed, so after Replace the index sits on
                    // Waveform.
                    cmd = new System.Data.SQLite.SQLiteCommand(q);
                    cmd.Connection = da.SqLiteConnection;
                    cmd.ExecuteNonQuery();

                    //  Drop Waveform and replace with WaveformNew
                    Replace(da, tableName);
                    logger.Info("Replaced " + tableName + " table");
                }
                catch (Exception e)
                {
                    logger.Error("Error upgrading table " + "Waveform", e.Message);
                    System.Windows.Forms.MessageBox.Show("Error upgrading table " + "Waveform");
                    throw;
                }

                // Update version number in DBInfo table
                q = "Update [DBInfo] set DBVersion = " + dad.DatabaseVersion;
                da.ExecuteQuery(q);
                logger.Info("Updated database version number");

                CriticalMessages.Model.CriticalUserMessageHandler.DeleteCriticalMessageBox();

                retVal = true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error upgrading database");
                System.Windows.Forms.MessageBox.Show("Error upgrading database. You should not continue to run this software.");
            }
            return retVal;
        }

        /// <summary>
        /// Swaps a rebuilt table in by dropping the old table and then renaming the New copy to the
        /// old name. The two statements run separately, so the New table must already hold every
        /// copied row before the call. Between the two statements the old name does not exist.
        /// </summary>
        private void Replace(WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da, 
            string tableName)
        {
            da.ExecuteQuery("Drop table " + tableName + ";");
            da.ExecuteQuery("alter table " + tableName + "New rename to " + tableName + ";");
        }

        /// <summary>
        /// Copies the database file into a "Database Backups" folder inside DbFolder, under a name
        /// carrying the version being left. It returns true only when File.Copy succeeds. A null or
        /// empty DbFolder or DbFilename, a missing DbFolder or a missing database file all give
        /// false with no message, while a copy error gives false with a message box.
        /// </summary>
        private bool BackupDatabase(string saveVersion)
        {
            bool retVal = false;
            WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions dad = new
                WeldMonitorCommonClasses.Model.DataAccess.DataAccessDefinitions();

            // Verify WeldMonitor folder exist
            if (!String.IsNullOrEmpty(dad.DbFolder))
            {
                if (false == System.IO.Directory.Exists(dad.DbFolder))
                {
                    return retVal;
                }
                // Backup folder inside WeldMonitor folder
                string backupFolder = dad.DbFolder + "\\Database Backups";
                // The backup folder is created when missing, but a missing DbFolder itself ends
                // the backup with false.
                if (false == System.IO.Directory.Exists(backupFolder))
                {
                    System.IO.Directory.CreateDirectory(backupFolder);
                }

                if (!String.IsNullOrEmpty(dad.DbFilename))
                {
                    string databaseFilename = dad.DbFolder + "\\" + dad.DbFilename;
                    // String.Replace changes every ".db" in the file name, so data.db saved for
                    // version 17 becomes data_17.db. A name with no ".db" gets no version suffix,
                    // and the backup keeps the database's own name.
                    string backupFilename = backupFolder + "\\" + dad.DbFilename.Replace(".db", "_" + saveVersion + ".db");
                    if (System.IO.File.Exists(databaseFilename))
                    {
                        try
                        {
                            // This File.Copy overload never overwrites. If a backup for the same
                            // version already exists, it throws, so rerunning a step that failed
                            // after its backup stops here and returns false.
                            System.IO.File.Copy(databaseFilename, backupFilename);
                            retVal = true;
                        }
                        catch (Exception e)
                        {
                            logger.Error(e, "Error creating backup copy of database");
                            logger.Error(e.Message);
                            System.Windows.Forms.MessageBox.Show("Error creating backup copy of database",
                                "Error during database upgrade");
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Issues a plain Drop table with no IF EXISTS, so a missing table throws. The error is
        /// logged, shown and rethrown, so the calling step's catch turns it into false.
        /// </summary>
        private void DropTable(WeldMonitorCommonClasses.Model.DataAccess.DataAccessor da,
            string tableName)
        {
            try
            {
                da.ExecuteQuery("Drop table " + tableName + ";");
                logger.Info("Table " + tableName + " removed");
            }
            catch (Exception e)
            {
                logger.Error("Error removing table " + tableName, e.Message);
                System.Windows.Forms.MessageBox.Show("Error removing table " + tableName);
                throw;
            }
        }

        /// <summary>
        /// NLOG 
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

    }
}

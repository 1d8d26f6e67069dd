/*
 * Writes and reads analysis parameter sets and sample headers in SQLite through the shared
 * NewCommand helper, called with SQL text followed by name and value pairs. A save inserts the set
 * row and then child rows tied to it by AnalysisParameterSetGuid; an update rewrites the set row,
 * deletes every child row of the set and writes them again from the object, so the stored children
 * match its lists. The two loaders read only header columns and return one object per row.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace WeldMonitorCommonClasses.Model.DataAccess
{
    /// <summary>
    /// Analysis parameter sets and sample headers of the older schema (AnalysisParameterSet, its
    /// selector/FilterFrequency/ChannelReferenceLimitParameters rows, and Sample), as laid out in
    /// DataAccessDefinitions.
    /// </summary>
    public partial class DataAccessor
    {
        /// <summary>
        /// Inserts the set row under ap.DbGuid, then its child rows. Returns true once all rows
        /// are written; errors propagate.
        /// </summary>
        public bool SaveAnalysisParameters(AnalysisParameters ap)
        {
            // The set row is written first, so each child row's AnalysisParameterSetGuid names a
            // set already stored.
            AnalysisParametersCommand(
                "Insert into AnalysisParameterSet (Guid, ID, Description, CreatedWhen, FilterAllFrequency, FilterType) " +
                "Values (@Guid, @Id, @Description, @CreatedWhen, @FilterAllFrequency, @FilterType);", ap).ExecuteNonQuery();
            SaveAnalysisParametersRows(ap);
            return true;
        }

        /// <summary>
        /// Updates the set row matched by ap.DbGuid and replaces all its child rows.
        /// </summary>
        public void UpdateAnalysisParameters(AnalysisParameters ap)
        {
            AnalysisParametersCommand(
                "Update AnalysisParameterSet Set ID = @Id, Description = @Description, CreatedWhen = @CreatedWhen, " +
                "FilterAllFrequency = @FilterAllFrequency, FilterType = @FilterType Where Guid = @Guid;", ap).ExecuteNonQuery();
            // These five tables are the ones SaveAnalysisParametersRows writes, so an entry
            // removed from a list loses its row. Example: a set stored with three ChannelSelector
            // rows and now holding two channel selectors ends with two rows, under new Guids.
            foreach (var table in new[] { "DataSetSelector", "ChannelSelector", "SampleSelector", "FilterFrequency", "ChannelReferenceLimitParameters" })
            {
                // The table name is joined into the SQL text because a table cannot be a bound
                // parameter; only the set Guid is bound.
                NewCommand("Delete from " + table + " Where AnalysisParameterSetGuid = @Guid;", "@Guid", ap.DbGuid.ToString()).ExecuteNonQuery();
            }
            SaveAnalysisParametersRows(ap);
        }

        /// <summary>
        /// The AnalysisParameterSet rows only (Guid, ID, Description, CreatedWhen, filter settings);
        /// selectors, filters and limit parameters are not loaded.
        /// </summary>
        public List<AnalysisParameters> GetAnalysisParameterSetsIdInfo()
        {
            var sets = new List<AnalysisParameters>();
            // Columns are read by position, so this depends on the order of the Select list.
            using (SQLiteDataReader reader = NewCommand(
                "Select Guid, ID, Description, CreatedWhen, FilterAllFrequency, FilterType from AnalysisParameterSet").ExecuteReader())
            {
                while (reader.Read())
                {
                    // ID, Description and CreatedWhen are read with GetString, so a NULL in any of
                    // them throws; FilterType comes back through the integer stored by
                    // AnalysisParametersCommand.
                    sets.Add(new AnalysisParameters
                    {
                        DbGuid = Guid.Parse(reader.GetString(0)),
                        Id = reader.GetString(1),
                        Description = reader.GetString(2),
                        CreatedWhen = Convert.ToDateTime(reader.GetString(3)),
                        AllFilterFrequency = Convert.ToSingle(reader.GetValue(4)),
                        FilterType = (FilterType)Convert.ToInt32(reader.GetValue(5)),
                    });
                }
            }
            // An empty table gives an empty list.
            return sets;
        }

        private SQLiteCommand AnalysisParametersCommand(string sql, AnalysisParameters ap)
        {
            // Null Id and Description are stored as empty text; CreatedWhen is written with
            // DateTime.ToString() and read back with Convert.ToDateTime, both in the current
            // culture, so it parses back when the culture is the same.
            return NewCommand(sql, "@Guid", ap.DbGuid.ToString(), "@Id", ap.Id ?? "", "@Description", ap.Description ?? "",
                "@CreatedWhen", ap.CreatedWhen.ToString(), "@FilterAllFrequency", ap.AllFilterFrequency, "@FilterType", (int)ap.FilterType);
        }

        /// <summary>
        /// One row per selector, channel filter and reference-limit parameter entry, each under a
        /// new Guid and keyed to the set by AnalysisParameterSetGuid. Null lists store no rows.
        /// </summary>
        private void SaveAnalysisParametersRows(AnalysisParameters ap)
        {
            // Formatted once and stored in every child row as its link to the set.
            var setGuid = ap.DbGuid.ToString();
            // Each selector row stores the Guid of the selected data set, channel or sample and
            // its Selected flag as 1 or 0.
            foreach (var s in ap.DataSetSelectors ?? Enumerable.Empty<DataSetSelector>())
                SaveSelectorRow("DataSetSelector", "DataSetGuid", s.SelectorDataSet.DbGuid, s.Selected, setGuid);
            foreach (var s in ap.ChannelSelectors ?? Enumerable.Empty<ChannelSelector>())
                SaveSelectorRow("ChannelSelector", "ChannelGuid", s.SelectorChannel.DbGuid, s.Selected, setGuid);
            foreach (var s in ap.SampleSelectors ?? Enumerable.Empty<SampleSelector>())
                SaveSelectorRow("SampleSelector", "SampleGuid", s.SelectorSample.DbGuid, s.Selected, setGuid);

            // One FilterFrequency row per channel filter, holding the channel's Guid and its
            // FilterValue.
            foreach (var cf in ap.ChannelFilters ?? Enumerable.Empty<ChannelFilter>())
            {
                NewCommand("Insert into FilterFrequency (Guid, ChannelGuid, AnalysisParameterSetGuid, FilterFrequency) " +
                    "Values (@Guid, @ChannelGuid, @SetGuid, @FilterFrequency);",
                    "@Guid", Guid.NewGuid().ToString(), "@ChannelGuid", cf.ChannelGuid.ToString(), "@SetGuid", setGuid,
                    "@FilterFrequency", cf.FilterValue).ExecuteNonQuery();
            }

            // Each limit entry's two booleans are stored as 1 or 0 and its channel by Guid, so
            // rlp.Channel must be set.
            foreach (var rlp in ap.AnalysisReferenceLimitParameters ?? Enumerable.Empty<ReferenceLimitParameters>())
            {
                NewCommand("Insert into ChannelReferenceLimitParameters (Guid, AnalysisParameterSetGuid, ChannelGuid, " +
                    "UpperLimitSelected, UpperLimitSegmentSize, UpperLimitOffset, UpperLimitFraction, " +
                    "LowerLimitSelected, LowerLimitSegmentSize, LowerLimitOffset, LowerLimitFraction) " +
                    "Values (@Guid, @SetGuid, @ChannelGuid, @UpperLimitSelected, @UpperLimitSegmentSize, @UpperLimitOffset, " +
                    "@UpperLimitFraction, @LowerLimitSelected, @LowerLimitSegmentSize, @LowerLimitOffset, @LowerLimitFraction);",
                    "@Guid", Guid.NewGuid().ToString(), "@SetGuid", setGuid, "@ChannelGuid", rlp.Channel.DbGuid.ToString(),
                    "@UpperLimitSelected", rlp.UpperLimitSelected ? 1 : 0, "@UpperLimitSegmentSize", rlp.UpperLimitSegmentSize,
                    "@UpperLimitOffset", rlp.UpperLimitOffset, "@UpperLimitFraction", rlp.UpperLimitFraction,
                    "@LowerLimitSelected", rlp.LowerLimitSelected ? 1 : 0, "@LowerLimitSegmentSize", rlp.LowerLimitSegmentSize,
                    "@LowerLimitOffset", rlp.LowerLimitOffset, "@LowerLimitFraction", rlp.LowerLimitFraction).ExecuteNonQuery();
            }
        }

        private void SaveSelectorRow(string table, string targetColumn, Guid targetGuid, bool selected, string setGuid)
        {
            // Table and target column are spliced into the SQL; the callers above pass only fixed
            // names.
            NewCommand("Insert into " + table + " (Guid, " + targetColumn + ", AnalysisParameterSetGuid, Selected) " +
                "Values (@Guid, @TargetGuid, @SetGuid, @Selected);",
                "@Guid", Guid.NewGuid().ToString(), "@TargetGuid", targetGuid.ToString(), "@SetGuid", setGuid,
                "@Selected", selected ? 1 : 0).ExecuteNonQuery();
        }

        /// <summary>
        /// Every row of the Sample table with its header columns; no channel data, and the linked
        /// item, weldment, device and reference limit are not loaded. NULL header counts read as 0.
        /// </summary>
        public List<Samplev1> LoadSamplesHeaderInfoOnly()
        {
            // Columns 6 to 14 read as 0 when NULL; Guid, ID, Description and CreatedWhen use
            // GetString and must be present.
            var samples = new List<Samplev1>();
            using (SQLiteDataReader reader = NewCommand(
                "Select Guid, ID, Description, CreatedWhen, Comment, SerialNumber, HeaderVersion, SampleDataType, WordBytes, " +
                "SamplePeriodNs, AnalogChannelCount, DigitalChannelCount, DataReadingsCount, DataReadingSizeBytes, DataSizeBytes " +
                "from Sample").ExecuteReader())
            {
                while (reader.Read())
                {
                    samples.Add(new Samplev1
                    {
                        DbGuid = Guid.Parse(reader.GetString(0)),
                        Id = reader.GetString(1),
                        Description = reader.GetString(2),
                        CreatedWhen = Convert.ToDateTime(reader.GetString(3)),
                        Comment = Text(reader, 4),
                        SerialNumber = Text(reader, 5),
                        HeaderVersion = reader.IsDBNull(6) ? 0 : Convert.ToUInt32(reader.GetValue(6)),
                        SampleDataType = reader.IsDBNull(7) ? (byte)0 : Convert.ToByte(reader.GetValue(7)),
                        WordBytes = reader.IsDBNull(8) ? (byte)0 : Convert.ToByte(reader.GetValue(8)),
                        SamplePeriodNs = reader.IsDBNull(9) ? 0 : Convert.ToUInt32(reader.GetValue(9)),
                        AnalogChannelCount = reader.IsDBNull(10) ? 0 : Convert.ToUInt32(reader.GetValue(10)),
                        DigitalChannelCount = reader.IsDBNull(11) ? 0 : Convert.ToUInt32(reader.GetValue(11)),
                        DataReadingsCount = reader.IsDBNull(12) ? 0 : Convert.ToUInt32(reader.GetValue(12)),
                        DataReadingSizeBytes = reader.IsDBNull(13) ? 0 : Convert.ToUInt32(reader.GetValue(13)),
                        DataSizeBytes = reader.IsDBNull(14) ? 0 : Convert.ToUInt32(reader.GetValue(14)),
                    });
                }
            }
            // One Samplev1 per row, in the order SQLite returns them, since the query has no Order
            // By.
            return samples;
        }
    }
}

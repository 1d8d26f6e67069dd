/*
 * Reads and writes rows of a SQLite database through parameterized commands that NewCommand builds
 * on the shared SqLiteConnection. The helpers Text and Floats turn NULL text columns and float
 * blobs into plain values. ReadChannel maps eight consecutive columns into a Channelv1, so
 * GetChannel and the joined ChannelData query share one mapping. A reference limit set loads in
 * stages: its header row first, then separate lookups of item, weldment and device by the Guids
 * stored on it. Probe definitions are inserted or updated with one shared name/value array, and
 * their probe channels are then linked, creating any missing ProbeChannel rows along the way.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using SciChart.Charting.Model.DataSeries;

namespace WeldMonitorCommonClasses.Model.DataAccess
{
    /// <summary>
    /// Channels, reference limits, data sets and probe definitions of the older schema, as laid
    /// out in DataAccessDefinitions. Values are passed as parameters. A table that the file does
    /// not have (version 26 on dropped them) makes the call throw.
    /// </summary>
    public partial class DataAccessor
    {
        private SQLiteCommand NewCommand(string sql, params object[] namesAndValues)
        {
            var cmd = new SQLiteCommand(sql, SqLiteConnection);
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                cmd.Parameters.AddWithValue((string)namesAndValues[i], namesAndValues[i + 1]);
            }
            return cmd;
        }

        /// <summary>
        /// NULL becomes "", so optional text columns never give callers a null string.
        /// </summary>
        private static string Text(SQLiteDataReader r, int i)
        {
            return r.IsDBNull(i) ? "" : r.GetString(i);
        }

        /// <summary>
        /// NULL gives an empty array. Otherwise the blob's bytes are reinterpreted as floats in
        /// machine byte order, and bytes past the last multiple of four are dropped: a 10-byte blob
        /// gives 2 floats from its first 8 bytes.
        /// </summary>
        private static float[] Floats(SQLiteDataReader r, int i)
        {
            if (r.IsDBNull(i))
            {
                return new float[0];
            }
            // The column must hold a blob; a text or numeric value makes this cast throw
            // InvalidCastException.
            var bytes = (byte[])r.GetValue(i);
            var values = new float[bytes.Length / sizeof(float)];
            Buffer.BlockCopy(bytes, 0, values, 0, values.Length * sizeof(float));
            return values;
        }

        /// <summary>
        /// The Channel row with that Guid, or null.
        /// </summary>
        public Channelv1 GetChannel(Guid channelGuid)
        {
            // The Guid is compared in its Guid.ToString text form (lowercase, hyphenated), so the
            // stored Guid column is expected to hold that same text.
            using (var r = NewCommand("Select Guid, ID, Description, DataSize, Flags, Scale, Offset, Units from Channel where Guid = @Guid",
                "@Guid", channelGuid.ToString()).ExecuteReader())
            {
                // Only the first matching row is used.
                return r.Read() ? ReadChannel(r, 0) : null;
            }
        }

        /// <summary>
        /// Reads columns i to i + 7 in the order Guid, ID, Description, DataSize, Flags, Scale,
        /// Offset, Units. Guid and ID must be non-NULL, because GetString throws on NULL. NULL
        /// defaults are DataSize 16, Flags 0, Scale 1 and Offset 0. Unsigned is bit 0 of Flags:
        /// Flags 5 gives 5 &amp; 1 = 1, so true; Flags 4 gives false.
        /// </summary>
        private static Channelv1 ReadChannel(SQLiteDataReader r, int i)
        {
            return new Channelv1
            {
                DbGuid = Guid.Parse(r.GetString(i)),
                Id = r.GetString(i + 1),
                Description = Text(r, i + 2),
                DataSizeInBits = r.IsDBNull(i + 3) ? 16 : Convert.ToInt32(r.GetValue(i + 3)),
                Flags = r.IsDBNull(i + 4) ? (byte)0 : Convert.ToByte(r.GetValue(i + 4)),
                Unsigned = !r.IsDBNull(i + 4) && (Convert.ToInt32(r.GetValue(i + 4)) & 1) != 0,
                Scale = r.IsDBNull(i + 5) ? 1 : r.GetDouble(i + 5),
                Offset = r.IsDBNull(i + 6) ? 0 : r.GetDouble(i + 6),
                Units = Text(r, i + 7)
            };
        }

        /// <summary>
        /// The ChannelData rows of a sample with their channels, without the data blobs.
        /// </summary>
        public List<ChannelDatav1> GetSampleChannelDataHeaderInfoOnly(Guid sampleGuid)
        {
            // The inner join skips ChannelData rows whose ChannelGuid has no Channel row. Columns
            // 0–7 go to ReadChannel and columns 8–15 are the ChannelData fields. Each NULL
            // ChannelData column falls back to the channel's value: with cd.Scale NULL and channel
            // Scale 0.5, Scale is 0.5. DataValueSizeBits falls back to the channel's
            // DataSizeInBits (16 when that column was NULL). Convert.ToByte throws
            // OverflowException above 255.
            var channelData = new List<ChannelDatav1>();
            using (var r = NewCommand(
                "Select c.Guid, c.ID, c.Description, c.DataSize, c.Flags, c.Scale, c.Offset, c.Units, " +
                "cd.Guid, cd.CreatedWhen, cd.SampleRateInHz, cd.Scale, cd.Offset, cd.Units, cd.Flags, cd.DataValueSizeBits " +
                "from ChannelData cd join Channel c on c.Guid = cd.ChannelGuid where cd.SampleGuid = @SampleGuid",
                "@SampleGuid", sampleGuid.ToString()).ExecuteReader())
            {
                while (r.Read())
                {
                    // The channel is read first so the fallbacks below can use its Scale, Offset,
                    // Units, Flags and size.
                    Channelv1 channel = ReadChannel(r, 0);
                    channelData.Add(new ChannelDatav1
                    {
                        Channel = channel,
                        DbGuid = Guid.Parse(r.GetString(8)),
                        CreatedWhen = Convert.ToDateTime(r.GetString(9)),
                        SampleRateInHz = r.GetFloat(10),
                        Scale = r.IsDBNull(11) ? channel.Scale : r.GetDouble(11),
                        Offset = r.IsDBNull(12) ? channel.Offset : r.GetDouble(12),
                        Units = r.IsDBNull(13) ? channel.Units : r.GetString(13),
                        Flags = r.IsDBNull(14) ? channel.Flags : Convert.ToByte(r.GetValue(14)),
                        DataValueSizeBits = r.IsDBNull(15) ? Convert.ToByte(channel.DataSizeInBits) : Convert.ToByte(r.GetValue(15)),
                        SampleId = sampleGuid.ToString()
                    });
                }
            }
            return channelData;
        }

        #region Reference limits

        /// <summary>
        /// Every reference limit set with its header columns only.
        /// </summary>
        public List<ReferenceLimits> GetReferenceLimitsIDOnlyForMonitoring()
        {
            var list = new List<ReferenceLimits>();
            // Rows come back ordered by ID. Description and CreatedWhen must be non-NULL.
            // CreatedWhen text is parsed by Convert.ToDateTime under the current culture.
            using (var r = NewCommand("Select Guid, ID, Description, CreatedWhen from ReferenceLimit order by ID").ExecuteReader())
            {
                while (r.Read())
                {
                    list.Add(new ReferenceLimits
                    {
                        DbGuid = Guid.Parse(r.GetString(0)),
                        Id = r.GetString(1),
                        Description = r.GetString(2),
                        CreatedWhen = Convert.ToDateTime(r.GetString(3))
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// The reference limit set with that ID, with its item, weldment and device; its channel
        /// limits load when RefList is first read. Null when no set has the ID.
        /// </summary>
        public ReferenceLimits GetReferenceLimits(string referenceLimitsId)
        {
            // A null ID is queried as "", so it only matches a set stored with an empty ID.
            ReferenceLimits rl = null;
            Guid itemGuid, weldmentGuid, deviceGuid;
            using (var r = NewCommand("Select Guid, ID, Description, CreatedWhen, ItemGuid, WeldmentGuid, DeviceGuid from ReferenceLimit where ID = @Id",
                "@Id", referenceLimitsId ?? "").ExecuteReader())
            {
                if (!r.Read())
                {
                    return null;
                }
                rl = new ReferenceLimits
                {
                    DbGuid = Guid.Parse(r.GetString(0)),
                    Id = r.GetString(1),
                    Description = r.GetString(2),
                    CreatedWhen = Convert.ToDateTime(r.GetString(3))
                };
                // GetString throws on a NULL in these three columns. Text that is not a Guid does
                // not throw here; TryParse simply reports failure.
                Guid.TryParse(r.GetString(4), out itemGuid);
                Guid.TryParse(r.GetString(5), out weldmentGuid);
                Guid.TryParse(r.GetString(6), out deviceGuid);
            }
            // Each related object is optional: when its row is missing, the matching RefLimits
            // property stays unset and the set is still returned.
            using (var r = NewCommand("Select Guid, ID, Description, CreatedWhen from Item where Guid = @Guid", "@Guid", itemGuid.ToString()).ExecuteReader())
            {
                if (r.Read())
                {
                    rl.RefLimitsItem = new Item { DbGuid = itemGuid, Id = r.GetString(1), Description = r.GetString(2), CreatedWhen = Convert.ToDateTime(r.GetString(3)) };
                }
            }
            // Column 0 here is the weldment's ItemGuid; the weldment's own DbGuid comes from the
            // Guid stored on the reference limit row.
            using (var r = NewCommand("Select ItemGuid, ID, Description, CreatedWhen from Weldment where Guid = @Guid", "@Guid", weldmentGuid.ToString()).ExecuteReader())
            {
                if (r.Read())
                {
                    rl.RefLimitsWeldment = new Weldment { DbGuid = weldmentGuid, ItemGuid = Guid.Parse(r.GetString(0)), Id = r.GetString(1), Description = Text(r, 2), CreatedWhen = Convert.ToDateTime(r.GetString(3)) };
                }
            }
            // SupportsBonjour and ManuallyEntered are stored as integers, and any non-zero value
            // means true. A NULL Port becomes "".
            using (var r = NewCommand("Select ID, SupportsBonjour, ManuallyEntered, IPAddress, Port from Device where Guid = @Guid", "@Guid", deviceGuid.ToString()).ExecuteReader())
            {
                if (r.Read())
                {
                    rl.RefLimitsDevice = new Device
                    {
                        Id = r.GetString(0),
                        SupportsBonjour = r.GetInt32(1) != 0,
                        ManuallyEntered = r.GetInt32(2) != 0,
                        IpAddressString = Text(r, 3),
                        IpPortString = r.IsDBNull(4) ? "" : r.GetInt32(4).ToString()
                    };
                }
            }
            return rl;
        }

        /// <summary>
        /// The channel limits of a reference limit set: upper and lower curves over the stored
        /// start times (float blobs).
        /// </summary>
        public List<ReferenceLimit> GetReferenceLimit(string referenceLimitGuid)
        {
            // The argument is the Guid text of a reference limit set; null is queried as "". The
            // inner join drops limits whose channel row is missing.
            var list = new List<ReferenceLimit>();
            using (var r = NewCommand(
                "Select crl.Guid, crl.Filter, crl.StartTime, crl.UpperLimit, crl.LowerLimit, c.Guid, c.ID " +
                "from ChannelReferenceLimit crl join Channel c on c.Guid = crl.ChannelGuid where crl.ReferenceLimitGuid = @Guid",
                "@Guid", referenceLimitGuid ?? "").ExecuteReader())
            {
                while (r.Read())
                {
                    // StartTime, UpperLimit and LowerLimit are three parallel float blobs.
                    // StartTime supplies the X values shared by both curves.
                    float[] startTime = Floats(r, 2);
                    float[] upper = Floats(r, 3);
                    float[] lower = Floats(r, 4);
                    var limit = new ReferenceLimit
                    {
                        DbGuid = Guid.Parse(r.GetString(0)),
                        Filter = r.GetFloat(1),
                        Channel = new Channelv2 { DbGuid = Guid.Parse(r.GetString(5)), Id = r.GetString(6) },
                        ChannelName = r.GetString(6),
                        UpperProcessLimit = new XyDataSeries<float, float>(),
                        LowerProcessLimit = new XyDataSeries<float, float>(),
                        UpperLimitSelected = true,
                        LowerLimitSelected = true
                    };
                    // The loop stops at the shortest of the three arrays, so the two curves always
                    // have equal length. With 100 start times, 100 upper values and 98 lower
                    // values, both series get 98 points and the surplus values are ignored.
                    for (int i = 0; i < startTime.Length && i < upper.Length && i < lower.Length; i++)
                    {
                        limit.UpperProcessLimit.XValues.Add(startTime[i]);
                        limit.UpperProcessLimit.YValues.Add(upper[i]);
                        limit.LowerProcessLimit.XValues.Add(startTime[i]);
                        limit.LowerProcessLimit.YValues.Add(lower[i]);
                    }
                    list.Add(limit);
                }
            }
            return list;
        }

        #endregion

        #region Data sets

        /// <summary>
        /// Data set header rows ordered by ID. Description and CreatedWhen must be non-NULL, as in
        /// the other header queries.
        /// </summary>
        public List<DataSet> GetDataSets()
        {
            var list = new List<DataSet>();
            using (var r = NewCommand("Select Guid, ID, Description, CreatedWhen from DataSet order by ID").ExecuteReader())
            {
                while (r.Read())
                {
                    list.Add(new DataSet
                    {
                        DbGuid = Guid.Parse(r.GetString(0)),
                        Id = r.GetString(1),
                        Description = r.GetString(2),
                        CreatedWhen = Convert.ToDateTime(r.GetString(3))
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// The IDs of all data sets.
        /// </summary>
        public List<string> GetAllDataSets()
        {
            // Keeps the ID order of GetDataSets.
            return GetDataSets().Select(x => x.Id).ToList();
        }

        /// <summary>
        /// The header rows of the samples linked to the data set (DataSetSample).
        /// </summary>
        public List<Samplev1> LoadDataSetSamplesHeaderInfoOnly(DataSet dataSet)
        {
            // The HashSet removes duplicate links, so a sample linked twice still appears once.
            var sampleGuids = new HashSet<Guid>();
            using (var r = NewCommand("Select SampleGuid from DataSetSample where DataSetGuid = @Guid", "@Guid", dataSet.DbGuid.ToString()).ExecuteReader())
            {
                while (r.Read())
                {
                    sampleGuids.Add(Guid.Parse(r.GetString(0)));
                }
            }
            // All sample headers are loaded through LoadSamplesHeaderInfoOnly and filtered in
            // memory. The result keeps that method's order, and links to samples it does not
            // return are dropped. The cost grows with the total number of samples, not with the
            // size of the data set.
            return LoadSamplesHeaderInfoOnly().Where(x => sampleGuids.Contains(x.DbGuid)).ToList();
        }

        #endregion

        #region Probe definitions

        /// <summary>
        /// Every probe definition with the IDs of its probe channels in ProbeName.
        /// </summary>
        public List<ProbeDefinition> GetAllProbeDefinitions()
        {
            // Pass one reads every definition row and disposes the reader. Pass two runs one link
            // query per definition to fill ProbeName. RearmDelay goes through Convert.ToUInt32,
            // which throws OverflowException on a negative stored value.
            var list = new List<ProbeDefinition>();
            using (var r = NewCommand("Select Guid, ID, Description, CreatedWhen, WeldDuration, DataRate, CoalescePeriod, TriggerType, RearmDelay from ProbeDefinition").ExecuteReader())
            {
                while (r.Read())
                {
                    list.Add(new ProbeDefinition
                    {
                        DbGuid = Guid.Parse(r.GetString(0)),
                        Id = r.GetString(1),
                        Description = r.GetString(2),
                        CreatedWhen = Convert.ToDateTime(r.GetString(3)),
                        WeldDuration = r.GetFloat(4),
                        DataRate = r.GetFloat(5),
                        CoalescePeriod = r.GetFloat(6),
                        TriggerType = r.GetString(7),
                        RearmDelaySec = Convert.ToUInt32(r.GetValue(8))
                    });
                }
            }
            // The inner join drops links whose ProbeChannel row is missing. Names are appended to
            // whatever pd.ProbeName already holds.
            foreach (var pd in list)
            {
                using (var r = NewCommand("Select pc.ID from ProbeDefinitionProbeChannel l join ProbeChannel pc on pc.Guid = l.ProbeChannelGuid " +
                    "where l.ProbeDefinitionGuid = @Guid", "@Guid", pd.DbGuid.ToString()).ExecuteReader())
                {
                    while (r.Read())
                    {
                        pd.ProbeName.Add(r.GetString(0));
                    }
                }
            }
            return list;
        }

        public List<string> GetAllProbeChannels()
        {
            var list = new List<string>();
            using (var r = NewCommand("Select ID from ProbeChannel order by ID").ExecuteReader())
            {
                while (r.Read())
                {
                    list.Add(r.GetString(0));
                }
            }
            return list;
        }

        /// <summary>
        /// True when a probe definition with pd.Id is stored.
        /// </summary>
        public bool FindProbeDefinition(ProbeDefinition pd)
        {
            // Matches on ID only; a null Id counts as "".
            return Convert.ToInt32(NewCommand("Select count(*) from ProbeDefinition where ID = @Id", "@Id", pd.Id ?? "").ExecuteScalar()) > 0;
        }

        /// <summary>
        /// Stores pd under a new Guid with its probe channels. False (logged) when a statement fails.
        /// </summary>
        public bool SaveProbeDefinition(ProbeDefinition pd)
        {
            // pd itself receives the new Guid and CreatedWhen before the insert runs, so these
            // stay changed even when the method returns false.
            try
            {
                pd.DbGuid = Guid.NewGuid();
                pd.CreatedWhen = DateTime.Now;
                NewCommand("Insert into ProbeDefinition (Guid, ID, Description, CreatedWhen, WeldDuration, DataRate, CoalescePeriod, TriggerType, RearmDelay) " +
                    "Values (@Guid, @Id, @Description, @CreatedWhen, @WeldDuration, @DataRate, @CoalescePeriod, @TriggerType, @RearmDelay)",
                    ProbeDefinitionValues(pd)).ExecuteNonQuery();
                // Must run after the insert because the links use pd.DbGuid. If linking fails, the
                // exception is caught below, and statements already executed are not undone in
                // this method.
                SaveProbeDefinitionChannels(pd);
                return true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error saving probe definition");
                return false;
            }
        }

        /// <summary>
        /// Overwrites the stored probe definition with pd.Id and replaces its probe channels. False
        /// (logged) when a statement fails.
        /// </summary>
        public bool ModifyProbeDefinition(ProbeDefinition pd)
        {
            try
            {
                // ExecuteScalar returns null when no row has the ID, and Guid.Parse(null) then
                // throws. The catch turns that into false, so ModifyProbeDefinition cannot create
                // a missing definition. The cast expects the Guid column to hold text.
                pd.DbGuid = Guid.Parse((string)NewCommand("Select Guid from ProbeDefinition where ID = @Id", "@Id", pd.Id ?? "").ExecuteScalar());
                pd.CreatedWhen = DateTime.Now;
                // The row is located by Guid, and ID is not changed. CreatedWhen is overwritten
                // with the modification time.
                NewCommand("Update ProbeDefinition Set Description = @Description, CreatedWhen = @CreatedWhen, WeldDuration = @WeldDuration, " +
                    "DataRate = @DataRate, CoalescePeriod = @CoalescePeriod, TriggerType = @TriggerType, RearmDelay = @RearmDelay where Guid = @Guid",
                    ProbeDefinitionValues(pd)).ExecuteNonQuery();
                // Old links are deleted before re-linking, so names removed from pd.ProbeName are
                // unlinked. The ProbeChannel rows themselves are kept and may be reused by other
                // definitions.
                NewCommand("Delete from ProbeDefinitionProbeChannel where ProbeDefinitionGuid = @Guid", "@Guid", pd.DbGuid.ToString()).ExecuteNonQuery();
                SaveProbeDefinitionChannels(pd);
                return true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error modifying probe definition");
                return false;
            }
        }

        /// <summary>
        /// One array serves both the insert and the update, which keeps parameter names identical.
        /// Null strings become "". CreatedWhen is written with DateTime.ToString and read back by
        /// Convert.ToDateTime, and both depend on the current culture.
        /// </summary>
        private static object[] ProbeDefinitionValues(ProbeDefinition pd)
        {
            return new object[]
            {
                "@Guid", pd.DbGuid.ToString(), "@Id", pd.Id ?? "", "@Description", pd.Description ?? "",
                "@CreatedWhen", pd.CreatedWhen.ToString(), "@WeldDuration", pd.WeldDuration, "@DataRate", pd.DataRate,
                "@CoalescePeriod", pd.CoalescePeriod, "@TriggerType", pd.TriggerType ?? "", "@RearmDelay", pd.RearmDelaySec
            };
        }

        /// <summary>
        /// Links pd to a ProbeChannel row per name, adding the rows that do not exist yet.
        /// </summary>
        private void SaveProbeDefinitionChannels(ProbeDefinition pd)
        {
            // Each name is looked up, and created if absent, before it is linked. A name listed
            // twice is found on the second pass and linked twice.
            foreach (string probeName in pd.ProbeName)
            {
                object guid = NewCommand("Select Guid from ProbeChannel where ID = @Id", "@Id", probeName).ExecuteScalar();
                // ExecuteScalar returns null when no ProbeChannel has this ID. In that case a new
                // row is created under a fresh Guid text, and that text is then used for the link.
                if (guid == null)
                {
                    guid = Guid.NewGuid().ToString();
                    NewCommand("Insert into ProbeChannel (Guid, ID) Values (@Guid, @Id)", "@Guid", guid, "@Id", probeName).ExecuteNonQuery();
                }
                NewCommand("Insert into ProbeDefinitionProbeChannel (ProbeDefinitionGuid, ProbeChannelGuid) Values (@DefinitionGuid, @ChannelGuid)",
                    "@DefinitionGuid", pd.DbGuid.ToString(), "@ChannelGuid", guid).ExecuteNonQuery();
            }
        }

        #endregion
    }
}

/*
 * Holds acquisition settings for a set of probes and saves part of them as a small XML fragment.
 * WriteFile writes the fragment to ProbeDef.xml under LocalFolder, then adds a full-control allow
 * rule for the world security identifier. WriteFileAsStream builds the same XML in memory and
 * returns it, but it also applies that rule to the file on disk if the file exists. Only
 * SampleCount, SamplingPeriodNs, CoalescePeriodNs, the ProbeName entries, TriggerType and
 * RearmDelaySec are written; the other properties never reach the XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml;

namespace DataAcquisitionLayer.Model
{
    public class ProbeDefinition
    {
        /// <summary>
        /// Fixed absolute Windows folder that ends in a backslash, so the file name is simply
        /// appended; XmlWriter.Create throws if the folder does not exist.
        /// </summary>
        private const string LocalFolder = @"C:\ProgramData\EVRARIA Photonics\WeldMonitor\";

        public Guid DbGuid { get; set; }

        public string Id { get; set; }

        public string Description { get; set; }

        public DateTime CreatedWhen { get; set; }

        public ulong SampleCount { get; set; }

        public float WeldDuration { get; set; }

        public ulong SamplingPeriodNs { get; set; }

        public float DataRate { get; set; }

        public ulong CoalescePeriodNs { get; set; }

        public float CoalescePeriod { get; set; }

        /// <summary>
        /// Starts empty, so a definition with no probes writes no ProbeName elements.
        /// </summary>
        public List<string> ProbeName { get; set; } = new List<string>();

        /// <summary>
        /// Defaults to empty rather than null, so an unset trigger type still produces a
        /// TriggerType element with no text.
        /// </summary>
        public string TriggerType { get; set; } = "";

        public uint RearmDelaySec { get; set; }

        public void WriteFile()
        {
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                // With Fragment conformance no XML declaration is written ahead of the
                // ProbeDefaults element.
                settings.ConformanceLevel = ConformanceLevel.Fragment;

                // Creates the file, or overwrites one that already exists.
                XmlWriter writer = XmlWriter.Create(LocalFolder + "ProbeDef.xml", settings);
                writer.WriteStartElement("ProbeDefaults");
                // Newlines are written by hand because no indentation is set. Each scalar element
                // is followed by a blank line, each ProbeName by a single line break, and the
                // ProbeName group by one extra blank line.
                writer.WriteWhitespace("\n");

                writer.WriteStartElement("SampleCount");
                writer.WriteString( SampleCount.ToString());
                writer.WriteEndElement();
                writer.WriteWhitespace("\n");
                writer.WriteWhitespace("\n");

                writer.WriteStartElement("SamplingPeriodNs");
                writer.WriteString(SamplingPeriodNs.ToString());
                writer.WriteEndElement();
                writer.WriteWhitespace("\n");
                writer.WriteWhitespace("\n");

                writer.WriteStartElement("CoalescePeriodNs");
                writer.WriteString(CoalescePeriodNs.ToString());
                writer.WriteEndElement();
                writer.WriteWhitespace("\n");
                writer.WriteWhitespace("\n");

                foreach (string probeName in ProbeName)
                {
                    writer.WriteStartElement("ProbeName");
                    writer.WriteString( probeName);
                    writer.WriteEndElement();
                    writer.WriteWhitespace("\n");
                }
                writer.WriteWhitespace("\n");

                writer.WriteStartElement("TriggerType");
                writer.WriteString( TriggerType);
                writer.WriteEndElement();
                writer.WriteWhitespace("\n");
                writer.WriteWhitespace("\n");

                writer.WriteStartElement("RearmDelaySec");
                writer.WriteString( RearmDelaySec.ToString());
                writer.WriteEndElement();
                writer.WriteWhitespace("\n");
                writer.WriteWhitespace("\n");

                writer.WriteEndElement();
                // Close flushes and releases the file, which must happen before its access rules
                // are read and changed below.
                writer.Close();

                if (File.Exists(LocalFolder + "ProbeDef.xml"))
                {
                    // The world SID is translated to its local account name, so the rule is added
                    // under the localized name of that group.
                    SecurityIdentifier Sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    NTAccount NTUsers = Sid.Translate(typeof(NTAccount)) as NTAccount;
                    string users = NTUsers.ToString();
                    FileSecurity fSecurity = File.GetAccessControl(LocalFolder + "ProbeDef.xml");
                    // AddAccessRule merges this allow rule into the existing access list and keeps
                    // the entries already there.
                    fSecurity.AddAccessRule(new FileSystemAccessRule(users, FileSystemRights.FullControl, AccessControlType.Allow));
                    File.SetAccessControl(LocalFolder + "ProbeDef.xml", fSecurity);
                }
            }
        }

        public MemoryStream WriteFileAsStream()
        {
            // The writer does not close this stream, because CloseOutput is false by default, so
            // it can still be used after writer.Close.
            MemoryStream be = new MemoryStream();
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.ConformanceLevel = ConformanceLevel.Fragment;

                XmlWriter writer = XmlWriter.Create(be, settings);
                writer.WriteStartElement("ProbeDefaults");
                writer.WriteWhitespace("\n");

                writer.WriteStartElement("SampleCount");
                writer.WriteString(SampleCount.ToString());
                writer.WriteEndElement();
                writer.WriteWhitespace("\n");
                writer.WriteWhitespace("\n");

                writer.WriteStartElement("SamplingPeriodNs");
                writer.WriteString(SamplingPeriodNs.ToString());
                writer.WriteEndElement();
                writer.WriteWhitespace("\n");
                writer.WriteWhitespace("\n");

                writer.WriteStartElement("CoalescePeriodNs");
                writer.WriteString(CoalescePeriodNs.ToString());
                writer.WriteEndElement();
                writer.WriteWhitespace("\n");
                writer.WriteWhitespace("\n");

                foreach (string probeName in ProbeName)
                {
                    writer.WriteStartElement("ProbeName");
                    writer.WriteString(probeName);
                    writer.WriteEndElement();
                    writer.WriteWhitespace("\n");
                }
                writer.WriteWhitespace("\n");

                writer.WriteStartElement("TriggerType");
                writer.WriteString(TriggerType);
                writer.WriteEndElement();
                writer.WriteWhitespace("\n");
                writer.WriteWhitespace("\n");

                writer.WriteStartElement("RearmDelaySec");
                writer.WriteString(RearmDelaySec.ToString());
                writer.WriteEndElement();
                writer.WriteWhitespace("\n");
                writer.WriteWhitespace("\n");

                writer.WriteEndElement();
                // Afterwards the stream's Position is at the end of the written data, so callers
                // that read it must rewind first.
                writer.Close();

                // This runs even though the XML went only to memory, so a file left by an earlier
                // WriteFile has the same allow rule applied again.
                if (File.Exists(LocalFolder + "ProbeDef.xml"))
                {
                    SecurityIdentifier Sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    NTAccount NTUsers = Sid.Translate(typeof(NTAccount)) as NTAccount;
                    string users = NTUsers.ToString();
                    FileSecurity fSecurity = File.GetAccessControl(LocalFolder + "ProbeDef.xml");
                    fSecurity.AddAccessRule(new FileSystemAccessRule(users, FileSystemRights.FullControl, AccessControlType.Allow));
                    File.SetAccessControl(LocalFolder + "ProbeDef.xml", fSecurity);
                }
            }
            return be;
        }
    }
}

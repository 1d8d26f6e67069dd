/*
 * Keeps probe acquisition settings and serializes part of them as a ProbeDefaults XML fragment,
 * written either to ProbeDef.xml in a fixed local folder or to an in-memory stream. Both writers
 * emit the same children in the same order: SampleCount, SamplingPeriodNs, CoalescePeriodNs, one
 * ProbeName per list entry, TriggerType and RearmDelaySec, with blank lines between them. Id,
 * Description, CreatedWhen, WeldDuration, DataRate and CoalescePeriod are never written. The
 * stream variant also changes the access rules on the disk file when that file exists, so it
 * depends on the same folder as WriteFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml;

namespace WeldMonitorCommonClasses.Model
{
    public class ProbeDefinition
    {
        #region Attributes
        // Location of ProbeDefault data file
        private const string LocalFolder = @"C:\ProgramData\EVRARIA Photonics\WeldMonitor\";
        // Database Guid
        public Guid DbGuid { get; set; }
        // Probe Definition Id
        public string Id { get; set; }
        // Probe Definition Description
        public string Description { get; set; }
        // Date / Time for when created
        public DateTime CreatedWhen { get; set; }
        // Number of samples to collect from data acquisition
        public UInt64 SampleCount { get; set; }
        // Duration in seconds for weld process (repetiton rate between data collections)
        public float WeldDuration { get; set; }
        // Recorded in Nanoseconds 
        public UInt64 SamplingPeriodNs { get; set; }
        public float DataRate { get; set; }
        // recorded in nanoseconds
        public UInt64 CoalescePeriodNs { get; set; }
        // Time durating between data samples overlapping
        public float CoalescePeriod { get; set; }
        // Time in seconds where system is locked out accepting additional triggers
        public uint RearmDelaySec { get; set; }
        // Name of probes
        public List<string> ProbeName { get; set; } = new List<string>();
        // Defines how the weld monitor starts recording data
        public string TriggerType { get; set; } = "";

        #endregion Attributes

        #region Methods
        public void WriteFile()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            // Fragment conformance means no XML declaration is written, but the output is still a
            // single ProbeDefaults element.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            // XmlWriter.Create overwrites an existing ProbeDef.xml and throws if the folder does
            // not exist.
            XmlWriter writer = XmlWriter.Create(LocalFolder + "ProbeDef.xml", settings);

            writer.WriteStartElement("ProbeDefaults");
            writer.WriteWhitespace("\n");

            writer.WriteStartElement("SampleCount");
            writer.WriteString(SampleCount.ToString());
            writer.WriteEndElement();
            writer.WriteWhitespace("\n");

            // This extra newline after each element leaves a blank line between entries.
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

            foreach (string s in ProbeName)
            {
                writer.WriteStartElement("ProbeName");
                writer.WriteString(s);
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

            // Ends ProbeDefaults, and Close then flushes the buffered output to the file.
            writer.WriteEndElement();
            writer.Close();

        }

        public MemoryStream WriteFileAsStream()
        {
            MemoryStream be = new MemoryStream();
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.ConformanceLevel = ConformanceLevel.Fragment;

                // The writer writes into be, and with default settings Close does not close that
                // stream, so be is still usable after the writer is closed.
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
                writer.Close();

                // Runs after the in-memory write and touches only the disk file. It adds a
                // FullControl allow rule for the account name translated from the well-known World
                // SID, and it is skipped when the file is absent.
                if (File.Exists(LocalFolder + "ProbeDef.xml"))
                {
                    SecurityIdentifier Sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    // Translating the SID gives the localized account name, which the access rule
                    // then takes as a string.
                    NTAccount NTUsers = Sid.Translate(typeof(NTAccount)) as NTAccount;
                    string users = NTUsers.ToString();
                    FileSecurity fSecurity = File.GetAccessControl(LocalFolder + "ProbeDef.xml");
                    fSecurity.AddAccessRule(new FileSystemAccessRule(users, FileSystemRights.FullControl, AccessControlType.Allow));
                    File.SetAccessControl(LocalFolder + "ProbeDef.xml", fSecurity);
                }
            }
            // The stream's position is left at the end of the written data, so a reader must reset
            // it or use ToArray.
            return be;
        }
        #endregion Methods
    }
}

/*
 * Reads and writes a diagram made of operations, the connectors between their ports, and groups of
 * operations. LoadOperations reads XML when fileName plus ".xml" exists and otherwise parses a
 * comma-separated ".analysis" file. Both loaders return the operation list and also replace
 * SavedConnectors and SavedGroups on the instance. Saving writes only XML, from OperationList,
 * SavedConnectors and SavedGroups, so a caller must assign the returned list to OperationList
 * before saving. A failure is logged, sets ErrorOccured and shows a message box unless
 * CalledFromService is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Serialization;
using NLog;

namespace OperationsCommon.Model
{
    /// <summary>
    /// Root object given to XmlSerializer: OD holds the operations, SC the connectors and SG the
    /// groups, each copied to or from the lists on OperationsFile.
    /// </summary>
    public class OperationSequenceDiagram
    {
        public OperationDiagram[] OD { get; set; }
        public SavedConnector[] SC { get; set; }
        public SavedGroup[] SG { get; set; }
    }
    /// <summary>
    /// Serializable copy of an OperationDiagramData, with arrays in place of lists and Parameters
    /// flattened into key/value entries.
    /// </summary>
    public class OperationDiagram
    {
        public Guid OperationGuid { get; set; }
        public string OperationName { get; set; }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
        public OwnedConnectorPort[] OwnedPorts { get; set; }
        public ConnectorPort[] Inputs { get; set; }
        public ConnectorPort[] Outputs { get; set; }
        public KVPStringString[] Parameters { get; set; }
        public string OperationLabel { get; set; }
    }
    /// <summary>
    /// One parameter entry. SaveOperationsAsXML writes the Parameters dictionary as an array of
    /// these, and LoadOperationsAsXML rebuilds the dictionary from it.
    /// </summary>
    public class KVPStringString
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class OperationsFile
    {
        public bool CalledFromService { get; set; } = false;
        /// <summary>
        /// Every catch in this class sets it to true, and nothing here sets it back to false, so it
        /// reports whether any load or save on this instance has failed.
        /// </summary>
        public bool ErrorOccured { get; set; } = false;
        static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Read by SaveOperationsAsXML. The loaders return their list instead of storing it here.
        /// </summary>
        public List<OperationDiagramData> OperationList { get; set; }
        /// <summary>
        /// Replaced by either loader. Saving calls ToArray on it and on SavedGroups, so both must
        /// be set before a save.
        /// </summary>
        public List<SavedConnector> SavedConnectors { get; set; }
        public List<SavedGroup> SavedGroups { get; set; }

        public List<OperationDiagramData> LoadOperations(string fileName)
        {
            List<OperationDiagramData> diagramList = new List<OperationDiagramData>();
            try
            {
                // The CSV file is read only when no "<fileName>.xml" exists. Both loaders catch
                // their own exceptions and return what they built so far, so a failed load still
                // returns a list, which may be partial or empty.
                if (File.Exists(fileName + ".xml"))
                {
                    diagramList = LoadOperationsAsXML(fileName);
                }
                else
                {
                    diagramList = LoadOperationsAsCsv(fileName);
                }
            }
            catch (Exception ex)
            {
                if (!CalledFromService)
                    MessageBox.Show("Error loading operations file " + fileName);
                logger.Error(ex);
                ErrorOccured = true;
            }
            return diagramList;
        }

        public void SaveOperations(string fileName)
        {
            try
            {
                // SaveOperationsAsXML has no catch of its own, so its exceptions are handled here.
                SaveOperationsAsXML(fileName);
            }
            catch (Exception ex)
            {
                // Like loading, saving shows no dialog when CalledFromService is set.
                if (!CalledFromService)
                    MessageBox.Show("Error saving operations file " + fileName);
                logger.Error(ex);
                ErrorOccured = true;
            }
        }

        /// <summary>
        /// Expects five lines per operation (header, Parameters, OwnedPorts, Inputs, Outputs), then
        /// a "Connectors" line and one line per connector, then a "Groups" line and two lines per
        /// group. One index i runs through all three loops, so each section resumes where the
        /// previous one stopped.
        /// </summary>
        public List<OperationDiagramData> LoadOperationsAsCsv(string fileName)
        {
            List<OperationDiagramData> diagramList = new List<OperationDiagramData>();
            try
            {
                // A null or empty name returns an empty list and leaves SavedConnectors and
                // SavedGroups unchanged.
                if (!string.IsNullOrEmpty(fileName))
                {
                    FileStream fs = new FileStream(fileName + ".analysis", FileMode.Open);
                    TextReader fileReader = new StreamReader(fs, new UTF8Encoding());
                    List<List<String>> lines = new List<List<String>>();
                    string line;
                    // Reading stops at the end of the file or at the first empty line, so anything
                    // after a blank line is ignored. Fields are split on every comma with no
                    // quoting.
                    while (!string.IsNullOrEmpty(line = fileReader.ReadLine()))
                    {
                        string[] vals = line.Split(',');
                        lines.Add(vals.ToList());
                    }
                    fileReader.Close();
                    fs.Close();

                    // Both lists are replaced before parsing, so a failure part way through leaves
                    // them holding only what was read up to that point.
                    SavedConnectors = new List<SavedConnector>();
                    SavedGroups = new List<SavedGroup>();
                    //load node data
                    OperationDiagramData op = null;
                    int i = 0;
                    while (i < lines.Count)
                    {
                        // The op is created before the marker check, so the one made when
                        // "Connectors" is reached is dropped.
                        op = new OperationDiagramData();
                        List<string> vals = lines[i++];
                        if (vals[0] == "Connectors")
                            break;

                        op.OperationName = vals[0];
                        // An operation saved as FilterChannel is loaded as FilterWaveform.
                        if (op.OperationName == "FilterChannel")
                            op.OperationName = "FilterWaveform";
                        op.OperationGuid = Guid.Parse(vals[1]);
                        op.OffsetX = Convert.ToDouble(vals[2]);
                        op.OffsetY = Convert.ToDouble(vals[3]);
                        if (vals.Count > 4)
                            op.OperationLabel = vals[4];

                        // Each of the next four lines is consumed whether or not its first field
                        // matches the expected tag. A line with any other tag leaves that
                        // collection empty.
                        vals = lines[i++];
                        if (vals[0] == "Parameters")
                        {
                            for (int j = 1; j < vals.Count(); j = j + 2)
                            {
                                // Fields after the tag are key,value pairs, so
                                // "Parameters,a,1,b,2" gives a=1 and b=2. A repeated key makes Add
                                // throw, which ends the load in the outer catch.
                                op.Parameters.Add(vals[j], vals[j + 1]);
                            }
                        }

                        vals = lines[i++];
                        if (vals[0] == "OwnedPorts")
                        {
                            for (int j = 1; j < vals.Count(); j = j + 2)
                            {
                                OwnedConnectorPort port = new OwnedConnectorPort();
                                port.PortName = vals[j];
                                port.PortGuid = Guid.Parse(vals[j + 1]);
                                op.OwnedPorts.Add(port);
                            }
                        }

                        vals = lines[i++];
                        if (vals[0] == "Inputs")
                        {
                            // Entries are normally triples of operation Guid, port Guid and
                            // function id.
                            for (int j = 1; j < vals.Count(); j = j + 3)
                            {
                                ConnectorPort port = new ConnectorPort();
                                port.OperationGuid = Guid.Parse(vals[j]);
                                port.PortGuid = Guid.Parse(vals[j + 1]);
                                try
                                {
                                    port.FunctionId = Convert.ToInt32(vals[j + 2]);
                                }
                                catch
                                {
                                    // When the third field is not an integer or lies past the end,
                                    // the id stays 0 and j-- makes the loop step by two, so the
                                    // entry is read as a pair. For "Inputs,g1,p1,g2,p2,3", j=1
                                    // reads g1 and p1 and fails on g2. j then becomes 0 and steps
                                    // to 3, which reads g2, p2 and id 3.
                                    port.FunctionId = 0;
                                    j--;
                                }
                                op.Inputs.Add(port);
                            }
                        }
                        vals = lines[i++];
                        if (vals[0] == "Outputs")
                        {
                            for (int j = 1; j < vals.Count(); j = j + 3)
                            {
                                ConnectorPort port = new ConnectorPort();
                                port.OperationGuid = Guid.Parse(vals[j]);
                                port.PortGuid = Guid.Parse(vals[j + 1]);
                                try
                                {
                                    port.FunctionId = Convert.ToInt32(vals[j + 2]);
                                }
                                catch
                                {
                                    // Same fallback as for Inputs: a missing or non-integer id
                                    // gives 0, and the entry is read as a pair.
                                    port.FunctionId = 0;
                                    j--;
                                }
                                op.Outputs.Add(port);
                            }
                        }
                        // The op is added only after all five of its lines are read.
                        diagramList.Add(op);
                    }

                    //load connector data
                    while (i < lines.Count)
                    {
                        List<string> vals = lines[i++];
                        if (vals[0] == "Groups")
                        {
                            break;
                        }
                        // Only the Guids are set, so FunctionId is 0 and PortName is null for
                        // connectors loaded from CSV.
                        ConnectorPort src = new ConnectorPort() { OperationGuid = Guid.Parse(vals[0]), PortGuid = Guid.Parse(vals[1]) };
                        ConnectorPort tgt = new ConnectorPort() { OperationGuid = Guid.Parse(vals[2]), PortGuid = Guid.Parse(vals[3]) };
                        Point? point = null;
                        // A point is kept only when there are exactly six fields and both
                        // coordinates are non-empty. A coordinate that fails TryParse becomes 0,
                        // so "5,abc" gives (5, 0).
                        if (vals.Count == 6)
                        {
                            if (!string.IsNullOrEmpty(vals[4]) && !string.IsNullOrEmpty(vals[5]))
                            {
                                double x;
                                double.TryParse(vals[4], out x);
                                double y;
                                double.TryParse(vals[5], out y);
                                point = new Point(x, y);
                            }
                        }

                        SavedConnectors.Add(new SavedConnector() { Source = src, Target = tgt, Point2 = point });
                    }

                    //load group data
                    while (i < lines.Count)
                    {
                        List<string> vals = lines[i++];
                        List<Guid> guidList = new List<Guid>();
                        // Every field except the last is read as a node Guid. A field that fails
                        // TryParse is still added, as the default Guid value.
                        for (int j = 0; j < vals.Count() - 1; j++)
                        {
                            Guid guid;
                            Guid.TryParse(vals[j], out guid);
                            guidList.Add(guid);
                        }
                        //load annotation for group
                        vals = lines[i++];
                        // The line after each group's Guid line is always consumed. Note takes its
                        // second field only when the first field is "Annotation"; otherwise Note
                        // is empty.
                        string note = "";
                        if (vals[0] == "Annotation")
                            note = vals[1];
                        // ConnectorIds is not filled here and stays null for groups loaded from
                        // CSV.
                        SavedGroups.Add(new SavedGroup() { NodeIds = guidList, Note = note });
                    }
                }
            }
            catch (Exception ex)
            {
                if (!CalledFromService)
                    MessageBox.Show("Error loading operations file " + fileName);
                logger.Error(ex);
                ErrorOccured = true;
            }
            return diagramList;
        }

        /// <summary>
        /// Deserializes "&lt;fileName&gt;.xml" and copies each OperationDiagram into an
        /// OperationDiagramData, turning arrays into lists and Parameters entries into a
        /// dictionary.
        /// </summary>
        public List<OperationDiagramData> LoadOperationsAsXML(string fileName)
        {
            List<OperationDiagramData> diagramList = new List<OperationDiagramData>();
            try
            {
                XmlSerializer reader = new XmlSerializer(typeof(OperationSequenceDiagram));

                TextReader textReader = new StreamReader(fileName + ".xml");
                OperationSequenceDiagram operationSequenceDiagram = reader.Deserialize(textReader) as OperationSequenceDiagram;
                textReader.Close();
                for (int i = 0; i < operationSequenceDiagram.OD.Length; i++)
                {
                    OperationDiagramData op = new OperationDiagramData();
                    op.OperationName = operationSequenceDiagram.OD[i].OperationName;
                    op.OperationGuid = operationSequenceDiagram.OD[i].OperationGuid;
                    op.OffsetX = operationSequenceDiagram.OD[i].OffsetX;
                    op.OffsetY = operationSequenceDiagram.OD[i].OffsetY;
                    op.OperationLabel = operationSequenceDiagram.OD[i].OperationLabel;
                    op.OwnedPorts = operationSequenceDiagram.OD[i].OwnedPorts.ToList();
                    op.Inputs = operationSequenceDiagram.OD[i].Inputs.ToList();
                    op.Outputs = operationSequenceDiagram.OD[i].Outputs.ToList();
                    op.Parameters = new Dictionary<string, string>();
                    for (int j = 0; j < operationSequenceDiagram.OD[i].Parameters.Length; j++)
                    {
                        // A duplicate key in the file makes Add throw, which ends the load with
                        // the operations added so far.
                        op.Parameters.Add(operationSequenceDiagram.OD[i].Parameters[j].Key, operationSequenceDiagram.OD[i].Parameters[j].Value);
                    }
                    diagramList.Add(op);
                }
                //load connector data
                SavedConnectors = operationSequenceDiagram.SC.ToList();
                //load group data
                SavedGroups = operationSequenceDiagram.SG.ToList();
            }
            catch (Exception ex)
            {
                if (!CalledFromService)
                    MessageBox.Show("Error loading operations file " + fileName);
                logger.Error(ex);
                ErrorOccured = true;
            }
            return diagramList;
        }

        /// <summary>
        /// Writes "&lt;fileName&gt;.xml", overwriting any existing file. Exceptions propagate to
        /// the caller.
        /// </summary>
        public void SaveOperationsAsXML(string fileName)
        {
            List<OperationDiagramData> diagramList = OperationList;
            OperationSequenceDiagram operationSequenceDiagram = new OperationSequenceDiagram();
            operationSequenceDiagram.OD = new OperationDiagram[diagramList.Count];
            for (int i = 0; i < diagramList.Count; i++)
            {
                operationSequenceDiagram.OD[i] = new OperationDiagram();
                operationSequenceDiagram.OD[i].OperationName = diagramList[i].OperationName;
                operationSequenceDiagram.OD[i].OperationGuid = diagramList[i].OperationGuid;
                operationSequenceDiagram.OD[i].OffsetX = diagramList[i].OffsetX;
                operationSequenceDiagram.OD[i].OffsetY = diagramList[i].OffsetY;
                operationSequenceDiagram.OD[i].OperationLabel = diagramList[i].OperationLabel;
                operationSequenceDiagram.OD[i].OwnedPorts = diagramList[i].OwnedPorts.ToArray();
                operationSequenceDiagram.OD[i].Inputs = diagramList[i].Inputs.ToArray();
                operationSequenceDiagram.OD[i].Outputs = diagramList[i].Outputs.ToArray();
                operationSequenceDiagram.OD[i].Parameters = new KVPStringString[diagramList[i].Parameters.Count];
                for (int j = 0; j < diagramList[i].Parameters.Count; j++)
                {
                    operationSequenceDiagram.OD[i].Parameters[j] = new KVPStringString();
                    // A Dictionary's Keys and Values enumerate in the same order, so index j pairs
                    // each key with its own value.
                    operationSequenceDiagram.OD[i].Parameters[j].Key = diagramList[i].Parameters.Keys.ToArray()[j];
                    operationSequenceDiagram.OD[i].Parameters[j].Value = diagramList[i].Parameters.Values.ToArray()[j];
                }
            }

            operationSequenceDiagram.SC = SavedConnectors.ToArray();
            operationSequenceDiagram.SG = SavedGroups.ToArray();

            XmlSerializer writer = new XmlSerializer(typeof(OperationSequenceDiagram));

            TextWriter textWriter = new StreamWriter(fileName + ".xml");
            writer.Serialize(textWriter, operationSequenceDiagram);
            textWriter.Close();
        }
    }

    public class OperationDiagramData
    {
        /// <summary>
        /// Each new instance gets a fresh Guid, which both loaders overwrite with the stored one.
        /// </summary>
        public Guid OperationGuid { get; set; } = Guid.NewGuid();
        public string OperationName { get; set; }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
        /// <summary>
        /// These collections are not serialized from this class. Saving copies them into
        /// OperationDiagram arrays instead.
        /// </summary>
        [XmlIgnore]
        public List<OwnedConnectorPort> OwnedPorts { get; set; } = new List<OwnedConnectorPort>();
        [XmlIgnore]
        public List<ConnectorPort> Inputs { get; set; } = new List<ConnectorPort>();
        [XmlIgnore]
        public List<ConnectorPort> Outputs { get; set; } = new List<ConnectorPort>();
        [XmlIgnore]
        public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();
        public string OperationLabel { get; set; }
    }

    /// <summary>
    /// FunctionId defaults to 0 when the CSV gives none.
    /// </summary>
    public class ConnectorPort
    {
        public Guid OperationGuid { get; set; }
        public Guid PortGuid { get; set; }
        public int FunctionId { get; set; }
        public string PortName { get; set; }
    }

    public class SavedConnector
    {
        public ConnectorPort Source { get; set; }
        public ConnectorPort Target { get; set; }
        /// <summary>
        /// Optional point read from a CSV connector's fifth and sixth fields, and null when they
        /// are absent or empty.
        /// </summary>
        public Point? Point2 { get; set; }
    }

    public class OwnedConnectorPort
    {
        public Guid PortGuid { get; set; }
        public string PortName { get; set; }
    }

    /// <summary>
    /// NodeIds holds the grouped operations' Guids and Note holds the annotation text.
    /// </summary>
    public class SavedGroup
    {
        public List<Guid> NodeIds { get; set; }
        public List<Guid> ConnectorIds { get; set; }
        public string Note { get; set; }
    }
}

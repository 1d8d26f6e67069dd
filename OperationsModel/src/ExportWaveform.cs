/*
 * Gathers waveforms from every connected provider and writes them to one CSV file, one row per
 * sample. SetInputs resolves each input port to its IWaveformProvider, and LoadParameters reads
 * the folder, file name and type. DoAction collects the data vectors and passes them to
 * SaveCSVFile, which sorts them by creation time and channel name before writing. SetInputs and
 * LoadParameters must both run before DoAction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    class ExportWaveform : Operation
    {
        public List<IWaveformProvider> LIDVP { get; set; }
        public bool SpecifyAtRuntime { get; set; } = false;
        public string ExportFileFolder { get; set; } = "";
        public string ExportFileName { get; set; } = "";
        public string ExportFileType { get; set; } = "";

        public override void DoAction()
        {
            // Collects data vectors in provider order; SaveCSVFile later sorts this same list in
            // place.
            List<DataVector> data = new List<DataVector>();
            try
            {
                List<DataVector> dataVectors = new List<DataVector>();

                foreach (IWaveformProvider ISP in LIDVP)
                {
                    dataVectors = ISP.GetWaveforms();
                    foreach (DataVector DV in dataVectors)
                    {
                        data.Add(DV);
                    }
                }

                {
                    // Folder and name are joined with a backslash and SaveCSVFile appends .csv, so
                    // folder out and name run1 give out\run1.csv. Any type other than CSV writes
                    // nothing.
                    string completeFilename = ExportFileFolder + "\\" + ExportFileName;
                    switch (ExportFileType)
                    {
                        case "CSV":
                            {
                                SaveCSVFile(completeFilename, data);
                                break;
                            }
                    }
                }
            }
            catch (Exception Ex)
            {
                ProcessMessage("Error from " + GetType().Name);
                logger.Error(Ex);
            }
        }

        /// <summary>
        /// With no inputs it only reports and leaves LIDVP unset. Otherwise each port is resolved
        /// by GUID, where First throws if none matches and the as-cast stores null for a
        /// non-IWaveformProvider.
        /// </summary>
        override public void SetInputs(ExecutableOperationData op, List<ExecutableOperationData> opList)
        {
            if (op.Inputs.Count == 0)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + op.Inputs.Count.ToString());
            }
            else
            {
                LIDVP = new List<IWaveformProvider>();

                foreach (OperationPort OP in op.Inputs)
                {
                    LIDVP.Add((opList.Where(x => x.OperationGuid == OP.OperationGuid).First().Operation as IWaveformProvider));
                }
            }
        }
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an absent key, and an unparsable
        /// SpecifyAtRuntime becomes false.
        /// </summary>
        override public void LoadParameters(Dictionary<string, string> parameters)
        {
            Boolean.TryParse(parameters["SpecifyAtRuntime"], out Boolean _SpecifyAtRuntime);
            SpecifyAtRuntime = _SpecifyAtRuntime;
            ExportFileFolder = parameters["ExportFileFolder"];
            ExportFileName = parameters["ExportFileName"];
            ExportFileType = parameters["ExportFileType"];
            // This replaces the type read above, so DoAction always takes the CSV branch.
            ExportFileType = "CSV";
        }

        /// <summary>
        /// Comparison for List.Sort: earlier CreatedWhen comes first, and equal times are ordered
        /// by String.Compare on ChannelName. Any exception counts as equal.
        /// </summary>
        int SortDataVectors(DataVector d1, DataVector d2)
        {
            try
            {
                if ((d1.CreatedWhen < d2.CreatedWhen))
                {
                    return -1;
                }
                else if (d1.CreatedWhen == d2.CreatedWhen)
                {
                    return String.Compare(d1.ChannelName, d2.ChannelName);
                }
                else if (d1.CreatedWhen > d2.CreatedWhen)
                {
                    return 1;
                }
            }
            catch (Exception)
            {
            }

            return 0;
        }

        void SaveCSVFile(String fileName, List<DataVector> dataVectors)
        {

            // The file is created or overwritten, and the using block closes it even if a write
            // throws.
            using (StreamWriter file = new StreamWriter(fileName + ".csv"))
            {
                string line;

                line = "";
                line = line + "Waveform Created Date/Time,";
                line = line + "Channel Name,";
                line = line + "Units,";
                line = line + "Time into Waveform (s),";
                line = line + "Data";
                file.WriteLine(line);

                //Sort by creation time, then channel name
                dataVectors.Sort(SortDataVectors);

                for (int j = 0; j < dataVectors.Count; j++)
                {
                    DataVector DV = dataVectors[j];

                    // Sample times start at zero and grow by 1/DataRateHz per row, so at 1000 Hz
                    // the rows read 0, 0.001 and 0.002, with at most five decimals.
                    double t = 0;
                    double dt = 1.0 / DV.DataRateHz;
                    for (int k = 0; k < DV.Data.Length; k++)
                    {
                        line = "";
                        line = line + DV.CreatedWhen.ToString();
                        line = line + "," + DV.ChannelName;
                        line = line + "," + DV.Units;
                        line = line + "," + t.ToString("0.#####");
                        t = t + dt;
                        line = line + "," + DV.Data[k].ToString();
                        file.WriteLine(line);
                    }
                }

            }
        }

    }
}

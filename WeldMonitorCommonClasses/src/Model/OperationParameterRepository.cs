/*
 * Keeps a process-wide table that maps each operation parameter name to values indexed by sequence
 * number, and hands the values out one sequence number at a time. LoadOperationParameters fills
 * the table from a spreadsheet, one row per sequence number. GetCurrentOperationParameters and
 * GetAllKvps copy the values at the lowest sequence number into SavedKvps, which GetKvp(key) then
 * reads. They then call NextSequenceNumber to remove that sequence number, so each call advances
 * one row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using NLog;

namespace WeldMonitorCommonClasses.Model
{
    public static class OperationParameterRepository
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// For example, the rows "Current,100,Voltage,20" and "Current,110" give Current {0:100,
        /// 1:110} and Voltage {0:20}.
        /// </summary>
        private static Dictionary<string, Dictionary<int, string>> OperationParameterData { get; set; } = new Dictionary<string, Dictionary<int, string>>(); // key : key : operation parameter name
                                                                                                                                                          // value : key : sequence number
                                                                                                                                                          // value : value : value for that key and sequence number
        private static Dictionary<string, string> SavedKvps;

        public static bool SetOperationParameter(int sequenceNumber, string key, string value)
        {
            Dump("SetOperationParameter sequenceNumber = " + sequenceNumber.ToString() + ", key = " + key + ", value = " + value);
            bool successful = false;

            if (OperationParameterData.ContainsKey(key) == false)
            {
                OperationParameterData.Add(key, new Dictionary<int, string>());
            }

            // A second value for the same name and sequence number is ignored and the method
            // returns false; the first value stays.
            if (OperationParameterData[key].ContainsKey(sequenceNumber) == false)
            {
                OperationParameterData[key].Add(sequenceNumber, value);
                successful = true;
            }

            return successful;
        }

        public static bool ClearOperationParameters()
        {
            bool successful = false;
            OperationParameterData.Clear();
            successful = true;

            return successful;
        }

        /// <summary>
        /// Every key needs an entry at the lowest sequence number of all keys, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public static void GetAllKvps()
        {
            if (OperationParameterData.Count > 0)
            {
                SavedKvps = new Dictionary<string, string>();
                // Works like GetCurrentOperationParameters, but leaves the result only in
                // SavedKvps.
                int lowestSequenceNumber = OperationParameterData.Values.Min(sequenceNumbers => sequenceNumbers.Keys.Min());
                foreach (string kvpKey in OperationParameterData.Keys)
                {
                    SavedKvps.Add(kvpKey, OperationParameterData[kvpKey][lowestSequenceNumber]);
                }

                NextSequenceNumber();
            }
        }

        public static Dictionary<string, string> GetCurrentOperationParameters()
        {
            // SavedKvps is replaced even when the table is empty, so an empty table yields an
            // empty dictionary and discards the earlier snapshot.
            SavedKvps = new Dictionary<string, string>();

            if (OperationParameterData.Count > 0)
            {
                SavedKvps = new Dictionary<string, string>();
                // The lowest sequence number over all names is the current row. With the example
                // table the first call returns Current=100 and Voltage=20; row 0 is then removed
                // and Voltage disappears, so the next call returns only Current=110.
                int lowestSequenceNumber = OperationParameterData.Values.Min(sequenceNumbers => sequenceNumbers.Keys.Min());
                foreach (string kvpKey in OperationParameterData.Keys)
                {
                    SavedKvps.Add(kvpKey, OperationParameterData[kvpKey][lowestSequenceNumber]);
                }

                NextSequenceNumber();
            }

            return SavedKvps;
        }

        public static string GetKvp(string key)
        {
            string value = "";
            // Throws KeyNotFoundException when the name was not in the last snapshot, and
            // NullReferenceException if no snapshot has been taken yet.
            value = SavedKvps[key];

            Dump("GetKvp key=" + key + ", value = " + value);

            return value;
        }

        public static int GetLowestSequenceNumberForKey(string key)
        {
            int sequenceNumber = 0;

            if (OperationParameterData.ContainsKey(key))
            {
                // A name that is absent returns 0, the same as a name whose lowest sequence number
                // really is 0.
                sequenceNumber = OperationParameterData[key].Keys.Min();
            }

            return sequenceNumber;
        }

        public static string GetKvp(string key, int sequenceNumber)
        {
            string value = "";

            if (OperationParameterData.ContainsKey(key))
            {
                try
                {
                    value = OperationParameterData[key][sequenceNumber];
                }
                catch
                {
                }
            }

            Dump("GetKvp key=" + key + ", sequence number = " + sequenceNumber.ToString() + ", value = " + value);

            return value;
        }

        public static void NextSequenceNumber()
        {
            Dump("In NextSequenceNumber");
            if (OperationParameterData.Count > 0)
            {
                // The starting value comes from the first entry in dictionary order; the loop then
                // lowers it to the true minimum over all names.
                int lowestSequenceNumber = OperationParameterData.First().Value.First().Key;
                foreach (string kvpKey in OperationParameterData.Keys)
                {
                    int lowestSequenceNumberForKey = OperationParameterData[kvpKey].Keys.Min();
                    if (lowestSequenceNumberForKey < lowestSequenceNumber)
                    {
                        lowestSequenceNumber = lowestSequenceNumberForKey;
                    }
                }
                List<string> keysToRemove = new List<string>();
                foreach (string kvpKey in OperationParameterData.Keys)
                {
                    // Names without that sequence number keep their values. Emptied names are
                    // removed after the loop because the dictionary cannot be changed while it is
                    // being enumerated.
                    OperationParameterData[kvpKey].Remove(lowestSequenceNumber);
                    if (OperationParameterData[kvpKey].Count == 0)
                    {
                        keysToRemove.Add(kvpKey);
                    }
                }
                foreach (string keyToRemove in keysToRemove)
                {
                    OperationParameterData.Remove(keyToRemove);
                }
            }
        }

        private static void Dump(string dumpString)
        {
        }

        /// <summary>
        /// The table is not cleared first, so loaded rows join any existing entries, and a name and
        /// sequence number already present keeps its old value.
        /// </summary>
        public static void LoadOperationParameters(string operationParametersFilename)
        {
            ExcelReader excelReader = new ExcelReader(operationParametersFilename);
            int rowNum = 0;
            while (true)
            {
                // An empty first column ends the scan; each earlier row becomes sequence number
                // rowNum, counted from 0.
                excelReader.GetNext();
                string nextValue = excelReader.GetColumn(0);
                if (string.IsNullOrEmpty(nextValue))
                {
                    break;
                }
                int columnNum = 0;
                while (true)
                {
                    // Columns are read in pairs, name then value, until a name column is empty, so
                    // columnNum advances by two for each pair.
                    nextValue = excelReader.GetColumn(columnNum++);
                    if (string.IsNullOrEmpty(nextValue))
                    {
                        break;
                    }
                    string value = excelReader.GetColumn(columnNum++);
                    OperationParameterRepository.SetOperationParameter(rowNum, nextValue, value);
                }
                rowNum++;
            }
            if (rowNum == 0)
            {
                MessageBox.Show("No operation parameters found in file");
            }
            else
            {
                MessageBox.Show("Operation parameter load complete");
            }
        }
    }
}

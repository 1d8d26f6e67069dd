/*
 * Writes a sample set as a tab-separated table with a Time column and reads such tables back into
 * a new set of containers. Import runs in two passes over the file: CharacterizeFile reads the
 * header and first rows to get the column names, the value types and the sample rate from the time
 * step, then the file is reopened so ReadColumns can parse every data row from the top. The column
 * types decide whether values are parsed as ushort or double, and TokenizeLine supplies the same
 * whitespace splitting to each reading step.
 */
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WeldMonitorCommonClasses;
using System;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Globalization;
namespace WeldMonitorCommonClasses
{
    public class SimultaneousSampleSetTextFileIO
    {

        /// <summary>
        /// Exports a set of samples as a tab separated value file that
        /// can be read by Excel.
        /// </summary>
        /// <param name="ssampleSet"></param>
        /// <param name="destinationPathWithExtension"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static bool Export(ISimultaneousSamplesSet ssampleSet, string destinationPathWithExtension)
        {
           string fieldDelimiter = "\t";

            int nChannels = ssampleSet.ListOfSamples.Count;

            // An empty set returns false before the output file is opened, so nothing is created.
            if (nChannels <= 0)
            {
                return false;
            }

            int sampleId = 0;
            // 1e6 / rate is the spacing in microseconds, which is what the time column holds: at
            // 1000 Hz each row is 1000 us apart.
            double sampleSpacingInMs = 1e6 / ssampleSet.ListOfSamples[0].SampleRateInHz;
            
            
            using (System.IO.StreamWriter file = new System.IO.StreamWriter(destinationPathWithExtension))
            {
                string lineOfData = "Time";

                for (int idx = 0; idx < nChannels; idx++)
                {
                    lineOfData += fieldDelimiter;
                    lineOfData += ssampleSet.ListOfSamples[idx].Name;
                }

                file.WriteLine(lineOfData);
                // The cast to uint truncates the spacing, so at 3000 Hz each step is 333 us
                // instead of 333.33 and later timestamps fall slightly short of the true time.
                uint timeStampIncrInUSec = (uint)sampleSpacingInMs;
                // The row count comes from the first channel; every channel is indexed up to that
                // count.
                int nSamples = ssampleSet.ListOfSamples[0].NSamples;
                uint timestampUsec = 0;

                for (int idx2 = 0; idx2 < nSamples; idx2++)
                {
                    lineOfData = timestampUsec.ToString();
                    for (int idx = 0; idx < nChannels; idx++)
                    {
                        double scale = ssampleSet.ListOfSamples[idx].Scale;
                        double offset = ssampleSet.ListOfSamples[idx].Offset;
                        // Each value is the raw UInt16 sample times the channel's Scale plus
                        // Offset, e.g. 100 with scale 0.5 and offset 2 gives 52, formatted with
                        // the current culture.
                        double sampleInScaledUnits = (double)ssampleSet.ListOfSamples[idx].SamplesUInt16[idx2] * scale + offset;
                        lineOfData += fieldDelimiter;
                        lineOfData += sampleInScaledUnits.ToString();
                    }
                    file.WriteLine(lineOfData);
                    timestampUsec += timeStampIncrInUSec;
                }

            }


            return true;


        }

        public static bool Import(string sourceTextFile, ref SimultaneousSamplesSet sset)
        {
            bool rc = false;
            List<string> channelNames = new List<string>();
            List<Type> channelTypes = new List<Type>();
            double sampleRateHz = 1.0;

            int sampleCount = 0;


            DateTime creationTime = System.IO.File.GetCreationTime(sourceTextFile);

            double unitsScale = 1.0;
            double unitsOffset = 0.0;

            if (sset == null)
            {
                throw new System.ArgumentNullException("ssampleSet");
            }

            bool ok = false;
            using (System.IO.StreamReader file = new System.IO.StreamReader(sourceTextFile))
            {
                // CharacterizeFile consumes the header and up to twelve data lines, so this reader
                // is discarded and the file is opened again below to read from the start.
                ok = CharacterizeFile(file, out channelNames, out channelTypes, out sampleRateHz);
            }

            // A failed characterization (a time step that is missing, unparsable or not above 1e-7
            // us) becomes an exception, not a false result.
            if (!ok)
            {
                throw new Exception("SimultaneousSampleSetTextFileIO.Import(): call to CharacterizeFile() failed.");
            }

            using (System.IO.StreamReader file = new System.IO.StreamReader(sourceTextFile))
            {
                //
                // Allocate the columns we expect to read from the input file.  This token list excludes the first column, time.
                //
                
                List<string> dataChannelNames = new List<string>();
                // Throws ArgumentOutOfRangeException when the characterized line yielded fewer
                // than two typed tokens, before any data is read.
                _ = channelTypes[1];


                {
                    // Drop the first name Time.
                    for (int i = 1; i < channelNames.Count; i++)
                    {
                        dataChannelNames.Add(channelNames[i]);
                    }


                    

                    List<SamplesContainer> samplesContainer = new List<SamplesContainer>();
                    
                    DateTime now = DateTime.Now;
                    bool canRead = false;

                    // All channels are read as double if any data column holds a decimal.
                    if (channelTypes[1].Equals(typeof(int)) && !channelTypes.Skip(1).Contains(typeof(double)))
                    {
                        List<List<ushort>> columnData = new List<List<ushort>>();
                        // ushort is chosen when column 1 looked like an integer and no data column
                        // looked decimal; a value outside 0 to 65535 or with a fraction then makes
                        // Convert.ChangeType throw.
                        canRead = ReadColumns<ushort>(file, dataChannelNames, out columnData);
                        for (int i = 0; i < dataChannelNames.Count; i++) 
                        {
                            bool isScaledAndOffsetApplied = true;
                            string units = "dBuA";
                            SamplesContainer container = new SamplesContainer(dataChannelNames[i], "", now, columnData[i].ToArray(), (int)sampleRateHz, isScaledAndOffsetApplied, unitsScale, unitsOffset, units);
                            sampleCount = container.NSamples;
                            samplesContainer.Add(container);
                        }
                    }
                    else if (channelTypes.Skip(1).Contains(typeof(double)))
                    {
                        
                        List<List<double>> columnData = new List<List<double>>();
                        
                        canRead = ReadColumns<double>(file, dataChannelNames, out columnData);

                        for (int i = 0; i < dataChannelNames.Count; i++)
                        {
                            bool isScaledAndOffsetApplied = true;
                            SamplesContainer container = new SamplesContainer(dataChannelNames[i], "", now, columnData[i].ToArray(), (int)sampleRateHz, isScaledAndOffsetApplied);
                            sampleCount = container.NSamples;
                            samplesContainer.Add(container);
                        }

                    }
                    else
                    {
                        // Reached when column 1 is not an integer and no column is decimal, e.g. a
                        // text first channel.
                        throw new Exception("Unsupported type " + channelTypes[0].ToString());
                    }

                    //
                    // Create the final representation of this data.
                    //
                    if (canRead)
                    {
                        // Add the samples.
                        int nChannels = dataChannelNames.Count;

                        string sampleSetName = System.IO.Path.GetFileNameWithoutExtension(sourceTextFile);
                        string shortFileName = System.IO.Path.GetFileName(sourceTextFile);


                        for (int i = 0; i < nChannels; i++)
                        {
                            samplesContainer[i].Name = dataChannelNames[i];
                            samplesContainer[i].Provenance = shortFileName;
                            samplesContainer[i].CreationTime = creationTime;
                            samplesContainer[i].SampleRateInHz = (int)sampleRateHz;
                            samplesContainer[i].SampleType = SampleDataType.YDOUBLE;
                            samplesContainer[i].Units = "dBuA";
                            samplesContainer[i].Offset = unitsOffset;
                            samplesContainer[i].Scale = unitsScale;

                            samplesContainer[i].SerialNumber = "";
                            samplesContainer[i].ItemNumber = "";
                            samplesContainer[i].WeldmentNumber = "";
                        }


                        // The set takes its name from the file name without extension, its source
                        // from the full path, and its sample count from the last channel read.
                        sset.Name = sampleSetName;
                        sset.Description = "-description-";
                        sset.Source = sourceTextFile;
                        sset.SampleRateInHz = (int)sampleRateHz;
                        sset.NChannels = dataChannelNames.Count;
                        sset.ChannelNames = new ObservableCollection<string>(dataChannelNames);
                        sset.Comment = "Imported from " + shortFileName;
                        sset.SamplesCount = sampleCount;
                        sset.ListOfSamples = samplesContainer;
                        sset.SampleSetGUID = Guid.NewGuid(); // insure uniqueness

                        // Built last, after the set's channels, names and samples are in place.
                        BindingList<BindingList<TextPairWithSelectedFlag>> tmpView = ChannelViewFilterFactory.CreateOneViewPerChannel(sset);
                        NamedFilterSet tmpFilter = new NamedFilterSet("One View Per Channel", tmpView);
                        sset.ViewFilter = tmpFilter;
                        rc = true;
                    }
                }
            }

            return rc;
        }

        /// <summary>
        /// Reads every remaining line into one list per channel, converting each field to T; the
        /// caller must pass a reader positioned at the header.
        /// </summary>
        private static bool ReadColumns<T>(System.IO.StreamReader reader, List<string> channelNames, out List<List<T>> columnData)
        {
            int sampleCount = 0;
            int channelIndex = 0;
            int lineCount = 0;
            List<int> itemsPerLine = new List<int>();
            int expectedTokens = channelNames.Count;
            columnData = new List<List<T>>();

            for (int i = 0; i < expectedTokens; i++)
            {
                columnData.Add(new List<T>());
            }

            string lineRead;

            // Discards the header line.
            lineRead = reader.ReadLine();

            var tkns = new List<string>();
            while (reader.Peek() >= 0)
            {
                lineRead = reader.ReadLine();

                tkns.Clear();

                if (lineRead == null)
                {
                    break;
                }

                // Field 0 is time and field i + 1 feeds channel i; a shorter line, including a
                // blank one, throws ArgumentOutOfRangeException, and a field that does not parse
                // as T throws from Convert.ChangeType.
                TokenizeLine(lineRead, out tkns);


                // Token 0 is the time column; the channels start at token 1.
                for (int i = 0; i < expectedTokens; i++)
                {
                    // Export writes the machine's decimal separator, a dot or a comma; both are
                    // read as a dot under the invariant culture.
                    T valueT = (T)Convert.ChangeType(tkns[i + 1].Replace(',', '.'), typeof(T), CultureInfo.InvariantCulture);
                    columnData[i].Add(valueT);
                }

                lineCount++;
                channelIndex++;
            }
            return true;
        }

        /// <summary>
        /// Reads the header for column names, then takes value types and the sample rate from the
        /// second data row, treating its time value as the step, which holds when the first row is
        /// at time 0 as Export writes it.
        /// </summary>
        private static bool CharacterizeFile(System.IO.StreamReader reader, out List<string> columnNames, out List<Type> columnTypes, out double sampleRate)
        {
            bool canRead = false;

            columnNames = new List<string>();
            columnTypes = new List<Type>();
            sampleRate = 0;


            // First tokenize the line to determine the number of columns
            string lineRaead = reader.ReadLine();
            {
                int nTokens = TokenizeLine(lineRaead, out columnNames);

                //
                // Check to see if the first column is Time; if so then we can use it to
                // dermine a sample rate.
                //
                int timeColIndex = columnNames.FindIndex(x => x == "Time");


                //
                // Skip the first data line; the time of the next line gives the sample spacing.
                //
                lineRaead = reader.ReadLine(); // skip this line
                string dataLine;
                dataLine = reader.ReadLine();
                List<string> tkns = new List<string>();
                // Types come from this row; if the header has no exact "Time" token, timeColIndex
                // is -1 and the lookup below throws ArgumentOutOfRangeException.
                CharacterizeColumnData(dataLine, out tkns, out columnTypes);

                // The time of this line is the sample spacing in microseconds.
                string token = tkns[timeColIndex];

                double dt_usec;
                // Example: a time of 1000 us gives 1 / (1000e-6) = 1000 Hz and 250 gives 4000 Hz;
                // a time of 0 or one that double.TryParse rejects leaves the rate 0 and the result
                // false.
                if (token != null && double.TryParse(token, out dt_usec))
                {
                    if (dt_usec > 1e-7)
                    {
                        sampleRate = 1.0 / (dt_usec * 1.0e-6);
                        canRead = true;
                    }
                }
                // Looks at up to ten more rows and switches to the types of the first row that
                // contains a double, so integer-looking early rows do not force ushort parsing; a
                // decimal that first appears later is not seen.
                for (int i = 0; i < 10; i++)
                {
                    string nextDataLine = reader.ReadLine();
                    List<string> tkns2 = new List<string>();
                    List<Type> dataTypes = new List<Type>();

                    if (nextDataLine == null)
                    {
                        break;
                    }
                    CharacterizeColumnData(nextDataLine, out tkns2, out dataTypes);

                    if (dataTypes.Contains(typeof(double)))
                    {
                        columnTypes = dataTypes;
                        break;
                    }
                }

                if (!canRead)
                {
                    canRead = false;
                }
            }
            return canRead;
        }

        private static int TokenizeLine(string line, out List<string> tokens)
        {
             string[] delimiters = new string[] { "\t", " " };
            // Splits on tabs and spaces, dropping empty fields, so a name such as "Ch 1" becomes
            // two tokens and shifts later columns; a null line throws NullReferenceException.
            string[] tmpTokens = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
            int nTokens = tmpTokens.Length;
            tokens= new List<string> (tmpTokens);
            return nTokens;
        }


        /// <summary>
        /// Assigns one type per token, though a token with neither digits nor letters, such as "-",
        /// adds no entry, so the list can be shorter than the token list and later positions shift.
        /// </summary>
        private static int CharacterizeColumnData(string lineOfData, out List<string> tokens, out List<Type> dataTypes)
        {
            
            dataTypes = new List<Type>();
            
            int nTokens = TokenizeLine(lineOfData, out tokens);

            for (int i = 0; i < nTokens; i++)
            {
                // Examples: "12" and "-3" are integers, "1.5" and "1,5" doubles, "abc" a string,
                // and "1e5" a string because it holds a letter.
                bool hasNumbers = tokens[i].Any(c => char.IsDigit(c));
                bool hasLetters = tokens[i].Any(c => char.IsLetter(c));

                // A token with a dot or comma and digits but no letters is a double,
                // digits without letters is an integer, anything with letters is categorical.
                bool isDouble = (tokens[i].Contains(".") || tokens[i].Contains(",")) & hasNumbers & !hasLetters;
                bool isCategorical = hasLetters;
                bool isInt = hasNumbers & !hasLetters;

                if (isDouble)
                {
                    dataTypes.Add(typeof(double));
                }
                else if (isInt)
                {
                    dataTypes.Add(typeof(System.Int32));
                }
                else if (isCategorical)
                {
                    dataTypes.Add(typeof(string));
                }
            }

            return nTokens;
        }
    }
}

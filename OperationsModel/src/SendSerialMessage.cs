/*
 * Writes comma-separated text lines to a serial port, one line for each waveform whose matching
 * boolean result is true. SetInputs collects every port-0 input as a waveform source and takes the
 * port-1 input as the result source, and LoadParameters builds the list of message fields.
 * DoAction pulls the results and waveforms from those upstream nodes, builds each line from free
 * text and waveform property values, and writes it to ComPort. With no waveform sources, it sends
 * a single line built only from free-text fields when the first result is true.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    class SendSerialMessage : Operation
    {
        /// <summary>
        /// Nothing here opens the port, so it must already be open before DoAction runs. Write on a
        /// closed or null port throws, and the error is reported in the catch below.
        /// </summary>
        public SerialPort ComPort { get; set; }
        public List<OutputMessage> MessageFields { get; set; }

        public List<IWaveformProvider> LIDVP { get; set; }
        public IBooleanResultProvider IBRP { get; set; }

        public override void DoAction()
        {
            try
            {
                bool[] results = IBRP.GetResult();

                if (LIDVP.Count > 0)
                {
                    foreach (IWaveformProvider dvp in LIDVP)
                    {
                        List<DataVector> dataVectors = dvp.GetWaveforms();

                        // Send a message for each waveform that has a true result.
                        int count = 0;
                        // The count resets for each waveform source, so every source's waveforms
                        // are matched against the same results starting at index 0. Having more
                        // waveforms than results throws and aborts the remaining lines, but lines
                        // already written stay sent.
                        foreach (DataVector dv in dataVectors)
                        {
                            if (results[count])
                            {
                                string message = "";

                                for (int i = 0; i < MessageFields.Count; i++)
                                {
                                    if (i > 0)
                                    {
                                        message += ",";
                                    }
                                    OutputMessage om = MessageFields[i];
                                    // A field named "Free Text" adds its literal text. Any other
                                    // name looks up a waveform property with that display name,
                                    // and a missing property adds nothing but keeps its comma. For
                                    // example, fields (Free Text, START) and (Serial) on a
                                    // waveform whose Serial is 42 give "START,42".
                                    switch (om.FieldContents)
                                    {
                                        case "Free Text":
                                            message += om.FreeText;
                                            break;

                                        default:
                                            WaveformPropertyValue wpv = dv.UserDefinedProperties.FirstOrDefault(x => x.DisplayName == om.FieldContents);
                                            if (wpv != null)
                                            {
                                                message += wpv.PropertyValue;
                                            }
                                            break;
                                    }
                                }

                                // Each line ends in CR LF.
                                message += "\r\n";
                                ComPort.Write(message);
                            }
                            count++;
                        }
                    }
                }
                else
                {
                    if (results[0])
                    {
                        string message = "";
                        for (int i = 0; i < MessageFields.Count; i++)
                        {
                            if (i > 0)
                            {
                                message += ",";
                            }
                            OutputMessage om = MessageFields[i];
                            // Without waveforms there are no properties to look up, so only Free
                            // Text fields add text, while the other fields still add their
                            // separating comma.
                            switch (om.FieldContents)
                            {
                                case "Free Text":
                                    message += om.FreeText;
                                    break;
                            }
                        }
                        message += "\r\n";
                        ComPort.Write(message);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
                string className = GetType().Name;
                ProcessMessage(className + ".  Error writing to serial port.");
                if (ComPort == null)
                {
                    logger.Error(className + ".  ComPort is null.");
                }
            }
        }

        public override void SetInputs(ExecutableOperationData f, List<ExecutableOperationData> fList)
        {
            if (f.Inputs.Count == 0)
            {
                ProcessMessage("Error from " + GetType().Name + ".  Unexpected number of inputs: " + f.Inputs.Count);
                return;
            }

            LIDVP = new List<IWaveformProvider>();
            for (int i = 0; i < f.Inputs.Count; i++)
            {
                // Any number of port-0 inputs are accepted. For port 1, a later input replaces an
                // earlier one, and other port numbers are ignored.
                switch (f.Inputs[i].OperationPortId)
                {
                    case 0:
                        LIDVP.Add(fList.Where(x => x.OperationGuid == f.Inputs[i].OperationGuid).First().Operation as IWaveformProvider);
                        break;

                    case 1:
                        IBRP = fList.Where(x => x.OperationGuid == f.Inputs[i].OperationGuid).First().Operation as IBooleanResultProvider;
                        break;
                }
            }
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            try
            {
                // The parameter is a '|'-separated list of 'contents;text' pairs with empty
                // entries dropped. For example, "Free Text;START||Serial;" gives (Free Text,
                // START) and (Serial, empty).
                string messageFields = parameters["MessageFields"];
                List<string> fieldParse = messageFields.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                MessageFields = new List<OutputMessage>();
                foreach (string field in fieldParse)
                {
                    // An entry without ';' has no second part, so fields[1] throws, and the catch
                    // then discards every field, not just the bad one.
                    List<string> fields = field.Split(';').ToList();
                    OutputMessage om = new OutputMessage
                    {
                        FieldContents = fields[0],
                        FreeText = fields[1]
                    };

                    MessageFields.Add(om);
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
                ProcessMessage("Error from " + GetType().Name + ".  Invalid MessageFields parameter.");
                MessageFields = new List<OutputMessage>();
            }
        }
    }
}

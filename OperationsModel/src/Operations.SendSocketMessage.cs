/*
 * Sends comma-separated ASCII text messages over a network stream, gated by boolean results from
 * an upstream operation. SetInputs collects waveform providers from port 0 and the boolean result
 * provider from port 1, and LoadParameters parses the message layout. DoAction builds and writes a
 * message for each waveform when the boolean result allows it. When no waveform providers are
 * connected, it writes a single free-text message instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    internal class SendSocketMessage : Operation
    {
        public NetworkStream OutputNetworkStream { get; set; }
        /// <summary>
        /// Field order sets the message layout, and each entry contributes one comma-separated
        /// slot.
        /// </summary>
        public List<OutputMessage> MessageFields { get; set; } = null;
        public List<IWaveformProvider> LIDVP { get; set; } = null;
        public IBooleanResultProvider IBRP { get; set; } = null;

        public override void DoAction()
        {
            try
            {
                // LIDVP is created by SetInputs and is null until then; the resulting exception
                // lands in the catch below.
                if (LIDVP.Count > 0)
                {
                    foreach (IWaveformProvider x in LIDVP)
                    {
                        List<DataVector> waveforms = x.GetWaveforms();
                        int i = 0;
                        foreach (DataVector wf in waveforms)
                        {
                            // The result array is fetched again for each waveform, and the message
                            // is built and sent only when the checked entry is true.
                            bool[] bResult = IBRP.GetResult();
                            if (bResult[i])
                            {
                                string msg = "";
                                for (int j = 0; j < MessageFields.Count; j++)
                                {
                                    if (j > 0)
                                    {
                                        msg += ",";
                                    }
                                    OutputMessage om = MessageFields[j];
                                    // "Free Text" inserts the field's fixed text, while any other
                                    // value names a user-defined property of the waveform, matched
                                    // by DisplayName. Example: fields "Free Text"/"W1" and
                                    // "Serial" with Serial = 42 give "W1,42". A missing property
                                    // leaves its slot empty, as in "W1,", and is only logged.
                                    switch (om.FieldContents)
                                    {
                                        case "Free Text":
                                            msg = msg + om.FreeText;
                                            break;
                                        default:
                                            WaveformPropertyValue wpv = wf.UserDefinedProperties.FirstOrDefault(x => x.DisplayName == om.FieldContents);
                                            if (wpv != null)
                                            {
                                                msg = msg + wpv.PropertyValue;
                                            }
                                            else
                                            {
                                                logger.Info("SendSocketMessage - Waveform Property Value was null");
                                                logger.Info("SendSocketMessage - User Defined Waveform Properties count = " + wf.UserDefinedProperties.Count);
                                            }
                                            break;
                                    }

                                }
                                // ASCII encoding turns any non-ASCII character into '?'. Each
                                // message is written as-is, with no separator or line ending added
                                // between messages.
                                byte[] data = System.Text.Encoding.ASCII.GetBytes(msg);
                                OutputNetworkStream.Write(data, 0, data.Length);
                            }
                        }
                    }
                }
                else
                {
                    // Without waveform providers, only the first boolean result is checked and
                    // only "Free Text" fields add content. Other fields still add their comma, so
                    // "Free Text;A|Serial;" yields "A,".
                    bool[] bResult = IBRP.GetResult();
                    if (bResult[0])
                    {
                        string msg = "";
                        for (int i = 0; i < MessageFields.Count; i++)
                        {
                            if (i > 0)
                            {
                                msg += ",";
                            }
                            OutputMessage om = MessageFields[i];
                            switch (om.FieldContents)
                            {
                                case "Free Text":
                                    msg = msg + om.FreeText;
                                    break;
                            }
                        }
                        byte[] data = System.Text.Encoding.ASCII.GetBytes(msg);
                        OutputNetworkStream.Write(data, 0, data.Length);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
                string name = this.GetType().Name;
                ProcessMessage(name + ".  Error writing to socket.");
                // Logged separately so the log shows whether the stream was ever set, apart from a
                // failed write.
                if (OutputNetworkStream == null)
                {
                    logger.Error(name + ".  OutputStream is null.");
                }
            }
        }


        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            // At least one input is required. Port 0 inputs are added as waveform providers, and a
            // port 1 input sets IBRP, with a later one replacing an earlier one; other ports are
            // ignored.
            if (f2.Inputs.Count == 0)
            {
                this.ProcessMessage("Error from " + this.GetType().Name + ".  Unexpected number of inputs: " + f2.Inputs.Count.ToString());
            }
            else
            {
                LIDVP = new List<IWaveformProvider>();
                for (int i = 0; i < f2.Inputs.Count; i++)
                {
                    switch (f2.Inputs[i].OperationPortId)
                    {
                        case 0:
                            LIDVP.Add(fList.Where(x => x.OperationGuid == f2.Inputs[i].OperationGuid).First().Operation as IWaveformProvider);
                            break;
                        case 1:
                            IBRP = fList.Where(x => x.OperationGuid == f2.Inputs[i].OperationGuid).First().Operation as IBooleanResultProvider;
                            break;
                    }
                }
            }
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            try
            {
                // Format is fields separated by '|', each as "contents;freeText". A missing key or
                // a field without ';' is reported and gives an empty field list, so messages are
                // then empty strings.
                string sf = parameters["MessageFields"];
                // RemoveEmptyEntries drops the empty pieces made by "||" or a trailing '|', and
                // ';'-parts beyond the second are ignored.
                List<string> fields = sf.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                MessageFields = new List<OutputMessage>();
                foreach (string f in fields)
                {
                    List<string> data = f.Split(';').ToList();
                    OutputMessage om = new OutputMessage();
                    om.FieldContents = data[0];
                    om.FreeText = data[1];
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

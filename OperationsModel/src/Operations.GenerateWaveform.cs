/*
 * Builds one piecewise-linear waveform from segments given as parameters. LoadParameters parses
 * the data rate and the segment list. DoAction turns the segments into a single sampled DataVector
 * held in DataVectors. GetWaveforms hands that list to downstream operations, starting the
 * calculation and waiting for it first if it has not run yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldMonitorCommonClasses.Model;

namespace Operations.Model
{
    public class GenerateWaveform : Operation, IWaveformProvider
    {
        /// <summary>
        /// Rebuilt on each DoAction; it holds at most one vector and stays empty when no segments
        /// were loaded.
        /// </summary>
        private List<DataVector> DataVectors;
        /// <summary>
        /// Sample rate in kHz; DoAction multiplies it by 1000 to get Hz.
        /// </summary>
        private float dataRate;
        private List<WaveformSegment> WaveformSegments { get; set; } = new List<WaveformSegment>();


        public override void DoAction()
        {
            try
            {
                DataVectors = new List<DataVector>();
                if (WaveformSegments.Count > 0)
                {
                    DataVector dv = new DataVector();
                    float[] data = new float[0];

                    for (int i = 0; i < WaveformSegments.Count; i++)
                    {
                        double st = WaveformSegments[i].StartTime;
                        double et = WaveformSegments[i].EndTime;
                        double sv = WaveformSegments[i].StartValue;
                        double ev = WaveformSegments[i].EndValue;

                        // Example: dataRate 1 gives 0.001 s between points, so a segment from 0 to
                        // 0.01 s gets round(10) + 1 = 11 points. With dataRate 0 the interval is
                        // infinite and each segment yields one point.
                        double dataInterval = 1.0f / (dataRate * 1000.0f);
                        double tt = et - st;
                        int npts = Convert.ToInt32(tt / dataInterval) + 1;
                        double dvdt = 0.0f;
                        if (sv != ev)
                        {
                            // The step is the value change divided by npts, so going from 0 to 1
                            // over 11 points gives values 0, 0.0909, …, 0.909.
                            dvdt = (ev - sv) / Convert.ToSingle(npts);
                        }
                        int ilength = data.Length;
                        // Each segment is appended after the previous one and only its duration is
                        // used, so start times do not place it on the time axis. An end time well
                        // before the start gives a negative size, which makes Array.Resize throw
                        // into the catch below.
                        Array.Resize(ref data, data.Length + npts);
                        double v = sv;
                        for (int j = ilength; j < data.Length; j++)
                        {
                            data[j] = Convert.ToSingle(v);
                            v = v + dvdt;
                        }
                    }

                    dv.DataRateHz = this.dataRate * 1000.0f;
                    dv.Data = data;
                    dv.CreatedWhen = DateTime.Now;
                    DataVectors.Add(dv);
                }

            }
            catch (Exception e)
            {
                string name = this.GetType().Name;
                string msg = name + ". Calculation error";
                this.ProcessMessage(msg);
                logger.Error(e);
                return;
            }
        }

        public List<DataVector> GetWaveforms()
        {
            // If the operation has not run, this calls Action when no task exists yet and then
            // blocks on CalculationTask before returning the list.
            if (!HasRun)
            {
                if (CalculationTask == null)
                {
                    Action();
                }
                CalculationTask.Wait();
            }
            return DataVectors;
        }

        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
        }

        public override void LoadParameters(Dictionary<string, string> parameters)
        {
            if (parameters.ContainsKey("DataRate"))
            {
                string sr = parameters["DataRate"];
                float fread = 0.0f;
                float.TryParse(sr, out fread);
                this.dataRate = fread;
            }
            else
            {
                ProcessMessage("Error from " + this.GetType().Name + ".  Parameter \"DataRate\" not specified.");
            }

            if (parameters.ContainsKey("WaveformSegments"))
            {
                string sv = parameters["WaveformSegments"];
                List<string> segments = sv.Split('|').ToList();
                WaveformSegments = new List<WaveformSegment>();
                foreach (string ss in segments)
                {
                    List<string> data = ss.Split(';').ToList();
                    WaveformSegment ws = new WaveformSegment();
                    float fread = 0.0f;
                    float.TryParse(data[0], out fread);
                    ws.StartTime = fread;
                    float.TryParse(data[1], out fread);
                    ws.EndTime = fread;
                    float.TryParse(data[2], out fread);
                    ws.StartValue = fread;
                    float.TryParse(data[3], out fread);
                    ws.EndValue = fread;
                    WaveformSegments.Add(ws);
                }
            }
            else
            {
                ProcessMessage("Error from " + this.GetType().Name + ".  Parameter \"WaveformSegments\" not specified.");
            }
        }
    }
}

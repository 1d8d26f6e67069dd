/*
 * Smooths a signal with a first-order low-pass recursion, run forward into a scratch array and
 * then backward into the output, so the lag of one pass is cancelled by the other; the two
 * overloads do this for arrays and for lists.
 */
using System;
using System.Collections.Generic;

namespace WeldMonitorCommonClasses.Model
{
    public class Filter
    {
        public Filter()
        {
        }

        public void FilterBiDir(float[] inputData, float[] outputData, double bandwidth, int sampleRate)
        {
            double dt = 1.0 / sampleRate;

            // alpha = wdt/(wdt+1) with w = 2π·bandwidth; 10 Hz at 1000 samples per second gives
            // about 0.059, so each step moves about 6% toward the new sample.
            double alpha = 2 * Math.PI * bandwidth * dt / (2 * Math.PI * bandwidth * dt + 1);

            float[] temp = new float[inputData.Length];

            // An empty input throws here, and the output is expected to have the same length as
            // the input.
            temp[0] = inputData[0];
            for (int i = 1; i < inputData.Length; i++)
            {
                temp[i] = Convert.ToSingle(temp[i - 1] + alpha * (inputData[i] - temp[i - 1]));
            }
            outputData[outputData.Length - 1] = temp[outputData.Length - 1];
            for (int i = outputData.Length - 2; i >= 0; i--)
            {
                outputData[i] = Convert.ToSingle(outputData[i + 1] + alpha * (temp[i] - outputData[i + 1]));
            }
        }

        public void FilterBiDir(IList<float> inputData, IList<float> outputData, double bandwidth, int sampleRate)
        {
            double dt = 1.0 / sampleRate;

            double alpha = 2 * Math.PI * bandwidth * dt / (2 * Math.PI * bandwidth * dt + 1);

            float[] temp = new float[inputData.Count];

            temp[0] = inputData[0];
            for (int i = 1; i < inputData.Count; i++)
            {
                temp[i] = Convert.ToSingle(temp[i - 1] + alpha * (inputData[i] - temp[i - 1]));
            }
            outputData[outputData.Count - 1] = temp[outputData.Count - 1];
            for (int i = temp.Length - 2; i >= 0; i--)
            {
                outputData[i] = Convert.ToSingle(outputData[i + 1] + alpha * (temp[i] - outputData[i + 1]));
            }
        }
    }
}

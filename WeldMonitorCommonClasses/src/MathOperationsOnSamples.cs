/*
 * Combines sample containers point by point: the maximum, minimum and running mean over a list,
 * the difference of two containers, and product, scale-and-offset and thresholding for double
 * data. The list-based methods relabel the first container and write results into its sample
 * arrays instead of allocating a new container, then hand it back through the ref parameter; the
 * others build a fresh container. Failures are reported through the bool result and the shared
 * LastErrorMessage, and most methods throw on a SampleType they do not handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldMonitorCommonClasses;

namespace WeldMonitorCommonClasses
{
    public class MathOperationsOnSamples
    {
        /// <summary>
        /// Shared by all methods and all callers: it keeps the most recent failure text until a
        /// later successful GetMax, GetMin, GetAvg or GetDifference clears it, and an empty input
        /// list returns false without touching it.
        /// </summary>
        public static string LastErrorMessage = "";

        /// <summary>
        /// Computes the sample wise maximum of all samples in the provided set and returns 
        /// the result in one Samples object.
        /// </summary>
        /// <param name="listOfSamplesContainers"></param>
        /// <param name="parm"></param>
        /// <param name="maxSample"></param>
        /// <returns></returns>
        public static bool GetMax(List<SamplesContainer> listOfSamplesContainers, double parm, ref SamplesContainer maxSample)
        {
            // An empty list fails without a message; a list of one container returns it relabeled
            // with its values unchanged, since the loop below starts at index 1.
            if (listOfSamplesContainers.Count == 0)
            {
                return false;
            }

            // The first container doubles as the accumulator, and its name and description are
            // changed before any size or type check, so they stay changed even when the method
            // later returns false.
            SamplesContainer baseSample = listOfSamplesContainers.First();


            baseSample.IsSyntheticSample = true;
            baseSample.Provenance = "";
            baseSample.Name = "Max";
            baseSample.Description = "Get Maximum values of samples";

            for (int set = 1; set < listOfSamplesContainers.Count; set++)
            {
                int setAnsamples = baseSample.NSamples;
                int setBnsamples = listOfSamplesContainers[set].NSamples;

                // Sizes and types are checked one set at a time, so when set k mismatches, sets 1
                // to k-1 have already been merged into the first container.
                if (baseSample.NSamples != listOfSamplesContainers[set].NSamples)
                {
                    LastErrorMessage = "MathOperationsOnSamples.GetMax(), mismatched number of samples.";
                    return false;
                }
                if (baseSample.SampleType != listOfSamplesContainers[set].SampleType)
                {
                    LastErrorMessage = "MathOperationsOnSamples.GetMax(), mismatched sample types.";
                    return false;
                }

                if (baseSample.SampleType == SampleDataType.UINT16)
                {
                    for (int index = 0; index < setAnsamples; index++)
                    {
                        // Example for UINT16: first [3, 9] and next [5, 2] leave [5, 9]; with a
                        // third [4, 12] the result becomes [5, 12].
                        baseSample.SamplesUInt16[index] = Math.Max(baseSample.SamplesUInt16[index], listOfSamplesContainers[set].SamplesUInt16[index]);
                    }

                }
                else if (baseSample.SampleType == SampleDataType.YDOUBLE)
                {
                    for (int index = 0; index < setAnsamples; index++)
                    {
                        baseSample.SamplesDouble[index] = Math.Max(baseSample.SamplesDouble[index], listOfSamplesContainers[set].SamplesDouble[index]);
                    }
                }
                else
                {
                    LastErrorMessage = "MathOperationsOnSamples.GetMax(), unsupported data type.";
                    throw new Exception("MathOperationsOnSamples.GetMax(), unsupported data type.");
                }
            }

            maxSample = baseSample;
            LastErrorMessage = "";
            return true;
        }


        /// <summary>
        /// Computes the sample wise minimum of all samples in the provided set and returns 
        /// the result in one Samples object.
        /// </summary>
        /// <param name="listOfSamplesContainers"></param>
        /// <param name="parm"></param>
        /// <param name="minSample"></param>
        /// <returns></returns>
        public static bool GetMin(List<SamplesContainer> listOfSamplesContainers, double parm, ref SamplesContainer minSample)
        {
            // Follows GetMax step for step with Math.Min, with the same empty-list, mismatch and
            // in-place behaviour.
            if (listOfSamplesContainers.Count == 0)
            {
                return false;
            }

            SamplesContainer baseSample = listOfSamplesContainers.First();
            
            baseSample.IsSyntheticSample = true;
            baseSample.Provenance = "";
            baseSample.Name = "Min";
            baseSample.Description = "Get Minumum values of samples";

            for (int set = 1; set < listOfSamplesContainers.Count; set++)
            {
                int setAnsamples = baseSample.NSamples;
                int setBnsamples = listOfSamplesContainers[set].NSamples;

                if (baseSample.NSamples != listOfSamplesContainers[set].NSamples)
                {
                    LastErrorMessage = "MathOperationsOnSamples.GetMin(), mismatched number of samples.";
                    return false;
                }
                if (baseSample.SampleType != listOfSamplesContainers[set].SampleType)
                {
                    LastErrorMessage = "MathOperationsOnSamples.GetMin(), mismatched sample types.";
                    return false;
                }

                if (baseSample.SampleType == SampleDataType.UINT16)
                {                    
                    for (int index = 0; index < setAnsamples; index++)
                    {
                        // Example: first [3, 9] and next [5, 2] leave [3, 2].
                        baseSample.SamplesUInt16[index] = Math.Min(baseSample.SamplesUInt16[index], listOfSamplesContainers[set].SamplesUInt16[index]);
                    }

                }
                else if (baseSample.SampleType == SampleDataType.YDOUBLE)
                {
                    for (int index = 0; index < setAnsamples; index++)
                    {
                        baseSample.SamplesDouble[index] = Math.Min(baseSample.SamplesDouble[index], listOfSamplesContainers[set].SamplesDouble[index]);
                    }
                }
                else
                {
                    LastErrorMessage = "MathOperationsOnSamples.GetMin(), unsupported data type.";
                    throw new Exception("MathOperationsOnSamples.GetMin(), unsupported data type.");
                }
            }

            minSample = baseSample;
            LastErrorMessage = "";
            return true;
        }


        /// <summary>
        /// Computes the sample wise average of all samples in the provided set and returns 
        /// the result in one Samples object.
        /// </summary>
        /// <param name="listOfSamplesContainers"></param>
        /// <param name="parm"></param>
        /// <param name="avgSample"></param>
        /// <returns></returns>
        public static bool GetAvg(List<SamplesContainer> listOfSamplesContainers, double parm, ref SamplesContainer avgSample)
        {

            // With one container the loop never runs and the values are returned as they were.
            if (listOfSamplesContainers.Count == 0)
            {
                return false;
            }

            SamplesContainer baseSample = listOfSamplesContainers.First();
            int nSamples = baseSample.NSamples;

            // Holds the mean in full double precision between sets, sized from the first
            // container, which the per-set count check keeps equal to every other set.
            double[] tmpAvgSamples = new double[nSamples];
            baseSample.IsSyntheticSample = true;
            baseSample.Provenance = "";
            baseSample.Name = "Avg";
            baseSample.Description = "Get Minumum values of samples";

            // tmpAvgSamples holds the running mean, seeded from the first container's values, and
            // the base values are overwritten with it after each set.
            for (int set = 1; set < listOfSamplesContainers.Count; set++)
            {
                int setAnsamples = baseSample.NSamples;
                int setBnsamples = listOfSamplesContainers[set].NSamples;

                if (baseSample.NSamples != listOfSamplesContainers[set].NSamples)
                {
                    LastErrorMessage = "MathOperationsOnSamples.GetAvg(), mismatched number of samples.";
                    return false;
                }
                if (baseSample.SampleType != listOfSamplesContainers[set].SampleType)
                {
                    LastErrorMessage = "MathOperationsOnSamples.GetAvg(), mismatched sample types.";
                    return false;
                }

                if (baseSample.SampleType == SampleDataType.UINT16)
                {
                    // The set == 1 condition seeds the running mean from the first container only
                    // on the first pass; later passes keep the unrounded mean from the previous
                    // one.
                    for (int index = 0; index < nSamples && set == 1; index++)
                    {
                        tmpAvgSamples[index] = baseSample.SamplesUInt16[index];
                    }

                    // The divisor is the number of sets averaged so far, including the first.
                    double num = set + 1;

                    // Incremental mean: with values 2, 4 and 9 at one index, set 1 uses num 2
                    // giving 2 + (4 - 2) / 2 = 3, and set 2 uses num 3 giving 3 + (9 - 3) / 3 = 5.
                    for (int index = 0; index < setAnsamples; index++)
                    {
                        //a_target += (a_new - a_target) / total_num
                        double tmpValue = (listOfSamplesContainers[set].SamplesUInt16[index] - tmpAvgSamples[index]) / num;
                        tmpAvgSamples[index] += tmpValue;
                    }

                    for (int index = 0; index < nSamples; index++)
                    {
                        // The cast truncates toward zero, so a mean of 2.5 is stored as 2; the
                        // next pass still works from 2.5 in tmpAvgSamples, so the rounding does
                        // not build up across sets.
                        baseSample.SamplesUInt16[index] = (UInt16)tmpAvgSamples[index] ;
                    }

                }
                else if (baseSample.SampleType == SampleDataType.YDOUBLE)
                {
                    for (int index = 0; index < nSamples && set == 1; index++)
                    {
                        tmpAvgSamples[index] = baseSample.SamplesDouble[index];
                    }

                    double num = set + 1;

                    for (int index = 0; index < setAnsamples; index++)
                    {
                        //a_target += (a_new - a_target) / total_num
                        double tmpValue = (listOfSamplesContainers[set].SamplesDouble[index] - tmpAvgSamples[index]) / num;
                        tmpAvgSamples[index] += tmpValue;
                    }

                    // For double data the stored value equals the running mean exactly, so the
                    // container holds the mean of all sets seen so far after each pass.
                    for (int index = 0; index < nSamples; index++)
                    {
                        baseSample.SamplesDouble[index] = tmpAvgSamples[index];
                    }
                }
                else
                {
                    LastErrorMessage = "MathOperationsOnSamples.GetAvg(), unsupported data type.";
                    throw new Exception("MathOperationsOnSamples.GetAvg(), unsupported data type.");
                }
            }

            avgSample = baseSample;
            LastErrorMessage = "";
            return true;
        }

        

        /// <summary>
        /// Smoothing not working.
        /// </summary>
        /// <param name="sampleA"></param>
        /// <param name="smoothingFrequency"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool Smooth(SamplesContainer sampleA, double smoothingFrequency, ref SamplesContainer result)
        {
            int nSamples = sampleA.NSamples;

            SamplesContainer Y = new SamplesContainer();
            double[] tmpAvgSamples = new double[nSamples];

            // One hertz is one cycle per second   
            // Figure out the RC coefficient aka "alpha" 
            double t = 1.0 / sampleA.SampleRateInHz;
            // Example: at 1000 Hz, t is 0.001 s; with smoothingFrequency 10, 2*pi*t*f is about
            // 0.0628 and alpha about 0.0628 / 1.0628 = 0.059, so each step moves about 6 percent
            // of the way toward the new input.
            double  alpha = System.Math.PI * 2 * t * smoothingFrequency / (1 + System.Math.PI * 2 * t * smoothingFrequency);
            // Y is the smoothed output this is also the y[i-1] value
            if (Y.SampleType == SampleDataType.UINT16)
            {
                tmpAvgSamples[0] = (double)sampleA.SamplesUInt16[0];
                // First-order recurrence y[i+1] = y[i] + alpha * (x[i+1] - y[i]), seeded with y[0]
                // = x[0]; alpha near 0 smooths heavily, near 1 follows the input.
                for (int index = 0; index < nSamples-1; index++)
                {
                    tmpAvgSamples[index+1] = tmpAvgSamples[index] + alpha * ((double)sampleA.SamplesUInt16[index+1] - tmpAvgSamples[index]);
                }

                for (int index = 0; index < nSamples; index++)
                {
                    Y.SamplesUInt16[index] = (UInt16)tmpAvgSamples[index];
                }
            }
            
            return true;
        }


        /// <summary>
        /// Compute the sample wise difference of sample A and B
        /// </summary>
        /// <param name="sampleA"></param>
        /// <param name="sampleB"></param>
        /// <param name="diffSample"></param>
        /// <returns></returns>
        public static bool GetDifference(ISamplesContainer sampleA, ISamplesContainer sampleB, ref SamplesContainer diffSample)
        {
            // The result is named from both inputs, e.g. "Weld1 - Weld2".
            string descriptiveName = sampleA.Name + " - " + sampleB.Name;

            // nSamples and the result type come from sampleA alone; sampleB's count and type are
            // not compared.
            int nSamples = sampleA.NSamples;

            SamplesContainer tmpSample = new SamplesContainer();

            tmpSample.SampleType = sampleA.SampleType;

            tmpSample.IsSyntheticSample = true;
            tmpSample.Provenance = "";
            tmpSample.Name = descriptiveName;
            tmpSample.Description = "Difference between samples A and B";

            if (tmpSample.SampleType == SampleDataType.UINT16)
            {
                UInt16[] tmpValues = new UInt16[nSamples];

                for (int index = 0; index < nSamples; index++)
                {
                    tmpValues[index] = 0;
                }

                for (int index = 0; index < nSamples; index++)
                {
                    // The subtraction is done in int, so the UINT16 result is an absolute
                    // difference: 3 - 7 gives -4, stored as 4.
                    UInt16 tmpDifference = (UInt16)Math.Abs(sampleA.SamplesUInt16[index] - sampleB.SamplesUInt16[index]);
                    tmpValues[index] = tmpDifference;
                }
                tmpSample.SamplesUInt16 = tmpValues;
            }
            else if (tmpSample.SampleType == SampleDataType.YDOUBLE)
            {
                double[] tmpValues = new double[nSamples];

                for (int index = 0; index < nSamples; index++)
                {
                    tmpValues[index] = 0.0;
                }

                for (int index = 0; index < nSamples; index++)
                {
                    // The double branch keeps the sign: 3.0 - 7.0 gives -4.0.
                    double tmpDifference = sampleA.SamplesDouble[index] - sampleB.SamplesDouble[index];
                    tmpValues[index] = tmpDifference;
                }
                tmpSample.SamplesDouble = tmpValues;
            }
            else
            {
                LastErrorMessage = "MathOperationsOnSamples.GetAvg(), unsupported data type.";
                throw new Exception("MathOperationsOnSamples.GetAvg(), unsupported data type.");
            }

            // A new container is built, so unlike the list methods neither input is written to.
            diffSample = tmpSample;
            LastErrorMessage = "";
            
            return true;
        }

        /// <summary>
        /// Multiplies two double containers point by point into a new container named from both
        /// descriptions, with the first container's rate.
        /// </summary>
        public static SamplesContainer Multiply(SamplesContainer samples0, SamplesContainer samples1)
        {
            int nSamples = samples0.NSamples;

            // SampleType is tested as a bit flag: UINT16 (0x0002) has no bit in common with
            // YDOUBLE (0x0008), so it throws. samples1's type and length are not checked, and it
            // needs at least as many values as samples0.
            if ((samples0.SampleType & SampleDataType.YDOUBLE) == 0)
            {
                throw new NotImplementedException("SamplesMath.Multiply: only SampleType.YDOUBLE is supported.");
            }

            double[] values = new double[nSamples];

            for (int i = 0; i < nSamples; i++)
            {
                values[i] = samples0.SamplesDouble[i] * samples1.SamplesDouble[i];
            }
            return new SamplesContainer(samples0.Description + "*" + samples1.Description, "Multiply", DateTime.Now, values, samples0.SampleRateInHz, false);
        }
        
        
        public static SamplesContainer ScaleOffset(SamplesContainer samples0, double scale, double offset)
        {
            int nSamples = samples0.NSamples;

            if ((samples0.SampleType & SampleDataType.YDOUBLE) == 0)
            {
                throw new NotImplementedException("SamplesMath.ScaleOffset: only SampleDataType.YDOUBLE is supported.");
            }

            double[] values = new double[nSamples];

            for (int i = 0; i < nSamples; i++)
            {
                // Each value becomes value * scale + offset, e.g. 2 with scale 3 and offset 1
                // gives 7; the new name appends "*3+1" using the current culture's number format.
                values[i] = (samples0.SamplesDouble[i] * scale) + offset;
            }
            return new SamplesContainer(samples0.Description + "*" + scale.ToString() + "+" + offset.ToString(), "GenerateNoisyWave", DateTime.Now, values, samples0.SampleRateInHz, false);
        }

        public static SamplesContainer ThresholdToZero(SamplesContainer samples0, double threshold)
        {
            int nSamples = samples0.NSamples;

            if ((samples0.SampleType & SampleDataType.YDOUBLE) == 0)
            {
                throw new NotImplementedException("SamplesMath.ScaleOffset: only SampleType.YDOUBLE is supported.");
            }

            double[] values = new double[nSamples];

            for (int i = 0; i < nSamples; i++)
            {
                double val = samples0.SamplesDouble[i];
                // Only values strictly below the threshold become zero: with threshold 0.5, [0.2,
                // 0.5, -1.0, 0.9] becomes [0, 0.5, 0, 0.9].
                if (val < threshold)
                {
                    val = 0;
                }
                values[i] = val;
            }
            return new SamplesContainer("ThresholdToZero(" + samples0.Description + ") ", "ThresholdToZero", DateTime.Now, values, samples0.SampleRateInHz, false);
        }
    }
}

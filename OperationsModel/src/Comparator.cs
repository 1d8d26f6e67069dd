/*
 * Compares two sets of waveforms point by point and passes a point only where set 1 is at least
 * set 2. SetInputs fills the two provider lists, and DoAction then gathers their waveforms, finds
 * the longest vector and picks one of four routines by how many vectors each set holds. The
 * routines share the class fields: they write per-pair curves and flags, clear points on one
 * combined curve and clear one overall flag. GetResult and GetWaveforms start the run if it has
 * not started, wait for it, and return the overall flag and the combined curve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldMonitorCommonClasses.Model;
using System.Threading.Tasks;

namespace Operations.Model
{
    /// <summary>
    /// Operation step that checks, point by point, whether waveform set 1 is at least waveform set
    /// 2. It gives one overall pass/fail result plus a curve of per-point results.
    /// </summary>
    class Comparator : Operation, IBooleanResultProvider, IWaveformProvider
    {
        /// <summary>
        /// Providers from input port 0 (set 1); DVP2 holds port 1 (set 2). Both stay null until
        /// SetInputs runs.
        /// </summary>
        private List<IWaveformProvider> DVP1;
        private List<IWaveformProvider> DVP2;
        /// <summary>
        /// One pass flag per compared pair; GetResult returns combinedResultValue, not this array.
        /// </summary>
        private bool[] results;
        /// <summary>
        /// One result curve per compared pair, each taken from the longest vector with its channel
        /// name cleared.
        /// </summary>
        private List<DataVector> resultDataVectors;
        /// <summary>
        /// Always one element after a run: a curve as long as the longest input, holding 1 or 0 per
        /// point.
        /// </summary>
        private List<DataVector> combinedResults;
        /// <summary>
        /// A one-element array so it can be returned directly as the bool[] of
        /// IBooleanResultProvider.
        /// </summary>
        private bool[] combinedResultValue;
        /// <summary>
        /// Convert.ToSingle maps true to 1 and false to 0, so result curves hold 1 for a pass and 0
        /// for a fail.
        /// </summary>
        private float trueAsFloat = Convert.ToSingle(true);
        private float falseAsFloat = Convert.ToSingle(false);
        private List<DataVector> DataVectors1;
        private List<DataVector> DataVectors2;
        /// <summary>
        /// Longest data length across both sets. The comparison routines loop up to it, so every
        /// pair is checked over this full length.
        /// </summary>
        private int maxVectorSize = 0;
        /// <summary>
        /// A position inside whichever list useDataVectors1 names, not across both lists.
        /// </summary>
        private int maxVectorIndex = 0;
        /// <summary>
        /// The larger of the two vector counts; Multiple1Multiple2 uses it as its number of pairs.
        /// </summary>
        private int maxDataVectors = 0;
        private bool useDataVectors1 = true;
        /// <summary>
        /// Set only to true, from inside parallel loops, so racing writes still end with the same
        /// value.
        /// </summary>
        private bool vectorSizeMismatch;
        private bool numberOfVectorsMismatch;

        /// <summary>
        /// Needs SetInputs first: a null provider list makes the foreach below throw, and the catch
        /// turns that into a message.
        /// </summary>
        public override void DoAction()
        {
            try
            {
                DataVectors1 = new List<DataVector>();
                DataVectors2 = new List<DataVector>();

                // Each provider's waveforms are added in provider order, so pairing by position
                // below uses positions in this flattened list.
                foreach (var item in DVP1)
                {
                    DataVectors1.AddRange(item.GetWaveforms());
                }
                foreach (var item in DVP2)
                {
                    DataVectors2.AddRange(item.GetWaveforms());
                }
                // Compares against the existing maxVectorSize and maxVectorIndex fields, which are
                // not reset between runs, so the values from a previous run can carry over.
                maxDataVectors = DataVectors1.Count >= DataVectors2.Count ? DataVectors1.Count : DataVectors2.Count;
                // Reset on each run because the second scan can only switch it to false.
                useDataVectors1 = true;
                // Example: set 1 lengths [5], set 2 lengths [3, 7], both maxima starting at 0. The
                // first scan gives size 5 at index 0, and the second finds 7 at index 1. The
                // result is maxVectorSize 7, maxVectorIndex 1, useDataVectors1 false.
                for (int i = 0; i < DataVectors1.Count; i++)
                {
                    if (DataVectors1[i].Data.Length > maxVectorSize)
                    {
                        maxVectorSize = DataVectors1[i].Data.Length;
                        maxVectorIndex = i;
                    }
                }
                // maxVectorIndex only counts positions within a list; useDataVectors1 records
                // which list the longest vector came from. Lengths that tie keep the set 1 vector.
                for (int i = 0; i < DataVectors2.Count; i++)
                {
                    if (DataVectors2[i].Data.Length > maxVectorSize)
                    {
                        maxVectorSize = DataVectors2[i].Data.Length;
                        maxVectorIndex = i;
                        useDataVectors1 = false;
                    }
                }
                // A new list on each run; the curve is taken from the longest vector so that it
                // has that length.
                combinedResults = new List<DataVector>();
                if (useDataVectors1)
                {
                    combinedResults.Add(DataVectors1[maxVectorIndex].Copy());
                }
                else
                {
                    combinedResults.Add(DataVectors2[maxVectorIndex].Copy());
                }
                // The combined curve has the longest length and starts as all passes. Any point
                // that fails in any pair is then set to 0.
                Parallel.For(0, combinedResults[0].Data.Length, i1 =>
                {
                    combinedResults[0].Data[i1] = trueAsFloat;
                });
                // A new array on each run, so a fail from an earlier run does not carry over.
                combinedResultValue = new bool[] { true };
                // Both flags are cleared before the routines can set them, so the messages below
                // reflect only this run.
                vectorSizeMismatch = false;
                numberOfVectorsMismatch = false;
                // One vector on a side is compared against every vector on the other side. When
                // both sides have several vectors, they are paired by position.
                if (DataVectors1.Count == 1)
                {
                    if (DataVectors2.Count == 1)
                    {
                        Single1Single2();
                    }
                    else
                    {
                        Single1Multiple2();
                    }
                }
                else
                {
                    if (DataVectors2.Count == 1)
                    {
                        Multiple1Single2();

                    }
                    else
                    {
                        Multiple1Multiple2();
                    }
                }
                // numberOfVectorsMismatch is set only in Multiple1Multiple2, so the second message
                // can appear only when neither set has exactly one vector.
                if (vectorSizeMismatch)
                {
                    ProcessMessage("Attempt to compare waveforms of different lengths.");
                }
                if (numberOfVectorsMismatch)
                {
                    ProcessMessage("Attempt to compare different number of waveforms.");
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
                // A failed run reports false; combinedResults is not touched here.
                combinedResultValue = new bool[] { false };
                string opName = GetType().Name;
                // Null is checked before Count so the Count checks below cannot throw.
                if (DVP1 == null || DVP2 == null)
                {
                    if (DVP1 == null)
                    {
                        ProcessMessage(opName + ".  No Waveform 1.");
                    }
                    if (DVP2 == null)
                    {
                        ProcessMessage(opName + ".  No Waveform 2.");
                    }
                }
                else if (DVP1.Count == 0 || DVP2.Count == 0)
                {
                    if (DVP1.Count == 0)
                    {
                        ProcessMessage(opName + ".  No Waveform 1.");
                    }
                    if (DVP2.Count == 0)
                    {
                        ProcessMessage(opName + ".  No Waveform 2.");
                    }
                }
                else
                {
                    // Any other failure shows the exception's own message after the operation's
                    // type name.
                    ProcessMessage(opName + ".  " + e.Message);
                }
            }
        }

        /// <summary>
        /// Both sets hold one vector, so results has one slot. Example: lengths 4 and 6 give
        /// maxVectorSize 6, so points 4 and 5 fail and set vectorSizeMismatch.
        /// </summary>
        private void Single1Single2()
        {
            results = new bool[DataVectors1.Count];
            resultDataVectors = new List<DataVector>();
            results[0] = true;
            DataVector outputDataVector = new DataVector();
            if (useDataVectors1)
            {
                outputDataVector = DataVectors1[maxVectorIndex].Copy();
            }
            else
            {
                outputDataVector = DataVectors2[maxVectorIndex].Copy();
            }
            outputDataVector.ChannelName = "";
            resultDataVectors.Add(outputDataVector);
            // Each iteration writes only its own index in the data arrays. The shared flags are
            // only ever written false or true in one direction, so the order of iterations does
            // not change the result.
            Parallel.For(0, maxVectorSize, i2 =>
            {
                // Indexes past the end of either vector count as failures, so different lengths
                // always fail.
                if (i2 >= DataVectors1[0].Data.Length || i2 >= DataVectors2[0].Data.Length)
                {
                    resultDataVectors[0].Data[i2] = falseAsFloat;
                    results[0] = false;
                    combinedResultValue[0] = false;
                    combinedResults[0].Data[i2] = falseAsFloat;
                    vectorSizeMismatch = true;
                }
                else if (!(DataVectors1[0].Data[i2] >= DataVectors2[0].Data[i2]))
                {
                    // Reached when the set 1 point is below the set 2 point, or when either is
                    // NaN, since >= with NaN is false.
                    resultDataVectors[0].Data[i2] = falseAsFloat;
                    results[0] = false;
                    combinedResultValue[0] = false;
                    combinedResults[0].Data[i2] = falseAsFloat;
                }
            });
        }

        /// <summary>
        /// The single set 1 vector is compared with each set 2 vector, with one result slot and one
        /// curve per set 2 vector.
        /// </summary>
        private void Single1Multiple2()
        {
            results = new bool[DataVectors2.Count];
            resultDataVectors = new List<DataVector>();
            results[0] = true;
            DataVector outputDataVector = new DataVector();
            if (useDataVectors1)
            {
                outputDataVector = DataVectors1[maxVectorIndex].Copy();
            }
            else
            {
                outputDataVector = DataVectors2[maxVectorIndex].Copy();
            }
            outputDataVector.ChannelName = "";
            // Parallel.For returns only after all its iterations finish, so the pairs are
            // processed one after another.
            for (int dataVectorIndex = 0; dataVectorIndex < DataVectors2.Count; dataVectorIndex++)
            {
                // Each pair gets its own copy of the template curve, so the pairs do not write
                // into one shared curve.
                resultDataVectors.Add(outputDataVector.Copy());
                // Runs to the overall longest length, so a pair shorter than that fails at its
                // missing points.
                Parallel.For(0, maxVectorSize, i2 =>
                {
                    if (i2 >= DataVectors1[0].Data.Length || i2 >= DataVectors2[dataVectorIndex].Data.Length)
                    {
                        resultDataVectors[dataVectorIndex].Data[i2] = falseAsFloat;
                        // A length mismatch fails the first result, not the result for the vector
                        // that is too short. The same holds in the other branches.
                        results[0] = false;
                        combinedResultValue[0] = false;
                        combinedResults[0].Data[i2] = falseAsFloat;
                        vectorSizeMismatch = true;
                    }
                    else
                    {
                        // With NaN on either side this test is false, so the point is written as a
                        // fail.
                        if (DataVectors1[0].Data[i2] >= DataVectors2[dataVectorIndex].Data[i2])
                        {
                            resultDataVectors[dataVectorIndex].Data[i2] = trueAsFloat;
                        }
                        else
                        {
                            resultDataVectors[dataVectorIndex].Data[i2] = falseAsFloat;
                            // results is shared by parallel iterations, but every write stores
                            // false, so the order of the writes does not change the outcome.
                            results[dataVectorIndex] = false;
                            combinedResultValue[0] = false;
                            combinedResults[0].Data[i2] = falseAsFloat;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// The mirror of Single1Multiple2: each set 1 vector is compared with the single set 2
        /// vector.
        /// </summary>
        private void Multiple1Single2()
        {
            results = new bool[DataVectors1.Count];
            resultDataVectors = new List<DataVector>();
            results[0] = true;
            DataVector outputDataVector = new DataVector();
            if (useDataVectors1)
            {
                outputDataVector = DataVectors1[maxVectorIndex].Copy();
            }
            else
            {
                outputDataVector = DataVectors2[maxVectorIndex].Copy();
            }
            outputDataVector.ChannelName = "";
            for (int dataVectorIndex = 0; dataVectorIndex < DataVectors1.Count; dataVectorIndex++)
            {
                resultDataVectors.Add(outputDataVector.Copy());
                Parallel.For(0, maxVectorSize, i2 =>
                {
                    if (i2 >= DataVectors1[dataVectorIndex].Data.Length || i2 >= DataVectors2[0].Data.Length)
                    {
                        resultDataVectors[dataVectorIndex].Data[i2] = falseAsFloat;
                        results[0] = false;
                        combinedResultValue[0] = false;
                        combinedResults[0].Data[i2] = falseAsFloat;
                        vectorSizeMismatch = true;
                    }
                    else
                    {
                        if (DataVectors1[dataVectorIndex].Data[i2] >= DataVectors2[0].Data[i2])
                        {
                            resultDataVectors[dataVectorIndex].Data[i2] = trueAsFloat;
                        }
                        else
                        {
                            resultDataVectors[dataVectorIndex].Data[i2] = falseAsFloat;
                            results[dataVectorIndex] = false;
                            combinedResultValue[0] = false;
                            combinedResults[0].Data[i2] = falseAsFloat;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Both sets hold other than one vector, and they are paired by position. Example: three
        /// set 1 vectors and two set 2 vectors give maxDataVectors 3. Index 2 has no partner, so
        /// every point of its curve fails.
        /// </summary>
        private void Multiple1Multiple2()
        {
            // Sized by the larger count so an unpaired position still has a result slot.
            results = new bool[maxDataVectors];
            resultDataVectors = new List<DataVector>();
            results[0] = true;
            DataVector outputDataVector = new DataVector();
            if (useDataVectors1)
            {
                outputDataVector = DataVectors1[maxVectorIndex].Copy();
            }
            else
            {
                outputDataVector = DataVectors2[maxVectorIndex].Copy();
            }
            outputDataVector.ChannelName = "";
            for (int dataVectorIndex = 0; dataVectorIndex < maxDataVectors; dataVectorIndex++)
            {
                resultDataVectors.Add(outputDataVector.Copy());
                // The count check comes before the length check, so an unpaired index never reads
                // a vector that is not in its list.
                Parallel.For(0, maxVectorSize, i2 =>
                {
                    // When the sets have different sizes, each unpaired index fails at every point
                    // and sets the count-mismatch message.
                    if (dataVectorIndex >= DataVectors1.Count || dataVectorIndex >= DataVectors2.Count)
                    {
                        resultDataVectors[dataVectorIndex].Data[i2] = falseAsFloat;
                        results[0] = false;
                        combinedResultValue[0] = false;
                        combinedResults[0].Data[i2] = falseAsFloat;
                        numberOfVectorsMismatch = true;
                    }
                    else if (i2 >= DataVectors1[dataVectorIndex].Data.Length || i2 >= DataVectors2[dataVectorIndex].Data.Length)
                    {
                        resultDataVectors[dataVectorIndex].Data[i2] = falseAsFloat;
                        results[0] = false;
                        combinedResultValue[0] = false;
                        combinedResults[0].Data[i2] = falseAsFloat;
                        vectorSizeMismatch = true;
                    }
                    else
                    {
                        if (DataVectors1[dataVectorIndex].Data[i2] >= DataVectors2[dataVectorIndex].Data[i2])
                        {
                            resultDataVectors[dataVectorIndex].Data[i2] = trueAsFloat;
                        }
                        else
                        {
                            resultDataVectors[dataVectorIndex].Data[i2] = falseAsFloat;
                            results[dataVectorIndex] = false;
                            combinedResultValue[0] = false;
                            combinedResults[0].Data[i2] = falseAsFloat;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Runs the comparison if needed and returns a single-element array holding true only when
        /// every compared point passed.
        /// </summary>
        public bool[] GetResult()
        {
            // CalculationTask.Wait runs right after Action, so this code relies on Action leaving
            // CalculationTask set.
            if (HasRun == false)
            {
                if (CalculationTask == null)
                {
                    Action();
                }
                CalculationTask.Wait();
            }
            // A later run assigns a new array to this field, so an array returned earlier keeps
            // its old value.
            return combinedResultValue;
        }

        /// <summary>
        /// Returns only the combined per-point curve, not the per-pair curves in resultDataVectors.
        /// </summary>
        public List<DataVector> GetWaveforms()
        {
            if (HasRun == false)
            {
                if (CalculationTask == null)
                {
                    Action();
                }
                CalculationTask.Wait();
            }
            // The list instance is replaced on each run in the same way.
            return combinedResults;
        }

        /// <summary>
        /// Rebuilds both provider lists on each call, so calling it again replaces the earlier
        /// inputs instead of adding to them.
        /// </summary>
        public override void SetInputs(ExecutableOperationData f2, List<ExecutableOperationData> fList)
        {
            DVP1 = new List<IWaveformProvider>();
            DVP2 = new List<IWaveformProvider>();
            // Port 0 feeds set 1 and port 1 feeds set 2; inputs on any other port are ignored.
            for (int i = 0; i < f2.Inputs.Count; i++)
            {
                switch (f2.Inputs[i].OperationPortId)
                {
                    case 0:
                        // First throws when no operation has the input's guid. The as cast gives
                        // null for an operation that is not a waveform provider, and DoAction's
                        // catch then reports the error.
                        DVP1.Add(fList.Where(x => x.OperationGuid == f2.Inputs[i].OperationGuid)
                            .First().Operation as IWaveformProvider);
                        break;
                    case 1:
                        DVP2.Add(fList.Where(x => x.OperationGuid == f2.Inputs[i].OperationGuid)
                            .First().Operation as IWaveformProvider);
                        break;
                }
            }
        }

        /// <summary>
        /// No parameters are read, so the test is a plain &gt;= with no tolerance.
        /// </summary>
        public override void LoadParameters(Dictionary<string, string> parameters) { }
    }
}

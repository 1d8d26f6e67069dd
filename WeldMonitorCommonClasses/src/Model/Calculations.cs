/*
 * Reduces a run of samples for display: FillMaxData keeps peaks and FillMinData keeps troughs.
 * Both pair each sample in the range with its index and sort those pairs so the most extreme comes
 * first. Each pair then claims a window of segmentSize positions either side and writes its value
 * there, after trimming the window against spans already written. Written spans are kept in a list
 * sorted by start, and touching spans are merged so later windows are trimmed against them. The
 * array overload of FillMaxData works on copies and hands back a new array.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WeldMonitorCommonClasses.Model
{
    public class Calculations
    {
        /// <summary>
        /// A sample value paired with its position in the original data, so sorting by value still
        /// records where each sample came from.
        /// </summary>
        class IndexedValue
        {
            public float Value;
            public int Index;
        }

        /// <summary>
        /// A span of output positions already written, with startIndex inclusive and endIndex
        /// exclusive.
        /// </summary>
        class Sequence
        {
            public int startIndex;
            public int endIndex;
        }

        /// <summary>
        /// Each point in the reduced version of the data represents the Max 
        /// value in the set of points. This function sets the reduced set.
        /// </summary>
        /// <param name="YValuesOrig">The original data set</param>
        /// <param name="YValues">The data set array</param>
        /// <param name="startPoint">The starting point in the reduced set</param>
        /// <param name="endPoint">The ending point in the reduced set</param>
        /// <param name="segmentSize">The size of each segment in the original dataset</param>
        private void FillMaxData(IList<float> YValuesOrig, IList<float> YValues, int startPoint, int endPoint, int segmentSize)
        {
            List<IndexedValue> datalist = new List<IndexedValue>();
            List<Sequence> vs = new List<Sequence>();
            for (int i = startPoint; i < endPoint; i++)
            {
                datalist.Add(new IndexedValue() { Value = YValuesOrig[i], Index = i });
            }

            // The sort runs on a thread-pool task, but Wait blocks the caller at once, so filling
            // starts only after sorting is done. An exception from the sort comes out of Wait
            // wrapped in an AggregateException.
            var task = Task.Factory.StartNew(() =>            
            {
                datalist.Sort(MaxCompare);
            });

            task.Wait();

            // Counts writes; once it reaches the number of points in range, the next pass returns.
            int fillcount = 0;
            
            // Example with samples 1,5,2,8,3,4 at indices 0 to 5, range 0 to 6, segmentSize 1: 8
            // at index 3 writes positions 2 and 3. 5 at index 1 has window [0,2); its end touches
            // span [2,4), so it writes 0 and 1 and the spans merge to [0,4). 4 at index 5 has its
            // start moved to 4 and writes 4 and 5. Six writes match six points, and the result is
            // 5,5,8,8,4,4.
            for (int di = 0; di < datalist.Count; di++)
            {
                if (fillcount >= datalist.Count)
                    return;
                var dt = datalist[di];
                // The window runs from Index - segmentSize up to, but not including, Index +
                // segmentSize, clamped to the range. A segmentSize of 0 gives an empty window, so
                // nothing is written.
                int startfill = dt.Index - segmentSize;
                if (startfill < startPoint) startfill = startPoint;
                int endfill = dt.Index + segmentSize;
                if (endfill > endPoint) endfill = endPoint;
                // A start inside a written span moves to that span's end, and an end inside a span
                // moves to its start. Spans are sorted by start, so the scan stops at the first
                // span beginning after the window's end, or once the window is empty.
                for (int vsi = 0; vsi < vs.Count; vsi++)
                {
                    if (startfill >= vs[vsi].startIndex)
                    {
                        if (startfill <= vs[vsi].endIndex)
                        {
                            startfill = vs[vsi].endIndex;
                        }
                    }
                    if (endfill >= vs[vsi].startIndex)
                    {
                        if (endfill <= vs[vsi].endIndex)
                        {
                            endfill = vs[vsi].startIndex;
                        }
                    }
                    if (endfill <= startfill)
                        break;
                    if (endfill < vs[vsi].startIndex)
                        break;
                }
                if (endfill <= startfill)
                    continue;
                for (int j = startfill; j < endfill; j++)
                {
                    YValues[j] = dt.Value;
                    fillcount++;
                }
                // Re-sorting and joining keeps the list ordered for the next trim; a span that
                // begins exactly where the previous one ends is folded into it, so [0,2) and [2,4)
                // become [0,4).
                vs.Add(new Sequence() { startIndex = startfill, endIndex = endfill });
                vs.Sort(delegate (Sequence s1, Sequence s2)
                {
                    if (s1 == null && s2 == null) return 0;
                    else if (s1 == null) return -1;
                    else if (s2 == null) return 1;
                    else return s1.startIndex.CompareTo(s2.startIndex);
                });
                int count = vs.Count;
                for (int i = 0; i < count; i++)
                {
                    if (i < vs.Count - 1)
                    {
                        if (vs[i + 1].startIndex == vs[i].endIndex)
                        {
                            vs[i + 1].startIndex = vs[i].startIndex;
                            vs.RemoveAt(i);
                        }
                    }
                    else
                      break;
                }
            }
        }

        /// <summary>
        /// Both arrays are copied into lists, so the passed yValues array is never written; on
        /// return the ref argument points to a new array with the result. startPoint and endPoint
        /// must lie within both arrays.
        /// </summary>
        public void FillMaxData(float[] yValuesOrig,ref float[] yValues, int startPoint, int endPoint, int segmentSize)
        {
            List<float> yvalorig = new List<float>(yValuesOrig);
            List<float> yval = new List<float>(yValues);
            FillMaxData(yvalorig, yval, startPoint, endPoint, segmentSize);
            yValues = yval.ToArray();
        }


        /// <summary>
        /// Sorts from largest to smallest value, with null entries first. float.CompareTo ranks NaN
        /// below every number, so NaN samples come last.
        /// </summary>
        private int MaxCompare(IndexedValue d1, IndexedValue d2)
        {
            int retvalue;
            try
            {
                if (d1 == null && d2 == null)
                {
                    retvalue = 0;
                }
                else if (d1 == null)
                {
                    retvalue = -1;
                }
                else if (d2 == null)
                {
                    retvalue = 1;
                }
                else
                {
                    retvalue = d2.Value.CompareTo(d1.Value);
                }
            }
            catch (Exception)
            {
                retvalue = 0;
            }
            return retvalue;

        }

        /// <summary>
        /// Each point in the reduced version of the data represents the Min 
        /// value in the set of points. This function sets the reduced set.
        /// </summary>
        /// <param name="YValuesOrig">The original data set</param>
        /// <param name="YValues">The data set array</param>
        /// <param name="startPoint">The starting point in the reduced set</param>
        /// <param name="endPoint">The ending point in the reduced set</param>
        /// <param name="segmentSize">The size of each segment in the original dataset</param>
        public void FillMinData(IList<float> YValuesOrig, IList<float> YValues, int startPoint, int endPoint, int segmentSize)
        {
            // Same steps as FillMaxData with the sort reversed, so the smallest sample claims its
            // window first. It writes straight into the caller's YValues list.
            List<IndexedValue> datalist = new List<IndexedValue>();
            List<Sequence> vs = new List<Sequence>();
            for (int i = startPoint; i < endPoint; i++)
            {
                datalist.Add(new IndexedValue() { Value = YValuesOrig[i], Index = i });
            }

            var task = Task.Factory.StartNew(() =>
            {
                datalist.Sort(MinCompare);
            });

            task.Wait();

            int fillcount = 0;

            for (int di = 0; di < datalist.Count; di++)
            {
                if (fillcount >= datalist.Count)
                    return;
                var dt = datalist[di];
                int startfill = dt.Index - segmentSize;
                if (startfill < startPoint) startfill = startPoint;
                int endfill = dt.Index + segmentSize;
                if (endfill > endPoint) endfill = endPoint;
                for (int vsi = 0; vsi < vs.Count; vsi++)
                {
                    if (startfill >= vs[vsi].startIndex)
                    {
                        if (startfill <= vs[vsi].endIndex)
                        {
                            startfill = vs[vsi].endIndex;
                        }
                    }
                    if (endfill >= vs[vsi].startIndex)
                    {
                        if (endfill <= vs[vsi].endIndex)
                        {
                            endfill = vs[vsi].startIndex;
                        }
                    }
                    if (endfill <= startfill)
                        break;
                    if (endfill < vs[vsi].startIndex)
                        break;
                }
                if (endfill <= startfill)
                    continue;
                for (int j = startfill; j < endfill; j++)
                {
                    YValues[j] = dt.Value;
                    fillcount++;
                }
                vs.Add(new Sequence() { startIndex = startfill, endIndex = endfill });
                vs.Sort(delegate (Sequence s1, Sequence s2)
                {
                    if (s1 == null && s2 == null) return 0;
                    else if (s1 == null) return -1;
                    else if (s2 == null) return 1;
                    else return s1.startIndex.CompareTo(s2.startIndex);
                });
                int count = vs.Count;
                
                for (int i = 0; i < count; i++)
                {
                    if (i < vs.Count - 1)
                    {
                        if (vs[i + 1].startIndex == vs[i].endIndex)
                        {
                            vs[i + 1].startIndex = vs[i].startIndex;
                            vs.RemoveAt(i);
                        }
                    }
                    else
                        break;
                }
            }
        }

        /// <summary>
        /// Sorts from smallest to largest with nulls first. Because float.CompareTo ranks NaN
        /// lowest, NaN samples come ahead of all numbers and claim their windows first.
        /// </summary>
        private int MinCompare(IndexedValue d1, IndexedValue d2)
        {
            int retvalue;
            try
            {
                if (d1 == null && d2 == null)
                {
                    retvalue = 0;
                }
                else if (d1 == null)
                {
                    retvalue = -1;
                }
                else if (d2 == null)
                {
                    retvalue = 1;
                }
                else
                {
                    retvalue = d1.Value.CompareTo(d2.Value);
                }
            }
            catch (Exception)
            {
                retvalue = 0;
            }

            return retvalue;

        }

    }
}

/*
 * Builds upper and lower limit curves from a set of traces that share one index layout. The Find
 * methods start from a clone of the first trace and take, at each index, the largest or smallest Y
 * across all traces, optionally widened over neighbouring indices. The v2 methods do the widening
 * with a running window extreme. The v3 methods hand the combined curve to FillMaxData or
 * FillMinData, which visit samples in value order and spread each one over nearby indices not yet
 * filled. The Use methods then alter an existing limit in place: block extremes, fixed or
 * proportional offsets, or, for the upper limit, a shift perpendicular to a fitted line whose
 * lines are kept in FitLine and OrthoFitLine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SciChart.Charting.Model.DataSeries;
using NLog;
using System.IO;
using System.Collections;
using System.Windows.Media.Media3D;
using System.Windows;
using SciChart.Data.Model;
using System.Threading.Tasks;
using MathNet.Numerics;

namespace WeldMonitorAnalysis.Model
{
    // Calculations used for finding min/max
    public class Calculations
    {
        /// <summary>
        /// Pairs a sample value with its position, so the value can be sorted while the fill step
        /// still knows which index to write around.
        /// </summary>
        public class IndexedValue
        {
          public float Value;
          public int Index;
        }

        /// <summary>
        /// An index range already filled by FillMaxData or FillMinData; startIndex is inclusive and
        /// endIndex exclusive, matching the fill loop that writes ii from start to end - 1.
        /// </summary>
        public class Sequence
        {
            public int startIndex;
            public int endIndex;
        }
        //
        // FindMaxValues - This simple one simply looks at all the time traces and returns top line values
        //
        public void FindMaxValues(ref XyDataSeries<float, float> upperLimit, List<XyDataSeries<float, float>> filteredData)
        {
            // The caller's variable is replaced by a clone of the first trace, which fixes the X
            // values and the point count; every other trace must have at least that many points
            // because index i is read from each.
            upperLimit = filteredData[0].Clone() as XyDataSeries<float, float>;
            // Starts at trace 1 because trace 0 already seeds the result. Example: Y values
            // [1,4,2] and [3,0,5] give [3,4,5].
            for (int xx = 1; xx < filteredData.Count; xx++)
            {
                for (var i = 0; i < upperLimit.Count; i++)
                {
                    if (upperLimit.YValues[i] < filteredData[xx].YValues[i])
                    {
                        upperLimit.YValues[i] = filteredData[xx].YValues[i];
                    }
                }
            }
        }
        //
        // FindMaxValuesSlide - This looks at time traces and returns top line values.
        // This "slides" time seqs to attempt an alignment.  It should look at x number of
        // data points before and after
        //
        public void FindMaxValuesSlide(ref XyDataSeries<float, float> upperLimit, List<XyDataSeries<float, float>> filteredData, int slideRange)
        {
            upperLimit = filteredData[0].Clone() as XyDataSeries<float, float>;
            // Trace 0 is scanned here too, so its own shifted neighbours also enter the maximum.
            for (int xx = 0; xx < filteredData.Count; xx++)
            {
                for (var i = 0; i < upperLimit.Count; i++)
                {
                    // Each output index i takes the largest Y from i - slideRange to i +
                    // slideRange in any trace; the bounds test drops offsets before the start or
                    // past the end of that trace. With slideRange 1 and one trace [1,5,2], the
                    // result is [5,5,5].
                    for (var j = -slideRange; j <= slideRange; j++)
                    {
                        var ij = i + j;
                        if (ij >= 0 && ij < filteredData[xx].Count)
                        {
                            if (upperLimit.YValues[i] < filteredData[xx].YValues[ij])
                            {
                                upperLimit.YValues[i] = filteredData[xx].YValues[ij];
                            }
                        }
                    }
                }
            }
        }
        //
        // FindMaxValuesSlide2 - This looks at time traces and returns top line values.
        // This "slides" time seqs to attempt an alignment.  It should look at x number of
        // data points before and after
        //
        public void FindMaxValuesSlidev2(ref XyDataSeries<float, float> upperLimit, List<XyDataSeries<float, float>> filteredData, int slideRange)
        {
            XyDataSeries<float, float> tempData;

            // First pass: plain pointwise maximum of all traces, written into the clone of trace
            // 0.
            upperLimit = filteredData[0].Clone() as XyDataSeries<float, float>;
            for (int xx = 0; xx < upperLimit.Count; xx++)
            {
                for (int yy = 1; yy < filteredData.Count; yy++)
                {
                    if (upperLimit.YValues[xx] < filteredData[yy].YValues[xx])
                    {
                        upperLimit.YValues[xx] = filteredData[yy].YValues[xx];
                    }
                }
            }

            // tempData keeps the pointwise maxima unchanged, because the second pass overwrites
            // upperLimit at index i while a rescan still reads indices to the left of i.
            tempData = upperLimit.Clone() as XyDataSeries<float, float>;
            float tempFloat = tempData.YValues[0];
            int maxPos = 0;

            // jj is the left edge of the window for output index i (i - slideRange) and ij its
            // right edge (i + slideRange); tempFloat and maxPos hold the current window maximum
            // and where it sits.
            var jj = 0 - slideRange;
            var ij = slideRange;

            // need to prime the stack
            for (var i = 0; i <= slideRange && i < tempData.Count; i++)
            {
                // The >= lets a later equal value take over maxPos, so a tied maximum stays in the
                // window longer before a rescan is needed.
                if (tempData.YValues[i] >= tempFloat)
                {
                    tempFloat = tempData.YValues[i];
                    maxPos = i;
                }
            }

            upperLimit.YValues[0] = tempFloat;

            // Each step adds the point entering on the right and rescans only when the tracked
            // maximum drops off the left edge. Example, slideRange 2 and values [1,5,2,3,0,4]: the
            // output is [5,5,5,5,4,4]; at i = 4 the left edge passes index 1, so 2..5 is rescanned
            // and 4 is found.
            for (var i = 1; i < upperLimit.Count; i++)
            {
                ij++;

                if (ij < upperLimit.Count)
                {
                    if (tempData.YValues[ij] >= tempFloat)
                    {
                        tempFloat = tempData.YValues[ij];
                        maxPos = ij;
                    }
                }
                else
                {
                    // Past the end, ij is held at the last index so the rescan below stays in
                    // bounds; it is incremented and clamped again on each later step.
                    ij = upperLimit.Count - 1;
                }

                // jj stays negative for the first slideRange steps, so nothing can leave the
                // window until i exceeds slideRange.
                jj++;
                // the maximum has left the window, search the window again
                if (jj >= 0 && jj > maxPos)
                {
                    // Rescan from the new left edge to the right edge; the window holds at most 2
                    // * slideRange + 1 points.
                    tempFloat = tempData.YValues[jj];
                    maxPos = jj;
                    for (var k = jj; k <= ij; k++)
                    {
                        if (tempData.YValues[k] >= tempFloat)
                        {
                            tempFloat = tempData.YValues[k];
                            maxPos = k;
                        }
                    }
                }

                upperLimit.YValues[i] = tempFloat;
            }
        }


        //
        // FindMaxValuesSlide - This looks at time traces and returns top line values.
        // This "slides" time seqs to attempt an alignment.  It should look at x number of
        // data points before and after
        //
        public XyDataSeries<float, float> FindMaxValuesSlidev3(List<XyDataSeries<float, float>> filteredData, int segmentSize)
        {
            List<IndexedValue> datalist = new List<IndexedValue>();

            // Seeded with a clone of trace 0; the loops below start at trace 0 as well, which
            // compares it with itself and changes nothing.
            XyDataSeries<float, float> upperLimit = filteredData[0].Clone() as XyDataSeries<float, float>;
            int valuesCount = upperLimit.Count;
            // Below 25000 points a sequential loop is used; at or above that, Parallel.For splits
            // the indices across threads.
            if (valuesCount < 25000)
            {

                for (var i = 0; i < valuesCount; i++)
                {
                    for (int xx = 0; xx < filteredData.Count; xx++)
                    {
                        if (upperLimit.YValues[i] < filteredData[xx].YValues[i])
                        {
                            upperLimit.YValues[i] = filteredData[xx].YValues[i];
                        }
                    }
                }
            }
            else
            {
                // Each iteration reads and writes only index i2 of upperLimit and only reads the
                // traces, so no two iterations write the same element.
                Parallel.For(0, valuesCount, i2 => 
                    {
                        for (int xx = 0; xx < filteredData.Count; xx++) 
                            {
                                if (upperLimit.YValues[i2] < filteredData[xx].YValues[i2]) 
                                {
                                    upperLimit.YValues[i2] = filteredData[xx].YValues[i2]; 
                                } 
                            } 
                        return; 
                    }  
                    );

            }

            // saveUpper holds the pointwise maxima to be ranked, while FillMaxData writes the
            // widened result into upperLimit, which is the returned series.
            XyDataSeries<float, float> saveUpper = (XyDataSeries<float, float>)upperLimit.Clone();

            // The whole range 0..Count is processed; segmentSize sets how far each value reaches
            // on each side.
            FillMaxData(saveUpper.YValues, upperLimit.YValues, 0, upperLimit.Count, segmentSize);

            return upperLimit;
        }
        /// <summary>
        /// Visits points from largest to smallest value. Each one writes its value into the indices
        /// Index - segmentSize up to Index + segmentSize (end exclusive) that no larger value has
        /// claimed yet. The result is roughly a max over a window of 2 * segmentSize points. For
        /// example, with segmentSize 3 and the peak at index 10, indices 7 to 12 take the peak
        /// value. The next largest value at index 14 then fills only 13 to 16.
        /// </summary>
        public void FillMaxData(IList<float> YValuesOrig, IList<float> YValues, int startPoint, int endPoint, int segmentSize)
        {
            List<IndexedValue> datalist = new List<IndexedValue>();
            List<Sequence> seqlist = new List<Sequence>();

            // Each sample in [startPoint, endPoint) is copied together with its index, since
            // sorting alone would lose where the value came from.
            for (int xx = startPoint; xx < endPoint; xx++)
            {
                IndexedValue indexedValue = new IndexedValue();
                indexedValue.Value = YValuesOrig[xx];
                indexedValue.Index = xx;
                datalist.Add(indexedValue);
            }
            // The sort runs on a pool task and the caller blocks on Wait until it ends, so
            // datalist is fully ordered, largest first, before any fill starts.
            Task.Factory.StartNew(() => { datalist.Sort(MaxCompare); }).Wait();

            var first = datalist[0].Value;
            var middle = datalist[datalist.Count / 2].Value;
            var last = datalist[datalist.Count - 1].Value;

            // fillCounter counts element writes to YValues.
            int fillCounter = 0;

            for (int xx = 0; xx < datalist.Count; xx++)
            {
                // Once the number of writes reaches the number of samples in the range, the
                // remaining smaller values are not visited.
                if (fillCounter >= datalist.Count)
                {
                    break;
                }
                IndexedValue firstValue = datalist[xx];

                // The candidate window is clipped to the range on both sides before it is checked
                // against filled ranges.
                var iStart = firstValue.Index - segmentSize;
                if (iStart < startPoint)
                {
                    iStart = startPoint;
                }

                var iEnd = firstValue.Index + segmentSize;
                if (iEnd > endPoint)
                {
                    iEnd = endPoint;
                }

                // Shrinks the candidate against filled ranges in startIndex order: a start inside
                // a range moves to its end, an end inside one moves to its start. Both tests
                // include endIndex, so a candidate that only touches a range is unchanged. The
                // loop stops when the candidate is empty or ends before the current range starts,
                // as every later range starts further right.
                for (int xxx = 0; xxx < seqlist.Count; xxx++)
                {
                    // if the data is already filled, use the next quickly
                    if (iStart >= seqlist[xxx].startIndex && iStart <= seqlist[xxx].endIndex)
                    {
                        iStart = seqlist[xxx].endIndex;   // inc my start point
                    }
                    // if if the next data is already filled, use it quickly
                    if (iEnd >= seqlist[xxx].startIndex && iEnd <= seqlist[xxx].endIndex)
                    {
                        iEnd = seqlist[xxx].startIndex;   // inc my end point
                    }
                    // the segment is se inside another one
                    if (iEnd <= iStart || iEnd < seqlist[xxx].startIndex)
                    {
                        break;
                    }

                }

                // that guarantee the do not exceed enclosing segments
                if (iEnd > iStart)
                {
                    // Example, segmentSize 3 with [7,13) filled: a value at index 9 starts as 6 to
                    // 12, its end moves to 7, and only index 6 is written.
                    for (var ii = iStart; ii < iEnd; ii++)
                    {
                        YValues[ii] = firstValue.Value;
                        fillCounter++;
                    }
                    // save this sequence, sort and delete redundant segments
                    Sequence sequence = new Sequence();
                    sequence.startIndex = iStart;
                    sequence.endIndex = iEnd;

                    // The new range is added and the list resorted by startIndex, nulls first, so
                    // the shrinking loop above can rely on start order.
                    seqlist.Add(sequence);

                    // sort by startIndex
                    seqlist.Sort(delegate (Sequence s1, Sequence s2) { if (s1 != null || s2 != null) { if (s1 != null) { if (s2 != null) { return s1.startIndex.CompareTo(s2.startIndex); } else { return 1; } } else { return -1; } } else { return 0; } });

                    // Merges a range into the next when they touch, keeping the list short.
                    // sequenceCount is taken before merging, so the ccc < seqlist.Count - 1 test
                    // is what ends the loop once removals shrink the list.
                    int sequenceCount = seqlist.Count;
                    for (int ccc = 0; ccc < sequenceCount; ccc++)
                    {
                        if (ccc < seqlist.Count - 1)
                        {
                            if (seqlist[ccc + 1].startIndex == seqlist[ccc].endIndex)
                            {
                                // For [7,13) and [13,17) this leaves one range [7,17).
                                seqlist[ccc + 1].startIndex = seqlist[ccc].startIndex;
                                seqlist.RemoveAt(ccc);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Orders IndexedValue items by Value from largest to smallest, with null items first.
        /// float.CompareTo ranks NaN below every number, so NaN samples sort last here.
        /// </summary>
        public int MaxCompare(IndexedValue d1, IndexedValue d2)
        {
            try
            {
                if (d1 == null && d2 == null)
                {
                    return 0;
                }
                else if (d1 == null)
                {
                    return -1;
                }
                else if (d2 == null)
                {
                    return 1;
                }
                else
                {
                    // The arguments are swapped relative to an ascending compare, which gives the
                    // descending order.
                    return d2.Value.CompareTo(d1.Value);
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }


        //
        // UseSegments - No concept of time base so just step though data
        //
        public void UseSegments(ref XyDataSeries<float, float> upperLimit, int segmentSize)
        {
            // xx is the write position; it advances segmentSize per block, so it equals i at the
            // start of each block and the block is overwritten in place.
            int xx = 0;     // move the data

            // Full blocks run only while at least one point follows them: with Count 10 and
            // segmentSize 5 only 0..4 runs here and 5..9 is the remainder; with Count 12, 0..4 and
            // 5..9 run and 10..11 is the remainder. Each block becomes its own maximum.
            for (var i = 0; i < upperLimit.Count - segmentSize; i += segmentSize)
            {
                float maxValue = upperLimit.YValues[i];

                for (var j = i + 1; j < (i + segmentSize); j++)
                {
                    if (maxValue < upperLimit.YValues[j])
                    {
                        maxValue = upperLimit.YValues[j];
                    }
                }
                for (var j = i; j < (i + segmentSize); j++)
                {
                    upperLimit.YValues[xx++] = maxValue;
                }
            }
            // fill the remainder
            if (xx < upperLimit.Count)
            {
                // The tail from xx to the end, however short, is set to its own maximum.
                float maxValue = upperLimit.YValues[xx];

                for (var j = xx; j < upperLimit.Count; j++)
                {
                    if (maxValue < upperLimit.YValues[j])
                    {
                        maxValue = upperLimit.YValues[j];
                    }
                }
                // j and xx advance together, so every index from the old xx to Count - 1 is
                // written once.
                for (var j = xx; j < upperLimit.Count; j++)
                    upperLimit.YValues[xx++] = maxValue;

            }
        }
        /// <summary>
        /// Raises each Y by its magnitude times fraction and then by offset; a fraction or offset
        /// of zero or less is skipped. Example: y = -10, fraction 0.1 and offset 2 give -10 + 1 + 2
        /// = -7, so the limit moves up whatever the sign of y.
        /// </summary>
        public void UseOffsetFraction(ref XyDataSeries<float, float> upperLimit, double offset, double fraction)
        {
            for (var i = 0; i < upperLimit.Count; i++)
            {
                if (fraction > 0.0)
                {
                    upperLimit.YValues[i] += (Convert.ToSingle(Math.Abs(upperLimit.YValues[i] * fraction)));
                }
                if (offset > 0.0)
                {
                    upperLimit.YValues[i] += Convert.ToSingle(offset);
                }
            }
        }
        /// <summary>
        /// Adds offset to every Y; an offset of zero or less leaves the series unchanged.
        /// </summary>
        public void UseOffset(ref XyDataSeries<float, float> upperLimit, double offset)
        {
            for (var i = 0; i < upperLimit.Count; i++)
            {
                if (offset > 0.0)
                {
                    upperLimit.YValues[i] += Convert.ToSingle(offset);
                }
            }
        }


        //
        // UseOrthogonalOffset - Fits a line to each block of fitSize points and moves the block
        // by offset orthogonal to that line
        //
        public void UseOrthogonalOffset(ref XyDataSeries<float, float> upperLimit, double offset, int fitSize)
        {
            // Blocks run only while more points follow, so the last block, full or partial, keeps
            // its values; with Count 10 and fitSize 5 only points 0..4 change. If Count is at most
            // fitSize nothing changes and FitLine and OrthoFitLine keep their earlier values.
            for (var i = 0; i < upperLimit.Count - fitSize; i += fitSize)
            {
                // The block's X and Y are copied into double arrays for the line fit.
                double[] xFit = new double[fitSize];
                double[] yFit = new double[fitSize];
                int k = 0;
                for (var j = i; j < (i + fitSize); j++)
                {
                    xFit[k] = upperLimit.XValues[j];
                    yFit[k] = upperLimit.YValues[j];
                    k++;
                }

                double x1 = 0.0, y1 = 0.0, b = 0.0, m = 0.0, ob = 0.0, om = 0.0;
                // LSF returns the fitted intercept b and slope m, the perpendicular line through
                // the block's middle sample (ob, om), and the shifted point (x1, y1).
                LSF(xFit, yFit,ref b, ref m, offset,ref x1,ref y1,ref ob, ref om);
                // Only the first block's lines are kept: FitLine and OrthoFitLine are cloned from
                // upperLimit before any block is moved, and each line is evaluated at those X
                // values.
                if (i == 0)
                {
                    FitLine = upperLimit.Clone() as XyDataSeries<float, float>;
                    for (var j = 0; j < upperLimit.Count; j++)
                    {
                        FitLine.YValues[j] = Convert.ToSingle((m * FitLine.XValues[j]) + b);
                    }

                    OrthoFitLine = upperLimit.Clone() as XyDataSeries<float, float>;
                    for (var j = 0; j < upperLimit.Count; j++)
                    {
                        OrthoFitLine.YValues[j] = Convert.ToSingle((om * OrthoFitLine.XValues[j]) + ob);
                    }
                }
                // Every point in the block is moved to the same shifted point, so the block
                // collapses to one X and one Y.
                for (var j = i; j < (i + fitSize); j++)
                {
                    upperLimit.XValues[j] = Convert.ToSingle(x1);
                    upperLimit.YValues[j] = Convert.ToSingle(y1);
                }
            }
        }

        /// <summary>
        /// Fits a least-squares line y = b + m x with Math.NET Fit.Line, then moves from the middle
        /// sample (x[n/2], y[n/2]) along the perpendicular to the fit. Example: m = 1, middle
        /// sample (2, 2), offset 1 give om = -1, ob = 4, angle -45 degrees, y1 = 2.7071 and x1 =
        /// 1.2929, a point 1 away on the perpendicular.
        /// </summary>
        public void LSF(double[] x, double[] y,ref double b, ref double m, double offset,
                                            ref double x1, ref double y1, ref double ob, ref double om)
        {
            // find the middle point of x and calculate a orthoganal..
            var tt = MathNet.Numerics.Fit.Line(x, y);
            // Fit.Line returns the intercept first and the slope second.
            b = tt.Item1;
            m = tt.Item2;

            // The perpendicular has slope -1/m, and its intercept is chosen so the line passes
            // through the middle sample.
            ob = y[y.Length / 2] + (1.0 / m) * x[x.Length / 2];
            om = -(1.0 / m);
            double ang = Math.Atan(om);

            // For a finite nonzero slope the cosine of an arctangent is positive, so a positive
            // offset always puts y1 above the middle sample.
            y1 = y[y.Length / 2] + offset * Math.Cos(ang);
            // x1 keeps (x1, y1) on the perpendicular: a rise of dy along slope -1/m needs a run of
            // -m * dy.
            x1 = x[x.Length / 2] - m * (y1 - y[y.Length / 2]);
        }


        //
        // FindMinValues - This simple one simply looks at all the time traces and returns lower line values
        //
        public void FindMinValues(ref XyDataSeries<float, float> lowerLimit, List<XyDataSeries<float, float>> filteredData)
        {
            // Smallest Y per index across all traces; trace 0 seeds the result and the loop starts
            // at trace 1.
            lowerLimit = filteredData[0].Clone() as XyDataSeries<float, float>;
            for (int xx = 1; xx < filteredData.Count; xx++)
            {
                for (var i = 0; i < lowerLimit.Count; i++)
                {
                    if (lowerLimit.YValues[i] > filteredData[xx].YValues[i])
                    {
                        lowerLimit.YValues[i] = filteredData[xx].YValues[i];
                    }
                }
            }
        }
        //
        // FindMinValuesSlide - This looks at time traces and returns lower line values.
        // This "slides" time seqs to attempt an alignment.  It should look at x number of
        // data points before and after
        //
        public void FindMinValuesSlide(ref XyDataSeries<float, float> lowerLimit, List<XyDataSeries<float, float>> filteredData, int slideRange)
        {
            lowerLimit = filteredData[0].Clone() as XyDataSeries<float, float>;
            // This loop starts at trace 1, so trace 0 contributes only its unshifted value at each
            // index, while other traces are slid over the window.
            for (int xx = 1; xx < filteredData.Count; xx++)
            {
                for (var i = 0; i < lowerLimit.Count; i++)
                {
                    for (var j = -slideRange; j <= slideRange; j++)
                    {
                        var ij = i + j;
                        if (ij >= 0 && ij < filteredData[xx].Count)
                        {
                            if (lowerLimit.YValues[i] > filteredData[xx].YValues[ij])
                            {
                                lowerLimit.YValues[i] = filteredData[xx].YValues[ij];
                            }
                        }
                    }
                }
            }
        }
        //
        // FindMinValuesSlide2 - This looks at time traces and returns lower line values.
        // This "slides" time seqs to attempt an alignment.  It should look at x number of
        // data points before and after
        //
        public void FindMinValuesSlidev2(ref XyDataSeries<float, float> lowerLimit, List<XyDataSeries<float, float>> filteredData, int slideRange)
        {
            XyDataSeries<float, float> tempData;


            // First pass: plain pointwise minimum of all traces, written into the clone of trace
            // 0.
            lowerLimit = filteredData[0].Clone() as XyDataSeries<float, float>;
            for (int xx = 0; xx < lowerLimit.Count; xx++)
            {
                for (int yy = 1; yy < filteredData.Count; yy++)
                {
                    if (lowerLimit.YValues[xx] > filteredData[yy].YValues[xx])
                    {
                        lowerLimit.YValues[xx] = filteredData[yy].YValues[xx];
                    }
                }
            }

            // tempData keeps the pointwise minima, because the second pass overwrites lowerLimit
            // while rescans still read indices to the left of i.
            tempData = lowerLimit.Clone() as XyDataSeries<float, float>;
            float tempFloat = tempData.YValues[0];
            int minPos = 0;

            var jj = 0 - slideRange;
            var ij = slideRange;

            // need to prime the stack
            for (var i = 0; i <= slideRange && i < tempData.Count; i++)
            {
                // Strict < keeps the first of equal minima, so the window is rescanned as soon as
                // that earliest position leaves; an equal value further right is then found again.
                if (tempData.YValues[i] < tempFloat)
                {
                    tempFloat = tempData.YValues[i];
                    minPos = i;
                }
            }

            // The first output point holds only the minimum of points 0 to slideRange.
            lowerLimit.YValues[0] = tempFloat;

            for (var i = 1; i < lowerLimit.Count; i++)
            {
                ij++;

                // The right edge enters the window; once past the end it is held at the last
                // index.
                if (ij < lowerLimit.Count)
                {
                    if (tempData.YValues[ij] < tempFloat)
                    {
                        tempFloat = tempData.YValues[ij];
                        minPos = ij;
                    }
                }
                else
                {
                    ij = lowerLimit.Count - 1;
                }

                jj++;
                // the minimum has left the window, search the window again
                if (jj >= 0 && jj > minPos)
                {
                    // Rescan from the new left edge to the right edge for the new minimum.
                    tempFloat = tempData.YValues[jj];
                    minPos = jj;
                    for (var k = jj; k <= ij; k++)
                    {
                        if (tempData.YValues[k] < tempFloat)
                        {
                            tempFloat = tempData.YValues[k];
                            minPos = k;
                        }
                    }
                }

                lowerLimit.YValues[i] = tempFloat;
            }
        }
        //
        // FindMinValuesSlide - This looks at time traces and returns lower line values.
        // This "slides" time seqs to attempt an alignment.  It should look at x number of
        // data points before and after
        //
        public XyDataSeries<float, float> FindMinValuesSlidev3(List<XyDataSeries<float, float>> filteredData, int segmentSize)
        {
            List<IndexedValue> datalist = new List<IndexedValue>();

            // Seeded with a clone of trace 0; the loops start at trace 0 too, which changes
            // nothing for that trace.
            XyDataSeries<float, float> lowerLimit = filteredData[0].Clone() as XyDataSeries<float, float>;
            int valuesCount = lowerLimit.Count;
            // Same 25000-point switch to Parallel.For as the upper version; each iteration touches
            // only index i2 of lowerLimit.
            if (valuesCount < 25000)
            {

                for (var i = 0; i < valuesCount; i++)
                {
                    for (int xx = 0; xx < filteredData.Count; xx++)
                    {
                        if (lowerLimit.YValues[i] > filteredData[xx].YValues[i])
                        {
                            lowerLimit.YValues[i] = filteredData[xx].YValues[i];
                        }
                    }
                }
            }
            else
            {
                Parallel.For(0, valuesCount, i2 =>
                {
                    for (int xx = 0; xx < filteredData.Count; xx++)
                    {
                        if (lowerLimit.YValues[i2] > filteredData[xx].YValues[i2])
                        {
                            lowerLimit.YValues[i2] = filteredData[xx].YValues[i2];
                        }
                    }
                    return;
                }
                    );

            }

            // saveLower holds the pointwise minima to be ranked, while FillMinData writes the
            // widened result into lowerLimit, which is returned.
            XyDataSeries<float, float> saveLower = (XyDataSeries<float, float>)lowerLimit.Clone();

            FillMinData(saveLower.YValues, lowerLimit.YValues, 0, lowerLimit.Count, segmentSize);

            return lowerLimit;
        }
        /// <summary>
        /// Visits samples from smallest to largest, so each index takes the smallest value whose
        /// window reaches it first. Example, segmentSize 2 and values [5,1,4,3,2]: index 1 fills
        /// 0..2 with 1, then index 4 fills 3..4 with 2, giving [1,1,1,2,2], after which the write
        /// count reaches 5 and the loop stops.
        /// </summary>
        public void FillMinData(IList<float> YValuesOrig, IList<float> YValues, int startPoint, int endPoint, int segmentSize)
        {
            List<IndexedValue> datalist = new List<IndexedValue>();
            List<Sequence> seqlist = new List<Sequence>();

            for (int xx = startPoint; xx < endPoint; xx++)
            {
                IndexedValue indexedValue = new IndexedValue();
                indexedValue.Value = YValuesOrig[xx];
                indexedValue.Index = xx;
                datalist.Add(indexedValue);
            }
            // Sorted ascending with MinCompare; the caller waits for the pool task, so the order
            // is complete before filling.
            Task.Factory.StartNew(() => { datalist.Sort(MinCompare); }).Wait();

            var first = datalist[0].Value;
            var middle = datalist[datalist.Count / 2].Value;
            var last = datalist[datalist.Count - 1].Value;

            int fillCounter = 0;

            for (int xx = 0; xx < datalist.Count; xx++)
            {
                // Stops once the number of writes reaches the number of samples in the range.
                if (fillCounter >= datalist.Count)
                {
                    break;
                }
                IndexedValue firstValue = datalist[xx];

                var iStart = firstValue.Index - segmentSize;
                if (iStart < startPoint)
                {
                    iStart = startPoint;
                }

                var iEnd = firstValue.Index + segmentSize;
                if (iEnd > endPoint)
                {
                    iEnd = endPoint;
                }

                // Same shrinking against filled ranges as FillMaxData: starts move to a range's
                // end, ends move to a range's start.
                for (int xxx = 0; xxx < seqlist.Count; xxx++)
                {
                    // if the data is already filled, use the next quickly
                    if (iStart >= seqlist[xxx].startIndex && iStart <= seqlist[xxx].endIndex)
                    {
                        iStart = seqlist[xxx].endIndex;   // inc my start point
                    }
                    // if if the next data is already filled, use it quickly
                    if (iEnd >= seqlist[xxx].startIndex && iEnd <= seqlist[xxx].endIndex)
                    {
                        iEnd = seqlist[xxx].startIndex;   // inc my end point
                    }
                    // the segment is se inside another one
                    if (iEnd <= iStart || iEnd < seqlist[xxx].startIndex)
                    {
                        break;
                    }

                }

                // that guarantee the do not exceed enclosing segments
                if (iEnd > iStart)
                {
                    // Writes this sample's value into every index left in the candidate and counts
                    // each write.
                    for (var ii = iStart; ii < iEnd; ii++)
                    {
                        YValues[ii] = firstValue.Value;
                        fillCounter++;
                    }
                    // save this sequence, sort and delete redundant segments
                    Sequence sequence = new Sequence();
                    sequence.startIndex = iStart;
                    sequence.endIndex = iEnd;

                    seqlist.Add(sequence);

                    // sort by startIndex
                    seqlist.Sort(delegate (Sequence s1, Sequence s2) { if (s1 != null || s2 != null) { if (s1 != null) { if (s2 != null) { return s1.startIndex.CompareTo(s2.startIndex); } else { return 1; } } else { return -1; } } else { return 0; } });

                    // Touching neighbours are merged; the ccc < seqlist.Count - 1 test ends the
                    // loop once removals shrink the list.
                    int sequenceCount = seqlist.Count;
                    for (int ccc = 0; ccc < sequenceCount; ccc++)
                    {
                        if (ccc < seqlist.Count - 1)
                        {
                            if (seqlist[ccc + 1].startIndex == seqlist[ccc].endIndex)
                            {
                                seqlist[ccc + 1].startIndex = seqlist[ccc].startIndex;
                                seqlist.RemoveAt(ccc);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Orders by Value from smallest to largest with nulls first; float.CompareTo puts NaN
        /// before every number, so a NaN sample is visited first in FillMinData.
        /// </summary>
        public int MinCompare(IndexedValue d1, IndexedValue d2)
        {
            try
            {
                if (d1 == null && d2 == null)
                {
                    return 0;
                }
                else if (d1 == null)
                {
                    return -1;
                }
                else if (d2 == null)
                {
                    return 1;
                }
                else
                {
                    return d1.Value.CompareTo(d2.Value);
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }


        //
        // UseSegments - No concept of time base so just step though data
        //
        public void UseSegmentsLower(ref XyDataSeries<float, float> lowerLimit, int segmentSize)
        {
            // Same block walk as UseSegments, but each block takes its minimum; the blocks and the
            // remainder split the same way.
            int xx = 0;     // move the data

            for (var i = 0; i < lowerLimit.Count - segmentSize; i += segmentSize)
            {
                // The minimum is held as a double; each float converts to double exactly, so
                // Convert.ToSingle writes back the same float.
                double theFloat = lowerLimit.YValues[i];

                for (var j = i + 1; j < (i + segmentSize); j++)
                {
                    if (theFloat > lowerLimit.YValues[j])
                    {
                        theFloat = lowerLimit.YValues[j];
                    }
                }
                for (var j = i; j < (i + segmentSize); j++)
                {
                    lowerLimit.YValues[xx++] = Convert.ToSingle(theFloat);
                }
            }
            // fill the remainder
            if (xx < lowerLimit.Count)
            {
                // The tail from xx to the end, however short, is set to its own minimum.
                double theFloat = lowerLimit.YValues[xx];

                for (var j = xx; j < lowerLimit.Count; j++)
                {
                    if (theFloat > lowerLimit.YValues[j])
                    {
                        theFloat = lowerLimit.YValues[j];
                    }
                }
                for (var j = xx; j < lowerLimit.Count; j++)
                    lowerLimit.YValues[xx++] = Convert.ToSingle(theFloat);

            }
        }
        /// <summary>
        /// Lowers each Y by its magnitude times fraction and then by offset, each step only when
        /// that parameter is positive. Example: y = 10, fraction 0.1 and offset 2 give 10 - 1 - 2 =
        /// 7.
        /// </summary>
        public void UseOffsetFractionLower(ref XyDataSeries<float, float> lowerLimit, double offset, double fraction)
        {
            for (var i = 0; i < lowerLimit.Count; i++)
            {
                if (fraction > 0.0)
                {
                    lowerLimit.YValues[i] -= (Convert.ToSingle(Math.Abs(lowerLimit.YValues[i] * fraction)));
                }
                if (offset > 0.0)
                {
                    lowerLimit.YValues[i] -= Convert.ToSingle(offset);
                }
            }
        }
        /// <summary>
        /// Subtracts offset from every Y; an offset of zero or less leaves the series unchanged.
        /// </summary>
        public void UseOffsetLower(ref XyDataSeries<float, float> lowerLimit, double offset)
        {
            for (var i = 0; i < lowerLimit.Count; i++)
            {
                if (offset > 0.0)
                {
                    lowerLimit.YValues[i] -= Convert.ToSingle(offset);
                }
            }
        }

        /// <summary>
        /// Writes datalist as a CSV with an Index, Value header and one row per entry in list
        /// order; StreamWriter opened on a path replaces any existing file.
        /// </summary>
        public void Dump(List<IndexedValue> datalist)
        {
            using (var stream = new StreamWriter(@"C:\ProgramData\EVRARIA Photonics\WeldMonitor\datalist.csv"))
            {
                stream.WriteLine("Index, Value");
                foreach (IndexedValue d in datalist)
                {
                    stream.Write(d.Index.ToString() + ",");
                    stream.Write(d.Value.ToString());
                    stream.WriteLine();
                }
            }
        }
        /// <summary>
        /// Fitted line of the first block from the latest UseOrthogonalOffset call that had more
        /// than fitSize points; an empty series until then.
        /// </summary>
        public XyDataSeries<float, float> FitLine { get; set; } = new XyDataSeries<float, float>();
        /// <summary>
        /// Perpendicular through that block's middle sample, set in the same call as FitLine.
        /// </summary>
        public XyDataSeries<float, float> OrthoFitLine { get; set; } = new XyDataSeries<float, float>();
    }
}

/*
 * Keeps one process-wide stopwatch for rough timing.
 */
using System.Diagnostics;

namespace Operations.Model
{
    public static class DebugStopWatch
    {
        static Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// Stopping and resetting first makes ElapsedMilliseconds count from the latest Start.
        /// </summary>
        static public void Start()
        {
            stopwatch.Stop();
            stopwatch.Reset();
            stopwatch.Start();
        }

        static public long ElapsedMilliseconds()
        {
            return stopwatch.ElapsedMilliseconds;
        }
    }
}

/*
 * Classifies a file name as a binary or a delimited-text sample-set log by checking, without
 * regard to case, whether it ends with any extension in the matching static array. The arrays are
 * public and writable, so both checks follow whatever lists they hold at the moment of the call.
 */
using System;
using System.Linq;
using WeldMonitorCommonClasses;

namespace WeldMonitorCommonClasses
{
    /// <summary>
    /// Matches file names by extension. Matching is case-insensitive, as in SimultaneousSampleSetIO.
    /// </summary>
    public  class IdentifyFileType
    {
        /// <summary>
        /// Because .txt appears here, a .txt name counts as CSV as well as text.
        /// </summary>
        public static string[] WeldMonitorLogSampleSetExtensionsCSV = { ".txt", ".csv" };
        public static string[] WeldMonitorLogSampleSetExtensionsBinary = { ".sss" };
        public static string[] WeldMonitorLogSampleSetExtensionsText = { ".txt" };

        public static string[] WeldMonitorLogSampleSetExtensionsAll = { ".sss", ".txt", ".csv" };
        public static string[] WeldMonitorSupportedDataSetFileExtenstions = { ".dataset" };

        public static bool IsWeldMonitorLogSampleSetBinary(string filename)
        {
            bool rc = false;
            var culture = new System.Globalization.CultureInfo("en-US");
            int count_ = WeldMonitorLogSampleSetExtensionsBinary.Count();

            foreach (string extension in WeldMonitorLogSampleSetExtensionsBinary)
            {
                // EndsWith tests only the tail, so "run.SSS" matches while "run.sss.bak" does not;
                // a null filename throws NullReferenceException.
                rc = filename.EndsWith(extension, true, culture);
                if (rc)
                {
                    break;
                }
            }

            return rc;
        }


        public static bool IsWeldMonitorLogSampleSetCSV(string filename)
        {
            bool rc = false;
            var culture = new System.Globalization.CultureInfo("en-US");
            int count_ = WeldMonitorLogSampleSetExtensionsCSV.Count();

            foreach (string extension in WeldMonitorLogSampleSetExtensionsCSV)
            {
                rc = filename.EndsWith(extension, true, culture);
                if (rc)
                {
                    break;
                }
            }

            return rc;
        }
    }
}

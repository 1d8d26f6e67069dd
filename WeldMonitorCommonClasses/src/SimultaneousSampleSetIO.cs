/*
 * Routes a read of a simultaneous sample set to the binary deserializer or the text importer by
 * extension, and keeps the binary reader's last error in a static message. Both public read
 * methods dispatch the same way. Errors differ by route: the binary route catches exceptions into
 * ErrorMessage, while the text route lets Import's exceptions, such as the one for a null set,
 * reach the caller.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using WeldMonitorCommonClasses;
using System.Windows.Controls;

namespace WeldMonitorCommonClasses
{
    /// <summary>
    /// Chooses a reader from the file extension. The comparison ignores case, so ".SSS" or ".TXT" are
    /// accepted; any other extension matches neither branch and the methods return false.
    /// </summary>
    public class SimultaneousSampleSetIO
    {
        static string _errorMessage = "";
        public static string ErrorMessage { get { return _errorMessage; } }

        public static bool ReadSimultaneousSamplesSetFromFile(string filename, ref SimultaneousSamplesSet samplesSet)
        {
            bool rc = false;

            string extension = Path.GetExtension(filename);

            if (extension.Equals(".sss", StringComparison.OrdinalIgnoreCase))
            {
                rc = ReadSimultaneousSamplesSetFromBinaryFile(filename, ref samplesSet);
            } else if (extension.Equals(".txt", StringComparison.OrdinalIgnoreCase) || extension.Equals(".csv", StringComparison.OrdinalIgnoreCase))
            {
                rc = SimultaneousSampleSetTextFileIO.Import(filename, ref samplesSet);
            }

            return rc;
        }

        public static bool ReadSimultaneousSamplesSetFromTextFile(string filename, ref SimultaneousSamplesSet samplesSet)
        {
            bool rc = false;

            string extension = Path.GetExtension(filename);

            if (extension.Equals(".sss", StringComparison.OrdinalIgnoreCase))
            {
                rc = ReadSimultaneousSamplesSetFromBinaryFile(filename, ref samplesSet);
            }
            else if (extension.Equals(".txt", StringComparison.OrdinalIgnoreCase) || extension.Equals(".csv", StringComparison.OrdinalIgnoreCase))
            {
                rc = SimultaneousSampleSetTextFileIO.Import(filename, ref samplesSet);
            }

            return rc;
        }
        public static bool ReadSimultaneousSamplesSetFromBinaryFile(string filename, ref SimultaneousSamplesSet samplesSet)
        {
            bool rc = false;

            // A null set is replaced by a new one before the existence check, so the caller
            // receives that new object through ref even when the file is missing.
            if (samplesSet == null)
            {
                samplesSet = new SimultaneousSamplesSet();
            }

            if (!File.Exists(filename))
            {
                _errorMessage = "File not found.";
                return false;
            }

            try
            {
                byte[] bytes = File.ReadAllBytes(filename);
                rc = samplesSet.DeSerializeObject(bytes);

                // After DeSerializeObject returns, ErrorMessage mirrors the set's own message,
                // whatever the result.
                _errorMessage = samplesSet.ErrorMessage; 
            }
            catch (Exception ex)
            {
                rc = false;
                // Any exception, from reading or deserializing, becomes a false result with its
                // full text in ErrorMessage.
                _errorMessage = "ReadSimultaneousSamplesSetFromBinaryFile() exception thrown: " + ex.ToString();
            }

            return rc;
        }

    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace WeldMonitorCommonClasses
{
	public class FileUtilities
	{
		/// <summary>
		/// Returns a path in the temp directory built as prefix + unique name + "." + extension,
		/// e.g. ("log", "csv") gives "log" + the temp file's base name + ".csv".
		/// </summary>
		public static string GetTempFileName(string filePrefix,string fileExtension)
		{
			// Create a random temporary file to obtain a unique name, then delete
			// that file, keeping its name for the new temporary file name.
			string rndTmpFile = Path.GetTempFileName();
			string tempFileNameWithPath = Path.GetDirectoryName(rndTmpFile);
			string tempFilename = Path.GetFileNameWithoutExtension(rndTmpFile);
			// The placeholder is removed at once, so the returned name is unused here and only as
			// unique as the temp name was; the caller creates the file itself.
			File.Delete(rndTmpFile);

			// this will ensure the '.' between file the name and extension 
			int tmpExtentionIndex = fileExtension.IndexOf('.');
			if (tmpExtentionIndex >= 0)
				fileExtension = fileExtension.Remove(tmpExtentionIndex, 1);

			string tmpFile = filePrefix + tempFilename + "." + fileExtension;
			return Path.Combine(tempFileNameWithPath, tmpFile);
		}

        /// <summary>
        /// This method returns a file name for a temporary file, but instead of using
        /// a random file name as 'GetTempFileName()' does, this method is deterministic.  The
        /// file names here are created from 'filePrefix' + 'fileSuffix' + '.' + 'fileExtension'.
        /// The resulting file is still in the windows temp directory. 
        /// </summary>
        public static string GetTempFileNameNotRandom(string filePrefix, string fileSuffix, string fileExtension)
		{
			// GetTempFileName creates an empty file on each call; only its directory is used
			// here, and the file is deleted at once.
			string rndTmpFile = Path.GetTempFileName();
			string tempFilePath = Path.GetDirectoryName(rndTmpFile);
			File.Delete(rndTmpFile);

			// this will ensure the '.' between file the name and extension 
			int tmpExtentionIndex = fileExtension.IndexOf('.');
			if (tmpExtentionIndex >= 0)
				fileExtension = fileExtension.Remove(tmpExtentionIndex, 1);

			string tmpFile = filePrefix + fileSuffix + "." + fileExtension;
			return Path.Combine(tempFilePath, tmpFile);
		}

        /// <summary>
        /// Compares path roots with a case-sensitive comparison, so "C:\" and "c:\" count as
        /// different drives, and two relative paths (empty roots) count as the same.
        /// </summary>
        public static Boolean FilesAreOnSameDrive(string file0, string file1)
        {
            string file0Drive = Path.GetPathRoot(file0);
            string file1Drive = Path.GetPathRoot(file1);

            return file0Drive.Equals(file1Drive);

        }
    }
}

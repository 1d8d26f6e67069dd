/*
 * Keeps one process-wide queue of debug strings behind a single lock. Callers append with Add,
 * take the oldest entry with GetNext, empty the queue with Clear, or write every pending entry to
 * a timestamped text file with WriteFile.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace DebugLog
{
    public static class DebugLog
    {
        static private List<string> debugMessages = new List<string>();
        static private object lockObject = new object();

        public static void Add(string s1)
        {
            lock (lockObject)
            {
                debugMessages.Add(s1);
            }
        }

        public static string GetNext()
        {
            // An empty queue returns an empty string, which looks the same as an empty message.
            string s1 = "";
            lock (lockObject)
            {
                if (debugMessages.Count > 0)
                {
                    s1 = debugMessages[0];
                    debugMessages.RemoveAt(0);
                }
            }
            return s1;
        }

        public static void Clear()
        {
            lock (lockObject)
            {
                debugMessages = new List<string>();
            }
        }

        public static void WriteFile()
        {
            string strDirectory = @"c:\ProgramData\EVRARIA Photonics\WeldMonitor\";
            // The timestamp has one-second resolution, and StreamWriter overwrites any existing
            // file with the same name.
            string strFile = "DebugLog" + DateTime.Now.ToString("yyyyMMddHHmmss");
            using (StreamWriter sw = new StreamWriter(strDirectory + strFile + ".txt"))
            {
                // Entries are written but not removed, so they stay queued after the dump.
                lock (lockObject)
                {
                    for (int i = 0; i < debugMessages.Count; i++)
                    {
                        sw.WriteLine(debugMessages[i]);
                    }
                }
            }
        }
    }
}

/*
 * Holds process-wide status: static counters and flags, plus paired notification methods for
 * zero-conf polling, the device online check, data acquisition and data processing. Each
 * notification method raises its event synchronously on the calling thread, passing a fresh object
 * as sender and EventArgs.Empty. With no subscribers the call does nothing. Only the polling and
 * online-check pairs also update a running flag.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace DataAcquisitionLayer.Model
{
    public static class Instrumentation
    {
        /// <summary>
        /// One list shared by every user in the process; the class adds no locking around it.
        /// </summary>
        public static List<Thread> DataAcqThreadList { get; set; } = new List<Thread>();

        public static int WaitForReadThreadToComplete { get; set; } = 0;

        public static int StartDataAcquisitionIgnored { get; set; } = 0;
        public static int StartZeroConfPollingIgnored { get; set; } = 0;

        public static bool DeviceOnlineCheckRunning { get; set; } = false;

        public static bool ZeroConfPollingRunning { get; set; } = false;

        public static bool DeviceInfoSet { get; set; } = false;

        public static bool SftpClientConnected { get; set; } = false;

        #region ZeroConfPollingEvent

        public static event EventHandler RaiseZeroConfPollingStarted;

        /// <summary>
        /// The flag is set before the event fires, so handlers already see ZeroConfPollingRunning
        /// as true.
        /// </summary>
        public static void ZeroConfPollingStarted()
        {
            ZeroConfPollingRunning = true;
            RaiseZeroConfPollingStarted?.Invoke(new object(), EventArgs.Empty);
        }

        public static event EventHandler RaiseZeroConfPollingStopped;

        public static void ZeroConfPollingStopped()
        {
            ZeroConfPollingRunning = false;
            RaiseZeroConfPollingStopped?.Invoke(new object(), EventArgs.Empty);
        }

        #endregion
        #region DeviceOnlineCheckEvent

        public static event EventHandler RaiseDeviceOnlineCheckStarted;

        /// <summary>
        /// DeviceOnlineChecker calls this from its worker thread at the start of its loop, so
        /// handlers run on that thread.
        /// </summary>
        public static void DeviceOnlineCheckStarted()
        {
            DeviceOnlineCheckRunning = true;
            RaiseDeviceOnlineCheckStarted?.Invoke(new object(), EventArgs.Empty);
        }

        public static event EventHandler RaiseDeviceOnlineCheckStopped;

        public static void DeviceOnlineCheckStopped()
        {
            DeviceOnlineCheckRunning = false;
            RaiseDeviceOnlineCheckStopped?.Invoke(new object(), EventArgs.Empty);
        }

        #endregion
        #region DataAcquisitionEvent

        public static event EventHandler RaiseDataAcquisitionStarted;

        /// <summary>
        /// Raises the event only; no flag records whether acquisition is running.
        /// </summary>
        public static void DataAcquisitionStarted()
        {
            RaiseDataAcquisitionStarted?.Invoke(new object(), EventArgs.Empty);
        }

        public static event EventHandler RaiseDataAcquisitionStopped;

        public static void DataAcquisitionStopped()
        {
            RaiseDataAcquisitionStopped?.Invoke(new object(), EventArgs.Empty);
        }

        #endregion
        #region DataProcessingEvent

        public static event EventHandler RaiseDataProcessingStarted;

        public static void DataProcessingStarted()
        {
            RaiseDataProcessingStarted?.Invoke(new object(), EventArgs.Empty);
        }

        public static event EventHandler RaiseDataProcessingStopped;

        public static void DataProcessingStopped()
        {
            RaiseDataProcessingStopped?.Invoke(new object(), EventArgs.Empty);
        }

        #endregion
    }
}

/*
 * Polls the hardware interface's online check on a below-normal-priority background thread, about
 * once every DeviceOnlineCheckInterval milliseconds, until StopDeviceOnlineChecking sets
 * endThread. The worker sets ThreadRunning and reports its start and stop through Instrumentation.
 * StartDeviceOnlineChecking reads ThreadRunning to avoid starting a second thread, and if a stop
 * is pending it joins the old thread before starting a new one.
 */
using System.Threading;
using NLog;
using System;

namespace DataAcquisitionLayer.Model
{
    public class DeviceOnlineChecker
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public Thread CheckDeviceOnlineThread;

        private bool endThread = false;

        public bool ThreadRunning { get; set; } = false;

        public IHardwareInterface HardwareInterface { get; set; }

        private int DeviceOnlineCheckInterval { get; set; } = 1000;

        /// <summary>
        /// ThreadRunning is set by the worker itself, so it stays false until the new thread
        /// reaches its first line.
        /// </summary>
        public void StartDeviceOnlineChecking()
        {
            if (ThreadRunning)
            {
                if (endThread)
                {
                    CheckDeviceOnlineThread.Join();
                }
                else
                {
                    return;
                }
            }
            endThread = false;
            CheckDeviceOnlineThread = new Thread(new ThreadStart(DeviceOnlineCheck));
            CheckDeviceOnlineThread.Priority = ThreadPriority.BelowNormal;
            CheckDeviceOnlineThread.Start();
            logger.Info("Started check device online thread");
        }

        /// <summary>
        /// Only sets the flag and does not wait; the worker exits after its current check or when
        /// its sleep ends, up to one interval later.
        /// </summary>
        public void StopDeviceOnlineChecking()
        {
            endThread = true;
        }

        private void DeviceOnlineCheck()
        {
            Instrumentation.DeviceOnlineCheckStarted();
            ThreadRunning = true;
            while (true)
            {
                try
                {
                    // With no interface assigned, the loop still sleeps and keeps running.
                    if (HardwareInterface != null)
                    {
                        HardwareInterface.CheckIsOnline();
                    }
                    if (endThread)
                    {
                        break;
                    }
                    Thread.Sleep(DeviceOnlineCheckInterval);
                    if (endThread)
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from the check are swallowed and the loop continues; the sleep is
                    // skipped, so the next check follows at once.
                    string message = e.Message;
                    if (endThread)
                    {
                        break;
                    }
                }
            }
            ThreadRunning = false;
            Instrumentation.DeviceOnlineCheckStopped();
        }
    }
}

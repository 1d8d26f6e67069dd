/*
 * Connects a TCP client to the device's address and port, then reads raw bytes in a blocking loop,
 * appending each chunk to RingBuffer and setting ResetEvent so a thread waiting on it can drain
 * the buffer. DoReadData does not return until the loop ends, and another thread stops it by
 * setting EndReadDataThread, which is checked only between reads, so stopping can take up to one
 * read timeout. Read timeouts are counted, and each run of five in a row raises
 * DataAcquisitionTimeout. A closed connection or any other failure ends the loop and is reported
 * through ErrorHandler. Device, RingBuffer, ResetEvent and ErrorHandler must be set before the
 * call, and DataAcquisitionTimeout needs a subscriber because it is raised directly.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using WeldMonitorCommonClasses.Model;
using NLog;

namespace WeldMonitorDataAcquisition.Model.DataAcquisition
{
    class DataAcquisition
    {
        /// <summary>
        /// Callback type for ErrorHandler, which receives connect failures, read failures, and a
        /// bare Exception when the peer closes the stream.
        /// </summary>
        public delegate void ErrorHandling(Exception ex1);
        public event System.EventHandler DataAcquisitionTimeout;
        public ErrorHandling ErrorHandler { get; set; }
        static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        public Device Device { get; set; }
        /// <summary>
        /// This is cleared on entry to DoReadData, so a stop request set before the call is
        /// discarded.
        /// </summary>
        public bool EndReadDataThread { get; set; } = false;
        public RingBuffer RingBuffer { get; set; }
        /// <summary>
        /// Set after every completed read, on a timeout while RingBuffer still holds data, and when
        /// stopping.
        /// </summary>
        public AutoResetEvent ResetEvent { get; set; }
        private const int ReadTimeout = 1000;       //Starting with 500 caused a crash (1000 didn't seem to cause problems)
        /// <summary>
        /// With the 1000 ms timeout, five misses in a row means about five seconds without data.
        /// </summary>
        private const int MaximumConsecutiveReadTimeouts = 5;
        /// <summary>
        /// Each Read returns at most this many bytes, which are passed straight to RingBuffer.Add.
        /// </summary>
        private const int DataBufferSize = 240000;
        public void DoReadData()
        {
            try
            {
                EndReadDataThread = false;
                int noDataReadCount = 0;
                TcpClient tcpClient = new TcpClient();
                IPAddress localAddress = IPAddress.Parse(Device.IpAddressString);
                try
                {
                    tcpClient.Connect(localAddress, Convert.ToInt32(Device.IpPortString));
                }
                catch
                {
                    // The outer catch then logs the rethrown failure and hands it to ErrorHandler.
                    Device.IsOnline = false;
                    throw;
                }

                using (NetworkStream stream = tcpClient.GetStream())
                {
                    stream.Flush();
                    stream.ReadTimeout = ReadTimeout;
                    Byte[] buffer = new Byte[DataBufferSize];
                    while (true)
                    {
                        if (EndReadDataThread)
                        {
                            // Signals waiters once more on the way out.
                            ResetEvent.Set();
                            break;
                        }
                        int numReceived = 0;
                        try
                        {
                            //Blocking - will timeout if no data read in ReadTimeout msec (NetworkStream.ReadTimeout)
                            numReceived = stream.Read(buffer, 0, (int)DataBufferSize);
                            if (numReceived > 0)
                            {
                                RingBuffer.Add(buffer, Convert.ToUInt32(numReceived));
                            }
                            // Any completed read, even one of zero bytes, clears the timeout
                            // streak.
                            noDataReadCount = 0;
                        }
                        catch (Exception ex)
                        {
                            if (!tcpClient.Connected)
                            {
                                logger.Error("TCPClient not connected");
                            }
                            // A read timeout arrives as an exception wrapping a SocketException
                            // with TimedOut, and only that case is treated as a pause. Every other
                            // error falls through.
                            SocketException e = ex.InnerException as SocketException;
                            if (e != null)
                            {
                                if (e.SocketErrorCode == SocketError.TimedOut)
                                {
                                    if (RingBuffer.Available > 0)
                                    {
                                        //Double check that nothing was posted to the buffer while the
                                        //timeout was running
                                        ResetEvent.Set();
                                    }
                                    //No data read in ReadTimeout msec.
                                    noDataReadCount++;
                                    if (noDataReadCount >= MaximumConsecutiveReadTimeouts)
                                    {
                                        // Because the streak is reset here, the event fires again
                                        // after each further five timeouts, for example at about 5
                                        // s, 10 s and 15 s of silence.
                                        noDataReadCount = 0;
                                        DataAcquisitionTimeout(this, EventArgs.Empty);
                                    }
                                    continue;
                                }
                            }
                            ThreadAbortException e2 = ex as ThreadAbortException;
                            if (e2 != null)
                            {
                                break;  // Expected. Exit the thread.
                            }
                            // The exception is logged here, then rethrown to the outer catch,
                            // which logs it again and calls ErrorHandler.
                            logger.Info("Error in Data read thread.  Rethrowing");
                            logger.Error(ex);
                            throw;
                        }

                        ResetEvent.Set();
                        // Read returns 0 only when the remote side has closed the connection, so
                        // the loop reports a bare Exception and ends.
                        if (numReceived == 0)
                        {
                            logger.Info($"Unexpected 0 data bytes read");
                            ErrorHandler(new Exception());
                            break;
                        }
                    }
                }

                // Reached after a stop request or a zero-byte read.
                tcpClient.Close();
                logger.Info("tcpClient closed");
                logger.Info("Data collection stopped");
            }
            catch (Exception ex)
            {
                // Aborts are recognised by their message text and end silently, while every other
                // failure is logged and passed to ErrorHandler.
                if (ex.Message != "Thread was being aborted.")
                {
                    logger.Error("Error in data acquisition thread.");
                    logger.Error(ex);
                    ErrorHandler(ex);
                }
            }
        }
    }
}

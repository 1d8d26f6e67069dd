/*
 * Wraps one TCP endpoint given by IpAddress and Port. CheckIsOnline opens and closes a trial
 * connection to set IsOnline, and Connect keeps a connection and its stream open for Write.
 * StartReadData runs DoReadData on a background thread, which opens its own connection, hands
 * received bytes to RingBuffer and sets ResetEvent. All three share the tcpClient field, and
 * DoReadData refuses to run while that client is connected. RingBuffer and ResetEvent must be
 * assigned before StartReadData, and StopReadData only sets a flag that the read loop checks
 * between reads.
 */
using NLog;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DataAcquisitionLayer.Model
{
    internal class TcpIpInterface : ITcpIpInterface, IDisposable
    {
        /// <summary>
        /// Each of the three connecting methods disposes and replaces this client unless it is
        /// currently connected; in that case CheckIsOnline and Connect return early.
        /// </summary>
        TcpClient tcpClient = null;
        #pragma warning disable IDE0044
        /// <summary>
        /// Set only by Connect and used only by Write; DoReadData reads through its own local
        /// stream of the same name.
        /// </summary>
        NetworkStream networkStream = null;
        #pragma warning restore IDE0044

        /// <summary>
        /// Makes the port 3333 refusal message appear once per run of refusals. A successful check
        /// or a different socket error clears the flag.
        /// </summary>
        private bool wasControllerRejectingConnectionRequestsDetected = false;

        /// <summary>
        /// Bounds how long each Read blocks, so the read loop notices StopReadData within about a
        /// second even when no data arrives.
        /// </summary>
        const int ReadTimeout = 1000;   // in milliseconds
        /// <summary>
        /// After this many consecutive timeouts the counter only restarts from zero; nothing is
        /// reported.
        /// </summary>
        const int MaximumConsecutiveReadTimeouts = 5;
        /// <summary>
        /// Bytes requested per Read. Each chunk is handed to RingBuffer.FastAdd before the next
        /// Read overwrites the array.
        /// </summary>
        const int DataBufferSize = 240000;

        public IPAddress IpAddress { get; set; }
        public int Port { get; set; }
        public bool IsOnline { get; set; } = false;
        public bool IsConnected { get; set; } = false;

        public bool DataAcquisitionInProgress
        {
            get
            {
                // True from when the read thread begins running until StopReadData is called, even
                // if the thread is still finishing.
                return (ThreadRunning && (!endThread));
            }
        }

        /// <summary>
        /// Tests reachability with a trial connection that waits at most 4 seconds and is closed
        /// afterwards; IsOnline ends true only if that connect succeeded. If the current client is
        /// already connected, nothing changes, IsOnline included.
        /// </summary>
        public void CheckIsOnline()
        {
            if (tcpClient?.Client != null)
            {
                if (tcpClient.Connected)
                    return;
            }

            IsOnline = false;
            IsConnected = false;

            try
            {
                tcpClient?.Dispose();
                tcpClient = new TcpClient();

                var result = tcpClient.BeginConnect(IpAddress, Port, null, null);

                var success = result.AsyncWaitHandle;
                try
                {
                    if (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(4), false))
                    {
                        // A connect that completes just after the wait is ended here, but the
                        // attempt still counts as timed out. The TimeoutException reaches the
                        // outer catch, which only logs it.
                        if (result.IsCompleted)
                        {
                            tcpClient.EndConnect(result);
                        }
                        throw new TimeoutException();
                    }

                    if (tcpClient.Connected)
                    {
                        tcpClient.EndConnect(result);
                        IsOnline = true;

                        // Only port 3333 gets user-facing handling: a successful connect removes
                        // the displayed message box.
                        if (Port == 3333)
                        {
                            wasControllerRejectingConnectionRequestsDetected = false;
                            CriticalMessages.Model.CriticalUserMessageHandler.DeleteDisplayMessageBox();
                        }
                    }
                    else
                    {
                        if (Port == 3333)
                        {
                            // A 10061 error on port 3333 means the service exists but the controller
                            // application is rejecting connections, so a user error message is displayed
                            // here but future connect requests are still allowed.
                            var socket = tcpClient.Client;
                            // Reads the socket's pending error code (SO_ERROR).
                            var errorValue = socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error);
                            var errorCode = System.Convert.ToInt32(errorValue);
                            if (errorCode == 10061)
                            {
                                if (!wasControllerRejectingConnectionRequestsDetected)
                                {
                                    CriticalMessages.Model.CriticalUserMessageHandler.AddDisplayMessage("Controller was detected but controller is rejecting connection requests.  Reboot controller.");
                                    wasControllerRejectingConnectionRequestsDetected = true;
                                }
                            }
                            else
                            {
                                wasControllerRejectingConnectionRequestsDetected = false;
                            }
                        }
                    }
                }
                finally
                {
                    // Runs whether or not the connect worked, so this check does not leave a
                    // connection open.
                    success.Close();
                    tcpClient.Close();
                    tcpClient.Dispose();
                }
            }
            catch (Exception e)
            {
                logger.Error("Error connecting to " + IpAddress?.ToString() + ":" + Port.ToString());
                logger.Error(e);
                tcpClient.Dispose();
            }
        }

        /// <summary>
        /// Opens a lasting connection and keeps its stream for Write, returning at once if the
        /// client is already connected. Failures, including the 4-second timeout, are logged rather
        /// than thrown, and IsConnected stays false.
        /// </summary>
        public void Connect()
        {
            if ((tcpClient != null) && (tcpClient.Client != null))
            {
                if (tcpClient.Connected)
                {
                    return;
                }
            }

            try
            {
                try
                {
                    IsConnected = false;
                    tcpClient?.Dispose();
                    tcpClient = new TcpClient();

                    var result = tcpClient.BeginConnect(IpAddress, Port, null, null);

                    var success = result.AsyncWaitHandle;
                    try
                    {
                        if (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(4), false))
                        {
                            if (result.IsCompleted)
                            {
                                tcpClient.EndConnect(result);
                            }
                            tcpClient.Dispose();
                            IsOnline = false;
                            throw new TimeoutException();
                        }

                        if (tcpClient.Connected)
                        {
                            tcpClient.EndConnect(result);
                            networkStream = tcpClient.GetStream();
                            IsOnline = true;
                            IsConnected = true;
                        }
                    }
                    finally
                    {
                        success.Close();
                    }
                }
                catch (Exception e)
                {
                    // Rethrown so the outer catch logs it and disposes the client.
                    var message = e.Message;
                    throw;
                }
            }
            catch (Exception e)
            {
                logger.Error("Error connecting to " + IpAddress?.ToString() + ":" + Port.ToString());
                logger.Error(e);
                tcpClient.Dispose();
            }
        }

        /// <summary>
        /// Closes the stream opened by Connect and the client, but leaves IsOnline and both fields
        /// as they are.
        /// </summary>
        public void Disconnect()
        {
            if (networkStream != null)
            {
                networkStream.Close();
                networkStream.Dispose();
            }
            if (tcpClient != null)
            {
                tcpClient.Close();
                tcpClient.Dispose();
            }
            IsConnected = false;
        }

        /// <summary>
        /// Writes the whole array to the stream from Connect. Any error, including a call before
        /// Connect has set the stream, is logged and not rethrown.
        /// </summary>
        public void Write(byte[] bytes)
        {
            try
            {
                networkStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                logger.Error("Error writing to " + IpAddress?.ToString() + ":" + Port.ToString());
                logger.Error(e);
            }
        }

        public event EventHandler DataAcquisitionError;
        public RingBuffer RingBuffer { get; set; }

        static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        private bool ThreadRunning = false;
        private bool endThread = false;
        private bool threadStartInProgress = false;

        public AutoResetEvent ResetEvent { get; set; }
        private Thread dataReadThread = null;
        /// <summary>
        /// Starts DoReadData on a below-normal-priority thread. Calls made before that thread
        /// begins running are ignored, because threadStartInProgress is cleared only by the thread.
        /// If a thread has been told to stop, this call blocks on Join until it finishes. A thread
        /// still running normally makes the call a no-op.
        /// </summary>
        public void StartReadData()
        {
            if (threadStartInProgress)
            {
                Instrumentation.StartDataAcquisitionIgnored++;
                return;
            }
            
            if (ThreadRunning)
            {
                if (endThread)
                {
                    // the worker thread was signaled to end, so wait for it to finish
                    Instrumentation.WaitForReadThreadToComplete++;
                    dataReadThread.Join();
                }
                else
                {
                    Instrumentation.StartDataAcquisitionIgnored++;
                    // trying to start a thread while one is already running... just return
                    return;
                }
            }

            threadStartInProgress = true;
            endThread = false;
            dataReadThread = new Thread(DoReadData);
            dataReadThread.Priority = ThreadPriority.BelowNormal;
            dataReadThread.Start();

            Instrumentation.DataAcqThreadList.Add(dataReadThread);
        }

        /// <summary>
        /// Only sets the flag; DoReadData sees it at the top of its next pass, sets ResetEvent and
        /// leaves the loop.
        /// </summary>
        public void StopReadData()
        {
            endThread = true;
        }

        /// <summary>
        /// Read thread body. An exception other than a read timeout ends the loop and is logged.
        /// Unless it carries the thread-abort message, it also raises DataAcquisitionError.
        /// Afterwards the client is closed and ThreadRunning is cleared.
        /// </summary>
        public void DoReadData()
        {
            try
            {
                Instrumentation.DataAcquisitionStarted();
                ThreadRunning = true;
                threadStartInProgress = false;

                // Refuses to run while Connect or CheckIsOnline holds a connected client on this
                // instance; the exception goes to the catch below and raises DataAcquisitionError.
                if ((tcpClient != null) && (tcpClient.Client != null))
                {
                    if (tcpClient.Connected)
                    {
                        var thrownException = new Exception("TCP/IP port in use");
                        throw thrownException;
                    }
                }

                var timeoutCounter = 0;
                IsConnected = false;

                tcpClient?.Dispose();
                tcpClient = new TcpClient();

                var ipaddress = IpAddress;
                var connectStart = DateTime.Now;
                var connectEnd = DateTime.Now;

                try
                {
                    // A plain blocking connect without the 4-second limit used elsewhere; a
                    // failure clears IsOnline and is rethrown to the outer catch.
                    tcpClient.Connect(ipaddress, Convert.ToInt32(Port));
                    connectEnd = DateTime.Now;
                    var deltaTime = connectEnd - connectStart;

                    IsOnline = true;
                    IsConnected = true;
                }
                catch (Exception e)
                {
                    connectEnd = DateTime.Now;
                    var deltaTime = connectEnd - connectStart;

                    var message = e.Message;
                    logger.Error(e);

                    IsOnline = false;
                    throw;
                }

                // This local stream hides the networkStream field and is disposed when the loop
                // ends.
                using (NetworkStream networkStream = tcpClient.GetStream())
                {
                    networkStream.Flush();

                    networkStream.ReadTimeout = ReadTimeout;

                    byte[] rawData = new byte[DataBufferSize];

                    while (true)
                    {
                        // ResetEvent is set once more before leaving, so a thread waiting on it is
                        // released.
                        if (endThread)
                        {
                            ResetEvent.Set();
                            break;
                        }

                        int bytesRead = 0;
                        try
                        {
                            // Blocks up to ReadTimeout and returns what has arrived, at most
                            // DataBufferSize bytes.
                            bytesRead = networkStream.Read(rawData, 0, DataBufferSize);

                            if (bytesRead > 0)
                            {
                                RingBuffer.FastAdd(rawData, Convert.ToUInt32(bytesRead));
                            }
                            timeoutCounter = 0;
                        }
                        catch (Exception e)
                        {
                            // A read timeout arrives as an exception wrapping a SocketException
                            // with TimedOut; it is not treated as an error, and the loop
                            // continues.
                            if ((e.InnerException as SocketException) is SocketException se)
                            {
                                if (se.SocketErrorCode == SocketError.TimedOut)
                                {
                                    // Data already in RingBuffer is signalled again during a pause
                                    // in arrivals.
                                    if (RingBuffer.Available > 0)
                                    {
                                        ResetEvent.Set();
                                    }

                                    timeoutCounter += 1;
                                    // Example: with no data for about 5 seconds the counter goes 1
                                    // to 5, returns to 0 and counts again; any successful read
                                    // also resets it.
                                    if (timeoutCounter >= MaximumConsecutiveReadTimeouts)
                                    {
                                        // no error is reported here because the reads time out when
                                        // switching CW modes
                                        timeoutCounter = 0;
                                    }

                                    continue;
                                }
                            }

                            // A thread abort ends the loop quietly; any other exception is
                            // rethrown to the outer catch.
                            if ((e as ThreadAbortException) is ThreadAbortException)
                            {
                                break;
                            }

                            throw;
                        }

                        // Set after every read that did not time out, including the final
                        // zero-byte read.
                        ResetEvent.Set();

                        // A zero-byte read means the remote side closed the connection; this ends
                        // the thread without raising DataAcquisitionError.
                        if (bytesRead == 0)
                        {
                            break;
                        }
                    }
                }
                tcpClient.Close();
                IsConnected = false;
            }
            catch (Exception e)
            {
                logger.Error("Data acquisition thread for " + IpAddress?.ToString() + ":" + Port.ToString() + " exiting with exception");
                logger.Error(e);

                // Matches on message text to skip the error event for a thread abort.
                if (e.Message != "Thread was being aborted.")
                {
                    DataAcquisitionError?.Invoke(this, EventArgs.Empty);
                }
            }

            tcpClient.Close();
            tcpClient.Dispose();
            IsConnected = false;
            ThreadRunning = false;
            Instrumentation.DataAcquisitionStopped();
        }

        /// <summary>
        /// Sends one ICMP echo with a 32-byte payload and a 120 ms timeout. Returns true only on a
        /// Success reply; errors are logged and give false.
        /// </summary>
        public bool PingDevice()
        {
            bool results = false;
            try
            {
                Ping ping = new Ping();

                PingOptions options = new PingOptions();

                string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                byte[] buffer = Encoding.ASCII.GetBytes(data);

                int timeout = 120;
                PingReply reply = ping.Send(IpAddress, timeout, buffer, options);
                if (reply.Status == IPStatus.Success)
                {
                    results = true;
                }
                else
                {
                    results = false;
                }
            }
            catch (Exception e)
            {
                logger.Error("Error pinging " + IpAddress?.ToString());
                logger.Error(e);
                results = false;
            }
            return results;
        }

        #region IDisposable Support

        // Flag: Has Dispose already been called?
        bool disposed = false;

        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
            // Calls after the first do nothing.
            if (disposed)
                return;

            if (disposing)
            {
                networkStream?.Dispose();
                tcpClient?.Dispose();
            }

            disposed = true;
        }

        /// <summary>
        /// Empty; resources are released only through Dispose.
        /// </summary>
        ~TcpIpInterface()
        {
        }

        public void Dispose()
        {
            // Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}

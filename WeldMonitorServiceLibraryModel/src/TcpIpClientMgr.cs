/*
 * Runs a background thread that repeatedly connects out to a configured host and port, reads ASCII
 * text in which commands are separated by semicolons, runs each command through a CommandProcessor
 * and writes each result back on the same stream. When a connection fails or ends, it reconnects,
 * reporting the connection state through WeldMonitorState.TcpIpClientActiveText. Stop only sets a
 * flag that the thread checks after a failed connect, a read timeout or a disconnect.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using static WeldMonitorCommonClasses.Model.WeldMonitorStateStatic;

namespace WeldMonitorServiceLibrary.Model
{
    public class TcpIpClientMgr
    {
        private Thread connectionProcessorThread;

        private string clientAddress;

        private int clientPort;

        public void Start(string clientAddress1, int clientPort1)
        {
            this.clientAddress = clientAddress1;

            this.clientPort = clientPort1;

            // Reset so that a manager stopped earlier can be started again.
            closeConnection = false;

            connectionProcessorThread = new Thread(ConnectionProcessor);
            connectionProcessorThread.SetApartmentState(ApartmentState.STA);
            connectionProcessorThread.Start();
        }

        private bool closeConnection = false;

        public void ConnectionProcessor()
        {
            try
            {
                WeldMonitorState.TcpIpClientActiveText = "";

                while (true)
                {
                    TcpClient newClient = new TcpClient();

                    // Will block here until connected.
                    try
                    {
                        // On failure the loop retries at once with a new TcpClient until Stop has
                        // set the flag.
                        newClient.Connect(clientAddress, clientPort);
                        WeldMonitorState.TcpIpClientActiveText = "TCP/IP client connected";
                    }
                    catch
                    {
                        WeldMonitorState.TcpIpClientActiveText = "";
                        if (closeConnection) break;
                        continue;
                    }

                    NetworkStream stream = newClient.GetStream();
                    // The one-second timeout makes Read return periodically, giving the loop a
                    // chance to see the stop flag while the link is idle.
                    stream.ReadTimeout = 1000;

                    // One processor per connection; all of them forward to the same static
                    // CommonMethods.
                    CommandProcessor cmdProcessor = new CommandProcessor();

                    while (true)
                    {
                        try
                        {
                            byte[] bytes = new byte[1024];

                            int bytesReceived = stream.Read(bytes, 0, bytes.Length);

                            if (bytesReceived == 0)
                            {
                                break;
                            }

                            string weldMonitorCommands = Encoding.ASCII.GetString(bytes, 0, bytesReceived);

                            // For example, the text
                            // "StartOperationSequence;StopOperationSequence;" yields two commands
                            // plus an empty trailing entry that is skipped below.
                            var weldMonitorCommandsList = weldMonitorCommands.Split(';').ToList();

                            foreach (var weldMonitorCommand in weldMonitorCommandsList)
                            {
                                if (string.IsNullOrEmpty(weldMonitorCommand))
                                {
                                    continue;
                                }

                                string returnValue = cmdProcessor.ProcessCommand(weldMonitorCommand);

                                byte[] returnBytes = Encoding.ASCII.GetBytes(returnValue);

                                stream.Write(returnBytes, 0, returnBytes.Length);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only an exception whose inner SocketException reports TimedOut keeps
                            // the connection; every other error, and a zero-byte read, ends it.
                            var socketException = ex.InnerException as SocketException;

                            // Try again if operation timed out.
                            if (socketException != null)
                            {
                                if (socketException.SocketErrorCode == SocketError.TimedOut)
                                {
                                    if (closeConnection) break;
                                    continue;
                                }
                            }

                            break;
                        }
                    }

                    stream.Close();
                    newClient.Close();

                    // Cleared after each disconnect; the outer loop then reconnects unless
                    // stopping.
                    WeldMonitorState.TcpIpClientActiveText = "";

                    if (closeConnection) break;
                }
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
            }
        }

        public void Stop()
        {
            try
            {
                // The worker exits at its next check of this flag rather than immediately.
                closeConnection = true;

                WeldMonitorState.TcpIpClientActiveText = "";
            }
            catch { }
        }
    }
}

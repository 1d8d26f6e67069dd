/*
 * Listens on a TCP port on all interfaces and serves one client connection at a time on a
 * background thread: it reads ASCII text, splits it on semicolons, runs each command through a
 * CommandProcessor and writes each result back. After a client disconnects or a non-timeout read
 * error occurs, it closes that connection and waits for the next one. Stop sets a flag, stops the
 * listener and aborts the thread.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WeldMonitorServiceLibrary.Model
{
    public class TCPIPCommsMgr
    {
        private CommandProcessor cmdProcessor;

        private TcpListener server;

        private Thread listenThread;

        public void Start(int    tcpIpServerPort)
        {
            // Listening starts on the calling thread, so a bind failure such as a port already in
            // use throws to Services.Start instead of failing on the worker.
            server = new TcpListener(IPAddress.Any, tcpIpServerPort);

            server.Start();

            closeConnection = false;

            listenThread = new Thread(ConnectionProcessor);
            listenThread.SetApartmentState(ApartmentState.STA);
            listenThread.Start();
        }

        private bool closeConnection = false;

        public void ConnectionProcessor()
        {
            try
            {
                while (true)
                {
                    // Will block here until connection happens.
                    TcpClient client = server.AcceptTcpClient();

                    NetworkStream stream = client.GetStream();
                    // Reads time out every second; a timeout keeps the same client rather than
                    // ending it.
                    stream.ReadTimeout = 1000;

                    cmdProcessor = new CommandProcessor();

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

                            var weldMonitorCommandsList = weldMonitorCommands.Split(';').ToList();

                            foreach (var weldMonitorCommand in weldMonitorCommandsList)
                            {
                                if (string.IsNullOrEmpty(weldMonitorCommand))
                                {
                                    continue;
                                }

                                // Results are written back-to-back with no separator, in command
                                // order.
                                string returnValue = cmdProcessor.ProcessCommand(weldMonitorCommand);

                                byte[] returnBytes = Encoding.ASCII.GetBytes(returnValue);

                                stream.Write(returnBytes, 0, returnBytes.Length);
                            }
                        }
                        catch (Exception ex)
                        {
                            var socketException = ex.InnerException as SocketException;

                            // Try again if operation timed out.
                            if (socketException != null)
                            {
                                // A timeout here retries without checking the stop flag; ending
                                // the thread is left to Stop stopping the listener and aborting
                                // the thread.
                                if (socketException.SocketErrorCode == SocketError.TimedOut)
                                {
                                    continue;
                                }
                            }

                            break;
                        }
                    }

                    stream.Close();
                    client.Close();

                    // Checked only after a client disconnects; while the thread waits in
                    // AcceptTcpClient, server.Stop makes the accept throw and the outer handler
                    // ends the thread.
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
                closeConnection = true;

                server.Stop();

                listenThread.Abort();
            }
            catch { }
        }
    }
}

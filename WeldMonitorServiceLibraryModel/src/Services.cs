/*
 * Owns the three communication managers and starts or stops them according to enabled flags and
 * ports that callers set before calling Start or StartTcpIpClient. Both start methods first
 * publish CommonMethods into StaticCallbacks so that service instances created later forward to
 * it. Start failures are caught per channel and returned as messages rather than thrown, so one
 * failing channel does not prevent the others from starting.
 */
using CommonMethodsLibrary;
using System;
using System.Collections.Generic;
using WeldMonitorLibrary.Model;

namespace WeldMonitorServiceLibrary.Model
{
    public class Services
    {
        private WCFServiceMgr mgr;

        private TCPIPCommsMgr tcpCommsMgr;

        private TcpIpClientMgr tcpIpClientMgr;

        public int  WebServicePort          { get; set; }

        public bool WebServiceEnabled       { get; set; }

        public int  TcpIpServerPort         { get; set; }

        public bool TcpIpServerEnabled      { get; set; }

        public string TcpIpClientAddress    { get; set; }

        public int TcpIpClientPort          { get; set; }

        public bool TcpIpClientEnabled      { get; set; }

        public CommonMethods CommonMethods  { get; set; }

        public Services()
        {
            this.mgr = new WCFServiceMgr();

            this.tcpCommsMgr = new TCPIPCommsMgr();

            this.tcpIpClientMgr = new TcpIpClientMgr();
        }

        public List<string> Start()
        {
            // Must happen before any listener opens, since incoming requests reach CommonMethods
            // only through this static property.
            StaticCallbacks.CommonMethods = this.CommonMethods;

            var errMessages = new List<string>();

            // Start the WCF web service
            if (WebServiceEnabled)
            {
                try
                {
                    mgr.StartService(WebServicePort);
                }
                catch (Exception ex)
                {
                    // An exception with this HResult is reported as port access denied; any other
                    // failure passes its own message through.
                    if (ex.HResult == -2146233087)
                    {
                        errMessages.Add("Web service failed to start.  Access to port " + WebServicePort + " was denied.");
                    }
                    else
                    {
                        errMessages.Add("Web service failed to start.  " + ex.Message);
                    }
                }
            }

            // start the TCP/IP server to listen for command strings.
            if (TcpIpServerEnabled)
            {
                try
                {
                    tcpCommsMgr.Start(TcpIpServerPort);
                }
                catch (Exception ex)
                {
                    errMessages.Add("TCP/IP server failed to start.  " + ex.Message);
                }
            }

            // start the WCF web service
            try
            {
                // The status service always starts, on fixed port 41234, whether or not
                // WebServiceEnabled is set; WebServicePort is not used here.
                mgr.StartOnlineOfflineService(41234);
            }
            catch (Exception ex)
            {
                if (ex.HResult == -2146233087)
                {
                    errMessages.Add("Web service failed to start.  Access to port 41234 was denied.");
                }
                else
                {
                    errMessages.Add("Web service failed to start.  " + ex.Message);
                }
            }

            // An empty list means every enabled channel started.
            return errMessages;
        }

        public void Stop()
        {
            // All three are stopped regardless of which were enabled; each of these stop methods
            // swallows its own exceptions.
            mgr.StopService();

            tcpCommsMgr.Stop();

            mgr.StopOnlineOfflineService();
        }

        public List<string> StartTcpIpClient()
        {
            // The client is started separately from Start, so it publishes CommonMethods itself.
            StaticCallbacks.CommonMethods = this.CommonMethods;

            var errMessages = new List<string>();

            // open socket to read data.
            if (TcpIpClientEnabled)
            {
                try
                {
                    tcpIpClientMgr.Start(TcpIpClientAddress, TcpIpClientPort);
                }
                catch (Exception ex)
                {
                    errMessages.Add("TCP/IP client failed to connect.  " + ex.Message);
                }
            }

            return errMessages;
        }

        public void StopTcpIpClient()
        {
            tcpIpClientMgr.Stop();
        }
    }
}

/*
 * Hosts two WCF services, the weld-monitor operations and the online/offline status queries, each
 * in its own ServiceHost with HTTP metadata publishing enabled. Each start method builds a base
 * address from the given port, creates the host for its service type, adds the metadata behavior
 * and opens it; the stop methods close the matching host and ignore errors.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace WeldMonitorServiceLibrary.Model
{
    public class WCFServiceMgr
    {
        private ServiceHost weldMonitorServiceHost;

        private ServiceHost onlineOfflineServiceHost;

        public void StartService(int webServicePort)
        {
            // The port number goes into the base URI just before the /weldmonitor path.
            var baseAddress = new Uri("http://localHost:" + webServicePort.ToString() + "/weldmonitor");

            weldMonitorServiceHost = new ServiceHost(typeof(WeldMonitorService), baseAddress);

            // HttpGetEnabled lets clients fetch the service's WSDL with HTTP GET at the base
            // address.
            var metadataBehavior = new ServiceMetadataBehavior()
            {
                HttpGetEnabled = true
            };

            metadataBehavior.MetadataExporter.PolicyVersion
                            = PolicyVersion.Policy15;

            weldMonitorServiceHost.Description.Behaviors.Add(metadataBehavior);

            weldMonitorServiceHost.Open();
        }

        public void StopService()
        {
            try
            {
                // Swallows any error, including a null host when StartService was never called.
                weldMonitorServiceHost.Close();
            }
            catch { }
        }

        public void StartOnlineOfflineService(int webServicePort)
        {
            var baseAddress = new Uri("http://localHost:" + webServicePort.ToString() + "/weldmonitor");

            onlineOfflineServiceHost = new ServiceHost(typeof(DeviceOnlineOfflineService), baseAddress);

            var metadataBehavior = new ServiceMetadataBehavior()
            {
                HttpGetEnabled = true
            };

            metadataBehavior.MetadataExporter.PolicyVersion
                            = PolicyVersion.Policy15;

            onlineOfflineServiceHost.Description.Behaviors.Add(metadataBehavior);

            onlineOfflineServiceHost.Open();
        }

        public void StopOnlineOfflineService()
        {
            try
            {
                onlineOfflineServiceHost.Close();
            }
            catch { }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DataAcquisitionLayer.Model;

namespace WeldMonitor.Model
{
    /// <summary>
    /// The probe-definition editor's view of the device: the channels the controller reports, and
    /// the probe definition the editor wrote to ProbeDef.xml handed to the device layer, whose
    /// controller uploads it when acquisition starts.
    /// </summary>
    public class WeldMonitorHardwareInterface
    {
        private const string ProbeDefFile = @"C:\ProgramData\EVRARIA Photonics\WeldMonitor\ProbeDef.xml";

        public List<string> FindProbeChannels()
        {
            return DataAcquisitionLayerStatic.DataAcquisitionLayer.AvailableDataAcquisitionChannelNames;
        }

        public bool SendProbeDef()
        {
            var dataAcquisitionLayer = DataAcquisitionLayerStatic.DataAcquisitionLayer;
            if (!dataAcquisitionLayer.IsDeviceOnline)
            {
                return false;
            }

            var probeDefaults = XElement.Load(ProbeDefFile);
            double sampleCount = (double)probeDefaults.Element("SampleCount");
            double samplingPeriodNs = (double)probeDefaults.Element("SamplingPeriodNs");
            // DataRate is in kHz: 1e9 ns / (rate * 1000) = period.
            double dataRate = 1.0E6 / samplingPeriodNs;
            dataAcquisitionLayer.DataAcquisitionParameters = new DataAcquisitionParameters
            {
                DataRate = dataRate,
                Duration = sampleCount / (dataRate * 1000),
                TriggerType = (string)probeDefaults.Element("TriggerType"),
                ChannelIds = probeDefaults.Elements("ProbeName").Select(e => e.Value).ToList()
            };
            return true;
        }
    }
}

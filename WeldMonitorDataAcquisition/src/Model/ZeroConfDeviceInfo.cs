/*
 * Carries a discovered device's identity, keys, user name and data, message and command endpoints
 * as strings, with a field-by-field comparison. The address and port strings start empty, while
 * Id, RsaKey and RsaKeyLaser start null.
 */
namespace WeldMonitorDataAcquisition.Model
{
    public class ZeroConfDeviceInfo
    {
        public string Id { get; set; }
        public bool SupportsBonjour { get; set; }
        public string RsaKey { get; set; }
        public string RsaKeyLaser { get; set; }
        public string IpAddressString { get; set; } = "";
        public string IpPortString { get; set; } = "";
        public string MessageIpAddress { get; set; } = "";
        public string MessageIpPort { get; set; } = "";
        public string UserName { get; set; } = "";
        public string CommandIpAddress { get; set; } = "";
        public string CommandIpPort { get; set; } = "";

        /// <summary>
        /// Compares every field, using ordinal comparison for the strings. This is an overload
        /// rather than an override of object.Equals, so object.Equals and the default comparers
        /// still compare references. A null argument throws NullReferenceException.
        /// </summary>
        public bool Equals(ZeroConfDeviceInfo zcdi)
        {
            bool eq = false;
            if (IpAddressString == zcdi.IpAddressString &&
                IpPortString == zcdi.IpPortString &&
                Id == zcdi.Id &&
                SupportsBonjour == zcdi.SupportsBonjour &&
                RsaKey == zcdi.RsaKey &&
                MessageIpAddress == zcdi.MessageIpAddress &&
                MessageIpPort == zcdi.MessageIpPort &&
                UserName == zcdi.UserName &&
                RsaKeyLaser == zcdi.RsaKeyLaser &&
                CommandIpAddress == zcdi.CommandIpAddress &&
                CommandIpPort == zcdi.CommandIpPort )
            {
                eq = true;
            }
            return eq;
        }
    }
}

// Stand-in for the Zeroconf NuGet package's resolver API (ZeroconfResolver.ResolveAsync, IZeroconfHost,
// IService), written for this project from what DataAcquisitionLayerModel EVRARIAZeroConfDevices calls. It browses DNS-SD
// over mDNS: one PTR query for the service type to 224.0.0.251:5353, then every response heard on
// that multicast group during the scan time is read (PTR -> instance, SRV -> host name,
// TXT -> properties, A -> IPv4 address). IPv4 only; the query leaves by the route for 224.0.0.251.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Zeroconf
{
    public interface IZeroconfHost
    {
        /// <summary>Instance name of the service (the PTR target without the service type).</summary>
        string DisplayName { get; }
        /// <summary>IPv4 address of the SRV target host, null when no A record was heard.</summary>
        string IPAddress { get; }
        /// <summary>Keyed by the service type as the caller passed it, e.g. "_ipgos._tcp.local.".</summary>
        IReadOnlyDictionary<string, IService> Services { get; }
    }

    public interface IService
    {
        /// <summary>One dictionary per TXT record ("key=value" strings; keys compared ignoring case).</summary>
        IReadOnlyList<IReadOnlyDictionary<string, string>> Properties { get; }
    }

    public static class ZeroconfResolver
    {
        static readonly IPAddress MdnsGroup = System.Net.IPAddress.Parse("224.0.0.251");
        const int MdnsPort = 5353;

        /// <summary>
        /// Browses for <paramref name="protocol"/> for <paramref name="scanTime"/> (a zero TimeSpan means
        /// 2 s). When the socket cannot be opened or used (e.g. port 5353 held exclusively), it tries
        /// again up to <paramref name="retries"/> times, <paramref name="retryDelayMilliseconds"/> apart.
        /// </summary>
        public static Task<IReadOnlyList<IZeroconfHost>> ResolveAsync(string protocol, TimeSpan scanTime, int retries, int retryDelayMilliseconds)
        {
            if (scanTime == TimeSpan.Zero)
            {
                scanTime = TimeSpan.FromSeconds(2);
            }
            return Task.Run(() =>
            {
                for (int attempt = 0; ; attempt++)
                {
                    try
                    {
                        return Browse(protocol, scanTime);
                    }
                    catch (SocketException) when (attempt < retries)
                    {
                        Thread.Sleep(retryDelayMilliseconds);
                    }
                }
            });
        }

        static IReadOnlyList<IZeroconfHost> Browse(string protocol, TimeSpan scanTime)
        {
            var records = new List<DnsRecord>();
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // Shared port: other resolvers and responders on this machine listen on 5353 too. The
                // query asks for multicast answers (no unicast-response bit), because a unicast answer
                // to a shared port reaches only one of the sockets bound to it.
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.Bind(new IPEndPoint(System.Net.IPAddress.Any, MdnsPort));
                socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(MdnsGroup));
                socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 255);
                socket.SendTo(DnsMessage.EncodeQuery(protocol, DnsMessage.TypePtr), new IPEndPoint(MdnsGroup, MdnsPort));

                var buffer = new byte[9000];
                var deadline = DateTime.UtcNow + scanTime;
                for (var left = scanTime; left > TimeSpan.Zero; left = deadline - DateTime.UtcNow)
                {
                    if (!socket.Poll((int)Math.Min(left.TotalMilliseconds * 1000, int.MaxValue), SelectMode.SelectRead))
                    {
                        continue;
                    }
                    EndPoint from = new IPEndPoint(System.Net.IPAddress.Any, 0);
                    int length = socket.ReceiveFrom(buffer, ref from);
                    try
                    {
                        records.AddRange(DnsMessage.DecodeResponse(buffer.Take(length).ToArray()));
                    }
                    catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException || e is FormatException)
                    {
                        // a malformed packet from some other sender on the group: skip it
                    }
                }
            }
            return CollectHosts(protocol, records);
        }

        /// <summary>One host per service instance named by a PTR record for the service type.</summary>
        static IReadOnlyList<IZeroconfHost> CollectHosts(string protocol, List<DnsRecord> records)
        {
            var type = protocol.TrimEnd('.');
            var live = records.Where(r => r.Ttl > 0).ToList();
            var instances = live.Where(r => r.Type == DnsMessage.TypePtr && Same(r.Name, type))
                .Select(r => r.Target).Distinct(StringComparer.OrdinalIgnoreCase).ToList();

            var hosts = new List<IZeroconfHost>();
            foreach (var instance in instances)
            {
                var srv = live.LastOrDefault(r => r.Type == DnsMessage.TypeSrv && Same(r.Name, instance));
                var address = srv == null ? null
                    : live.LastOrDefault(r => r.Type == DnsMessage.TypeA && Same(r.Name, srv.Target))?.Address;
                var properties = live.Where(r => r.Type == DnsMessage.TypeTxt && Same(r.Name, instance))
                    .GroupBy(r => string.Join("\n", r.Text)).Select(g => ToDictionary(g.First().Text)).ToList();

                var suffix = "." + type;
                hosts.Add(new ZeroconfHost
                {
                    DisplayName = instance.EndsWith(suffix, StringComparison.OrdinalIgnoreCase)
                        ? instance.Substring(0, instance.Length - suffix.Length) : instance,
                    IPAddress = address?.ToString(),
                    Services = new Dictionary<string, IService>
                    {
                        { protocol, new Service { Properties = properties } }
                    }
                });
            }
            return hosts;
        }

        static bool Same(string name1, string name2)
        {
            return string.Equals(name1, name2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>"key=value" strings; a key without "=" gets "", a repeated key keeps its first value.</summary>
        static IReadOnlyDictionary<string, string> ToDictionary(List<string> text)
        {
            var properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var entry in text.Where(t => t.Length > 0))
            {
                int eq = entry.IndexOf('=');
                var key = eq < 0 ? entry : entry.Substring(0, eq);
                if (key.Length > 0 && !properties.ContainsKey(key))
                {
                    properties[key] = eq < 0 ? "" : entry.Substring(eq + 1);
                }
            }
            return properties;
        }

        class ZeroconfHost : IZeroconfHost
        {
            public string DisplayName { get; set; }
            public string IPAddress { get; set; }
            public IReadOnlyDictionary<string, IService> Services { get; set; }
        }

        class Service : IService
        {
            public IReadOnlyList<IReadOnlyDictionary<string, string>> Properties { get; set; }
        }
    }
}

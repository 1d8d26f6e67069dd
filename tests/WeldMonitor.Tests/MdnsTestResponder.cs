// Test-only mDNS responder (RFC 6762/6763) for one service instance on 127.0.0.1: it listens on
// 224.0.0.251:5353 and answers a PTR (or ANY) query for its service type with PTR, plus SRV, TXT
// and A (127.0.0.1) as additional records, by multicast. Names in answers are compressed.
// Needs the multicast route on loopback: ip route add 224.0.0.0/4 dev lo src 127.0.0.1
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

sealed class MdnsTestResponder : IDisposable
{
    static readonly IPAddress Group = IPAddress.Parse("224.0.0.251");
    readonly string serviceType, instanceName, hostName;
    readonly int port;
    readonly string[] txt;
    readonly Socket socket;
    readonly Thread thread;
    /// <summary>
    /// Volatile so the listener thread sees the flag that Dispose sets from another thread.
    /// </summary>
    volatile bool stopping;

    /// <param name="serviceType">e.g. "_ipgos._tcp.local"</param>
    /// <param name="txt">TXT strings, e.g. "probe-port=5000"</param>
    public MdnsTestResponder(string serviceType, string instanceLabel, int port, params string[] txt)
    {
        // The trailing dot is trimmed because ReadName joins labels without one, so a query for
        // "x.local." still matches.
        this.serviceType = serviceType.TrimEnd('.');
        instanceName = instanceLabel + "." + this.serviceType;
        // Only the host name has spaces replaced with hyphens; the instance label keeps them.
        hostName = instanceLabel.Replace(' ', '-') + ".local";
        this.port = port;
        this.txt = txt;
        socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        // ReuseAddress must be set before Bind, so that port 5353 can be shared with other mDNS
        // listeners on the machine.
        socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        socket.Bind(new IPEndPoint(IPAddress.Any, 5353));
        socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(Group, IPAddress.Loopback));
        socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Loopback.GetAddressBytes());
        // The 200 ms timeout lets Listen wake up and check stopping, and Dispose relies on it to
        // return.
        socket.ReceiveTimeout = 200;
        thread = new Thread(Listen) { IsBackground = true };
        thread.Start();
    }

    void Listen()
    {
        var buffer = new byte[9000];
        while (!stopping)
        {
            EndPoint from = new IPEndPoint(IPAddress.Any, 0);
            int length;
            try { length = socket.ReceiveFrom(buffer, ref from); }
            catch (SocketException) { continue; }   // receive timeout
            // The 12-byte header must be present, and packets with the QR bit set in byte 2 are
            // responses.
            if (length < 12 || (buffer[2] & 0x80) != 0) continue;   // responses are not for us
            int pos = 12;
            // QDCOUNT is the big-endian count in header bytes 4 and 5; the questions follow the
            // header at offset 12.
            int questions = buffer[4] << 8 | buffer[5];
            for (int i = 0; i < questions; i++)
            {
                string name = ReadName(buffer, ref pos);
                int type = buffer[pos] << 8 | buffer[pos + 1];
                // This skips the type and the class, so the unicast-response bit is ignored and
                // the answer always goes by multicast.
                pos += 4;
                // Type 12 is PTR and 255 is ANY.
                if ((type == 12 || type == 255) && string.Equals(name, serviceType, StringComparison.OrdinalIgnoreCase))
                {
                    socket.SendTo(Response(), new IPEndPoint(Group, 5353));
                    // One response is sent per query packet, and the remaining questions are not
                    // read.
                    break;
                }
            }
        }
    }

    byte[] Response()
    {
        var m = new List<byte>();
        var names = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        // The header has ID 0, flags 0x8400 (response and authoritative), one answer and three
        // additional records. PTR uses class 1 (IN), while SRV, TXT and A use 0x8001, which is IN
        // with the mDNS cache-flush bit set.
        U16(m, 0); U16(m, 0x8400); U16(m, 0); U16(m, 1); U16(m, 0); U16(m, 3);
        // PTR
        Name(m, names, serviceType); U16(m, 12); U16(m, 1); U32(m, 4500);
        // RDLENGTH is written as 0 and patched by SetLength once the data is in, because a
        // compressed name's length is only known after writing it.
        int lengthAt = m.Count; U16(m, 0); Name(m, names, instanceName); SetLength(m, lengthAt);
        // SRV
        Name(m, names, instanceName); U16(m, 33); U16(m, 0x8001); U32(m, 120);
        // SRV data is priority 0, weight 0, then the port and the target host name.
        lengthAt = m.Count; U16(m, 0); U16(m, 0); U16(m, 0); U16(m, port); Name(m, names, hostName); SetLength(m, lengthAt);
        // TXT
        Name(m, names, instanceName); U16(m, 16); U16(m, 0x8001); U32(m, 4500);
        lengthAt = m.Count; U16(m, 0);
        // A TXT record cannot be empty, so with no strings it holds one zero-length string.
        if (txt.Length == 0) m.Add(0);
        foreach (var t in txt) { var b = Encoding.UTF8.GetBytes(t); m.Add((byte)b.Length); m.AddRange(b); }
        SetLength(m, lengthAt);
        // A
        Name(m, names, hostName); U16(m, 1); U16(m, 0x8001); U32(m, 120);
        // The IPv4 address is always 4 bytes, so RDLENGTH is written directly.
        U16(m, 4); m.AddRange(IPAddress.Loopback.GetAddressBytes());
        return m.ToArray();
    }

    /// <summary>
    /// Writes the name label by label, recording each suffix's offset in names. If a suffix was
    /// written before, it writes a pointer instead. For example, with "_ipgos._tcp.local" at offset
    /// 12, "Probe._ipgos._tcp.local" becomes the label Probe followed by C0 0C.
    /// </summary>
    static void Name(List<byte> m, Dictionary<string, int> names, string name)
    {
        while (name.Length > 0)
        {
            if (names.TryGetValue(name, out int at)) { U16(m, 0xC000 | at); return; }
            // A pointer holds a 14-bit offset, so only offsets below 0x3FFF are recorded.
            if (m.Count < 0x3FFF) names[name] = m.Count;
            int dot = name.IndexOf('.');
            var label = Encoding.UTF8.GetBytes(dot < 0 ? name : name.Substring(0, dot));
            m.Add((byte)label.Length); m.AddRange(label);
            name = dot < 0 ? "" : name.Substring(dot + 1);
        }
        // The zero terminator is only written for a name spelled out to the end; the pointer path
        // returns without it.
        m.Add(0);
    }

    /// <summary>
    /// Follows compression pointers. pos ends just past the first pointer if there was one, or else
    /// past the terminating zero.
    /// </summary>
    static string ReadName(byte[] m, ref int pos)
    {
        var labels = new List<string>();
        int at = pos, end = -1, limit = pos;
        while (m[at] != 0)
        {
            if ((m[at] & 0xC0) == 0xC0)
            {
                int pointer = (m[at] & 0x3F) << 8 | m[at + 1];
                // limit starts at the name and becomes each pointer target, so every pointer must
                // jump strictly backwards and a loop cannot form.
                if (pointer >= limit) throw new FormatException("bad pointer");
                if (end < 0) end = at + 2;
                at = limit = pointer;
                continue;
            }
            labels.Add(Encoding.UTF8.GetString(m, at + 1, m[at]));
            at += 1 + m[at];
        }
        pos = end < 0 ? at + 1 : end;
        return string.Join(".", labels);
    }

    static void U16(List<byte> m, int v) { m.Add((byte)(v >> 8)); m.Add((byte)v); }
    static void U32(List<byte> m, uint v) { U16(m, (int)(v >> 16)); U16(m, (int)(v & 0xFFFF)); }
    /// <summary>
    /// n counts the bytes after the two-byte slot: a slot at 100 with m.Count 114 gives 12.
    /// </summary>
    static void SetLength(List<byte> m, int at) { int n = m.Count - at - 2; m[at] = (byte)(n >> 8); m[at + 1] = (byte)n; }

    public void Dispose()
    {
        stopping = true;
        // The socket is closed only after Join, so it stays open while the thread may still be in
        // ReceiveFrom or SendTo.
        thread.Join();          // the receive times out within 200 ms
        socket.Close();
    }
}

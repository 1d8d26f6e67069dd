// Test helper: stands in for the data port of a device that DataAcquisitionLayerModel's TcpIpInterface reads. It listens on
// 127.0.0.1; on every connection it accepts it writes the given blocks 300 ms apart (less than the
// reader's 1 s read timeout) and then closes the connection. The connection the layer opens only to
// see whether the port answers gets the same blocks and drops them.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

sealed class DeviceSimulator : IDisposable
{
    readonly TcpListener listener;
    readonly byte[][] blocks;

    public int Port { get; }

    /// <param name="port">0 picks a free port</param>
    public DeviceSimulator(int port, params byte[][] blocks)
    {
        this.blocks = blocks;
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(Accept) { IsBackground = true }.Start();
    }

    /// <summary>A port nothing listens on (until a simulator is started on it).</summary>
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// One sample in the layout DataAcquisitionLayerModel's DataParser reads, 16-bit words: the sample header (size 36),
    /// one header per analog channel (scale 0.5, offset 0, units "V", unsigned), one digital channel
    /// header, then the readings interleaved: each reading holds the analog words and then the
    /// digital word.
    /// </summary>
    public static byte[] Sample(string[] analogNames, string digitalName, ushort[][] readings)
    {
        var m = new MemoryStream();
        var w = new BinaryWriter(m);
        uint readingSize = (uint)(analogNames.Length + 1) * 2;
        w.Write(36u); w.Write(1u); w.Write((byte)0); w.Write((byte)2); w.Write((ushort)0);
        w.Write(1000u); w.Write((uint)analogNames.Length); w.Write(1u);
        w.Write((uint)readings.Length); w.Write(readingSize); w.Write(readingSize * (uint)readings.Length);
        foreach (var name in analogNames)
        {
            w.Write((uint)(52 + name.Length));
            w.Write((byte)1); w.Write((byte)16); w.Write((ushort)0);
            Text(w, "V", 4); Text(w, "0.5", 18); Text(w, "0", 18);
            w.Write((uint)name.Length); Text(w, name, name.Length);
        }
        w.Write((uint)(12 + digitalName.Length));
        w.Write(0u); w.Write((uint)digitalName.Length); Text(w, digitalName, digitalName.Length);
        foreach (var reading in readings)
        {
            foreach (var word in reading) { w.Write(word); }
        }
        return m.ToArray();
    }

    static void Text(BinaryWriter w, string s, int length)
    {
        var bytes = new byte[length];
        Encoding.ASCII.GetBytes(s, 0, s.Length, bytes, 0);
        w.Write(bytes);
    }

    void Accept()
    {
        while (true)
        {
            TcpClient client;
            try { client = listener.AcceptTcpClient(); }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { return; }
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                var stream = client.GetStream();
                foreach (var block in blocks)
                {
                    stream.Write(block, 0, block.Length);
                    Thread.Sleep(300);
                }
            }
            catch (IOException) { }   // the probing connection is already closed
        }
    }

    public void Dispose()
    {
        listener.Stop();
    }
}

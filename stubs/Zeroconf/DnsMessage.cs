// Part of the stand-in for the Zeroconf NuGet package (see ZeroconfResolver.cs): the DNS message
// encoding (RFC 1035) that mDNS uses. Writes a one-question query; reads the records of a response
// (A, PTR, TXT, SRV; others skipped), following compressed names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Zeroconf
{
    class DnsRecord
    {
        public string Name;          // owner name, no trailing dot
        public int Type;
        public uint Ttl;
        public string Target;        // PTR: instance name; SRV: host name
        public IPAddress Address;    // A
        public List<string> Text;    // TXT strings
    }

    static class DnsMessage
    {
        public const int TypeA = 1, TypePtr = 12, TypeTxt = 16, TypeSrv = 33;

        /// <summary>Id 0, no flags, one question of class IN.</summary>
        public static byte[] EncodeQuery(string name, int type)
        {
            var message = new List<byte> { 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0 };
            foreach (var label in name.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var bytes = Encoding.UTF8.GetBytes(label);
                message.Add((byte)bytes.Length);
                message.AddRange(bytes);
            }
            message.Add(0);
            message.AddRange(new byte[] { (byte)(type >> 8), (byte)type, 0, 1 });
            return message.ToArray();
        }

        /// <summary>Records of all sections of a response; a query (QR bit clear) gives none.</summary>
        public static List<DnsRecord> DecodeResponse(byte[] m)
        {
            var records = new List<DnsRecord>();
            if ((m[2] & 0x80) == 0)
            {
                return records;
            }
            int questions = UInt16(m, 4);
            int count = UInt16(m, 6) + UInt16(m, 8) + UInt16(m, 10);
            int pos = 12;
            for (int i = 0; i < questions; i++)
            {
                ReadName(m, ref pos);
                pos += 4;
            }
            for (int i = 0; i < count; i++)
            {
                var record = new DnsRecord { Name = ReadName(m, ref pos), Type = UInt16(m, pos) };
                record.Ttl = (uint)(UInt16(m, pos + 4) << 16 | UInt16(m, pos + 6));
                int length = UInt16(m, pos + 8);
                int data = pos + 10;
                pos = data + length;
                if (pos > m.Length)
                {
                    throw new FormatException("record runs past the end of the message");
                }
                switch (record.Type)
                {
                    case TypeA:
                        record.Address = new IPAddress(m.Skip(data).Take(4).ToArray());
                        break;
                    case TypePtr:
                        record.Target = ReadName(m, ref data);
                        break;
                    case TypeSrv:
                        data += 6;   // priority, weight, port
                        record.Target = ReadName(m, ref data);
                        break;
                    case TypeTxt:
                        record.Text = new List<string>();
                        while (data < pos)
                        {
                            record.Text.Add(Encoding.UTF8.GetString(m, data + 1, m[data]));
                            data += 1 + m[data];
                        }
                        break;
                    default:
                        continue;
                }
                records.Add(record);
            }
            return records;
        }

        static int UInt16(byte[] m, int pos)
        {
            return m[pos] << 8 | m[pos + 1];
        }

        /// <summary>
        /// Labels joined by '.', following compression pointers. Each pointer must point before the
        /// place the previous jump led to, so a loop cannot occur. pos ends after the name as written.
        /// </summary>
        static string ReadName(byte[] m, ref int pos)
        {
            var labels = new List<string>();
            int at = pos;
            int limit = pos;
            int end = -1;
            while (m[at] != 0)
            {
                if ((m[at] & 0xC0) == 0xC0)
                {
                    int pointer = (m[at] & 0x3F) << 8 | m[at + 1];
                    if (pointer >= limit)
                    {
                        throw new FormatException("name pointer does not point backwards");
                    }
                    if (end < 0)
                    {
                        end = at + 2;
                    }
                    at = limit = pointer;
                    continue;
                }
                labels.Add(Encoding.UTF8.GetString(m, at + 1, m[at]));
                at += 1 + m[at];
            }
            pos = end < 0 ? at + 1 : end;
            return string.Join(".", labels);
        }
    }
}

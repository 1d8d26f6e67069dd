/*
 * Converts double arrays to and from raw bytes by block memory copy, eight bytes per double, in
 * the machine's native byte order.
 */
using System;

namespace WeldMonitorCommonClasses
{
    public static class DoublesConverter
    {
        public static byte[] GetBytes(double[] values)
        {
            int arrLen = values.Length * 8;
            var bytes = new byte[arrLen];
            Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
            return bytes;
        }
        public static double[] GetDoubles(byte[] values)
        {
            // Integer division drops a partial tail: 20 bytes give two doubles and the last four
            // bytes are ignored.
            var doubles = new double[values.Length / 8];
            Buffer.BlockCopy(values, 0, doubles, 0, doubles.Length * 8);
            return doubles;
        }
    }
}

/*
 * Packs bytes into a string at two bytes per char, after a leading flag char: '0' for an even byte
 * count, '1' for odd. GetBytes reads that flag to undo the packing.
 */
using System;

namespace WeldMonitorCommonClasses
{
    public static class StringConverter
    {
        static byte[] GetBytes(string str)
        {
            bool even = str[0] == '0';
            var bytes = new byte[(str.Length - 1) * 2 + (even ? 0 : -1)];
            char[] characters = str.ToCharArray();
            Buffer.BlockCopy(characters, sizeof(char), bytes, 0, bytes.Length);
            return bytes;
        }

        public static string GetString(byte[] bytes)
        {
            bool even = bytes.Length % 2 == 0;
            // Example: 3 bytes give 1 + 1 + 1 = 3 chars with flag '1', and GetBytes then returns
            // (3-1)*2-1 = 3 bytes.
            var characters = new char[1 + bytes.Length / 2 + (even ? 0 : 1)];
            characters[0] = even ? '0' : '1';
            Buffer.BlockCopy(bytes, 0, characters, sizeof(char), bytes.Length);
            return new string(characters);
        }
    }
}

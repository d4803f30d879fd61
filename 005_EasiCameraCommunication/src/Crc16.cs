/*
 * Computes a 16-bit CRC over a byte array from a 256-entry table that the static constructor
 * builds once. It works bit by bit from the least significant bit, starts at zero and applies no
 * final XOR.
 */
using System.Collections.Generic;
using System.Linq;

namespace EasiCamera.Communication
{
    public class Crc16
    {
        const ushort polynomial = 0x8408;
        static readonly ushort[] table = new ushort[256];

        public static List<byte> ComputeChecksum(byte[] bytes)
        {
            ushort crc = 0;
            for (int i = 0; i < bytes.Length; ++i)
            {
                // The index is the low byte of the running CRC XORed with the input byte. The CRC
                // then shifts right by 8 and mixes in that table entry.
                byte index = (byte)(crc ^ bytes[i]);
                crc = (ushort)((crc >> 8) ^ table[index]);
            }
            // The CRC goes through a four-digit hex string and back. For example, 0x1234 becomes
            // "1234", then bytes 0x12 and 0x34, reversed to 0x34, 0x12, so the low byte comes
            // first.
            string hexStr = crc.ToString("X4");
            return HexToBytes(hexStr);
        }

        public static List<byte> HexToBytes(string input)
        {
            // An odd-length string loses its last character, because integer division halves its
            // length.
            var b = new byte[input.Length / 2];
            for (int i = 0; i < b.Length; i++)
            {
                b[i] = System.Convert.ToByte(input.Substring(2 * i, 2), 16);
            }
            return b.Reverse().ToList();
        }

        static Crc16()
        {
            ushort value;
            ushort temp;
            for (ushort i = 0; i < table.Length; ++i)
            {
                value = 0;
                temp = i;
                for (byte j = 0; j < 8; ++j)
                {
                    if (((value ^ temp) & 0x0001) != 0)
                    {
                        value = (ushort)((value >> 1) ^ polynomial);
                    }
                    else
                    {
                        value >>= 1;
                    }
                    temp >>= 1;
                }
                table[i] = value;
            }
        }
    }
}

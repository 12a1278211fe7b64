/*
 * Provides a table-driven CRC-16 used to check serial frames and a helper that renders bytes as
 * hex for logging. Crc16Ccitt builds its 256-entry table once in the constructor, then folds each
 * input byte in with one table lookup.
 */
using System;
using System.Text;

namespace Telveren
{
    public enum InitialCrcValue { Zeros = 0x0000, NonZero1 = 0xffff, NonZero2 = 0x1d0f }
    public class Crc16Ccitt
    {
        /// <summary>
        /// 4129 is 0x1021, the CCITT generator polynomial.
        /// </summary>
        const ushort poly = 4129;
        ushort[] table = new ushort[256];
        ushort initialValue = 0;

        public Crc16Ccitt(InitialCrcValue initialValue) {
            this.initialValue = (UInt16)initialValue;
            ushort temp, a;
            for (int i = 0; i < table.Length; ++i)
            {
                temp = 0;
                // Entry i is the CRC of byte i placed in the top bits, worked out one bit at a
                // time, most significant bit first.
                a = (ushort)(i << 8);
                for (int j = 0; j < 8; ++j)
                {
                    if (((temp ^ a) & 0x8000) != 0)
                        temp = (ushort)((temp << 1) ^ poly);
                    else
                        temp <<= 1;
                    a <<= 1;
                }
                table[i] = temp;
            }
        }
        public UInt16 ComputeChecksum(byte[] bytes)
        {
            ushort crc = this.initialValue;
            for (int i = 0; i < bytes.Length; ++i)
            {
                // The top byte of crc XORed with the input byte picks the table entry; the ushort
                // cast drops bits shifted past 16, and empty input returns the seed.
                crc = (ushort)((crc << 8) ^ table[((crc >> 8) ^ (0xff & bytes[i]))]);
            }
            return crc;
        }

        public byte[] ComputeChecksumBytes(byte[] bytes)
        {
            ushort crc = ComputeChecksum(bytes);
            // BitConverter uses the machine's byte order, which on little-endian hosts puts the
            // low byte first.
            return BitConverter.GetBytes(crc);
        }
    }

    class IntelHexReader
    {
        public IntelHexReader()
        {


        }

    }

    public class Utilities
    {
        public static string ByteArrayToHexString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
            {
                // Each byte gives two lowercase digits and a space, so {0x0A, 0xFF} becomes "0a ff
                // " with a trailing space.
                hex.AppendFormat("{0:x2} ", b);
            }
            return hex.ToString();
        }
    }
}

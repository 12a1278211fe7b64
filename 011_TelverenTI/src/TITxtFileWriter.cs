/*
 * Writes chunks as TI-TXT: an '@' line with the lowercase hex address, then the data as uppercase
 * hex bytes, byte_size per line, and a closing 'q'.
 */
using System;
using System.Text;
using System.IO;

namespace Telveren.TI
{
    public class TITxtFileWriter
    {
        public static void WriteEnBloc(string file_name, DataChunk[] chunks, uint byte_size)
        {
            System.IO.StreamWriter fs = new StreamWriter(file_name);
            foreach (DataChunk chunk in chunks)
            {
                fs.WriteLine(String.Format("@{0:x}", chunk.Address));
                // The last line may be shorter; with byte_size 16, a 20-byte chunk gives lines of
                // 16 and 4 bytes.
                for (uint i = 0; i < chunk.Data.Length; i += byte_size)
                {
                    fs.WriteLine(String.Format("{0:x}", GetHexString(chunk.Data, i, byte_size)));
                }
            }
            fs.WriteLine("q");
            fs.Close();
        }

        private static string GetHexString(byte[] data, uint index, uint length)
        {
            StringBuilder rval = new StringBuilder();
            for (uint i = index; i < index + length; ++i)
            {
                if (i >= data.Length)
                    break;
                // Each byte is followed by a space, so every line ends in one, which the reader
                // skips.
                rval.AppendFormat("{0:X02} ", data[i]);
            }
            return rval.ToString();
        }
    }
}

/*
 * Parses TI-TXT text, where an '@' line sets a hexadecimal address, a 'q' or 'Q' line ends input
 * and other lines hold space-separated hex bytes. ReadEnBloc reads a whole file at once and groups
 * bytes either per address section or, in linewise mode, per data line. The class is also its own
 * enumerator: MoveNext reads up to the next data line, and Current builds a chunk from the last
 * address and then advances that address by the chunk length. Reading Current twice in one step
 * therefore gives two different addresses.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Telveren.TI
{
    public class TITxtFileReader : System.Collections.IEnumerator, System.Collections.IEnumerable
    {
        string _file_name;
        byte[] _data;
        StreamReader _file_stream = null;
        /// <summary>
        /// uint.MaxValue marks that no '@' line has been read yet; getCurrentDataChunk rejects it.
        /// </summary>
        uint _addr = uint.MaxValue;
        public TITxtFileReader(string fileName)
        {
            _file_name = fileName;
            CreateStreamReader();
        }

        public static DataChunk[] ReadEnBloc(string file_name)
        {
            return ReadEnBloc(file_name, false);
        }

        public static DataChunk[] ReadEnBloc(string file_name, bool linewise)
        {
            string line;
            bool continue_ = true;
            StreamReader file_stream = File.OpenText(file_name);
            List<DataChunk> chunks = new List<DataChunk>();
            MemoryStream ms = null;
            uint addr = uint.MaxValue;
            while (continue_ && (null != (line = file_stream.ReadLine())))
            {
                // Only the first character decides the kind of line, and an empty line throws
                // here.
                switch (line[0])
                {
                    case 'Q':
                    case 'q':
                        continue_ = false;
                        break;
                    case '@':
                        if (!linewise)
                        {
                            if (null != ms)
                            {
                                chunks.Add(new DataChunk(addr, ms.ToArray()));
                            }
                            ms = new MemoryStream();
                        }
                        addr = Convert.ToUInt32(line.Substring(1), 16);
                        break;
                    default:
                        byte[] data = getDataFromString(line);
                        // In linewise mode the address moves past each line, so '@1000' followed
                        // by two 16-byte lines gives chunks at 0x1000 and 0x1010.
                        if (linewise)
                        {
                            chunks.Add(new DataChunk(addr, data));
                            addr += (uint)data.Length;
                        }
                        else
                        {
                            // Block mode needs an '@' line before any data, because ms is created
                            // only there.
                            ms.Write(data, 0, data.Length);
                        }
                        break;
                }
            }
            file_stream.Close();
            // The last section has no later '@' line to flush it, so it is added here.
            if (null != ms)
            {
                chunks.Add(new DataChunk(addr, ms.ToArray()));
            }

            return chunks.ToArray();
        }

        public bool MoveNext()
        {
            // Skips '@' lines and updates _addr until a data line is stored in _data; it returns
            // false at 'q' or at end of file.
            bool rtrn = true;
            bool continue_ = true;
            string line = null;
            while (continue_ && (null != (line = _file_stream.ReadLine())))
            {
                switch (line[0])
                {
                    case 'Q':
                    case 'q':
                        rtrn = false;
                        continue_ = false;
                        break;
                    case '@':
                        _addr = Convert.ToUInt32(line.Substring(1), 16);
                        break;
                    default:
                        _data = getDataFromString(line);
                        continue_ = false;
                        break;
                }
            }
            // Reaching end of file without a data line also ends the enumeration.
            if (null == line)
                rtrn = false;
            return rtrn;
        }

        static byte[] getDataFromString(string line)
        {
            List<byte> data = new List<byte>();
            // Splitting on single spaces gives empty pieces for repeated or trailing spaces, and
            // these are skipped, so '0A 1B ' yields {0x0A, 0x1B}.
            foreach (string s in line.Split(' '))
            {
                if(s != String.Empty)
                    data.Add(Byte.Parse(s, System.Globalization.NumberStyles.HexNumber));
            }

            return data.ToArray();
        }

        /// <summary>
        /// Reopens the file from the start; _addr and _data keep their last values until the next
        /// '@' or data line is read.
        /// </summary>
        public void Reset()
        {
            if (null != _file_stream)
            {
                _file_stream.Close();
                _file_stream.Dispose();
                _file_stream = null;
            }
            CreateStreamReader();
        }

        private void CreateStreamReader()
        {
            _file_stream = File.OpenText(_file_name);
        }

        DataChunk getCurrentDataChunk()
        {
            if (uint.MaxValue == _addr) throw new FormatException("Invalid TI-TXT format");
            DataChunk chunk = new DataChunk(_addr, _data);
            _addr += (uint)_data.Length; // move to next expected address
            return chunk;
        }

        public object Current
        {
            get { return getCurrentDataChunk(); }
        }
        
        /// <summary>
        /// Returns this same instance, so every enumeration shares one file position until Reset is
        /// called.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this;
        }
    }
}

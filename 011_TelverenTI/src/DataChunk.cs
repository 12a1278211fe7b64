/*
 * Pairs a start address with a byte array; the array is stored and returned as given, so callers
 * share it.
 */
namespace Telveren.TI
{
    public class DataChunk
    {
        private uint _address;
        private byte[] _data;

        public DataChunk(uint address, byte[] data)
        {
            _address = address;
            _data = data;
        }

        public uint Address
        {
            get { return _address; }
        }

        public byte[] Data
        {
            get { return _data; }
        }
    }
}

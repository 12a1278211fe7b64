/*
 * Writes a long as eight bytes, most significant first; Consume seeds the value with array[0],
 * then seven times shifts it left eight bits and ORs in the next byte, so the array must hold at
 * least eight bytes.
 */
using System;

namespace RENRIDOR.Core.Application.Message {
	public class Int64TypeConverter : ITypeConverter {
		public Type Type { get { return typeof(long); } }
		public int GetSize(object o) { return 8; }
		public byte[] Produce(object o) {
			long val = (long)o;
			return new byte[] { (byte)((val >> 56) & 0xFF), (byte)((val >> 48) & 0xFF), (byte)((val >> 40) & 0xFF), (byte)((val >> 32) & 0xFF), (byte)((val >> 24) & 0xFF), (byte)((val >> 16) & 0xFF), (byte)((val >> 8) & 0xFF), (byte)(val & 0xFF) };
		}
		public object Consume(byte[] array) {
			long val = array[0];
			for(byte i = 0; i < 7; ++i) {
				val <<= 8;
				val |= array[1 + i];
			}
			return val;
		}
	}
}

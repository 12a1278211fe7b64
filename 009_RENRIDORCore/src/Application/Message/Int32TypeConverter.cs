/*
 * Writes an int most significant byte first; Consume takes array[0], then three times shifts left
 * eight bits and ORs in the next byte, needing four bytes.
 */
using System;

namespace RENRIDOR.Core.Application.Message {
	public class Int32TypeConverter : ITypeConverter {
		public Type Type { get { return typeof(int); } }
		public int GetSize(object o) { return 4; }
		public byte[] Produce(object o) {
			int val = (int)o;
			return new byte[] { (byte)((val >> 24) & 0xFF), (byte)((val >> 16) & 0xFF), (byte)((val >> 8) & 0xFF), (byte)(val & 0xFF) };
		}
		public object Consume(byte[] array) {
			int val = array[0];
			for(byte i = 0; i < 3; ++i) {
				val <<= 8;
				val |= array[1 + i];
			}
			return val;
		}
	}
}

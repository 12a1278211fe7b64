/*
 * Writes a uint most significant byte first; Consume seeds the value with array[0], then three
 * times shifts it left eight bits and ORs in the next byte, reading four bytes.
 */
using System;

namespace RENRIDOR.Core.Application.Message {
	public class UInt32TypeConverter : ITypeConverter {
		public Type Type { get { return typeof(uint); } }
		public int GetSize(object o) { return 4; }
		public byte[] Produce(object o) {
			uint val = (uint)o;
			return new byte[] { (byte)((val >> 24) & 0xFF), (byte)((val >> 16) & 0xFF), (byte)((val >> 8) & 0xFF), (byte)(val & 0xFF) };
		}
		public object Consume(byte[] array) {
			uint val = array[0];
			for(byte i = 0; i < 3; ++i) {
				val <<= 8;
				val |= array[1 + i];
			}
			return val;
		}
	}
}

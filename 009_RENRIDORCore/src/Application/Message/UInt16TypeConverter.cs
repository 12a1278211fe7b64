/*
 * Writes a ushort high byte first and reads it back by shifting the first byte left eight bits and
 * OR-ing in the second; bytes 05 39 decode to 1337.
 */
using System;

namespace RENRIDOR.Core.Application.Message {
	public class UInt16TypeConverter : ITypeConverter {
		public Type Type { get { return typeof(ushort); } }
		public int GetSize(object o) { return 2; }
		public byte[] Produce(object o) {
			ushort val = (ushort)o;
			return new byte[] { (byte)((val >> 8) & 0xFF), (byte)(val & 0xFF) };
		}
		public object Consume(byte[] array) {
			ushort val = array[0];
			val <<= 8;
			val |= (ushort)array[1];
			return (ushort)(array[1] | val);
		}
	}
}

/*
 * Writes a short high byte first and reads it back by shifting the first byte left eight bits and
 * OR-ing in the second; 7331 becomes 1C A3.
 */
using System;

namespace RENRIDOR.Core.Application.Message {
	public class Int16TypeConverter : ITypeConverter {
		public Type Type { get { return typeof(short); } }
		public int GetSize(object o) { return 2; }
		public byte[] Produce(object o) {
			short val = (short)o;
			return new byte[] { (byte)((val >> 8) & 0xFF), (byte)(val & 0xFF) };
		}
		public object Consume(byte[] array) {
			short val = array[0];
			val <<= 8;
			return (short)(array[1] | val);
		}
	}
}

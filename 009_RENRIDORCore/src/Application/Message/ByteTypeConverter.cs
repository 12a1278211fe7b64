/*
 * Maps a byte to a one-element array and back; Consume reads only the first element and ignores
 * any further bytes.
 */
using System;

namespace RENRIDOR.Core.Application.Message {
	public class ByteTypeConverter : ITypeConverter {
		public Type Type { get { return typeof(byte); } }
		public int GetSize(object o) { return 1; }
		public byte[] Produce(object o) {
			return new byte[] { (byte)o };
		}
		public object Consume(byte[] array) {
			return array[0];
		}
	}
}

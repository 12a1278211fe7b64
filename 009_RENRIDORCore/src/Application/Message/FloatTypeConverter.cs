/*
 * Converts a float to and from four bytes by block-copying its memory image and reversing the
 * order, so Consume expects its four bytes in that reversed order.
 */
using System;
using System.Linq;

namespace RENRIDOR.Core.Application.Message {
	public class FloatTypeConverter : ITypeConverter {
		public Type Type { get { return typeof(float); } }
		public int GetSize(object o) { return 4; }
		public byte[] Produce(object o) {
			var bytes = new byte[GetSize(o)];
			Buffer.BlockCopy((new float[] { (float)o }), 0, bytes, 0, GetSize(o));
			return bytes.Reverse().ToArray();
		}

		public object Consume(byte[] array) {
			var floatarr = new float[] { 0f };
			Buffer.BlockCopy(array.Reverse().ToArray(), 0, floatarr, 0, GetSize(floatarr[0]));
			return floatarr[0];
		}
	}
}

/*
 * Converts a double to and from eight bytes by block-copying its memory image and reversing the
 * byte order, which gives big-endian bytes on a little-endian host.
 */
using System;
using System.Linq;

namespace RENRIDOR.Core.Application.Message {
	public class DoubleTypeConverter : ITypeConverter {
		public Type Type { get { return typeof(double); } }
		public int GetSize(object o) { return 8; }
		public byte[] Produce(object o) {
			var bytes = new byte[GetSize(o)];
			Buffer.BlockCopy((new double[] { (double)o }), 0, bytes, 0, GetSize(o));
			return bytes.Reverse().ToArray();
		}

		public object Consume(byte[] array) {
			var doublearr = new double[] { 0f };
			Buffer.BlockCopy(array.Reverse().ToArray(), 0, doublearr, 0, GetSize(doublearr[0]));
			return doublearr[0];
		}
	}
}

/*
 * Runs a round-trip check of MessageObject serialisation. Test fills every tagged property,
 * including a nested MessageObject, with fixed values, reads ByteStream and compares each slice
 * with expected hex. It then assigns the stream back and checks that every property returns to its
 * original value. Any mismatch throws a plain Exception, so a normal return means both directions
 * agree.
 */
using System;
using System.Linq;

namespace RENRIDOR.Core.Application.Message {
	public class MessageObjectTester : MessageObject {
		/// <summary>
		/// Reference values; each is copied into a tagged property and later compared with the
		/// decoded result.
		/// </summary>
		private byte TestByte = 0xaf;
		private byte[] TestByteArray = new byte[] { 0xbe, 0xea, 0xaa };
		private ushort TestUInt16 = 1337;
		private uint TestUInt32 = 135555537;
		private ulong TestUInt64 = 135588112211885537;
		private short TestInt16 = 7331;
		private int TestInt32 = 735555531;
		private long TestInt64 = 735588112211885531L;
		private float TestFloat = 1.57331f;
		private double TestDouble = 13.37;
		private byte[] TestArray1 = new byte[] { 0xde, 0xad, 0xbe };
		private byte[] TestArray2 = new byte[] { 0xef };

		public MessageObjectTester() {
			// Sub must exist before Test writes Sub.Test1 and Sub.Test2.
			Sub = new SubMessageObject();
		}

		public void Test() {
			Byte = TestByte;
			ByteArray = TestByteArray;
			UInt16 = TestUInt16;
			UInt32 = TestUInt32;
			UInt64 = TestUInt64;
			Int16 = TestInt16;
			Int32 = TestInt32;
			Int64 = TestInt64;
			Float = TestFloat;
			Double = TestDouble;
			Sub.Test1 = TestArray1;
			Sub.Test2 = TestArray2;

			// Reading ByteStream serialises the tagged properties; the expected offsets follow
			// declaration order with no gaps, and the nested object's arrays sit inline at offsets
			// 44 and 47.
			var bytes = ByteStream;

			if(BitConverter.ToString(bytes.Skip(0).Take(1).ToArray()) != "AF") throw new Exception();
			// In the expected layout a byte array has no length prefix: its three bytes start
			// directly after the single byte.
			if(BitConverter.ToString(bytes.Skip(1).Take(3).ToArray()) != "BE-EA-AA") throw new Exception();
			// Multi-byte values are expected low byte first: 1337 is 0x0539, so the slice reads
			// 39-05, and 7331 is 0x1CA3, which appears as A3-1C at offset 18.
			if(BitConverter.ToString(bytes.Skip(4).Take(2).ToArray()) != "39-05") throw new Exception();
			if(BitConverter.ToString(bytes.Skip(6).Take(4).ToArray()) != "D1-69-14-08") throw new Exception();
			if(BitConverter.ToString(bytes.Skip(10).Take(8).ToArray()) != "E1-BD-27-70-AB-B4-E1-01") throw new Exception();
			if(BitConverter.ToString(bytes.Skip(18).Take(2).ToArray()) != "A3-1C") throw new Exception();
			if(BitConverter.ToString(bytes.Skip(20).Take(4).ToArray()) != "CB-AF-D7-2B") throw new Exception();
			if(BitConverter.ToString(bytes.Skip(24).Take(8).ToArray()) != "DB-BD-63-A1-7D-55-35-0A") throw new Exception();
			if(BitConverter.ToString(bytes.Skip(32).Take(4).ToArray()) != "39-62-C9-3F") throw new Exception();
			if(BitConverter.ToString(bytes.Skip(36).Take(8).ToArray()) != "3D-0A-D7-A3-70-BD-2A-40") throw new Exception();
			if(BitConverter.ToString(bytes.Skip(44).Take(3).ToArray()) != "DE-AD-BE") throw new Exception();
			if(BitConverter.ToString(bytes.Skip(47).Take(1).ToArray()) != "EF") throw new Exception();
			// Assigning the stream back decodes it into the same properties and replaces the
			// values set above, so the checks below test the reverse direction.
			ByteStream = bytes;

			if(Byte != TestByte) throw new Exception();
			if(!ByteArray.SequenceEqual(TestByteArray)) throw new Exception();
			if(UInt16 != TestUInt16) throw new Exception();
			if(UInt32 != TestUInt32) throw new Exception();
			if(UInt64 != TestUInt64) throw new Exception();
			if(Int16 != TestInt16) throw new Exception();
			if(Int32 != TestInt32) throw new Exception();
			if(Int64 != TestInt64) throw new Exception();
			// Exact float and double equality holds only if decoding restores the bits unchanged.
			if(Float != TestFloat) throw new Exception();
			if(Double != TestDouble) throw new Exception();
			if(!Sub.Test1.SequenceEqual(TestArray1)) throw new Exception();
			if(!Sub.Test2.SequenceEqual(TestArray2)) throw new Exception();
		}

		[MsgPart]
		private byte Byte { get; set; }
		[MsgPart]
		private byte[] ByteArray { get; set; }
		[MsgPart]
		private ushort UInt16 { get; set; }
		[MsgPart]
		private uint UInt32 { get; set; }
		[MsgPart]
		private ulong UInt64 { get; set; }
		[MsgPart]
		private short Int16 { get; set; }
		[MsgPart]
		private int Int32 { get; set; }
		[MsgPart]
		private long Int64 { get; set; }
		[MsgPart]
		private float Float { get; set; }
		[MsgPart]
		private double Double { get; set; }
		[MsgPart]
		private SubMessageObject Sub { get; set; }

		public class SubMessageObject : MessageObject {
			[MsgPart]
			public byte[] Test1 { get; set; }
			[MsgPart]
			public byte[] Test2 { get; set; }
		}
	}
}

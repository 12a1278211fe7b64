/*
 * Frames a payload for the gauge link through four MsgPart properties: a recognition id byte, a
 * 16-bit payload length, the payload and a 16-bit checksum. Length and checksum are computed on
 * read and are byte-swapped to big-endian on a little-endian host. Their setters, and that of the
 * id, store nothing; they only compare the incoming value with the computed or fixed one and throw
 * on a mismatch.
 */
namespace RENRIDOR.Core.Application.GaugeMessage
{
    using System;
    using Message;

    public class STProtocol : MessageObject
    {
        private byte _RecognitionId = 0x00;
        private MessageObject _Payload = null;

        /// <summary>
        /// Swaps the two bytes, e.g. 0x1234 becomes 0x3412.
        /// </summary>
        protected ushort ChangeByteOrder(ushort value)
        {
            return (ushort)((((value & 0xff00) >> 8) |
                                    ((value & 0x00ff) << 8)));
        }

        protected ushort ChangeToLittleEndian(ushort value)
        {
            return (BitConverter.IsLittleEndian == true) ? value : ChangeByteOrder(value);
        }

        /// <summary>
        /// Swaps only on a little-endian host, so the value's in-memory bytes run from the high
        /// byte to the low byte.
        /// </summary>
        protected ushort ChangeToBigEndian(ushort value)
        {
            return (BitConverter.IsLittleEndian == true) ? ChangeByteOrder(value) : value;
        }

        public STProtocol(byte recognitionId, MessageObject content = null)
            : base()
        {
            _RecognitionId = recognitionId;
            // A null content is replaced by EmptyMessage, so Payload is set when PayloadLength and
            // Checksum read it.
            Payload = (content == null) ? EmptyMessage : content;
        }

        [MsgPart]
        public byte RecognitionId
        {
            get { return _RecognitionId; }
            set
            {
                // The id is fixed by the constructor; a different incoming id throws instead of
                // being stored.
                if (_RecognitionId != value)
                    throw new Exception("Invalid RecognitionId");
            }
        }

        [MsgPart]
        public ushort PayloadLength
        {
            // A 10-byte payload gives 0x000A, which is held as 0x0A00 on a little-endian host.
            get { return ChangeToBigEndian((ushort)Payload.Size); }
            set
            {
                if (PayloadLength != value)
                    throw new Exception("Invalid Length");
            }
        }

        [MsgPart]
        public MessageObject Payload
        {
            get { return _Payload; }
            set { _Payload = value; }
        }

        [MsgPart]
        public ushort Checksum
        {
            get
            {
                // Sums the id, both length bytes and every payload byte, wrapping modulo 65536.
                // Byte order of the length does not change the sum. Example: id 0x14 with payload
                // 01 02 gives 0x14 + 0x00 + 0x02 + 0x01 + 0x02 = 0x19.
                ushort tmpChecksum = 0x0000;
                tmpChecksum += _RecognitionId;
                tmpChecksum += (byte)((PayloadLength >> 8) & 0xFF);
                tmpChecksum += (byte)((PayloadLength) & 0xFF);

                byte[] vs = Payload.ByteStream;
                foreach (Byte b in vs)
                    tmpChecksum += b;
                    
                return ChangeToBigEndian(tmpChecksum);
            }
            set
            {
                if (Checksum != value)
                    throw new Exception("Invalid Checksum (is: " + Checksum.ToString("X2") + " should: " + value.ToString("X2") + ")");
            }
        }

        /// <summary>
        /// The full serialized frame size from the base Size; STResponse uses it to cut a frame
        /// from received bytes.
        /// </summary>
        public int Length
        {
            get { return Size; }
        }
    }
}

/*
 * Single-byte payload of the acknowledgement frame that answers a write request.
 */
namespace RENRIDOR.Core.Application.GaugeMessage
{
    using Message;

    public class STWriteResponse : MessageObject
    {
        private byte _Content = 0x00;

        [MsgPart]
        public byte Content
        {
            get { return _Content; }
            set { _Content = value; }
        }
    }
}

/*
 * Write half of STSocket, without the read pair. The request sends the content under the id with
 * bit 0x80 set. Its STResponse expects a one-byte STWriteResponse under that same id, and it
 * subscribes to the gauge port when constructed.
 */
namespace RENRIDOR.Core.Application.GaugeMessage
{
    using Hardware;
    using Telveren;
    using Message;

    public class STWriteSocket
    {
        private STResponse _WriteResponse;
        public STResponse WriteResponse
        {
            get { return _WriteResponse; }
            set { _WriteResponse = value; }
        }

        private STRequest _WriteRequest;
        public STRequest WriteRequest
        {
            get { return _WriteRequest; }
            set { _WriteRequest = value; }
        }

        public STWriteSocket(byte recognitionId, MessageObject content)
        {
            // For id 3 both frames use 0x83.
            WriteResponse = new STResponse(new STProtocol((byte)(recognitionId | 0x80), new STWriteResponse()));
            WriteRequest = new STRequest(new STProtocol((byte)(recognitionId | 0x80), content), WriteResponse);
        }
    }
}

/*
 * Builds the request/response pairs for one recognition id. A read sends an empty payload under
 * the plain id and expects the content back. A write sets bit 0x80 on the id, sends the content
 * and expects a one-byte STWriteResponse. The read response and the write request share the same
 * content object, so values read and values sent go through one instance.
 */
namespace RENRIDOR.Core.Application.GaugeMessage
{
    using Hardware;
    using Telveren;
    using Message;

    public class STSocket
    {
        private STResponse _ReadResponse;
        public STResponse ReadResponse
        {
            get { return _ReadResponse; }
            set { _ReadResponse = value; }
        }

        private STRequest _ReadRequest;
        public STRequest ReadRequest
        {
            get { return _ReadRequest; }
            set { _ReadRequest = value; }
        }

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

        public STSocket(byte recognitionId, MessageObject content)
        {
            Globals.Logger.Debug("STSocket: CheckProtocol " + recognitionId.ToString());

            ReadResponse = new STResponse(new STProtocol(recognitionId, content));
            ReadRequest = new STRequest(new STProtocol(recognitionId, null), ReadResponse);

            // For id 14 the write id is 14 | 0x80 = 0x8E.
            WriteResponse = new STResponse(new STProtocol((byte)(recognitionId | 0x80), new STWriteResponse()));
            WriteRequest = new STRequest(new STProtocol((byte)(recognitionId | 0x80), content), WriteResponse);
        }
    }
}

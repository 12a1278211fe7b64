/*
 * Wraps a named remote message whose payload carries one Base64Message part named "Data", and
 * exposes that part's raw byte array through Bytes.
 */
using System.Xml.Serialization;
using Telveren.Comm.Base;
using Telveren.Comm.Installationscheck;
using RENRIDOR.Core.Application.Connection;
using RENRIDOR.Core.Application.Message;
using RENRIDOR.Core.Application.Serialization;
using RENRIDOR.Core.Communication.Protocol;
using RENRIDOR.Types;
using Telveren.Core.Extensions;


namespace RENRIDOR.Core.Application.Remote
{
    public class ResourceMessage : RemoteBase
    {
        public ResourceMessage(string name) : base(name, new ResourceMessagePayload()) { }

        /// <summary>
        /// Reads and writes straight through to the payload's Base64Message, relying on the
        /// constructor having passed a ResourceMessagePayload to the base; any other payload type
        /// would fail this cast.
        /// </summary>
        public byte[] Bytes
        {
            get { return ((ResourceMessagePayload)Data).Data.Data; }
            set { ((ResourceMessagePayload)Data).Data.Data = value; }
        }


        public class ResourceMessagePayload : MessageObject
        {
            private Base64Message _data;

            [MsgPart]
            public Base64Message Data
            {
                get { return _data; }
                set { _data = value; }
            }
            public ResourceMessagePayload()
            {
                Data = new Base64Message("Data");
            }
        }
    }
}

using System;
using RENRIDOR.Core.Application.Message;
using static Telveren.Globals;

namespace RENRIDOR.Core.Application.Remote
{
    /// <summary>
    /// Remote message class for system types command
    /// </summary>
    /// <remarks>
    /// The Remote messge class tries to utilize the MessageObject base class.
    /// </remarks>
    class SystemTypesMessage : RemoteBase
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="name">remote message name</param>
        public SystemTypesMessage(string name)
            : base(name, new Payload())
        {

        }

        /// <summary>
        /// PartNumber A
        /// </summary>
        public string teilenummmerA
        {
            get
            {
                // Each getter reads the fields filled by the payload's MarshalledType setter;
                // before a valid message arrives they are empty strings.
                return ((Payload)this.Data).Type.partnumberA;
            }
        }

        /// <summary>
        /// PartNumber B
        /// </summary>
        public string teilenummmerB
        {
            get
            {
                return ((Payload)this.Data).Type.partnumberB;
            }
        }

        /// <summary>
        /// Type A
        /// </summary>
        public string typA
        {
            get
            {
                return ((Payload)this.Data).Type.typeA;
            }
        }

        /// <summary>
        /// Type B
        /// </summary>
        public string typB
        {
            get
            {
                return ((Payload)this.Data).Type.typeB;
            }
        }

        /// <summary>
        /// Remote message payload
        /// </summary>
        public class Payload : MessageObject
        {
            /// <summary>
            /// SystemTypes
            /// </summary>
            [MsgPart]
            public SystemTypesMessagePayload Type { get; set; }

            /// <summary>
            /// Costructor
            /// </summary>
            public Payload()
            {
                this.Type = new SystemTypesMessagePayload();
            }
        }

        /// <summary>
        /// Holds the part numbers and types read from one "name=value;" style system types message.
        /// </summary>
        public class SystemTypesMessagePayload : MessageObject
        {
            public string partnumberA { get; set; }
            public string partnumberB { get; set; }
            public string typeA { get; set; }
            public string typeB { get; set; }

            [MsgPart(CalcSizeMeth = "CalcSize")]
            public byte[] MarshalledType
            {
                get
                { return RemoteBase.ToBytes(this.partnumberA); }
                set
                {
                    var type = RemoteBase.ToString(value);

                    // Texts shorter than 55 characters are ignored without an error, so the four
                    // fields keep their previous values.
                    if (type.Length < 55)
                    {
                        // else string might be too short for processing
                        // jump out of function
                        return;
                    }

                    // Only line breaks at the ends are removed; spaces and any inner line breaks
                    // remain part of the values.
                    type = type.Trim(new char[]{'\n','\r'});

                    // for any case also cut out messages part names
                    if (type.Contains("TeilenummerA")) type = type.Replace("TeilenummerA", "");
                    if (type.Contains("TeilenummerB")) type = type.Replace("TeilenummerB", "");
                    if (type.Contains("TypA")) type = type.Replace("TypA", "");
                    if (type.Contains("TypB")) type = type.Replace("TypB", "");

                    var parts = type.Split(new char[] { '=',';' });
                    try
                    {
                        // The field order is fixed by position, so the sender must send part
                        // number A, part number B, type A, type B in that order.
                        this.partnumberA = parts[1].ToString();
                        this.partnumberB = parts[2].ToString();
                        this.typeA = parts[3].ToString();
                        this.typeB = parts[4].ToString();
                    }
                    catch (Exception exp)
                    {
                        // Fewer than five parts raises an index error here; fields assigned before
                        // it keep their new values.
                        Logger.LogException(exp);
                        string message = "Invalid SystemTypes: " + type;
                        RemoteProtocol.Error.Send(message);
                        throw new Exception(message);
                    }
                }
            }

            public SystemTypesMessagePayload()
            {
                this.partnumberA = "";
                this.partnumberB = "";
                this.typeA = "";
                this.typeB = "";
            }

            public int CalcSize(byte[] data)
            {
                // Size is the count of characters before the first '\0', or the whole text if none
                // is present.
                var msg = RemoteBase.ToString(data);

                // take message up to the first message end char '\0'
                string[] parts;
                string result;
                parts = msg.Split(new char[] { '\0' });
                result = parts[0];

                return result.Length;
            }

        }
    }
}

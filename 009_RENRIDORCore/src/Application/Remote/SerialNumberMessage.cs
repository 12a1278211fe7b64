/*
 * Carries a serial number inside a named remote message: the outer Payload holds one
 * SerialNumberMessagePayload part, whose MarshalledType property turns the serial text into bytes
 * and back. When the bytes are set, only a 21-character field is parsed: the 12-digit number is
 * cut out and checked against two ranges. Any other length except 0 or 10 is reported on the
 * remote error channel and thrown. The serialnumber getter returns the accepted value, or an empty
 * string.
 */
using System;

using Telveren.Comm.Base;
using Telveren.Comm.Installationscheck;
using RENRIDOR.Core.Application.Serialization;
using RENRIDOR.Core.Communication.Protocol;
using Telveren.Core.Extensions;
using Telveren.Core.Graph;
using RENRIDOR.Core.Communication.CDF;
using RENRIDOR.Core.Application.Message;

namespace RENRIDOR.Core.Application.Remote
{
    class SerialNumberMessage: RemoteBase
    {
        public SerialNumberMessage(string name)
            : base(name, new Payload())
        {
        }

        public string serialnumber
        {
            get { return ((Payload) Data).Type.serial; }
        }


        public class Payload : MessageObject
        {
            private SerialNumberMessagePayload _snmp;

            [MsgPart]
            public SerialNumberMessagePayload Type
            {
                get { return _snmp; }
                set { _snmp = value; }
            }
            public Payload()
            {
                Type = new SerialNumberMessagePayload();
            }
        }

        public class SerialNumberMessagePayload : MessageObject
        {
            private string _serialnumber;

            public string serial
            {
                get { return _serialnumber; }
                set { _serialnumber = value; }
            }

            [MsgPart(CalcSizeMeth = "CalcSize")]
            public byte[] MarshalledType
            {
                get
                {
                    return RemoteBase.ToBytes(serial);
                }
                set
                {
                    // Lengths 0 and 10 return without touching serial, so it keeps the "" set by
                    // the constructor.
                    var array = RemoteBase.ToString(value);
                    if (array.Length == 0)
                        return;
                    if (array.Length == 10)
                        return;


                    if (array.Length == 21)
                    {
                        try
                        {
                            long sn = 0L;
                            // Example: a 21-character field whose characters at index 7 through 18
                            // are "106123456789" gives sn = 106123456789, which lies inside the
                            // first range, so serial becomes that text. Both bounds are exclusive,
                            // so 106000000000 itself is rejected.
                            string serial = array.Substring(7, 12);
                            sn = Convert.ToInt64(serial);
                            if ((sn > 106000000000L && sn < 106999999999L) || (sn > 500000000000L && sn < 500999999999L))
                                this.serial = serial;
                            else throw new Exception("SNR: Not in Range");
                        }
                        catch (Exception e)
                        {
                            // A non-numeric substring and the out-of-range throw both land here,
                            // so each is logged, sent as an error and rethrown as a plain
                            // Exception that carries the raw field.
                            Telveren.Globals.Logger.LogException(e);
                            var message1 = "Invalid serial number: " + array + ".\n";
                            RemoteProtocol.Error.Send(message1);

                            throw new Exception(message1);
                        }
                    }
                    else
                    {
                        var message = "Invalid serial number: " + array + ".\n";
                        RemoteProtocol.Error.Send(message);
                        throw new Exception(message);
                    }

                }
            }

            public SerialNumberMessagePayload()
            {
                serial = "";
            }

            /// <summary>
            /// Named as the size method in the MsgPart attribute. It counts only the characters
            /// before the first NUL, so trailing zero padding is left out.
            /// </summary>
            public int CalcSize(byte[] data)
            {
                String originalData = RemoteBase.ToString(data);
                String result = originalData.Split(new char[] { '\x0' })[0];
                return result.Length;
            }

        }
    }
}

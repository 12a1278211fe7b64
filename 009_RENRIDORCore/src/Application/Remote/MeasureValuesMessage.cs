/*
 * Carries measure values as key/value pairs in a remote message: callers fill Values, then
 * Send(name) sets the command name and delegates to the base send.
 */
using System.Collections.Generic;

namespace RENRIDOR.Core.Application.Remote
{
    /// <summary>
    /// Message with measure values; Send sets the CMD before sending the message
    /// </summary>
    public class MeasureValuesMessage : RemoteBase
    {
        /// <summary>
        /// Init this class
        /// </summary>
        public MeasureValuesMessage()
         :base("",new MeasureValuesPayload())
        {
         
        }

        /// <summary>
        /// Casts Data to the payload set in the constructor and hands out its live dictionary, so
        /// edits here change what is sent.
        /// </summary>
        public Dictionary<string, string> Values { get {return ((MeasureValuesPayload)Data).Values.KeyValuePairs;} }

        public virtual void Send(string name)
        {
            // The command name is set before base.Send so the outgoing message carries it.
            SetCMD(name);
            base.Send();
        }


        public class MeasureValuesPayload : Application.Message.MessageObject
        {
            KeyValueMessage ko;
            [Application.Message.MsgPart]
            public KeyValueMessage Values { get { return ko; } set{ko=value; } }
            public MeasureValuesPayload():base()
            {
                // The payload starts with an empty key/value set.
                Values = new KeyValueMessage("");
            }
        }
    }
}

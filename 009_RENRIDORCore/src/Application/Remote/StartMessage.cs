/*
 * Builds a named start message from a procedure number, a ruleset array and a schutzklassen array.
 * The arrays go into a Payload with four message parts, while Procedure is kept only on the
 * message object. The accessors read the ruleset and SK values and the option and threshold
 * key/value pairs back out of that payload.
 */
using System.Collections.Generic;

using RENRIDOR.Core.Application.Active;
using RENRIDOR.Core.Application.Message;
using RENRIDOR.Types;

using Telveren.Comm.Installationscheck;
using Telveren.Core.Base;

namespace RENRIDOR.Core.Application.Remote
{
    public class StartMessage: RemoteBase
    {
        public StartMessage(string name, int procedure, int[] ruleset, int[] schutzklassen)
            : base(name, new Payload(ruleset, schutzklassen))
        {
            // Procedure is set after base construction and is not one of the payload's MsgPart
            // members.
            Procedure = procedure;
        }

        /// <summary>
        /// Returns the Ruleset value of the VDEMessage that was built from the ruleset array.
        /// </summary>
        public int VDE
        {
            get { return ((Payload) Data).VDE.Ruleset; }
        }

        public int SK
        {
            get { return ((Payload) Data).SK.SK; }
        }

        public int Procedure { get; set; }


        /// <summary>
        /// Both dictionaries come from KeyValueMessage parts that the Payload constructor creates
        /// with just the names "Options" and "Thresholds".
        /// </summary>
        public Dictionary<string, string> Options
        {
            get { return ((StartMessage.Payload)Data).Options.KeyValuePairs; }
        }

        public Dictionary<string, string> Thresholds
        {
            get { return ((StartMessage.Payload)Data).Thresholds.KeyValuePairs; }
        }

        public class Payload: MessageObject
        {
            private VDEMessage _vdem;
            private SKMessage _skm;
            private KeyValueMessage options;
            private KeyValueMessage thresholds;

            [MsgPart]
            public VDEMessage VDE
            {
                get { return _vdem; }
                set { _vdem = value; }
            }

            [MsgPart]
            public SKMessage SK
            {
                get { return _skm; }
                set { _skm = value; }
            }


            [MsgPart]
            public KeyValueMessage Options
            {
                get { return options; }
                set { options = value; }
            }


            [MsgPart]
            public KeyValueMessage Thresholds
            {
                get { return thresholds; }
                set { thresholds = value; }
            }


            /// <summary>
            /// Creates all four parts up front and passes the ruleset and schutzklassen arrays on
            /// to VDEMessage and SKMessage.
            /// </summary>
            public Payload(int[] ruleset, int[] schutzklassen)
            {
                VDE = new VDEMessage(ruleset);
                SK = new SKMessage(schutzklassen);
                Options = new KeyValueMessage("Options");
                Thresholds = new KeyValueMessage("Thresholds");
            }
        }
    }
}

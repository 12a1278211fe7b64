using System;
using System.Linq;
using RENRIDOR.Core.Application.Message;

namespace RENRIDOR.Core.Application.Remote
{
    /// <summary>
    /// VDE standard message
    /// </summary>
    public class VDEMessage : MessageObject
    {
        /// <summary>
        /// VDE standards/rule sets (1,3,2)
        /// </summary>
        /// <remarks>
        /// DIN VDE 0701 = 1
        /// DIN VDE 0544 = 3
        /// DIN VDE 0751 = 2
        /// </remarks>
        public int[] Rulesets { get; set; }

        /// <summary>
        /// Norm als String (VDE701, VDE544 oder VDE751)
        /// </summary>
        public string Norm { get; set; }

        /// <summary>
        /// Ruleset
        /// </summary>
        public int Ruleset { get; set; }

        /// <summary>
        /// CalcSize only accepts data that begins with "VDE" and then claims six bytes, which
        /// matches the length of VDE701, VDE544 and VDE751.
        /// </summary>
        [MsgPart(CalcSizeMeth = "CalcSize")]
        public byte[] MarshalledNorm
        {
            get { return RemoteBase.ToBytes(this.Norm); }
            set
            {
                // The ruleset ids do not follow the standard numbers in order: VDE701 is 1, VDE751
                // is 2 and VDE544 is 3, matching the Rulesets remarks.
                var vde = RemoteBase.ToString(value);
                var vdeid = -1;
                string message;

                // VDE701?
                if (vde == "VDE701")
                {
                    vdeid = 1;
                }

                // VDE544?
                else if (vde == "VDE544")
                {
                    vdeid = 3;
                }

                // VDE751?
                else if (vde == "VDE751")
                {
                    vdeid = 2;
                }

                // Unknown VDE?
                else
                {
                    message = "Invalid VDE: " + vde + "\n"
                        + "Recognized VDEs are: VDE701, VDE544, VDE751.\n"
                        + "The current procedure supports: " + this.SupportedVDEs();
                    this.SendError(message);
                    throw new Exception(message);
                }

                // Check if Ruleset is supported
                if (this.Rulesets.Contains(vdeid))
                {
                    // all good, set Ruleset property
                    this.Ruleset = vdeid;
                }
                else
                {
                    // Reached for a recognized standard the procedure does not list; Ruleset and
                    // Norm keep their previous values because the throw comes first.
                    message = "The procedure does not support " + vde + ".\n"
                        + "Supported are: " + this.SupportedVDEs();
                    this.SendError(message);
                    throw new Exception(message);
                }

                // Set VDE property
                this.Norm = vde;
            }
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="rulesets">rulesets</param>
        public VDEMessage(int[] rulesets)
        {
            // store rulesets
            this.Rulesets = rulesets;

            // initialize VDE
            this.Norm = string.Empty;
        }

        /// <summary>
        /// calculate message size
        /// </summary>
        /// <param name="data">data</param>
        /// <returns>message length</returns>
        public int CalcSize(byte[] data)
        {
            // length of VDE standard format
            var idx = RemoteBase.SearchBytes(data, RemoteBase.ToBytes("VDE"));
            // A match anywhere other than the start, or no match at all, means the message does
            // not begin with "VDE".
            if (idx != 0)
            {
                throw new Exception("insufficient bytes");
            }

            return 6;
        }

        private void SendError(string error)
        {
            RemoteProtocol.Error.Send(error);
        }

        private string SupportedVDEs()
        {
            var result = "";
            // Unknown ids add no name, and an empty Rulesets array gives an empty list in the
            // error text.
            foreach (var ruleset in this.Rulesets)
            {
                // DIN VDE 0701
                if (ruleset == 1)
                {
                    result += "VDE701";
                }

                // DIN VDE 0544
                else if (ruleset == 3)
                {
                    result += "VDE544";
                }

                // DIN VDE 0751
                else if (ruleset == 2)
                {
                    result += "VDE751";
                }

                // Compares by value, so a repeated last id also loses its separator.
                if (ruleset != this.Rulesets.Last())
                {
                    result += ", ";
                }
            }

            return result;
        }
    }
}

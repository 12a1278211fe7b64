/*
 * Reads a protection-class token such as "SK2" from message bytes, checks it against the classes
 * the current procedure allows, and keeps both its text and its number. CalcSize gives the
 * framework the part's length, and the MarshalledSK setter then maps the token to 1, 2 or 3.
 * Unknown or unsupported tokens are reported through RemoteProtocol.Error and then thrown as
 * exceptions. The constructor must set Schutzklassen before any bytes are assigned.
 */
using System;
using System.Linq;
using RENRIDOR.Core.Application.Message;

namespace RENRIDOR.Core.Application.Remote
{
    /// <summary>
    /// Schutzklassenmeldung
    /// </summary>
    public class SKMessage : MessageObject
    {
        /// <summary>
        /// Schutzklassen (1,2,3)
        /// </summary>
        public int[] Schutzklassen { get; set; }

        /// <summary>
        /// Schutzklasse als String (SK{1,2,3})
        /// </summary>
        public string Schutzklasse { get; set; }

        /// <summary>
        /// Schutzklasse (1,2,3)
        /// </summary>
        public int SK { get; set; }

        /// <summary>
        /// The attribute names CalcSize as the method that decides how many bytes this part takes.
        /// </summary>
        [MsgPart(CalcSizeMeth = "CalcSize")]
        public byte[] MarshalledSK
        {
            get { return RemoteBase.ToBytes(this.Schutzklasse); }
            set
            {
                var sk = RemoteBase.ToString(value);
                // Never stays -1 past the checks, because the final else branch throws.
                var skid = -1;
                string message;

                // SK1
                if (sk == "SK1")
                {
                    skid = 1;
                }

                // SK2
                else if (sk == "SK2")
                {
                    skid = 2;
                }

                // SK3
                else if (sk == "SK3")
                {
                    skid = 3;
                }

                // Unknown SK?
                else
                {
                    message = "Invalid SK: " + sk + "\n"
                        + "Recognized SKs are: SK1, SK2, SK3.\n"
                        + "The current procedure supports: " + this.SupportedSks();
                    // The error goes to the remote side before the throw, and SK and Schutzklasse
                    // keep their old values.
                    this.SendError(message);
                    throw new Exception(message);
                }

                // Wird die SK vom Verfahren unterstützt?
                if (this.Schutzklassen.Contains(skid))
                {
                    // alles klar, SK Unterstützung ist gegeben
                    this.SK = skid;
                }
                else
                {
                    // Reached for a recognized token that is not allowed, e.g. Schutzklassen {1,2}
                    // with "SK3".
                    message = "The procedure does not support " + sk + ".\n"
                        + "Supported are: " + this.SupportedSks();
                    this.SendError(message);
                    throw new Exception(message);
                }

                // Set SK property
                this.Schutzklasse = sk;
            }
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="schutzklassen">Schutzklassen</param>
        public SKMessage(int[] schutzklassen)
        {
            // Schutzklassen speichern
            this.Schutzklassen = schutzklassen;

            // SK initialisieren
            this.Schutzklasse = string.Empty;
        }

        /// <summary>
        /// Kalkuliere Message-Länge
        /// </summary>
        /// <param name="data">Daten</param>
        /// <returns>Länge der Message</returns>
        public int CalcSize(byte[] data)
        {
            // Länge für Schutzklassenmeldung
            int idx = RemoteBase.SearchBytes(data, RemoteBase.ToBytes("SK"));
            // The bytes must begin with "SK"; a match at any other position is rejected.
            if (idx != 0)
            {
                throw new Exception("insufficient bytes");
            }

            // Fixed length: "SK" plus one digit, so from "SK2..." only "SK2" is taken.
            return 3;
        }

        private void SendError(string error)
        {
            RemoteProtocol.Error.Send(error);
        }

        private string SupportedSks()
        {
            var result = "";

            foreach (var sk in this.Schutzklassen)
            {
                if (sk == 1)
                {
                    result += "SK1";
                }
                else if (sk == 2)
                {
                    result += "SK2";
                }
                else if (sk == 3)
                {
                    result += "SK3";
                }

                // A comma follows each entry whose value differs from the last element, so {1,3}
                // gives "SK1, SK3".
                if (sk != this.Schutzklassen.Last())
                {
                    result += ", ";
                }
            }

            return result;
        }
    }
}

using System;
using System.Linq;

namespace RENRIDOR.App.Forms.Setup
{
    /// <summary>
    /// Maske für Seriennummern, die aus genau 12 Ziffern bestehen
    /// </summary>
    public class SerialnumberMask : Telveren.IMask
    {
        private const int MAX_LENGTH = 12;

        /// <summary>
        /// Prüft, ob die Eingabe aus genau 12 Ziffern besteht
        /// </summary>
        public bool Match(string aspirant)
        {
            // Null, empty and any length other than 12 fail before the characters are checked.
            if (string.IsNullOrEmpty(aspirant) || aspirant.Length != MAX_LENGTH)
                return false;

            else
                return aspirant.All(f => Char.IsNumber(f));
        }

        public string Truncate(string aspirant)
        {
            // Returns the input unchanged, so only Match restricts the value.
            return aspirant;
        }

        public string Sanitize(string aspirant)
        {
            return aspirant;
        }
    }
}

using Telveren;
using System.Text.RegularExpressions;

namespace RENRIDOR.Core.Gui.Masks
{
    /// <summary>
    /// Accepts text containing four dot-separated numbers from 0 to 255.
    /// </summary>
    public class IPv4Mask : IMask
    {
        public Regex Regex { get; set; }

        public IPv4Mask()
        {
            // The pattern is not anchored to the whole string, so Match succeeds on any text
            // containing such an address.
            this.Regex = new Regex(@"\b((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)(\.|$)){4}\b", RegexOptions.Compiled);
        }

        public string Truncate(string aspirant)
        {
            //never causes rounding errors
            return aspirant;
        }

        public bool Match(string aspirant)
        {
            return Regex.Match(aspirant).Success;
        }

        public string Sanitize(string aspirant)
        {
            // no prefix or seperator as having a rule is allowed
            return aspirant;
        }
    }
}

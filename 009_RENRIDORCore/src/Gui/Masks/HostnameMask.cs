/*
 * Accepts a name of 1 to 15 ASCII characters that contains none of \ / : * ? " < > | or '.', so
 * "PC-01" passes and "host.local" fails on the dot. Truncate and Sanitize return the input
 * unchanged.
 */
using Telveren;

namespace RENRIDOR.Core.Gui.Masks
{
    public class HostnameMask : IMask
    {
        public bool Match(string aspirant)
        {
            bool aspirantIsRight = true;

            // Each character must be below 128. An empty string passes this loop but fails the
            // length test below.
            foreach (char c in aspirant)
                aspirantIsRight &= (c < 128);

            aspirantIsRight &= (aspirant.Length > 0);
            aspirantIsRight &= (aspirant.Length < 16);
            aspirantIsRight &= (!aspirant.Contains(@"\"));
            aspirantIsRight &= (!aspirant.Contains(@"/"));
            aspirantIsRight &= (!aspirant.Contains(@":"));
            aspirantIsRight &= (!aspirant.Contains(@"*"));
            aspirantIsRight &= (!aspirant.Contains(@"?"));
            aspirantIsRight &= (!aspirant.Contains("\""));
            aspirantIsRight &= (!aspirant.Contains(@"<"));
            aspirantIsRight &= (!aspirant.Contains(@">"));
            aspirantIsRight &= (!aspirant.Contains(@"|"));
            aspirantIsRight &= (!aspirant.Contains(@"."));

            return aspirantIsRight;
        }

        public string Truncate(string aspirant)
        {
            return aspirant;
        }


        public string Sanitize(string aspirant)
        {
            return aspirant;
        }
    }
}

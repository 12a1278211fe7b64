/*
 * Validates and normalizes decimal text typed on the keyboard. Match parses the text in the
 * current culture and checks the optional bounds and the number of digits after a comma. Sanitize
 * keeps only the last ',' or '.' as the decimal delimiter and replaces it with the current
 * culture's separator. Truncate rounds to Precision. Any limit left null is not checked.
 */
using Telveren;
using Telveren.Gui.Controls;
using System;
using System.Globalization;

namespace RENRIDOR.Core.Gui.Masks
{
    public class DecimalMask : IMask
    {
        private double? Min { get; set; }
        private double? Max { get; set; }
        private long? Precision { get; set; }

        public DecimalMask(double? max = null,
                           double? min = null,
                           long? precision = null)
        {
            this.Max = max;
            this.Min = min;
            this.Precision = precision;
        }

        public bool Match(string aspirant)
        {
            bool aspirantIsRight = true;
            try
            {
                // Parses in the current culture. Unparsable text throws, is logged, and makes the
                // result false.
                double candidate = Convert.ToDouble(aspirant);
                aspirantIsRight = aspirantIsRight && (!Min.HasValue || Min.Value <= candidate);
                aspirantIsRight = aspirantIsRight && (!Max.HasValue || Max.Value >= candidate);
                // Counts the characters after the first comma. With precision 2, "1,234" has 3 and
                // fails, and text without a comma passes.
                aspirantIsRight = aspirantIsRight && (!Precision.HasValue || ((aspirant.IndexOf(",") == -1) || (aspirant.Length - (aspirant.IndexOf(",") + 1) <= Precision.Value)));
            }
            catch (Exception e)
            {
                Globals.Logger.LogException(e);
                aspirantIsRight = false;
            }
            return aspirantIsRight;
        }

        public string Truncate(string aspirant)
        {
            // Rounds to Precision digits and formats in the current culture. A null Precision
            // returns the text untouched.
            return Precision == null ? aspirant : Math.Round(Convert.ToDouble(aspirant), (int)Precision.Value).ToString();
        }

        public string Sanitize(string aspirant)
        {
            char desiredDelimiter = Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            // The last delimiter of either kind is taken as the decimal point and earlier ones are
            // dropped. In a ',' culture, "1.234,5" has the delimiter at position 5 and becomes
            // "1234" + ',' + "5" = "1234,5". Text without a delimiter is returned unchanged.
            int posDelimiter = Math.Max(aspirant.LastIndexOf(','), aspirant.LastIndexOf('.')); //beginning from back
            if (posDelimiter != -1)
            {
                int sanitationLength = aspirant.Length - posDelimiter;
                if (sanitationLength != 0)
                {
                    aspirant = aspirant.Substring(0, posDelimiter).Replace(",", "").Replace(".", "")
                        + desiredDelimiter + aspirant.Substring(posDelimiter + 1).Replace(",", "").Replace(".", "");
                }
            }
            return aspirant;
        }
    }
}

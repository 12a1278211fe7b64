using Telveren;
using System;
using System.Collections.Generic;

namespace RENRIDOR.Core.Gui.Masks
{
    /// <summary>
    /// Accepts integers by explicit allow/deny lists first, then by optional bounds.
    /// </summary>
    public class IntegerMask : IMask
    {
        private long? Min { get; set; }
        private long? Max { get; set; }
        private Dictionary<long, bool> RuleSet { get; set; }

        /// <summary>
        /// If whiteList or blackList are not null only values out of these set's are valid.
        /// If a white- and blacklist are given a value is right if its in the whitelist and not in the blacklist.
        /// </summary>
        /// <param name="max">right value are smaller or equal.</param>
        /// <param name="min">right values are bigger or equal.</param>
        /// <param name="whiteList">only these values are valid. If only whitelist is given, max and min should not be set.</param>
        /// <param name="blackList">no values in this list are valid. If the white- and blacklist are both given, their intersection should be empty.</param>
        public IntegerMask(long? max = null,
                           long? min = null,
                           List<long> whiteList = null,
                           List<long> blackList = null)
        {
            this.Max = max;
            this.Min = min;
            //copy all values in the ruleDictionary
            this.RuleSet = new Dictionary<long, bool>();
            if (whiteList != null)
            {
                foreach (long rightValue in whiteList)
                {
                    // Duplicates in the white list just overwrite the same entry.
                    RuleSet[rightValue] = true;
                }
            }
            if (blackList != null)
            {
                foreach (long wrongValue in blackList)
                {
                    // A value in both lists throws, so the constructor fails rather than letting
                    // one list win.
                    if (RuleSet.ContainsKey(wrongValue) && RuleSet[wrongValue])
                    {
                        throw new Exception("White- and blacklist are in conflict");
                    }
                    RuleSet[wrongValue] = false;
                }
            }
        }

        public bool Match(string aspirant)
        {
            //The matching value is tested against the ruleset, afterwards the default borders are evaluated

            bool aspirantIsRight = true;
            try
            {
                long aspirantValue = Convert.ToInt64(aspirant);
                // A listed value decides alone: a whitelisted value outside Min/Max still passes,
                // a blacklisted one inside fails.
                if (RuleSet.ContainsKey(aspirantValue))
                {
                    aspirantIsRight = RuleSet[aspirantValue];
                }
                else
                {
                    // Bounds are inclusive: with Min 1 and Max 10, both 1 and 10 pass.
                    aspirantIsRight &= (!Min.HasValue || !(Min.Value > aspirantValue));
                    aspirantIsRight &= (!Max.HasValue || !(Max.Value < aspirantValue));
                }
            }
            catch (Exception e)
            {
                Globals.Logger.LogException(e);
                // Non-numeric or overflowing text is logged and rejected.
                aspirantIsRight = false;
            }
            return aspirantIsRight;
        }

        public string Sanitize(string aspirant)
        {
            //IntegerMask has no free parameters
            return aspirant;
        }

        public string Truncate(string aspirant)
        {
            /*
             * IntegerMask never causes rounding errors because fraction numbers
             * that happen due to Match's conversion from double to int are not captured
             * */
            return aspirant;
        }

    }
}

/*
 * A rating that never marks a value weaker or stronger, so MapThreshold always shows it in black.
 */
using Telveren;

namespace RENRIDOR.Core.Gui.Ratings
{
    public class Irrelevant : IRating
    {
        public static Irrelevant Instance = new Irrelevant();

        public bool IsWeaker(double value, object obj, string defaultPropName)
        {
            return false;
        }

        public bool IsStronger(double value, object obj, string defaultPropName)
        {
            return false;
        }
    }
}

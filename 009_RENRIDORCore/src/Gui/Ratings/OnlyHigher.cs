/*
 * Flags a value lying above the reference by more than Constants.Tolerance as weaker, like
 * HigherIsWeaker. It never reports stronger, so lower values stay black.
 */
using Telveren;

namespace RENRIDOR.Core.Gui.Ratings
{
    public class OnlyHigher : IRating
    {
        public static OnlyHigher Instance = new OnlyHigher();

        public bool IsWeaker(double value, object obj, string defaultPropName)
        {
            bool b;
            try
            {
                if ((obj != null) && (defaultPropName != null))
                {
                    // The unboxing cast requires a property of type double. Any failure yields
                    // false.
                    double defaultValue = (double)obj.GetType().GetProperty(defaultPropName).GetValue(obj, null);
                    b = ((value - defaultValue) > Constants.Tolerance);
                }
                else
                {
                    b = false;
                }
            }
            catch
            {
                b = false;
            }
            return b;
        }

        public bool IsStronger(double value, object obj, string defaultPropName)
        {
            return false;
        }
    }
}

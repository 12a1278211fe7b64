/*
 * Rates a value as unfavorable when it lies above a reference value, which is read by reflection
 * from a named property of an object. A difference within Constants.Tolerance counts as neither
 * weaker nor stronger. A null object or name, or any failure while reading the property, gives
 * false.
 */
using Telveren;

namespace RENRIDOR.Core.Gui.Ratings
{
    /// <summary>
    /// Simple Rating that means unfavorable when the rating is above the default
    /// </summary>
    public class HigherIsWeaker : IRating
    {

        /// <summary>
        /// Shared instance. The class holds no state.
        /// </summary>
        public static HigherIsWeaker Instance = new HigherIsWeaker();

        public bool IsWeaker(double value, object obj, string defaultPropName)
        {
            bool b;
            try
            {
                if ((obj != null) && (defaultPropName != null))
                {
                    // The cast unboxes, so the property must be exactly of type double. A missing
                    // property or any other type throws, and the catch turns that into false.
                    double defaultValue = (double)obj.GetType().GetProperty(defaultPropName).GetValue(obj, null);
                    // With a reference of 10 and a value of 10.5, the result is weaker only if 0.5
                    // exceeds Constants.Tolerance.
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
            bool b;
            try
            {
                if ((obj != null) && (defaultPropName != null))
                {
                    double defaultValue = (double)obj.GetType().GetProperty(defaultPropName).GetValue(obj, null);
                    // Mirror of IsWeaker: the value must lie below the reference by more than the
                    // tolerance.
                    b = ((defaultValue - value) > Constants.Tolerance);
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
    }
}

/*
 * Rates a value as unfavorable when it lies below a reference value, which is read by reflection
 * from a named property of an object. A value above the reference is rated stronger. Differences
 * within Constants.Tolerance count as neither. A null object or name, or any failure while reading
 * the property, gives false.
 */
using Telveren;

namespace RENRIDOR.Core.Gui.Ratings
{
    /// <summary>
    /// Simple Rating that means unfavorable when the rating is below the default
    /// </summary>
    public class LowerIsWeaker : IRating
    {

        /// <summary>
        /// Shared instance. The class holds no state.
        /// </summary>
        public static LowerIsWeaker Instance = new LowerIsWeaker();

        public bool IsWeaker(double value, object obj, string defaultPropName)
        {
            bool b;
            try
            {
                if ((obj != null) && (defaultPropName != null))
                {
                    // The unboxing cast requires a property of type double. Any other type, or a
                    // missing property, throws and yields false.
                    double defaultValue = (double)obj.GetType().GetProperty(defaultPropName).GetValue(obj, null);
                    // With a reference of 10 and a value of 9, the result is weaker if 1 exceeds
                    // Constants.Tolerance.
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

        public bool IsStronger(double value, object obj, string defaultPropName)
        {
            bool b;
            try
            {
                if ((obj != null) && (defaultPropName != null))
                {
                    double defaultValue = (double)obj.GetType().GetProperty(defaultPropName).GetValue(obj, null);
                    // Mirror of IsWeaker: the value must exceed the reference by more than the
                    // tolerance.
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
    }
}

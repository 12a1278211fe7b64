namespace Telveren
{
    /// <summary>
    /// Tells whether a limit value is stricter or looser than the one the object holds in the
    /// named property.
    /// </summary>
    public interface IRating
    {
        bool IsStronger(double value, object obj, string defaultPropName);
        bool IsWeaker(double value, object obj, string defaultPropName);
    }
}

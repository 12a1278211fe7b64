namespace Telveren.Core.Hardware.Gauge.Message
{
    /// <summary>
    /// Test current of the protective conductor resistance measurement.
    /// </summary>
    public enum RpeCurrent
    {
        None,
        RpeGW600mA,
        RpeGW10A
    }
}

namespace Telveren.Core.Logging
{
    /// <summary>
    /// The level a logger is created with; the same numbers as LogLevel.
    /// </summary>
    public class DebugLevel : LogLevel
    {
    }
}

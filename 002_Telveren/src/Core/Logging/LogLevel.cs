namespace Telveren.Core.Logging
{
    /// <summary>
    /// Log levels as ints, the indices of AbstractLogger.STR_LEVEL.
    /// </summary>
    public class LogLevel
    {
        public const int Alert = 1;
        public const int Emergency = 2;
        public const int Error = 3;
        public const int Warning = 4;
        public const int Notice = 5;
        public const int Info = 6;
        public const int Debug = 7;
        public const int Trace = 8;
        public const int Spam = 9;
    }
}

using System;

namespace Telveren.Core.Logging
{
    /// <summary>
    /// The program's log (Globals.Logger).
    /// </summary>
    public interface ILogger
    {
        void Debug(string message);
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void User(string message);
        void LogException(Exception ex);
    }
}

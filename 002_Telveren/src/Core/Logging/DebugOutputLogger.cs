/*
 * Writes log messages to the debugger output through System.Diagnostics.Debug, as one
 * AbstractLogger implementation. LogMessage picks a layout from Format while holding a
 * per-instance lock. directLogger always prefixes the current time and takes no lock. A static
 * constructor creates a shared DefaultInstance named "Console".
 */
using System;
using System.Diagnostics;

namespace Telveren.Core.Logging
{
    public class DebugOutputLogger : AbstractLogger
    {
        /// <summary>
        /// Set once by the static constructor, but public and not readonly, so callers can replace
        /// it.
        /// </summary>
        public static DebugOutputLogger DefaultInstance;

        static DebugOutputLogger()
        {
            DefaultInstance = new DebugOutputLogger(){Name = "Console"};
        }

        public enum DisplayFormat
        {
            /// <summary>
            /// only display message
            /// </summary>
            MESSAGE = 0,

            /// <summary>
            /// display message with date
            /// display serv name
            /// </summary>
            DATE_NAME_MESSAGE
        }

        /// <summary>
        /// Read by LogMessage on every call; directLogger ignores it.
        /// </summary>
        public DisplayFormat Format = DisplayFormat.DATE_NAME_MESSAGE;

        /// <summary>
        /// Makes concurrent LogMessage calls on one instance write one after another.
        /// </summary>
        readonly Object DebugLogMessageSyncObject = new Object();

        public DebugOutputLogger()
        {
        }

        public DebugOutputLogger(string name, int level)
            : base(name, level)
        {
        }

        /// <summary>
        /// Ignores category and type and does not use the lock that LogMessage takes.
        /// </summary>
        public override void directLogger(string category, string message, int type)
        {
            System.Diagnostics.Debug.WriteLine(DateTime.Now + ": " + message);
            message = null;
        }

        protected override void LogMessage(string category, string message)
        {
            lock (DebugLogMessageSyncObject)
            {
                switch (Format)
                {
                    case DisplayFormat.DATE_NAME_MESSAGE:
                        System.Diagnostics.Debug.WriteLine(DateTime.Now + ": " + message);
                        break;
                    case DisplayFormat.MESSAGE:
                        System.Diagnostics.Debug.WriteLine(message);
                        break;
                    // Reached only by a Format value cast from an int other than 0 or 1; it gets
                    // the same timestamped layout as DATE_NAME_MESSAGE.
                    default:
                        System.Diagnostics.Debug.WriteLine(DateTime.Now + ": " + message);
                        break;
                }
            }
        }
    }
}

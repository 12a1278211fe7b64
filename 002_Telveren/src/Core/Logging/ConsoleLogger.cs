/*
 * Provides a shared DefaultInstance named Console, created by the static constructor before the
 * type is first used, plus a Format setting that LogMessage switches on.
 */
using System;

namespace Telveren.Core.Logging
{
    public class ConsoleLogger : AbstractLogger
    {
        static ConsoleLogger()
        {
            DefaultInstance = new ConsoleLogger();
            DefaultInstance.Name = "Console";
        }

        public enum DisplayFormat { MESSAGE, DATE_NAME_MESSAGE };
        public DisplayFormat Format = DisplayFormat.DATE_NAME_MESSAGE;
        public static ConsoleLogger DefaultInstance;
        public ConsoleLogger() : base() { }
        /// <summary>
        /// Passes name and level straight to the base, whereas the parameterless constructor takes
        /// level 5 and the name "default".
        /// </summary>
        public ConsoleLogger(string name, int level)
            : base(name, level)
        {
        }
        public override void directLogger(string category, string message, int type)
        {
            ;
        }

        protected override void LogMessage(string category, string message)
        {
            switch (Format)
            {
                case DisplayFormat.DATE_NAME_MESSAGE:
                    break;
                case DisplayFormat.MESSAGE:
                    break;
            }
        }
    }
}

/*
 * Fans log messages out to a list of sub-loggers. Log filters by the container's own level and
 * forwards each message to every sub-logger, which filters again. directLogger routes queued
 * messages to fixed list positions by type code.
 */
using System;
using System.Collections.Generic;

namespace Telveren.Core.Logging
{
    public class ContainerLogger : AbstractLogger
    {

        private readonly object LogSyncObject = new object();

        /// <summary>
        /// The default level 9 (SPAM) lets every named level through to the sub-loggers.
        /// </summary>
        public ContainerLogger(string name, int level = 9) : base(name, level)
        {
            SubLogger = new List<AbstractLogger>();
        }
        public List<AbstractLogger> SubLogger { get; set; }

        public override void Log(string category, string message, int level)
        {
            if (level == Logging.LogLevel.Debug && (!Globals.LOGGING_Debug_Enabled))
            {
                System.Diagnostics.Debug.WriteLine(DateTime.Now.ToString() + " " + category + " : " + message);
            }
            else
            {
                lock (this.LogSyncObject)
                {
                    if (this.Level >= level)
                    {
                        // The local copy keeps the loop on one list even if SubLogger is
                        // reassigned meanwhile.
                        List<AbstractLogger> tmpList = SubLogger;
                        if (tmpList != null)
                        {
                            foreach (AbstractLogger tmpLogger in tmpList)
                            {
                                tmpLogger.Log(category, message, level);
                            }
                        }
                    }
                }
            }
        }

        public override void directLogger(string category, string message, int type)
        {

            // User messages (type 10) go only to index 1, and every other type skips index 1, so
            // the list needs at least three entries or the indexer throws.
            if (type == 10)
                SubLogger[1].directLogger(category, message, type);
            else
            {
                SubLogger[0].directLogger(category, message, type);
                SubLogger[2].directLogger(category, message, type);
                // Further loggers (the log view's MemLogger) get every message as well.
                for (int i = 3; i < SubLogger.Count; i++)
                    SubLogger[i].directLogger(category, message, type);
            }
        }

        protected override void LogMessage(string category, string message)
        {
           
        }
    }
}

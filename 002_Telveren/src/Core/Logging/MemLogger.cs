/*
 * Keeps log messages in memory in a dictionary keyed by a running counter. Each add happens under
 * a per-instance lock. directLogger routes into the same path, so both entry points share one
 * numbering; the category is dropped.
 */
using System;
using System.Collections.Generic;

namespace Telveren.Core.Logging
{
    public class MemLogger: AbstractLogger
    {
        int counter = 0;
        readonly Object MemLogMessageSyncObject = new Object();
        public Dictionary<int, String> Logs { get; set; }
        public MemLogger(string name, int level)
            : base(name, level)
        {
            Logs=new Dictionary<int,string>();
        }

        /// <summary>
        /// Messages handed on by a ContainerLogger are kept as well.
        /// </summary>
        public override void directLogger(string category, string message, int type)
        {
            LogMessage(category, message);
        }

        protected override void LogMessage(string category, string message)
        {
            
            lock (MemLogMessageSyncObject)
            {
                // Incremented before Add, so the first entry's key is 1 and keys follow call
                // order.
                counter++;
                Logs.Add(counter, message);
            }
        }
    }
}

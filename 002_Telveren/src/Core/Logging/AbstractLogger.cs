/*
 * Base for loggers that buffer messages in one static queue and write them out from a background
 * thread. Error, Warn, Info, Debug, User and LogException wrap text in a MsgObject tagged with a
 * type code, and enqueue it under a lock shared by every instance; Debug enqueues only when debug
 * logging is enabled. Info and User also start a Log-Queue-Process thread running LogQueueToFile
 * if this instance has none running. That thread drains the queue into the subclass's
 * directLogger. Log is a separate synchronous path that filters by level and calls LogMessage.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Telveren.Core;

namespace Telveren.Core.Logging
{
    public abstract class AbstractLogger : ILogger
    {
        /// <summary>
        /// Indexed by level number, so GetLevelName(3) gives ERROR; a logger at level L accepts
        /// messages whose level is L or lower.
        /// </summary>
        public static readonly string[] STR_LEVEL = new string[] {
            "-",
            "ALERT",
            "EMERGENCY",
            "ERROR",
            "WARNING",
            "NOTICE",
            "INFO",
            "DEBUG",
            "TRACE",
            "SPAM"
        };

        private int m_iLevel;
        private string m_strName;

        /// <summary>
        /// Static, so every logger instance feeds the same queue, and a drain thread passes
        /// messages from all of them to its own directLogger.
        /// </summary>
        public static Queue<MsgObject> LogQueue = new Queue<MsgObject>();

        private static readonly object s_LogQueueLock = new object();

        /// <summary>
        /// Every instance exposes the same static lock, so locking through any logger serializes
        /// access to the shared queue.
        /// </summary>
        public readonly object LogQueueSyncObject = s_LogQueueLock;
        public bool LogQueueProcessRunning = false;
        /// <summary>
        /// Guards LogMessage calls from Log; it is separate from the queue lock, so synchronous
        /// logging does not wait on enqueuers.
        /// </summary>
        private readonly object LogSyncObject = new object();
        
        /// <summary>
        /// Clearing this ends the LogQueueToFile loop after its current pass.
        /// </summary>
        public bool EnableLogFileWriting = true;

        protected abstract void LogMessage(string category, string message);

        public abstract void directLogger(string category, string message, int type);

        protected AbstractLogger()
        {
            /// Set Default properties
            m_iLevel = 5;
            // Level 5 is NOTICE, so Log passes levels 0 through 5 by default.
            m_strName = "default";
        }

        protected AbstractLogger(string name, int level)
        {
            m_iLevel = level;
            m_strName = name;
        }

        public static string GetLevelName(int level)
        {
            // An out-of-range level such as 10 gives "Level 10" instead of throwing.
            if (level >= 0 && level < STR_LEVEL.Length) return STR_LEVEL[level];
            else return "Level " + level;
        }

        public int Level
        {
            get
            {
                return m_iLevel;
            }

            set
            {
                // The change is announced through Info before the new value is stored; an index
                // outside STR_LEVEL throws, is caught, and the message falls back to raw numbers.
                if (value != m_iLevel)
                {
                    try
                    {
                        this.Info("LogLevel changed from " + STR_LEVEL[m_iLevel] + " to " + STR_LEVEL[value]);
                    }
                    catch
                    {
                        this.Info("LogLevel changed from " + m_iLevel + " to " + value);
                    }
                }

                m_iLevel = value;
            }
        }

        public string LevelStr
        {
            get
            {
                string strLevel = "";

                try
                {
                    strLevel = STR_LEVEL[m_iLevel];
                }
                catch
                {
                    strLevel = "Level " + m_iLevel;
                }
                
                return strLevel;
            }
        }

        public string Name
        {
            get
            {
                return m_strName;
            }

            set
            {
                m_strName = value;
            }
        }

        public void Error(string message)
        {
            try {
                MsgObject msg = new MsgObject();
                msg.message = "Error: " + message;
                // Type codes equal the level numbers for Error 3, Warn 4, Info 6 and Debug 7; User
                // uses 10 and exceptions use -1, and directLogger receives them as its type
                // argument.
                msg.type = 3;
                lock (this.LogQueueSyncObject) {
                    LogQueue.Enqueue(msg);
                }
                msg = null;
                message = null;
            }catch{
                System.Console.WriteLine("Logger Failure 3: " + DateTime.Now.ToString()); 
            }
        }

        public void Warn(string message)
        {
            try{
                MsgObject msg = new MsgObject();
                msg.message = "Warn: " + message;
                msg.type = 4;
                lock (this.LogQueueSyncObject) {
                    LogQueue.Enqueue(msg); 
                }
                msg = null;
                message = null;
            }catch{
                System.Console.WriteLine("Logger Failure 4: " + DateTime.Now.ToString()); 
            }
        }

        public void Info(string message)
        {
            try{
                MsgObject msg = new MsgObject();
                msg.message = "Info: " + message;
                msg.type = 6;
                lock (this.LogQueueSyncObject) {
                    LogQueue.Enqueue(msg); 
                }
                // Only Info and User start the drain thread, so messages from the other methods
                // wait until one of them has run.
                if(!LogQueueProcessRunning){
                    new Thread(new ThreadStart(LogQueueToFile)) { Name = "Log-Queue-Process" }.Start();
                    LogQueueProcessRunning = true;
                }
                msg = null;
                message = null;
            }catch {
                System.Console.WriteLine("Logger Failure 6: " + DateTime.Now.ToString()); 
            }
        }


        public void Debug(string message)
        {
            try{
                MsgObject msg = new MsgObject();
                msg.message = "Debug: " + message;
                msg.type = 7;
                // The message is built but dropped unless debug logging is globally enabled.
                if (Globals.LOGGING_Debug_Enabled){
                    lock (this.LogQueueSyncObject) {
                        LogQueue.Enqueue(msg); 
                    }
                    msg = null;
                    message = null;
                }
            }catch{
                System.Console.WriteLine("Logger Failure 7: " + DateTime.Now.ToString()); 
            }
        }

        public void User(string message)
        {
            try{
                MsgObject msg = new MsgObject();
                msg.message = "User: " + message;
                msg.type = 10;
                lock (this.LogQueueSyncObject) {
                    LogQueue.Enqueue(msg); 
                }
                if(!LogQueueProcessRunning){
                    new Thread(new ThreadStart(LogQueueToFile)) { Name = "Log-Queue-Process" }.Start();
                    LogQueueProcessRunning = true;
                }
                msg = null;
                message = null;
            }
            catch{
                System.Console.WriteLine("Logger Failure 8: " + DateTime.Now.ToString()); 
            }
        }

        public void LogException(Exception ex)
        {
            try {
                string msg = "Exception Info:\r\n";
                string stackTrace = "";
                // The outer stack trace is held aside and appended last, while each inner
                // exception's trace follows its Caused by line; TrimStart with no characters
                // strips leading whitespace.
                Exception currentE = ex.InnerException;
                if (ex.StackTrace != null) {
                    stackTrace = "Occurred " + ex.StackTrace.TrimStart(new char[] { });
                }

                msg += ex.GetType().Name + ": " + ex.Message + "\r\n";
                while (currentE != null) {
                    msg += "Caused by " + currentE.GetType().Name + ": ";
                    msg += currentE.Message + "\r\n";
                    if (currentE.StackTrace != null) {
                        msg += "\n" + currentE.StackTrace.TrimStart(new char[] { });
                    }
                    currentE = currentE.InnerException;
                }
                MsgObject msgObj = new MsgObject();
                msgObj.message = "LogException: " + msg + "StackTrace: " + stackTrace;
                msgObj.type = -1;
                lock (this.LogQueueSyncObject) {
                    LogQueue.Enqueue(msgObj); 
                }
                msgObj = null;
                msg = null;
                stackTrace = null;
            }catch { 
                System.Console.WriteLine("Logger Failure 41: " + DateTime.Now.ToString()); 
            }
        }

        public virtual void Log(string category, string message, int level)
        {
            // Debug messages with debug logging disabled skip the level check and go only to the
            // debugger output.
            if (level == Logging.LogLevel.Debug && (!Globals.LOGGING_Debug_Enabled))
            {
                System.Diagnostics.Debug.WriteLine(DateTime.Now.ToString() + " " + category + " : " + message);
            }
            else
            {
                lock (this.LogSyncObject)
                {
                    // With this logger at 5, a level 3 error is written but a level 7 debug
                    // message is not.
                    if (m_iLevel >= level)
                    {
                        if (message == string.Empty) LogMessage(category, "");
                        else LogMessage(category, message);
                    }
                }
            }
        }

        public void LogQueueToFile()
        {
            LogQueueProcessRunning = true;

            MsgObject msg = null;
            while (EnableLogFileWriting)
            {
                try
                {
                    lock (this.LogQueueSyncObject)
                    {
                        if (LogQueue.Count > 0)
                        {
                            // One message is taken per lock.
                            msg = LogQueue.Dequeue();
                        }
                        else
                            msg = null;
                    }
                    // directLogger runs after the lock is released, so a slow writer does not
                    // block enqueuing threads; an empty queue makes the loop sleep 100 ms before
                    // polling again.
                    if (msg != null)
                    {
                        directLogger(null, msg.message, msg.type);
                        msg = null;
                    }
                    else
                        Thread.Sleep(100);
                }
                catch (Exception e) 
                { 
                    // Failures are printed and the loop continues, so one bad message does not end
                    // the thread.
                    System.Console.WriteLine("Failure in Log-File writing... " + e.ToString()); 
                }
            }
            // Reset once writing is disabled, which lets a later Info or User call start a new
            // thread.
            LogQueueProcessRunning = false;
        }

        public class MsgObject
        {
            /// <summary>
            /// message already carries its prefix such as "Error: ", and type holds the code shown
            /// above.
            /// </summary>
            public string message = null;
            public int type = 0;
        }

        
        public LogLevel GetLogLevel()
        {
            return null;
        }
    }


}

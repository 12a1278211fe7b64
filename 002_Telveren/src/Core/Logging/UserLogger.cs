/*
 * Appends timestamped lines to a user log file. Its flow matches the main file logger, but it
 * rotates past 1,000,000 bytes and keeps a single backup. The constructor normalises slashes and
 * creates the directory. Both write methods then, under one per-instance lock, move an oversized
 * file to FilenameA (deleting any older A first) and append one line. Every failure is caught and
 * reported on the console with a numbered message instead of propagating.
 */
using System;
using System.IO;

namespace Telveren.Core.Logging
{
    public class UserLogger : AbstractLogger
    {
        readonly Object FileLogMessageSyncObject = new Object();
        /// <summary>
        /// Backup target for rotation, a fixed absolute path whatever directory Filename uses.
        /// </summary>
        string FilenameA = @"\FFSDISK\startup\Programm\Logs\UserLogFile_A.txt";
        string FilenameB = @"\FFSDISK\startup\Programm\Logs\LogFile_B.txt";

        public string Filename { get; private set; }
        private DateTime _start;
        private int _startTick;

        public UserLogger(string name, int level, string filename = @"UserLogfile.txt")
            : base(name, level)
        {
            try
            {
				_start = DateTime.Now;
                _startTick = System.Environment.TickCount;
                filename = filename.Replace("/", @"\");
                int delPos = filename.LastIndexOf(@"\");
                if (delPos != -1)
                {
					// Keeps the trailing backslash in the directory substring.
					delPos++;
					Directory.CreateDirectory(filename.Substring(0, delPos));
                }

                Filename = filename;
            }
            catch
            {
				// Filename is assigned only at the end of the try, so a failure before that leaves
				// it unset.
				System.Console.WriteLine("Logger Failure 101...");
			}
        }

        /// <summary>
        /// Ignores category and type; it performs the same rotate-then-append steps as LogMessage.
        /// </summary>
        public override void directLogger(string category, string message, int type)
        {
            try
            {
                lock (FileLogMessageSyncObject)
                {
                    try
                    {
                        FileInfo fi = new FileInfo(Filename);
                        // Rotation runs only when the file exists and exceeds 1,000,000 bytes. The
                        // old backup is deleted first because CopyTo without overwrite throws on
                        // an existing target. If the copy throws, the delete is skipped, so the
                        // current file stays and keeps growing until a later rotation succeeds.
                        if (fi.Exists)
                            if (fi.Length > 1000000)
                            {
                                FileInfo fiA = new FileInfo(FilenameA);
                                if (fiA.Exists)
                                {
                                    fiA.Delete();
                                }
                                fi.CopyTo(FilenameA);
                                fi.Delete();
                            }
                    }
                    catch
                    {
						System.Console.WriteLine("Logger Failure 102: "+DateTime.Now.ToString());
					}


                    try
                    {
                        // Opened in append mode for each message; the file is created if it is
                        // missing, for example right after a rotation.
                        using (StreamWriter sW = new StreamWriter(Filename, true))
                        {
                            // Same millisecond field as the other file logger: 1010 becomes 10 and
                            // prints as "010".
                            int delta = System.Environment.TickCount & 1023;
                            delta = (delta > 1000) ? delta - 1000 : delta;
                            string str = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:") + delta.ToString("D3") + "\t" + message;
                            sW.WriteLine(str);
                            sW.Flush();
                            message = null;
                        }
                    }
                    catch
                    {
						System.Console.WriteLine("Logger Failure 103: " + DateTime.Now.ToString());
					}
				}
			}
			catch
			{
				System.Console.WriteLine("Logger Failure 104 totally");
			}
		}

		protected override void LogMessage(string category, string message)
        {
            try
            {
                // Shares the lock with directLogger so rotation and appends from both methods run
                // one at a time per instance.
                lock (FileLogMessageSyncObject)
                {
                    try
                    {
                        FileInfo fi = new FileInfo(Filename);
                        if (fi.Exists)
                            if (fi.Length > 1000000)
                            {
                                FileInfo fiA = new FileInfo(FilenameA);
                                if (fiA.Exists)
                                {
                                    fiA.Delete();
                                }
                                fi.CopyTo(FilenameA);
                                fi.Delete();
                            }
                    }
                    catch
                    {
						System.Console.WriteLine("Logger Failure 105: " + DateTime.Now.ToString());
					}


                    try
                    {
                        using (StreamWriter sW = new StreamWriter(Filename, true))
                        {
                            int delta = System.Environment.TickCount & 1023;
                            delta = (delta > 1000) ? delta - 1000 : delta;
                            string str = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:") + delta.ToString("D3") + "\t" + message;
                            sW.WriteLine(str);
                            sW.Flush();
                        }
                    }
                    catch
                    {
						System.Console.WriteLine("Logger Failure 106: " + DateTime.Now.ToString());
					}
				}
			}
			catch
			{
				System.Console.WriteLine("Logger Failure 44 totally");
			}
		}
    }
}

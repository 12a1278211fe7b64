/*
 * Appends timestamped lines to a text file and rotates that file once it grows past 5,000,000
 * bytes. The constructor turns forward slashes into backslashes and creates the target directory.
 * Both write methods take the same per-instance lock and follow the same steps: first rotate,
 * shifting the current file to FilenameA and the old A to FilenameB, then append one line. Every
 * failure is caught and reported on the console with a numbered message, so a logging error never
 * reaches the caller.
 */
using System;
using System.IO;

namespace Telveren.Core.Logging
{
    public class FileLogger : AbstractLogger
    {
        readonly Object FileLogMessageSyncObject = new Object();
        /// <summary>
        /// Rotation targets are fixed absolute paths, whatever directory the constructor's filename
        /// points to.
        /// </summary>
        string FilenameA = @"\FFSDISK\startup\Programm\Logs\LogFile_A.txt";
        string FilenameB = @"\FFSDISK\startup\Programm\Logs\LogFile_B.txt";

        public string Filename { get; private set; }



        /// <summary>
        /// Captured at construction as a wall-clock time and a millisecond tick count.
        /// </summary>
        private DateTime _start;
        private int _startTick;

        public FileLogger(string name, int level, string filename = @"Logfile.txt")
            : base(name, level)
        {
			try
			{
                _start = DateTime.Now;
				_startTick = System.Environment.TickCount;
				// Example: "logs/run/app.txt" becomes "logs\run\app.txt" and the directory
				// "logs\run\" is created. A bare "Logfile.txt" has no separator, so no directory
				// is created.
				filename = filename.Replace("/", @"\");
				int delPos = filename.LastIndexOf(@"\");
				if (delPos != -1)
				{
					// Moves past the separator so the substring keeps the trailing backslash.
					delPos++;
					Directory.CreateDirectory(filename.Substring(0, delPos));
                }

				Filename = filename;
			}
			catch 
			{
				System.Console.WriteLine("Logger Failure 45...");
			}
		}

        /// <summary>
        /// Ignores category and type; otherwise it follows exactly the same rotate-then-append
        /// steps as LogMessage.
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
						// Rotation runs only when the file exists and exceeds 5,000,000 bytes. B
						// is deleted before A is copied onto it, and A is moved before the current
						// file is copied, because CopyTo without overwrite throws when the target
						// exists. A failure part-way stops rotation, but the append below still
						// runs.
						if (fi.Exists)
							if (fi.Length > 5000000)
							{
								FileInfo fiA = new FileInfo(FilenameA);
								if (fiA.Exists)
								{
									FileInfo fiB = new FileInfo(FilenameB);
									if (fiB.Exists)
									{
										fiB.Delete();
									}
									fiA.CopyTo(FilenameB);
									fiA.Delete();
								}
								// If no A existed, the current file goes straight to A and B is
								// left untouched.
								fi.CopyTo(FilenameA);
								fi.Delete();
							}
					}
					catch 
					{
						System.Console.WriteLine("Logger Failure 42: " + DateTime.Now.ToString());
					}


					try
					{
						// Append mode creates the file when it is missing, so the first line after
						// a rotation starts a fresh file; the file is opened and closed for each
						// message.
						using (StreamWriter sW = new StreamWriter(Filename, true))
						{
							// TickCount & 1023 yields 0..1023, and values above 1000 lose 1000, so
							// 1017 becomes 17 and prints as "017". The field comes from the tick
							// counter, not from the clock's own milliseconds.
							int delta = System.Environment.TickCount & 1023;
							delta = (delta > 1000) ? delta - 1000 : delta;

							// Line layout: "yyyy.MM.dd HH:mm:ss:", then the three tick digits, a
							// tab and the message.
							string str = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss:") + delta.ToString("D3") + "\t" + message;
							sW.WriteLine(str);
							sW.Flush();
							message = null;
						}
					}
					catch 
					{
						System.Console.WriteLine("Logger Failure 43: " + DateTime.Now.ToString());
					}
				}
			}
			catch 
			{
				System.Console.WriteLine("Logger Failure 44 totally");
			}
		}

		protected override void LogMessage(string category, string message)
        {
			try
			{
				// Shares the lock with directLogger, so a rotation and an append from either
				// method never interleave on one instance.
				lock (FileLogMessageSyncObject)
				{
					try
					{
						FileInfo fi = new FileInfo(Filename);
						if (fi.Exists)
							if (fi.Length > 5000000)
							{
								FileInfo fiA = new FileInfo(FilenameA);
								if (fiA.Exists)
								{
									FileInfo fiB = new FileInfo(FilenameB);
									if (fiB.Exists)
									{
										fiB.Delete();
									}
									fiA.CopyTo(FilenameB);
									fiA.Delete();
								}
								fi.CopyTo(FilenameA);
								fi.Delete();
							}
					}
					catch 
					{
						System.Console.WriteLine("Logger Failure 42: " + DateTime.Now.ToString());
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
						System.Console.WriteLine("Logger Failure 43: " + DateTime.Now.ToString());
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

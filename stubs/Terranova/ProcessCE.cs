// Stand-in for Terranova.API's ProcessCE/ProcessInfo (the Windows CE process list of the tester),
// with only the members the program calls: ProcessCE.GetProcesses() lists this machine's processes
// from /proc, ProcessInfo.FullPath is the program file of each, and ProcessInfo.Kill() ends that
// one process id only.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Terranova.API
{
    public class ProcessInfo
    {
        private readonly int pid;

        internal ProcessInfo(int pid, string fullPath)
        {
            this.pid = pid;
            FullPath = fullPath;
        }

        /// <summary>
        /// The program file of the process: for a program run by mono (or a script run by its
        /// interpreter) the first argument that is a file, otherwise the executable itself.
        /// </summary>
        public string FullPath { get; private set; }

        /// <summary>
        /// Ends this process; nothing to do when it has ended already (its id no longer runs the
        /// same program).
        /// </summary>
        public void Kill()
        {
            if (ProcessCE.ReadFullPath(pid) != FullPath) return;
            try
            {
                using (Process process = Process.GetProcessById(pid))
                {
                    process.Kill();
                }
            }
            catch (ArgumentException)
            {
                // ended meanwhile
            }
        }
    }

    public static class ProcessCE
    {
        public static ProcessInfo[] GetProcesses()
        {
            List<ProcessInfo> list = new List<ProcessInfo>();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid)) continue;
                string path = ReadFullPath(pid);
                if (path != null) list.Add(new ProcessInfo(pid, path));
            }
            return list.ToArray();
        }

        internal static string ReadFullPath(int pid)
        {
            try
            {
                byte[] raw = File.ReadAllBytes("/proc/" + pid + "/cmdline");
                if (raw.Length == 0) return null;
                string[] args = Encoding.UTF8.GetString(raw).TrimEnd('\0').Split('\0');
                string program = Path.GetFileName(args[0]);
                bool host = program.StartsWith("mono") || program == "sh" || program == "bash"
                    || program == "dash" || program.StartsWith("python");
                if (host)
                {
                    for (int i = 1; i < args.Length; i++)
                    {
                        if (args[i].StartsWith("-")) continue;
                        if (Path.IsPathRooted(args[i]) ? File.Exists(args[i])
                            : File.Exists(Path.Combine("/proc/" + pid + "/cwd", args[i])))
                            return args[i];
                    }
                }
                return args[0];
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RENRIDOR.Tests
{
    /// <summary>Makes a stand-in device (stubs/device/setup.sh) in a temp folder and runs the programs on it.</summary>
    public static class Device
    {
        public static string Root
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "RENRIDOR.sln")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        public static string Create()
        {
            string disk = Path.Combine(Path.GetTempPath(), "renridor-" + Guid.NewGuid().ToString("N"), "FFSDISK");
            Run("bash", Path.Combine(Root, "stubs/device/setup.sh") + " " + disk, 120000);
            return disk;
        }

        public static string Run(string file, string args, int timeout)
        {
            var psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                Assert.True(p.WaitForExit(timeout), file + " " + args + " did not end");
                Assert.True(p.ExitCode == 0, output);
                return output;
            }
        }

        public static string Mono(string exe, string args = "", int timeout = 60000)
        {
            return Run("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + " " + args, timeout);
        }

        /// <summary>Whether a program listens on the measuring board's fixed port 127.0.0.1:9999 (or on that port).</summary>
        public static bool BoardListening(int port = 9999)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect("127.0.0.1", port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>Starts the device's measuring-board stand-in (Communicator.exe) and waits until it listens.</summary>
        public static Process StartBoard(string disk)
        {
            Assert.False(BoardListening(), "127.0.0.1:9999 is taken by another program");
            Process board = Process.Start(new ProcessStartInfo("mono", Path.Combine(disk, "startup/Programm/Communicator.exe")) { UseShellExecute = false });
            for (int i = 0; i < 100 && !BoardListening(); i++)
                Thread.Sleep(100);
            Assert.True(BoardListening(), "the board stand-in did not start");
            return board;
        }

        /// <summary>The running processes of that program that this test process started.</summary>
        public static List<Process> Started(string program)
        {
            var found = new List<Process>();
            string self = Process.GetCurrentProcess().Id.ToString();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid))
                    continue;
                try
                {
                    string stat = File.ReadAllText(dir + "/stat");
                    if (stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1] == self && File.ReadAllText(dir + "/cmdline").Contains(program))
                        found.Add(Process.GetProcessById(pid));
                }
                catch (IOException)
                {
                }
                catch (ArgumentException)
                {
                }
            }
            return found;
        }

        /// <summary>Unloads the program's domain; a UI thread stuck in a dialog would keep the unload waiting: it gets 20 s.</summary>
        public static void Unload(AppDomain domain)
        {
            Thread unload = new Thread(() => { try { AppDomain.Unload(domain); } catch (Exception) { } }) { IsBackground = true };
            unload.Start();
            unload.Join(20000);
        }
    }
}

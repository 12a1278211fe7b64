using System;
using System.Diagnostics;
using System.IO;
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
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>The tester program's start (Program.Main) on a stand-in device, through stubs/device/start.sh.</summary>
    public class AppStartTests
    {
        class App : IDisposable
        {
            public readonly string Disk;
            readonly Process process;
            readonly StringBuilder output = new StringBuilder();

            public App(string disk)
            {
                Disk = disk;
                var psi = new ProcessStartInfo("bash", Path.Combine(Device.Root, "stubs/device/start.sh")) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                process = Process.Start(psi);
                process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            public string Output { get { lock (output) return output.ToString(); } }

            public string Logs
            {
                get
                {
                    var sb = new StringBuilder();
                    foreach (var file in Directory.GetFiles(Path.Combine(Disk, "startup", "Programm", "Logs")))
                        using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                            sb.Append(reader.ReadToEnd());
                    return sb.ToString();
                }
            }

            public bool WaitFor(Func<bool> condition, int seconds)
            {
                for (int i = 0; i < seconds * 10; i++)
                {
                    if (condition()) return true;
                    if (process.HasExited) return condition();
                    Thread.Sleep(100);
                }
                return false;
            }

            static int[] Children(int parent)
            {
                return Directory.GetDirectories("/proc").Select(Path.GetFileName).Where(d => d.All(char.IsDigit)).Where(pid =>
                {
                    try { return File.ReadAllText("/proc/" + pid + "/stat").Split(')')[1].Split(' ')[2] == parent.ToString(); }
                    catch (Exception) { return false; }
                }).Select(int.Parse).ToArray();
            }

            public void Dispose()
            {
                if (!process.HasExited)
                {
                    // start.sh execs mono, so this id is the program's; the processes it started
                    // (the measuring board's Communicator.exe) end with it.
                    foreach (int child in Children(process.Id))
                        try { Process.GetProcessById(child).Kill(); } catch (Exception) { }
                    try { process.Kill(); } catch (InvalidOperationException) { }
                    process.WaitForExit(10000);
                }
            }
        }

        [Fact]
        public void StartShowsLoginThenMainMenu()
        {
            using (var app = new App(Device.Create()))
            {
                Assert.True(app.WaitFor(() => app.Logs.Contains("Hauptmenü:"), 120), app.Output + app.Logs);
                string logs = app.Logs;
                Assert.Contains("Running Version: 1.22.00", logs);
                Assert.Contains("Login: ", logs);
                Assert.NotEmpty(Directory.GetFiles(Path.Combine(app.Disk, "startup", "Programm", "Logs"), "LogFile*.txt"));
                Assert.True(File.Exists(Path.Combine(app.Disk, "DB", "Backup", "user.db")), logs);
            }
        }

        [Fact]
        public void StartWithoutAdminDbShowsTheErrorAndStops()
        {
            string disk = Device.Create();
            File.Delete(Path.Combine(disk, "DB", "admin.db"));
            using (var app = new App(disk))
            {
                Assert.True(app.WaitFor(() => app.Output.Contains("admin.db nicht gefunden!"), 60), app.Output);
                // The splash stays where it stopped: no later start step runs.
                app.WaitFor(() => false, 3);
                Assert.DoesNotContain("Running Version", app.Logs);
            }
        }
    }
}

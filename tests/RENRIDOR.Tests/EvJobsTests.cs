using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace RENRIDOR.Tests
{
    public class EvJobsTests
    {
        [Fact]
        public void Explore()
        {
            using (var app = new TestJobsApp(true))
            {
                var sim = Process.Start(new ProcessStartInfo("mono", Path.Combine(app.Disk, "stubs/Maev1Sim.exe")) { UseShellExecute = false, RedirectStandardOutput = true });
                sim.StandardOutput.ReadLine();
                try
                {
                    app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", "4711");
                    app.Run.StartAt("MainMenu");
                    app.Run.Click("Manuelle Prüfung");
                    app.Run.Click("EV / Wallbox");
                    File.AppendAllText("/tmp/ev/log", "screen " + app.Run.Screen() + "\n");
                    app.Run.Click("Mode 2 1ph. Typ 1");
                    File.AppendAllText("/tmp/ev/log", "screen " + app.Run.Screen() + "\n" + app.Run.Diag() + "\n");
                    app.Run.Press("startButton_Click");
                    for (int i = 0; i < 40; i++)
                    {
                        Thread.Sleep(2000);
                        File.AppendAllText("/tmp/ev/log", "=== " + i + " " + app.Run.Screen() + "\n" + app.Run.Diag() + "\n");
                        if (app.Run.Screen() == "ProcedureResult") break;
                    }
                }
                finally { sim.Kill(); }
            }
        }
    }
}

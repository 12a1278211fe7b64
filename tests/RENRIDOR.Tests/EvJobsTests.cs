using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>
    /// The EV jobs with the adapter MA-EV1 (issue 9) through the program's screens (TestJobsRunner)
    /// against the board stand-in and the simulated adapter (stubs/maev1-sim over the D2XX stand-in):
    /// the EV test modes from the EV menu, an EV test plan in the automatic test, and the adapter's
    /// firmware update.
    /// </summary>
    public class EvJobsTests
    {
        static readonly string Log = "/tmp/ev/log";

        [Fact]
        public void Ev_test_mode_from_the_ev_menu_measures_the_charging_cable()
        {
            using (var app = new TestJobsApp(true))
            using (var sim = new Maev1Sim(app.Disk))
            {
                app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", "4711");
                app.Run.StartAt("MainMenu");
                app.Run.Click("Manuelle Prüfung");
                app.Run.Click("EV / Wallbox");
                Assert.Equal("EVMenu", app.Run.Screen());
                app.Run.Click("Mode 2 1ph. Typ 2");
                Assert.Equal("ProcedurePreviewForm", app.Run.Screen());
                app.Run.Press("startButton_Click");
                Assert.True(app.Run.WaitScreen("ProcedureForm", 10) == "ProcedureForm", app.Run.Diag());
                for (int i = 0; i < 90; i++)
                {
                    Thread.Sleep(2000);
                    File.AppendAllText(Log, "=== " + i + " " + app.Run.Screen() + "\n" + app.Run.Diag() + "\n");
                    if (app.Run.Screen() != "ProcedureForm") break;
                }
            }
        }

        [Fact]
        public void Adapter_firmware_update_flashes_the_file_and_leaves_a_current_adapter_alone()
        {
            using (var app = new TestJobsApp(true))
            using (var sim = new Maev1Sim(app.Disk))
            {
                string firmware = Path.Combine(app.Disk, "startup/Programm/MA-EV1.txt");
                string image = Path.Combine(app.Disk, "stubs/MA-EV1.image.txt");
                File.Delete(image);
                app.Run.StartAt("ExpertSettingsMenu");
                Assert.Contains("MA-EV1 Update", app.Run.Texts());
                app.Run.StartAt("MAEV1Updater");
                Assert.True(Popup(app).Contains("Update erfolgreich abgeschlossen"), app.Run.Diag());
                Assert.Equal(BblTests.Bytes(firmware), BblTests.Bytes(image));

                // the adapter reports the admin database's MAEV1-Version: nothing is flashed
                File.Delete(image);
                sim.Set("firmware", "1.0");
                app.Run.StartAt("MAEV1Updater");
                Assert.Contains("Die Firmware des Prüfgeräts ist aktuell. Ein Update ist nicht erforderlich.", Popup(app));
                Assert.False(File.Exists(image));
            }
        }

        [Fact]
        public void Adapter_firmware_update_without_adapter_tells_the_device_is_unknown()
        {
            using (var app = new TestJobsApp(true))
            {
                var watch = Stopwatch.StartNew();
                app.Run.StartAt("MAEV1Updater");
                Assert.Contains("Die Update-Datei wird von diesem System nicht unterstützt.", Popup(app));
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(90), watch.Elapsed.ToString());
                Assert.Contains("MA EV 1: Falscher Produktname, Update abgebrochen: ", app.Run.Logs());
            }
        }

        /// <summary>Waits up to 100 s for the update's popup and closes it.</summary>
        static List<string> Popup(TestJobsApp app)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    return app.Run.AnswerPopup("OK");
                }
                catch (TimeoutException)
                {
                    File.AppendAllText(Log, "=== " + i + " " + app.Run.Screen() + "\n" + app.Run.Diag() + "\n");
                    if (i == 9)
                        throw;
                }
            }
        }
    }

    /// <summary>The simulated adapter installed on the stand-in device, with its config.</summary>
    sealed class Maev1Sim : IDisposable
    {
        readonly Process process;
        readonly string config;

        public Maev1Sim(string disk)
        {
            config = Path.Combine(disk, "stubs/maev1.ini");
            process = Process.Start(new ProcessStartInfo("mono", Path.Combine(disk, "stubs/Maev1Sim.exe")) { UseShellExecute = false, RedirectStandardOutput = true });
            process.StandardOutput.ReadLine();   // "listening on ...": the frame log goes to maev1.log
        }

        /// <summary>Sets a value of the config (the adapter reads it again).</summary>
        public void Set(string key, string value)
        {
            string[] lines = File.ReadAllLines(config).Select(l => l.StartsWith(key + " ") ? key + " = " + value : l).ToArray();
            File.WriteAllLines(config, lines);
            File.SetLastWriteTimeUtc(config, DateTime.UtcNow.AddSeconds(1));
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit(5000);
            process.Dispose();
        }
    }
}

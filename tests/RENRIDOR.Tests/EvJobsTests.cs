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
    /// an EV test mode from the EV menu and the adapter's firmware update.
    /// </summary>
    public class EvJobsTests
    {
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
                // the device has no charging-cable limits yet (PP-PE limits 0 Ω): the measured
                // coding resistor exceeds them, everything else passes
                List<string> result = RunMode(app, "Mode 2 1ph. Typ 2");
                Assert.Contains("Prüfling fehlerhaft!", result);
                Assert.Equal(new[] { "PP-PE Fahrzeug Max.", "220 Ω", "0 Ω" }, result.Take(3));   // maev1.ini r_pp_ev
                Assert.Equal(new[] { "CP max. Ladestrom", "16 A", "17 A" }, result.SkipWhile(t => t != "CP max. Ladestrom").Take(3));   // i_max
                Assert.Equal(new[] { "State C: CP PWM", "27 %" }, result.SkipWhile(t => t != "State C: CP PWM").Take(2));   // 16 A / 0.6
                Assert.Equal(4, result.Count(t => t == "OK"));   // states A, B, C and L1
            }
        }

        /// <summary>
        /// Runs the EV test mode of that button from the EV menu to its result: the plug-type
        /// question is answered yes, the measurement is stopped once the test plan has read the
        /// station's charging current; returns what the result screen shows.
        /// </summary>
        static List<string> RunMode(TestJobsApp app, string button)
        {
            app.Run.Click(button);
            Assert.Equal("ProcedurePreviewForm", app.Run.Screen());
            app.Run.Press("startButton_Click");
            Assert.True(app.Run.WaitScreen("ProcedureForm", 10) == "ProcedureForm", app.Run.Diag());
            for (int i = 0; ; i++)
            {
                try { app.Run.AnswerPopup("Ja"); }
                catch (TimeoutException) { }
                List<string> texts = app.Run.Texts();
                int current = texts.IndexOf("CP max. Ladestrom");
                if (current >= 0 && texts[current + 1] != "")
                    break;
                Assert.True(i < 15, app.Run.Diag());
            }
            app.Run.Press("stopButton_Click");
            Assert.True(app.Run.WaitScreen("ProcedureResult", 10) == "ProcedureResult", app.Run.Diag());
            List<string> result = app.Run.Texts();
            app.Run.Press("backButton_Click");
            Assert.Equal("EVMenu", app.Run.WaitScreen("EVMenu", 10));
            return result;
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

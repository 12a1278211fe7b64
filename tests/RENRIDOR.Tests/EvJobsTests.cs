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
    /// The EV jobs with the adapter MA-EV1 through the program's screens (TestJobsRunner)
    /// against the board stand-in and the simulated adapter (stubs/maev1-sim over the D2XX stand-in):
    /// the EV test modes from the EV menu, the EV plan of the automatic test and the adapter's
    /// firmware update.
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
                List<string> result = RunMode(app, "Mode 2 1ph. Typ 2");
                // the vehicle plug's coding resistor is taken for a 32 A plug (the question
                // answered yes): its PP-PE limits apply; the station offers 16 A (i_max)
                Assert.Contains("Prüfling in Ordnung!", result);
                Assert.Equal(new[] { "PP-PE Fahrzeug Max.", "220 Ω", "308 Ω" }, result.Take(3));   // maev1.ini r_pp_ev
                Assert.Equal(new[] { "CP max. Ladestrom", "16 A", "17 A" }, result.SkipWhile(t => t != "CP max. Ladestrom").Take(3));   // i_max
                Assert.Equal(new[] { "State C: CP PWM", "27 %" }, result.SkipWhile(t => t != "State C: CP PWM").Take(2));   // 16 A / 0.6
                Assert.Equal(4, result.Count(t => t == "OK"));   // states A, B, C and L1
            }
        }

        [Fact]
        public void Other_ev_test_modes_measure_typ_1_unlock_station_plug_and_three_phases()
        {
            using (var app = new TestJobsApp(true))
            using (var sim = new Maev1Sim(app.Disk))
            {
                sim.Set("i_load", "10");
                app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", "4711");
                app.Run.StartAt("MainMenu");
                app.Run.Click("Manuelle Prüfung");
                app.Run.Click("EV / Wallbox");
                // rows as the result shows them: name, value, limit; values from maev1.ini (the
                // station's 230 V on 3 phases, 10 A drawn while charging, PP 220 Ω at the station)
                string typ2 = "PP-PE Fahrzeug Max.|220 Ω|308 Ω|PP-PE Fahrzeug Min.|220 Ω|164 Ω|";   // a 32 A plug
                string typ1 = "PP-PE Fahrzeug Max.|150 Ω|200 Ω|PP-PE Fahrzeug Min.|150 Ω|100 Ω|";
                string unlock = "Typ 1 Verriegelung|480 Ω|400 Ω|";   // 150 Ω + 330 Ω while the button is pressed
                string states = "State A|OK||State B|OK||State C|OK||";
                string cp = "State C: CP Frequenz|1000 Hz||State C: CP PWM|27 %||State C: CP pos. Spg.|6 VDC||State C: CP neg. Spg.|-12 VDC||CP max. Ladestrom|16 A|17 A|";
                string station = "PP-PE Ladestation Max.|220 Ω|308 Ω|PP-PE Ladestation Min.|220 Ω|164 Ω|CP Verbindung|OK||";
                var modes = new[]
                {
                    new { Button = "Mode 2 1ph. Typ 1", Rows = typ1 + unlock + states + Phases(1) + cp + "Prüfling in Ordnung!" },
                    new { Button = "Mode 3 1ph. Typ 2 auf Typ 1", Rows = typ1 + station + Phases(1) + unlock + "Prüfling in Ordnung!" },
                    new { Button = "Mode 2 3ph. Typ 2", Rows = typ2 + states + Phases(3) + cp + "Prüfling in Ordnung!" },
                    new { Button = "Mode 3 1ph. Typ 2 auf Typ 2", Rows = typ2 + station + Phases(1) + "Prüfling in Ordnung!" },
                    new { Button = "Mode 3 3ph. Typ 2 auf Typ 2", Rows = typ2 + station + Phases(3) + "Prüfling in Ordnung!" },
                };
                foreach (var mode in modes)
                {
                    bool typ1Plug = mode.Button.EndsWith("Typ 1");
                    sim.Set("r_pp_ev", typ1Plug ? "150" : "220");
                    sim.Set("typ1_button", "released");
                    // the test plan asks for the unlock button and polls the plug (up to 30 s): the operator presses it
                    List<string> result = RunMode(app, mode.Button, texts =>
                    {
                        if (texts.Contains("Bitte Entriegelungstaste betätigen!"))
                            sim.Set("typ1_button", "pressed");
                    });
                    Assert.Equal(mode.Button + ": " + mode.Rows, mode.Button + ": " + string.Join("|", result.TakeWhile(t => t != "Testzeit")));
                }
            }
        }

        [Fact]
        public void Automatic_test_runs_the_ev_plan_against_the_cable_limits_and_saves_it()
        {
            using (var app = new TestJobsApp(true))
            using (var sim = new Maev1Sim(app.Disk))
            {
                app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", "4711");
                // the charging cable's plugs are rated 13 A (mains) and 20 A (vehicle): the station may
                // offer 14 A at most, it offers 16 A (maev1.ini i_max)
                app.Run.SetEvTestRun("4711", "EV Mode 2 1ph. Typ 2", 13, 20);
                app.Run.StartAt("MainMenu");
                app.Run.Click("Automatischer Test");
                app.Run.Press("startButton_Click");
                // the standard run's measurements, then the EV plan (its plug-type question answered yes)
                List<string> ev = null;
                var watch = Stopwatch.StartNew();
                while (app.Run.Screen() != "Test completed")
                {
                    Assert.True(watch.Elapsed < TimeSpan.FromSeconds(150), app.Run.Diag());
                    if (app.Run.Screen() == "ProcedurePreviewForm")
                    {
                        app.Run.Press("startButton_Click");
                        Assert.True(app.Run.WaitScreen("ProcedureForm", 10) == "ProcedureForm", app.Run.Diag());
                    }
                    List<string> texts = app.Run.Texts();
                    if (texts.Contains("CP max. Ladestrom"))
                    {
                        ev = texts;
                        try { app.Run.AnswerPopup("Ja"); }
                        catch (TimeoutException) { }
                    }
                    else
                        Thread.Sleep(500);
                }
                Assert.Equal(new[] { "CP max. Ladestrom", "14 A" }, ev.SkipWhile(t => t != "CP max. Ladestrom").Where(t => t != "").Take(2));
                List<string> result = app.Run.Texts();
                Assert.Contains("Prüfling fehlerhaft!", result);
                Assert.Equal("schlecht", result[result.IndexOf("EV") + 1]);
                app.Run.Press("saveButton_Click");
                Assert.Equal("Auto test", app.Run.WaitScreen("Auto test", 20));

                Assert.Equal("0|RPE=1,RISO-1=1,IPE=1,Funkt.=1,EV=0", app.Run.AppSql("select (select success from Sequences)||'|'||group_concat(ProcName||'='||success) from SqProcedures"));
                Assert.Equal("PP-PE Fahrzeug Max.=220 Ω=1;Spannung L1=230.0 V=1;CP max. Ladestrom=16 A=0", app.Run.AppSql(
                    "select group_concat(Ident||'='||ValueStr||'='||IsValid, ';') from SqProcValues v join SqProcedures p on v.SqProcId = p.Id " +
                    "where p.ProcName = 'EV' and Ident in ('PP-PE Fahrzeug Max.', 'Spannung L1', 'CP max. Ladestrom')"));
            }
        }

        /// <summary>The phase rows of the result: voltage, current and the phase's check for each.</summary>
        static string Phases(int count)
        {
            IEnumerable<int> phases = Enumerable.Range(1, count);
            return string.Concat(phases.Select(i => "Spannung L" + i + "|230.0 V||").Concat(phases.Select(i => "Strom L" + i + "|10.0 A||"))
                .Concat(phases.Select(i => "L" + i + "|OK||")));
        }

        /// <summary>
        /// Runs the EV test mode of that button from the EV menu until the test plan has ended
        /// the measurement: the plug-type questions are answered yes, the operator sees the
        /// screen between them; returns what the result screen shows.
        /// </summary>
        static List<string> RunMode(TestJobsApp app, string button, Action<List<string>> operator_ = null)
        {
            app.Run.Click(button);
            Assert.Equal("ProcedurePreviewForm", app.Run.Screen());
            app.Run.Press("startButton_Click");
            Assert.True(app.Run.WaitScreen("ProcedureForm", 10) == "ProcedureForm", app.Run.Diag());
            for (int i = 0; app.Run.Screen() == "ProcedureForm"; i++)
            {
                Assert.True(i < 15, app.Run.Diag());
                try { app.Run.AnswerPopup("Ja"); }
                catch (TimeoutException) { }
                if (operator_ != null)
                    operator_(app.Run.Texts());
            }
            Assert.True(app.Run.Screen() == "ProcedureResult", app.Run.Diag());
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

                // the bootloader refuses the blocks: the update fails
                sim.Set("firmware", "0.9");
                sim.Set("flash_write", "fails");
                app.Run.StartAt("MAEV1Updater");
                Assert.Contains("Update ist fehlgeschlagen.", Popup(app));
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

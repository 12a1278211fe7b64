using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RENRIDOR.App.Forms;
using RENRIDOR.Core;
using RENRIDOR.Core.Application.Hardware;
using RENRIDOR.Core.Application.Procedure;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Telveren.Core.Logging;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>
    /// The settings, service and user-management jobs through the program's screens, from
    /// the main menu (or, for commissioning, from the main window's start) on a stand-in device. Each
    /// test runs the program's side in a fresh application domain (its singletons, registered screens
    /// and board link are per domain) with its own UI thread.
    /// </summary>
    public class SettingsJobsTests
    {
        [Fact]
        public void Admin_creates_edits_copies_and_deletes_users_and_a_plain_user_may_not()
        {
            using (var app = new App(false))
            {
                app.Run.StartAt("MainMenu", 1);
                app.Run.Click("Einstellungen");
                app.Run.Click("Benutzerverwaltung");
                Assert.Equal("UserManagementMenu", app.Run.Screen());

                app.Run.Click("Neu");
                Assert.Equal("EditUser", app.Run.Screen());
                app.Run.Click("Benutzername:");
                app.Run.Type("meier");
                app.Run.Click("Passwort");
                app.Run.Type("geheim");
                app.Run.Choose("Sprache", "English");
                app.Run.Choose("Rolle", "User");
                app.Run.Click("OK");
                Assert.Equal("UserManagementMenu", app.Run.Screen());
                Assert.Equal("meier|geheim|2|2|0", app.Run.Sql("select username||'|'||password||'|'||languageId||'|'||roleId||'|'||IsDeleted from Users where username = 'meier'"));

                app.Run.Select("meier");
                app.Run.Click("Ändern");
                app.Run.Click("Benutzername:");
                app.Run.Type("huber");
                app.Run.Click("OK");
                Assert.Equal("huber|geheim", app.Run.Sql("select username||'|'||password from Users where id = 2"));

                app.Run.Select("huber");
                app.Run.Click("Kopier.");
                app.Run.Click("OK");
                Assert.Equal("huber2|2|2", app.Run.Sql("select username||'|'||languageId||'|'||roleId from Users where id = 3"));

                app.Run.Select("huber2");
                app.Run.ClickAndAnswer("Löschen", "Ja");
                Assert.DoesNotContain("huber2", app.Run.Texts());
                Assert.Equal("huber", app.Run.Sql("select group_concat(username) from Users where roleId = 2 and IsDeleted = 0"));
            }
            using (var app = new App(false))
            {
                app.Run.Sql("insert into Users (username, password, languageId, roleId, IsDeleted) values ('meier', '', 1, 2, 0)");
                app.Run.StartAt("MainMenu", 2);
                app.Run.Click("Einstellungen");
                List<string> shown = app.Run.ClickAndAnswer("Benutzerverwaltung", "OK");
                Assert.Contains("Der aktuelle Benutzer hat diese Berechtigung nicht.", shown);
                Assert.Equal("SettingsMenu", app.Run.Screen());
            }
        }

        [Fact]
        public void Deleting_oneself_is_refused_with_a_message()
        {
            using (var app = new App(false))
            {
                app.Run.StartAt("MainMenu", 1);
                app.Run.Click("Einstellungen");
                app.Run.Click("Benutzerverwaltung");
                app.Run.Select("Admin");
                // opened and answered by real taps: the answer closes the popup
                app.Run.TapWithMouse("Löschen");
                Assert.Contains("Sie können sich nicht selber löschen.", app.Run.WaitPopup(5000));
                app.Run.TapWithMouse("OK");
                Assert.Empty(app.Run.WaitPopup(1000));
                Assert.Equal("0", app.Run.Sql("select IsDeleted from Users where id = 1"));
                Assert.Contains("Admin", app.Run.Texts());
            }
        }

        [Fact]
        public void System_data_are_saved_and_the_beep_setting_is_used()
        {
            using (var app = new App(false))
            {
                app.Run.StartAt("MainMenu", 1);
                app.Run.Click("Einstellungen");
                app.Run.Click("Systemdaten");
                app.Run.Click("Auto-ID");
                app.Run.Click("Nächste Auto-ID");
                app.Run.Type("A-0042");
                app.Run.Click("Signalton");
                app.Run.Click("RPE-Messung wiederholen");
                app.Run.Choose("Standardordner", "SD-Karte");
                app.Run.Click("OK");
                Assert.Equal("SettingsMenu", app.Run.Screen());
                Assert.Equal("A-0042|1|0|1|SD-Karte", app.Run.Sql("select AutoID||'|'||AutoIDEnable||'|'||Beep||'|'||RepeatRPE||'|'||DBStandardFolder from SystemData where Id = 1"));
                Assert.Equal("A-0043", app.Run.NextAutoIdAndBeep());
                Assert.False(File.Exists(Path.Combine(app.Disk, "startup/Programm/Beeper.exe.log")));
            }
        }

        [Fact]
        public void Brightness_is_set_and_stored_in_the_setting()
        {
            using (var app = new App(false))
            {
                app.Run.StartAt("MainMenu", 1);
                app.Run.Click("Einstellungen");
                app.Run.Click("Helligkeit");
                Assert.Equal("Brightness", app.Run.Screen());
                Assert.Equal("40", app.Run.SetText("brightnessTextBox", "40"));
                app.Run.Click("Zurück");
                Assert.Equal("SettingsMenu", app.Run.Screen());
                Assert.Equal("40", app.Run.Sql("select Value from Settings where Name = 'brightness'"));
                Assert.InRange(app.Run.Brightness(), 39, 40);
            }
        }

        [Fact]
        public void Help_opens_at_the_top_category_and_goes_into_a_category()
        {
            using (var app = new App(false))
            {
                app.Run.StartAt("MainMenu", 1);
                app.Run.Click("Einstellungen");
                app.Run.Click("Hilfe");
                Assert.Equal("Help", app.Run.Screen());
                Assert.Contains("Isolationswiderstand", app.Run.Texts());
                Assert.DoesNotContain("Misst den Ableitstrom des Prüflings.", app.Run.Texts());
                app.Run.Click("Ableitstrom");
                Assert.Contains("Misst den Ableitstrom des Prüflings.", app.Run.Texts());
            }
        }

        [Fact]
        public void Lan_and_wlan_pages_show_the_device_network_and_the_update_server_line()
        {
            using (var app = new App(false))
            {
                app.Run.StartAt("MainMenu", 1);
                app.Run.Click("Einstellungen");
                app.Run.Click("LAN");
                Assert.Equal("LanIPv4Info", app.Run.Screen());
                List<string> lan = app.Run.Texts();
                Assert.Contains(System.Net.Dns.GetHostName(), lan);
                Assert.Contains("Update-Server erreichbar", lan);
                string ip = app.Run.LanAddress();
                Assert.False(string.IsNullOrEmpty(ip));
                Assert.Contains(ip, lan);
                // the row is filled in when the update server's answer (here: none) comes back
                Assert.Contains(app.Run.RowValue("Update-Server erreichbar", "Bitte warten"), new[] { "Ja", "Nein" });
                app.Run.Click("Zurück");
                app.Run.Click("WLAN");
                Assert.Equal("WlanIPv4Info", app.Run.Screen());
                Assert.Contains(System.Net.Dns.GetHostName(), app.Run.Texts());
            }
        }

        [Fact]
        public void Log_view_shows_the_program_log()
        {
            using (var app = new App(false))
            {
                app.Run.StartAt("MainMenu", 1);
                app.Run.Click("Experten-Einstellungen");
                Thread.Sleep(1000); // the log queue is written every 100 ms
                app.Run.Click("Protokoll");
                Assert.Equal("LogForm", app.Run.Screen());
                Assert.Contains("Info: Hauptmenü: Admin", app.Run.Texts());
            }
        }

        [Fact]
        public void Board_test_resets_the_board_and_checks_its_limits()
        {
            using (var app = new App(true))
            {
                app.Run.StartAt("MainMenu", 1);
                app.Run.Click("Experten-Einstellungen");
                app.Run.Click("Platinentest");
                Assert.Equal("BoardTester", app.Run.Screen());
                app.Run.Click("Reset");
                app.Run.Click("Testen");
                Assert.Empty(app.Run.WaitPopup(2000));
                Assert.Contains("SYSTEM_RESET: defaults restored", File.ReadAllText(app.Log));
                Assert.DoesNotContain(app.Run.Errors(), l => l.Contains("Falscher RPE Wert"));
            }
        }

        [Fact]
        public void Commissioning_on_first_run_takes_the_serial_number_and_goes_to_login()
        {
            using (var app = new App(true, "firstRun = true"))
            {
                Assert.Equal("SetupForm1", app.Run.StartMainForm());
                // real taps, the list of Setup2 on its first opening among them
                app.Run.TapWithMouse("Weiter");
                Assert.Equal("Setup2", app.Run.Screen());
                app.Run.TapWithMouse("Seriennummer:");
                app.Run.Type("106000000042");
                app.Run.Click("Fertig");
                Assert.Equal("LoginForm", app.Run.ScreenName());
                string ini = File.ReadAllText(app.Ini);
                Assert.Contains("firstRun = false", ini);
                Assert.Contains("seriennummer = 106000000042", ini);
                Assert.Equal("106000000042", app.Run.BoardSerial());
            }
        }

        [Fact]
        public void Commissioning_ignores_a_serial_number_that_is_not_12_digits()
        {
            using (var app = new App(true, "firstRun = true"))
            {
                Assert.Equal("SetupForm1", app.Run.StartMainForm());
                app.Run.Click("Weiter");
                app.Run.Click("Seriennummer:");
                app.Run.Type("10600");
                app.Run.Click("Fertig");
                Assert.Equal("Setup2", app.Run.Screen());
                Assert.Equal("0", app.Run.BoardSerial()); // the empty serial number is written as "0"
            }
        }

        /// <summary>A stand-in device (with the board stand-in when asked) and the program's domain.</summary>
        sealed class App : IDisposable
        {
            public readonly string Disk;
            public readonly SettingsRunner Run;
            readonly AppDomain domain;
            readonly Process sim;
            readonly string ini;
            public readonly string Ini;

            public string Log { get { return Path.Combine(Disk, "startup/Programm/Communicator.log"); } }

            public App(bool board, string firstRun = null)
            {
                Disk = Device.Create();
                if (board)
                {
                    string config = Path.Combine(Disk, "startup/Programm/Communicator.ini");
                    File.WriteAllText(config, File.ReadAllText(config).Replace("# log = Communicator.log", "log = Communicator.log"));
                    sim = Device.StartBoard(Disk);
                }
                // the program's folder on the device is the domain's base, as for the installed program
                // (setup.ini is read beside RENRIDOR.Core.dll)
                var setup = new AppDomainSetup { ApplicationBase = Path.Combine(Disk, "startup/Programm") };
                domain = AppDomain.CreateDomain("settings", null, setup);
                Run = (SettingsRunner)domain.CreateInstanceFromAndUnwrap(typeof(SettingsRunner).Assembly.Location, typeof(SettingsRunner).FullName);
                // Mono may share RENRIDOR.Core between domains, so setup.ini is where that copy looks
                Ini = Run.SetupIni();
                ini = File.Exists(Ini) ? File.ReadAllText(Ini) : null;
                string device = File.ReadAllText(Path.Combine(Disk, "startup/Programm/setup.ini"));
                if (firstRun != null)
                    device = string.Join("\n", device.Split('\n').Where(l => !l.StartsWith("seriennummer") && !l.StartsWith("firstRun")).Concat(new[] { firstRun }));
                File.WriteAllText(Ini, device);
                Run.Init(Disk, board);
            }

            public void Dispose()
            {
                // the program's side goes first: its board link would start the board program again
                try { Run.Stop(); } catch (Exception) { }
                Device.Unload(domain);
                if (ini != null)
                    File.WriteAllText(Ini, ini);
                else if (Ini != null)
                    File.Delete(Ini);
                if (sim != null)
                {
                    sim.Kill();
                    sim.WaitForExit(5000);
                    sim.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// The program's side: TestJobsRunner's globals and screens with the program's own loggers (the
    /// log view reads them), and a user logged in as the test asks.
    /// </summary>
    public class SettingsRunner : TestJobsRunner
    {
        public SettingsRunner()
        {
            // calls wait for the UI thread without a limit, as long as the program keeps it busy
            uiWait = Timeout.Infinite;
        }

        protected override ILogger NewLogger()
        {
            var logger = new ContainerLogger("ContainerLogger-System", DebugLevel.Debug);
            string logs = Path.Combine(disk, "startup/Programm/Logs") + "/";
            logger.SubLogger.Add(new DebugOutputLogger("DebugOutputLogger-System", DebugLevel.Debug));
            logger.SubLogger.Add(new UserLogger("UserLogFile", DebugLevel.Debug, logs + "UserLogFile.txt"));
            logger.SubLogger.Add(new FileLogger("Filelog", DebugLevel.Debug, logs + "LogFile000001.txt"));
            logger.SubLogger.Add(new MemLogger("MemLogger-System", DebugLevel.Debug));
            return logger;
        }

        /// <summary>The program's log (its MemLogger), read beside the UI thread: a copy made while a line is added is made again.</summary>
        public override string Logs()
        {
            MemLogger mem = ((ContainerLogger)Globals.Logger).SubLogger.OfType<MemLogger>().First();
            for (int i = 0; ; i++)
                try { return string.Join("\n", mem.Logs.Values.ToArray()); }
                catch (InvalidOperationException) when (i < 10) { }
        }

        public override void Stop()
        {
            Invoke(() => ((AbstractLogger)Globals.Logger).EnableLogFileWriting = false);
            base.Stop();
        }

        /// <summary>Logs in the user with that id and shows the screen.</summary>
        public void StartAt(string ident, long userId)
        {
            Invoke(() => User.ActiveUser = Globals.UserManager.GetEntityWhere<User>("id = " + userId));
            StartAt(ident);
        }

        /// <summary>Shows the main window as the program does; returns the first screen.</summary>
        public string StartMainForm()
        {
            Invoke(() => new MainForm().Show());
            for (int i = 0; i < 50 && (TelverenForm.Current == null || TelverenForm.Current is MainForm); i++)
                Thread.Sleep(100);
            return Invoke(() => TelverenForm.Current.Name);
        }

        /// <summary>Where the program reads setup.ini: beside RENRIDOR.Core.dll.</summary>
        public string SetupIni()
        {
            return Path.Combine(Path.GetDirectoryName(new Uri(typeof(RENRIDOR.Core.Application.SetupObject).Assembly.CodeBase).LocalPath), "setup.ini");
        }

        /// <summary>The current screen's name (SetupForm1 carries the login's ident).</summary>
        public string ScreenName()
        {
            return Invoke(() => TelverenForm.Current.Name);
        }

        /// <summary>Presses the row that opens a choice list, picks the entry with that text and waits until the row took it.</summary>
        public void Choose(string row, string entry)
        {
            var taken = new ManualResetEvent(false);
            Later(() =>
            {
                try { PressOn(Find(row)); }
                finally { taken.Set(); }
            });
            Choose(list => list.Items.IndexOf(entry));
            taken.WaitOne(10000);
        }

        /// <summary>Presses the button, waits for the popup it opens, returns its texts and answers it.</summary>
        public List<string> ClickAndAnswer(string text, string answer)
        {
            Later(() => PressOn(Find(text)));
            return AnswerPopup(answer);
        }

        /// <summary>Sets the text of the named text box on the current screen; returns it afterwards.</summary>
        public string SetText(string name, string text)
        {
            return Invoke(() =>
            {
                Control box = All(TelverenForm.Current).First(c => c.Name == name);
                box.Text = text;
                return box.Text;
            });
        }

        public int Brightness()
        {
            return Invoke(() => (int)Globals.SystemEnvironment.DisplayBrightnessPercent);
        }

        /// <summary>The value of the row once it no longer waits, or the waiting text after 10 s.</summary>
        public string RowValue(string title, string waiting)
        {
            string value = waiting;
            for (int i = 0; i < 100 && value == waiting; i++)
            {
                Thread.Sleep(100);
                value = Invoke(() => All(TelverenForm.Current).OfType<TelverenListGridLabels>()
                    .Where(r => r.Labels.Count > 1 && r.Labels[0].Text == title).Select(r => r.Labels[1].Text).FirstOrDefault());
            }
            return value;
        }

        /// <summary>The LAN address as the device registry gives it.</summary>
        public string LanAddress()
        {
            return Invoke(() =>
            {
                var lan = RENRIDOR.Core.Model.Registry.LAN.Instance;
                return lan.EnableDHCP ? lan.IPv4DhcpAddress : lan.IPv4Address;
            });
        }

        public string NextAutoIdAndBeep()
        {
            return Invoke(() =>
            {
                SystemData.Active = null;
                string next = SystemData.CalculateNextAutoID();
                Beeper.Instance.DoBeep(1, 100);
                Thread.Sleep(500);
                return next;
            });
        }

        public string BoardSerial()
        {
            return Invoke(() => Procedure.GetDeviceSerialNumber());
        }

        public List<string> Errors()
        {
            return Invoke(() =>
            {
                MemLogger mem = ((ContainerLogger)Globals.Logger).SubLogger.OfType<MemLogger>().First();
                return mem.Logs.Values.ToList();
            });
        }

        public string Sql(string sql)
        {
            return Query(Path.Combine(disk, "DB", "user.db"), sql);
        }
    }
}

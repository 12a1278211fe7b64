using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RENRIDOR.App.Forms;
using RENRIDOR.Core;
using RENRIDOR.Core.Application.Hardware;
using RENRIDOR.Core.Application.Procedure;
using RENRIDOR.Core.Data;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Telveren.Core.Data;
using Telveren.Core.Logging;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Input;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>
    /// The settings, service and user-management jobs (issue 10) through the program's screens, from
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
                List<string> shown = app.Run.ClickAndAnswer("Löschen", "OK");
                Assert.Contains("Sie können sich nicht selber löschen.", shown);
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
                app.Run.AdminSql("insert into HelpCategories (Id, Name, Pos, parentId) values (2, 'Bedienung', 1, 1), (3, 'Tasten', 1, 2)");
                app.Run.StartAt("MainMenu", 1);
                app.Run.Click("Einstellungen");
                app.Run.Click("Hilfe");
                Assert.Equal("Help", app.Run.Screen());
                Assert.Contains("Bedienung", app.Run.Texts());
                Assert.DoesNotContain("Tasten", app.Run.Texts());
                app.Run.Click("Bedienung");
                Assert.Contains("Tasten", app.Run.Texts());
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
                Assert.Null(app.Run.OpenPopup(2000));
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
                app.Run.Click("Weiter");
                Assert.Equal("Setup2", app.Run.Screen());
                app.Run.Click("Seriennummer:");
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
                    Assert.False(Listening(), "127.0.0.1:9999 is taken by another program");
                    string config = Path.Combine(Disk, "startup/Programm/Communicator.ini");
                    File.WriteAllText(config, File.ReadAllText(config).Replace("# log = Communicator.log", "log = Communicator.log"));
                    sim = Process.Start(new ProcessStartInfo("mono", Path.Combine(Disk, "startup/Programm/Communicator.exe")) { UseShellExecute = false });
                    for (int i = 0; i < 100 && !Listening(); i++)
                        Thread.Sleep(100);
                    Assert.True(Listening(), "the board stand-in did not start");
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

            static bool Listening()
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect("127.0.0.1", 9999);
                        return true;
                    }
                }
                catch (SocketException)
                {
                    return false;
                }
            }

            public void Dispose()
            {
                // the program's side goes first: its board link would start the board program again
                try { Run.Stop(); } catch (Exception) { }
                try { AppDomain.Unload(domain); } catch (CannotUnloadAppDomainException) { }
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
    /// The program's side: the globals as Program.Main sets them, the screens registered by MainForm,
    /// and a UI thread on which the test presses buttons and list rows by their text.
    /// </summary>
    public class SettingsRunner : MarshalByRefObject
    {
        Control ui;
        Thread thread;
        string disk;

        public void Init(string disk, bool board)
        {
            this.disk = disk;
            ManualResetEvent ready = new ManualResetEvent(false);
            thread = new Thread(() =>
            {
                ui = new Control();
                ui.CreateControl();
                ready.Set();
                Application.Run();
            }) { IsBackground = true, Name = "UI" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            Invoke(() =>
            {
                TelverenForm.DEBUG_AUTOMATIC_TEST_MODE = false;
                Globals.MainThreadId = Thread.CurrentThread.ManagedThreadId;
                Globals.SetSetting = (key, value) => Config.SetSetting(key, value);
                Globals.GetSettingsValue = key => Config.GetSettingsValue(key);
                Globals.Logger = new ContainerLogger("ContainerLogger-System", DebugLevel.Debug);
                string logs = Path.Combine(disk, "startup/Programm/Logs") + "/";
                ((ContainerLogger)Globals.Logger).SubLogger.Add(new DebugOutputLogger("DebugOutputLogger-System", DebugLevel.Debug));
                ((ContainerLogger)Globals.Logger).SubLogger.Add(new UserLogger("UserLogFile", DebugLevel.Debug, logs + "UserLogFile.txt"));
                ((ContainerLogger)Globals.Logger).SubLogger.Add(new FileLogger("Filelog", DebugLevel.Debug, logs + "LogFile000001.txt"));
                ((ContainerLogger)Globals.Logger).SubLogger.Add(new MemLogger("MemLogger-System", DebugLevel.Debug));
                Globals.SystemEnvironment = new Briberen.CeEnvironment();
                Globals.DataManager = new DataManager("admin", new SqlLiteDb(Path.Combine(disk, "DB", "admin.db")), Globals.Logger, true);
                Globals.UserManager = new DataManager("user", new SqlLiteDb(Path.Combine(disk, "DB", "user.db")), Globals.Logger, false);
                Globals.Translator = Language.German;
                // the board link: the test starts the board stand-in itself
                Globals.UpdateRunning = true;
                if (board)
                    Procedure.InitDevice();
                MainForm.RegisterForms();
            });
        }

        public void Stop()
        {
            Invoke(() =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    form.Hide();
                ((AbstractLogger)Globals.Logger).EnableLogFileWriting = false;
                Application.ExitThread();
            });
        }

        /// <summary>Logs in the user with that id and shows the screen.</summary>
        public void StartAt(string ident, long userId)
        {
            Invoke(() =>
            {
                User.ActiveUser = Globals.UserManager.GetEntityWhere<User>("id = " + userId);
                TelverenForm.RegisteredForms[ident].Form.SwitchTo(ident, false);
            });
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

        public string Screen()
        {
            return Invoke(() => TelverenForm.Current.Ident);
        }

        /// <summary>The current screen's name (SetupForm1 carries the login's ident).</summary>
        public string ScreenName()
        {
            return Invoke(() => TelverenForm.Current.Name);
        }

        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        static void PressOn(Control control)
        {
            control.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>The button or list row with that text on the current screen (a row: its item).</summary>
        static Control Find(string text)
        {
            Control found = All(TelverenForm.Current).FirstOrDefault(c => c is TelverenButton && c.Text == text && c.Visible);
            if (found != null)
                return found;
            Control label = All(TelverenForm.Current).FirstOrDefault(c => c is TelverenLabel && c.Text == text);
            if (label == null)
                throw new InvalidOperationException("no '" + text + "' on " + TelverenForm.Current.Ident + ": " + string.Join(", ", Texts(TelverenForm.Current)));
            // a text row reacts on its value, the other rows on their labels
            var row = label.Parent as RENRIDOR.Core.Gui.Controls.TelverenListText;
            return row != null ? row.ValueLabel : label;
        }

        static List<string> Texts(Control form)
        {
            return All(form).Where(c => c is TelverenLabel || c is TelverenButton).Select(c => c.Text).ToList();
        }

        public void Click(string text)
        {
            Invoke(() => PressOn(Find(text)));
        }

        /// <summary>Selects the list row with that text.</summary>
        public void Select(string text)
        {
            Invoke(() =>
            {
                Control item = Find(text);
                while (!(item is TelverenListItem))
                    item = item.Parent;
                ((TelverenListItem)item).Owner.SelectedItem = (TelverenListItem)item;
            });
        }

        public List<string> Texts()
        {
            return Invoke(() => Texts(TelverenForm.Current));
        }

        /// <summary>Types the text on the open keyboard and presses OK.</summary>
        public void Type(string text)
        {
            Invoke(() =>
            {
                KeyboardForm keyboard = TelverenForm.Current as KeyboardForm;
                if (keyboard == null)
                    throw new InvalidOperationException("typing " + text + ": no keyboard but " + TelverenForm.Current.Ident + ": " + string.Join(", ", Texts(TelverenForm.Current))
                        + " log: " + string.Join("\n", ((ContainerLogger)Globals.Logger).SubLogger.OfType<MemLogger>().First().Logs.Values.Reverse().Take(3)));
                keyboard.Value = text;
                PressOn(All(keyboard).OfType<TelverenButton>().Single(b => b.Text == "OK"));
            });
        }

        /// <summary>Presses the row that opens a choice list and picks the entry with that text.</summary>
        public void Choose(string row, string entry)
        {
            ui.BeginInvoke((Action)(() => PressOn(Find(row))));
            for (int i = 0; i < 100; i++)
            {
                bool done = Invoke(() =>
                {
                    Form options = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is TelverenComboBoxOptionsForm && f.Visible);
                    if (options == null)
                        return false;
                    ListBox list = All(options).OfType<ListBox>().First();
                    list.SelectedIndex = list.Items.IndexOf(entry);
                    PressOn(All(options).OfType<TelverenButton>().Single(b => b.Text == "OK"));
                    return true;
                });
                if (done)
                    return;
                Thread.Sleep(100);
            }
            throw new TimeoutException("no choice list");
        }

        /// <summary>Texts of the open popup, or null when none opens within the time.</summary>
        public List<string> OpenPopup(int wait)
        {
            for (int i = 0; i < wait / 100; i++)
            {
                List<string> texts = Invoke(() =>
                {
                    Form popup = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "PopupForm" && f.Visible);
                    return popup == null ? null : Texts(popup);
                });
                if (texts != null)
                    return texts;
                Thread.Sleep(100);
            }
            return null;
        }

        /// <summary>Presses the button, waits for the popup it opens, returns its texts and answers it.</summary>
        public List<string> ClickAndAnswer(string text, string answer)
        {
            ui.BeginInvoke((Action)(() => PressOn(Find(text))));
            List<string> shown = OpenPopup(10000);
            if (shown == null)
                throw new TimeoutException("no popup after '" + text + "'");
            Invoke(() =>
            {
                Form popup = Application.OpenForms.Cast<Form>().First(f => f.GetType().Name == "PopupForm" && f.Visible);
                PressOn(All(popup).OfType<TelverenButton>().Single(b => b.Text == answer));
            });
            Thread.Sleep(300);
            return shown;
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

        public string AdminSql(string sql)
        {
            return Query(Path.Combine(disk, "DB", "admin.db"), sql);
        }

        static string Query(string db, string sql)
        {
            var psi = new ProcessStartInfo("sqlite3", db + " \"" + sql.Replace("\"", "\\\"") + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd().Trim();
                p.WaitForExit();
                return output;
            }
        }

        T Invoke<T>(Func<T> function)
        {
            T result = default(T);
            Exception error = null;
            ui.Invoke((Action)(() =>
            {
                try { result = function(); }
                catch (Exception ex) { error = ex; }
            }));
            if (error != null)
                throw new Exception("on the UI thread: " + error);
            return result;
        }

        void Invoke(Action action)
        {
            Invoke<object>(() => { action(); return null; });
        }
    }
}

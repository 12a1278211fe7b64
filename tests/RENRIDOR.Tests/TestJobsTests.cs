using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RENRIDOR.App;
using RENRIDOR.App.Forms;
using RENRIDOR.App.Forms.Tests.Auto;
using RENRIDOR.Core;
using RENRIDOR.Core.Application.Procedure;
using RENRIDOR.Core.Data;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;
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
    /// The test jobs from the main menu through the program's screens on a stand-in device
    /// with the measuring-board stand-in: test databases, customers, devices, test sequences and
    /// limits, the automatic test and a manual sequence. The program's side runs in a fresh
    /// application domain with its own UI thread (see TestJobsRunner).
    /// </summary>
    public class TestJobsTests
    {
        /// <summary>Values of a device under test whose protective conductor resistance is too high.</summary>
        static readonly string[] BadRpe = { "rpe = 1.5" };

        [Fact]
        public void Automatic_test_runs_to_the_saved_result_and_next_test_date_and_the_last_test_is_reviewed()
        {
            using (var app = new TestJobsApp(true))
            {
                app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", "4711");
                app.Run.StartAt("MainMenu");
                app.Run.Click("Automatischer Test");
                Assert.Equal("Auto test", app.Run.Screen());
                // the hub's rows show the chosen customer and device
                List<string> hub = app.Run.Texts();
                Assert.Contains("Muster GmbH", hub);
                Assert.Contains("4711", hub);
                app.Run.Press("startButton_Click");
                // the standard test run: protective conductor, insulation, protective conductor current, function
                for (int step = 0; step < 4; step++)
                {
                    Assert.True(app.Run.WaitScreen("ProcedurePreviewForm", 30) == "ProcedurePreviewForm", app.Run.Diag());
                    app.Run.Press("startButton_Click");
                    Assert.True(app.Run.WaitScreen("ProcedureForm", 10) == "ProcedureForm", app.Run.Diag());
                }
                Assert.True(app.Run.WaitScreen("Test completed", 30) == "Test completed", app.Run.Diag());
                List<string> texts = app.Run.Texts();
                Assert.Contains("Prüfling in Ordnung!", texts);
                Assert.Equal(4, texts.Count(t => t == "gut"));
                app.Run.Press("saveButton_Click");
                Assert.Equal("Auto test", app.Run.WaitScreen("Auto test", 20));

                Assert.Equal("1|1|4", app.Run.AppSql("select count(*)||'|'||min(success)||'|'||(select count(*) from SqProcedures) from Sequences"));
                Assert.Equal("1", app.Run.AppSql("select count(*) from Ergebnisse"));
                string next = DateTime.Now.Date.AddMonths(12).ToString("yyyy-MM-dd");
                Assert.StartsWith(next, app.Run.AppSql("select Geraete_Datum_Naechste_Pruefung from Geraete where Geraete_ID = '4711'"));

                app.Run.PressAndChoose("toggleLastTest", 0);
                Assert.Equal("Test completed", app.Run.WaitScreen("Test completed", 10));
                texts = app.Run.Texts();
                Assert.Contains("Prüfling in Ordnung!", texts);
                Assert.DoesNotContain("Speichern", app.Run.VisibleButtons());
                app.Run.Press("backButton_Click");
                Assert.Equal("Auto test", app.Run.WaitScreen("Auto test", 10));
            }
        }

        [Fact]
        public void A_failed_measurement_rates_the_automatic_test_failed()
        {
            using (var app = new TestJobsApp(true))
            {
                app.SetDevice(BadRpe);
                app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", "4711");
                app.Run.StartAt("MainMenu");
                app.Run.Click("Automatischer Test");
                app.Run.Press("startButton_Click");
                for (int step = 0; step < 4; step++)
                {
                    Assert.True(app.Run.WaitScreen("ProcedurePreviewForm", 30) == "ProcedurePreviewForm", app.Run.Diag());
                    app.Run.Press("startButton_Click");
                    Assert.True(app.Run.WaitScreen("ProcedureForm", 10) == "ProcedureForm", app.Run.Diag());
                }
                Assert.True(app.Run.WaitScreen("Test completed", 30) == "Test completed", app.Run.Diag());
                Assert.Contains("Prüfling fehlerhaft!", app.Run.Texts());
                app.Run.Press("saveButton_Click");
                app.Run.WaitScreen("Auto test", 20);
                Assert.Equal("0|1", app.Run.AppSql("select min(success)||'|'||(select count(*) from SqProcedures where success = 0) from Sequences"));
                // a failed device is due again at once
                Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), app.Run.AppSql("select Geraete_Datum_Naechste_Pruefung from Geraete where Geraete_ID = '4711'"));
            }
        }

        [Fact]
        public void Manual_sequence_from_the_vde_menu_is_assigned_to_a_device_and_saved()
        {
            using (var app = new TestJobsApp(true))
            {
                app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", "4711");
                app.Run.StartAt("MainMenu");
                app.Run.Click("Manuelle Prüfung");
                Assert.Equal("VDEMenu", app.Run.Screen());
                app.Run.Click("Schutzleiterwiderstand");
                Assert.Equal("ProcedurePreviewForm", app.Run.Screen());
                app.Run.Press("startButton_Click");
                Assert.True(app.Run.WaitScreen("ProcedureForm", 10) == "ProcedureForm", app.Run.Diag());
                Thread.Sleep(2000);
                app.Run.Press("stopButton_Click");
                Assert.True(app.Run.WaitScreen("ProcedureResult", 10) == "ProcedureResult", app.Run.Diag());
                Assert.True(app.Run.ShownWhole("Prüfling in Ordnung!"), app.Run.Diag());
                app.Run.Press("backButton_Click");
                Assert.Equal("VDEMenu", app.Run.WaitScreen("VDEMenu", 10));
                app.Run.Click("Fertig");
                Assert.Equal("Test completed", app.Run.WaitScreen("Test completed", 10));

                // the result belongs to no device yet: saving asks for one
                app.Run.Press("saveButton_Click");
                Assert.Contains("Bitte wählen Sie zunächst einen Prüfling.", app.Run.AnswerPopup("OK"));
                app.Run.Click("Ändern");
                Assert.Equal("SelectDevice", app.Run.WaitScreen("SelectDevice", 10));
                Assert.Equal("0", app.Run.AppSql("select count(*) from Sequences"));

                // choose the customer, then the device by its ident, and hand it back
                app.Run.PressAndChoose("selectCustomer", 0);
                app.Run.Press("selectDeviceByCode");
                app.Run.Type("4711");
                Assert.True(app.Run.Texts().Contains("4711"), app.Run.Diag());
                app.Run.Press("pickDeviceButton_Click");
                Assert.Equal("Test completed", app.Run.WaitScreen("Test completed", 10));
                Assert.Contains("4711", app.Run.Texts());
                app.Run.Press("saveButton_Click");
                Thread.Sleep(1000);
                Assert.True(app.Run.AppSql("select count(*) from Sequences") == "1", app.Run.Diag());
                Assert.Equal("1", app.Run.AppSql("select count(*) from Ergebnisse e join Geraete g on e.Ergebnisse_Geraete_Index = g.Geraete_Index where g.Geraete_ID = '4711'"));
            }
        }

        [Fact]
        public void Test_database_is_created_closed_and_opened_again_from_the_hub()
        {
            using (var app = new TestJobsApp(false))
            {
                app.Run.StartAt("MainMenu");
                app.Run.Click("Automatischer Test");
                Assert.Equal("", app.Run.AppDbName());
                app.Run.Press("newButton_Click");
                app.Run.Type("Pruefung");
                Assert.Equal("Auto test", app.Run.WaitScreen("Auto test", 10));
                Assert.Equal("Pruefung.db", app.Run.AppDbName());
                Assert.True(File.Exists(Path.Combine(app.Disk, "DB", "Pruefung.db")));
                Assert.Equal("1", app.Run.AppSql("select count(*) from Pruefung where Fest = 1"));

                app.Run.SelectRow("DatabaseItem");
                app.Run.Press("copyButton_Click");
                Thread.Sleep(1500);
                Assert.Equal("", app.Run.AppDbName());

                app.Run.PressAndChoose("changeDb", 0);
                Thread.Sleep(500);
                Assert.Equal("Pruefung.db", app.Run.AppDbName());
            }
        }

        [Fact]
        public void New_customer_needs_a_name_and_is_saved_with_one()
        {
            using (var app = new TestJobsApp(false))
            {
                app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", null);
                app.Run.StartAt("MainMenu");
                app.Run.Click("Automatischer Test");
                app.Run.SelectRow("CustomerItem");
                app.Run.Press("newButton_Click");
                Assert.Equal("Edit customer", app.Run.WaitScreen("Edit customer", 10));
                app.Run.Press("okButton_Click");
                Assert.Contains("Es muss ein Kundenname vergeben werden!", app.Run.AnswerPopup("OK"));
                Assert.Equal("Edit customer", app.Run.Screen());
                Assert.Equal("1", app.Run.AppSql("select count(*) from Kunden"));

                app.Run.SetValue("Kunden_Name", "Neue Kunde AG");
                app.Run.Press("okButton_Click");
                Assert.Equal("Auto test", app.Run.WaitScreen("Auto test", 10));
                Assert.Equal("2|Neue Kunde AG", app.Run.AppSql("select count(*)||'|'||(select Kunden_Name from Kunden where Kunden_Name = 'Neue Kunde AG') from Kunden"));
            }
        }

        [Fact]
        public void Start_without_a_selected_device_does_nothing()
        {
            using (var app = new TestJobsApp(false))
            {
                app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", null);
                app.Run.StartAt("MainMenu");
                app.Run.Click("Automatischer Test");
                app.Run.Press("startButton_Click");
                Thread.Sleep(1000);
                Assert.Equal("Auto test", app.Run.Screen());
                Assert.Contains("Fieses Timing", app.Run.Logs());
                Assert.Equal("0", app.Run.AppSql("select count(*) from Sequences"));
            }
        }
    }

    /// <summary>A stand-in device (with the board stand-in when asked) and the program's domain.</summary>
    sealed class TestJobsApp : IDisposable
    {
        public readonly string Disk;
        public readonly TestJobsRunner Run;
        readonly AppDomain domain;
        readonly Process sim;
        readonly string config;

        public TestJobsApp(bool board)
        {
            Disk = Device.Create();
            config = File.ReadAllText(Path.Combine(Disk, "startup/Programm/Communicator.ini"));
            if (board)
                sim = Device.StartBoard(Disk);
            domain = AppDomain.CreateDomain("testjobs", null, AppDomain.CurrentDomain.SetupInformation);
            Run = (TestJobsRunner)domain.CreateInstanceAndUnwrap(typeof(TestJobsRunner).Assembly.FullName, typeof(TestJobsRunner).FullName);
            Run.Init(Disk, board);
        }

        /// <summary>Sets values of the device under test (the board stand-in reads its config again).</summary>
        public void SetDevice(string[] lines)
        {
            string text = config;
            foreach (string line in lines)
            {
                string key = line.Split('=')[0].Trim();
                text = string.Join("\n", text.Split('\n').Select(l => l.StartsWith(key + " ") ? line : l));
            }
            File.WriteAllText(Path.Combine(Disk, "startup/Programm/Communicator.ini"), text);
        }

        public void Dispose()
        {
            try { Run.Stop(); } catch (Exception) { }
            if (sim != null)
            {
                if (!sim.HasExited)
                    sim.Kill();
                sim.WaitForExit(5000);
                sim.Dispose();
            }
            Device.Unload(domain);
        }
    }

    /// <summary>
    /// The program's side: the globals as Program.Main sets them, the screens registered by MainForm,
    /// and a UI thread on which the test presses buttons (by text or by their handler's name, as the
    /// program's automatic test mode does) and answers keyboards, choice lists and popups. The
    /// runners of the other jobs' tests build on it.
    /// </summary>
    public class TestJobsRunner : MarshalByRefObject
    {
        Control ui;
        Thread thread;
        protected string disk;
        /// <summary>How long a call waits for the UI thread (ms) before it reports what blocks it.</summary>
        protected int uiWait = 20000;
        readonly RecordingLogger logger = new RecordingLogger();

        class RecordingLogger : ILogger
        {
            public readonly List<string> Lines = new List<string>();
            void Add(string line) { lock (Lines) Lines.Add(line); }
            public void Debug(string message) { if (message.Contains("Exception")) Add(message); }
            public void Info(string message) { Add(message); }
            public void Warn(string message) { Add(message); }
            public void User(string message) { Add(message); }
            public void Error(string message) { Add(message); }
            public void LogException(Exception ex) { Add(ex.ToString()); }
        }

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
                Globals.Logger = NewLogger();
                Globals.SystemEnvironment = new Briberen.CeEnvironment();
                Globals.DataManager = new DataManager("admin", new SqlLiteDb(Path.Combine(disk, "DB", "admin.db")), Globals.Logger, true);
                Globals.UserManager = new DataManager("user", new SqlLiteDb(Path.Combine(disk, "DB", "user.db")), Globals.Logger, false);
                Globals.Translator = Language.German;
                // the device's database folder by the disk's own path: other tests may point /FFSDISK elsewhere meanwhile
                Config.APP_DB_DIR = Path.Combine(disk, "DB");
                // the board link: the test starts the board stand-in itself
                Globals.UpdateRunning = true;
                if (board)
                    Procedure.InitDevice();
                Program.Runtime = new Runtime();
                MainForm.RegisterForms();
                User.ActiveUser = Globals.UserManager.GetEntityWhere<User>("id = 1");
            });
        }

        /// <summary>The program's logger: the recording one, unless a runner needs the program's own.</summary>
        protected virtual ILogger NewLogger()
        {
            return logger;
        }

        public virtual void Stop()
        {
            // after an install the program has ended its UI thread itself: nothing is left to close
            EndUiThread(() =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    form.Hide();
                Application.ExitThread();
            });
        }

        /// <summary>
        /// Ends the UI thread before the program's domain is unloaded (Mono can abort the process when
        /// the unload aborts that thread in the middle of a window call): the screens are closed until
        /// the thread has ended, as a screen may open a popup when its dialog closes; at most 10 s.
        /// </summary>
        protected void EndUiThread(Action close)
        {
            for (int i = 0; i < 20 && thread.IsAlive; i++)
            {
                Later(close);
                thread.Join(500);
            }
        }

        /// <summary>
        /// A test database as a new one is made (Updater.CreateAppDb), with a customer and, when an
        /// id is given, a device of the standard test run, created as the hub's "new" does.
        /// </summary>
        public void CreateDbCustomerDevice(string db, string customer, string deviceId)
        {
            Invoke(() =>
            {
                Assert.True(Updater.CreateAppDb(db));
                Customer c = Program.AppManager.Create<Customer>();
                c.Kunden_Name = customer;
                c.Save();
                Program.ActiveCustomer = c;
                Config.SetSetting("LastCustomerIndex", c.Kunden_Index.ToString());
                if (deviceId != null)
                {
                    RENRIDOR.Core.Model.App.Device d = RENRIDOR.Core.Model.App.Device.Create(c, null, deviceId, null);
                    d.Geraete_Bezeichnung = "Bohrmaschine";
                    d.Geraete_Pruefintervall = 12;
                    d.Save();
                    Config.SetSetting("LastDeviceIndex", d.Geraete_Index.ToString());
                }
            });
        }

        public void StartAt(string ident)
        {
            Invoke(() => TelverenForm.RegisteredForms[ident].Form.SwitchTo(ident, false));
        }

        public string Screen()
        {
            return Invoke(() => TelverenForm.Current.Ident);
        }

        /// <summary>Waits until the screen is shown; returns the screen shown then.</summary>
        public string WaitScreen(string ident, int seconds)
        {
            for (int i = 0; i < seconds * 10 && Screen() != ident; i++)
                Thread.Sleep(100);
            return Screen();
        }

        protected static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        protected static void PressOn(Control control)
        {
            control.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>Presses the visible button (or else the label) with that text on the current screen.</summary>
        public virtual void Click(string text)
        {
            Invoke(() => PressOn(Find(text)));
        }

        /// <summary>
        /// Taps with the real mouse on the test's display (xdotool: move, press, 150 ms, release) where
        /// a person taps: the open popup's answer or a button in its middle, a list row a quarter into
        /// the list.
        /// </summary>
        public void TapWithMouse(string text)
        {
            System.Drawing.Point at = Invoke(() =>
            {
                Form popup = Popup();
                Control control = popup != null ? All(popup).OfType<TelverenButton>().Single(b => b.Text == text) : Find(text);
                TelverenListItem row = Row(control) as TelverenListItem;
                if (row == null)
                    return control.PointToScreen(new System.Drawing.Point(control.Width / 2, control.Height / 2));
                return new System.Drawing.Point(row.Owner.PointToScreen(new System.Drawing.Point(row.Owner.Width / 4, 0)).X,
                    row.PointToScreen(new System.Drawing.Point(0, row.Height / 2)).Y);
            });
            Device.Run("xdotool", "mousemove " + at.X + " " + at.Y + " mousedown 1 sleep 0.15 mouseup 1", 10000);
            Thread.Sleep(500);
        }

        /// <summary>
        /// Calls the current screen's handler of that name, as the program's automatic test mode
        /// presses buttons; it runs on the UI thread after this returns, so dialogs it opens can be
        /// answered.
        /// </summary>
        public void Press(string handler)
        {
            Invoke(() =>
            {
                TelverenForm form = TelverenForm.Current;
                MethodInfo method = form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                ui.BeginInvoke((Action)(() => method.Invoke(form, new object[] { null, EventArgs.Empty })));
            });
            Thread.Sleep(300);
        }

        /// <summary>Presses the handler and picks the entry at that index in the choice list it opens.</summary>
        public void PressAndChoose(string handler, int index)
        {
            Press(handler);
            Choose(list => index);
        }

        /// <summary>Picks the entry (its index in the list) in the choice list that opens.</summary>
        protected void Choose(Func<ListBox, int> entry)
        {
            for (int i = 0; i < 100; i++)
            {
                bool done = Invoke(() =>
                {
                    Form options = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is TelverenComboBoxOptionsForm && f.Visible);
                    if (options == null)
                        return false;
                    ListBox list = All(options).OfType<ListBox>().First();
                    list.SelectedIndex = entry(list);
                    PressOn(All(options).OfType<TelverenButton>().Single(b => b.Text == "OK"));
                    return true;
                });
                if (done)
                    return;
                Thread.Sleep(100);
            }
            throw new TimeoutException("no choice list");
        }

        /// <summary>Runs the action on the UI thread after this returns (what it opens can be answered).</summary>
        protected void Later(Action action)
        {
            ui.BeginInvoke(action);
        }

        /// <summary>
        /// The visible button (or else the label) with that text on the current screen; it must be
        /// there. A text row takes a tap on its value.
        /// </summary>
        protected Control Find(string text)
        {
            Control found = All(TelverenForm.Current).Where(c => c is TelverenButton && c.Text == text && c.Visible)
                .Concat(All(TelverenForm.Current).Where(c => c is TelverenLabel && c.Text == text)).FirstOrDefault();
            if (found == null)
                throw new InvalidOperationException("no '" + text + "' on " + TelverenForm.Current.Ident + ": " + string.Join(", ", Texts(TelverenForm.Current)) + "\n" + Logs());
            var row = found.Parent as RENRIDOR.Core.Gui.Controls.TelverenListText;
            return row != null && found is TelverenLabel ? row.ValueLabel : found;
        }

        /// <summary>The list row that holds the control (a button: itself).</summary>
        protected static Control Row(Control control)
        {
            Control item = control;
            while (!(control is TelverenButton) && item != null && !(item is TelverenListItem))
                item = item.Parent;
            return item ?? control;
        }

        protected static List<string> Texts(Control form)
        {
            return All(form).Where(c => c is TelverenLabel || c is TelverenButton).Select(c => c.Text).ToList();
        }

        /// <summary>The open popup (the one showing that text, when given), or null.</summary>
        protected static Form Popup(string text = null)
        {
            return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "PopupForm" && f.Visible
                && (text == null || Texts(f).Any(t => t.Contains(text))));
        }

        /// <summary>Waits until the condition holds, at most that many seconds.</summary>
        protected static bool Wait(Func<bool> condition, int seconds)
        {
            for (int i = 0; i < seconds * 10; i++)
            {
                if (condition())
                    return true;
                Thread.Sleep(100);
            }
            return condition();
        }

        /// <summary>Runs sqlite3 on the database file; returns its output.</summary>
        public static string Query(string db, string sql)
        {
            var psi = new ProcessStartInfo("sqlite3", "\"" + db + "\" \"" + sql.Replace("\"", "\\\"") + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd().Trim();
                string error = p.StandardError.ReadToEnd().Trim();
                p.WaitForExit();
                if (error.Length > 0)
                    throw new InvalidOperationException(db + ": " + error);
                return output;
            }
        }

        /// <summary>Texts of the popup (showing that text, when given) that opens within the time; empty: none.</summary>
        public List<string> WaitPopup(int wait, string text = null)
        {
            for (int i = 0; i < wait / 100; i++)
            {
                List<string> texts = Invoke(() => Popup(text) == null ? null : Texts(Popup(text)));
                if (texts != null)
                    return texts;
                Thread.Sleep(100);
            }
            return new List<string>();
        }

        /// <summary>Selects the list row with that text.</summary>
        public void Select(string text)
        {
            Invoke(() =>
            {
                TelverenListItem item = (TelverenListItem)Row(Find(text));
                item.Owner.SelectedItem = item;
            });
        }

        public string Setting(string key)
        {
            return Config.GetSettingsValue(key);
        }

        /// <summary>The open test database's file, or null.</summary>
        public string AppDb()
        {
            return Invoke(() => Program.AppDb == null ? null : ((IFileDB)Program.AppDb).FullName);
        }

        /// <summary>What the screen and any open dialog show, and the log: for failure messages.</summary>
        public string Diag()
        {
            string shown = Invoke(() => string.Join(" | ", Application.OpenForms.Cast<Form>().Where(f => f.Visible)
                .Select(f => f.Name + ": " + string.Join(", ", All(f).Where(c => c is TelverenLabel || c is TelverenButton).Select(c => c.Text).ToArray())).ToArray()));
            return shown + "\n" + Logs();
        }

        /// <summary>Types the text on the open keyboard and presses OK.</summary>
        public virtual void Type(string text)
        {
            for (int i = 0; i < 50 && !Invoke(() => TelverenForm.Current is KeyboardForm); i++)
                Thread.Sleep(100);
            if (!Invoke(() => TelverenForm.Current is KeyboardForm))
                throw new InvalidOperationException("no keyboard: " + Diag());
            Invoke(() =>
            {
                KeyboardForm keyboard = (KeyboardForm)TelverenForm.Current;
                keyboard.Value = text;
                PressOn(All(keyboard).OfType<TelverenButton>().Single(b => b.Text == "OK"));
            });
            Thread.Sleep(300);
        }

        /// <summary>Waits for a popup, presses its button with that text; returns what it showed.</summary>
        public List<string> AnswerPopup(string answer)
        {
            List<string> shown = AnswerPopup(null, answer);
            if (shown == null)
                throw new TimeoutException("no popup");
            return shown;
        }

        /// <summary>Waits for a popup showing the text (any: null), presses its answer; returns its texts (null: none came).</summary>
        public virtual List<string> AnswerPopup(string text, string answer)
        {
            for (int i = 0; i < 300; i++)
            {
                List<string> shown = Invoke(() =>
                {
                    Form popup = Popup(text);
                    if (popup == null)
                        return null;
                    List<string> texts = Texts(popup);
                    PressOn(All(popup).OfType<TelverenButton>().Single(b => b.Text == answer));
                    return texts;
                });
                if (shown != null)
                {
                    Thread.Sleep(300);
                    return shown;
                }
                Thread.Sleep(100);
            }
            return null;
        }

        /// <summary>Selects the row that the current screen holds in that property.</summary>
        public void SelectRow(string property)
        {
            Invoke(() =>
            {
                TelverenListItem item = (TelverenListItem)TelverenForm.Current.GetType().GetProperty(property).GetValue(TelverenForm.Current, null);
                item.Owner.SelectedItem = item;
            });
        }

        /// <summary>Sets a property of the object the current screen's list edits (as its map row does).</summary>
        public void SetValue(string property, string value)
        {
            Invoke(() =>
            {
                TelverenList list = All(TelverenForm.Current).OfType<TelverenList>().First(l => l.PersistentObject != null);
                object edited = list.PersistentObject;
                edited.GetType().GetProperty(property).SetValue(edited, value, null);
            });
        }

        public string AppDbName()
        {
            return Invoke(() => Program.AppDb == null ? "" : ((IFileDB)Program.AppDb).FileName);
        }

        public List<string> Texts()
        {
            return Invoke(() => Texts(TelverenForm.Current));
        }

        /// <summary>True when the label with that text has room for all of it at its font.</summary>
        public bool ShownWhole(string text)
        {
            return Invoke(() =>
            {
                Control label = Find(text);
                System.Drawing.Size needed = TextRenderer.MeasureText(label.Text, label.Font);
                return needed.Width <= label.Width && needed.Height <= label.Height;
            });
        }

        public List<string> VisibleButtons()
        {
            return Invoke(() => All(TelverenForm.Current).Where(c => c is TelverenButton && c.Visible).Select(c => c.Text).ToList());
        }

        public virtual string Logs()
        {
            lock (logger.Lines)
                return string.Join("\n", logger.Lines.ToArray());
        }

        public string AppSql(string sql)
        {
            return Query(Path.Combine(disk, "DB", Invoke(() => ((IFileDB)Program.AppDb).FileName)), sql);
        }

        protected T Invoke<T>(Func<T> function)
        {
            T result = default(T);
            Exception error = null;
            IAsyncResult call = ui.BeginInvoke((Action)(() =>
            {
                try { result = function(); }
                catch (Exception ex) { error = ex; }
            }));
            if (!call.AsyncWaitHandle.WaitOne(uiWait))
                throw new TimeoutException("the UI thread is blocked on " + TelverenForm.Current.Ident + ": "
                    + string.Join(" | ", Application.OpenForms.Cast<Form>().Select(f => f.Name + " " + string.Join(", ", All(f).Select(c => c.Text).ToArray())).ToArray())
                    + "\n" + Logs());
            if (error != null)
                throw new Exception("on the UI thread: " + error);
            return result;
        }

        protected void Invoke(Action action)
        {
            Invoke<object>(() => { action(); return null; });
        }

        /// <summary>Taps the arrow of the list row with that title (rows whose title takes no tap).</summary>
        public void TapRow(string title)
        {
            Invoke(() =>
            {
                Control label = All(TelverenForm.Current).First(c => c is TelverenLabel && c.Text == title);
                PressOn(All(label.Parent).OfType<TelverenImage>().First());
            });
            Thread.Sleep(300);
        }

        /// <summary>Taps the map row with that title on the current screen; what it opens is answered after.</summary>
        public void TapMapRow(string title)
        {
            Invoke(() =>
            {
                TelverenMapItem item = All(TelverenForm.Current).OfType<TelverenMapItem>().First(i => i.Title == title);
                item.Owner.SelectedItem = item;
                ui.BeginInvoke((Action)(() => PressOn(item)));
            });
            Thread.Sleep(300);
        }

        /// <summary>Taps the row (or button) with that text and picks the entry at that index in the choice list it opens.</summary>
        public void ClickAndChoose(string text, int index)
        {
            Invoke(() =>
            {
                Control row = All(TelverenForm.Current).Where(c => c is TelverenButton && c.Text == text && c.Visible)
                    .Concat(All(TelverenForm.Current).Where(c => c is TelverenLabel && c.Text == text)).First();
                ui.BeginInvoke((Action)(() => PressOn(row)));
            });
            Pick(list => list.SelectedIndex = index);
        }

        /// <summary>Picks the entry with that text in the open choice list.</summary>
        public void Choose(string entry)
        {
            Pick(list =>
            {
                list.SelectedIndex = list.Items.IndexOf(entry);
                if (list.SelectedIndex < 0)
                    throw new InvalidOperationException(entry + " is not among " + string.Join(", ", list.Items.Cast<object>().Select(o => o.ToString()).ToArray()));
            });
        }

        void Pick(Action<ListBox> select)
        {
            for (int i = 0; i < 100; i++)
            {
                bool done = Invoke(() =>
                {
                    Form options = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is TelverenComboBoxOptionsForm && f.Visible);
                    if (options == null)
                        return false;
                    select(All(options).OfType<ListBox>().First());
                    PressOn(All(options).OfType<TelverenButton>().Single(b => b.Text == "OK"));
                    return true;
                });
                if (done)
                {
                    Thread.Sleep(300);
                    return;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("no choice list: " + Diag());
        }

        /// <summary>The text the open keyboard offers.</summary>
        public string KeyboardText()
        {
            for (int i = 0; i < 50 && !Invoke(() => TelverenForm.Current is KeyboardForm); i++)
                Thread.Sleep(100);
            return Invoke(() => ((KeyboardForm)TelverenForm.Current).Value);
        }

        /// <summary>A device of the active customer, due for its next test on that day.</summary>
        public void AddDevice(string deviceId, DateTime nextTest)
        {
            Invoke(() =>
            {
                RENRIDOR.Core.Model.App.Device d = RENRIDOR.Core.Model.App.Device.Create(Program.ActiveCustomer, null, deviceId, null);
                d.Geraete_Datum_Naechste_Pruefung = nextTest;
                d.Save();
            });
        }

        /// <summary>The entries the open keyboard offers.</summary>
        public List<string> KeyboardChoices()
        {
            KeyboardText();
            return Invoke(() => All(TelverenForm.Current).OfType<ListBox>().First().Items.Cast<object>().Select(o => o.ToString()).ToList());
        }

        /// <summary>Taps the keyboard's entry that shows the text, then OK.</summary>
        public void PickOnKeyboard(string text)
        {
            Invoke(() =>
            {
                ListBox choices = All(TelverenForm.Current).OfType<ListBox>().First();
                choices.SelectedIndex = choices.Items.Cast<object>().ToList().FindIndex(o => o.ToString().Contains(text));
                PressOn(choices);
                PressOn(All(TelverenForm.Current).OfType<TelverenButton>().Single(b => b.Text == "OK"));
            });
            Thread.Sleep(300);
        }

        /// <summary>Keys as a barcode scanner or keyboard types them: WM_CHAR to the focused control.</summary>
        public void Scan(string text)
        {
            Invoke(() =>
            {
                Control focused = All(TelverenForm.Current).LastOrDefault(c => c.Focused) ?? TelverenForm.Current;
                MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
                foreach (char key in text)
                    ui.BeginInvoke((Action)(() => wndProc.Invoke(focused, new object[] { Message.Create(focused.Handle, 0x0102, (IntPtr)key, IntPtr.Zero) })));
            });
            Thread.Sleep(500);
        }

        /// <summary>Starts the program's watch on SD card and USB stick (Initializer); true once both are seen.</summary>
        public bool WatchMedia(int seconds)
        {
            Invoke(() => Initializer.StartDeviceThreads());
            for (int i = 0; i < seconds * 10 && !(TelverenForm.HasSdCard && TelverenForm.HasUsb); i++)
                Thread.Sleep(100);
            return TelverenForm.HasSdCard && TelverenForm.HasUsb;
        }

        /// <summary>The device model, as setup.ini's typA/typB give it (plus models have Auto-ID and the smart menu).</summary>
        public void UseModel(string type)
        {
            Invoke(() => { RENRIDOR.Core.Application.SetupObject.Instance.TypA = type; RENRIDOR.Core.Application.SetupObject.Instance.TypB = type; });
        }

        public string AppDbPath()
        {
            return Invoke(() => Program.AppDb == null ? "" : ((IFileDB)Program.AppDb).FullName);
        }

        /// <summary>
        /// The device's test run as its editors leave it: the EV mode chosen from the "EV Mode 2"
        /// list by its title, the charging cable's plug limits (A) in its threshold list.
        /// </summary>
        public void SetEvTestRun(string deviceId, string mode2, double mainsPlug, double carPlug)
        {
            Invoke(() =>
            {
                RENRIDOR.Core.Model.App.Device device = Program.AppManager.GetAll<RENRIDOR.Core.Model.App.Device>().Single(d => d.Geraete_ID == deviceId);
                // the test database's copy of the run, as the device is loaded from there
                TestRun run = Program.AppManager.GetAll<TestRun>().Single(r => r.Pruefung_ID == device.TestRun.Pruefung_ID);
                RENRIDOR.Core.Tools.TestBitMask bits = run.TestBitMask;
                bits.EV_MODE_2 = RENRIDOR.Core.Tools.TestBitMask.TestChoice.EV_MODE_2.Single(c => c.Title == mode2);
                bits.Apply();
                ThresholdList limits = run.ThresholdList;
                limits.Ev_gw_Imax_AC_Mains_Plug = mainsPlug;
                limits.Ev_gw_Imax_AC_Car_Plug = carPlug;
                limits.Save();
            });
        }
    }
}

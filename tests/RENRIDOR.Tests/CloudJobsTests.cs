using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using RENRIDOR.App;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Input;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>
    /// The cloud jobs from the automatic test screen's smart menu (entries 5 to 7) and the
    /// cloud settings, against the cloud stand-in (stubs/cloud-sim) started by the test on its own
    /// port. The program's side runs in its own application domain with its own UI thread.
    /// </summary>
    public class CloudJobsTests
    {
        const string Upload = "BTEC Upload aktuelle Datenbank";
        const string Create = "BTEC Datenbank aus Projekt erzeugen";
        const string Files = "BTEC Dateien";

        [Fact]
        public void The_account_entered_in_the_settings_logs_in_at_the_next_cloud_action_and_the_token_is_stored()
        {
            using (var app = new CloudApp(null, null, "pruefer@example.com"))
            {
                app.Run.Tap(Files);
                Assert.Equal("BtecInfoForm", app.Run.WaitForm("BtecInfoForm"));
                app.Run.Tap("Einstellungen");
                Assert.Equal("BtecSettings", app.Run.WaitForm("BtecSettings"));
                app.Run.Tap("E-Mail:");
                app.Run.Type("pruefer@example.com");
                app.Run.TapValue("BTEC Passwort");
                app.Run.Type("Start+2026&go");
                app.Run.Tap("OK");
                app.Run.WaitForm("AutoTestForm");
                Assert.Equal("pruefer@example.com|Start+2026&go|", app.UserSql("select CloudUserName||'|'||cloudPassword||'|'||ifnull(CloudToken,'') from Users where id = 1"));

                app.Run.Tap(Files);
                app.Run.WaitForm("BtecDBForm");
                string token = app.UserSql("select CloudToken from Users where id = 1");
                Assert.False(string.IsNullOrEmpty(token));
                Assert.Equal(1, (int)app.State()["tokens"][token]);
            }
        }

        [Fact]
        public void The_open_test_database_is_uploaded_with_a_comment_and_shown_in_the_file_list()
        {
            using (var app = new CloudApp("pruefer@example.com", "Start+2026&go", "pruefer@example.com"))
            {
                app.UserSql("create table if not exists UsersBtecComments (id integer primary key autoincrement, CommentIndex integer, Comment1 text, Comment2 text, Comment3 text, Comment4 text, Comment5 text, Comment6 text, Comment7 text, Comment8 text, Comment9 text, Comment10 text); insert into UsersBtecComments (id, Comment1) values (1, 'Halle 1')");
                app.Run.Tap(Upload);
                app.Run.WaitForm("KeyboardForm");
                app.Run.Type("Halle 2");
                Assert.Contains("Datei erfolgreich hochgeladen", app.Run.WaitPopup(60000));

                JObject file = app.State()["files"].Cast<JObject>().Single(f => (string)f["file_name"] == "Pruefung.db");
                Assert.Equal("Halle 2", (string)file["comments"]);
                Assert.Equal(1, (int)file["project"]);
                Assert.Equal(2, (int)file["upload_by_device"]);
                Assert.Equal(new FileInfo(Path.Combine(app.Disk, "DB", "Pruefung.db")).Length, new FileInfo(Path.Combine(app.Disk, "stubs/cloud", (string)file["blob"])).Length);
                Assert.Equal("Halle 2|Halle 1", app.UserSql("select Comment1||'|'||Comment2 from UsersBtecComments where id = 1"));

                app.Run.AnswerPopup("OK");
                app.Run.Tap(Files);
                app.Run.WaitForm("BtecDBForm");
                Assert.Contains("Pruefung.db", app.Run.Texts());
            }
        }

        [Fact]
        public void A_database_made_from_a_project_is_downloaded_and_opened_as_the_app_database()
        {
            using (var app = new CloudApp("pruefer@example.com", "Start+2026&go", "pruefer@example.com"))
            {
                app.Run.Tap(Create);
                app.Run.WaitForm("SelectBtecProject");
                app.Run.Select("Werkstatt");
                app.Run.Tap("OK");
                app.Run.WaitForm("AutoTestForm", 90000);

                string db = app.Run.AppDb();
                Assert.Matches(@"^Werkstatt \d{4}-\d\d-\d\d \d\d-\d\d-\d\d\.db$", Path.GetFileName(db));
                Assert.Equal(Path.Combine(app.Disk, "DB"), Path.GetDirectoryName(db));
                Assert.Equal(Path.GetFileName(db), app.Run.Setting("DB_NAME"));
                Assert.Equal("Schreinerei Holz", app.Run.AppSql("select Kunden_Name from Kunden"));
                Assert.Contains(app.State()["files"], f => (string)f["file_name"] == Path.GetFileName(db) && (string)f["source"] == "export");
            }
        }

        [Fact]
        public void A_database_made_from_a_customer_is_downloaded_opened_and_removed_from_the_cloud()
        {
            using (var app = new CloudApp("service@example.com", "Kunden2026", "service@example.com"))
            {
                app.Run.Tap(Create);
                app.Run.WaitForm("SelectBtecCustomer");
                app.Run.Select("K-2002");
                app.Run.Tap("OK");
                app.Run.WaitForm("AutoTestForm", 90000);

                // the chosen customer, not the one the company's data begin with
                string db = app.Run.AppDb();
                Assert.Matches(@"^K-2002\d{4}-\d\d-\d\d \d\d-\d\d-\d\d\.db$", Path.GetFileName(db));
                Assert.Equal(Path.GetFileName(db), app.Run.Setting("DB_NAME"));
                Assert.Equal("Autohaus Nord", app.Run.AppSql("select group_concat(Kunden_Name) from Kunden"));
                Assert.DoesNotContain(app.State()["files"], f => (string)f["file_name"] == Path.GetFileName(db));

                // the next cloud action gets through: the calls before hold up no connection
                app.Run.Tap(Files);
                Assert.Equal("BtecDBForm", app.Run.WaitForm("BtecDBForm"));
            }
        }

        [Fact]
        public void Customers_beyond_the_first_page_are_reached_with_the_page_button()
        {
            using (var app = new CloudApp("service@example.com", "Kunden2026", "service@example.com"))
            {
                // 28 customers of the company: one page holds 25
                JObject state = app.State();
                JArray customers = (JArray)state["customers"];
                JObject last = (JObject)customers.Last(c => (int)c["company"] == 2);
                for (int i = 1; i <= 25; i++)
                {
                    JObject customer = (JObject)last.DeepClone();
                    customer["id"] = 900 + i;
                    customer["values"]["228"] = "K-9" + i.ToString("000");
                    customers.Add(customer);
                }
                File.WriteAllText(Path.Combine(app.Disk, "stubs/cloud/state.json"), state.ToString());

                app.Run.Tap(Create);
                app.Run.WaitForm("SelectBtecCustomer");
                Assert.Contains("1/2", app.Run.Texts());
                app.Run.Tap(">>");
                for (int i = 0; i < 100 && !app.Run.Texts().Contains("2/2"); i++)
                    Thread.Sleep(100);
                Assert.Contains("K-9025", app.Run.Texts());
            }
        }

        [Fact]
        public void A_file_deleted_from_the_list_is_gone_from_the_cloud_and_the_list()
        {
            using (var app = new CloudApp("pruefer@example.com", "Start+2026&go", "pruefer@example.com"))
            {
                app.Run.Tap(Files);
                app.Run.WaitForm("BtecDBForm");
                string name = (string)app.State()["files"].Cast<JObject>().First(f => (int)f["company"] == 1 && (int)f["project"] == 1)["file_name"];
                Assert.Contains(name, app.Run.Texts());
                // the header names the project whose files are listed
                Assert.Contains((string)app.State()["projects"].Cast<JObject>().Single(p => (int)p["id"] == 1)["name"], app.Run.Texts());

                Assert.True(app.Run.DeleteSelectedCloudFile(name));
                Assert.DoesNotContain(app.State()["files"], f => (string)f["file_name"] == name);
                Assert.DoesNotContain(name, app.Run.Texts());
            }
        }

        [Fact]
        public void A_wrong_password_opens_the_account_screen()
        {
            using (var app = new CloudApp("pruefer@example.com", "falsch", null))
            {
                app.Run.Tap(Files);
                Assert.Contains("Zugriff verboten! Bitte überprüfen Sie Ihre Benutzerdaten", app.Run.WaitPopup(20000));
                app.Run.AnswerPopup("OK");
                Assert.Equal("BtecSettings", app.Run.WaitForm("BtecSettings"));
                Assert.Contains("pruefer@example.com", app.Run.Texts());
            }
        }

        [Fact]
        public void An_expired_licence_shows_the_licence_message_and_nothing_is_uploaded()
        {
            using (var app = new CloudApp("pruefer@example.com", "Start+2026&go", null))
            {
                int before = app.State()["files"].Count();
                app.Run.Tap(Upload);
                Assert.Contains("Zugriff verboten! Lizenz abgelaufen", app.Run.WaitPopup(20000));
                app.Run.AnswerPopup("OK");
                Assert.Equal("AutoTestForm", app.Run.WaitForm("AutoTestForm"));
                Assert.Equal(before, app.State()["files"].Count());
                Assert.DoesNotContain(File.ReadAllLines(Path.Combine(app.Disk, "stubs/cloud/requests.log")), l => l.Contains("files_upload"));
            }
        }

        /// <summary>
        /// A stand-in device of a plus model (smart menu) pointing at its own cloud stand-in, an open
        /// app database, the active user with the given cloud account, and the automatic test screen.
        /// The stand-in answers every licence as ended; the test sets the licence of the account
        /// named by licensed (if any) in force in its own state.json.
        /// </summary>
        sealed class CloudApp : IDisposable
        {
            public readonly string Disk;
            public readonly CloudRunner Run;
            readonly AppDomain domain;
            readonly Process cloud;

            public CloudApp(string email, string password, string licensed)
            {
                Disk = Device.Create();
                int port = FreePort();
                if (email != null)
                    UserSql("update Users set CloudUserName = '" + email + "', cloudPassword = '" + password + "' where id = 1");
                if (licensed != null)
                {
                    JObject state = State();
                    state["accounts"].Cast<JObject>().Single(a => (string)a["email"] == licensed)["license_until"] = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
                    File.WriteAllText(Path.Combine(Disk, "stubs/cloud/state.json"), state.ToString());
                }

                var psi = new ProcessStartInfo("bash", Path.Combine(Device.Root, "stubs/cloud-sim/start.sh") + " " + Disk + " --http " + port + " --https 0")
                { UseShellExecute = false, RedirectStandardOutput = true };
                cloud = Process.Start(psi);
                string line = cloud.StandardOutput.ReadLine();
                Assert.True(line != null && line.StartsWith("cloud-sim:"), "the cloud stand-in did not start: " + line);

                domain = AppDomain.CreateDomain("cloud", null, AppDomain.CurrentDomain.SetupInformation);
                Run = (CloudRunner)domain.CreateInstanceAndUnwrap(typeof(CloudRunner).Assembly.FullName, typeof(CloudRunner).FullName);
                Run.Init(Disk, "http://127.0.0.1:" + port + "/");
            }

            /// <summary>A free loopback port whose number holds none of the status codes the client looks for.</summary>
            static int FreePort()
            {
                while (true)
                {
                    var listener = new TcpListener(IPAddress.Loopback, 0);
                    listener.Start();
                    int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                    listener.Stop();
                    if (!new[] { "500", "404", "401", "413", "424", "426", "430", "400", "403" }.Any(c => port.ToString().Contains(c)))
                        return port;
                }
            }

            public JObject State()
            {
                return JObject.Parse(File.ReadAllText(Path.Combine(Disk, "stubs/cloud/state.json")));
            }

            public string UserSql(string sql)
            {
                return TestJobsRunner.Query(Path.Combine(Disk, "DB", "user.db"), sql);
            }

            public void Dispose()
            {
                if (!cloud.HasExited)
                    cloud.Kill();
                cloud.WaitForExit(5000);
                cloud.Dispose();
                // the program's screens may still be in a modal loop: they are closed from the UI thread's queue
                try { Run.Stop(); } catch (Exception) { }
                Device.Unload(domain);
            }
        }
    }

    /// <summary>
    /// The program's side: TestJobsRunner's globals and screens, an app database made by the program,
    /// the automatic test screen with its smart menu, and presses that do not wait for what they do
    /// (the cloud screens are modal and the transfers run on the UI thread).
    /// </summary>
    public class CloudRunner : TestJobsRunner
    {
        public CloudRunner()
        {
            // calls wait for the UI thread without a limit, as long as the program keeps it busy
            uiWait = Timeout.Infinite;
        }

        public void Init(string disk, string cloudURL)
        {
            Init(disk, false);
            Invoke(() =>
            {
                // a plus model (smart menu) with this test's cloud stand-in, as setup.ini gives them on the device
                RENRIDOR.Core.Application.SetupObject.Instance.TypA = "ST 755+";
                RENRIDOR.Core.Application.SetupObject.Instance.TypB = "ST 755+";
                RENRIDOR.Core.Application.SetupObject.Instance.cloudURL = cloudURL;
                Updater.CreateAppDb("Pruefung");
                // from the main menu to the automatic test, as the program goes
                TelverenForm.RegisteredForms["MainMenu"].Form.SwitchTo("MainMenu", false);
                TelverenForm.Current.SwitchTo("Auto test", true, false);
            });
        }

        public override void Stop()
        {
            EndUiThread(() =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToList())
                    form.Close();
                Application.ExitThread();
            });
        }

        /// <summary>Presses the button or row with that text; returns without waiting for what it does.</summary>
        public void Tap(string text)
        {
            Control target = Invoke(() => Row(Find(text)));
            Later(() => PressOn(target));
        }

        /// <summary>Taps the value (right-hand side) of the list row with that title.</summary>
        public void TapValue(string title)
        {
            Control value = Invoke(() =>
            {
                Control row = Row(Find(title));
                return (Control)row.GetType().GetProperty("ValueLabel").GetValue(row, null);
            });
            Later(() => PressOn(value));
        }

        /// <summary>Types the text on the open keyboard and presses OK (without waiting for what it does).</summary>
        public override void Type(string text)
        {
            WaitForm("KeyboardForm");
            TelverenButton ok = Invoke(() =>
            {
                if (!(TelverenForm.Current is KeyboardForm))
                    throw new InvalidOperationException("no keyboard for " + text + " on " + ScreenType() + ": " + string.Join(", ", Texts(TelverenForm.Current)) + "\n" + Logs());
                KeyboardForm keyboard = (KeyboardForm)TelverenForm.Current;
                keyboard.Value = text;
                return All(keyboard).OfType<TelverenButton>().Single(b => b.Text == "OK");
            });
            Later(() => PressOn(ok));
            for (int i = 0; i < 50 && Invoke(() => ScreenType()) == "KeyboardForm"; i++)
                Thread.Sleep(100);
        }

        /// <summary>The current screen's class.</summary>
        static string ScreenType()
        {
            return TelverenForm.Current == null ? "" : TelverenForm.Current.GetType().Name;
        }

        /// <summary>Waits until the screen of that class is shown (and no wait box is open); returns the screen then.</summary>
        public string WaitForm(string type, int wait = 30000)
        {
            string screen = "";
            for (int i = 0; i < wait / 100; i++)
            {
                screen = Invoke(() => ScreenType());
                if (screen == type && !Globals.IsWaitActive)
                    return screen;
                Thread.Sleep(100);
            }
            return screen;
        }

        /// <summary>Presses the answer of the open popup without waiting for what it does, then waits until the popup is gone.</summary>
        public override List<string> AnswerPopup(string text, string answer)
        {
            List<string> shown = WaitPopup(10000, text);
            if (shown.Count == 0)
                return null;
            TelverenButton button = Invoke(() => All(Popup(text)).OfType<TelverenButton>().Single(b => b.Text == answer));
            Later(() => PressOn(button));
            for (int i = 0; i < 100 && Invoke(() => Popup() != null); i++)
                Thread.Sleep(100);
            return shown;
        }

        /// <summary>
        /// Deletes the cloud file of that list row through the file screen's cloud connection and
        /// reloads the list (the screen has no delete button of its own).
        /// </summary>
        public bool DeleteSelectedCloudFile(string name)
        {
            Select(name);
            return Invoke(() =>
            {
                var form = (RENRIDOR.App.Forms.Input.BtecDBForm)TelverenForm.Current;
                var flags = BindingFlags.Instance | BindingFlags.NonPublic;
                var list = (List<RENRIDOR_Cloud_Connection.Classes.Btec.btecFilesEntry>)typeof(RENRIDOR.App.Forms.Input.BtecDBForm).GetField("btecFileList", flags).GetValue(form);
                var btec = (RENRIDOR_Cloud_Connection.Classes.cloudAccess)typeof(RENRIDOR.App.Forms.Input.BtecDBForm).GetField("btec", flags).GetValue(form);
                bool deleted = btec.deleteFile(list.Single(f => f.file_name == name).id.ToString());
                form.RefreshBtecFileList(true);
                return deleted;
            });
        }
    }
}

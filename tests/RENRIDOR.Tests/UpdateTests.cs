using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using RENRIDOR.Core.Application;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>
    /// The software update from the expert settings: over the network from the update
    /// server stand-in (stubs/cloud-sim, https://localhost:18443/updates/) and from the stand-in USB
    /// stick ("/Hard Disk"), through the installer screen and the chain RENRIDOR.Restart, Updater.bat,
    /// RENRIDOR.Cleanup, RENRIDOR.Updater, AutoStart.exe of the package and the reboot request; the
    /// update server line of the LAN/WLAN pages; and the refusals. The program's side runs in its own
    /// application domain with its own UI thread.
    /// </summary>
    public class UpdateTests
    {
        [Fact]
        public void Network_update_lists_the_server_versions_and_installs_the_chosen_one()
        {
            using (var app = new UpdateApp(true))
            {
                app.Run.StartAt("MainMenu");
                app.Run.Click("Experten-Einstellungen");
                app.Run.Click("Update über Netzwerk");
                Assert.Equal("WebUpdate", app.Run.Screen());
                List<string> texts = app.Run.Texts();
                Assert.Contains("RENRIDOR_2.1.0.zip", texts);
                Assert.True(texts.IndexOf("Alte Versionen:") < texts.IndexOf("RENRIDOR_2.0.0.zip"), string.Join(", ", texts));

                app.Run.ClickAndAnswer("RENRIDOR_2.1.0.zip", "Ja");

                string updates = Path.Combine(app.Disk, "stubs/cloud/updates");
                app.WaitForTheChain("RENRIDOR_2.1.0 GUIVersion=2.1.0");
                Assert.Equal(File.ReadAllBytes(Path.Combine(updates, "RENRIDOR_2.1.0.zip")), File.ReadAllBytes(Path.Combine(app.Root, "Update/Update.zip")));
                Assert.Equal(File.ReadAllText(Path.Combine(updates, "RENRIDOR_2.1.0.txt")), File.ReadAllText(Path.Combine(app.Root, "Update/Update.txt")));
            }
        }

        [Fact]
        public void Usb_update_installs_a_package_from_the_stick()
        {
            using (var app = new UpdateApp(false))
            {
                app.Package("Hard Disk/Updates", "RENRIDOR_2.2.0", "2.2.0");
                app.Run.StartAt("MainMenu");
                app.Run.Click("Experten-Einstellungen");
                app.Run.Click("Update über USB-Stick");
                Assert.Equal("USBUpdate", app.Run.Screen());
                app.Run.Click("Updates/");
                app.Run.ClickAndAnswer("RENRIDOR_2.2.0.zip", "Ja");

                app.WaitForTheChain("RENRIDOR_2.2.0 GUIVersion=2.2.0");
            }
        }

        [Fact]
        public void Lan_and_wlan_pages_say_the_update_server_is_reachable_while_it_runs()
        {
            using (var app = new UpdateApp(true))
            {
                app.Run.StartAt("MainMenu");
                app.Run.Click("Einstellungen");
                app.Run.Click("WLAN");
                Assert.True(app.Run.WaitForRow("Update-Server erreichbar", "Ja"));
                app.Run.Click("Zurück");
                app.Run.Click("LAN");
                Assert.True(app.Run.WaitForRow("Update-Server erreichbar", "Ja"));
                string log = File.ReadAllText(Path.Combine(app.Disk, "stubs/cloud/requests.log"));
                Assert.Equal(2, log.Split('\n').Count(l => l.Contains(" HEAD /updates/ ") && l.EndsWith(" 200")));
            }
        }

        [Fact]
        public void Lan_page_says_the_update_server_is_not_reachable_while_it_is_down()
        {
            using (var app = new UpdateApp(false))
            {
                app.Run.StartAt("MainMenu");
                app.Run.Click("Einstellungen");
                app.Run.Click("LAN");
                Assert.True(app.Run.WaitForRow("Update-Server erreichbar", "Nein"));
            }
        }

        [Fact]
        public void On_battery_the_usb_update_is_refused()
        {
            using (var app = new UpdateApp(false))
            {
                app.Package("Hard Disk", "RENRIDOR_2.2.0", "2.2.0");
                File.WriteAllText(Path.Combine(app.Disk, "stubs/DIO1.txt"), "00\n");
                app.Run.StartAt("MainMenu");
                app.Run.Click("Experten-Einstellungen");
                app.Run.Click("Update über USB-Stick");
                app.Run.ClickAndAnswer("RENRIDOR_2.2.0.zip", "Ja");
                Assert.NotNull(app.Run.AnswerPopup("Das Update kann nur im Netzbetrieb gestartet werden.", "OK"));
                Assert.Equal("USBUpdate", app.Run.Screen());
                Assert.False(File.Exists(Path.Combine(app.Root, "Update/Update.zip")));
            }
        }

        [Fact]
        public void A_network_update_without_its_description_file_is_not_installed_when_declined()
        {
            using (var app = new UpdateApp(true, "RENRIDOR_2.2.0"))
            {
                app.Run.StartAt("MainMenu");
                app.Run.Click("Experten-Einstellungen");
                app.Run.Click("Update über Netzwerk");
                app.Run.ClickAndAnswer("RENRIDOR_2.2.0.zip", "Ja");
                Assert.NotNull(app.Run.AnswerPopup("Die Beschreibungsdatei '/updates/RENRIDOR_2.2.0.txt' wurde nicht gefunden, möchten Sie das Update trotzdem installieren?", "Nein"));
                Assert.NotNull(app.Run.AnswerPopup("Konnte Update Beschreibung nicht finden", "OK"));
                Assert.Equal("WebUpdate", app.Run.Screen());
                Assert.False(File.Exists(Path.Combine(app.Disk, "startup/Programm/Updater.bat.log")));
            }
        }

        [Fact]
        public void A_package_that_does_not_match_its_description_is_not_installed()
        {
            using (var app = new UpdateApp(false))
            {
                app.Package("Hard Disk", "RENRIDOR_2.2.0", "2.2.0");
                string txt = Path.Combine(app.Root, "Hard Disk/RENRIDOR_2.2.0.txt");
                File.WriteAllText(txt, "GUIVersion=2.2.0\nBoardVersion=1.2\nMD5=0123456789abcdef0123456789abcdef");
                app.Run.StartAt("MainMenu");
                app.Run.Click("Experten-Einstellungen");
                app.Run.Click("Update über USB-Stick");
                app.Run.ClickAndAnswer("RENRIDOR_2.2.0.zip", "Ja");
                Assert.NotNull(app.Run.AnswerPopup("Die Update-Datei ist beschädigt.", "OK"));
                Assert.Equal("Updater", app.Run.Screen());
                Assert.False(Directory.Exists(Path.Combine(app.Root, "Update/Unzipped")));
                Thread.Sleep(4000);
                Assert.False(File.Exists(Path.Combine(app.Disk, "startup/Programm/Updater.bat.log")));
            }
        }

        /// <summary>A stand-in device (with the update server stand-in when asked) and the program's domain.</summary>
        sealed class UpdateApp : IDisposable
        {
            public readonly string Disk;
            public readonly string Root;
            public readonly UpdateRunner Run;
            readonly AppDomain domain;
            readonly Process server;

            /// <param name="server">starts the update server stand-in</param>
            /// <param name="withoutTxt">a package put on the server without its description file</param>
            public UpdateApp(bool server, string withoutTxt = null)
            {
                Disk = Device.Create();
                Root = Path.GetDirectoryName(Disk);
                if (withoutTxt != null)
                    Device.Run("bash", Path.Combine(Device.Root, "stubs/cloud-sim/make-update.sh") + " " + Path.Combine(Disk, "stubs/cloud/updates") + " " + withoutTxt + " 2.2.0 1.2 --no-txt", 60000);
                if (server)
                {
                    var psi = new ProcessStartInfo("bash", Path.Combine(Device.Root, "stubs/cloud-sim/start.sh") + " " + Disk + " --http " + FreePort())
                    { UseShellExecute = false, RedirectStandardOutput = true };
                    this.server = Process.Start(psi);
                    string line = this.server.StandardOutput.ReadLine();
                    Assert.True(line != null && line.StartsWith("cloud-sim:"), "the update server stand-in did not start: " + line);
                }
                domain = AppDomain.CreateDomain("update", null, AppDomain.CurrentDomain.SetupInformation);
                Run = (UpdateRunner)domain.CreateInstanceAndUnwrap(typeof(UpdateRunner).Assembly.FullName, typeof(UpdateRunner).FullName);
                Run.Init(Disk, File.ReadAllLines(Path.Combine(Disk, "startup/Programm/setup.ini")).First(l => l.StartsWith("updateURL")).Split('=')[1].Trim());
            }

            static int FreePort()
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                return port;
            }

            /// <summary>Puts a test update package (zip and description file) into the folder below the device root.</summary>
            public void Package(string folder, string name, string version)
            {
                Device.Run("bash", Path.Combine(Device.Root, "stubs/cloud-sim/make-update.sh") + " \"" + Path.Combine(Root, folder) + "\" " + name + " " + version + " 1.2", 60000);
            }

            /// <summary>
            /// Waits until the chain has run: Updater.bat, the package's AutoStart.exe (its log names
            /// the package) and the reboot request.
            /// </summary>
            public void WaitForTheChain(string package)
            {
                string bat = Path.Combine(Disk, "startup/Programm/Updater.bat.log");
                string autoStart = Path.Combine(Root, "Update/Unzipped/efusA9x/AutoStart.exe.log");
                string reboot = Path.Combine(Root, "Windows/ndcucfg.exe.log");
                for (int i = 0; i < 600 && !(File.Exists(reboot) && File.ReadAllText(reboot).Contains("-c reboot")); i++)
                    Thread.Sleep(100);
                Assert.True(File.Exists(bat), "Updater.bat did not run");
                Assert.True(File.Exists(autoStart), "AutoStart.exe did not run");
                Assert.Contains(package, File.ReadAllText(autoStart));
                Assert.True(File.Exists(reboot), "no reboot request");
                Assert.Contains("-c reboot", File.ReadAllText(reboot));
            }

            public void Dispose()
            {
                try { Run.Stop(); } catch (Exception) { }
                Device.Unload(domain);
                // the stand-in device's updater waits for the reboot: it is switched off by its id
                string pid = Path.Combine(Disk, "startup/Programm/RENRIDOR.Updater.pid");
                if (File.Exists(pid))
                {
                    try { Process.GetProcessById(int.Parse(File.ReadAllText(pid).Trim())).Kill(); } catch (Exception) { }
                }
                if (server != null)
                {
                    if (!server.HasExited)
                        server.Kill();
                    server.WaitForExit(5000);
                    server.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// The program's side: TestJobsRunner's globals and screens with setup.ini's update URL; buttons
    /// and list rows are tapped on their right, where the update lists take a tap.
    /// </summary>
    public class UpdateRunner : TestJobsRunner
    {
        public UpdateRunner()
        {
            // calls wait for the UI thread without a limit, as long as the program keeps it busy
            uiWait = Timeout.Infinite;
        }

        public void Init(string disk, string updateURL)
        {
            Init(disk, false);
            Invoke(() => SetupObject.Instance.updateURL = updateURL);
        }

        /// <summary>Taps the button or list row with that text on the current screen, on its right.</summary>
        void Tap(string text)
        {
            TelverenForm form = TelverenForm.Current;
            Control item = Row(Find(text));
            Cursor.Position = new Point(form.Location.X + form.Width - 40, form.Location.Y + form.Height / 2);
            PressOn(item);
        }

        public override void Click(string text)
        {
            Invoke(() => Tap(text));
        }

        /// <summary>Taps the row without waiting (it asks), then answers the question it asks.</summary>
        public void ClickAndAnswer(string text, string answer)
        {
            Later(() => Tap(text));
            if (AnswerPopup("Möchten Sie das Update", answer) == null)
                throw new TimeoutException("no question after '" + text + "'");
        }

        public bool WaitForRow(string title, string value)
        {
            for (int i = 0; i < 100; i++)
            {
                bool filled = Invoke(() => All(TelverenForm.Current).OfType<TelverenListGridLabels>()
                    .Any(r => r.Labels.Count > 1 && r.Labels[0].Text == title && r.Labels[1].Text == value));
                if (filled)
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Briberen.Bluetooth;
using RENRIDOR.App;
using RENRIDOR.App.Forms.Tests.Auto;
using RENRIDOR.Core;
using RENRIDOR.Core.Model.UserDB;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>
    /// Bluetooth devices and storage media on a stand-in device: the device threads as
    /// the start code starts them (Initializer.StartDeviceThreads), the Bluetooth stand-in's devices
    /// (/FFSDISK/stubs/bluetooth.txt), the printer stand-in on COM7 (stubs/asl-printer) and the SD
    /// card as the folder /SDCard. The program's side runs in its own application domain
    /// (BluetoothRunner, built on TestJobsRunner).
    /// </summary>
    public class BluetoothTests
    {
        const string PrinterAddress = "00126F0A1B2C";

        [Fact]
        public void Known_printer_is_connected_at_start_the_header_shows_the_icon_and_the_search_lists_the_devices()
        {
            using (var app = new BluetoothApp(false, true))
            {
                app.Run.UseBluetooth(PrinterAddress);
                app.Run.StartDeviceThreads(app.Disk);
                Assert.True(app.Run.WaitPrinter(60), app.Run.Logs());
                Assert.Equal(PrinterAddress, app.Run.Setting("KnownBTHPrinter"));
                // the printer's port COM7 is registered with the Bluetooth stack, and it was reset
                Assert.False(string.IsNullOrEmpty(app.Run.Setting("ASL-Printer-Handle")));
                Assert.StartsWith("\u001b@", app.Printed());

                app.Run.StartAt("SettingsMenu");
                app.Run.ClickEntry("Bluetooth");
                Assert.Equal("Bluetooth", app.Run.Screen());
                Assert.True(app.Run.BluetoothIconShown());
                app.Run.Press("searchButton_Click");
                List<string> texts = app.Run.Texts();
                Assert.Contains("Drucker: ASL MT102-BT (" + PrinterAddress + ")", texts);
                Assert.Contains("ASL MT102-BT (" + PrinterAddress + ")", texts);
                Assert.Contains("BarCode Scanner (00126F0A1B2D) ", texts);
                Assert.Contains("RENRIDOR-PC (0019E1A2B3C4)", texts);
            }
        }

        [Fact]
        public void Pc_link_connects_from_the_bluetooth_screen_in_place_of_the_printer_and_takes_the_pcs_bytes()
        {
            using (var app = new BluetoothApp(false, true))
            using (Process pc = Process.Start(new ProcessStartInfo("bash", Path.Combine(Device.Root, "stubs/remote-pc/bluetooth-pc.sh"))
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true }))
            {
                app.Run.UseBluetooth(PrinterAddress);
                app.Run.StartDeviceThreads(app.Disk);
                Assert.True(app.Run.WaitPrinter(60), app.Run.Logs());
                app.Run.StartAt("SettingsMenu");
                app.Run.ClickEntry("Bluetooth");
                app.Run.Press("searchButton_Click");
                // the printer holds COM7: it lets go, and the PC's port COM7 is registered and opened
                app.Run.ClickEntry("RENRIDOR-PC (0019E1A2B3C4)");
                char[] hello = new char[11];
                Assert.True(System.Threading.Tasks.Task.Run(() => pc.StandardOutput.ReadBlock(hello, 0, hello.Length)).Wait(60000), app.Run.Logs());
                Assert.Equal("Hello World", new string(hello));
                Assert.True(app.Run.WaitPcReceived("", 10), app.Run.Logs());
                Thread.Sleep(1000);
                Assert.Contains("Drucker: -", app.Run.Texts());
                Assert.Contains("PC-Verbindung: RENRIDOR-PC (0019E1A2B3C4)", app.Run.Texts());
                // what the PC sends reaches SerialPcCon's DataReceived handler; its XOFF holds the program's sending
                pc.StandardInput.Write("PC\u0013");
                pc.StandardInput.Flush();
                Assert.True(app.Run.WaitPcReceived("PC\u0013", 10));
                Assert.False(app.Run.PcMaySend());
            }
        }

        [Fact]
        public void Known_printer_missing_from_the_search_leaves_the_program_running_and_the_icon_off()
        {
            using (var app = new BluetoothApp(false, true))
            {
                string list = Path.Combine(app.Disk, "stubs", "bluetooth.txt");
                File.WriteAllLines(list, File.ReadAllLines(list).Where(l => !l.StartsWith(PrinterAddress)).ToArray());
                app.Run.UseBluetooth(PrinterAddress);
                app.Run.StartDeviceThreads(app.Disk);
                Assert.True(app.Run.WaitScan(30), app.Run.Logs());
                Assert.False(app.Run.WaitPrinter(3));
                app.Run.StartAt("SettingsMenu");
                app.Run.ClickEntry("Bluetooth");
                Assert.Equal("Bluetooth", app.Run.Screen());
                Assert.False(app.Run.BluetoothIconShown());
                List<string> texts = app.Run.Texts();
                Assert.Contains("Drucker: -", texts);
                Assert.Contains("BarCode Scanner (00126F0A1B2D) ", texts);
                Assert.Equal("", app.Printed());
            }
        }

        [Fact]
        public void Completed_test_report_is_printed_on_the_asl_printer()
        {
            using (var app = new BluetoothApp(true, true))
            {
                app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", "4711");
                app.Run.UseBluetooth(PrinterAddress);
                app.Run.StartDeviceThreads(app.Disk);
                Assert.True(app.Run.WaitPrinter(60), app.Run.Logs());
                app.Run.StartAt("MainMenu");
                app.Run.Click("Automatischer Test");
                app.Run.Press("startButton_Click");
                for (int step = 0; step < 4; step++)
                {
                    Assert.True(app.Run.WaitScreen("ProcedurePreviewForm", 30) == "ProcedurePreviewForm", app.Run.Diag());
                    app.Run.Press("startButton_Click");
                    app.Run.WaitScreen("ProcedureForm", 10);
                }
                Assert.True(app.Run.WaitScreen("Test completed", 30) == "Test completed", app.Run.Diag());
                int before = app.Printed().Length;
                app.Run.Press("printButton_Click");
                string date = DateTime.Now.ToString("dd.MM.yyyy");
                Assert.True(app.WaitPrinted(before, "\r\n\r\n", 30), app.Printed());
                string report = app.Printed().Substring(before);
                // SideAlign: left text, blanks up to column 32 less the right text, CP437 umlauts
                Assert.Contains("Pr\u0081fling" + new string(' ', 20) + "4711\r\n", report);
                Assert.Contains("Pr\u0081fdatum" + new string(' ', 32 - 9 - date.Length) + date + "\r\n", report);
                Assert.Contains("gut\r\n", report);
                Assert.Contains("Pr\u0081fling in Ordnung!\r\n", report);
                Assert.Contains("\u001dh2\u001dk\u00074711\u00ff\r\n", report);
                // the screen stays usable and the test can still be saved
                Assert.Equal("Test completed", app.Run.Screen());

                // a printer that is gone: the failed write is reported, not taken for printed
                app.Run.ClosePrinterPort();
                app.Run.Press("printButton_Click");
                Assert.NotNull(app.Run.AnswerPopup("Drucken fehlgeschlagen", "OK"));
            }
        }

        [Fact]
        public void Scanned_barcode_from_the_hid_scanner_selects_the_device()
        {
            using (var app = new BluetoothApp(false, false))
            {
                app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", "4711");
                app.Run.AddDevice("0815");
                app.Run.UseBluetooth(null);
                app.Run.StartDeviceThreads(app.Disk);
                // the scanner is chosen on the Bluetooth screen: it is remembered and handed to the HID service
                app.Run.StartAt("SettingsMenu");
                app.Run.ClickEntry("Bluetooth");
                app.Run.Press("searchButton_Click");
                app.Run.ClickEntry("BarCode Scanner (00126F0A1B2D) ");
                Assert.Contains("BarCode Scanner (00126F0A1B2D)  - Bereit", app.Run.Texts());

                app.Run.StartAt("MainMenu");
                app.Run.Click("Automatischer Test");
                Assert.Equal("Auto test", app.Run.Screen());
                Assert.Equal("4711", app.Run.SelectedDevice());
                // choosing the customer moves the selection to the device row, where a scan is taken
                app.Run.PressAndChoose("selectCustomer", 0);
                Thread.Sleep(500);
                // the HID service types what the scanner read into the focused window
                app.Run.TypeKeys("0815\r");
                Assert.Equal("0815", app.Run.SelectedDevice());
            }
        }

        [Fact]
        public void Removing_the_sd_card_closes_its_database_with_the_warning_and_inserting_it_lets_it_be_opened()
        {
            using (var app = new BluetoothApp(false, false))
            {
                app.InsertSdCard();
                app.Run.UseSdCard("/SDCard");
                app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", "4711");
                app.Run.UseSdCard(Path.Combine(app.Disk, "DB"));
                app.Run.StartDeviceThreads(app.Disk);
                Assert.True(app.Run.WaitSdCard(true, 10));
                app.Run.StartAt("MainMenu");
                app.Run.Click("Automatischer Test");
                Assert.Equal("/SDCard/Werkstatt.db", app.Run.AppDb());

                app.RemoveSdCard();
                Assert.Contains("Achtung! Keine SD-Karte gesteckt! Bitte SD-Karte stecken!", app.Run.AnswerPopup("OK"));
                Assert.Null(app.Run.AppDb());
                Assert.False(app.Run.WaitSdCard(true, 0));

                app.InsertSdCard();
                Assert.True(app.Run.WaitSdCard(true, 10));
                Thread.Sleep(1500);
                Assert.Equal("Auto test", app.Run.Screen());
                app.Run.PressAndChoose("changeDb", 0);
                Thread.Sleep(1000);
                Assert.Equal("/SDCard/Werkstatt.db", app.Run.AppDb());
            }
        }
    }

    /// <summary>A stand-in device with the printer stand-in on COM7 (and the board stand-in when asked).</summary>
    sealed class BluetoothApp : IDisposable
    {
        public readonly string Disk;
        public readonly string SdCard;
        public readonly BluetoothRunner Run;
        readonly AppDomain domain;
        readonly Process board;
        readonly Process printer;

        public BluetoothApp(bool withBoard, bool withPrinter)
        {
            Disk = Device.Create();
            SdCard = Path.Combine(Path.GetDirectoryName(Disk), "SDCard");
            if (withPrinter)
            {
                printer = Process.Start(new ProcessStartInfo("bash", Path.Combine(Device.Root, "stubs/asl-printer/start.sh") + " "
                    + Path.Combine(Disk, "stubs", "printer.bin")) { UseShellExecute = false });
                for (int i = 0; i < 100 && !Device.BoardListening(9995); i++)
                    Thread.Sleep(100);
            }
            if (withBoard)
                board = Device.StartBoard(Disk);
            domain = AppDomain.CreateDomain("bluetooth", null, AppDomain.CurrentDomain.SetupInformation);
            Run = (BluetoothRunner)domain.CreateInstanceAndUnwrap(typeof(BluetoothRunner).Assembly.FullName, typeof(BluetoothRunner).FullName);
            Run.Init(Disk, withBoard);
        }

        /// <summary>Inserts the stand-in device's SD card: /SDCard appears.</summary>
        public void InsertSdCard()
        {
            Device.Run("ln", "-sfn " + SdCard + " /SDCard", 5000);
        }

        public void RemoveSdCard()
        {
            Device.Run("rm", "-f /SDCard", 5000);
        }

        /// <summary>What the printer stand-in received, one char per byte.</summary>
        public string Printed()
        {
            string file = Path.Combine(Disk, "stubs", "printer.bin");
            if (!File.Exists(file))
                return "";
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream, Encoding.GetEncoding("iso-8859-1")))
                return reader.ReadToEnd();
        }

        public bool WaitPrinted(int from, string end, int seconds)
        {
            for (int i = 0; i < seconds * 10; i++)
            {
                string printed = Printed();
                if (printed.Length > from && printed.Substring(from).Contains(end))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        public void Dispose()
        {
            try { Run.StopDeviceThreads(); } catch (Exception) { }
            try { Run.Stop(); } catch (Exception) { }
            // with the stand-ins go the links of the Bluetooth ports the program registered (socat, see stubs/coredll)
            foreach (Process p in new[] { board, printer }.Concat(Device.Started("socat")))
            {
                if (p == null)
                    continue;
                try { p.Kill(); p.WaitForExit(5000); } catch (Exception) { }
                p.Dispose();
            }
            if (File.Exists("/SDCard") || Directory.Exists("/SDCard"))
                try { RemoveSdCard(); } catch (Exception) { }
            Device.Unload(domain);
        }
    }

    /// <summary>
    /// The program's side for the Bluetooth and storage jobs: TestJobsRunner's screens and globals,
    /// plus the device threads and the scanner's keys.
    /// </summary>
    public class BluetoothRunner : TestJobsRunner
    {

        /// <summary>Bluetooth on and connecting automatically, with the printer a previous session chose.</summary>
        public void UseBluetooth(string knownPrinter)
        {
            SystemData.Active.ActiveBluetooth = true;
            SystemData.Active.AutoBluetooth = true;
            SystemData.Active.Save();
            if (knownPrinter != null)
                Config.SetSetting("KnownBTHPrinter", knownPrinter);
        }

        /// <summary>Test databases are kept on the SD card (SystemData "SD-Karte"); new ones are made in the folder.</summary>
        public void UseSdCard(string newDbFolder)
        {
            SystemData.Active.DBStandardFolder = "SD-Karte";
            SystemData.Active.Save();
            Config.APP_DB_DIR = newDbFolder;
        }

        public void AddDevice(string id)
        {
            RENRIDOR.Core.Model.App.Device d = RENRIDOR.Core.Model.App.Device.Create(Program.ActiveCustomer, null, id, null);
            d.Geraete_Bezeichnung = "Leiter";
            d.Save();
        }

        /// <summary>
        /// Starts the threads as the program's start does, in the program's folder (Mono opens the
        /// port "COM7" there).
        /// </summary>
        public void StartDeviceThreads(string disk)
        {
            System.Environment.CurrentDirectory = Path.Combine(disk, "startup", "Programm");
            Initializer.StartDeviceThreads();
        }

        public void StopDeviceThreads()
        {
            Briberen.DeviceNotificationsThread.StopThread();
            if (BluetoothHelper.Instance.Thread.IsAlive)
                BluetoothHelper.Instance.Thread.Abort();
        }

        public bool WaitPrinter(int seconds)
        {
            return Wait(() => BluetoothHelper.Instance.Printer != null && TelverenForm.HasBluetooth, seconds);
        }

        /// <summary>Closes the program's port to the printer, as when the printer is gone.</summary>
        public void ClosePrinterPort()
        {
            Invoke(() => Briberen.Bluetooth.AslPrinter.SerialPort.Close());
        }

        /// <summary>Waits until the PC link is connected and SerialPcCon has received that text.</summary>
        public bool WaitPcReceived(string text, int seconds)
        {
            return Wait(() => BluetoothHelper.Instance.PcConn != null
                && Encoding.GetEncoding("iso-8859-1").GetString(SerialPcCon.Instance.Buffer.ToArray().SelectMany(b => b).ToArray()).Contains(text), seconds);
        }

        public bool PcMaySend()
        {
            return SerialPcCon.ShouldSend;
        }

        /// <summary>Waits for the Bluetooth thread's first search and its update of the header state.</summary>
        public bool WaitScan(int seconds)
        {
            bool scanned = Wait(() => BluetoothHelper.Instance.LastScan != DateTime.MinValue && BluetoothHelper.Sockets.Count > 0, seconds);
            Thread.Sleep(2000);
            return scanned;
        }

        public bool WaitSdCard(bool present, int seconds)
        {
            return Wait(() => TelverenForm.HasSdCard == present, seconds);
        }

        public bool BluetoothIconShown()
        {
            return Invoke(() =>
            {
                TelverenForm form = TelverenForm.Current;
                form.UpdateHeader();
                Control icon = (Control)typeof(TelverenForm).GetField("bluetoothPictureBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                return icon.Visible;
            });
        }

        /// <summary>Taps the list entry with that text on the current screen.</summary>
        public void ClickEntry(string text)
        {
            Invoke(() => PressOn(All(TelverenForm.Current).First(c => c is TelverenLabel && c.Text == text)));
            Thread.Sleep(300);
        }

        /// <summary>Keys as a keyboard (the scanner through the HID service) types them into the focused window.</summary>
        public void TypeKeys(string text)
        {
            Invoke(() =>
            {
                TelverenForm form = TelverenForm.Current;
                Control focused = All(form).LastOrDefault(c => c.Focused) ?? form;
                MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
                foreach (char key in text)
                {
                    // WM_CHAR, as the window system hands a typed character to the focused control
                    object message = Message.Create(focused.Handle, 0x0102, (IntPtr)key, IntPtr.Zero);
                    wndProc.Invoke(focused, new[] { message });
                }
            });
            Thread.Sleep(1000);
        }

        public string SelectedDevice()
        {
            return Invoke(() => AutoTestForm.Instance.Device == null ? null : AutoTestForm.Instance.Device.Geraete_ID);
        }
    }
}

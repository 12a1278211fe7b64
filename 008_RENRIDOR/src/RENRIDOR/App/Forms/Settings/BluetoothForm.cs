using System;
using System.Collections.Generic;
using System.Threading;
using Briberen.Bluetooth;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Telveren.Bluetooth;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Popup;

namespace RENRIDOR.App.Forms.Settings
{
    /// <summary>
    /// Bluetooth ("Bluetooth", aus den Einstellungen und dem Favoriten 8 des Smart-Menüs):
    /// Bluetooth ein/aus und automatisch verbinden (SystemData), der verbundene Drucker und PC, und
    /// die Geräte der letzten Suche (BluetoothHelper.Sockets). Antippen verbindet einen ASL-Drucker
    /// (er wird als KnownBTHPrinter gemerkt), merkt einen Barcode-Scanner (HID) oder vergisst ihn,
    /// und verbindet jedes andere Gerät als PC-Verbindung (KnownBTHPcCon).
    /// </summary>
    public class BluetoothForm : TelverenMenuForm
    {
        private TelverenList telverenList;
        private TelverenButtonSmallDark searchButton;
        private TelverenButtonSmallDark backButton;

        public BluetoothForm()
        {
            InitializeComponent();
            // Suche und Verbindungen des Hintergrund-Threads zeigen sich, solange der Bildschirm offen ist.
            BluetoothHelper.Instance.OnChange += (s, e) => ShowChanges();
        }

        public override void OnSwitchTo()
        {
            Refresh();
            base.OnSwitchTo();
        }

        private void ShowChanges()
        {
            try
            {
                if (Current == this && IsHandleCreated)
                    BeginInvoke((Action)Refresh);
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }

        public override void Refresh()
        {
            BluetoothHelper helper = BluetoothHelper.Instance;
            helper.UpdateBluetoothState();
            telverenList.Clear();
            telverenList.AddTopSpacer(true);
            telverenList.AddCheckbox("Bluetooth aktiv", true, SystemData.Active.ActiveBluetooth, (s, e) =>
            {
                SystemData.Active.ActiveBluetooth = ((TelverenCheckBox)s).Checked;
                SystemData.Active.Save();
            }, true);
            telverenList.AddCheckbox("Automatisch verbinden", true, SystemData.Active.AutoBluetooth, (s, e) =>
            {
                SystemData.Active.AutoBluetooth = ((TelverenCheckBox)s).Checked;
                SystemData.Active.Save();
            }, true);
            telverenList.AddSpacer(true);
            telverenList.AddLabel(Globals.Translator._("Drucker") + ": " + (helper.Printer != null ? helper.Printer.ToString() : "-"), false);
            telverenList.AddLabel(Globals.Translator._("PC-Verbindung") + ": " + (helper.PcConn != null ? helper.PcConn.ToString() : "-"), false);
            telverenList.AddSpacer(true);
            List<BluetoothSocket> sockets;
            lock (BluetoothHelper.Sockets)
            {
                sockets = new List<BluetoothSocket>(BluetoothHelper.Sockets);
            }
            foreach (BluetoothSocket socket in sockets)
            {
                BluetoothSocket device = socket;
                telverenList.AddObject(device, false, 0, false, (s, e) => Select(device));
            }
            UpdateHeader();
            base.Refresh();
        }

        /// <summary>
        /// Sucht die Geräte in Reichweite, wie der Hintergrund-Thread es tut, und zeigt sie.
        /// </summary>
        private void searchButton_Click(object sender, EventArgs e)
        {
            if (!SystemData.Active.ActiveBluetooth)
            {
                InformationPopup.ShowError(Globals.Translator._("Bluetooth ist ausgeschaltet"));
                return;
            }
            Globals.ShowWait(Globals.Translator._("Suche Bluetooth-Geräte..."));
            try
            {
                List<BluetoothSocket> found = Globals.SystemEnvironment.SearchBluetoothDevices();
                string knownPrinter = BluetoothHelper.KnownPrinter;
                foreach (BluetoothSocket socket in found)
                {
                    if (socket is HIDSocket)
                        socket.KnownAddress = BluetoothHID.IsKnown(((HIDSocket)socket).BluetoothDeviceInfo.DeviceAddress);
                    else
                        socket.KnownAddress = knownPrinter != null && knownPrinter == socket.Address;
                }
                lock (BluetoothHelper.Sockets)
                {
                    BluetoothHelper.Sockets = found;
                }
                BluetoothHelper.Instance.LastScan = DateTime.Now;
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
            finally
            {
                Globals.CloseWait();
            }
            Refresh();
        }

        private void Select(BluetoothSocket socket)
        {
            HIDSocket hid = socket as HIDSocket;
            if (hid != null)
            {
                try
                {
                    if (hid.IsKnown)
                    {
                        hid.Forget();
                    }
                    else
                    {
                        hid.Remember();
                        hid.Connect();
                    }
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                }
                Refresh();
                return;
            }
            // Der Verbindungsaufbau dauert einige Sekunden; er läuft neben der Oberfläche.
            Globals.ShowWait(Globals.Translator._("Verbinde..."));
            Thread thread = new Thread(() => Connect(socket));
            thread.Name = "BluetoothConnect";
            thread.IsBackground = true;
            thread.Start();
        }

        private void Connect(BluetoothSocket socket)
        {
            bool connected = false;
            try
            {
                BluetoothHelper helper = BluetoothHelper.Instance;
                // Drucker und PC-Verbindung teilen sich COM7: vor jeder Verbindung werden beide gelöst;
                // ein Verbindungsversuch des Hintergrund-Threads wartet, bis diese steht (ASLConnectSyncObject).
                lock (AslPrinter.ASLConnectSyncObject)
                {
                    if (helper.Printer != null)
                    {
                        helper.Printer.Close();
                        helper.Printer = null;
                    }
                    if (helper.PcConn != null)
                    {
                        helper.PcConn.Close();
                        helper.PcConn = null;
                    }
                    AslPrinter printer = socket as AslPrinter;
                    if (printer != null)
                    {
                        printer.Connect();
                        helper.Printer = printer;
                    }
                    else
                    {
                        InTheHandSocket device = (InTheHandSocket)socket;
                        SerialPcCon pc = new SerialPcCon(device.BluetoothDeviceInfo);
                        pc.Connect();
                        helper.PcConn = pc;
                    }
                }
                connected = true;
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
            BeginInvoke((Action)(() =>
            {
                Globals.CloseWait();
                if (!connected)
                    InformationPopup.ShowError(Globals.Translator._("Verbindung fehlgeschlagen"));
                Refresh();
            }));
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            Pop();
        }

        private TelverenButtonSmallDark CreateFooterButton(string name, string text, int x, EventHandler click)
        {
            TelverenButtonSmallDark button = CreateFooterButton(name, text, x, click, 120);
            button.ButtonStyle = TelverenButtonStyle.ImageAndText;
            button.ForeColor = System.Drawing.Color.White;
            button.TextHAlign = TelverenHorizontalAlign.Center;
            button.TextVAlign = TelverenTextVerticalAlign.Middle;
            return button;
        }

        private void InitializeComponent()
        {
            this.telverenList = new TelverenList();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.SuspendLayout();
            this.telverenList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.telverenList.Name = "telverenList";
            this.telverenList.Scrollable = true;
            this.mainPanel.Controls.Add(this.telverenList);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.searchButton = CreateFooterButton("searchButton", "Suchen", 4, this.searchButton_Click);
            this.backButton = CreateFooterButton("backButton", "Zurück", 670, this.backButton_Click);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.BluetoothMode = MenuBarMode.Automatic;
            this.Ident = "Bluetooth";
            this.Name = "BluetoothForm";
            this.Text = "Bluetooth";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using RENRIDOR.App.Forms.Tests.Auto;
using RENRIDOR.Core.Model.App;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;

namespace RENRIDOR.App.Forms.Settings.Database
{
    /// <summary>
    /// Gerätedaten (Smart-Menü des Automatiktests): die Daten des dort gewählten Prüflings auf
    /// einen Blick; Ändern öffnet den Prüfling im Prüfling-Editor.
    /// </summary>
    public class DeviceDataForm : TelverenMenuForm
    {
        private TelverenList dataList;
        private TelverenButtonSmallDark backButton;
        private TelverenButtonSmallDark editButton;

        public DeviceDataForm()
        {
            InitializeComponent();
        }

        public Device Device
        {
            get { return AutoTestForm.Instance != null ? AutoTestForm.Instance.Device : null; }
        }

        public override void OnSwitchTo()
        {
            dataList.Clear();
            Device device = Device;
            editButton.Visible = device != null;
            if (device == null)
            {
                dataList.AddLabel(Globals.Translator._("Kein Prüfling gewählt"), false);
            }
            else
            {
                AddRow("Ident-Nr.", device.Geraete_ID);
                AddRow("Bezeichnung", device.Geraete_Bezeichnung);
                AddRow("Hersteller", device.Geraete_Hersteller);
                AddRow("Typ", device.Geraete_Typ);
                AddRow("Serien-Nr.", device.Geraete_SN);
                AddRow("Prüfung nach", device.RuleSet == null ? null : device.RuleSet.ToString());
                AddRow("Schutzklasse", device.ProtectionClass == null ? null : device.ProtectionClass.ToString());
                AddRow("Prüfablauf", device.TestRun == null ? null : device.TestRun.ToString());
                AddRow("Prüfintervall", device.Geraete_Pruefintervall.ToString());
                AddRow("Letzte Prüfung", Globals.Translator.FormatDate(device.Geraete_Pruefdatum));
                AddRow("Nächste Prüfung", Globals.Translator.FormatDate(device.Geraete_Datum_Naechste_Pruefung));
                AddRow("Bemerkung", device.Geraete_Bemerkung);
            }
            dataList.FullRefresh();
            base.OnSwitchTo();
        }

        private void AddRow(string title, string value)
        {
            dataList.AddLabel(Globals.Translator._(title) + ": " + (value ?? ""), false, 16, true, null, false);
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            Device device = Device;
            if (device == null)
                return;
            SwitchTo("Edit device");
            EditDeviceForm.Instance.Device = device;
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            Pop(1);
        }

        private void InitializeComponent()
        {
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.SuspendLayout();
            this.dataList = new TelverenList();
            this.dataList.Location = new Point(0, 0);
            this.dataList.Name = "dataList";
            this.dataList.Scrollable = true;
            this.dataList.Size = new Size(800, 339);
            this.mainPanel.Controls.Add(this.dataList);
            this.mainPanel.Size = new Size(800, 339);
            this.backButton = CreateFooterButton("backButton", "Zurück", 4, this.backButton_Click);
            this.editButton = CreateFooterButton("editButton", "Ändern", 670, this.editButton_Click);
            this.footerPanel.Size = new Size(800, 64);
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(800, 455);
            this.Ident = "DeviceDataForm";
            this.Name = "DeviceDataForm";
            this.Text = "Gerätedaten";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

using System;
using System.Collections.Generic;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Popup;

namespace RENRIDOR.App.Forms.Settings.Enduser
{
    /// <summary>
    /// Systemdaten ("SystemData"): die Einstellungen des Geräts aus der Tabelle SystemData der
    /// Benutzerdatenbank – Auto-ID, Signalton, RPE-Messung wiederholen und der Standardordner der
    /// Prüfdatenbanken. Wer den Bildschirm öffnet, gibt ihm danach die zu bearbeitenden Daten
    /// (SystemData); OK speichert sie, Abbrechen verwirft die Änderungen.
    /// </summary>
    public class SystemDataForm : ControlForm
    {
        /// <summary>Der zuletzt erzeugte Bildschirm (es gibt nur einen, über "SystemData").</summary>
        public static SystemDataForm Instance { get; set; }

        /// <summary>Die Ordner, in denen Prüfdatenbanken gesucht und angelegt werden.</summary>
        private static readonly List<string> Folders = new List<string> { "FFSDISK", "SD-Karte", "USB-Stick" };

        private TelverenList telverenList;

        public SystemDataForm()
        {
            InitializeComponent();
            Instance = this;
        }

        /// <summary>
        /// Die bearbeiteten Systemdaten; das Setzen zeigt sie neu an.
        /// </summary>
        public SystemData SystemData
        {
            get { return (SystemData)telverenList.PersistentObject; }
            set
            {
                telverenList.PersistentObject = value;
                Refresh();
            }
        }

        public override void Refresh()
        {
            telverenList.Clear();
            if (SystemData != null)
            {
                telverenList.MapCheckBox("AutoIDEnable", "Auto-ID");
                telverenList.AddSpacer(true);
                telverenList.MapTextBox("AutoID", "Nächste Auto-ID");
                telverenList.AddSpacer(true);
                telverenList.MapCheckBox("Beep", "Signalton");
                telverenList.AddSpacer(true);
                telverenList.MapCheckBox("RepeatRPE", "RPE-Messung wiederholen");
                telverenList.AddSpacer(true);
                telverenList.MapComboBox<string>("DBStandardFolder", "Standardordner", Folders);
                telverenList.AddSpacer(true);
            }
            base.Refresh();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            try
            {
                telverenList.Save();
                Pop();
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
                InformationPopup.ShowError(Globals.Translator._("Systemdaten konnten nicht gespeichert werden"));
            }
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            // Die Änderungen werden verworfen: die Daten werden aus der Datenbank neu gelesen.
            if (SystemData != null)
                SystemData.Refresh();
            Pop();
        }

        private void InitializeComponent()
        {
            this.telverenList = new TelverenList();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.SuspendLayout();
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.backButton.Text = "Abbrechen";
            this.backButton.Click += new EventHandler(this.backButton_Click);
            this.telverenList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.telverenList.Name = "telverenList";
            this.telverenList.Scrollable = true;
            this.mainPanel.Controls.Add(this.telverenList);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.Ident = "SystemData";
            this.Name = "SystemDataForm";
            this.Text = "Systemdaten";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using RENRIDOR.Core.Model.App;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;

namespace RENRIDOR.App.Forms.Settings.Database
{
    /// <summary>
    /// Beschriftung der Smart-Menü-Taste einer Gerätevorlage (Geraete_VorlButtZeile1 bis 4);
    /// EditDeviceForm öffnet sie, nachdem es den Prüfling einer Taste zugewiesen hat, und
    /// speichert den Prüfling selbst. OK übernimmt die Zeilen, Zurück verwirft sie.
    /// </summary>
    public class EditSmartMenueDeviceForm : TelverenMenuForm
    {
        private TelverenList telverenList;
        private TelverenButtonSmallDark backButton;
        private TelverenButtonSmallDark okButton;
        private string[] previous;

        public static EditSmartMenueDeviceForm Instance { get; set; }

        public EditSmartMenueDeviceForm()
        {
            InitializeComponent();
            Instance = this;
        }

        /// <summary>
        /// Die Gerätevorlage; beim Setzen zeigen die Zeilen ihre Beschriftung.
        /// </summary>
        public Device Device
        {
            get { return (Device)telverenList.PersistentObject; }
            set
            {
                telverenList.Clear();
                telverenList.PersistentObject = value;
                if (value == null)
                    return;
                previous = new string[] { value.Geraete_VorlButtZeile1, value.Geraete_VorlButtZeile2, value.Geraete_VorlButtZeile3, value.Geraete_VorlButtZeile4 };
                telverenList.AddTopSpacer(true);
                for (int line = 1; line <= 4; line++)
                    telverenList.MapTextBox("Geraete_VorlButtZeile" + line, Globals.Translator._("Zeile") + " " + line);
                telverenList.FullRefresh();
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Pop(1);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            Device device = Device;
            if (device != null && previous != null)
            {
                device.Geraete_VorlButtZeile1 = previous[0];
                device.Geraete_VorlButtZeile2 = previous[1];
                device.Geraete_VorlButtZeile3 = previous[2];
                device.Geraete_VorlButtZeile4 = previous[3];
            }
            Pop(1);
        }

        private void InitializeComponent()
        {
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.SuspendLayout();
            this.telverenList = new TelverenList();
            this.telverenList.Location = new Point(0, 0);
            this.telverenList.Name = "telverenList";
            this.telverenList.Size = new Size(800, 339);
            this.mainPanel.Controls.Add(this.telverenList);
            this.mainPanel.Size = new Size(800, 339);
            this.backButton = CreateFooterButton("backButton", "Zurück", 4, this.backButton_Click);
            this.okButton = CreateFooterButton("okButton", "OK", 670, this.okButton_Click);
            this.footerPanel.Size = new Size(800, 64);
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(800, 455);
            this.Ident = "EditSmartMenueDeviceForm";
            this.Name = "EditSmartMenueDeviceForm";
            this.Text = "Vorlagentaste";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

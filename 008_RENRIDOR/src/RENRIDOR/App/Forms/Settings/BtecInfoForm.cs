using System;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;

namespace RENRIDOR.App.Forms.Settings
{
    /// <summary>
    /// Hinweis "BtecInfoForm": das Smart-Menü (BTEC Upload, Datenbank erzeugen, Dateien) zeigt ihn,
    /// solange für den Benutzer keine BTEC E-Mail oder kein Passwort hinterlegt ist. Von hier geht
    /// es zu den BTEC-Einstellungen des angemeldeten Benutzers ("BtecSettings") oder zurück.
    /// </summary>
    public class BtecInfoForm : TelverenMenuForm
    {
        private TelverenList telverenList;
        private TelverenButtonSmallDark settingsButton;
        private TelverenButtonSmallDark backButton;

        public BtecInfoForm()
        {
            InitializeComponent();
        }

        public override void OnSwitchTo()
        {
            Refresh();
            base.OnSwitchTo();
        }

        public override void Refresh()
        {
            telverenList.Clear();
            telverenList.AddTopSpacer(true);
            telverenList.AddLabel("Für die BTEC Cloud sind keine Zugangsdaten hinterlegt.", true, 0, true);
            telverenList.AddLabel("Bitte geben Sie unter Einstellungen Ihre BTEC E-Mail und Ihr Passwort ein.", true, 0, true);
            base.Refresh();
        }

        private void settingsButton_Click(object sender, EventArgs e)
        {
            ((BtecSettings)RegisteredForms["BtecSettings"].Form).User = User.ActiveUser;
            SwitchTo("BtecSettings", false);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            Pop();
        }

        private void InitializeComponent()
        {
            this.telverenList = new TelverenList();
            this.settingsButton = new TelverenButtonSmallDark();
            this.backButton = new TelverenButtonSmallDark();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.SuspendLayout();
            this.telverenList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.telverenList.Name = "telverenList";
            this.mainPanel.Controls.Add(this.telverenList);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.settingsButton.AutoTranslate = true;
            this.settingsButton.ButtonStyle = TelverenButtonStyle.ImageAndText;
            this.settingsButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.settingsButton.ForeColor = System.Drawing.Color.White;
            this.settingsButton.Location = new System.Drawing.Point(540, 8);
            this.settingsButton.Name = "settingsButton";
            this.settingsButton.Size = new System.Drawing.Size(120, 44);
            this.settingsButton.Text = "Einstellungen";
            this.settingsButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.settingsButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.settingsButton.Click += new EventHandler(this.settingsButton_Click);
            this.backButton.AutoTranslate = true;
            this.backButton.ButtonStyle = TelverenButtonStyle.ImageAndText;
            this.backButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.backButton.ForeColor = System.Drawing.Color.White;
            this.backButton.Location = new System.Drawing.Point(670, 8);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(120, 44);
            this.backButton.Text = "Zurück";
            this.backButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.backButton.Click += new EventHandler(this.backButton_Click);
            this.footerPanel.Controls.Add(this.settingsButton);
            this.footerPanel.Controls.Add(this.backButton);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.Ident = "BtecInfoForm";
            this.Name = "BtecInfoForm";
            this.Text = "BTEC";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

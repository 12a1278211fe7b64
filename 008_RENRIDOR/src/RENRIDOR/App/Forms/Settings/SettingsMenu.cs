using System;
using System.Collections.Generic;
using RENRIDOR.App.Forms.Settings.Enduser;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;

namespace RENRIDOR.App.Forms.Settings
{
    /// <summary>
    /// Einstellungen ("SettingsMenu", aus dem Hauptmenü und dem Favoriten 1 des Smart-Menüs):
    /// Benutzerverwaltung, Systemdaten, Helligkeit, Hilfe, LAN, WLAN, Bluetooth und Cloud-Konto.
    /// Ein Eintrag erscheint, sobald sein Bildschirm angemeldet ist; ob der Benutzer ihn öffnen darf,
    /// prüft der Bildschirm selbst (HasAccessRights).
    /// </summary>
    public class SettingsMenu : TelverenMenuForm
    {
        private TelverenList telverenList;
        private TelverenButtonSmallDark backButton;

        /// <summary>Text und Kennung der Einträge, in dieser Reihenfolge.</summary>
        private readonly string[,] entries;

        /// <summary>Die Einträge der Einstellungen.</summary>
        private static readonly string[,] Entries = {
            { "Benutzerverwaltung", "UserManagementMenu" },
            { "Systemdaten", "SystemData" },
            { "Helligkeit", "Brightness" },
            { "Hilfe", "Help" },
            { "LAN", "LanIPv4Info" },
            { "WLAN", "WlanIPv4Info" },
            { "Bluetooth", "Bluetooth" },
            { "BTEC Cloud", "BtecSettings" }
        };

        public SettingsMenu()
            : this("SettingsMenu", "Einstellungen", Entries)
        {
        }

        /// <summary>Ein Menü mit diesen Einträgen, wie auch die Experten-Einstellungen.</summary>
        protected SettingsMenu(string ident, string text, string[,] entries)
        {
            this.entries = entries;
            InitializeComponent();
            this.Ident = ident;
            this.Name = GetType().Name;
            this.Text = text;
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
            for (int i = 0; i < entries.GetLength(0); i++)
            {
                string ident = entries[i, 1];
                if (!RegisteredForms.ContainsKey(ident))
                    continue;
                telverenList.AddLabel(entries[i, 0], true, 0, false, (sender, e) => Open(ident));
                telverenList.AddSpacer(true);
            }
            base.Refresh();
        }

        private void Open(string ident)
        {
            if (ident == "Help")
            {
                // Die Hilfe beginnt bei der obersten Kategorie.
                ShowHelp("root");
                return;
            }
            if (ident == "BtecSettings")
                ((BtecSettings)RegisteredForms[ident].Form).User = User.ActiveUser;
            SwitchTo(ident);
            if (ident == "SystemData")
                SystemDataForm.Instance.SystemData = SystemData.Active;
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            Pop();
        }

        private void InitializeComponent()
        {
            this.telverenList = new TelverenList();
            this.backButton = new TelverenButtonSmallDark();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.SuspendLayout();
            this.telverenList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.telverenList.Name = "telverenList";
            this.telverenList.Scrollable = true;
            this.mainPanel.Controls.Add(this.telverenList);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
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
            this.footerPanel.Controls.Add(this.backButton);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

using System;
using System.Collections.Generic;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;

namespace RENRIDOR.App.Forms.Settings.Expert
{
    /// <summary>
    /// Experten-Einstellungen ("ExpertSettingsMenu", aus dem Hauptmenü und dem Favoriten 3 des
    /// Smart-Menüs): Protokoll, Platinentest, Software-Update über Netz und USB-Stick, MA-EV1-Update.
    /// Nur für Rollen mit Zugriff auf die Experten-Einstellungen.
    /// </summary>
    public class ExpertSettingsMenu : TelverenMenuForm
    {
        private TelverenList telverenList;
        private TelverenButtonSmallDark backButton;

        /// <summary>Text und Kennung der Einträge, in dieser Reihenfolge.</summary>
        private static readonly string[,] Entries = {
            { "Protokoll", "LogForm" },
            { "Platinentest", "BoardTester" },
            { "Update über Netzwerk", "WebUpdate" },
            { "Update über USB-Stick", "USBUpdate" },
            { "MA-EV1 Update", "MAEV1Updater" }
        };

        public ExpertSettingsMenu()
        {
            InitializeComponent();
        }

        public override bool HasAccessRights
        {
            get
            {
                return User.ActiveUser.Role.AccessExpertSettings;
            }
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
            for (int i = 0; i < Entries.GetLength(0); i++)
            {
                string ident = Entries[i, 1];
                if (!RegisteredForms.ContainsKey(ident))
                    continue;
                telverenList.AddLabel(Entries[i, 0], true, 0, false, (sender, e) => SwitchTo(ident));
                telverenList.AddSpacer(true);
            }
            base.Refresh();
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
            this.Ident = "ExpertSettingsMenu";
            this.Name = "ExpertSettingsMenu";
            this.Text = "Experten-Einstellungen";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

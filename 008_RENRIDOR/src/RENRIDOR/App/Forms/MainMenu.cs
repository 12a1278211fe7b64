using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;

namespace RENRIDOR.App.Forms {
    /// <summary>
    /// Hauptmenü nach der Anmeldung: automatischer Test, manuelle Prüfungen (VDE-Menü), Datenbank,
    /// Einstellungen, Experten-Einstellungen und Abmelden. Ein Eintrag erscheint, sobald sein
    /// Bildschirm angemeldet ist.
    /// </summary>
    public class MainMenu : TelverenMenuForm {
        private Dictionary<TelverenButtonBig, string> Targets;

        public MainMenu() {
            InitializeComponent();
            Targets = new Dictionary<TelverenButtonBig, string> {
                { autoTestButton, "Auto test" },
                { vdeButton, "VDEMenu" },
                { databaseButton, "Manage Database" },
                { settingsButton, "SettingsMenu" },
                { expertButton, "ExpertSettingsMenu" }
            };
        }

        public override void OnSwitchTo() {
            foreach (var target in Targets) {
                target.Key.Visible = RegisteredForms.ContainsKey(target.Value);
            }
            Globals.Logger.Info("Hauptmenü: " + (User.ActiveUser != null ? User.ActiveUser.Username : ""));
            base.OnSwitchTo();
        }

        private void autoTestButton_Click(object sender, EventArgs e) {
            SwitchTo("Auto test", true, false);
        }

        private void vdeButton_Click(object sender, EventArgs e) {
            SwitchTo("VDEMenu", true, false);
        }

        private void databaseButton_Click(object sender, EventArgs e) {
            SwitchTo("Manage Database", true, false);
        }

        private void settingsButton_Click(object sender, EventArgs e) {
            SwitchTo("SettingsMenu", true, false);
        }

        private void expertButton_Click(object sender, EventArgs e) {
            SwitchTo("ExpertSettingsMenu", true, false);
        }

        /// <summary>
        /// Zurück zur Anmeldung, um als anderer Benutzer weiterzuarbeiten.
        /// </summary>
        private void logoutButton_Click(object sender, EventArgs e) {
            ClearFormStack();
            SwitchTo("Login", false, false);
        }

        private TelverenButtonBig CreateButton(string name, string text, int x, int y, EventHandler click) {
            var button = new TelverenButtonBig();
            button.AutoTranslate = true;
            button.ButtonStyle = TelverenButtonStyle.ImageAndText;
            button.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            button.Location = new System.Drawing.Point(x, y);
            button.Name = name;
            button.Size = new System.Drawing.Size(240, 140);
            button.StyleId = "button";
            button.Text = text;
            button.TextHAlign = TelverenHorizontalAlign.Center;
            button.TextVAlign = TelverenTextVerticalAlign.Middle;
            button.Click += click;
            this.mainPanel.Controls.Add(button);
            return button;
        }

        private void InitializeComponent() {
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.SuspendLayout();
            this.autoTestButton = CreateButton("autoTestButton", "Automatischer Test", 20, 20, this.autoTestButton_Click);
            this.vdeButton = CreateButton("vdeButton", "Manuelle Prüfung", 280, 20, this.vdeButton_Click);
            this.databaseButton = CreateButton("databaseButton", "Datenbank", 540, 20, this.databaseButton_Click);
            this.settingsButton = CreateButton("settingsButton", "Einstellungen", 20, 180, this.settingsButton_Click);
            this.expertButton = CreateButton("expertButton", "Experten-Einstellungen", 280, 180, this.expertButton_Click);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            // 
            // logoutButton
            // 
            this.logoutButton = new TelverenButtonSmallDark();
            this.logoutButton.AutoTranslate = true;
            this.logoutButton.ButtonStyle = TelverenButtonStyle.ImageAndText;
            this.logoutButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.logoutButton.ForeColor = System.Drawing.Color.White;
            this.logoutButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundBack.png";
            this.logoutButton.Location = new System.Drawing.Point(670, 8);
            this.logoutButton.Name = "logoutButton";
            this.logoutButton.Size = new System.Drawing.Size(120, 44);
            this.logoutButton.StyleId = "button";
            this.logoutButton.Text = "Abmelden";
            this.logoutButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.logoutButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.logoutButton.Click += new EventHandler(this.logoutButton_Click);
            this.footerPanel.Controls.Add(this.logoutButton);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // MainMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.Ident = "MainMenu";
            this.Name = "MainMenu";
            this.Text = "Hauptmenü";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private TelverenButtonBig autoTestButton;
        private TelverenButtonBig vdeButton;
        private TelverenButtonBig databaseButton;
        private TelverenButtonBig settingsButton;
        private TelverenButtonBig expertButton;
        private TelverenButtonSmallDark logoutButton;
    }
}

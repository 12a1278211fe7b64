using System;
using System.Windows.Forms;
using RENRIDOR.Core;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Input;
using Telveren.Gui.Forms.Popup;

namespace RENRIDOR.App.Forms.Login {
    /// <summary>
    /// Anmeldung: Liste der Benutzer aus user.db, vorausgewählt der zuletzt angemeldete
    /// (Einstellung LastUsername). Nach der Anmeldung ist der Benutzer aktiv, seine Sprache geladen
    /// und das Hauptmenü offen.
    /// </summary>
    public partial class LoginForm : TelverenMenuForm {
        public LoginForm() {
            InitializeComponent();
        }

        /// <summary>
        /// der ausgewählte Benutzer
        /// </summary>
        public User User {
            get {
                return telverenList.SelectedItem != null ? telverenList.SelectedItem.Object as User : null;
            }
        }

        public override void Refresh() {
            telverenList.Hide();
            telverenList.Clear();
            telverenList.AddTopSpacer(true);

            string lastUsername = Config.GetSettingsValue("LastUsername");
            TelverenListItem selected = null;
            foreach (User user in User.AllVisible) {
                var item = new TelverenListObject<User>(telverenList, user);
                telverenList.AddItem(item, true);
                telverenList.AddSpacer(true);
                if (selected == null && (lastUsername != null ? user.Username == lastUsername : user == User.ActiveUser)) {
                    selected = item;
                }
            }
            telverenList.SelectedItem = selected;

            base.Refresh();
            telverenList.Show();
        }

        public override void OnSwitchTo() {
            Refresh();
            base.OnSwitchTo();
        }

        /// <summary>
        /// Anmelden; ein Benutzer mit Passwort muss es zuerst eingeben.
        /// </summary>
        private void loginButton_Click(object sender, EventArgs e) {
            User user = User;
            if (user == null) {
                InformationPopup.Show(Globals.Translator._("Bitte wählen Sie einen Benutzer aus."));
                return;
            }
            if (String.IsNullOrEmpty(user.password)) {
                Login(user);
                return;
            }
            KeyboardForm.GetValue((Action<string>)delegate(string password) {
                if (password == user.password) {
                    Login(user);
                } else {
                    InformationPopup.ShowError(Globals.Translator._("Falsches Passwort!"));
                }
            }, Globals.Translator._("Passwort"));
        }

        /// <summary>
        /// Der Benutzer wird aktiv, seine Sprache (sonst Deutsch) übersetzt die Oberfläche, und sein
        /// Name wird als LastUsername für den nächsten Start gespeichert.
        /// </summary>
        public void Login(User user) {
            try {
                User.ActiveUser = user;
                Globals.User = user;
                Config.SetSetting("LastUsername", user.Username);
                if (user.Language != null)
                    user.Language.InitLanguage();
                else
                    Language.German.InitLanguage();
                Globals.Logger.Info("Login: " + user.Username);
                SwitchTo("MainMenu", false, false);
            } catch (Exception ex) {
                Globals.HandleException(ex, false);
            }
        }

        private void InitializeComponent() {
            this.telverenList = new Telveren.Gui.Controls.TelverenList();
            this.loginButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.telverenList);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.loginButton);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // telverenList
            // 
            this.telverenList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.telverenList.Location = new System.Drawing.Point(0, 0);
            this.telverenList.Name = "telverenList";
            this.telverenList.Scrollable = true;
            this.telverenList.SelectableItems = true;
            this.telverenList.Size = new System.Drawing.Size(800, 339);
            this.telverenList.TabIndex = 1;
            this.telverenList.Transparent = true;
            // 
            // loginButton
            // 
            this.loginButton.AutoTranslate = true;
            this.loginButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.ImageAndText;
            this.loginButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.loginButton.ForeColor = System.Drawing.Color.White;
            this.loginButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundStart.png";
            this.loginButton.Location = new System.Drawing.Point(670, 8);
            this.loginButton.Name = "loginButton";
            this.loginButton.Size = new System.Drawing.Size(120, 44);
            this.loginButton.StyleId = "button";
            this.loginButton.TabIndex = 0;
            this.loginButton.Text = "Anmelden";
            this.loginButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.loginButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.loginButton.Click += new System.EventHandler(this.loginButton_Click);
            // 
            // LoginForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.Ident = "Login";
            this.Name = "LoginForm";
            this.Text = "Anmeldung";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private Telveren.Gui.Controls.TelverenList telverenList;
        private Telveren.Gui.Controls.TelverenButtonSmallDark loginButton;
    }
}

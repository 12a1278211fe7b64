using System;
using System.Collections.Generic;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Input;
using Telveren.Gui.Forms.Popup;
using RENRIDOR.Core.Gui.Controls;

namespace RENRIDOR.App.Forms.Settings.UserManagement
{
    /// <summary>
    /// Benutzer bearbeiten ("EditUser", aus der Benutzerverwaltung für einen neuen, geänderten oder
    /// kopierten Benutzer): Name, Passwort, Sprache und Rolle. Die Benutzerverwaltung gibt den
    /// Benutzer vor dem Wechsel (User); OK speichert ihn, Abbrechen verwirft die Änderungen.
    /// </summary>
    public class EditUserForm : ControlForm
    {
        private TelverenList telverenList;
        private TelverenListText passwordItem;

        public EditUserForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Der bearbeitete Benutzer.
        /// </summary>
        public User User
        {
            get { return (User)telverenList.PersistentObject; }
            set
            {
                telverenList.PersistentObject = value;
                telverenList.Clear();
                telverenList.MapTextBox("Username", "Benutzername:");
                telverenList.AddSpacer(true);
                passwordItem = new TelverenListText(telverenList, "Passwort", "", passwordButton_Click, true);
                telverenList.AddItem(passwordItem, true);
                telverenList.AddSpacer(true);
                telverenList.MapComboBox<Language>("Language", "Sprache", Globals.DataManager.GetAll<Language>(), false, false);
                telverenList.AddSpacer(true);
                telverenList.MapComboBox<Role>("Role", "Rolle", Role.AllVisible, false, true);
                telverenList.AddSpacer(true);
            }
        }

        public override void OnSwitchTo()
        {
            Refresh();
            base.OnSwitchTo();
        }

        public override void Refresh()
        {
            // Das Passwort wird nie angezeigt, nur ob eines vergeben ist.
            if (passwordItem != null)
                passwordItem.Text = User != null && !string.IsNullOrEmpty(User.password) ? "*********" : "";
            telverenList.FullRefresh();
            base.Refresh();
        }

        private void passwordButton_Click(object sender, EventArgs e)
        {
            KeyboardForm.GetValue<string>(password =>
            {
                if (password != null)
                {
                    User.password = password;
                    Refresh();
                }
            }, "Passwort", "");
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            try
            {
                telverenList.Save();
                // Der angemeldete Benutzer sieht seine Änderungen sofort.
                if (User.ActiveUser != null && User.ActiveUser.Id == User.Id && User.ActiveUser != User)
                    User.ActiveUser.Refresh();
                Pop();
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
                InformationPopup.ShowError(Globals.Translator._("Benutzerdaten sind fehlerhaft"));
            }
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            // Ein schon gespeicherter Benutzer wird neu gelesen, damit die Änderungen verworfen sind.
            if (User != null && User.Id > 0)
                User.Refresh();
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
            this.Ident = "EditUser";
            this.Name = "EditUserForm";
            this.Text = "Benutzer";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

/*
 * Lets the user edit the cloud e-mail, cloud password and export choice of the User bound to the
 * list. Assign User before the form is activated, because OnSwitchTo takes a snapshot of that
 * object's role, cloud user name and cloud password. Refresh then rebuilds the list from the same
 * object. The password item opens a keyboard popup that writes straight to User.cloudPassword.
 * Saving clears the cloud token if a credential changed, persists the list, refreshes the active
 * user and closes the form; cancelling just closes it.
 */
using Telveren;
namespace RENRIDOR.App.Forms.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    /*using Telveren.Console;*/
    using Telveren.Core;
    using Telveren.Core.Data;
    using Telveren.Core.Extensions;
    using static Telveren.Globals;
    /*using Telveren.Globals.Communication.Message.Connection;*/
    /*using Telveren.Globals.IO;*/
    using Telveren.Gui.Controls;
    using Telveren.Gui.Forms;
    using Telveren.Gui.Forms.Input;
    using Telveren.Gui.Forms.Popup;
    using Telveren.Gui.Listing;
    using Telveren.Misc;
    using Telveren.Net;
    using Telveren.Paths;
    using Telveren.Startup;
    using Telveren.Workbench;

    using InTheHand.Windows.Forms;

    using RENRIDOR.App.Forms.Admin;
    using RENRIDOR.Core.Gui.Controls;
    using RENRIDOR.Core.Model;
    using RENRIDOR.Core.Model.Admin;
    using RENRIDOR.Core.Model.Export;
    using RENRIDOR.Core.Model.Export.PrintFormats;
    using RENRIDOR.Core.Model.Machine;
    using RENRIDOR.Core.Model.Measurements;
    using RENRIDOR.Core.Model.ProductType;
    using RENRIDOR.Core.Model.Setup;
    using RENRIDOR.Core.Model.Stock;
    using RENRIDOR.Core.Model.UserDB;
    using RENRIDOR.Core.Service;
    using RENRIDOR.Plugins;

    public class BtecSettings : TelverenMenuForm
    {

        #region Private Fields

        /// <summary>
        /// Snapshot of the cloud credentials taken in OnSwitchTo. saveUserButton_Click compares
        /// them with the current values to decide whether the stored cloud token must be dropped.
        /// </summary>
        private string LastUserName;
        private string LastPassword;

        /// <summary>
        ///     Gets or sets the role.
        /// </summary>
        private Role LastRole { get; set; }

        /// <summary>
        ///     Gets or sets the UserInfo.
        /// </summary>
        public User User
        {
            get
            {
                // The list's PersistentObject doubles as the edited user. A null object reads back
                // as null, and a non-User object makes this cast throw.
                return (User)this.telverenList.PersistentObject;
            }

            set
            {
                // If binding fails, the error is logged and shown instead of thrown. The inner try
                // keeps a failure in logging or the popup from leaving the setter.
                try
                {
                    this.telverenList.PersistentObject = value;
                    // The title switches from the designer's "Benutzer hinzufügen" to "BTEC" only
                    // once binding has succeeded.
                    this.Text = "BTEC";
                }
                catch (Exception e)
                {
                    try
                    {
                        Logger.LogException(e);
                        InformationPopup.ShowError(Translator._("Benutzerdaten sind fehlerhaft"));
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                }
            }
        }

        #endregion

        private System.ComponentModel.IContainer components;

        private TelverenList telverenList;

        private TelverenButtonSmall saveUserButton;

        private TelverenButtonSmall cancelButton;

        #region properties
        /// <summary>
        ///     Initializes a new instance of the BtecSettings class.
        /// </summary>
        public BtecSettings()
        {
            this.InitializeComponent();
        }

        public List<User> AllUser { get; set; }

        public TelverenListText PasswortListText { get; set; }

        public TelverenListText CloudPasswortListText { get; set; }

        #endregion

        #region Overrides of TelverenForm

        /// <summary>
        /// Called if the form is activated.
        /// </summary>
        public override void OnSwitchTo()
        {
            try
            {
                base.OnSwitchTo();
                this.AllUser = User.AllValid;

                // With no User bound, all three snapshots stay null, so any non-null credential at
                // save time counts as changed.
                this.LastRole = this.User != null ? this.User.Role : null;
                this.LastUserName = this.User != null ? this.User.CloudUserName : null;
                this.LastPassword = this.User != null ? this.User.cloudPassword : null;
                this.Refresh();
            }

            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        public string btecExport { get; set; }

        /// <summary>
        ///     Refreshs the UI.
        /// </summary>
        public override void Refresh()
        {
            // The list is hidden while it is cleared and rebuilt, and shown again before the base
            // refresh runs.
            this.telverenList.Hide();
            this.telverenList.Clear();

            this.telverenList.MapTextBox("CloudUserName", "E-Mail:");

            // A non-empty password is shown only as a fixed mask, never as its real value or
            // length. An empty one shows blank, and clicking the item opens cloudpwButton_Click.
            this.CloudPasswortListText = new TelverenListText(
                this.telverenList,
                "BTEC Passwort",
                this.User != null && !string.IsNullOrEmpty(this.User.cloudPassword) ? "*********" : "",
                this.cloudpwButton_Click,
                true);
            this.telverenList.AddItem(this.CloudPasswortListText);

          
            this.telverenList.AddSpacer();


            // The cloudExport property is offered these three fixed labels, in this order.
            var testing = new List<string>();
            testing.Add("Keine");
            testing.Add("Nur das Letzte");
            testing.Add("Alle");
            this.telverenList.MapComboBox<string>("cloudExport", "Exportierte Ergebnisse", testing);


            this.telverenList.Show();
            base.Refresh();
        }

        #endregion

        /// <summary>
        ///     Closes the form without saving.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Pop();
        }

        /// <summary>
        ///     The BTEC settings form click.
        /// </summary>
        private void btecSettingsClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        ///     Saves the cloud settings and closes the form.
        /// </summary>
        private void saveUserButton_Click(object sender, EventArgs e)
        {
            try
            {
                string username = this.User.Username;
                string password = this.User.password;

                // This check runs before telverenList.Save, so it sees only values already written
                // to User, such as a password set through the keyboard popup. For example, if the
                // snapshot held "a" and the user now has "b", CloudToken becomes an empty string.
                if (this.LastPassword != this.User.cloudPassword || this.LastUserName != this.User.CloudUserName)
                {
                    this.User.CloudToken = "";
                }

                // Pop is reached only if the save and the refresh of the active user both succeed.
                // On any exception the form stays open with an error popup.
                this.telverenList.Save();
                User.ActiveUser.Refresh();


                this.Pop();
            }
            catch (Exception ex)
            {
                try
                {
                    Logger.LogException(ex);
                    InformationPopup.ShowError(Translator._("Benutzerdaten sind fehlerhaft"));
                }
                catch (Exception exc)
                {
                    Logger.LogException(exc);
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the cloud password item.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void cloudpwButton_Click(object sender, EventArgs e)
        {
            // The popup's callback runs with the entered text, which then replaces or clears the
            // cloud password.
            KeyboardForm.GetValue<string>(
                (pw1) =>
                    {
                        try
                        {
                            // Clearing an existing password needs a "Ja" confirmation, and
                            // declining leaves it as it was. Empty input when no password is set
                            // falls through to the else branch and is stored as given.
                            if (string.IsNullOrEmpty(pw1) && !string.IsNullOrEmpty(this.User.cloudPassword))
                            {
                                if (QuestionPopup.ShowDialog(
                                    Translator._("Leeres Passwort"),
                                    Translator._("Möchten Sie wirklich ein leeres Passwort vergeben?"),
                                    "Ja",
                                    "",
                                    "Nein"))
                                {
                                    this.User.cloudPassword = "";
                                }
                            }
                            else
                            {
                                this.User.cloudPassword = pw1;
                            }

                            // Rebuilding the list makes the mask appear or vanish to match the new
                            // password.
                            this.Refresh();
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                        }
                    },
                "BTEC Passwort",
                "");
        }

        protected override void Dispose(bool disposing)
        {
            // Only disposing calls release the designer container; the base form disposes its own
            // controls after that.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Lays out a list that fills the 800x339 main panel, with the OK button at x 354 and the
        /// cancel button at x 488 in the footer. It also wires both click handlers, so save and
        /// cancel work only after this runs.
        /// </summary>
        private void InitializeComponent()
        {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(BtecSettings));
            this.telverenList = new global::Telveren.Gui.Controls.TelverenList();
            this.saveUserButton = new global::Telveren.Gui.Controls.TelverenButtonSmall();
            this.cancelButton = new global::Telveren.Gui.Controls.TelverenButtonSmall();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.telverenList);
            this.mainPanel.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 10F, global::System.Drawing.FontStyle.Regular);
            this.mainPanel.Size = new global::System.Drawing.Size(800, 339);
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.saveUserButton);
            this.footerPanel.Controls.Add(this.cancelButton);
            this.footerPanel.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 10F, global::System.Drawing.FontStyle.Regular);
            this.footerPanel.Size = new global::System.Drawing.Size(800, 64);
            // 
            // burgerMenu
            // 
            this.burgerMenu.Font = new global::System.Drawing.Font("Arial", 10F, global::System.Drawing.FontStyle.Regular);
            this.burgerMenu.Location = new global::System.Drawing.Point(759, 2);
            // 
            // footerTelverenPanel
            // 
            this.footerTelverenPanel.Font = new global::System.Drawing.Font("Arial", 10F, global::System.Drawing.FontStyle.Regular);
            this.footerTelverenPanel.Location = new global::System.Drawing.Point(0, 391);
            this.footerTelverenPanel.Size = new global::System.Drawing.Size(800, 64);
            // 
            // telverenList
            // 
            this.telverenList.Angle = 90;
            this.telverenList.AutoTranslate = false;
            this.telverenList.BackColor2 = null;
            this.telverenList.BackgroundImage = null;
            this.telverenList.Border = false;
            this.telverenList.BorderColor = global::System.Drawing.Color.Black;
            this.telverenList.BorderWidth = 0;
            this.telverenList.ControlAlign = global::Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.telverenList.DisabledRefresh = false;
            this.telverenList.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.telverenList.DoubleBuffered = false;
            this.telverenList.IgnoreClickEvent = false;
            this.telverenList.ImagePath = null;
            this.telverenList.IsVisible = true;
            this.telverenList.Location = new global::System.Drawing.Point(0, 0);
            this.telverenList.Maximum = null;
            this.telverenList.Minimum = null;
            this.telverenList.MinWidth = 0;
            this.telverenList.Name = "telverenList";
            this.telverenList.PerformClickEvent = false;
            this.telverenList.PersistentObject = null;
            this.telverenList.ReadOnly = false;
            this.telverenList.Scrollable = true;
            this.telverenList.SelectableItems = false;
            this.telverenList.SelectedItem = null;
            this.telverenList.SelectedItemsValue = null;
            this.telverenList.SelectedObject = null;
            this.telverenList.SelectedObject2 = null;
            this.telverenList.Size = new global::System.Drawing.Size(800, 339);
            this.telverenList.SoftBorder = false;
            this.telverenList.StyleClass = null;
            this.telverenList.StyleId = null;
            this.telverenList.TabIndex = 10;
            this.telverenList.Text = "telverenList";
            this.telverenList.Transparent = true;
            // 
            // saveUserButton
            // 
            this.saveUserButton.AlignDivisor = 1.5F;
            this.saveUserButton.Angle = 90;
            this.saveUserButton.AutoTranslate = true;
            this.saveUserButton.BackColor2 = null;
            this.saveUserButton.BackgroundImage = ((global::System.Drawing.Image)(resources.GetObject("saveUserButton.BackgroundImage")));
            this.saveUserButton.Border = false;
            this.saveUserButton.BorderColor = global::System.Drawing.Color.Black;
            this.saveUserButton.BorderWidth = 0;
            this.saveUserButton.ButtonStyle = global::Telveren.Gui.Controls.TelverenButtonStyle.DarkBlue;
            this.saveUserButton.ControlAlign = global::Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.saveUserButton.DoubleBuffered = false;
            this.saveUserButton.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 11F, global::System.Drawing.FontStyle.Bold);
            this.saveUserButton.ForeColor = global::System.Drawing.Color.White;
            this.saveUserButton.IgnoreClickEvent = false;
            this.saveUserButton.Image = null;
            this.saveUserButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundStart.png";
            this.saveUserButton.IsVisible = true;
            this.saveUserButton.Location = new global::System.Drawing.Point(354, 6);
            this.saveUserButton.Name = "saveUserButton";
            this.saveUserButton.Size = new global::System.Drawing.Size(120, 44);
            this.saveUserButton.StyleClass = null;
            this.saveUserButton.StyleId = "button";
            this.saveUserButton.TabIndex = 8;
            this.saveUserButton.Text = "OK";
            this.saveUserButton.TextHAlign = global::Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.saveUserButton.TextVAlign = global::Telveren.Gui.Controls.TelverenTextVerticalAlign.Center;
            this.saveUserButton.Transparent = false;
            this.saveUserButton.Click += new global::System.EventHandler(this.saveUserButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.AlignDivisor = 1.5F;
            this.cancelButton.Angle = 90;
            this.cancelButton.AutoTranslate = true;
            this.cancelButton.BackColor2 = null;
            this.cancelButton.BackgroundImage = ((global::System.Drawing.Image)(resources.GetObject("cancelButton.BackgroundImage")));
            this.cancelButton.Border = false;
            this.cancelButton.BorderColor = global::System.Drawing.Color.Black;
            this.cancelButton.BorderWidth = 0;
            this.cancelButton.ButtonStyle = global::Telveren.Gui.Controls.TelverenButtonStyle.XP;
            this.cancelButton.ControlAlign = global::Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.cancelButton.DoubleBuffered = false;
            this.cancelButton.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 11F, global::System.Drawing.FontStyle.Bold);
            this.cancelButton.ForeColor = global::System.Drawing.Color.White;
            this.cancelButton.IgnoreClickEvent = false;
            this.cancelButton.Image = null;
            this.cancelButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.cancelButton.IsVisible = true;
            this.cancelButton.Location = new global::System.Drawing.Point(488, 6);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new global::System.Drawing.Size(120, 44);
            this.cancelButton.StyleClass = null;
            this.cancelButton.StyleId = "button";
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "Abbrechen";
            this.cancelButton.TextHAlign = global::Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.cancelButton.TextVAlign = global::Telveren.Gui.Controls.TelverenTextVerticalAlign.Center;
            this.cancelButton.Transparent = false;
            this.cancelButton.Click += new global::System.EventHandler(this.cancelButton_Click);
            // 
            // BtecSettings
            // 
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new global::System.Drawing.Size(800, 455);
            this.HeaderSubImage = "Database.png";
            this.Ident = "EditUser";
            this.Name = "BtecSettings";
            this.Text = "Benutzer hinzufügen";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}

/*
 * Lists every visible user and lets the operator create, edit, copy or delete one. Refresh
 * rebuilds the list each time the form is switched to, and selecting an entry enables the edit,
 * copy and delete buttons through RefreshButtons. The new, edit and copy actions all hand a User
 * to the form registered as "EditUser" and then switch to it, so that form does the actual
 * editing.
 */
using Telveren.Gui.Controls;
using RENRIDOR.Core.Model.Admin;
using Telveren.Gui.Forms;
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Telveren.Gui.Forms.Popup;
using System.Linq;
using Telveren.Core.Data;
using BBL;

namespace RENRIDOR.App.Forms.Settings.UserManagement
{
    public partial class UserManagementMenuForm : TelverenMenuForm
    {
        public User newUser;

        /// <summary>
        /// der ausgewählte Benutzer
        /// </summary>
        public User User
        {
            get
            {
                // Null when nothing is selected or when the selected entry's object is not a User.
                return telverenList.SelectedItem != null ? telverenList.SelectedItem.Object as User : null;
            }
        }

        public UserManagementMenuForm()
        {
            InitializeComponent();
        }

        public override void Refresh()
        {
            // The list stays hidden while it is cleared and refilled, and is shown again only
            // after the base refresh.
            telverenList.Hide();
            telverenList.Clear();
            telverenList.AddTopSpacer(true);

            foreach (User user in User.AllVisible)
            {
                telverenList.AddItem(new TelverenListObject<User>(telverenList, user), true);
                telverenList.AddSpacer(true);
            }

            base.Refresh();
            telverenList.Show();
        }

        public override void OnSwitchTo()
        {
            // Rebuilding before the base switch makes deletions and edits made elsewhere show up
            // on every return to this form.
            Refresh();
            base.OnSwitchTo();
        }

        public void RefreshButtons()
        {
            // Edit, copy and delete start out disabled, so they become usable only after the first
            // selection change.
            newButton.Enabled = true;
            editButton.Enabled = true;
            copyButton.Enabled = true;
            deleteButton.Enabled = true;
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            Pop();
        }

        /// <summary>
        /// neuer Benutzer
        /// </summary>
        private void newButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Neuer Benutzer
                newUser = Globals.UserManager.Create<User>();
                newUser.Username = Globals.Translator._("Neuer Benutzer");
                newUser.password = "";
                // First throws if no role is named "User"; the catch below then logs the error and
                // the edit form is not opened.
                newUser.Role = Role.All.First(r => r.Name == "User");
                newUser.Language = Globals.Translator as Language;
                newUser.City = "";
                newUser.cloudPassword = "";
                newUser.CloudUserName = "";
                newUser.CloudToken = "";
                newUser.Company = "";
                ((EditUserForm)RegisteredForms["EditUser"].Form).User = newUser;
                SwitchTo("EditUser");

            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Benutzer editierenn
        /// </summary>
        private void editButton_Click(object sender, EventArgs e)
        {
            if (User != null)
            {
                ((EditUserForm)RegisteredForms["EditUser"].Form).User = User;
                SwitchTo("EditUser");
            }
        }

        /// <summary>
        /// Benutzer kopieren
        /// </summary>
        private void copyButton_Click(object sender, EventArgs e)
        {
            if (User != null)
            {
                User NewUser = Globals.UserManager.Create<User>();
                // The new name uses the highest id in USERS as a suffix: copying "anna" when the
                // largest id is 17 gives "anna17".
                long maxId = (Globals.UserManager.GetEntityWhere<User>("id = (SELECT MAX(id) FROM USERS)")).Id;
                NewUser.Username = User.Username + maxId.ToString();
                // Only language, role, company, city and zipcode are carried over, so the password
                // and cloud fields are left at the values Create gives them.
                NewUser.Language = User.Language;
                NewUser.Role = User.Role;
                NewUser.Company = User.Company;
                NewUser.City = User.City;
                NewUser.Zipcode = User.Zipcode;
                ((EditUserForm)RegisteredForms["EditUser"].Form).User = NewUser;
                SwitchTo("EditUser");
            }
        }

        /// <summary>
        /// Benutzer löschen
        /// </summary>
        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (User != null)
            {
                // Deleting the account that is currently logged in is refused with a message.
                if (User.ActiveUser == User)
                {
                    InformationPopup.Show(Globals.Translator._("Sie können sich nicht selber löschen."));
                }
                else
                {
                    if (QuestionPopup.ShowDialog(Globals.Translator._("Benutzer löschen"), Globals.Translator._("Sind Sie sicher, dass der Benutzer '${name}' gelöscht werden soll?", new Dictionary<string, object> { { "name", User.ToString() } }), "Ja", "", "Nein"))
                    {
                        // The list is rebuilt right after the delete, so the deleted user
                        // disappears from it.
                        User.Delete();
                        Refresh();
                    }
                }
            }
        }

        private void telverenList_SelectedItemChanged(object sender, EventArgs e)
        {
            RefreshButtons();
        }

        public override bool HasAccessRights
        {
            get
            {
                // Depends only on the logged-in user's role, not on which user is selected.
                return User.ActiveUser.Role.AccessUserManagement;
            }
        }
    }
}

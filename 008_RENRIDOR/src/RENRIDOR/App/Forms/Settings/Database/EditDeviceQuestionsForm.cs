/*
 * Lets the user choose which of a device's view-test questions are active, showing each one as a
 * checkbox in a list. Assigning Device or switching to the form rebuilds the list, pre-checking
 * questions already in Device.ViewQuestions. The footer shows either the check-all or the
 * check-none button, depending on whether every box is checked. The back button writes the checked
 * questions back to the device and pops this form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telveren.Core.Data;
using RENRIDOR.App.Forms.Tests.ViewTest;
using RENRIDOR.Core.Database.Repository.User;
using RENRIDOR.Core.Model.UserDB;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using RENRIDOR.Core.Model.App;

namespace RENRIDOR.App.Forms.Settings.Database {
    public partial class EditDeviceQuestionsForm : TelverenMenuForm {

        public static EditDeviceQuestionsForm Instance = null;

        private Dictionary<ViewQuestion, TelverenListCheckbox> qa;

        public Dictionary<ViewQuestion, TelverenListCheckbox> QuestionMap {
            get { return qa; }
            set { qa = value; }
        }

        private Device _device = null;

        public bool isUserDB = false;

        public EditDeviceQuestionsForm() {
            InitializeComponent();
            // Both buttons share one spot because RefreshButtons always shows exactly one of them.
            checkAllButon.Location = new System.Drawing.Point(184, 6);
            checkNoneButton.Location = new System.Drawing.Point(184, 6);
            Instance = this;
        }

        public override void Refresh() {
            questionList.Clear();
            if(Device!=null) {
                // The flag is set on ViewTestMode only while its questions are enumerated, then
                // reset to false afterwards.
                Device.ViewTestMode.isUserDB = isUserDB;
                questionList.AddTopSpacer(false);
                foreach(var q in Device.ViewTestMode.ViewQuestions) {
                    questionList.AddCheckbox(q, true, Device.ViewQuestions.Contains(q), null,false);
                    questionList.AddSpacer(false);
                }
                Device.ViewTestMode.isUserDB = false;
            }
            questionList.FullRefresh();
            RefreshButtons();
            base.Refresh();
        }

        public void RefreshButtons() {
            // Starts true so that every checkbox must be checked for it to stay true; an empty
            // list therefore counts as all checked and shows the check-none button.
            bool all = true;
            foreach(var question in questionList.Items.OfType<TelverenListCheckbox>()) {
                all &= question.CheckBox.Checked;
            }
            checkNoneButton.Visible = all;
            checkAllButon.Visible = !all;



            if(Device!=null) {
                // With no device, the questions button keeps whatever visibility it already had.
                questionsButton.Visible = Device.ViewTestMode.MaxLevel == 3;
            }
        }

        public Device Device {
            get {
                return _device;
            }
            set {
                _device = value;
                // Assigning a device immediately rebuilds the list for it.
                Refresh();
            }
        }       

        public override void OnSwitchTo() {
            base.OnSwitchTo();
            questionList.ScrollToPosition(0);
            Refresh();
        }

        public override void OnLeaveFrom() {
            base.OnLeaveFrom();
        }        

        private void backButton_Click(object sender, EventArgs e) {            
            List<ViewQuestion> checkedQuestions=new List<ViewQuestion>();
            foreach(var question in questionList.Items.OfType<TelverenListCheckbox>()) {
                if(question.CheckBox.Checked) {
                    checkedQuestions.Add((ViewQuestion)question.Object);                    
                }
            }
            // Replaces the device's whole question list with the checked items, in list order;
            // unchecked questions are dropped.
            Device.ViewQuestions = checkedQuestions;
            isUserDB = false;
            
            Pop(1);
        }

        private void questionsButton_Click(object sender, EventArgs e) {
            EditQuestionsForm questionsForm = (EditQuestionsForm)TelverenForm.RegisteredForms["Edit questions"].Form;
            // Turns off database changes on the shared "Edit questions" form before switching to
            // it.
            questionsForm.AllowDatabaseChange = false;
            SwitchTo("Edit questions", true, false);
        }

        private void checkAllButon_Click(object sender, EventArgs e) {
            foreach(var question in questionList.Items.OfType<TelverenListCheckbox>()) {
                question.CheckBox.Checked = true;
            }
            // Swaps the visible button, since every box is now checked.
            RefreshButtons();
            questionList.Refresh();
        }

        private void checkNoneButton_Click(object sender, EventArgs e) {
            foreach(var question in questionList.Items.OfType<TelverenListCheckbox>()) {
                question.CheckBox.Checked = false;
            }
            // Shows the check-all button again, unless the list is empty.
            RefreshButtons();
            questionList.Refresh();
        }        
    }
}

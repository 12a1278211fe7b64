using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Telveren.Core.Data;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Input;

namespace RENRIDOR.App.Forms.Settings.Database
{
    /// <summary>
    /// Eigene Fragen der Sichtprüfung (ViewLevel 3) der geöffneten Prüfdatenbank: Neu legt eine
    /// Frage an; mit AllowDatabaseChange lassen sich vorhandene Fragen auch ändern und löschen
    /// (Löschen markiert sie als gelöscht).
    /// </summary>
    public class EditQuestionsForm : TelverenMenuForm
    {
        private TelverenList questionList;
        private TelverenButtonSmallDark backButton;
        private TelverenButtonSmallDark newButton;
        private TelverenButtonSmallDark editButton;
        private TelverenButtonSmallDark deleteButton;

        public EditQuestionsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Vorhandene Fragen dürfen geändert und gelöscht werden.
        /// </summary>
        public bool AllowDatabaseChange { get; set; }

        private ViewQuestion SelectedQuestion
        {
            get { return questionList.SelectedItem == null ? null : questionList.SelectedItem.Object as ViewQuestion; }
        }

        public override void OnSwitchTo()
        {
            RefreshList();
            base.OnSwitchTo();
        }

        private void RefreshList()
        {
            ViewQuestion.ClearCache();
            questionList.Clear();
            foreach (ViewQuestion question in ViewQuestion.Custom)
                questionList.AddObject(question, false, 16, true, null);
            questionList.FullRefresh();
            editButton.Visible = AllowDatabaseChange;
            deleteButton.Visible = AllowDatabaseChange;
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            KeyboardForm.GetValue<string>(text =>
            {
                try
                {
                    if (string.IsNullOrEmpty(text))
                        return;
                    ViewQuestion question = DataManager.GetInstance("app").Create<ViewQuestion>();
                    question.Question = text;
                    question.ViewLevel = 3;
                    question.Save();
                    RefreshList();
                }
                catch (Exception ex)
                {
                    Globals.HandleException(ex, true);
                }
            }, "Neue Frage");
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            ViewQuestion question = SelectedQuestion;
            if (question == null || !AllowDatabaseChange)
                return;
            KeyboardForm.GetValue<string>(text =>
            {
                try
                {
                    if (string.IsNullOrEmpty(text))
                        return;
                    question.Question = text;
                    question.Save();
                    RefreshList();
                }
                catch (Exception ex)
                {
                    Globals.HandleException(ex, true);
                }
            }, "Frage", question.Question);
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            ViewQuestion question = SelectedQuestion;
            if (question == null || !AllowDatabaseChange || !question.MayDelete)
                return;
            if (!Globals.Ask("Löschen", "Möchten Sie die Frage $1 löschen?", question.Question))
                return;
            question.Delete();
            RefreshList();
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            Pop(1);
        }

        private void InitializeComponent()
        {
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.SuspendLayout();
            this.questionList = new TelverenList();
            this.questionList.Location = new Point(0, 0);
            this.questionList.Name = "questionList";
            this.questionList.Scrollable = true;
            this.questionList.SelectableItems = true;
            this.questionList.Size = new Size(800, 339);
            this.mainPanel.Controls.Add(this.questionList);
            this.mainPanel.Size = new Size(800, 339);
            this.backButton = CreateFooterButton("backButton", "Zurück", 4, this.backButton_Click);
            this.deleteButton = CreateFooterButton("deleteButton", "Löschen", 410, this.deleteButton_Click);
            this.editButton = CreateFooterButton("editButton", "Ändern", 540, this.editButton_Click);
            this.newButton = CreateFooterButton("newButton", "Neu", 670, this.newButton_Click);
            this.footerPanel.Size = new Size(800, 64);
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(800, 455);
            this.Ident = "Edit questions";
            this.Name = "EditQuestionsForm";
            this.Text = "Fragen der Sichtprüfung";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

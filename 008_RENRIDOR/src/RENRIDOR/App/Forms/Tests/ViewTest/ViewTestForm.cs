using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RENRIDOR.App.Forms.Tests.Auto;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;

namespace RENRIDOR.App.Forms.Tests.ViewTest
{
    /// <summary>
    /// Sichtprüfung des Automatiktests: jede Frage des Prüflings (Sequence.ViewTest) wird mit
    /// "OK", "Fehler" oder "Nicht vorhanden" beantwortet (Antippen wechselt die Antwort),
    /// "Alle OK" beantwortet alle mit OK. Weiter geht zu den Messungen.
    /// </summary>
    public class ViewTestForm : TelverenMenuForm
    {
        private TelverenList questionList;
        private TelverenButtonSmallDark backButton;
        private TelverenButtonSmallDark checkAllButton;
        private TelverenButtonSmallDark okButton;
        private readonly Dictionary<TelverenListLabel, ViewQuestion> rows = new Dictionary<TelverenListLabel, ViewQuestion>();

        public ViewTestForm()
        {
            InitializeComponent();
        }

        public Sequence Sequence
        {
            get { return Program.ActiveSequence; }
        }

        public override void OnSwitchTo()
        {
            questionList.Clear();
            rows.Clear();
            if (Sequence != null && Sequence.ViewTest != null)
            {
                HeaderSubImage = Sequence.SubImage;
                foreach (ViewQuestion question in Sequence.ViewTest.Keys.ToList())
                {
                    TelverenListLabel row = questionList.AddObject(RowText(question), false, 16, true, new EventHandler(row_Click));
                    rows[row] = question;
                    questionList.AddSpacer(true);
                }
            }
            base.OnSwitchTo();
        }

        private string RowText(ViewQuestion question)
        {
            ViewQuestionAnswer answer = Sequence.ViewTest[question];
            return Globals.Translator._(question.Question) + ": " + (answer == null ? "" : Globals.Translator._(answer.Name));
        }

        private void row_Click(object sender, EventArgs e)
        {
            TelverenListLabel row = sender as TelverenListLabel;
            if (row == null)
                row = rows.Keys.FirstOrDefault(r => r == sender || r.Label == sender);
            if (row == null)
                return;
            ViewQuestion question = rows[row];
            ViewQuestionAnswer answer = Sequence.ViewTest[question];
            if (answer != null && answer.Id == ViewQuestionAnswer.OkId)
                answer = ViewQuestionAnswer.Error;
            else if (answer != null && answer.Id == ViewQuestionAnswer.ErrorId)
                answer = ViewQuestionAnswer.NotAvailble;
            else
                answer = ViewQuestionAnswer.Ok;
            Sequence.ViewTest[question] = answer;
            row.Label.Text = RowText(question);
            row.Refresh();
        }

        private void checkAllButon_Click(object sender, EventArgs e)
        {
            foreach (var row in rows)
            {
                Sequence.ViewTest[row.Value] = ViewQuestionAnswer.Ok;
                row.Key.Label.Text = RowText(row.Value);
            }
            questionList.Refresh();
            okButton_Click(sender, e);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (AutoTest.Current != null)
                AutoTest.Current.Next();
            else
                Pop(1);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            if (AutoTest.Current != null)
                AutoTest.Current.Cancel();
            else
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
            this.questionList.Size = new Size(800, 339);
            this.mainPanel.Controls.Add(this.questionList);
            this.mainPanel.Size = new Size(800, 339);
            this.backButton = CreateFooterButton("backButton", "Abbruch", 4, this.backButton_Click);
            this.checkAllButton = CreateFooterButton("checkAllButton", "Alle OK", 540, this.checkAllButon_Click);
            this.okButton = CreateFooterButton("okButton", "Weiter", 670, this.okButton_Click);
            this.footerPanel.Size = new Size(800, 64);
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(800, 455);
            this.Ident = "ViewTestForm";
            this.Name = "ViewTestForm";
            this.Text = "Sichtprüfung";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

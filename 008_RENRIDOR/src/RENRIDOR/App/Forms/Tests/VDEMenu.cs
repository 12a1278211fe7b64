using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;

namespace RENRIDOR.App.Forms.Tests
{
    /// <summary>
    /// Manuelle Prüfung (Sequenz 1 bis 3 des Automatiktests: VDE 0701-0702, VDE 0751, VDE 0544):
    /// jede Messung der Norm einzeln über ihre Vorschau; die Schutzklasse wird hier gewählt. Fertig
    /// zeigt "Test completed", wo das Ergebnis einem Prüfling zugeordnet und gespeichert wird.
    /// </summary>
    public class VDEMenu : TelverenMenuForm
    {
        /// <summary>
        /// Messungen (TestProcedures-Id) je Norm; die Messung "EV" öffnet das EV-Menü.
        /// </summary>
        private static readonly int[] Steps0701 = { TestProcedure.RPE, TestProcedure.RISO1, TestProcedure.IPE, TestProcedure.IBER, TestProcedure.IAbl, TestProcedure.FUNKT };
        private static readonly int[] Steps0751 = { TestProcedure.RPE, TestProcedure.RISO1, TestProcedure.IPE, TestProcedure.IBER, TestProcedure.PAbl, TestProcedure.FUNKT };
        private static readonly int[] Steps0544 = { TestProcedure.RPE, TestProcedure.RISO1, TestProcedure.IPE, TestProcedure.SCHWEISS, TestProcedure.FUNKT };

        private readonly List<TelverenButtonBig> stepButtons = new List<TelverenButtonBig>();
        private TelverenButtonBig evButton;
        private TelverenButtonSmallDark backButton;
        private TelverenButtonSmallDark protectionClassButton;
        private TelverenButtonSmallDark okButton;

        public VDEMenu()
        {
            InitializeComponent();
        }

        public Sequence Sequence
        {
            get { return Program.ActiveSequence; }
        }

        /// <summary>
        /// Ohne eine offene manuelle Prüfung (vom Hauptmenü aus oder nach dem Speichern) beginnt
        /// eine neue nach VDE 0701-0702.
        /// </summary>
        public override void OnSwitchTo()
        {
            if (Sequence == null || Sequence.IsAutoTest || Sequence.IsPersistent)
                Program.ActiveSequence = Sequence.Create(RuleSet.VDE_0701_0702_ID);
            if (Sequence.ProtectionClass == null)
                Sequence.ProtectionClass = ProtectionClass.SK_1;
            // Eine manuelle Prüfung hat keine Sichtprüfung.
            if (Sequence.ViewTest == null)
                Sequence.ViewTest = new Dictionary<ViewQuestion, ViewQuestionAnswer>();
            Text = Sequence.RuleSet != null ? Sequence.RuleSet.Name : "";
            HeaderSubImage = Sequence.SubImage;
            int[] steps = Sequence.RuleSet != null && Sequence.RuleSet.IsVDE_0751 ? Steps0751
                : Sequence.RuleSet != null && Sequence.RuleSet.IsVDE_0544 ? Steps0544 : Steps0701;
            for (int i = 0; i < stepButtons.Count; i++)
            {
                TelverenButtonBig button = stepButtons[i];
                if (i < steps.Length)
                {
                    TestProcedure test = Globals.DataManager.Get<TestProcedure>(steps[i]);
                    button.Tag = test;
                    button.Text = Globals.Translator._(test.Name);
                    button.Visible = true;
                }
                else
                    button.Visible = false;
            }
            evButton.Visible = RegisteredForms.ContainsKey("EVMenu") && !Sequence.RuleSet.IsVDE_0544;
            protectionClassButton.Text = Sequence.ProtectionClass.Name;
            okButton.Visible = Sequence.Procedures.Count > 0;
            base.OnSwitchTo();
        }

        private void stepButton_Click(object sender, EventArgs e)
        {
            Program.ActiveTest = (TestProcedure)((Control)sender).Tag;
            SwitchTo("ProcedurePreviewForm", true);
        }

        private void evButton_Click(object sender, EventArgs e)
        {
            Program.ActiveTest = Globals.DataManager.Get<TestProcedure>(TestProcedure.EVProcedure);
            SwitchTo("EVMenu", true);
        }

        /// <summary>
        /// Wechselt die Schutzklasse des Prüflings (I, II, III).
        /// </summary>
        private void protectionClassButton_Click(object sender, EventArgs e)
        {
            List<ProtectionClass> all = ProtectionClass.All;
            int index = all.FindIndex(p => p.Id == Sequence.ProtectionClass.Id);
            Sequence.ProtectionClass = all[(index + 1) % all.Count];
            protectionClassButton.Text = Sequence.ProtectionClass.Name;
            HeaderSubImage = Sequence.SubImage;
            UpdateHeader();
            protectionClassButton.Refresh();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            TestCompletedForm form = (TestCompletedForm)RegisteredForms["Test completed"].Form;
            form.IsReview = false;
            SwitchTo("Test completed", true);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            Program.ActiveSequence = null;
            if (formStack.Count > 0)
                Pop(1);
            else
                SwitchTo("MainMenu", false);
        }

        private TelverenButtonBig CreateButton(string name, int x, int y, EventHandler click)
        {
            TelverenButtonBig button = new TelverenButtonBig();
            button.AutoTranslate = false;
            button.ButtonStyle = TelverenButtonStyle.ImageAndText;
            button.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold);
            button.ForeColor = Color.White;
            button.Location = new Point(x, y);
            button.Name = name;
            button.Size = new Size(180, 150);
            button.StyleId = "button";
            button.TextHAlign = TelverenHorizontalAlign.Center;
            button.TextVAlign = TelverenTextVerticalAlign.Middle;
            button.Click += click;
            this.mainPanel.Controls.Add(button);
            return button;
        }

        private void InitializeComponent()
        {
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.SuspendLayout();
            for (int i = 0; i < 7; i++)
                stepButtons.Add(CreateButton("stepButton" + (i + 1), 12 + (i % 4) * 196, 12 + (i / 4) * 164, this.stepButton_Click));
            this.evButton = CreateButton("evButton", 12 + 3 * 196, 176, this.evButton_Click);
            this.evButton.Text = "EV / Wallbox";
            this.mainPanel.Size = new Size(800, 339);
            this.backButton = CreateFooterButton("backButton", "Zurück", 4, this.backButton_Click, 150);
            this.protectionClassButton = CreateFooterButton("protectionClassButton", "", 325, this.protectionClassButton_Click, 150);
            this.protectionClassButton.AutoTranslate = false;
            this.okButton = CreateFooterButton("okButton", "Fertig", 646, this.okButton_Click, 150);
            this.footerPanel.Size = new Size(800, 64);
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(800, 455);
            this.Ident = "VDEMenu";
            this.Name = "VDEMenu";
            this.Text = "Manuelle Prüfung";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

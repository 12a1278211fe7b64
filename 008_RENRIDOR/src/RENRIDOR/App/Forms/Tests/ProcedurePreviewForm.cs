using System;
using System.Drawing;
using System.Windows.Forms;
using RENRIDOR.App.Forms.Tests.Auto;
using RENRIDOR.Core.Application.Procedure;
using RENRIDOR.Core.Application.Remote;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;

namespace RENRIDOR.App.Forms.Tests
{
    /// <summary>
    /// Vorschau einer Messung (Program.ActiveTest): Name und Anleitung zum Anschließen des
    /// Prüflings. Start startet die Messung und öffnet die Messung mit den laufenden Werten
    /// (ProcedureForm); im Automatiktest mit der Prüfzeit der Messung.
    /// </summary>
    public class ProcedurePreviewForm : TelverenMenuForm
    {
        private TelverenLabel instructionsLabel;
        private TelverenButtonSmallDark backButton;
        private TelverenButtonSmallDark startButton;

        public ProcedurePreviewForm()
        {
            InitializeComponent();
        }

        public Sequence Sequence
        {
            get { return Program.ActiveSequence; }
        }

        public override void OnSwitchTo()
        {
            TestProcedure test = Program.ActiveTest;
            Text = test != null ? test.Name : "";
            string instructions = "";
            try
            {
                instructions = test != null ? test.Instructions : "";
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
            instructionsLabel.Text = instructions;
            if (Sequence != null)
                HeaderSubImage = Sequence.SubImage;
            base.OnSwitchTo();
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Die EV-Betriebsarten (EVMenu, 36 bis 41) misst die EV-Prüfung ihres Elternschritts.
                TestProcedure parent = Program.ActiveTest.Parent;
                Procedure procedure = (parent != null && parent.Id == TestProcedure.EVProcedure ? parent : Program.ActiveTest).Procedure;
                procedure.Sequence = Sequence;
                procedure.TestProcedure = Program.ActiveTest;
                procedure.Executed = false;
                procedure.Check();
                Sequence.StartProcedure(procedure);
                bool clawMeasure = Sequence.IsAutoTest && Program.ActiveTest.ClawMeasure;
                if (Sequence.IsAutoTest && !clawMeasure)
                    procedure.Start(procedure.AutotestTime);
                else
                    procedure.Start(0);
                if (clawMeasure)
                    procedure.Pause();
                // Im Automatiktest kommt man nicht zur Vorschau zurück: der Ablauf geht nach der
                // Messung mit dem nächsten Schritt weiter.
                ProcedureForm form = (ProcedureForm)SwitchTo("ProcedureForm", !Sequence.IsAutoTest);
                form.Procedure = procedure;
                form.IsPaused = clawMeasure;
            }
            catch (ProcedureException pEx)
            {
                if (RemoteController.Instance.IsRemote())
                {
                    RemoteProtocol.Error.Send("Look at screen:" + pEx.Message);
                    Globals.Logger.LogException(pEx);
                }
                else
                    Globals.HandleException(pEx, true);
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, true);
            }
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            if (Sequence != null && Sequence.IsAutoTest && AutoTest.Current != null)
                AutoTest.Current.Cancel();
            else
                Pop(1);
        }

        private void InitializeComponent()
        {
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // instructionsLabel
            // 
            this.instructionsLabel = new TelverenLabel();
            this.instructionsLabel.AutoTranslate = false;
            this.instructionsLabel.Font = new Font("Open Sans", 14F, FontStyle.Regular);
            this.instructionsLabel.ForeColor = Color.Black;
            this.instructionsLabel.Location = new Point(20, 20);
            this.instructionsLabel.Name = "instructionsLabel";
            this.instructionsLabel.Size = new Size(760, 300);
            this.instructionsLabel.WordWrap = true;
            this.mainPanel.Controls.Add(this.instructionsLabel);
            this.mainPanel.Size = new Size(800, 339);
            // 
            // backButton, startButton
            // 
            this.backButton = new TelverenButtonSmallDark();
            this.backButton.AutoTranslate = true;
            this.backButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            this.backButton.Location = new Point(4, 8);
            this.backButton.Name = "backButton";
            this.backButton.Size = new Size(120, 44);
            this.backButton.Text = "Zurück";
            this.backButton.Click += new EventHandler(this.backButton_Click);
            this.footerPanel.Controls.Add(this.backButton);
            this.startButton = new TelverenButtonSmallDark();
            this.startButton.AutoTranslate = true;
            this.startButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            this.startButton.Location = new Point(670, 8);
            this.startButton.Name = "startButton";
            this.startButton.Size = new Size(120, 44);
            this.startButton.Text = "Start";
            this.startButton.Click += new EventHandler(this.startButton_Click);
            this.footerPanel.Controls.Add(this.startButton);
            this.footerPanel.Size = new Size(800, 64);
            // 
            // ProcedurePreviewForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(800, 455);
            this.Ident = "ProcedurePreviewForm";
            this.Name = "ProcedurePreviewForm";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

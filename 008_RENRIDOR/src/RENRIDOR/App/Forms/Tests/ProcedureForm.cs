using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RENRIDOR.App.Forms.Tests.Auto;
using RENRIDOR.Core.Application.Procedure;
using RENRIDOR.Core.Gui.Controls;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.App;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;

namespace RENRIDOR.App.Forms.Tests
{
    /// <summary>
    /// Eine laufende Messung mit ihren aktuellen Werten und der Prüfzeit. Pause hält die Messung
    /// an, Weiter setzt sie fort, Stopp beendet sie. Ist die Messung beendet (Stopp oder Ablauf der
    /// Prüfzeit), geht der Automatiktest zum nächsten Schritt; eine Einzelmessung zeigt ihr
    /// Ergebnis (ProcedureResult).
    /// </summary>
    public class ProcedureForm : TelverenMenuForm
    {
        private TelverenList titleList;
        private TelverenList valueList;
        private TelverenButtonSmallDark pauseButton;
        private TelverenButtonSmallDark stopButton;
        private TelverenLabel infoLabel;
        private Timer refreshTimer;
        private Procedure procedure;
        private TelverenListTestTime testTime;
        private bool isPaused;

        public ProcedureForm()
        {
            InitializeComponent();
        }

        public Sequence Sequence
        {
            get { return Program.ActiveSequence; }
        }

        /// <summary>
        /// Die Messung, deren Werte gezeigt werden; sie wird vom Aufrufer gestartet.
        /// </summary>
        public Procedure Procedure
        {
            get { return procedure; }
            set
            {
                procedure = value;
                BuildLists();
                refreshTimer.Enabled = procedure != null;
            }
        }

        /// <summary>
        /// Die Messung ist angehalten und wird mit Weiter fortgesetzt.
        /// </summary>
        public bool IsPaused
        {
            get { return isPaused; }
            set
            {
                isPaused = value;
                pauseButton.Text = Globals.Translator._(isPaused ? "Weiter" : "Pause");
                pauseButton.Visible = procedure == null || !procedure.StopOnPause || isPaused;
                pauseButton.Refresh();
            }
        }

        private void BuildLists()
        {
            titleList.Clear();
            valueList.Clear();
            if (testTime != null)
            {
                testTime.Clear();
                testTime = null;
            }
            if (procedure == null)
                return;
            Text = procedure.FormatName();
            if (Sequence != null)
                HeaderSubImage = Sequence.SubImage;
            if (procedure.ShowTestTime)
            {
                testTime = new TelverenListTestTime(titleList, procedure);
                TelverenPanel panel = new TelverenPanel();
                panel.Controls.Add(testTime);
                panel.AutoFit();
                titleList.AddControl(new object(), panel);
            }
            titleList.AddGridLabels("", Globals.Translator._("Messwerte"), Globals.Translator._("Grenzwerte"), Globals.Translator._("Maxwerte"));
            titleList.Height = titleList.ContentHeight;
            valueList.Top = titleList.Bottom;
            valueList.Height = mainPanel.Height - titleList.Height;
            if (procedure.Items != null)
            {
                foreach (MeasuredValue v in procedure.Items.Where(m => m.Show))
                {
                    if (v.ShowAsCheckbox)
                        valueList.AddItem(new TelverenListCheckboxValue(valueList, v, procedure, false), true);
                    else
                        valueList.AddItem(new TelverenListMeasureValue(valueList, v, procedure, false), true);
                    valueList.AddSpacer(true);
                }
            }
            valueList.ScrollToPosition(0);
        }

        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            if (procedure == null || Current != this)
            {
                refreshTimer.Enabled = false;
                return;
            }
            valueList.Refresh();
            // Hinweise der Messung an den Prüfer (z. B. "Bitte Entriegelungstaste betätigen!")
            string info = procedure.InfoMessage ?? "";
            if (infoLabel.Text != info)
            {
                infoLabel.Text = info;
                infoLabel.Refresh();
            }
            if (procedure.State.CurrentState == ProcedureState.State.STOPPED)
            {
                refreshTimer.Enabled = false;
                Finish();
            }
        }

        /// <summary>
        /// Die Messung ist beendet: im Automatiktest weiter zum nächsten Schritt, sonst das Ergebnis.
        /// </summary>
        private void Finish()
        {
            try
            {
                if (Sequence != null && Sequence.IsAutoTest && AutoTest.Current != null)
                {
                    AutoTest.Current.Next();
                }
                else
                {
                    ProcedureResultForm form = (ProcedureResultForm)SwitchTo("ProcedureResult", true);
                    form.Procedure = procedure;
                }
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, true);
            }
        }

        private void pauseButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (IsPaused)
                {
                    procedure.Start(Sequence.IsAutoTest ? procedure.AutotestTime : (ushort)0, false, true);
                    IsPaused = false;
                }
                else
                {
                    procedure.Pause();
                    IsPaused = procedure.State.CurrentState == ProcedureState.State.PAUSED;
                }
                refreshTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, true);
            }
        }

        private void stopButton_Click(object sender, EventArgs e)
        {
            if (procedure != null)
                procedure.Stop();
            refreshTimer.Enabled = false;
            Finish();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                refreshTimer.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.SuspendLayout();
            this.titleList = new TelverenList();
            this.titleList.Location = new Point(0, 0);
            this.titleList.Name = "titleList";
            this.titleList.Size = new Size(800, 100);
            this.mainPanel.Controls.Add(this.titleList);
            this.valueList = new TelverenList();
            this.valueList.Location = new Point(0, 100);
            this.valueList.Name = "valueList";
            this.valueList.Scrollable = true;
            this.valueList.Size = new Size(800, 239);
            this.mainPanel.Controls.Add(this.valueList);
            this.mainPanel.Size = new Size(800, 339);
            this.pauseButton = CreateFooterButton("pauseButton", "Pause", 4, this.pauseButton_Click);
            this.stopButton = CreateFooterButton("stopButton", "Stopp", 670, this.stopButton_Click);
            this.infoLabel = new TelverenLabel();
            this.infoLabel.AutoTranslate = false;
            this.infoLabel.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            this.infoLabel.ForeColor = Color.White;
            this.infoLabel.HorizontalAlign = TelverenHorizontalAlign.Center;
            this.infoLabel.Location = new Point(130, 8);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new Size(534, 44);
            this.infoLabel.Text = "";
            this.footerPanel.Controls.Add(this.infoLabel);
            this.footerPanel.Size = new Size(800, 64);
            this.refreshTimer = new Timer();
            this.refreshTimer.Interval = 300;
            this.refreshTimer.Tick += new EventHandler(this.refreshTimer_Tick);
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(800, 455);
            this.Ident = "ProcedureForm";
            this.Name = "ProcedureForm";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

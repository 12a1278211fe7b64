/*
 * Shows the outcome of one procedure and lets the operator either start it again or go back.
 * Assigning Procedure rebuilds two lists. The top list holds a pass/fail banner, an optional
 * test-time panel, the fixed-position values and the grid column labels. The scrollable list below
 * it holds every other shown value. The start handler checks and starts the procedure, pops one
 * form and hands the procedure and its pause state to the ProcedureForm it expects there. The back
 * handler pops two or three forms, and key presses are mapped onto both handlers.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using RENRIDOR.Core;
using RENRIDOR.Core.Application.Procedure;
using RENRIDOR.Core.Application.Remote;
using RENRIDOR.Core.Gui.Controls;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.App;

namespace RENRIDOR.App.Forms.Tests
{
    public partial class ProcedureResultForm : TelverenMenuForm
    {
        /// <summary>
        /// Reads Program.ActiveSequence on every access, so the form always sees whichever sequence
        /// is currently active rather than a cached one.
        /// </summary>
        public Sequence Sequence
        {
            get { return Program.ActiveSequence; }
        }

        /// <summary>
        /// Stays null until the Procedure property is assigned; the start and back handlers rely on
        /// that assignment having happened.
        /// </summary>
        private global::RENRIDOR.Core.Application.Procedure.Procedure procedure = null;

        /// <summary>
        /// Kept in a field so a later rebuild can clear the previous test-time control before
        /// creating a new one.
        /// </summary>
        private TelverenListTestTime _TestTime = null;

        public ProcedureResultForm()
        {
            InitializeComponent();
            // With KeyPreview on, the form sees key presses before the focused child control, so
            // the KeyPress handler works as a set of form-wide shortcuts.
            KeyPreview = true;
            KeyPress += ProcedureResultForm_KeyPress;
        }

        public Procedure Procedure
        {
            get { return procedure; }
            // Every assignment rebuilds both lists. Assigning null shows a translated notice as
            // the title and leaves both lists empty.
            set
            {
                procedure = value;
                if (procedure != null)
                {
                    Text = procedure.FormatName();
                    this.HeaderSubImage = Sequence.SubImage;
                }
                else
                {
                    Text = Globals.Translator._("#Procedure not set!#");
                }
                initTelverenList();
            }
        }

		/// <summary>
		/// Width comes from WidthToFont for the given text, and height is 30 plus titleList's
		/// margin (a margin of 5 gives 35).
		/// </summary>
		public TelverenLabel GenerateLabel(string s, bool autoTranslate)
		{
			TelverenLabel l = new TelverenLabel();
			l.AutoTranslate = autoTranslate;
			l.Text = s;
			l.Transparent = true;
			l.Font = new System.Drawing.Font("Open Sans", 16F, System.Drawing.FontStyle.Regular);
			l.ForeColor = System.Drawing.Color.Black;
			l.ControlAlign = TelverenHorizontalAlign.Center;
			l.Size = new System.Drawing.Size(l.WidthToFont(), 30 + titleList.Margin);
			l.VerticalAlign = TelverenTextVerticalAlign.Center;
			return l;
		}

        /// <summary>
        /// Both lists are hidden while they are cleared and refilled, then shown at the end even
        /// when no procedure is set.
        /// </summary>
        private void initTelverenList()
        {
            bool firstRow = true;

            resultList.Hide();
            titleList.Hide();

            resultList.Clear();
            titleList.Clear();

            if (Procedure != null)
            {
                bool ok = Procedure.IsTestOk;

				// IsTestOk picks both the background image and the banner text. The label is then
				// resized to the image so its text stretches across the whole picture.
				TelverenImage image = new TelverenImage(ok ? "procedureOk.png" : "procedureFailed.png", "Resources.Backgrounds");
				image.AdaptImageSize();
				image.PaintAsBackground = true;

				TelverenLabel label = GenerateLabel(ok ? "Prüfling in Ordnung!" : "Prüfling fehlerhaft!", true);
				label.Size = image.Size;
                label.ControlAlign = TelverenHorizontalAlign.Stretch;
				label.HorizontalAlign = TelverenHorizontalAlign.Stretch;
				label.Transparent = true;

				TelverenPanel panel = new TelverenPanel();

				label.Location = new System.Drawing.Point(0, 0);
				image.Location = new System.Drawing.Point(0, 0);
				image.Controls.Add(label);
				panel.Controls.Add(image);

				// The panel is fitted to the image before being added, using a throwaway object as
				// the row's key.
				panel.AutoFit();

                titleList.AddControl(new Object(), panel);

                TelverenPanel p = new TelverenPanel();

                // The panel p is added to the list even when ShowTestTime is false, in which case
                // it stays empty.
                if (Procedure.ShowTestTime)
                {
					// Clears any test-time control left over from an earlier rebuild before a new
					// one is built for the current procedure.
					if (_TestTime != null)
					{
						_TestTime.Clear();
						_TestTime = null;
					}
					_TestTime = new TelverenListTestTime(titleList, Procedure);
                    p.Controls.Add(_TestTime);
                }

                p.AutoFit();

                titleList.AddControl(new Object(), p);

                // Visible fixed-position values go into the title list, with a top spacer only
                // before the first one. They are still constructed with resultList as their list
                // argument.
                foreach (MeasuredValue v in Procedure.Items.Where(m => m.FixPosition && m.Show))
                {
                    if (firstRow)
                    {
                        firstRow = false;
                        titleList.AddTopSpacer(true);
                    }
                    if (v.ShowAsCheckbox)
                    {
                        titleList.AddItem(new TelverenListCheckboxValue(resultList, v, Procedure, false), true);
                    }
                    else
                    {
                        titleList.AddItem(new TelverenListMeasureValue(resultList, v, Procedure, false), true);
                    }
                    titleList.AddSpacer(true);
                }

                // The fourth column is labelled Maxwerte for Active_Reactive_Apparent and for any
                // unlisted mode, and Minwerte for Active_Reactive_Farthest. Active gets only the
                // measured and limit columns.
                if (Procedure.ViewMode == ProcViewMode.Active_Reactive_Apparent)
                {
					titleList.AddGridLabels("", Globals.Translator._("Messwerte"), Globals.Translator._("Grenzwerte"), Globals.Translator._("Maxwerte"));
                }
                else if (Procedure.ViewMode == ProcViewMode.Active_Reactive_Farthest)
                {
					titleList.AddGridLabels("", Globals.Translator._("Messwerte"), Globals.Translator._("Grenzwerte"), Globals.Translator._("Minwerte"));
                }
                else if (Procedure.ViewMode == ProcViewMode.Active)
                {
					titleList.AddGridLabels("", Globals.Translator._("Messwerte"), Globals.Translator._("Grenzwerte"));
                }
                else
                {
					titleList.AddGridLabels("", Globals.Translator._("Messwerte"), Globals.Translator._("Grenzwerte"), Globals.Translator._("Maxwerte"));
                }
                titleList.AddSpacer(true);

                // Fixing the docked-top list to its content height must come after its last item
                // is added. It leaves the rest of the panel to the fill-docked resultList.
                titleList.Height = titleList.ContentHeight;

                // All remaining visible values go into the scrollable list, each followed by a
                // spacer.
                foreach (MeasuredValue v in Procedure.Items.Where(m => !m.FixPosition && m.Show))
                {
                    if (v.ShowAsCheckbox)
                    {
                        resultList.AddItem(new TelverenListCheckboxValue(resultList, v, Procedure, false), true);
                    }
                    else
                    {
                        resultList.AddItem(new TelverenListMeasureValue(resultList, v, Procedure, false), true);
                    }
                    resultList.AddSpacer(true);
                }
            }
            titleList.Show();
            resultList.Show();
            resultList.ScrollToPosition(0);
        }


        /// <summary>
        /// In simulation the handler only shows a notice for 100 ms and marks the device connection
        /// as tested and OK, without checking or starting anything. Otherwise it checks the
        /// procedure and repaints. An auto test with claw measure starts with 0 and pauses after 10
        /// ms. Any other auto test runs for AutotestTime, and a manual test starts with 0.
        /// </summary>
        private void startButton_Click(object sender, EventArgs e)
        {
            bool clawMeasure = false;
            try
            {
                if (Globals.SimulateCe)
                {
					Procedure.StopableTestMessage = Globals.Translator._("Hinweis Überprüfung läuft, ob ein Prüfling angeschlossen ist.");
					(new System.Threading.ManualResetEvent(false)).WaitOne(100);
					Procedure.StopableTestMessage = null;
                    Sequence.DeviceConnectionTestDone = true;
                    Sequence.IsDeviceConnectionOk = true;
                }
                else
                {
                    Procedure.Check();
                    Refresh();
                    if (Sequence.IsAutoTest)
                    {
                        clawMeasure = Procedure.TestProcedure.ClawMeasure;
                        if (clawMeasure)
                        {
                            Procedure.Start(0, false, false, false, false);
                            (new System.Threading.ManualResetEvent(false)).WaitOne(10);
                            Procedure.Pause();
                        }
                        else
                            Procedure.Start(Procedure.AutotestTime, false, false, false, false);
                    }
                    else
                    {
                        Procedure.Start(0, false, false, false, false);
                    }
                }
                // A failure to reach or fill the ProcedureForm is logged here and goes no further.
                try
                {
                    // Pop(1) is cast to ProcedureForm, so the form one level down must be a
                    // ProcedureForm.
                    ProcedureForm pForm = (ProcedureForm)Pop(1);
                    pForm.Procedure = Procedure;
                    // The next form starts paused after a claw-measure auto test or when
                    // RPEReDoTest is set.
                    pForm.IsPaused = (clawMeasure && Sequence.IsAutoTest) || Procedure.RPEReDoTest;
                }
                catch (Exception ex)
                {
                    Globals.Logger.Error("Failure during Switch to Procedure Form");
                    Globals.Logger.LogException(ex);
                }
            }
			catch (global::RENRIDOR.Core.Application.Procedure.ProcedureException pEx)
			{
				// A ProcedureException without Echo is only logged at debug level. In remote mode
				// its message is sent back with a prefix. Locally, a null message or one
				// containing the internal-abort text is only logged, and anything else goes to
				// HandleException for display.
				if (pEx.Echo)
				{
                    if (RemoteController.Instance.IsRemote())
                    {
                        RENRIDOR.Core.Application.Remote.RemoteProtocol.Error.Send("Look at screen:" + pEx.Message);
						Globals.Logger.LogException(pEx);
                    }
                    else
                    {
                        if ((pEx.Message == null) || (pEx.Message.Contains("Interner Abbruch ")))
						    Globals.Logger.LogException(pEx);
                        else
						    Globals.HandleException(pEx, true);
                    }
                }
				else
					Globals.Logger.Debug("ProcedureResultForm: Empty Procedure Exception");
			}
            catch (Exception ex)
            {
                // Reporting is itself wrapped, so an error raised while sending or handling the
                // exception is logged instead of escaping the click handler.
                try
                {
                    if (RemoteController.Instance.IsRemote())
                    {
                        RENRIDOR.Core.Application.Remote.RemoteProtocol.Error.Send("Look at screen:" + ex.Message);
                        Globals.Logger.LogException(ex);
                    }
                    else
                        Globals.HandleException(ex, true);
                }
                catch (Exception x)
                {
                    Globals.Logger.LogException(x);
                }
            }
			finally
			{
                // Runs after success and failure alike, marking the current procedure as
                // form-ready only when it exists and is valid.
                try
                {
					if ((Procedure.current != null) && Procedure.current.isValid)
                        Procedure.current.ProcedureFormReady = true;
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                }
			}
        }

        /// <summary>
        /// Pops two forms when the active test's parent is named PRCD or EV. It pops three when the
        /// parent has any other name or is null.
        /// </summary>
        private void backButton_Click(object sender, EventArgs e)
        {
            Pop(Program.ActiveTest.Parent != null && (Program.ActiveTest.Parent.Name == "PRCD" || Program.ActiveTest.Parent.Name == "EV") ? 2 : 3);
        }

        /// <summary>
        /// Escape (27) and 'n' go back, while 's', carriage return and line feed start. Every key
        /// is marked handled, so no key press reaches the focused control.
        /// </summary>
        private void ProcedureResultForm_KeyPress(Object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 27 || e.KeyChar == 'n')
            {
                backButton_Click(sender, e);
            }
            if (e.KeyChar == 's')
            {
                startButton_Click(sender, e);
            }
            if ((e.KeyChar == '\r') || (e.KeyChar == '\n'))
            {
                startButton_Click(sender, e);
            }
            e.Handled = true;
        }
    }
}

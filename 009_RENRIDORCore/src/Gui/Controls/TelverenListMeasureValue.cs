/*
 * Shows one measured value of a procedure as a list row: a name column, then current value,
 * threshold and, outside the three-column view, peak columns sized from the row width. The
 * constructor links the row back to its MeasuredValue through its Control property, so Refresh can
 * read the Changed flag of every shown row through IMeasureControl when deciding whether to
 * scroll. Refresh copies the model's strings into the labels and colours them. In editable rows, a
 * click on a value column opens the keyboard form, writes the parsed number and updated peak into
 * the MeasuredValue and refreshes the row.
 */
using System;
using System.Globalization;
using System.Linq;
using static Telveren.Globals;
using Telveren.Gui.Controls;
using RENRIDOR.Core.Application.Procedure;
using RENRIDOR.Core.Model;
using Telveren.Tools;
using System.Windows.Forms;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Input;
using System.Drawing;
using Telveren.Core.Data;
using Telveren.Gui.Forms.Popup;

namespace RENRIDOR.Core.Gui.Controls
{
    public class TelverenListMeasureValue : TelverenListItem, IMeasureControl
    {
       public MeasuredValue MeasuredValue { get; set; }
       public Procedure Procedure { get; set; }
       public static int DefaultHeight = 40;
       public TelverenLabel NameLabel { get; set; }
       public TelverenLabel CurrMeasLabel { get; set; }
       public TelverenLabel Threashold { get; set; }
       public TelverenLabel PeakMeasureLabel { get; set; }
       public TelverenImage Image { get; set; }
       /// <summary>
       /// Set by each Refresh before the labels are rewritten; the last shown row reads this flag
       /// from all shown rows to pick a scroll target.
       /// </summary>
       public bool Changed { get; set; }
       /// <summary>
       /// Index in Procedure.Items of the last row scrolled to; scrolling only moves forward past
       /// it until ResetLastScroll sets it back to zero.
       /// </summary>
       private int _lastScrollControlIndex = 0;



        public TelverenListMeasureValue(TelverenList owner, MeasuredValue measValue, Procedure proc, bool? forceMayEdit = null)
            : base(owner, measValue)
       {

            bool mayEdit = false;
            int currWidth = 100;
            int currX = 0;

            // The name column takes a fixed 200 pixels and the rest is split among the value
            // columns, two in the three-column view and three otherwise; a width of 800 gives 300
            // or 200 pixels each.
            if (proc.ViewMode == ProcViewMode.ThreeCols)
            {
                currWidth = (Width - 200) / 2;
            }
            else
            {
                currWidth = (Width - 200) / 3;
            }

            Procedure = proc;
            MeasuredValue = measValue;
            // Back link read by Refresh of the last row, which casts each shown item's Control to
            // IMeasureControl; a shown item whose Control is null or of another type makes that
            // step fail.
            MeasuredValue.Control = this;

            // A given forceMayEdit overrides the value's own MayEdit flag.
            mayEdit = !forceMayEdit.HasValue ? MeasuredValue.MayEdit : forceMayEdit.Value;

            NameLabel = GenerateLabel(measValue.ShortName, true);
            NameLabel.Size = new Size(200, DefaultHeight);
            NameLabel.Location = new Point(currX, 0);
            currX += 200;

            CurrMeasLabel = GenerateLabel(measValue.CurrentMeasureStr);
            CurrMeasLabel.HorizontalAlign = TelverenHorizontalAlign.Center;
            CurrMeasLabel.Size = new Size(currWidth, DefaultHeight);
            CurrMeasLabel.Location = new Point(currX, 0);
            if (mayEdit)
            {
                CurrMeasLabel.Font = new Font("Open Sans", 16, FontStyle.Bold | FontStyle.Underline);
            }
            currX += currWidth;

            string threasholdText = "";
            // The maximum threshold wins when both limits are set; Refresh additionally gives
            // ThresholdDisplay priority over both.
            if (measValue.ThresholdMax.HasValue)
            {
                threasholdText = measValue.ThresholdMaxStr;
            }
            else if (measValue.ThresholdMin.HasValue)
            {
                threasholdText = measValue.ThresholdMinStr;
            }
            else
            {
                threasholdText = "";
            }
            Threashold = GenerateLabel(threasholdText);
            Threashold.HorizontalAlign = TelverenHorizontalAlign.Center;
            Threashold.Size = new Size(currWidth, DefaultHeight);
            Threashold.Location = new Point(currX, 0);
            currX += currWidth;

            PeakMeasureLabel = GenerateLabel(measValue.PeakOnlyStr);
            PeakMeasureLabel.HorizontalAlign = TelverenHorizontalAlign.Center;
            PeakMeasureLabel.Size = new Size(currWidth, DefaultHeight);
            PeakMeasureLabel.Location = new Point(currX, 0);

            Controls.Add(NameLabel);
            Controls.Add(CurrMeasLabel);
            Controls.Add(Threashold);
            // The peak label is created in every mode so Refresh can always write to it, but it is
            // only shown outside the three-column view.
            if (proc.ViewMode != ProcViewMode.ThreeCols)
            {
                Controls.Add(PeakMeasureLabel);
            }

            if (mayEdit)
            {
                Image = new TelverenImage("linkArrow.png", "Resources");
                Image.AdaptImageSize();
                Image.Location = new Point(Width - Image.Width, 0);
                Controls.Add(Image);

                // The arrow sits at the right edge, so the peak column is shortened by its width
                // to keep them from overlapping.
                PeakMeasureLabel.Width -= Image.Width;

                // Only the value columns and the arrow open input; the name label does not react
                // to clicks.
                Image.Click += ItemClickEvent;
                CurrMeasLabel.Click += ItemClickEvent;
                Threashold.Click += ItemClickEvent;
                PeakMeasureLabel.Click += ItemClickEvent;

                CurrMeasLabel.ForeColor = Color.FromArgb(7, 112, 176);
            }

            AutoFit();
            // Fills the labels from the model and sets their text colours, replacing the colour
            // assigned above for editable rows.
            Refresh();
        }

       public void ResetLastScroll()
       {
          _lastScrollControlIndex = 0;
       }

       public override void Refresh()
       {
            base.Refresh();

            // Compares the labels as last shown with the model before overwriting them, so Changed
            // is true when a value moved since the previous Refresh; it is also true while the
            // label shows the input prompt or a ThresholdDisplay text that differs from the
            // compared strings.
            Changed = (CurrMeasLabel.Text != MeasuredValue.CurrentMeasureStr ||
                       (Threashold.Text != MeasuredValue.ThresholdMaxStr && MeasuredValue.ThresholdMax.HasValue) ||
                       (Threashold.Text != MeasuredValue.ThresholdMinStr && MeasuredValue.ThresholdMin.HasValue) ||
                       PeakMeasureLabel.Text != MeasuredValue.PeakOnlyStr);

            // An editable value not yet entered shows a translated input prompt instead of its
            // number.
            if (!MeasuredValue.Edited && MeasuredValue.MayEdit)
            {
                CurrMeasLabel.Text = Translator.Translate("eingeben");
            }
            else
            {
                CurrMeasLabel.Text = MeasuredValue.CurrentMeasureStr;
            }
            if (MeasuredValue.ThresholdDisplay != null) { Threashold.Text = MeasuredValue.ThresholdDisplayStr; }
            else if (MeasuredValue.ThresholdMax.HasValue) { Threashold.Text = MeasuredValue.ThresholdMaxStr; }
            else if (MeasuredValue.ThresholdMin.HasValue) { Threashold.Text = MeasuredValue.ThresholdMinStr; }
            else { Threashold.Text = ""; }
            PeakMeasureLabel.Text = MeasuredValue.PeakOnlyStr;


            // Good or bad colouring only starts after more than two refreshes of the value; until
            // then both labels stay black.
            if (MeasuredValue.RefreshCount > 2)
            {
                CurrMeasLabel.ForeColor = MeasuredValue.IsValueGood ? Color.Black : Color.Red;
                PeakMeasureLabel.ForeColor = MeasuredValue.IsPeakGood ? Color.Black : Color.Red;
            }
            else
            {
                CurrMeasLabel.ForeColor = Color.Black;
                PeakMeasureLabel.ForeColor = Color.Black;
            }


            // attempt to scroll to last measured value;
            if (Owner.Height < Owner.ContentHeight)
            {
                // Only the last shown item does the scrolling, and only while the procedure is
                // active and fewer than three shown rows report Changed.
                if (Procedure.Items.Where(i => i.Show).Last() == MeasuredValue &&
                    Procedure.ProcedureActive &&
                    Procedure.Items.Where(m => m.Show && ((IMeasureControl)(object)m.Control).Changed).Count() < 3)
                {
                    var lastChanged =
                       Procedure.Items.LastOrDefault(m => m.Show && ((IMeasureControl)(object)m.Control).Changed);
                    if (lastChanged != null)
                    {
                       // The index is looked up by Name, so with duplicate names the first match
                       // is used.
                       int controlIndex = Procedure.Items.FindIndex(v => v.Name == lastChanged.Name);
                       // A row at or before the last scrolled index is ignored until
                       // ResetLastScroll.
                       if (controlIndex > _lastScrollControlIndex)
                       {
                          _lastScrollControlIndex = controlIndex;
                          // The target offset leaves room above the list's bottom edge for one and
                          // a half spacers plus two rows of 40 pixels.
                          Owner.ScrollToControl(lastChanged.Control, Owner.Height - (int)(TelverenListSpacer.DefaultHeight * 1.5 + (DefaultHeight * 2)), false);
                       }
                    }
                }
            }
        }

        private void ItemClickEvent(object sender, EventArgs e)
        {
            try
            {
                KeyboardForm.GetValue<string>((string value) =>
                {
                    // A null value means the keyboard returned no input, and nothing changes.
                    if(value != null)
                    {
                        try
                        {

                            // Commas become dots so both decimal separators parse with the
                            // invariant culture, e.g. "3,5" gives 3.5; a grouped entry such as
                            // "1.234,5" becomes "1.234.5" and is rejected as a format error.
                            value = value.Replace(",", ".");

                            float theValue = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);

                            // The peak keeps the smallest entry in the minimum view and the
                            // largest otherwise: with a peak of 5, entering 3 sets the peak to 3
                            // only in FourColsMin.
                            if (Procedure.ViewMode == ProcViewMode.FourColsMin)
                            {
                                if (!MeasuredValue.PeakMeasure.HasValue || MeasuredValue.PeakMeasure.Value > theValue)
                                {
                                    MeasuredValue.PeakMeasure = theValue;
                                }
                            }
                            else
                            {
                                if (!MeasuredValue.PeakMeasure.HasValue || MeasuredValue.PeakMeasure.Value < theValue)
                                {
                                    MeasuredValue.PeakMeasure = theValue;
                                }
                            }

                            MeasuredValue.Value = theValue;
                            Owner.SelectedItemsValue = theValue;
                            // Edited is set before Refresh so the label shows the number rather
                            // than the input prompt.
                            MeasuredValue.Edited = true;
                            Refresh();
                        }
                        catch (FormatException ex)
                        {
                            Logger.LogException(ex);
                            InformationPopup.ShowError(Translator.Translate("Die Eingabe konnte nicht interpretiert werden."));
                        }
                        catch (OverflowException ex)
                        {
                            Logger.LogException(ex);
                            InformationPopup.ShowError(Translator.Translate("Die Eingabe liegt außerhalb des zulässigen Bereichs."));
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                Logger.LogException(ex);
                                // The error popup is posted to the current form through
                                // BeginInvoke rather than shown directly.
                                TelverenForm.Current.BeginInvoke(new Action(() =>
                                {
                                    InformationPopup.ShowError(Translator._("Messwertfehler"));
                                }));
                            }
                            catch (Exception exi)
                            {
                                Logger.LogException(exi);

                            }
                        }
                    }
                },
                "Gemessener Wert");


            }
            catch (Exception exc)
            {
                // Logs failures from opening the keyboard form itself.
                Logger.LogException(exc);
            }
        }


    }
}

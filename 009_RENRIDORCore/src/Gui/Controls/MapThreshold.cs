/*
 * Shows one numeric setting as a list row and lets the user change it on click. Refresh formats
 * Value with FormatString and colours it by asking the IRating whether it is weaker or stronger
 * than a reference value, which the rating reads from the property named DefaultProp on
 * DefaultObj. ItemClick edits the value in one of two ways. When AllowedValues is null, it opens
 * the on-screen keyboard, checks the input with Mask and cleans it with Mask.Sanitize. Otherwise
 * it offers AllowedValues in a combo form. Either path ends by calling Refresh, so the text and
 * colour follow the new value.
 */
using Telveren;
using Telveren.Gui.Controls;
using RENRIDOR.Core.Gui.Masks;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace RENRIDOR.Core.Gui.Controls
{
    public class MapThreshold : TelverenMapItem
    {
        /// <summary>
        /// When null, IsWeaker and IsStronger both stay false and Refresh draws the value in black.
        /// </summary>
        public IRating Rating { get; set; }
        /// <summary>
        /// Used both to show the value and to fill the keyboard's initial text, so what the user
        /// edits looks the same as what is displayed.
        /// </summary>
        public string FormatString { get; set; } //for now only numbers
        /// <summary>
        /// When null, Match is skipped and the typed text is neither validated nor sanitized.
        /// </summary>
        public IMask Mask { get; set; }
        /// <summary>
        /// A non-null list switches ItemClick from keyboard input to a pick list.
        /// </summary>
        public List<float> AllowedValues { get; set; }
        /// <summary>
        /// The reference object and the name of its property that the rating reads to compare
        /// against Value.
        /// </summary>
        public object DefaultObj { get; set; }
        public string DefaultProp { get; set; }

        /// <summary>
        /// Returns false when Value or Rating is null. Otherwise it passes the decision to the
        /// rating. With HigherIsWeaker, a reference of 10 and a value of 12 count as weaker when 2
        /// exceeds Constants.Tolerance.
        /// </summary>
        public bool IsWeaker
        {
            get
            {
                bool b = false;
                if (Value != null && Rating != null)
                {
                    b = Rating.IsWeaker((double)Value, DefaultObj, DefaultProp);
                }
                return b;
            }
        }

        public bool IsStronger
        {
            get
            {
                bool b = false;
                if (Value != null && Rating != null)
                {
                    b = Rating.IsStronger((double)Value, DefaultObj, DefaultProp);
                }
                return b;
            }
        }

        /// <summary>
        /// Constructor for a fixed set of choices. No mask is set because the value is picked from
        /// a list, not typed.
        /// </summary>
        public MapThreshold(TelverenList owner, string propertyName, string title,
                            object defaultObj, string defaultProp, //default values for the comparison
                            string formatString, IRating rating,
                            List<float> allowedValues) //custom allowedValue
            : base(owner, propertyName, title, true)
        {
            this.Mask = null;
            this.DefaultObj = defaultObj;
            this.DefaultProp = defaultProp;
            this.FormatString = formatString;
            this.Rating = rating;
            this.AllowedValues = allowedValues;
            // The key label takes 550 pixels. The value label fills the rest of the row, minus the
            // image width and a 5-pixel gap, and is as tall as the image.
            this.KeyLabel.Width = 550;
            this.ValueLabel.Location = new Point(this.KeyLabel.Width, 0);
            this.ValueLabel.AutoTranslate = false; // user inputs only with correct format
            this.ValueLabel.Size = new Size(this.Width - (this.KeyLabel.Width + this.Image.Width + 5), this.Image.Height);
        }

        /// <summary>
        /// Constructor for free keyboard input. The mask defaults to a DecimalMask without bounds
        /// or precision. The default "0.##" shows at most two decimals, for example 3.456 becomes
        /// "3.46" and 3.0 becomes "3".
        /// </summary>
        public MapThreshold(TelverenList owner, string propertyName, string title,
                            object defaultObj, string defaultProp, //default values for the comparison
                            string formatString = "0.##", IRating rating = null, //optional values
                            IMask mask = null) //keyboard mask
            : base(owner, propertyName, title, true)
        {
            this.Mask = mask ?? new DecimalMask();
            this.DefaultObj = defaultObj;
            this.DefaultProp = defaultProp;
            this.FormatString = formatString;
            this.Rating = rating;
            this.AllowedValues = null;
            this.KeyLabel.Width = 550;
            this.ValueLabel.Location = new Point(this.KeyLabel.Width, 0);
            this.ValueLabel.AutoTranslate = false; // user inputs only with correct format
            this.ValueLabel.Size = new Size(this.Width - (this.KeyLabel.Width + this.Image.Width + 5), this.Image.Height);
        }

        public override void Refresh()
        {
            ValueLabel.Text = Value == null ? "" : ((double)Value).ToString(FormatString);
            // Stronger is tested first and shown orange. Weaker is shown red. Anything else is
            // black.
            ValueLabel.ForeColor = (IsStronger ? Color.FromArgb(224, 160, 45) : (IsWeaker ? Color.Red : Color.Black));
            ValueLabel.Refresh();
            base.Refresh();
        }

        protected override void ItemClick()
        {
            try
            {
                if (AllowedValues == null)
                {
                    Telveren.Gui.Forms.Input.KeyboardForm.GetValue((string value) =>
                    {
                        try
                        {
                            if (value != null)
                            {
                                if ((Mask == null) || Mask.Match(value)) // if user chosse cancel or leaves form value is null
                                {

                                    // Sanitizing before parsing turns a mix of ',' and '.' into a
                                    // single culture delimiter.
                                    value = (Mask == null) ? value : Mask.Sanitize(value);
                                    // The type of the current Value decides whether the text is
                                    // parsed or stored as a string. A null Value therefore
                                    // receives the raw string.
                                    if (Value is float || Value is double)
                                    {
                                        Value = Telveren.Tools.StringTools.ScrubFloat(value); //allows , and . as delimiter
                                    }
                                    else
                                    {
                                        Value = value;
                                    }
                                }
                                else
                                {
                                    // On rejected input Value is left unchanged, but the Refresh
                                    // below still runs.
                                    Telveren.Gui.Forms.Popup.InformationPopup.Show(Globals.Translator._("Achtung"), Globals.Translator._("Die Eingabe weist kein gültiges Format auf."));
                                }
                                this.Refresh();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Nested try so that a failure while showing the popup is logged and
                            // does not escape the keyboard callback.
                            try
                            {
                                Globals.Logger.LogException(ex);
                                Telveren.Gui.Forms.Popup.InformationPopup.Show(Globals.Translator._("Achtung"), Globals.Translator._("Die Eingabe weist kein gültiges Format auf."));
                                this.Refresh();
                            }
                            catch (Exception ex2)
                            {
                                Globals.Logger.LogException(ex2);
                            }
                        }
                    }, Title, (Value == null) ? null : ((double)Value).ToString(FormatString), null, this.Mask);
                }
                else
                {
                    // Nullable entries let the default null stand for "nothing chosen", in which
                    // case Value is kept.
                    List<float?> choice = new List<float?>();
                    foreach (float f in AllowedValues)
                    {
                        choice.Add(f);
                    }
                    float? ret = Telveren.Gui.Forms.Input.TelverenComboBoxOptionsForm.GetValue<float?>(Title, choice, default(float?));
                    if (ret.HasValue)
                    {
                        this.Value = (float)ret;
                    }
                    this.Refresh();
                }
            }
            catch (Exception e)
            {
                // Catches failures from opening either input form.
                Globals.Logger.LogException(e);
            }
        }

    }
}

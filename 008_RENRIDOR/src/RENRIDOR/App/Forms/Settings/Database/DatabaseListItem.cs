/*
 * A list row showing a key on the left and, right-aligned beside it, text taken from a typed item,
 * with an arrow image shown only while a click handler is set. The item is kept in the base
 * Object. Setting ActiveItem or calling Refresh rebuilds the text, from ToString or from the
 * property path in DisplayProperty via ClassTools.Resolve, and keeps only the first line wrapped
 * to the label width. Mouse-down on the row or any child records the press position in row
 * coordinates in LastXPos. Clicks on the row, value label or image go through ItemClick, which
 * forwards to ClickEvent only under the owner's and position rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telveren.Tools;
using System.Windows.Forms;
using Telveren.Gui.Controls;

namespace RENRIDOR.App.Forms.Settings.Database
{
    public class DatabaseListItem<T> : TelverenListItem
    {
        public string DisplayProperty { get; set; }
        public TelverenLabel KeyLabel { get; set; }
        public TelverenLabel ValueLabel { get; set; }
        public TelverenImage Image { get; set; }

        public T ActiveItem
        {
            get
            {
                // The item lives in the base Object, so the base list item and this typed view
                // always share one value.
                return (T) this.Object;
            }
            set
            {
                this.Object = value;
                // Refresh recomputes the displayed text for the newly assigned item.
                this.Refresh();
            }
        }

        private EventHandler _clickEvent = null;
        public EventHandler ClickEvent
        {
            get
            {
                return this._clickEvent;
            }
            set
            {
                this._clickEvent = value;

                // Clickable rows get blue value text, others black. The width rule leaves room for
                // the arrow only while it is shown: with Width 600, key 250 and image 32, the
                // value gets 318 with a handler and 350 without.
                this.ValueLabel.ForeColor = ((value != null) ? System.Drawing.Color.FromArgb(0x07, 0x70, 0xb0) : System.Drawing.Color.Black);
                this.ValueLabel.Size = new System.Drawing.Size(this.Width - (this.KeyLabel.Width + ((value != null) ? this.Image.Width : 0)), this.Image.Height);

                if (value != null)
                {
                    this.Controls.Add(this.Image);
                }
                else if (this.Controls.Contains(this.Image))
                {
                    this.Controls.Remove(this.Image);
                }
            }
        }

        /// <summary>
        /// The handler is written to the field, not the property, because the property setter
        /// touches ValueLabel and Image, which do not exist yet at this point.
        /// </summary>
        public DatabaseListItem(TelverenList owner, string key, T activeItem, EventHandler clickEvent = null, string displayProperty = null, bool higlightValue = false) : base(owner, activeItem)
        {
            this._clickEvent = clickEvent;
            this.DisplayProperty = displayProperty;

            // The row and each child report to OnMouseDown, so a press is tracked wherever it
            // lands.
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(OnMouseDown);

            //* Item-Bezeichnung auf der linken Seite
            this.KeyLabel = GenerateLabel(key, true, 16, null);
            this.ValueLabel = GenerateLabel("", false, 16, null);
            this.ValueLabel.HorizontalAlign = TelverenHorizontalAlign.Right;

            this.KeyLabel.Location = new System.Drawing.Point(0, 0);
            this.KeyLabel.VerticalAlign = TelverenTextVerticalAlign.Center;
            this.KeyLabel.Width = 250;

            this.KeyLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(OnMouseDown);

            this.ValueLabel.HorizontalAlign = TelverenHorizontalAlign.Right;
            if (clickEvent != null)
            {
                this.ValueLabel.ForeColor = System.Drawing.Color.FromArgb(0x07, 0x70, 0xb0);
            }

            //* Arrow ganz rechts in der Liste
            this.Image = new TelverenImage("linkArrow.png", "Resources");
            this.Image.AdaptImageSize();
            // The arrow is placed flush with the right edge at the row's current Width.
            this.Image.Location = new System.Drawing.Point(this.Width - this.Image.Width, 0);
            this.Image.MouseDown += new System.Windows.Forms.MouseEventHandler(OnMouseDown);

            //* Move the key label to the correct location and set the size
            this.KeyLabel.Height = this.Image.Height;
            // This uses the same width rule as the ClickEvent setter.
            this.ValueLabel.Size = new System.Drawing.Size(this.Width - (this.KeyLabel.Width + ((clickEvent != null) ? this.Image.Width : 0)), this.Image.Height);

            //* Bold if highlighted
            if (higlightValue)
                this.ValueLabel.Font = new System.Drawing.Font(this.ValueLabel.Font.Name, this.ValueLabel.Font.Size + 3.0f, System.Drawing.FontStyle.Bold);
            else
                this.ValueLabel.Font = new System.Drawing.Font(this.ValueLabel.Font.Name, this.ValueLabel.Font.Size, System.Drawing.FontStyle.Regular);

            this.ValueLabel.Location = new System.Drawing.Point(this.KeyLabel.Width, 0);
            this.ValueLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(OnMouseDown);

            this.Controls.Add(this.KeyLabel);
            this.Controls.Add(this.ValueLabel);
            if (clickEvent != null)
            {
                this.Controls.Add(this.Image);
            }

            this.AutoFit();

            this.ValueLabel.Click += new System.EventHandler(ItemClick);
            this.Image.Click += new System.EventHandler(ItemClick);
            this.Click += new System.EventHandler(ItemClick);

            // Refresh runs last because wrapping depends on the final font and width of
            // ValueLabel.
            this.Refresh();
        }

        private Int32 _lastXPos = 0;
        private Int32 LastXPos
        {
            get
            {
                return this._lastXPos;
            }
            set
            {
                this._lastXPos = value;
            }
        }

        #region Implementation of the TelverenPageKey events
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                var control = (Control)sender;
                if (this == control)
                {
                    // e.X is already relative to the row when the row itself was pressed.
                    this.LastXPos = e.X;
                }
                else
                {
                    // A child's e.X is relative to the child, so its Location.X is added: a press
                    // at 20 inside a value label at x 250 gives 270.
                    this.LastXPos = control.Location.X + e.X;
                }
            }
            catch (Exception e1)
            {
                // Failures, such as a sender that is not a Control, are logged and not rethrown.
                Telveren.Globals.Logger.LogException(e1);
            }
        }

        private void ItemClick(object sender, EventArgs e)
        {
            try
            {
                // The handler fires only if the owner allows clicks and the pointer offset reaches
                // NonClickAreaPercent of the width, using integer division: Width 600 and 10
                // percent need an offset of at least 60.
                if (this.ClickEvent != null && this.Owner.PerformClickEvent && (Control.MousePosition.X - this.Location.X) >= (Telveren.Globals.NonClickAreaPercent * this.Width) / 100)
                {
                    this.ClickEvent(sender, e);
                }
            }
            catch (Exception e1)
            {
                Telveren.Globals.Logger.LogException(e1);
            }
        }
        #endregion

        public override void Refresh()
        {
            base.Refresh();

            // Value is cleared first, so a null item or a property that resolves to null falls
            // through to the placeholder.
            this.Value = null;
            object value;
            if (this.ActiveItem != null)
            {
                if (this.DisplayProperty == null)
                {
                    this.Value = this.ActiveItem.ToString();
                }
                else
                {
                    value = ClassTools.Resolve(this.ActiveItem, this.DisplayProperty);
                    this.Value = (value != null) ? value.ToString() : null;
                }
            }

            List<String> l = null;
            if (this.Value != null)
            {
				var s = this.Value.ToString();
                // The text is wrapped to the label width and only the first line is shown.
                l = StringTools.Wrap(s, this.ValueLabel.Font, this.ValueLabel.Width);
            }
            if ((l != null) && (l.Count > 0))
            {
                this.ValueLabel.Text = l.First();
            }
            else
            {
                // An empty wrap result or a missing value shows the translated placeholder.
                this.ValueLabel.Text = Telveren.Globals.Translator._("nicht ausgewählt");
            }
        }
    }
}

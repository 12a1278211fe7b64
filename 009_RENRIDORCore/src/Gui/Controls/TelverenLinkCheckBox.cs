/*
 * Shows a label beside a checkbox at its right edge as one list item, bound to a property of
 * another object. The property is read and written by name through ClassTools. The checkbox starts
 * from that value, and each toggle writes the new state back, raises ValueChanged and passes the
 * value to the owning list's SelectedItemsValue. Enabled greys the label and disables the
 * checkbox, and restores the earlier label colour when the item is enabled again.
 */
using System.Drawing;

using System.Windows.Forms;
using Telveren.Gui;
using Telveren.Gui.Controls;
using Telveren.Tools;

namespace RENRIDOR.Core.Gui.Controls
{
    public class TelverenLinkCheckBox : TelverenListItem
    {
        /// <summary>
        /// Object whose property, named by PropertyName, holds the checkbox state; while it is
        /// null, Value reads as null and writes are ignored.
        /// </summary>
        public object Instance { get; set; }

        public TelverenLabel Label { get; set; }

        public TelverenCheckBox CheckBox { get; set; }

        public string Title { get; set; }

        public string PropertyName { get; set; }

        /// <summary>
        /// Label colour saved before greying so that enabling can restore it; it stays null until
        /// Enabled is first set.
        /// </summary>
        private Color? _foreColor = null;

        private bool _Enabled = true;

        #region TelverenLinkCheckBox(object instance, TelverenList owner, string propertyName, string title)
        public TelverenLinkCheckBox(object instance, TelverenList owner, string propertyName, string title) : 
            base(owner, null)
        {
            this.Instance = instance;
            this.PropertyName = propertyName;
            this.Title = title;
            this.Label = this.GenerateLabel(title, true, 16, null);
            this.CheckBox = this.GenerateCheckBox();
            // Value is unboxed to bool, so the bound property must yield a bool; a null Instance
            // or a value of another type throws here.
            this.Checked = (bool)this.Value;
            // The handler is attached after the starting state is set, so setting that state
            // neither writes back nor raises ValueChanged.
            this.CheckBox.StateChanged += new TelverenCheckBox.TelverenCheckBoxHandler(this.Changed);
            this.Label.Location = new Point(0, 3);
            // The label fills the width left of the checkbox and sits 3 pixels down, level with
            // it; a 240-wide item with a 40-wide checkbox gives a 200-wide label and a checkbox at
            // x 200.
            this.Label.Size = new Size(
                this.Width - this.CheckBox.Width,
                this.Label.LineHeight
            );
            this.CheckBox.Location = new Point((this.Width - this.CheckBox.Width), 3);
            this.Controls.Add(this.Label);
            this.Controls.Add(this.CheckBox);
            this.AutoFit();
        }
        #endregion

        #region bool Checked
        public bool Checked
        {
            get
            {
                return this.CheckBox.Checked;
            }
            set
            {
                this.CheckBox.Checked = value;
            }
        } 
        #endregion

        #region value

        public override object Value
        {
            get
            {
                if (this.Instance == null) return null;
                else return ClassTools.Resolve(this.Instance, PropertyName);
            }
            set
            {
                if (this.Instance != null)
                {
                    ClassTools.SetProperty(this.Instance, PropertyName, value);
                    if (this.ValueChanged != null)
                    {
                        this.ValueChanged(this, new System.EventArgs());
                    }
                }
            }
        }
        #endregion

        #region Changed(object sender, System.EventArgs e)

        /// <summary>
        /// Writes the checked state into the bound property, which raises ValueChanged, then
        /// forwards the value read back from it to the owner list and redraws.
        /// </summary>
        private void Changed(object sender, System.EventArgs e)
        {
            this.Value = this.Checked;
            this.Owner.SelectedItemsValue = this.Value;

           
            this.Refresh();
        }
        #endregion

        #region bool Enabled
        public bool Enabled
        {
            get { 
                return _Enabled;
            }
            set
            {
                // The first set records the label colour even when the state does not change.
                if (_foreColor == null)
                    _foreColor = this.Label.ForeColor;


                // Greying and IncrementContentId happen only on a real change, so disabling twice
                // does not overwrite the saved colour with gray; the checkbox state and Refresh
                // are applied on every set.
                if (value != _Enabled)
                {
                    this.IncrementContentId();
                    if (!value)
                    {
                        _foreColor = this.Label.ForeColor;
                        this.Label.ForeColor = Color.Gray;
                    }
                    else
                    {
                        this.Label.ForeColor = (Color)_foreColor;
                    }
                }
                _Enabled = value;
                this.CheckBox.Enabled = value;

                this.Refresh();
            }
        }
        #endregion

        /// <summary>
        /// Raised by the Value setter after the property is written, including writes from the
        /// checkbox handler; it is not raised while Instance is null.
        /// </summary>
        public System.EventHandler ValueChanged;
    }
}

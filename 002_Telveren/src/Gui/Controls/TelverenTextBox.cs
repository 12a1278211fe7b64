using System;
using System.Windows.Forms;

namespace Telveren.Gui.Controls
{
    /// <summary>
    /// Eingabefeld: ein eingebettetes TextBox, dessen Text und TextChanged das Steuerelement
    /// weitergibt.
    /// </summary>
    public class TelverenTextBox : TelverenControl
    {
        private readonly TextBox textBox = new TextBox();

        public TelverenTextBox()
        {
            textBox.Dock = DockStyle.Fill;
            textBox.BorderStyle = BorderStyle.FixedSingle;
            textBox.TextChanged += (s, e) => OnTextChanged(e);
            Controls.Add(textBox);
        }

        public string DisplayName { get; set; }
        public bool NullIfEmpty { get; set; }
        public string PropertyName { get; set; }

        public override string Text
        {
            get { return textBox == null ? base.Text : textBox.Text; }
            set
            {
                if (textBox == null)
                {
                    base.Text = value;
                }
                else
                {
                    textBox.Text = value;
                }
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            textBox.Font = Font;
        }
    }
}

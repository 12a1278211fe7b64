using Telveren.Gui.Controls;
using System.Drawing;

namespace RENRIDOR.Core.Gui.Controls
{
    public class TelverenListText : TelverenListItem
    {
        public TelverenLabel KeyLabel { get; set; }
        public TelverenLabel ValueLabel { get; set; }
        public TelverenImage Image { get; set; }

        public TelverenListText(TelverenList owner, string title, string text, 
                               System.EventHandler clickEvent = null, bool autoTranslate = true)
            : base(owner)
        {
            this.Image = new TelverenImage("linkArrow.png", "Resources");
            this.Image.AdaptImageSize();
            this.Image.Location = new Point(this.Width - this.Image.Width, 0);

            this.KeyLabel = GenerateLabel(title, autoTranslate);
            this.ValueLabel = GenerateLabel(text, autoTranslate);

            this.KeyLabel.Location = new Point(0, 0);
            this.KeyLabel.Height = this.Image.Height;
            this.KeyLabel.Width = 250;
            this.KeyLabel.VerticalAlign = TelverenTextVerticalAlign.Top;

            this.ValueLabel.Location = new Point(this.KeyLabel.Width, 0);
            this.ValueLabel.Size = new Size(this.Width - (this.KeyLabel.Width + this.Image.Width), this.Image.Height);
            this.ValueLabel.HorizontalAlign = TelverenHorizontalAlign.Right;
            this.ValueLabel.ForeColor = Color.FromArgb(7, 112, 176);

            this.Controls.Add(this.Image);
            this.Controls.Add(this.KeyLabel);
            this.Controls.Add(this.ValueLabel);

            AutoFit();
            this.Image.Click += clickEvent;
            this.ValueLabel.Click += clickEvent;
        }

        public string Title { get { return this.KeyLabel.Text; } set { this.KeyLabel.Text = value; } }
        public string Text  { get { return this.ValueLabel.Text; } set { this.ValueLabel.Text = value; } }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telveren.Gui.Controls
{
    /// <summary>
    /// Schaltfläche mit Hintergrundbild (ImagePath) und ausgerichtetem Text; solange sie gedrückt
    /// ist, wird sie abgedunkelt.
    /// </summary>
    public class TelverenButton : TelverenControl
    {
        private bool pressed;

        public TelverenButton()
        {
            AutoTranslate = true;
            AlignDivisor = 2;
            ButtonStyle = TelverenButtonStyle.Default;
            TextHAlign = TelverenHorizontalAlign.Center;
            TextVAlign = TelverenTextVerticalAlign.Middle;
        }

        protected override Size DefaultSize
        {
            get { return new Size(120, 44); }
        }

        public float AlignDivisor { get; set; }
        public TelverenButtonStyle ButtonStyle { get; set; }
        public TelverenHorizontalAlign TextHAlign { get; set; }
        public TelverenTextVerticalAlign TextVAlign { get; set; }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            pressed = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void PaintImage(Graphics g)
        {
            if (Image == null)
            {
                return;
            }
            if (ButtonStyle == TelverenButtonStyle.Icon || ButtonStyle == TelverenButtonStyle.SmallDarkIcon)
            {
                g.DrawImage(Image, (Width - Image.Width) / 2, (Height - Image.Height) / 2, Image.Width, Image.Height);
            }
            else
            {
                g.DrawImage(Image, ClientRectangle);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Image == null && BackgroundImage == null && !Border)
            {
                e.Graphics.DrawRectangle(Pens.Gray, 0, 0, Width - 1, Height - 1);
            }
            // Ohne Bild (ein fehlendes bleibt ein leerer Platzhalter) stünde der für das Bild gedachte
            // Text auf gleich hellem Grund; dann wird er in Schwarz oder Weiß geschrieben.
            Color color = ForeColor;
            if (Image == null && BackgroundImage == null && Math.Abs(ForeColor.GetBrightness() - BackColor.GetBrightness()) < 0.4f)
            {
                color = BackColor.GetBrightness() > 0.5f ? Color.Black : Color.White;
            }
            DrawText(e.Graphics, DisplayText, ClientRectangle, TextHAlign, TextVAlign, true, color);
            if (pressed)
            {
                using (SolidBrush shade = new SolidBrush(Color.FromArgb(60, Color.Black)))
                {
                    e.Graphics.FillRectangle(shade, ClientRectangle);
                }
            }
        }
    }

    public class TelverenButtonSmall : TelverenButton
    {
    }

    public class TelverenButtonSmallDark : TelverenButtonSmall
    {
        public TelverenButtonSmallDark()
        {
            BackColor = Color.FromArgb(64, 64, 64);
            ForeColor = Color.White;
        }
    }

    public class TelverenButtonMedium : TelverenButton
    {
        protected override Size DefaultSize
        {
            get { return new Size(200, 60); }
        }
    }

    public class TelverenButtonBig : TelverenButton
    {
        protected override Size DefaultSize
        {
            get { return new Size(250, 100); }
        }
    }
}

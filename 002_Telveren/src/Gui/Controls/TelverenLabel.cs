using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Telveren.Gui.Controls
{
    /// <summary>
    /// Textfeld mit horizontaler und vertikaler Ausrichtung und Zeilenumbruch.
    /// </summary>
    public class TelverenLabel : TelverenControl
    {
        public TelverenLabel()
        {
            HorizontalAlign = TelverenHorizontalAlign.Left;
            VerticalAlign = TelverenTextVerticalAlign.Top;
            AutoTranslate = true;
        }

        public TelverenHorizontalAlign HorizontalAlign { get; set; }
        public TelverenTextVerticalAlign VerticalAlign { get; set; }
        public bool WordWrap { get; set; }

        /// <summary>
        /// Höhe einer Textzeile in der aktuellen Schrift.
        /// </summary>
        public int LineHeight
        {
            get { return TextRenderer.MeasureText("Ag", Font).Height; }
        }

        /// <summary>
        /// Breite des Textes in der aktuellen Schrift.
        /// </summary>
        public int WidthToFont()
        {
            return TextRenderer.MeasureText(DisplayText ?? "", Font).Width;
        }

        /// <summary>
        /// Passt die Höhe an den umbrochenen Text bei der aktuellen Breite an.
        /// </summary>
        public void AdaptLabelSize()
        {
            Size s = TextRenderer.MeasureText(DisplayText ?? "", Font, new Size(Math.Max(1, Width), int.MaxValue), TextFormatFlags.WordBreak);
            Height = Math.Max(s.Height, LineHeight);
        }

        /// <summary>
        /// Bricht den Text mit Zeilenumbrüchen auf die Breite width um und passt die Größe an.
        /// </summary>
        public void ConvertCrLf(int width)
        {
            List<string> lines = new List<string>();
            foreach (string para in (Text ?? "").Replace("\r\n", "\n").Split('\n'))
            {
                StringBuilder line = new StringBuilder();
                foreach (string word in para.Split(' '))
                {
                    string probe = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && TextRenderer.MeasureText(Translate(probe, AutoTranslate), Font).Width > width)
                    {
                        lines.Add(line.ToString());
                        line.Clear().Append(word);
                    }
                    else
                    {
                        line.Clear().Append(probe);
                    }
                }
                lines.Add(line.ToString());
            }
            Text = string.Join("\r\n", lines.ToArray());
            Size = new Size(width, Math.Max(1, lines.Count) * LineHeight);
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            return TextRenderer.MeasureText(DisplayText ?? "", Font);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            ApplyAutoSize();
            Invalidate();
        }

        protected override void OnAutoSizeChanged(EventArgs e)
        {
            base.OnAutoSizeChanged(e);
            ApplyAutoSize();
        }

        private void ApplyAutoSize()
        {
            if (AutoSize)
            {
                Size = GetPreferredSize(Size.Empty);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawText(e.Graphics, DisplayText, ClientRectangle, HorizontalAlign, VerticalAlign, WordWrap || (Text ?? "").Contains("\n"));
        }
    }
}

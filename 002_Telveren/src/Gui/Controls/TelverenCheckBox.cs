using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telveren.Gui.Controls
{
    /// <summary>
    /// Ankreuzfeld; ein Tippen schaltet Checked um und meldet StateChanged.
    /// </summary>
    public class TelverenCheckBox : TelverenControl
    {
        public delegate void TelverenCheckBoxHandler(object sender, EventArgs e);

        public event TelverenCheckBoxHandler StateChanged;

        private bool isChecked;

        protected override Size DefaultSize
        {
            get { return new Size(40, 40); }
        }

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                Invalidate();
                if (StateChanged != null)
                {
                    StateChanged(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnClick(EventArgs e)
        {
            if (Enabled && !IgnoreClickEvent)
            {
                Checked = !Checked;
            }
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int size = Math.Min(Width, Height) - 8;
            Rectangle box = new Rectangle((Width - size) / 2, (Height - size) / 2, size, size);
            Color color = Enabled ? Color.FromArgb(7, 112, 176) : Color.Gray;
            using (Pen pen = new Pen(color, 2))
            {
                e.Graphics.FillRectangle(Brushes.White, box);
                e.Graphics.DrawRectangle(pen, box);
                if (Checked)
                {
                    pen.Width = 3;
                    e.Graphics.DrawLines(pen, new[] {
                        new Point(box.Left + size / 5, box.Top + size / 2),
                        new Point(box.Left + size * 2 / 5, box.Bottom - size / 5),
                        new Point(box.Right - size / 5, box.Top + size / 5) });
                }
            }
        }
    }
}

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using Telveren.Gui.Forms;

namespace Telveren.Gui.Controls
{
    /// <summary>
    /// Basisklasse aller Telveren-Steuerelemente: Hintergrund (Farbe, Verlauf, Bild), Rahmen,
    /// Transparenz und übersetzter Text.
    /// </summary>
    public class TelverenControl : Control
    {
        private Image image;
        private string imagePath;
        private bool transparent;
        private TelverenForm telverenForm;

        public TelverenControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw
                | ControlStyles.SupportsTransparentBackColor, true);
            Angle = 90;
            BorderColor = Color.Black;
            ControlAlign = TelverenHorizontalAlign.Left;
        }

        public int Angle { get; set; }
        public bool AutoTranslate { get; set; }
        public Color? BackColor2 { get; set; }
        public bool Border { get; set; }
        public Color BorderColor { get; set; }
        public float BorderWidth { get; set; }
        public TelverenHorizontalAlign ControlAlign { get; set; }
        public bool IgnoreClickEvent { get; set; }
        public object Maximum { get; set; }
        public object Minimum { get; set; }
        public virtual object PersistentObject { get; set; }
        public string StyleClass { get; set; }
        public string StyleId { get; set; }

        public new bool DoubleBuffered
        {
            get { return base.DoubleBuffered; }
            set { base.DoubleBuffered = value; }
        }

        public bool IsVisible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        public bool Transparent
        {
            get { return transparent; }
            set { transparent = value; Invalidate(); }
        }

        public Image Image
        {
            get { return image; }
            set { image = value; Invalidate(); }
        }

        /// <summary>
        /// Bildpfad, z.B. "Resources.Icons.x.png" oder "Resources\Icons\x.png". Ein fehlendes Bild
        /// bleibt leer.
        /// </summary>
        public string ImagePath
        {
            get { return imagePath; }
            set
            {
                imagePath = value;
                if (!string.IsNullOrEmpty(value))
                {
                    Image = LoadImage(value);
                }
            }
        }

        public TelverenForm TelverenForm
        {
            get { return telverenForm ?? FindForm() as TelverenForm; }
            set { telverenForm = value; }
        }

        /// <summary>
        /// Passt die Größe an die sichtbaren Kind-Steuerelemente an.
        /// </summary>
        public virtual void AutoFit()
        {
            Size fit = ChildBounds();
            if (fit != Size.Empty)
            {
                Size = fit;
            }
        }

        protected Size ChildBounds()
        {
            int right = 0, bottom = 0;
            foreach (Control c in Controls)
            {
                right = Math.Max(right, c.Right);
                bottom = Math.Max(bottom, c.Bottom);
            }
            return right == 0 && bottom == 0 ? Size.Empty : new Size(right, bottom);
        }

        /// <summary>
        /// Der angezeigte Text, bei AutoTranslate übersetzt.
        /// </summary>
        protected string DisplayText
        {
            get { return Translate(Text, AutoTranslate); }
        }

        internal static string Translate(string text, bool translate)
        {
            if (!translate || string.IsNullOrEmpty(text) || Globals.Translator == null)
            {
                return text;
            }
            try
            {
                return Globals.Translator._(text);
            }
            catch (Exception)
            {
                return text;
            }
        }

        /// <summary>
        /// Lädt ein Bild aus dem Ressourcen-Ordner (Environment.ResourcePath oder Programmordner);
        /// null, wenn es nicht vorhanden ist.
        /// </summary>
        internal static Image LoadImage(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            try
            {
                string file = path.Replace('\\', '/');
                int ext = file.LastIndexOf('.');
                if (!file.Contains("/") && ext > 0)
                {
                    file = file.Substring(0, ext).Replace('.', '/') + file.Substring(ext);
                }
                string root = Telveren.Environment.ResourcePath ?? AppDomain.CurrentDomain.BaseDirectory;
                foreach (string candidate in new[] { Path.Combine(root, file), Path.Combine(root, Path.GetFileName(file)) })
                {
                    if (File.Exists(candidate))
                    {
                        using (Image img = Image.FromFile(candidate))
                        {
                            return new Bitmap(img);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Unter Mono sperrt ein Dialog (ShowDialog) den Bildschirm darunter und gibt ihn wieder frei;
        /// dabei liest jedes Steuerelement darauf seine Werte neu (Refresh, das Listenzeilen
        /// überschreiben). Auf dem Gerät behalten sie, was ihr Bildschirm gesetzt hat (das Projekt
        /// in BtecDBForm); das Refresh des Bildschirms selbst bleibt. Neu gezeichnet wird trotzdem,
        /// so dass freigegebene Schaltflächen nicht grau bleiben.
        /// </summary>
        protected override void OnParentEnabledChanged(EventArgs e)
        {
            if (!(Parent is Form))
            {
                base.OnParentEnabledChanged(e);
            }
            else
            {
                Invalidate(true);
            }
        }

        protected override void OnClick(EventArgs e)
        {
            if (!IgnoreClickEvent)
            {
                base.OnClick(e);
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (Transparent || BackColor.A < 255)
            {
                if (Parent != null)
                {
                    GraphicsState state = e.Graphics.Save();
                    e.Graphics.TranslateTransform(-Left, -Top);
                    Rectangle r = new Rectangle(Left, Top, Width, Height);
                    using (PaintEventArgs pe = new PaintEventArgs(e.Graphics, r))
                    {
                        InvokePaintBackground(Parent, pe);
                    }
                    e.Graphics.Restore(state);
                }
            }
            else if (BackColor2.HasValue && Width > 0 && Height > 0)
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, BackColor, BackColor2.Value, Angle))
                {
                    e.Graphics.FillRectangle(brush, ClientRectangle);
                }
            }
            else
            {
                base.OnPaintBackground(e);
            }
            PaintImage(e.Graphics);
        }

        /// <summary>
        /// Zeichnet Image; Standard: auf die ganze Fläche gestreckt.
        /// </summary>
        protected virtual void PaintImage(Graphics g)
        {
            if (Image != null)
            {
                g.DrawImage(Image, ClientRectangle);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Border && BorderWidth > 0)
            {
                using (Pen pen = new Pen(BorderColor.IsEmpty ? Color.Black : BorderColor, BorderWidth))
                {
                    e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
                }
            }
        }

        /// <summary>
        /// Schreibt den Text in das Rechteck mit der gegebenen Ausrichtung.
        /// </summary>
        protected void DrawText(Graphics g, string text, Rectangle r, TelverenHorizontalAlign h, TelverenTextVerticalAlign v, bool wordWrap, Color? color = null)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            TextFormatFlags flags = TextFormatFlags.NoPrefix;
            flags |= h == TelverenHorizontalAlign.Center || h == TelverenHorizontalAlign.Stretch ? TextFormatFlags.HorizontalCenter
                : h == TelverenHorizontalAlign.Right ? TextFormatFlags.Right : TextFormatFlags.Left;
            flags |= v == TelverenTextVerticalAlign.Top ? TextFormatFlags.Top
                : v == TelverenTextVerticalAlign.Bottom ? TextFormatFlags.Bottom : TextFormatFlags.VerticalCenter;
            flags |= wordWrap ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine;
            TextRenderer.DrawText(g, text, Font, r, Enabled ? color ?? ForeColor : Color.Gray, flags);
        }
    }
}

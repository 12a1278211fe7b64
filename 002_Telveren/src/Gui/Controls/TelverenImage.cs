using System.Drawing;

namespace Telveren.Gui.Controls
{
    /// <summary>
    /// Bild; ohne Bilddatei bleibt die Fläche leer.
    /// </summary>
    public class TelverenImage : TelverenControl
    {
        public TelverenImage()
        {
        }

        /// <summary>
        /// Bild name aus dem Ressourcen-Namensraum ns, z.B. ("linkArrow.png", "Resources").
        /// </summary>
        public TelverenImage(string name, string ns)
        {
            ImagePath = string.IsNullOrEmpty(ns) ? name : ns + "." + name;
        }

        protected override Size DefaultSize
        {
            get { return new Size(40, 40); }
        }

        public bool PaintAsBackground { get; set; }

        public Image ScaledImage { get; set; }

        /// <summary>
        /// Übernimmt die Größe des Bildes (ohne Bild bleibt die Größe).
        /// </summary>
        public void AdaptImageSize()
        {
            if (Image != null)
            {
                Size = Image.Size;
            }
        }

        /// <summary>
        /// Skaliert das Bild auf die Größe des Steuerelements.
        /// </summary>
        public void ScaleImage()
        {
            if (Image != null && Width > 0 && Height > 0)
            {
                ScaledImage = new Bitmap(Image, Size);
                Invalidate();
            }
        }

        protected override void PaintImage(Graphics g)
        {
            Image img = ScaledImage ?? Image;
            if (img == null)
            {
                return;
            }
            if (PaintAsBackground || ScaledImage != null)
            {
                g.DrawImage(img, ClientRectangle);
            }
            else
            {
                g.DrawImage(img, new Rectangle(0, 0, img.Width, img.Height));
            }
        }
    }
}

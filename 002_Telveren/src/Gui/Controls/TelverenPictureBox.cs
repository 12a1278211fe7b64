using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Telveren.Gui.Controls
{
    /// <summary>
    /// Bildfeld mit Größenmodus und Transparenzfarbe.
    /// </summary>
    public class TelverenPictureBox : TelverenControl
    {
        public enum PictureSizeMode { Normal, Fill, Original, Shrink }

        public PictureSizeMode SizeMode { get; set; }
        public Color TransparentColor { get; set; }

        protected override void PaintImage(Graphics g)
        {
            if (Image == null)
            {
                return;
            }
            Rectangle r;
            switch (SizeMode)
            {
                case PictureSizeMode.Fill:
                    r = ClientRectangle;
                    break;
                case PictureSizeMode.Shrink:
                    float f = Math.Min(1f, Math.Min((float)Width / Image.Width, (float)Height / Image.Height));
                    int w = (int)(Image.Width * f), h = (int)(Image.Height * f);
                    r = new Rectangle((Width - w) / 2, (Height - h) / 2, w, h);
                    break;
                case PictureSizeMode.Normal:
                    r = new Rectangle((Width - Image.Width) / 2, (Height - Image.Height) / 2, Image.Width, Image.Height);
                    break;
                default:
                    r = new Rectangle(0, 0, Image.Width, Image.Height);
                    break;
            }
            using (ImageAttributes attr = new ImageAttributes())
            {
                if (Transparent && !TransparentColor.IsEmpty)
                {
                    attr.SetColorKey(TransparentColor, TransparentColor);
                }
                g.DrawImage(Image, r, 0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel, attr);
            }
        }
    }
}

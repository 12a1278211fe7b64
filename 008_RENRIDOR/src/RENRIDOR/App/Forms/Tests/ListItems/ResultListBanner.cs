/*
 * Builds a list header row. The banner image is sized to its picture and painted as background. A
 * transparent, left-aligned label of the same size sits on the image. Both go into a panel that is
 * fitted to its content.
 */
using System.Drawing;
using Telveren.Gui.Controls;

namespace RENRIDOR.App.Forms.Tests.ListItems
{
    class ResultListBanner : TelverenListItem
    {
        public ResultListBanner(TelverenList owner, TelverenImage bannerImage, string bannerLabel)
            : base(owner, bannerImage)
        {
            bannerImage.AdaptImageSize();
            bannerImage.PaintAsBackground = true;
            TelverenLabel label = GenerateLabel(bannerLabel, true, 16);
            label.Size = bannerImage.Size;
            label.ControlAlign = TelverenHorizontalAlign.Left;
            label.HorizontalAlign = TelverenHorizontalAlign.Left;
            label.Transparent = true;

            TelverenPanel bpanel = new TelverenPanel();
            label.Location = new Point(0, 0);
            bannerImage.Location = new Point(0, 0);
            bannerImage.Controls.Add(label);
            bpanel.Controls.Add(bannerImage);
            bpanel.AutoFit();

            // AutoFit runs first, so the row takes the height of the fitted panel and spans the
            // full width of the owner list.
            this.Height = bpanel.Height;
            this.Width = owner.Width;
            this.Location = new Point(0, 0);
            this.Controls.Add(bpanel);
        }
    }
}

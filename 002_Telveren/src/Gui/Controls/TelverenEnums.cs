namespace Telveren.Gui.Controls
{
    public enum TelverenHorizontalAlign { Default, Left, Center, Right, Stretch, None }

    public enum TelverenTextVerticalAlign { Top, Middle, Center, Bottom }

    public enum TelverenButtonStyle
    {
        Default, Normal, Standard, Image, ImageAndText, TextWithIcon, Icon, Scale, Back, Left,
        White, SecondaryStyle, DarkBlue, XP, Cancel, Accept, SmallDarkIcon, SmallDark, CancelDark,
        DarkImage, Dark, SlideLeft
    }
}

namespace Telveren.Gui.Controls
{
    /// <summary>
    /// Container mit Hintergrundbild (ImagePath, gestreckt).
    /// </summary>
    public class TelverenPanel : TelverenControl
    {
        public bool ReadOnly { get; set; }
    }
}

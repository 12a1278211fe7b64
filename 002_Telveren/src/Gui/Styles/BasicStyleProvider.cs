namespace Telveren.Gui.Styles
{
    /// <summary>
    /// Standard-Stil: die Steuerelemente schreiben in FontName, sofern gesetzt.
    /// </summary>
    public class BasicStyleProvider : IStyleProvider
    {
        public string FontName { get; set; }
        public string OEM { get; set; }

        public BasicStyleProvider()
        {
            FontName = null;
            OEM = "";
        }
    }
}

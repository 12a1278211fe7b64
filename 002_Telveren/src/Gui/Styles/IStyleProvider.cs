namespace Telveren.Gui.Styles
{
    /// <summary>
    /// Liefert die Stilvorgaben (Schriftart, OEM-Kennung) für die Telveren-Steuerelemente.
    /// </summary>
    public interface IStyleProvider
    {
        string FontName { get; set; }
        string OEM { get; set; }
    }
}

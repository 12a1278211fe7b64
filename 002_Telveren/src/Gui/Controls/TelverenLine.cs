namespace Telveren.Gui.Controls
{
    /// <summary>
    /// Linie bzw. Balken in der Hintergrundfarbe (z.B. Fortschrittsbalken über seine Breite).
    /// </summary>
    public class TelverenLine : TelverenControl
    {
    }
}

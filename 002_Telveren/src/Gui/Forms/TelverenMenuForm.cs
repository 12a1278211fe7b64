namespace Telveren.Gui.Forms
{
    /// <summary>
    /// Base of the menu and edit screens: a TelverenForm whose footer holds the screen's buttons
    /// and which opens further screens by ident (SwitchTo).
    /// </summary>
    public class TelverenMenuForm : TelverenForm
    {
        public TelverenMenuForm()
        {
        }
    }
}

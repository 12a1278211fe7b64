namespace Telveren.Gui.Forms.Popup
{
    /// <summary>
    /// The popup offering to stop a running test; HandleException closes it.
    /// </summary>
    public static class StopTestPopup
    {
        public static void close()
        {
            PopupForm.CloseAll("StopTest");
        }
    }
}

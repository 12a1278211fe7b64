using System.Threading;

namespace Telveren.Gui.Forms.Popup
{
    /// <summary>
    /// "Bitte warten" box shown by Globals.ShowWait; ShowPopup(null) closes it.
    /// </summary>
    public static class WaitPopup
    {
        private static readonly WaitPopupWindow window = new WaitPopupWindow("WaitPopup");

        public static Thread AsyncPopupThread
        {
            get { return window.AsyncPopupThread; }
        }

        public static void ShowPopup(string msg)
        {
            if (msg == null)
                ClosePopup();
            else
                window.ShowPopup(msg);
        }

        public static void ClosePopup()
        {
            window.ClosePopup();
        }
    }
}

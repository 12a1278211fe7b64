using System.Threading;

namespace Telveren.Gui.Forms.Popup
{
    /// <summary>
    /// Wait box with a cancel button (Globals.ShowWaitCancel). closed turns true once the box is
    /// gone, by cancel or by ClosePopup; work loops poll it to stop.
    /// </summary>
    public static class WaitPopupCancel
    {
        private static readonly WaitPopupWindow window = CreateWindow();

        private static WaitPopupWindow CreateWindow()
        {
            WaitPopupWindow w = new WaitPopupWindow("WaitPopupCancel", "Abbrechen");
            w.Closed += answer => closed = true;
            return w;
        }

        private static volatile bool _closed = true;
        public static bool closed
        {
            get { return _closed; }
            set { _closed = value; }
        }

        public static Thread AsyncPopupThread
        {
            get { return window.AsyncPopupThread; }
        }

        public static void ShowPopup(string msg)
        {
            closed = false;
            window.ShowPopup(msg);
        }

        public static void ClosePopup()
        {
            window.ClosePopup();
        }
    }
}

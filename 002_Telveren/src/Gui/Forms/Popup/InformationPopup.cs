using System;

namespace Telveren.Gui.Forms.Popup
{
    /// <summary>
    /// Message box with an OK button over the current screen. Show, ShowError and ShowSave wait
    /// until it is confirmed; ShowInformationAsync returns at once and ClosePopup closes it.
    /// </summary>
    public static class InformationPopup
    {
        private const string Kind = "Information";

        public static void Show(string message)
        {
            Show(Globals.Translator._("Information"), message);
        }

        public static void Show(string title, string message)
        {
            PopupForm.ShowModal(Kind, title, message, "OK");
        }

        /// <summary>
        /// Shown over owner; modal waits for OK, otherwise the call returns at once.
        /// </summary>
        public static void Show(string title, string message, TelverenForm owner, bool modal, bool asynchronous)
        {
            if (modal && !asynchronous)
                Show(title, message);
            else
                PopupForm.ShowModeless(Kind, title, message, "OK");
        }

        /// <summary>
        /// An exception shows its message, anything else its text.
        /// </summary>
        public static void ShowError(object message)
        {
            Exception ex = message as Exception;
            Show(Globals.Translator._("Fehler"), ex != null ? ex.Message : (message == null ? "" : message.ToString()));
        }

        public static void ShowSave(string title, object message)
        {
            Show(title, message == null ? "" : message.ToString());
        }

        public static void ShowInformationAsync(object title, object message)
        {
            PopupForm.ShowModeless(Kind, title == null ? "" : title.ToString(), message == null ? "" : message.ToString(), "OK");
        }

        public static void ClosePopup()
        {
            PopupForm.CloseAll(Kind);
        }
    }
}

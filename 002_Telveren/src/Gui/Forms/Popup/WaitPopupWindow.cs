using System;
using System.Threading;
using System.Windows.Forms;

namespace Telveren.Gui.Forms.Popup
{
    /// <summary>
    /// A wait popup on a thread of its own (AsyncPopupThread), so it stays drawn while the screen's
    /// thread works. Showing it again changes the message of the open one.
    /// </summary>
    internal class WaitPopupWindow
    {
        private readonly string kind;
        private readonly string[] buttonTexts;
        private readonly object syncObject = new object();
        private volatile PopupForm popup;

        internal WaitPopupWindow(string kind, params string[] buttonTexts)
        {
            this.kind = kind;
            this.buttonTexts = buttonTexts;
        }

        internal Thread AsyncPopupThread { get; private set; }

        /// <summary>
        /// Raised on the popup's thread when the popup closes, with the pressed button (-1 when
        /// it was closed by ClosePopup).
        /// </summary>
        internal event Action<int> Closed;

        internal void ShowPopup(string msg)
        {
            lock (syncObject)
            {
                if (popup != null)
                {
                    PopupForm open = popup;
                    try
                    {
                        open.BeginInvoke((Action)(() => open.SetMessage(msg)));
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    return;
                }

                ManualResetEvent ready = new ManualResetEvent(false);
                AsyncPopupThread = new Thread(() =>
                {
                    PopupForm form = null;
                    try
                    {
                        form = new PopupForm(kind, null, msg, buttonTexts);
                        form.TopMost = true;
                        form.Load += (sender, e) => ready.Set();
                        popup = form;
                        Application.Run(form);
                    }
                    catch (Exception ex)
                    {
                        Globals.Logger.LogException(ex);
                    }
                    finally
                    {
                        ready.Set();
                        lock (syncObject)
                        {
                            if (popup == form)
                                popup = null;
                        }
                        Action<int> closed = Closed;
                        if (closed != null)
                            closed(form == null ? -1 : form.Answer);
                        if (form != null)
                            form.Dispose();
                    }
                }) { Name = kind, IsBackground = true };
                AsyncPopupThread.Start();
                ready.WaitOne(5000);
            }
        }

        internal void ClosePopup()
        {
            PopupForm open;
            lock (syncObject)
            {
                open = popup;
            }
            if (open == null)
                return;
            try
            {
                open.BeginInvoke((Action)open.Close);
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}

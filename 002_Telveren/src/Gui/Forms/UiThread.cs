using System;
using System.Windows.Forms;

namespace Telveren.Gui.Forms
{
    /// <summary>
    /// Runs dialog code on the thread of the shown screen (TelverenForm.Current), so popups and
    /// the keyboard can be opened from worker threads. The caller waits for the result.
    /// </summary>
    internal static class UiThread
    {
        internal static T Run<T>(Func<T> function)
        {
            Control owner = TelverenForm.Current;
            if (owner != null && !owner.IsDisposed && owner.IsHandleCreated && owner.InvokeRequired)
            {
                return (T)owner.Invoke(function);
            }
            return function();
        }

        internal static void Run(Action action)
        {
            Run<object>(() => { action(); return null; });
        }

        /// <summary>
        /// The shown screen as the owner of a dialog, or null when there is none.
        /// </summary>
        internal static Form Owner
        {
            get
            {
                TelverenForm current = TelverenForm.Current;
                return current != null && !current.IsDisposed && current.Visible ? current : null;
            }
        }
    }
}

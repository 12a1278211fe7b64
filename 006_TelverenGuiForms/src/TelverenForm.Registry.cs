using System.Collections.Generic;

namespace Telveren.Gui.Forms
{
    public partial class TelverenForm
    {
        /// <summary>
        /// The screens by ident; a LazyForm enters itself here when it is created and makes its
        /// form on first use.
        /// </summary>
        public static Dictionary<string, LazyForm> RegisteredForms { get; set; } = new Dictionary<string, LazyForm>();

        /// <summary>
        /// Set while the cloud connection transfers data.
        /// </summary>
        public static bool cloudActive { get; set; }

        public static bool DEBUG_AUTOMATIC_TEST_ST_PLUS { get; set; }

        /// <summary>
        /// Shows the screen registered under ident (created on first use). With pushMe this form
        /// goes on the stack, so Pop comes back to it; refershUI repaints the screen after the
        /// switch.
        /// </summary>
        public TelverenForm SwitchTo(string ident, bool pushMe = true, bool refershUI = false)
        {
            TelverenForm form = SwitchForm(RegisteredForms[ident].Form, pushMe);
            if (refershUI && form != null)
            {
                form.Refresh();
            }
            return form;
        }
    }
}

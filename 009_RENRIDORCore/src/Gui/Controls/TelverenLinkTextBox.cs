/*
 * A list item that edits one property of an object with an on-screen keyboard form. A click opens
 * the form with the current value and the stored Dictionary. A returned value is written back
 * through ClassTools.SetProperty, and the item then refreshes.
 */
using System;
using System.Collections;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms.Input;
using Telveren.Tools;
using Telveren;

namespace RENRIDOR.Core.Gui.Controls {
    [Obsolete]
    public class TelverenLinkTextBox : TelverenLinkItem {
        public IEnumerable Dictionary { get; set; }

		public TelverenLinkTextBox(object instance, TelverenList owner, string propertyName, string title,
			IEnumerable dictionary = null)
            : base(instance, owner, propertyName, title, true) {

            Dictionary = dictionary;
            // Dictionary is set before Refresh so that it is already in place when the item first
            // draws.
            Refresh();
		}

        protected override void ItemClick() {
			try {
				KeyboardForm.GetValue<string>(delegate(string value) {
                    // A null result leaves the property unchanged and skips the refresh.
                    if (value != null) {
                        ClassTools.SetProperty(Instance, PropertyName, value);
						Refresh();
					}

                }, Title, Value == null ? null : Value.ToString(), null, null, Dictionary, true, false, false, null, false, null, null, false, true, true);
			}
			catch (Exception e) {
				// Exceptions from opening the form are logged and not rethrown, so a click never
				// passes an exception up to the list.
				Globals.Logger.LogException(e);
			}
		}
	}
}

/*
 * Shows the first page of a three-page setup sequence. The constructor fills the designer-built
 * list with device data from the shared SetupObject, the GUI and firmware versions, and support
 * contact details, grouped under two light-gray heading rows. The values are read only once, when
 * the form is built. The Weiter button, wired in InitializeComponent, moves on to the next page.
 */
namespace RENRIDOR.App.Forms.Setup {
    using RENRIDOR.Core;
    using RENRIDOR.Core.Application;
    using System;
    using System.Drawing;
    using Telveren;
    using Telveren.Core;
    using Telveren.Gui;
    using Telveren.Gui.Forms;
    using Telveren.Gui.Controls;
    using Telveren.Core.Base.Helper;
    using RENRIDOR.Core.Base;
    using System.Globalization;
    using RENRIDOR.Core.Application.Procedure;


    public partial class SetupForm1 : TelverenMenuForm {
        private readonly SetupObject SetupObject = SetupObject.Instance;
        public SetupForm1() {
            InitializeComponent();

            // Clears the list first so that only the rows added below are shown, whatever the list
            // held after InitializeComponent.
            this.telverenList.Clear();
            this.telverenList.AddGridLabels(Color.LightGray, "Geräteinformationen", "");
            this.telverenList.AddGridLabels("Name: ", SetupObject.Name);
            this.telverenList.AddSpacer(true);
            this.telverenList.AddGridLabels("Typ: ", SetupObject.Typ);
            this.telverenList.AddSpacer(true);
            this.telverenList.AddGridLabels("Teilenummer:", SetupObject.Teilenummer);
            this.telverenList.AddSpacer(true);
            this.telverenList.AddGridLabels("GUI-Version:", Globals.Version.ToString());
            this.telverenList.AddSpacer(true);
            // Formats with the invariant culture so the version text stays the same under any UI
            // culture, such as the German one used for the labels.
            this.telverenList.AddGridLabels("Firmware-Version:", Procedure.FirmwareVersion.ToString(CultureInfo.InvariantCulture));
            this.telverenList.AddSpacer(true);
            this.telverenList.AddGridLabels(Color.LightGray, "Supportinformationen", "");
            this.telverenList.AddSpacer(true);
            this.telverenList.AddGridLabels("Telefonnummer:", this.SetupObject.Telefonnummer);
            this.telverenList.AddSpacer(true);
            this.telverenList.AddGridLabels("Fax:", this.SetupObject.Fax);
            this.telverenList.AddSpacer(true);
            this.telverenList.AddGridLabels("E-Mail:", this.SetupObject.Email);
            this.telverenList.AddSpacer(true);
            this.telverenList.AddGridLabels("Internet:", this.SetupObject.Internet);
            this.telverenList.AddSpacer(true);
        }

        private void closeTelverenButton_Click(object sender, EventArgs e) {
            this.Close();
        }

        public override void OnSwitchTo() {
            base.OnSwitchTo();
        }

        public override void OnLeaveFrom() {
            base.OnLeaveFrom();
        }

        private void nextButton_Click(object sender, EventArgs e) {
            // Switches to the form named Setup2, the second page after this one's "Seite 1 von 3".
            this.SwitchTo("Setup2", true, false);
        }

    }
}

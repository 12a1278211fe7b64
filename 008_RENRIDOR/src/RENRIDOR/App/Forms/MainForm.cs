using System;
using System.Drawing;
using System.Windows.Forms;
using RENRIDOR.App.Forms.Input;
using RENRIDOR.App.Forms.Login;
using RENRIDOR.App.Forms.Settings;
using RENRIDOR.App.Forms.Settings.Database;
using RENRIDOR.App.Forms.Settings.Enduser;
using RENRIDOR.App.Forms.Settings.UserManagement;
using RENRIDOR.App.Forms.Settings.Expert;
using RENRIDOR.App.Forms.Settings.Expert.Update;
using RENRIDOR.App.Forms.Settings.Sys;
using RENRIDOR.App.Forms.Settings.Sys.Network;
using RENRIDOR.App.Forms.Setup;
using RENRIDOR.App.Forms.Tests;
using RENRIDOR.Core.Application;
using Telveren;
using Telveren.Gui.Forms;

namespace RENRIDOR.App.Forms {
    /// <summary>
    /// Hauptfenster des Programms (Application.Run). Meldet alle Bildschirme unter der Kennung an,
    /// mit der ihre Aufrufer sie öffnen (SwitchTo / RegisteredForms), und zeigt nach dem Start den
    /// ersten Bildschirm: die Inbetriebnahme, solange das Gerät nicht eingerichtet ist, sonst die Anmeldung.
    /// </summary>
    public class MainForm : TelverenForm {
        public MainForm() {
            this.Name = "MainForm";
            this.Ident = "Main";
            this.Text = "RENRIDOR";
            // Vollbild des Geräts: jeder Bildschirm übernimmt beim Umschalten diese Position.
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(0, 0);
            RegisterForms();
        }

        /// <summary>
        /// Die Bildschirme werden erst beim ersten Aufruf erzeugt (LazyForm).
        /// Kennungen, die zwei Bildschirme im Designer tragen, gehen an den, den die Aufrufer meinen:
        /// "Login" = Anmeldung (SetupForm1 als "Setup1", es führt weiter zu "Setup2"),
        /// "EditUser" = Benutzer bearbeiten (BtecSettings als "BtecSettings", wie cloudAccess es öffnet),
        /// "Updater" = Software-Installation (MAEV1Updater als "MAEV1Updater").
        /// BtecDBForm, SelectBtecProject und SelectBtecCustomer ("SelectDB") werden von ihren Aufrufern
        /// selbst erzeugt und modal gezeigt; sie werden nicht angemeldet.
        /// </summary>
        public static void RegisterForms() {
            new LazyForm(typeof(LoginForm), "Login");
            new LazyForm(typeof(MainMenu), "MainMenu");
            new LazyForm(typeof(SetupForm1), "Setup1");
            new LazyForm(typeof(SetupForm2), "Setup2");
            new LazyForm(typeof(SettingsMenu), "SettingsMenu");
            new LazyForm(typeof(ExpertSettingsMenu), "ExpertSettingsMenu");
            new LazyForm(typeof(ManageDatabase), "Manage Database");
            new LazyForm(typeof(SystemDataForm), "SystemData");
            new LazyForm(typeof(UserManagementMenuForm), "UserManagementMenu");
            new LazyForm(typeof(EditUserForm), "EditUser");

            new LazyForm(typeof(EditTestBitMaskForm), "EditTestBitMaskForm");
            new LazyForm(typeof(EditEVFailureTestBitMaskForm), "EditEVFailureTestBitMaskForm");
            new LazyForm(typeof(ThresholdForm), "ThresholdForm");

            new LazyForm(typeof(Tests.Auto.AutoTestForm), "Auto test");
            new LazyForm(typeof(EditCustomerForm), "Edit customer");
            new LazyForm(typeof(EditDeviceForm), "Edit device");
            new LazyForm(typeof(EditDeviceQuestionsForm), "EditDeviceQuestionsForm");
            new LazyForm(typeof(EditQuestionsForm), "Edit questions");
            new LazyForm(typeof(EditSmartMenueDeviceForm), "EditSmartMenueDeviceForm");
            new LazyForm(typeof(DeviceDataForm), "DeviceDataForm");
            new LazyForm(typeof(SelectDeviceForm), "SelectDevice");
            new LazyForm(typeof(Tests.ViewTest.ViewTestForm), "ViewTestForm");
            new LazyForm(typeof(ProcedurePreviewForm), "ProcedurePreviewForm");
            new LazyForm(typeof(ProcedureForm), "ProcedureForm");
            new LazyForm(typeof(ProcedureResultForm), "ProcedureResult");
            new LazyForm(typeof(TestCompletedForm), "Test completed");
            new LazyForm(typeof(VDEMenu), "VDEMenu");
            new LazyForm(typeof(Tests.EV.EVMenuForm), "EVMenu");

            new LazyForm(typeof(BluetoothForm), "Bluetooth");
            new LazyForm(typeof(BtecSettings), "BtecSettings");
            new LazyForm(typeof(BtecInfoForm), "BtecInfoForm");
            new LazyForm(typeof(BrightnessForm), "Brightness");
            new LazyForm(typeof(HelpForm), "Help");
            new LazyForm(typeof(LanIPv4Info), "LanIPv4Info");
            new LazyForm(typeof(WlanIPv4Info), "WlanIPv4Info");
            new LazyForm(typeof(LogForm), "LogForm");
            new LazyForm(typeof(BoardTester), "BoardTester");
            new LazyForm(typeof(MAEV1Updater), "MAEV1Updater");
            new LazyForm(typeof(SoftwareUpdater), "Updater");
            new LazyForm(typeof(WebUpdate), "WebUpdate");
            new LazyForm(typeof(USBUpdate), "USBUpdate");
            new LazyForm(typeof(EmptyForm), "Empty");
        }

        /// <summary>
        /// Sobald das Hauptfenster steht, wird der Startbildschirm geschlossen und der erste
        /// Bildschirm gezeigt.
        /// </summary>
        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            try {
                string first = SetupObject.Instance.Configured() ? "Login" : "Setup1";
                SwitchTo(first, false, false);
            } catch (Exception ex) {
                Globals.HandleException(ex, false);
            } finally {
                if (Program.Splash != null) {
                    Program.Splash.Close();
                    Program.Splash = null;
                }
            }
        }
    }
}

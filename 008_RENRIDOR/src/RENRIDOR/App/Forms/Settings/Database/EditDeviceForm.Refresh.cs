/*
 * Builds the device editing form's list of input rows and decides which action buttons it shows.
 * RefreshList empties a main list and an optional list, then maps each device property into one of
 * them. A property goes to the main list when its own settings switch is true or ShowAllOptions is
 * set; otherwise it goes to the optional list and ShowOptionalButton is set. RefreshButtons reads
 * ShowAllOptions and ShowOptionalButton to label and show the expand/collapse button, so its
 * result reflects the most recent RefreshList pass. Refresh rebuilds the list before repainting,
 * and smart-menu template devices get a different set of visible buttons.
 */
using RENRIDOR.Core.Model.App;
using System;
using System.Collections.Generic;
using System.Linq;
using Telveren;
using Telveren.Core;
using Telveren.Core.Data;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Validation;
using Telveren.Gui.Validation.Rules;
using RENRIDOR.App.Forms.New.Plugin;
using RENRIDOR.Core;
using RENRIDOR.Core.Application;
using RENRIDOR.Core.Gui.Controls;
using RENRIDOR.Core.Gui.Masks;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.Test.Line;
using RENRIDOR.Core.Model.UserDB;
using System.Windows.Forms;
namespace RENRIDOR.App.Forms.Settings.Database {
    public partial class EditDeviceForm : TelverenMenuForm{
        /// <summary>
        /// Runs as two independent try blocks, so a failure while setting the test buttons still
        /// lets the expand/collapse button be set.
        /// </summary>
        public void RefreshButtons() {
            try {
                // Only roles with the threshold settings right see the view-test and test-run
                // buttons at all.
                if (User.ActiveUser.Role.AccessThresholdSettings) {
                    // A null Device hides the button. Otherwise the view-test mode's MaxLevel must
                    // exceed 1: a MaxLevel of 1 hides it and 2 shows it.
                    this.editViewTestButton.Visible = Device != null && Device.ViewTestMode.MaxLevel > 1;
                    this.testRunButton.Visible = Device != null && Device.TestRun != null;
                }
                else {
                    this.editViewTestButton.Visible = false;
                    this.testRunButton.Visible = false;
                }
            }
            catch (Exception exception) {
                // On any failure the error is logged and both buttons are hidden. The inner try
                // stops an exception from the logging or hiding step from leaving this method.
                try {
                    Globals.Logger.LogException(exception);
                    this.editViewTestButton.Visible = false;
                    this.testRunButton.Visible = false;
                }
                catch (Exception innerException) {
                    Globals.Logger.LogException(innerException);
                }
            }
            try {
                // ShowAllOptions means every row is already in the main list, so the button offers
                // to collapse ("Reduzieren"). Otherwise it offers to expand only when RefreshList
                // routed at least one row to the optional list.
                if (this.ShowAllOptions) {
                    this.optionalDeviceRowsButton.Text = Globals.Translator._("Reduzieren");
                    this.optionalDeviceRowsButton.Visible = true;
                } else {
                    if (this.ShowOptionalButton) {
                        this.optionalDeviceRowsButton.Text = Globals.Translator._("Erweitern");
                        this.optionalDeviceRowsButton.Visible = true;
                    } else {
                        this.optionalDeviceRowsButton.Visible = false;
                    }
                }
                // The setup switch overrides the choice above: unless dynamic device rows are
                // explicitly allowed, the button stays hidden whatever ShowAllOptions or
                // ShowOptionalButton say.
                if (SetupObject.Instance.AllowDynamicDeviceRows != true) { 
                    optionalDeviceRowsButton.Visible = false;
                }
                // Forces the button to repaint right away with its new text and visibility.
                this.optionalDeviceRowsButton.Refresh();
            }
            catch (Exception exception) {
                Globals.Logger.LogException(exception);
            }

        }

        /// <summary>
        /// Every Refresh call discards all rows and maps them again, attaching ValueChanged
        /// handlers to the newly created controls, before the base class repaints.
        /// </summary>
        public override void Refresh() {
            this.RefreshList();
            base.Refresh();
        }
        public void RefreshList() {
            #region Configurable properties

            try {
                // Reset first so the flag ends up true only if a row is routed to the optional
                // list in this pass.
                this.ShowOptionalButton = false;
                // Both lists are cleared before mapping; without this, each refresh would append a
                // second copy of every row.
                this.telverenList.Clear();
                this.OptionalDeviceSettingsList.Clear();
                this.OptionalDeviceSettingsList.AddTopSpacer(true);
                this.telverenList.AddTopSpacer(true);

                #region Code
                // Template devices get no code row. CodeTextBox then is not reassigned and keeps
                // whatever it held before, which is still the row selected further down.
                if (isSmartMenuTemplateDevice == false) {
                    this.CodeTextBox = this.telverenList.MapTextBox("Geraete_ID", "Ident-Nr.", null, true);
                    this.CodeTextBox.ValueChanged += CodeTextBox_ValueChanged;
                }
                #endregion
                #region Name
                // The existing device names are passed as the row's value list.
                this.NameTextBox = this.telverenList.MapTextBox("Geraete_Bezeichnung", "Bezeichnung", Device.Names);
                this.NameTextBox.ValueChanged += NameTextBox_ValueChanged;
                #endregion
                #region Hersteller
                // Every configurable row follows this pattern. Convert.ToBoolean turns a null
                // setting into false, and a string that is neither "True" nor "False" throws,
                // which ends the whole build in the outer catch. Example: DeviceShowManufacturer
                // false and ShowAllOptions false puts the manufacturer row in the optional list
                // and sets ShowOptionalButton.
                if (Convert.ToBoolean(Config.GetSettingsValue("DeviceShowManufacturer")) || ShowAllOptions) {
                    // Manufacturer names are sorted alphabetically before being offered as values.
                    this.ManufacturersTextBox = this.telverenList.MapTextBox("Geraete_Hersteller", "Hersteller", RENRIDOR.Core.Model.Manufacturer.Names.OrderBy(m => m).ToList());
                    this.ManufacturersTextBox.ValueChanged += ManufacturersTextBox_ValueChanged;
                } else {
                    this.ManufacturersTextBox = this.OptionalDeviceSettingsList.MapTextBox("Geraete_Hersteller", "Hersteller", RENRIDOR.Core.Model.Manufacturer.Names.OrderBy(m => m).ToList());
                    this.ManufacturersTextBox.ValueChanged += ManufacturersTextBox_ValueChanged;
                    this.ShowOptionalButton = true;
                }
                #endregion
                #region Serial Number
                if (Convert.ToBoolean(Config.GetSettingsValue("DeviceShowSerialNumber")) || ShowAllOptions) {
                    this.SerialNumberTextBox = this.telverenList.MapTextBox("Geraete_SN", "Serien-Nr.");
                } else {
                    this.SerialNumberTextBox = this.OptionalDeviceSettingsList.MapTextBox("Geraete_SN", "Serien-Nr.");
                    this.ShowOptionalButton = true;
                }
                #endregion
                #region Device Type
                if (Convert.ToBoolean(Config.GetSettingsValue("DeviceShowType")) || ShowAllOptions) {
                    this.DeviceTypeTextBox = this.telverenList.MapTextBox("Geraete_Typ", "Typ");
                } else {
                    this.DeviceTypeTextBox = this.OptionalDeviceSettingsList.MapTextBox("Geraete_Typ", "Typ");
                    this.ShowOptionalButton = true;
                }
                #endregion
                #region Device Model
                if (Convert.ToBoolean(Config.GetSettingsValue("DeviceShowModel")) || ShowAllOptions) {
                    this.DeviceModelTextBox = this.telverenList.MapTextBox("Geraete_Modell", "Modell");
                } else {
                    this.DeviceModelTextBox = this.OptionalDeviceSettingsList.MapTextBox("Geraete_Modell", "Modell");
                    this.ShowOptionalButton = true;
                }

                #endregion
                #region Department
                if (Convert.ToBoolean(Config.GetSettingsValue("DeviceShowDepartment")) || ShowAllOptions) {
                    // Department names come from the device's customer. When either the device or
                    // its customer is null, the row gets no value list.
                    this.DepartmentsTextBox = this.telverenList.MapTextBox("Geraete_Abteilung", "Abteilung", Device != null && (Customer) Device.Customer != null ? Device.Customer.DepartmentNames : null);
                } else {
                    this.DepartmentsTextBox = this.OptionalDeviceSettingsList.MapTextBox("Geraete_Abteilung", "Abteilung", Device != null && (Customer) Device.Customer != null ? Device.Customer.DepartmentNames : null);
                    this.ShowOptionalButton = true;
                }
                #endregion
                #region DIN-Library
                // Rule set, protection class and test run have no settings switch and always go to
                // the main list.
                this.RuleSetItem = this.telverenList.MapComboBox<RuleSet>("RuleSet", "Prüfung nach", RuleSet.All, false, true);
                this.RuleSetItem.ValueChanged += this.RuleSetChanged;
                #endregion
                #region Protection Class
                this.ProtectionClassItem = this.telverenList.MapComboBox<ProtectionClass>("ProtectionClass", "Schutzklasse", ProtectionClass.All, false, true);
                this.ProtectionClassItem.ValueChanged += this.ProtectionClassChanged;
                #endregion
                #region Test Run
                // The test-run combo box starts with an empty choice list here.
                this.TestRunItem = this.telverenList.MapComboBox<TestRun>("TestRun", "Prüfablauf", new List<TestRun>(), false, false);
                this.TestRunItem.ValueChanged += this.TestRunChanged;
                #endregion
                #region Threshold
                if (Convert.ToBoolean(Config.GetSettingsValue("DeviceShowThreshold")) || ShowAllOptions) {
                    // Threshold is a clickable text row built directly rather than through a
                    // mapping call. Clicking it runs thresholdLabel_Click, and it must be added to
                    // its list explicitly.
                    this.Threshold = new RENRIDOR.Core.Gui.Controls.TelverenListText(this.telverenList, "Grenzwerte", "", new EventHandler(this.thresholdLabel_Click), true);
                    this.telverenList.AddItem(this.Threshold, false);
                } else {
                    this.Threshold = new RENRIDOR.Core.Gui.Controls.TelverenListText(this.OptionalDeviceSettingsList, "Grenzwerte", "", new EventHandler(this.thresholdLabel_Click), true);
                    this.OptionalDeviceSettingsList.AddItem(this.Threshold, false);
                    this.ShowOptionalButton = true;
                }
                #endregion
                #region Sichtpruefung
                if (Convert.ToBoolean(Config.GetSettingsValue("DeviceShowViewtestMode")) || ShowAllOptions) {
                    this.ViewTestItem = this.telverenList.MapComboBox<ViewTestMode>("ViewTestMode", "Sichtprüfung", ViewTestMode.All, false, false);
                    this.ViewTestItem.ValueChanged += this.ViewTestItemValueChanged;
                } else {
                    this.ViewTestItem = this.OptionalDeviceSettingsList.MapComboBox<ViewTestMode>("ViewTestMode", "Sichtprüfung", ViewTestMode.All, false, false);
                    this.ViewTestItem.ValueChanged += this.ViewTestItemValueChanged;
                    this.ShowOptionalButton = true;
                }

                #endregion
                #region inspection interval
                if (Convert.ToBoolean(Config.GetSettingsValue("DeviceShowInspectionIntervall")) || ShowAllOptions) {
                    this.Pruefintervall = this.telverenList.MapTextBox("Geraete_Pruefintervall", "Prüfintervall");
                    this.Pruefintervall.ValueChanged += this.Pruefintervall_ValueChanged;
                } else {
                    this.Pruefintervall = this.OptionalDeviceSettingsList.MapTextBox("Geraete_Pruefintervall", "Prüfintervall");
                    this.Pruefintervall.ValueChanged += this.Pruefintervall_ValueChanged;
                    this.ShowOptionalButton = true;
                }

                #endregion
                #region Next Test Date
                TelverenMapDateTime nextTestDate;
                if (Convert.ToBoolean(Config.GetSettingsValue("DeviceShowNextTestDate")) || ShowAllOptions) {
                    nextTestDate = this.telverenList.MapDateTime("Geraete_Datum_Naechste_Pruefung", "Nächste Prüfung");
                    // The next test date is shown read-only.
                    nextTestDate.Enabled = false;
                } else {
                    nextTestDate = this.OptionalDeviceSettingsList.MapDateTime("Geraete_Datum_Naechste_Pruefung", "Nächste Prüfung");
                    nextTestDate.Enabled = false;
                    this.ShowOptionalButton = true;
                }
                #endregion
                #region Test Date
                TelverenMapDateTime testDate;
                if (Convert.ToBoolean(Config.GetSettingsValue("DeviceShowTestDate")) || ShowAllOptions) {
                    // The last test date row is added only for a null device or one that is
                    // already persistent, and it is read-only.
                    if (Device == null || Device.IsPersistent == true) {
                        testDate = this.telverenList.MapDateTime("Geraete_Pruefdatum", "Letzte Prüfung");
                        testDate.Enabled = false;
                    }
                } else {
                    if (Device == null || Device.IsPersistent == true) {
                        testDate = this.OptionalDeviceSettingsList.MapDateTime("Geraete_Pruefdatum", "Letzte Prüfung");
                        testDate.Enabled = false;
                    }
                    this.ShowOptionalButton = true;
                }
                #endregion
                #region Conductor Count
                if (Convert.ToBoolean(Config.GetSettingsValue("DeviceShowLineCount")) || ShowAllOptions) {
                    // The conductor count row uses no input mask.
                    this.ConducterCountTextBox = this.telverenList.MapTextBox("Geraete_Anz_Leiter", "Anzahl Leiter");
                } else {
                    this.ConducterCountTextBox = this.OptionalDeviceSettingsList.MapTextBox("Geraete_Anz_Leiter", "Anzahl Leiter");
                    this.ShowOptionalButton = true;
                }
                #endregion
                #region Cable Length
                if (Convert.ToBoolean(Config.GetSettingsValue("DeviceShowLineLength")) || ShowAllOptions) {
                    // Cable length and nominal power use identical mask arguments. Cable cross
                    // section differs only in the last argument, 2 instead of 1.
                    this.CableLengthTextBox = this.telverenList.MapTextBox("Geraete_Leitungslaenge", "Leitungslänge (m)", null, false, null, new DecimalMask(new double?(10000.0), new double?(0.0), new long?(1L)));
                } else {
                    this.CableLengthTextBox = this.OptionalDeviceSettingsList.MapTextBox("Geraete_Leitungslaenge", "Leitungslänge (m)", null, false, null, new DecimalMask(new double?(10000.0), new double?(0.0), new long?(1L)));
                    this.ShowOptionalButton = true;
                }
                #endregion
                #region Cable Cross Section
                if (Convert.ToBoolean(Config.GetSettingsValue("DeviceShowLineDiameter")) || ShowAllOptions) {
                    this.CableCrossSectionTextBox = this.telverenList.MapTextBox("Geraete_Leitungsquerschnitt", "Leitungsquerschnitt (mm²)", null, false, null, new DecimalMask(new double?(10000.0), new double?(0.0), new long?(2L)));
                } else {
                    this.CableCrossSectionTextBox = this.OptionalDeviceSettingsList.MapTextBox("Geraete_Leitungsquerschnitt", "Leitungsquerschnitt (mm²)", null, false, null, new DecimalMask(new double?(10000.0), new double?(0.0), new long?(2L)));
                    this.ShowOptionalButton = true;
                }
                #endregion
                #region Nominal Power
                if (Convert.ToBoolean(Config.GetSettingsValue("DeviceShowNominalPower")) || ShowAllOptions) {
                    this.NominalPowerTextBox = this.telverenList.MapTextBox("Geraete_Nennleistung", "P-Nenn (kW)", null, false, null, new DecimalMask(new double?(10000.0), new double?(0.0), new long?(1L)));
                } else {
                    this.NominalPowerTextBox = this.OptionalDeviceSettingsList.MapTextBox("Geraete_Nennleistung", "P-Nenn (kW)", null, false, null, new DecimalMask(new double?(10000.0), new double?(0.0), new long?(1L)));
                    this.ShowOptionalButton = true;
                }
                #endregion
                #region Private Owned Device
                if (Convert.ToBoolean(Config.GetSettingsValue("DeviceShowPrivateDevice")) || ShowAllOptions) {
                    // The checkbox is not kept in a field; it is reached only through its mapping
                    // key.
                    this.telverenList.MapCheckBox("Geraete_Private_Anschaffung", "Privates Eigentum");
                } else {
                    this.OptionalDeviceSettingsList.MapCheckBox("Geraete_Private_Anschaffung", "Privates Eigentum");
                    this.ShowOptionalButton = true;
                }
                #endregion
                #region Comments
                if (Convert.ToBoolean(Config.GetSettingsValue("DeviceShowComments")) || ShowAllOptions) {
                    this.DevCommentsTextBox = this.telverenList.MapTextArea("Geraete_Bemerkung", "Bemerkung", false, true);
                } else {
                    this.DevCommentsTextBox = this.OptionalDeviceSettingsList.MapTextArea("Geraete_Bemerkung", "Bemerkung", false, true);
                    this.ShowOptionalButton = true;
                }
                #endregion
                #region Out of operation
                if (Convert.ToBoolean(Config.GetSettingsValue("DeviceShowOutOfOperation")) || ShowAllOptions) {
                    // The out-of-operation checkbox, like the private-owned one, is mapped by key
                    // only.
                    this.telverenList.MapCheckBox("AusserBetrieb", "Außer Betrieb");
                } else {
                    this.OptionalDeviceSettingsList.MapCheckBox("AusserBetrieb", "Außer Betrieb");
                    this.ShowOptionalButton = true;
                }
                #endregion

                // Selecting the code row, repainting the whole list and focusing it makes the list
                // show the finished set of rows, with input going to it.
                this.telverenList.SelectedItem = this.CodeTextBox;
                this.telverenList.FullRefresh();
                this.telverenList.Focus();


                #region Configurable properties for the smartmenu

                // Template devices hide all eight numbered smart-menu buttons and both footer
                // buttons and show only the add button ("Taste auswählen").
                if (this.isSmartMenuTemplateDevice) {
                    this.smartMenuButton1.Visible = false;
                    this.smartMenuButton2.Visible = false;
                    this.smartMenuButton3.Visible = false;
                    this.smartMenuButton4.Visible = false;
                    this.smartMenuButton5.Visible = false;
                    this.smartMenuButton6.Visible = false;
                    this.smartMenuButton7.Visible = false;
                    this.smartMenuButton8.Visible = false;
                    this.smartMenuButtonAdd.Visible = true;
                    this.smartMenuButtonAdd.Text = Globals.Translator._("Taste auswählen");
                    this.smartMenuButtonAdd.Refresh();
                    this.smartMenuButton.Text = Globals.Translator._("Taste zeigen");
                    // isSmartMenuTemplateDevice is always true in this branch, so the show-key
                    // button is visible exactly when Device is not null.
                    this.smartMenuButton.Visible = this.Device != null ? this.isSmartMenuTemplateDevice : false;
                    this.smartMenuFooterButton1.Visible = false;
                    this.smartMenuFooterButton2.Visible = false;
                } else {
                    // Ordinary devices hide the add button, then load the smart-menu devices and
                    // refresh the footer.
                    this.smartMenuButtonAdd.Visible = false;
                    this.smartMenuButtonAdd.Refresh();
                    this.smartMenuLoadDevices();
                    this.smartMenuFooterRefresh();

                }


                #endregion
            }
            catch (Exception exception) {
                // Any exception during the build is logged and swallowed. Rows mapped before the
                // failure stay in the lists, and later rows and the smart-menu setup are skipped.
                Globals.Logger.LogException(exception);
            }

            #endregion
        }
    }
}

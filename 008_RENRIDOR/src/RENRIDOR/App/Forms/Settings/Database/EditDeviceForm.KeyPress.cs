/*
 * Handles keyboard input and the smart-menu template buttons of the device editing form. A
 * key-press handler turns Enter into an edit of the selected list item. It opens an on-screen
 * keyboard or option picker whose callback writes the result into the form's Device and refreshes
 * the item, while Tab walks the list and control keys fire the form's button handlers. The
 * smart-menu methods map a device's template id onto a level, page and button slot and look
 * template devices up by that id. They either bind the current device to a slot or copy a slot's
 * template values into it. smPage, smartMenuLevel and smShowThisDeviceOnly are shared between
 * these methods, so the slot arithmetic depends on them having been set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telveren;
using Telveren.Core.Data;
using static Telveren.Globals; using DataManager = Telveren.Core.Data.DataManager;
using Telveren.Gui;
using Telveren.Gui.Controls;
using Telveren.Gui.Enums;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Input;
using Telveren.Gui.Forms.Popup;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;
using RENRIDOR.Core.Model.UserDB;
using Telveren.Tools;

namespace RENRIDOR.App.Forms.Settings.Database
{
    public partial class EditDeviceForm : TelverenMenuForm
    {
        /// <summary>
        /// Every key reaches this handler. Enter, Tab, Escape and a set of control characters are
        /// commands that reset keyString, while any other character is appended to it. The Enter
        /// and Tab branches catch their own exceptions, so e.Handled is still set after they fail.
        /// A throw from a button handler in the other branches skips both the keyString reset and
        /// e.Handled, and the outer catch only logs it.
        /// </summary>
        void EditDeviceForm_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Holds the result of the combo-box pickers, which is applied only when it is not
            // null.
            object value;

            try
            {
                // Both carriage return and line feed count as Enter, so either form of the key
                // opens the editor for the selected item.
                if (e.KeyChar == '\r' || e.KeyChar == '\n')
                {
                    //ENTER
                    try
                    {
                        // The item kind is chosen by a substring of the runtime type's full name,
                        // so any type whose full name contains the word takes that branch,
                        // whatever namespace it sits in.
                        if (SelectedItem.GetType().ToString().Contains("TelverenMapCheckBox"))
                        {
                            // A null value counts as unchecked, so the first Enter leaves the box
                            // true after passing through false; a set value is simply inverted.
                            if (SelectedItem.Value == null)
                            {
                                SelectedItem.Value = false;
                                SelectedItem.Value = true;
                            }
                            else
                            {
                                // The stored value is cast to bool; a value of another type throws
                                // and ends in the Enter branch's catch.
                                SelectedItem.Value = !((bool)SelectedItem.Value);
                            }
                            SelectedItem.Refresh();
                        }
                        else if (SelectedItem.GetType().ToString().Contains("TelverenMapTextBox"))
                        {
                            // Text boxes are matched by reference against the form's fields; a
                            // text box that matches none falls through to the empty else, and
                            // Enter does nothing for it.
                            if (SelectedItem == CodeTextBox)
                            {
                                // The callback keeps only the part of the input before the first
                                // semicolon, so "A17;extra" stores "A17"; null or empty input
                                // leaves the existing id unchanged.
                                KeyboardForm.GetValue(
                                    (string id) =>
                                     {
                                         if (!string.IsNullOrEmpty(id)) Device.Geraete_ID = id.Split(';')[0];
                                         SelectedItem.Refresh();
                                     },
                                    "Geräte ID",
                                    Device.Geraete_ID);
                            }
                            else if (SelectedItem == NameTextBox)
                            {
                                // The device field changes only for non-empty input, while the
                                // LastDescription setting receives the input as typed; the
                                // suggestions come from Device.Names.
                                KeyboardForm.GetValue(
                                    (string bezeichnung) =>
                                    {
                                        // The callback catches its own exceptions, so a failure in
                                        // it is only logged and never reaches the database-error
                                        // popup of the Enter branch.
                                        try
                                        {
                                            if (!string.IsNullOrEmpty(bezeichnung)) Device.Geraete_Bezeichnung = bezeichnung;
                                            RENRIDOR.Core.Config.SetSetting("LastDescription", bezeichnung);
                                            SelectedItem.Refresh();
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.LogException(ex);
                                        }
                                    },
                                    "Bezeichnung",
                                    Device.Geraete_Bezeichnung,
                                    choises: RENRIDOR.Core.Model.App.Device.Names);
                            }
                            else if (SelectedItem == ManufacturersTextBox)
                            {
                                // Follows the description pattern: non-empty input sets the
                                // manufacturer, and the input is stored as LastManufacturer;
                                // suggestions are the manufacturer names sorted with OrderBy's
                                // default string comparer.
                                KeyboardForm.GetValue(
                                    (string hersteller) =>
                                    {
                                        try
                                        {
                                            if (!string.IsNullOrEmpty(hersteller)) Device.Geraete_Hersteller = hersteller;
                                            RENRIDOR.Core.Config.SetSetting("LastManufacturer", hersteller);
                                            SelectedItem.Refresh();
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.LogException(ex);
                                        }
                                    },
                                    "Hersteller",
                                    Device.Geraete_Hersteller,
                                    choises: Manufacturer.Names.OrderBy((m) => m).ToList());
                            }
                            else if (SelectedItem == DepartmentsTextBox)
                            {
                                // The initial value and the suggestion list are both null-guarded,
                                // so a device without a department or customer opens the keyboard
                                // empty and without choices.
                                KeyboardForm.GetValue(
                                    (string name) =>
                                    {
                                        try
                                        {
                                            if (!Telveren.Tools.StringTools.IsEmpty(name))
                                            {
                                                // The department object comes from the customer's
                                                // GetOrCreateDepartment, and its Name, not the raw
                                                // input, is copied into Geraete_Abteilung so the
                                                // object and the text column agree; input that
                                                // StringTools.IsEmpty rejects changes neither.
                                                Device.Department = Device.Customer.GetOrCreateDepartment(name);
                                                Device.Geraete_Abteilung = Device.Department.Name;
                                            }
                                            SelectedItem.Refresh();
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.LogException(ex);
                                        }
                                    },
                                    "Abteilung",
                                    Device != null && Device.Department != null ? Device.Department.Name : null,
                                    choises: Device != null && Device.Customer != null ? Device.Customer.DepartmentNames : null);
                            }
                            else if (SelectedItem == SerialNumberTextBox)
                            {
                                // Serial number, type and model take the input as it is, so unlike
                                // description and manufacturer an empty entry replaces the stored
                                // value.
                                KeyboardForm.GetValue(
                                    (string n) =>
                                    {
                                        try
                                        {
                                            Device.Geraete_SN = n;
                                            SelectedItem.Refresh();
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.LogException(ex);
                                        }
                                    },
                                    "Serien-Nr.",
                                    Device.Geraete_SN);
                            }
                            else if (SelectedItem == DeviceTypeTextBox)
                            {
                                KeyboardForm.GetValue(
                                    (string n) =>
                                    {
                                        try
                                        {
                                            Device.Geraete_Typ = n;
                                            SelectedItem.Refresh();
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.LogException(ex);
                                        }
                                    },
                                    "Typ",
                                    Device.Geraete_Typ);
                            }
                            else if (SelectedItem == DeviceModelTextBox)
                            {
                                KeyboardForm.GetValue(
                                    (string n) =>
                                    {
                                        try
                                        {
                                            Device.Geraete_Modell = n;
                                            SelectedItem.Refresh();
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.LogException(ex);
                                        }
                                    },
                                    "Modell",
                                    Device.Geraete_Modell);
                            }
                            else if (SelectedItem == Pruefintervall)
                            {
                                // The input is passed through StringTools.ScrubFloat before it is
                                // stored on the control, and the resulting value is saved as
                                // LastCheckInterval; any exception here is logged and reported
                                // with the invalid-format popup before the item is redrawn.
                                KeyboardForm.GetValue(
                                    (string n) =>
                                    {
                                        try
                                        {
                                            if (n != null) Pruefintervall.Value = Telveren.Tools.StringTools.ScrubFloat(n);
                                            else Pruefintervall.Value = n;
                                            RENRIDOR.Core.Config.SetSetting("LastCheckInterval", Pruefintervall.Value.ToString());
                                            SelectedItem.Refresh();
                                        }
                                        catch (Exception ex)
                                        {
                                            // The popup path has its own try, so a failure while
                                            // showing the warning is logged instead of escaping
                                            // the callback.
                                            try
                                            {
                                                Logger.LogException(ex);
                                                InformationPopup.Show(
                                                    Translator._("Achtung"),
                                                    Translator._("Die Eingabe weist kein gültiges Format auf."));
                                                SelectedItem.Refresh();
                                            }
                                            catch (Exception ex2)
                                            {
                                                Logger.LogException(ex2);
                                            }
                                        }
                                    },
                                    "Prüfintervall",
                                    Pruefintervall.Value.ToString());
                            }
                            else if (SelectedItem == CableLengthTextBox)
                            {
                                KeyboardForm.GetValue(
                                    (string n) =>
                                    {
                                        try
                                        {
                                            if (n != null) Device.Geraete_Leitungslaenge = Convert.ToDouble(Telveren.Tools.StringTools.ScrubFloat(n));
                                            else Device.Geraete_Leitungslaenge = null;
                                            SelectedItem.Refresh();
                                        }
                                        catch (Exception ex)
                                        {
                                            try
                                            {
                                                Logger.LogException(ex);
                                                InformationPopup.Show(
                                                    Translator._("Achtung"),
                                                    Translator._("Die Eingabe weist kein gültiges Format auf."));
                                                SelectedItem.Refresh();
                                            }
                                            catch (Exception ex2)
                                            {
                                                Logger.LogException(ex2);
                                            }
                                        }
                                    },
                                    "Kabellänge",
                                    Device.Geraete_Leitungslaenge.ToString());
                            }
                            else if (SelectedItem == ConducterCountTextBox)
                            {
                                // The conductor count follows the cable-length pattern: it is
                                // stored as a double and cleared to null when the keyboard yields
                                // null.
                                KeyboardForm.GetValue(
                                    (string n) =>
                                    {
                                        try
                                        {
                                            if (n != null) Device.Geraete_Anz_Leiter = Convert.ToDouble(Telveren.Tools.StringTools.ScrubFloat(n));
                                            else Device.Geraete_Anz_Leiter = null;
                                            SelectedItem.Refresh();
                                        }
                                        catch (Exception ex)
                                        {
                                            try
                                            {
                                                Logger.LogException(ex);
                                                InformationPopup.Show(
                                                    Translator._("Achtung"),
                                                    Translator._("Die Eingabe weist kein gültiges Format auf."));
                                                SelectedItem.Refresh();
                                            }
                                            catch (Exception ex2)
                                            {
                                                Logger.LogException(ex2);
                                            }
                                        }
                                    },
                                    "Anzahl Leiter",
                                    Device.Geraete_Anz_Leiter.ToString());
                            }
                            else if (SelectedItem == CableCrossSectionTextBox)
                            {
                                // The cross-section uses the same conversion and error handling;
                                // the dialog title gives the unit as mm².
                                KeyboardForm.GetValue(
                                    (string n) =>
                                    {
                                        try
                                        {
                                            if (n != null) Device.Geraete_Leitungsquerschnitt = Convert.ToDouble(Telveren.Tools.StringTools.ScrubFloat(n));
                                            else Device.Geraete_Leitungsquerschnitt = null;
                                            SelectedItem.Refresh();
                                        }
                                        catch (Exception ex)
                                        {
                                            try
                                            {
                                                Logger.LogException(ex);
                                                InformationPopup.Show(
                                                    Translator._("Achtung"),
                                                    Translator._("Die Eingabe weist kein gültiges Format auf."));
                                                SelectedItem.Refresh();
                                            }
                                            catch (Exception ex2)
                                            {
                                                Logger.LogException(ex2);
                                            }
                                        }
                                    },
                                    "Leitungsquerschnitt (mm²)",
                                    Device.Geraete_Leitungsquerschnitt.ToString());
                            }
                            else if (SelectedItem == NominalPowerTextBox)
                            {
                                // Unlike the other numeric fields, a null result sets the nominal
                                // power to 0 rather than null.
                                KeyboardForm.GetValue(
                                    (string n) =>
                                    {
                                        try
                                        {
                                            if (n != null) Device.Geraete_Nennleistung = Convert.ToDouble(Telveren.Tools.StringTools.ScrubFloat(n));
                                            else Device.Geraete_Nennleistung = 0;
                                            SelectedItem.Refresh();
                                        }
                                        catch (Exception ex)
                                        {
                                            try
                                            {
                                                Logger.LogException(ex);
                                                InformationPopup.Show(
                                                    Translator._("Achtung"),
                                                    Translator._("Die Eingabe weist kein gültiges Format auf."));
                                                SelectedItem.Refresh();
                                            }
                                            catch (Exception ex2)
                                            {
                                                Logger.LogException(ex2);
                                            }
                                        }
                                    },
                                    "P-Nenn (kW)",
                                    Device.Geraete_Nennleistung.ToString());
                            }
                            else
                            {
                            }
                        }
                        else if (SelectedItem.GetType().ToString().Contains("TelverenMapComboBox"))
                        {
                            // Each combo box opens an option picker preset to the device's current
                            // value. A null answer leaves the value as it was, and the item is
                            // refreshed either way. The view-test picker instead uses GetValue and
                            // assigns its result directly, with no null check and no refresh.
                            if (SelectedItem == RuleSetItem)
                            {
                                value = TelverenComboBoxOptionsForm.GetValueWithFeedback(
                                           "Prüfung nach",
                                           RuleSet.All,
                                           Device.RuleSet);
                                if (value != null)
                                {
                                    //set
                                    RuleSetItem.Value = value;
                                }
                                RuleSetItem.Refresh();
                            }
                            else if (SelectedItem == ProtectionClassItem)
                            {
                                // The protection-class list is rebuilt on every Enter from the
                                // rule set of the Device behind RuleSetItem. When IsVDE_0701_0702,
                                // IsVDE_0701 or IsVDE_0702 is set, every class is offered;
                                // otherwise classes flagged IsSK3 are dropped. The result is
                                // sorted by Id, so changing the rule set changes the choices the
                                // next time this item opens.
                                ProtectionClassItem.Dictionary = ProtectionClass.All.Where(p => ((RuleSetItem.PersistentObject as Device).RuleSet.IsVDE_0701_0702 || (RuleSetItem.PersistentObject as Device).RuleSet.IsVDE_0701 || (RuleSetItem.PersistentObject as Device).RuleSet.IsVDE_0702) || !p.IsSK3).OrderBy(p => p.Id).ToList();
                                value = TelverenComboBoxOptionsForm.GetValueWithFeedback(
                                           "Schutzklasse",
                                           ProtectionClassItem.Dictionary,
                                           Device.ProtectionClass);
                                if (value != null)
                                {
                                    //set
                                    ProtectionClassItem.Value = value;
                                }
                                ProtectionClassItem.Refresh();
                            }
                            else if (SelectedItem == TestRunItem)
                            {
                                // Test runs are offered from the item's own Dictionary, which this
                                // branch does not rebuild.
                                value = TelverenComboBoxOptionsForm.GetValueWithFeedback(
                                           "Prüfablauf",
                                           TestRunItem.Dictionary,
                                           Device.TestRun);
                                if (value != null)
                                    TestRunItem.Value = value;
                                TestRunItem.Refresh();
                            }
                            else if (SelectedItem == ViewTestItem)
                                ViewTestItem.Value = TelverenComboBoxOptionsForm.GetValue(
                                                        "Sichtprüfung",
                                                        ViewTestMode.All,
                                                        Device.ViewTestMode);
                        }
                        else if (SelectedItem.GetType().ToString().Contains("TelverenListText"))
                        {
                            // The threshold entry has no inline editor; Enter behaves like a click
                            // on the threshold label.
                            if (SelectedItem == Threshold)
                                thresholdLabel_Click(sender, e);
                        }
                        else if (SelectedItem.GetType().ToString().Contains("TelverenMapTextArea"))
                        {
                            if (SelectedItem == DevCommentsTextBox)
                            {
                                // The remark is edited in a multi-line keyboard and stored exactly
                                // as entered, empty input included.
                                KeyboardForm.GetValue(
                                    (string n) =>
                                    {
                                        try
                                        {
                                            Device.Geraete_Bemerkung = n;
                                            SelectedItem.Refresh();
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.LogException(ex);
                                        }
                                    },
                                    "Bemerkung",
                                    Device.Geraete_Bemerkung,
                                    multiline: true);
                            }
                        }
                        else
                        {
                        }

                        // Reached only when the chosen branch finished without throwing; a failure
                        // skips this reset of keyString.
                        keyString = "";
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            Logger.LogException(ex);
                            // The error popup is posted through BeginInvoke on the current form,
                            // so it appears after this handler has returned; every exception from
                            // the Enter branch is reported with the same database-error text.
                            TelverenForm.Current.BeginInvoke(new Action(
                                () =>
                                {
                                    try
                                    {
                                        InformationPopup.ShowError(Translator._("Datenbankfehler"));
                                    }
                                    catch (Exception ex2) { Logger.LogException(ex2); }
                                }));
                        }
                        catch (Exception inner)
                        {
                            Logger.LogException(inner);
                        }
                    }
                }
                else if (e.KeyChar == '\t')
                {
                    //TAB
                    try
                    {
                        // found is set when the loop reaches the selected item and cleared at the
                        // item after it, so only the direct successor is selected; a null
                        // successor selects nothing.
                        var found = false;

                        // Remembering the selection lets the check after the loop see whether the
                        // selection moved.
                        var priorItem = SelectedItem;

                        foreach (var listItem in telverenList.Items)
                        {
                            if (listItem == SelectedItem)
                            {
                                found = true;
                            }
                            else
                            {
                                if (found)
                                {
                                    if (listItem != null)
                                        telverenList.SelectedItem = listItem;
                                    found = false;
                                }
                            }
                        }
                        // When the selection did not move, because the item was last, absent or
                        // followed by null, the list wraps to Items[1], the second entry. A list
                        // with fewer than two entries makes this index throw, and the error is
                        // only logged.
                        if (priorItem == SelectedItem)
                            telverenList.SelectedItem = telverenList.Items[1];
                        //scroll the list
                        if (telverenList.Items.Count > SMMAIN)
                        {
                            // Scrolling happens only when the list holds more than SMMAIN items.
                            // The selected item is brought to the top unless that would pass the
                            // end of the content, in which case the list scrolls to its limit.
                            // With ContentHeight 800 and a visible height of 300 the limit is 500,
                            // so an item at Y 200 scrolls to -200 and one at Y 650 to -500.
                            if (((TelverenControl)telverenList.SelectedItem).Location.Y < telverenList.ContentHeight - telverenList.Size.Height)
                                telverenList.ScrollToPosition(-((TelverenControl)telverenList.SelectedItem).Location.Y);
                            else
                                telverenList.ScrollToPosition(-(telverenList.ContentHeight - telverenList.Size.Height));
                        }
                        keyString = "";
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                }
                else if (e.KeyChar == 27)
                {
                    //ESC
                    backButton_Click(sender, e);
                    keyString = "";
                }
                else if (e.KeyChar == 17 || e.KeyChar == 6)
                {
                    //CTRL-Q / CTRL-F
                    editViewTestButton_Click(sender, e);
                    keyString = "";
                }
                else if (e.KeyChar == 19)
                {
                    //CTRL-S: save
                    saveButton_Click(sender, e);
                    keyString = "";
                }
                else if (e.KeyChar == 20 || e.KeyChar == 16)
                {
                    //CTRL-T / CTRL-P
                    testRunButton_Click(sender, e);
                    keyString = "";
                }
                else if (e.KeyChar == 5 || e.KeyChar == 18)
                {
                    //CTRL-E / CTRL-R
                    optionalDeviceRowsButton_Click(sender, e);
                    keyString = "";
                }
                else
                {
                    // Characters that are not commands build up in keyString, which every command
                    // key clears.
                    keyString += e.KeyChar;
                }
                // Marks the key as consumed so the default key processing does not act on it as
                // well.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Reports where the limit values in effect come from: the device's own list, the selected
        /// test run's list, or the defaults when that run has none. It is an empty string when the
        /// device has no list and no test run is selected, or when reading the state throws.
        /// </summary>
        public string ThresholdState
        {
            get
            {
                var thresholdState = "";
                try
                {
                    // The device's own list takes precedence, so a device with an individual list
                    // reports that whatever run is selected.
                    if (Device.ThresholdList != null)
                    {
                        thresholdState = "Individuell";
                    }
                    else if (TestRunItem.Value != null)
                    {
                        // TestRunItem.Value is cast directly to TestRun; a value of another type
                        // throws, and the state falls back to the empty string.
                        var testRun = (TestRun)TestRunItem.Value;
                        if (testRun.ThresholdList != null)
                        {
                            thresholdState = "gemäß Prüfablauf";
                        }
                        else
                        {
                            thresholdState = "Default";
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Logger.LogException(e);
                }
                return thresholdState;
            }
        }
        /// <summary>
        /// Finds the template device stored on smart-menu slot number. While only the current
        /// device is shown and the call is not for a footer caption, nothing is read from the
        /// database: the form's Device is returned if its template id equals number, otherwise
        /// null. In every other case the "app" data manager is queried for the device with that
        /// template id.
        /// </summary>
        public Device GetSmartMenuDevice(int number, bool footerButtonDescription = false)
        {
            Device smartMenuDevice = null;
            if (smShowThisDeviceOnly && !footerButtonDescription)
            {
                if (Device.Geraete_Vorlagen_ID == number)
                    smartMenuDevice = Device;
            }
            else
            {
                try
                {
                    // A null manager gives null without a query.
                    DataManager manager = DataManager.GetInstance("app");
                    if (manager != null)
                    {
                        // number is an int, so the filter reads, for example, Geraete_Vorlagen_ID
                        // = '12'; any exception is logged and the method returns null.
                        smartMenuDevice = manager.GetEntityWhere<Device>(
                            "Geraete_Vorlagen_ID = '" + number + "'");
                    }
                }
                catch (System.Exception e)
                {
                    Logger.LogException(e);
                }
            }
            return smartMenuDevice;
        }

        /// <summary>
        /// Toggles the smart menu between all template buttons and the page that holds the current
        /// device's button. A device with no template id instead starts adding one through
        /// smartMenuButtonAdd_Click, and the button caption becomes the "Ändern" text.
        /// </summary>
        public void smartMenuButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (Device.Geraete_Vorlagen_ID != null)
                {
                    if (smShowThisDeviceOnly)
                    {
                        // Going back to the full menu reloads the main level, and the caption
                        // switches to the "Taste zeigen" text.
                        smShowThisDeviceOnly = false;
                        smartMenuButton.Text = Translator._("Taste zeigen");
                        smartMenuButton.Refresh();
                        smartMenuLoadMain();
                    }
                    else
                    {
                        smartMenuButton.Text = Translator._("Zurück");
                        smartMenuButton.Refresh();
                        // The flag is set before the level lookups below, so the
                        // GetSmartMenuDevice calls there run in this-device-only mode.
                        smShowThisDeviceOnly = true;
                        // Convert.ToInt16 throws OverflowException for ids outside the short
                        // range; that ends in the catch and is only logged.
                        int deviceId = Convert.ToInt16(Device.Geraete_Vorlagen_ID);
                        // The first bound the id exceeds, checked in the order SMFAVO, SM0544,
                        // SM0751, SM0701, decides the level, and that level's base is subtracted
                        // to give the slot within it, so SM0751 + 3 becomes 3 with smartMenuLevel
                        // SM0751. Ids above SMFAVO and ids not above SM0701 keep their value and
                        // leave smartMenuLevel as it was.
                        if (deviceId > SMFAVO)
                        {
                        }
                        else if (deviceId > SM0544)
                        {
                            deviceId = deviceId - SM0544;
                            smartMenuLevel = SM0544;
                            var device = GetSmartMenuDevice(SM0544);
                            // The footer caption shows the first button line of the level's
                            // template device, or the literal level name when none is found.
                            smartMenuFooterButton1.Text = device != null ? device.Geraete_VorlButtZeile1 : "0544";
                        }
                        else if (deviceId > SM0751)
                        {
                            deviceId = deviceId - SM0751;
                            smartMenuLevel = SM0751;
                            var device = GetSmartMenuDevice(SM0751);
                            smartMenuFooterButton1.Text = device != null ? device.Geraete_VorlButtZeile1 : "0751";
                        }
                        else if (deviceId > SM0701)
                        {
                            deviceId = deviceId - SM0701;
                            smartMenuLevel = SM0701;
                            var device = GetSmartMenuDevice(SM0701);
                            smartMenuFooterButton1.Text = device != null ? device.Geraete_VorlButtZeile1 : "0701";
                        }
                        else if (deviceId < SM0701)
                        {
                            //all
                        }
                        // The slot within the level picks the page: below SMMAIN gives page 0,
                        // above SMMAIN and below 20 gives page 1, and anything else gives page 2.
                        if (deviceId < SMMAIN) smPage = 0;
                        else if (deviceId > SMMAIN && deviceId < 20) smPage = 1;
                        else smPage = 2;
                        // The add button is hidden while only the device's own page is shown.
                        smartMenuButtonAdd.Visible = false;
                        smartMenuLoadDevices();
                    }
                    // Runs after either toggle so the buttons reflect the new mode.
                    smartMenuButtonRefresh();
                }
                else
                {
                    smShowThisDeviceOnly = false;
                    smartMenuButton.Text = Translator._("Ändern");
                    smartMenuButtonAdd_Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        /// <summary>
        /// Handles a press on smart-menu button buttnum of the current page. The slot id adds the
        /// page offset and the level base to the button number, so button 3 on page 1 at level
        /// SM0701 gives 3 + SMMAIN + SM0701. In template mode the current device is bound to that
        /// slot; otherwise the slot's template values are copied into it.
        /// </summary>
        private void smButtonPressed(int buttnum, string name = "")
        {
            try
            {
                var buttnumAndOffset = buttnum + smPage * SMMAIN + smartMenuLevel;
                Device smartMenuDevice = null;
                if (isSmartMenuTemplateDevice)
                {
                    // A button that still shows the translated empty-button label has no template
                    // to remove; any other caption means the slot may already be taken.
                    if (!name.Equals(Translator._(emptyButton)))
                    {
                        //delete all old ones
                        smartMenuDevice = GetSmartMenuDevice(buttnumAndOffset);
                        // A different device already on the slot has its template id, button lines
                        // and color cleared. It is then saved, removed from smDeviceList and
                        // deleted, which leaves the slot to the current device.
                        if (smartMenuDevice != null && smartMenuDevice != Device)
                        {
                            smartMenuDevice.Geraete_Vorlagen_ID = null;
                            smartMenuDevice.Geraete_VorlButtZeile1 = null;
                            smartMenuDevice.Geraete_VorlButtZeile2 = null;
                            smartMenuDevice.Geraete_VorlButtZeile3 = null;
                            smartMenuDevice.Geraete_VorlButtZeile4 = null;
                            smartMenuDevice.Geraete_Vorlagen_Farbe = null;
                            smartMenuDevice.Save();
                            smDeviceList.Remove(smartMenuDevice);
                            smartMenuDevice.Delete();
                        }
                    }
                    if (Device.Geraete_Vorlagen_ID == null) Device.Geraete_Vorlagen_ID = 0;
                    Device.Geraete_Vorlagen_ID = buttnumAndOffset;
                    // With no button text yet, the first line defaults to the description cut to
                    // nine characters, so "Bohrmaschine" becomes "Bohrmasch"; a null description
                    // leaves all four lines empty.
                    if (Device.Geraete_VorlButtZeile1 == null && Device.Geraete_VorlButtZeile2 == null
                        && Device.Geraete_VorlButtZeile3 == null && Device.Geraete_VorlButtZeile4 == null)
                        if (Device.Geraete_Bezeichnung != null)
                            Device.Geraete_VorlButtZeile1 = Device.Geraete_Bezeichnung.Length > 9 ? Device.Geraete_Bezeichnung.Substring(0, 9) : Device.Geraete_Bezeichnung;
                    // The code switches to the edit form first and only then gives it the device,
                    // through its static Instance.
                    SwitchTo("EditSmartMenueDeviceForm", true);
                    EditSmartMenueDeviceForm.Instance.Device = Device;
                }
                else
                {
                    // The template on the slot is copied into the current device; an empty slot
                    // yields null, the following call then throws, and the error is only logged.
                    smartMenuDevice = GetSmartMenuDevice(buttnumAndOffset);
                    // IsPersistent is saved and restored around the copy, so the device keeps its
                    // stored or new status after taking over the template values.
                    var devPersistent = Device.IsPersistent;
                    Device = smartMenuDevice.CopyValues(smartMenuDevice, Device);
                    Device.IsPersistent = devPersistent;

                    // Redraws the list so every field shows the copied values.
                    telverenList.Refresh();
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Each of the eight buttons passes its number and current caption; the caption is what
        /// smButtonPressed compares with the empty-button label.
        /// </summary>
        private void smartMenuButton1_Click(object sender, System.EventArgs e)
        {
            smButtonPressed(1, smartMenuButton1.Text);
        }

        private void smartMenuButton2_Click(object sender, System.EventArgs e)
        {
            smButtonPressed(2, smartMenuButton2.Text);
        }

        private void smartMenuButton3_Click(object sender, System.EventArgs e)
        {
            smButtonPressed(3, smartMenuButton3.Text);
        }

        private void smartMenuButton4_Click(object sender, System.EventArgs e)
        {
            smButtonPressed(4, smartMenuButton4.Text);
        }

        private void smartMenuButton5_Click(object sender, System.EventArgs e)
        {
            smButtonPressed(5, smartMenuButton5.Text);
        }

        private void smartMenuButton6_Click(object sender, System.EventArgs e)
        {
            smButtonPressed(6, smartMenuButton6.Text);
        }

        private void smartMenuButton7_Click(object sender, System.EventArgs e)
        {
            smButtonPressed(7, smartMenuButton7.Text);
        }

        private void smartMenuButton8_Click(object sender, System.EventArgs e)
        {
            smButtonPressed(8, smartMenuButton8.Text);
        }
    }
}

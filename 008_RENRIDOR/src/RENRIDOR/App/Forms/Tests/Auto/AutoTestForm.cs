/*
 * Drives the start screen for automatic tests, a list where the user picks a database, customer,
 * department and device, then starts, copies, creates or edits entries through buttons, keyboard
 * shortcuts or scanned codes. Typed characters collect in a buffer until Enter. The selected list
 * row then decides whether to open a chooser, start a test or look up the buffered text as a
 * device ID through ProcessExternalInput. OnSwitchTo runs each time the form becomes active: it
 * sets up the menu and smart-menu buttons and warns about missing storage. On its first call it
 * also restores the last customer, department and device from stored settings. SD card and USB
 * stick notifications close the database when the medium holding it is gone and rerun OnSwitchTo
 * on the UI thread.
 */
using Popup = Telveren.Gui.Forms.Popup;
using RENRIDOR.App.Forms.Settings.Database;
using RENRIDOR.Core.Model.App;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.UserDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telveren;
using Telveren.Core.Data;
using Telveren.Core.Collections;
using Telveren.Gui;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Popup;
using Telveren.Gui.Controls;
using Telveren.Core;
using Telveren.Core.Communication;
using Telveren.Core.Communication.Com;
using Telveren.Core.Communication.Usb;
using Telveren.Core.Communication.Http;
using RENRIDOR.Core.Application;
using RENRIDOR.Core.Application.Remote;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Measurement.Plus;
using RENRIDOR.Core.Data.Sql;
using System.IO;
using System.Threading;
using RENRIDOR.Core;
using System.Xml.Serialization;
using Telveren.Core.Security.Hash;
using RENRIDOR.Core.Measurement;
using System.Diagnostics;
using Briberen;
using RENRIDOR.Core.Internal.Barcode;
using RENRIDOR.Core.Model.Calibration;
using RENRIDOR.Core.Model.Tests.Leakage;
using RENRIDOR.Core.Model.Tests.Sc;
using RENRIDOR;
using RENRIDOR.App.Forms;
using Telveren.Backup;
using RENRIDOR_Cloud_Connection;
using System.ComponentModel;
using RENRIDOR_Cloud_Connection.Classes;
using Telveren.Core.Extended.Scripting;
using Rebex.Net;

namespace RENRIDOR.App.Forms.Tests.Auto
{
    /// <summary>
    /// Formular, das die Parametrisierung für die Durchführung eines Automatiktests
    /// bietet.
    /// </summary>
    public partial class AutoTestForm : TelverenMenuForm
    {
        /// <summary>
        /// Smart menu level codes; smartMenuLevel starts at SMMAIN, and the other codes run from 40
        /// to 130 in steps of 30.
        /// </summary>
        private const int SMMAIN = 10;              //SM - SmartMenu element level

        private const int SM0701 = 40;            //Q7.1
        private const int SM0751 = 70;
        private const int SM0544 = 100;
        private const int SMFAVO = 130;

        private TelverenList telverenList;
        private TelverenButtonSmallDark backButton;
        private TelverenButtonSmall copyButton;
        private TelverenButtonSmallDark startButton;
        private TelverenButtonSmallDark newButton;
        private TelverenButtonSmallDark editButton;
        private TelverenButtonSmall smartMenuFooterButton1;
        private TelverenButtonSmall smartMenuFooterButton2;
        private TelverenPictureBox pictureBox;
        private TelverenButtonBig smartMenuButton6;
        private TelverenButtonBig smartMenuButton1;
        private TelverenButtonBig smartMenuButton5;
        private TelverenButtonBig smartMenuButton7;
        private TelverenButtonBig smartMenuButton8;
        private TelverenButtonBig smartMenuButton2;
        private TelverenButtonBig smartMenuButton4;
        private TelverenButtonBig smartMenuButton3;
        private TelverenLine overlay;
        public TelverenLine progress;
        private TelverenLine telverenLine2;
        private TelverenLine telverenLine3;

        private System.ComponentModel.IContainer components = null;

        #region Public Members
        /// <summary>
        /// Set by the constructor; being static, it points at the most recently constructed form.
        /// </summary>
        public static AutoTestForm Instance { get; private set; }

        public DateTime overdueTimestamp;

        List<Device> smDeviceList;
        #endregion

        #region Private Members
        /// <summary>
        /// Rows of telverenList; KeyPress and OnSwitchTo compare the selected row against these by
        /// reference to decide what Enter and Tab do and where the selection goes.
        /// </summary>
        public DatabaseListItem<Telveren.Core.Data.IDatabase> DatabaseItem { get; set; }

        public DatabaseListItem<Customer> CustomerItem { get; set; }

        public DatabaseListItem<Customer> CustomerInfoItem { get; set; }

        public DatabaseListItem<Department> DepartmentItem { get; set; }

        public DatabaseListItem<TestRun> TestRunItem { get; set; }

        /// <summary>
        /// Überfälligkeitsanzeige
        /// </summary>
        public RENRIDOR.Core.Gui.Controls.TelverenListText OverdueItem { get; set; }

        /// <summary>
        /// Enter on either device row starts a test or looks up typed text, and Ctrl+F searches by
        /// name on DeviceItem2 but by code on any other row.
        /// </summary>
        public DatabaseListItem<Device> DeviceItem1 { get; set; }

        public DatabaseListItem<Device> DeviceItem2 { get; set; }

        public DatabaseListItem<Device> NextTestItem { get; set; }

        public DatabaseListItem<Device> LastTestItem { get; set; }

        public DatabaseListItem<Device> RemarkItem { get; set; }

        public List<Telveren.Gui.Controls.TelverenListItem> LastTestItems { get; set; }

        public bool LastTestExpanded { get; set; }

        /// <summary>
        /// True until OnSwitchTo has tried once to restore the last selection; it is cleared after
        /// that attempt whether or not the attempt worked.
        /// </summary>
        private bool firstRun = true;

        /// <summary>
        /// Characters typed since the last special key; Enter hands them to ProcessExternalInput
        /// when a device row is selected, and every special key empties the buffer.
        /// </summary>
        private string keyString = "";

        #endregion Private Members

        public Telveren.Gui.Controls.TelverenListItem SelectedItem
        {
            get
            {
                // A reference cast of the list's selection, so it is null when nothing is
                // selected.
                return (TelverenListItem)telverenList.SelectedItem;
            }
        }

        public List<Device> Devices
        {
            get
            {
                // The department takes priority, so its devices are returned even when a customer
                // is also set. An unresolved department is refreshed first so its device list is
                // loaded. With neither set, or with a null list, the result is an empty list, so
                // callers can iterate without a null check.
                List<Device> devices = new List<Device>();

                if (this.Department != null)
                {
                    if (!this.Department.Resolved)
                    {
                        this.Department.Refresh();
                    }
                    devices = this.Department.Devices;
                }
                else if (this.Customer != null)
                {
                    devices = this.Customer.Devices;
                }

                return devices ?? new List<Device>();
            }
        }

        public bool overdueTimestampNoUpdate = false;

        private Device _Device = null;

        /// <summary>
        /// The smart menu starts at its main level.
        /// </summary>
        private int smartMenuLevel = SMMAIN;    //active SmartMenu level
        private int smPage = 0;

        public int DeviceCreatedLoggerSinceReboot = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        public AutoTestForm()
        {
            // The designer controls must exist before the lines below touch progress, overlay and
            // telverenList.
            InitializeComponent();

            Instance = this;
            this.LastTestExpanded = false;

            // These are static events, so the handlers stay attached while the form exists; each
            // handler acts only when this form is the current one.
            DeviceNotificationsThread.SDCardFullRead += new EventHandler(DeviceNotificationsThread_SDCardFullRead);
            DeviceNotificationsThread.USBStickFullRead += new EventHandler(DeviceNotificationsThread_USBStickFullRead);

            this.progress.Dock = DockStyle.Left;
            this.overlay.Dock = DockStyle.Fill;
            // Man muss das Overlay einmal zeigen und verstecken, damit es initial nach vorn rückt
            // und nicht mehr verdeckt wird.
            this.overlay.Visible = true;
            this.overlay.Refresh();
            this.overlay.Visible = false;
            this.overlay.Refresh();

            // The list fills the form above the footer, with a further 52 pixels held back; a 480
            // pixel form with a 60 pixel footer gives a list height of 368.
            telverenList.Height = base.Height - this.footerPanel.Height - 52;
        }

        private void DeviceNotificationsThread_SDCardFullRead(object sender, EventArgs e)
        {
            Telveren.Globals.Logger.Debug("AutoTestForm: SDCard state change");
            if (Telveren.Gui.Forms.TelverenForm.Current == this)
            {
                // This only matters when the standard database folder is the SD card, matched
                // either by the exact name or by a value containing SDCARD.
                if (SystemData.Active.DBStandardFolder.ToString().Equals("SD-Karte") || SystemData.Active.DBStandardFolder.Contains("SDCARD"))         //SD-Karte
                {
                    // The database is closed only when the card is missing, but OnSwitchTo runs in
                    // both cases, so inserting a card also rebuilds the view.
                    if (Telveren.Gui.Forms.TelverenForm.HasSdCard == false) this.CloseDatabase();
                    // The event can be raised off the UI thread, so OnSwitchTo is marshalled with
                    // a blocking Invoke. Errors are caught and logged inside the delegate, because
                    // Invoke would otherwise rethrow them on the raising thread.
                    if (InvokeRequired)
                    {
                        Invoke(new Action(() =>
                        {
                            try
                            {
                                System.Threading.Thread t = System.Threading.Thread.CurrentThread;
                                Telveren.Globals.Logger.Debug(String.Format("{0} AutoTestForm1 thread information ", t.Name) +
                                             String.Format("   Background: {0} ", t.IsBackground) +
                                             String.Format("   Thread ID: {0} ", t.ManagedThreadId));
                                Telveren.Globals.Logger.Debug(this.Name + "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId);
                                OnSwitchTo();
                            }
                            catch (Exception ex)
                            {
                                Telveren.Globals.Logger.LogException(ex);
                            }
                        }));
                    }
                    else
                    {
                        OnSwitchTo();
                    }
                }
            }
        }

        private void DeviceNotificationsThread_USBStickFullRead(object sender, EventArgs e)
        {
            Telveren.Globals.Logger.Debug("AutoTestForm: USBStick state change");
            if (Telveren.Gui.Forms.TelverenForm.Current == this)
            {
                // This follows the SD card flow for a database on the USB stick or the hard disk
                // setting; whether the database closes depends on HasUsb.
                if (SystemData.Active.DBStandardFolder.ToString().Equals("USB-Stick") || SystemData.Active.DBStandardFolder.ToString().Equals("Hard Disk"))
                {
                    if (Telveren.Gui.Forms.TelverenForm.HasUsb == false) this.CloseDatabase();
                    if (InvokeRequired)
                    {
                        Invoke(new Action(() =>
                        {
                            try
                            {
                                System.Threading.Thread t = System.Threading.Thread.CurrentThread;
                                Telveren.Globals.Logger.Debug(String.Format("{0} AutoTestForm1.1 thread information ", t.Name) +
                                             String.Format("   Background: {0} ", t.IsBackground) +
                                             String.Format("   Thread ID: {0} ", t.ManagedThreadId));
                                Telveren.Globals.Logger.Debug(this.Name + "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId);
                                OnSwitchTo();
                            }
                            catch (Exception ex)
                            {
                                Telveren.Globals.Logger.LogException(ex);
                            }
                        }));
                    }
                    else
                    {
                        OnSwitchTo();
                    }
                }
            }
        }

        /// <summary>
        /// Externen Barcode bzw. QR-Code verarbeiten
        /// </summary>
        public void ProcessExternalInput(string text)
        {
            try
            {
                // An empty string, such as Enter with nothing typed, does nothing.
                if (text != "")
                {
                    // This local variable hides the field of the same name, so the field _Device
                    // is not changed here. The whole text is tried first as a device ID within the
                    // current customer.
                    Device _Device = Device.GetById(text, Customer);

                    //Versuche ab 04.09.2018 die letzte der im Barcode/QR-Code verwendeten Nummern 
                    // in der Datenbank zu finden. Zum Beispiel bei XXX;XXXX;YYYY: YYYY
                    if (_Device == null)
                    {



                        if (text.Contains(';'))
                        {
                            // Segments are tried from left to right and the first match wins; for
                            // A;B;C with only C known, GetById runs for A, then B, then C, and the
                            // loop stops there.
                            foreach (string s in text.Split(';'))
                            {
                                _Device = Device.GetById(s, Customer);
                                if (_Device != null)
                                {
                                    break;
                                }
                            }
                        }
                    }



                    if (_Device != null)
                    {
                        // A device marked as out of service is selected only if the user agrees to
                        // put it back into service.
                        if (_Device.AusserBetrieb == true)
                        {
                            if (Telveren.Globals.Ask("Außer Betrieb",
                                "Dieser Prüfling wurde außer Betrieb gesetzt. Möchten Sie den Prüfling wieder in Betrieb nehmen?")
                            )
                            {
                                // Relations are resolved first when they are not yet loaded; then
                                // the cleared flag is saved and the object is reloaded.
                                if (_Device.Resolved == false)
                                {
                                    _Device.ResolveRelations();
                                }

                                _Device.AusserBetrieb = false;

                                _Device.Save();
                                _Device.Refresh();
                            }
                            else
                            {
                                // Declining drops the match, so nothing is selected, and the
                                // new-device question does not follow because that question
                                // belongs to the outer not-found branch.
                                _Device = null;
                            }
                        }

                        if (_Device != null)
                        {
                            // The form takes over the device's own customer before the device
                            // itself is set, then redraws and moves the selection onto the first
                            // device row.
                            Customer = _Device.Customer;
                            Device = _Device;

                            this.Refresh();

                            telverenList.SelectedItem = DeviceItem1;
                        }
                    }
                    else
                    {
                        // An unknown code offers to create a device, and only the first semicolon
                        // segment becomes the new ID, so A;B;C creates a device with ID A.
                        if (Popup.QuestionPopup.ShowDialog(
                                    Telveren.Globals.Translator._("Kein Gerät gefunden"),
                                    Telveren.Globals.Translator._(
                                            "Es wurde kein Gerät unter dieser ID $1 gefunden. Möchten Sie ein neues Gerät anlegen?",
                                            text
                                    ),
                                    "Ja",
                                    "",
                                    "Nein"
                        ))
                        {
                            // A new device needs a customer, so without one the user is only told
                            // to pick a customer and nothing is created.
                            if (this.Customer == null)
                            {
                                Popup.InformationPopup.ShowSave(
                                    Telveren.Globals.Translator._("Achtung"),
                                    Telveren.Globals.Translator._("Bitte wählen Sie zunächst einen Kunden"));
                            }
                            else
                            {
                                // The edit form is shown before its Device is assigned; the new
                                // device is built from the current customer, the current
                                // department and the currently selected device.
                                this.SwitchTo("Edit device", true);

                                RENRIDOR.App.Forms.Settings.Database.EditDeviceForm.Instance.
                                    Device = Device.Create(
                                            Customer,
                                            Department,
                                            text.Split(';')[0],
                                            Device
                                    );
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //Die beiden Statusmeldungen eleminieren, da der Aufwand zum aktualisieren der Geräteübersicht
                //im Fall des Scheiterns einer Abfrage in der Datenbank zu groß ist. (ohne Absturz)
                if (RemoteController.Instance.IsRemote())
                {
                    // In remote operation, the error goes back over the remote protocol and is
                    // logged instead of showing a dialog; locally, the global handler deals with
                    // it.
                    RemoteProtocol.Error.Send("Look at screen:" + ex.Message);
                    Telveren.Globals.Logger.LogException(ex);
                }
                else
                {
                    Telveren.Globals.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Verarbeitung von auf der Tastatur gedrückten Tasten bzw. Aktionen über
        /// die Tastatur ausgelösten Aktivitäten.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoTestForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter acts on the selected row: it opens the database, customer or department
            // chooser, and on a device row it either starts a test or looks up the typed text.
            if (e.KeyChar == '\r' || e.KeyChar == '\n')
            {
                if (this.SelectedItem == this.DatabaseItem)
                    changeDb(sender, e);

                if (this.SelectedItem == this.CustomerItem)
                    selectCustomer(sender, e);

                if (this.SelectedItem == this.DepartmentItem)
                    selectDepartment(sender, e);

                if (this.SelectedItem == this.DeviceItem1 || this.SelectedItem == this.DeviceItem2)
                {
                    // With nothing typed and a device selected, Enter starts the test. Otherwise
                    // the buffer is treated as an ID; an empty buffer with no device reaches
                    // ProcessExternalInput, which ignores it.
                    if (this.keyString == "" && this.Device != null)
                        startButton_Click(sender, e);
                    else
                        ProcessExternalInput(this.keyString);
                }

                this.keyString = "";
            }
            else if (e.KeyChar == '\t')
            {
                // Tab walks a fixed cycle: database, customer, department, first device row,
                // second device row, then back to database; any other selection also jumps to the
                // database row.
                if (this.SelectedItem == this.DatabaseItem)
                    telverenList.SelectedItem = this.CustomerItem;
                else if (this.SelectedItem == this.CustomerItem)
                    telverenList.SelectedItem = this.DepartmentItem;
                else if (this.SelectedItem == this.DepartmentItem)
                    telverenList.SelectedItem = this.DeviceItem1;
                else if (this.SelectedItem == this.DeviceItem1)
                    telverenList.SelectedItem = this.DeviceItem2;
                else
                    telverenList.SelectedItem = this.DatabaseItem;

                this.keyString = "";
            }
            else if (e.KeyChar == (char)Keys.Escape)
            {
                this.backButton_Click(sender, e);

                this.keyString = "";
            }
            else if (e.KeyChar == 14)
            {
                // The numeric cases are ASCII control characters: 14 is Ctrl+N, 3 is Ctrl+C, 19 is
                // Ctrl+S, 5 is Ctrl+E, 6 is Ctrl+F and 20 is Ctrl+T.
                newButton_Click(sender, e);

                this.keyString = "";
            }
            else if (e.KeyChar == 3)
            {
                copyButton_Click(sender, e);

                this.keyString = "";
            }
            else if (e.KeyChar == 19)
            {
                startButton_Click(sender, e);

                this.keyString = "";
            }
            else if (e.KeyChar == 5)
            {
                editTelveren_Click(sender, e);

                this.keyString = "";
            }
            else if (e.KeyChar == 6)
            {
                if (this.SelectedItem == this.DeviceItem2)
                    selectDeviceByName(sender, e);
                else
                    selectDeviceByCode(sender, e);

                this.keyString = "";
            }
            else if (e.KeyChar == 20)
            {
                this.toggleLastTest(sender, e);

                this.keyString = "";
            }
            else
            {
                // Any other character extends the ID that a later Enter passes to
                // ProcessExternalInput.
                this.keyString += e.KeyChar;
            }

            // Every key is marked as handled, so none reaches the default key processing.
            e.Handled = true;
        }

        public override void OnLeaveFrom()
        {
            base.OnLeaveFrom();
            // The burger menu flag is static and shared by all forms, so it is cleared on leaving;
            // OnSwitchTo sets it again on PLUS series units.
            Telveren.Gui.Forms.TelverenForm.HasBurgerMenu = false;
        }

        /// <summary>
        /// Aktionen beim bei Aktivierung dieses Formulars
        /// </summary>
        public override void OnSwitchTo()
        {
            try
            {
                Telveren.Globals.Logger.Debug("AutoTestForm OnSwitchTo Start...");
                // Entering this screen clears the stack of forms kept by the current form.
                Telveren.Gui.Forms.TelverenForm.Current.ClearFormStack();

                // PLUS series units get an optional burger menu and the static PLUS debug flag;
                // other units hide the menu and clear both flags.
                if (SetupObject.Instance.isSTxxxPLUS_Series)
                {
                    Telveren.Gui.Forms.TelverenForm.HasBurgerMenu = true;
                    BurgerMenu = MenuBarMode.Optional;
                    Telveren.Gui.Forms.TelverenForm.DEBUG_AUTOMATIC_TEST_ST_PLUS = true;
                }
                else
                {
                    Telveren.Gui.Forms.TelverenForm.HasBurgerMenu = false;
                    BurgerMenu = MenuBarMode.Invisible;
                    Telveren.Gui.Forms.TelverenForm.DEBUG_AUTOMATIC_TEST_ST_PLUS = false;
                }


                // The handler is detached before it is attached, so each switch to this form keeps
                // a single subscription to the click.
                burgerMenu.Click -= new EventHandler(burgerMenu_Click);
                burgerMenu.Click += new EventHandler(burgerMenu_Click);

                // When the setup forbids Auto-ID, the active setting is forced off on every
                // switch, whatever value was stored.
                if (SetupObject.Instance.AllowAutoID == false)
                    SystemData.Active.AutoIDEnable = false;

                // Without smart-menu permission, all eight big buttons and both footer buttons are
                // reset with empty text and false.
                if (SetupObject.Instance.AllowSmartMenu)
                    smRefresh();
                else
                {
                    smButtonRef(smartMenuButton1, "", false);
                    smButtonRef(smartMenuButton2, "", false);
                    smButtonRef(smartMenuButton3, "", false);
                    smButtonRef(smartMenuButton4, "", false);
                    smButtonRef(smartMenuButton5, "", false);
                    smButtonRef(smartMenuButton6, "", false);
                    smButtonRef(smartMenuButton7, "", false);
                    smButtonRef(smartMenuButton8, "", false);
                    smFooterButtonRef(smartMenuFooterButton1, "", false);
                    smFooterButtonRef(smartMenuFooterButton2, "", false);

                }

                copyButton.Visible = true;

                base.OnSwitchTo();

                // Focus goes to the list, and the list then scrolls back to its first row.
                this.telverenList.Focus();

                this.telverenList.ScrollToPosition(0);

                // The SD card warning is skipped while SimulateCeNotWorkingAtPC or SimulateCe is
                // set; the USB warning below checks SimulateCe only.
                if (!Telveren.Globals.SimulateCeNotWorkingAtPC)
                    if (Telveren.Gui.Forms.TelverenForm.HasSdCard == false)
                        if (SystemData.Active.DBStandardFolder.Equals("SD-Karte") || SystemData.Active.DBStandardFolder.Contains("SDCARD"))         //SD-Karte
                            if (Telveren.Globals.SimulateCe == false)
                            {
                                Popup.InformationPopup.ShowError(
                                            Telveren.Globals.Translator._("Achtung! Keine SD-Karte gesteckt! Bitte SD-Karte stecken!")
                                            );
                            }
                if (Telveren.Gui.Forms.TelverenForm.HasUsb == false)
                    if (
                     (SystemData.Active.DBStandardFolder.Equals("USB-Stick"))
                     ||
                     (SystemData.Active.DBStandardFolder.ToString().Equals("Hard Disk"))
                     )
                        if (Telveren.Globals.SimulateCe == false)
                            Popup.InformationPopup.ShowError(
                                      Telveren.Globals.Translator._("Achtung! Kein USB-Stick gesteckt! Bitte USB-Stick stecken!")
                                      );

                this.PerformSwitch();

                // Beim ersten Aufruf, nach dem Start versuchen wir den letzten gewählten Kunden und
                // Prüfling zu laden.
                if (this.firstRun && Program.AppManager != null)
                {
                    try
                    {
                        Globals.ShowWait(
                            Telveren.Globals.Translator._("Lade letzte Einstellungen...")
                        );

                        // Beginnend bei letztem Kunden, Abteilung, Prüfling versuchen wir das letzte Ausgewählte zu laden
                        // und as Device bzw. Department zu setzen.
                        // Falls was nicht klappt, bei Fehlern einfach gar nichts laden ;-)
                        Setting LastCustomerSetting = Config.GetSetting("LastCustomerIndex", false); // exceptional setting, should dirty db be changed
                        Setting LastDepartmentSetting = Config.GetSetting("LastDepartmentId", false); // exceptional setting, should dirty db be changed
                        Setting LastDeviceSetting = Config.GetSetting("LastDeviceIndex", false); // exceptional setting, should dirty db be changed

                        Customer customer = null;
                        Department department = null;
                        Device device = null;
                        // Each stored index must parse as a long before it is placed into a where
                        // clause, so 12 passes, while 12x or an empty value skips that lookup.
                        if (LastCustomerSetting != null && !string.IsNullOrEmpty(LastCustomerSetting.Value) && IsNumber(LastCustomerSetting.Value))
                        {
                            customer = Program.AppManager.GetEntityWhere<Customer>("Kunden_Index = " + LastCustomerSetting.Value);
                            // The department and device are looked up only when the customer still
                            // exists, and each is applied only if found. Customer is assigned
                            // first, so the Department and Device assignments follow the restored
                            // customer.
                            if (customer != null)
                            {
                                if (LastDepartmentSetting != null && !string.IsNullOrEmpty(LastDepartmentSetting.Value) && IsNumber(LastDepartmentSetting.Value))
                                {
                                    department = Program.AppManager.GetEntityWhere<Department>("id = " + LastDepartmentSetting.Value);
                                }
                                if (LastDeviceSetting != null && !string.IsNullOrEmpty(LastDeviceSetting.Value) && IsNumber(LastDeviceSetting.Value))
                                {
                                    device = Program.AppManager.GetEntityWhere<Device>("Geraete_Index = " + LastDeviceSetting.Value);
                                }

                                Customer = customer;
                                if (department != null) { Department = department;}
                                if (device != null) { Device = device; }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A second try keeps a failing log call or popup from escaping the restore
                        // step, so the finally block still closes the wait display.
                        try
                        {
                            Telveren.Globals.Logger.LogException(ex);
                            Popup.InformationPopup.ShowError(
                                Telveren.Globals.Translator._("Datenbankfehler")
                            );
                        }
                        catch (Exception exLogException)
                        {
                            Telveren.Globals.Logger.LogException(exLogException);
                        }
                    }
                    finally
                    {
                        //wenn Fehler, gar nichts machen, nur Wait schließen
                        Globals.CloseWait();
                    }

                    // This is cleared after the attempt whatever the outcome, so a failed restore
                    // is not retried on later switches.
                    this.firstRun = false;
                }

                // Without an open database, the database row is selected so that Enter opens the
                // database choice.
                if (Program.AppDb == null)
                    this.telverenList.SelectedItem = this.DatabaseItem;

                // A customer with at least one device moves the selection to the first device row;
                // this check runs after the database check, so it wins when both apply.
                if (Customer != null)
                {
                    if (Customer.Devices != null && Customer.Devices.Count > 0)
                    {
                        telverenList.SelectedItem = DeviceItem1;
                    }
                }
                if (Device != null)
                {
                    // The current device's test run and the test run row are reloaded before the
                    // list redraws.
                    if (Device.TestRun != null) Device.TestRun.Refresh();
                }

                if (TestRunItem != null)
                    TestRunItem.Refresh();

                this.telverenList.Refresh();
                try
                {
                    // A failure while calculating the Auto-ID is logged and reported as an invalid
                    // format, without stopping the rest of the switch.
                    SystemData.CalculateAutoID();
                }
                catch (Exception ex)
                {
                    try
                    {
                        Telveren.Globals.Logger.LogException(ex);
                        Popup.InformationPopup.Show(Telveren.Globals.Translator._("Auto-ID hat kein gültiges Format"));
                    }
                    catch (Exception ex2)
                    {
                        Telveren.Globals.Logger.LogException(ex2);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure during the switch is only logged, and the form keeps whatever
                // state it had reached.
                Telveren.Globals.Logger.LogException(ex);
            }
        }

        private static bool IsNumber(string value)
        {
            long number;
            // This uses long.TryParse with the default integer style: 42, -5 and 7 with leading
            // spaces give true, while 4a, 1.5, an empty string or a value beyond the long range
            // give false.
            return long.TryParse(value, out number);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }
    }
}

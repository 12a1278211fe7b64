/*
 * Lets the operator choose, create, copy and close the records an automatic test works on: the
 * application database, a customer, a department and a device under test. The item selected in
 * telverenList decides what the copy and new buttons act on. The select handlers fill
 * this.Customer, this.Department and this.Device through a picker or the on-screen keyboard, then
 * move the list selection one level down. A change at one level clears the levels below it, and
 * setNewAppDB and CloseDatabase also clear Program's active records and the stored Last* settings.
 * Longer work is bracketed by the Loading flag or by ShowWait/CloseWait, and errors are logged and
 * usually shown as a database error popup instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Telveren;
using Telveren.Core.Data;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Popup;
using static Telveren.Globals; using DataManager = Telveren.Core.Data.DataManager;
using Telveren.Gui.Forms.Input;
using Telveren.Tools;
using RENRIDOR.Core;
using RENRIDOR.Core.Model.App;
using RENRIDOR.Core.Model.Trailer;
using RENRIDOR.Core.Model.UserDB;
using RENRIDOR.Core.Tools.Files.Types;
using Telveren.Gui.Screengrab;
using Telveren.Gui.Forms.Tools;
using System.IO;
using RENRIDOR.Core.Application;

namespace RENRIDOR.App.Forms.Tests.Auto
{
    public partial class AutoTestForm : TelverenMenuForm
    {
        #region event handlers ...

        /// <summary>
        /// Acts on the list entry that is selected. On the database entry it closes the open
        /// database. On the customer entry, or either device entry, it opens the matching edit
        /// screen preloaded with what Clone returns for the selected record. Any other entry, or
        /// the customer entry while no customer is selected, does nothing.
        /// </summary>
        private void copyButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (SelectedItem == DatabaseItem)
                {
                    try
                    {
                        // CloseDatabase sets and clears Loading itself and hides the edit and copy
                        // buttons, so the two Refresh calls repaint the button and the form after
                        // that teardown.
                        CloseDatabase();
                        this.copyButton.Refresh();
                        this.Refresh();
                    }
                    catch (Exception exception)
                    {
                        Logger.LogException(exception);
                    }
                    finally
                    {
                        // Loading is cleared here even when closing throws, so the form cannot
                        // stay in its loading state after a failed close.
                        Loading = false;
                    }
                }
                else if (SelectedItem == CustomerItem && Customer != null)
                {
                    // The edit screen is switched to first, and its singleton instance receives
                    // the record afterwards; the form gets Clone's result, not the selected
                    // customer object itself.
                    this.SwitchTo("Edit customer", refershUI: true);
                    Settings.Database.EditCustomerForm.Instance.Customer = this.Customer.Clone();
                }
                else if (SelectedItem == DeviceItem1 || SelectedItem == DeviceItem2)
                {
                    this.SwitchTo("Edit device", refershUI: true);
                    // Clone is given the next auto-ID when automatic IDs are enabled, and null
                    // otherwise.
                    Settings.Database.EditDeviceForm.Instance.Device = 
                        this.Device.Clone(SystemData.Active.AutoIDEnable ? GetNextAutoId() : null);
                }
            }
            catch (Exception exception)
            {
                // Logging or showing the popup can fail as well, so that second error is caught
                // and only logged, and nothing escapes the click handler.
                try
                {
                    Logger.LogException(exception);
                    InformationPopup.ShowError(Translator._("Datenbankfehler"));
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Opens the customer edit screen with a record from Customer.Create. It then resets the
        /// auto-ID through selectAutoId with the configured default, which has no effect when
        /// automatic IDs are disabled. If either step throws, the form goes back to the "Auto test"
        /// screen.
        /// </summary>
        public void CreateCustomer()
        {
            try
            {
                this.SwitchTo("Edit customer", refershUI: true);
                Settings.Database.EditCustomerForm.Instance.Customer = Customer.Create();
                selectAutoId(SystemData.Active.AutoIDDefault);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                this.SwitchTo("Auto test");
            }
        }
        /// <summary>
        /// Asks for a department name on the on-screen keyboard and makes this.Department whatever
        /// the current customer's GetOrCreateDepartment returns for that name. This only works with
        /// a customer selected; otherwise a popup asks the operator to choose a customer first.
        /// </summary>
        public void CreateDepartment()
        {
            if (this.Customer != null)
            {
                KeyboardForm.GetValue((Action<string>)delegate(string name)
                {
                    try
                    {
                        // The thread name, background flag and managed thread ID are logged at
                        // debug level to show which thread runs the keyboard callback; they do not
                        // affect the result.
                        Thread t = Thread.CurrentThread;
                        Logger.Debug(String.Format("{0} AutoTestForm3 thread information ", t.Name) +
                            String.Format("   Background: {0} ", t.IsBackground) +
                            String.Format("   Thread ID: {0} ", t.ManagedThreadId));
                        Logger.Debug(this.Name + "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId);
                        // A name that StringTools.IsEmpty rejects leaves the current department as
                        // it was.
                        if (!StringTools.IsEmpty(name))
                        {
                            this.Department = this.Customer.GetOrCreateDepartment(name);
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.LogException(exception);
                    }
                }, "Name der Abteilung", "", null, null, null);
            }
            else
            {
                InformationPopup.Show(Translator._("Bitte wählen Sie zunächst einen Kunden."));
            }
        }

        /// <summary>
        /// Asks for a device ID on the keyboard and opens the device edit screen with a new device
        /// for the current customer. The keyboard is prefilled with the next auto-ID when automatic
        /// IDs are enabled, and is empty otherwise. Without a customer, only the hint popup
        /// appears.
        /// </summary>
        public void CreateDevice()
        {
            if (this.Customer != null)
            {
                try
                {
                    KeyboardForm.GetValue((Action<string>)delegate(string id)
                    {
                        Thread t = Thread.CurrentThread;
                        Logger.Debug(String.Format("{0} AutoTestForm3.1 thread information ", t.Name) +
                            String.Format("   Background: {0} ", t.IsBackground) +
                            String.Format("   Thread ID: {0} ", t.ManagedThreadId));
                        Logger.Debug(this.Name + "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId);
                        try
                        {
                            // In automatic test debug mode, unless isSTxxxPLUS_Series is set, an
                            // empty entry is replaced by the completed-test counter; for example,
                            // a counter of 17 gives the ID "17".
                            if (TelverenForm.DEBUG_AUTOMATIC_TEST_MODE &&
                                RENRIDOR.Core.Application.SetupObject.Instance.isSTxxxPLUS_Series == false)
                            {
                                if (String.IsNullOrEmpty(id))
                                {
                                    id = TelverenForm.DEBUG_AUTOMATIC_TEST_Complete_Counter.ToString();
                                    Logger.Debug("DEBUG_AUTOMATIC_TEST: AutoTestForm: Complete Counter = " + TelverenForm.DEBUG_AUTOMATIC_TEST_Complete_Counter.ToString());
                                }
                            }

                            // An empty ID opens nothing. Only the text before the first semicolon
                            // is used, so "A17;Pump" becomes "A17". The "all" and "empty"
                            // department entries are passed as null. The current device goes to
                            // Device.Create as its last argument.
                            if (!String.IsNullOrEmpty(id))
                            {
                                SwitchTo("Edit device", refershUI: true);
                                Settings.Database.EditDeviceForm.Instance.Device = Device.Create(this.Customer,
                                    (this.Department == Department.AllEntry || this.Department == Department.EmptyEntry) ?
                                        null : this.Department, id.Split(';')[0], this.Device);
                            }
                        }
                        catch (Exception exception)
                        {
                            Logger.LogException(exception);
                        }
                    }, "Geräte ID", SystemData.Active.AutoIDEnable ? GetNextAutoId() : null, null, null, null);
                }
                catch (Exception exception)
                {
                    // This catches failures in opening the keyboard itself. The error is reported
                    // and the form goes back to the main menu, while failures inside the callback
                    // are only logged.
                    try
                    {
                        Logger.LogException(exception);
                        InformationPopup.ShowError(Translator._("Fehler beim Erstellen vom Gerät"));
                        this.SwitchTo("MainMenu");
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);                        
                    }
                }
            }
            else
            {
                InformationPopup.Show(Translator._("Bitte wählen Sie zunächst einen Kunden."));
            }
        }

        /// <summary>
        /// Brings the form in line with Program.AppDb after a database has been opened, replaced or
        /// removed. With dbIsChanged, the previous customer is dropped first. In every case, the
        /// department and device are cleared along with their Program.Active* values and the
        /// LastDepartmentId and LastDeviceIndex settings. DatabaseItem ends up showing
        /// Program.AppDb, which is null when no database is open.
        /// </summary>
        public void setNewAppDB(Boolean dbIsChanged = false)
        {
            if (Program.AppDb != null)
            {
                // Loading is set and cleared only inside this branch; the no-database branch
                // leaves it untouched.
                Loading = true;
                if (dbIsChanged)
                {
                    this.Customer = null;
                    Program.ActiveCustomer = null;
                }

                // The cast unboxes the count as a long and then narrows it to int, because a
                // direct (int) unboxing of a boxed long throws InvalidCastException.
                if ((int)(long)Program.AppDb.GetValueByQuery("SELECT COUNT(*) FROM Kunden") == 1)
                {
                    // With exactly one customer, that customer is selected automatically. The loop
                    // takes the first customer GetAll yields, moves the list to the first device
                    // entry, and stops.
                    foreach (Customer customer in Program.AppManager.GetAll<Customer>())
                    {
                        this.Customer = customer;
                        this.telverenList.SelectedItem = this.DeviceItem1;
                        break;
                    }
                }
                else
                {
                    // With zero or several customers, a changed database also clears
                    // LastCustomerIndex and moves the list to the customer entry. With an
                    // unchanged database the current customer is kept; for example, three
                    // customers and dbIsChanged false leave this.Customer as it was.
                    if (dbIsChanged)
                    {
                        this.Customer = null;
                        Program.ActiveCustomer = null;
                        Config.SetSetting("LastCustomerIndex", null);
                        this.telverenList.SelectedItem = this.CustomerItem;
                    }
                }
                this.DepartmentItem.ActiveItem = null;

                // Returns the smart menu to its main level and redraws it before the loading state
                // ends.
                smartMenuLevel = SMMAIN;
                smRefresh();
                Loading = false;
            }
            else
            {
                // Without a database, the customer and its stored index are cleared so nothing
                // from a closed database remains selected.
                this.Customer = null;
                Program.ActiveCustomer = null;
                Config.SetSetting("LastCustomerIndex", null);
            }

            this.DatabaseItem.ActiveItem = Program.AppDb;
            this.Department = null;
            this.Device = null;
            Program.ActiveDepartment = null;
            Config.SetSetting("LastDepartmentId", null);
            Program.ActiveDevice = null;
            Config.SetSetting("LastDeviceIndex", null);
            this.Refresh();
        }

        /// <summary>
        /// Handler for switching to another database. SelectAppDb receives setNewAppDB(true) as a
        /// callback, and when it returns true setNewAppDB(true) is also called here. The finally
        /// block clears Loading, because setNewAppDB sets it and an exception in between would
        /// otherwise leave it set.
        /// </summary>
        public void changeDb(Object sender, EventArgs e)
        { 
            try
            {
                if (Input.SelectDbForm.SelectAppDb(false, () => setNewAppDB(true)))
                {
                    setNewAppDB(true);
                }
            }
            catch (Exception exception)
            {
                try
                {
                    Logger.LogException(exception);
                    InformationPopup.ShowError(Translator._("Datenbankfehler"));
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);                    
                }
            }
            finally
            {
                Loading = false;
            }
        }
        /// <summary>
        /// Assigns SystemData.Active.AutoID and has SystemData.CalculateAutoID evaluate it; when
        /// AutoIDEnable is off, nothing changes. An explicit id is used as given. Without one, both
        /// remaining branches assign AutoIDDefault, whether or not a customer is selected.
        /// </summary>
        public void selectAutoId(string id = null)
        {
            if (!SystemData.Active.AutoIDEnable) return;

            Exception exception2;
            if (id != null)
            {
                SystemData.Active.AutoID = id;
                // If CalculateAutoID cannot evaluate the value, the error is logged and a popup
                // reports an invalid auto-ID format; the assigned AutoID stays in place.
                try
                {
                    SystemData.CalculateAutoID();
                }
                catch (Exception exception)
                {
                    try
                    {
                        Logger.LogException(exception);
                        InformationPopup.Show(Translator._("Auto-ID hat kein gültiges Format"));
                    }
                    catch (Exception exception1)
                    {
                        exception2 = exception1;
                        Logger.LogException(exception2);
                    }
                }
            }
            else if (this.Customer == null)
            {
                SystemData.Active.AutoID = SystemData.Active.AutoIDDefault;
                try
                {
                    SystemData.CalculateAutoID();
                }
                catch (Exception exception3)
                {
                    try
                    {
                        Logger.LogException(exception3);
                        InformationPopup.Show(Translator._("Auto-ID hat kein gültiges Format"));
                    }
                    catch (Exception exception1)
                    {
                        exception2 = exception1;
                        Logger.LogException(exception2);
                    }
                }
            }
            else
            {
                SystemData.Active.AutoID = SystemData.Active.AutoIDDefault;
                try
                {
                    SystemData.CalculateAutoID();
                }
                catch (Exception exception5)
                {
                    try
                    {
                        Logger.LogException(exception5);
                        InformationPopup.Show(Translator._("Auto-ID hat kein gültiges Format"));
                    }
                    catch (Exception exception1)
                    {
                        exception2 = exception1;
                        Logger.LogException(exception2);
                    }
                }
            }
        }

        /// <summary>
        /// Lets the operator pick a customer from the list sorted by Kunden_Name. With no
        /// customers, it offers to create one. With fewer than 30, a picker list is shown. With 30
        /// or more, the keyboard is shown instead, with the customer list passed as its last
        /// argument; for example, 29 customers give the picker and 30 give the keyboard.
        /// </summary>
        public void selectCustomer(Object sender, EventArgs e)
        {
            try
            {
                if (Program.AppManager != null)
                {
                    List<Customer> customers = Program.AppManager.GetAll<Customer>().OrderBy(d => d.Kunden_Name).ToList();

                    if (customers.Count == 0)
                    {
                        if (QuestionPopup.ShowDialog(Translator._("Keine Kunden gefunden"),
                            Translator._("Es sind keine Kunden vorhanden. Möchten Sie einen neuen anlegen?"), "Ja", "", "Nein"))
                        {
                            CreateCustomer();
                        }
                    }
                    else
                    {
                        if (customers.Count < 30)
                        {
                            Customer cust = null;
                            cust = TelverenComboBoxOptionsForm.GetValue<Customer>(
                                "Kunde", customers, this.Customer, false);
                            // The wait indicator appears once the picker has returned and is
                            // closed whether or not a customer was chosen. Choosing one clears the
                            // department, resets the auto-ID to its default and moves the list to
                            // the first device entry.
                            ShowWait(Translator._("Lade Kunden..."));
                            if (cust != null)
                            {
                                this.Customer = cust;
                                this.Department = null;
                                this.Refresh();
                                selectAutoId();
                                this.telverenList.SelectedItem = this.DeviceItem1;
                            }
                            CloseWait();
                        }
                        else
                        {
                            KeyboardForm.GetValue((Action<string>)delegate(string name)
                            {
                                Customer cust = null;
                                try
                                {
                                    Thread t = Thread.CurrentThread;
                                    Logger.Debug(String.Format("{0} AutoTestForm4 thread information ", t.Name) +
                                        String.Format("   Background: {0} ", t.IsBackground) +
                                        String.Format("   Thread ID: {0} ", t.ManagedThreadId));
                                    Logger.Debug(this.Name + "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId);
                                    // The typed name must match Kunden_Name exactly. If two
                                    // customers share that name, SingleOrDefault throws, the catch
                                    // below logs it and nothing is selected; an unknown name also
                                    // leaves the selection unchanged.
                                    cust = customers.SingleOrDefault(c => c.Kunden_Name == name);
                                    if (cust != null)
                                    {
                                        ShowWait(Translator._("Lade Kunden..."));
                                        this.Customer = cust;
                                        this.Department = null;
                                        this.Refresh();
                                        selectAutoId();
                                        this.telverenList.SelectedItem = this.DeviceItem1;
                                        CloseWait();
                                    }
                                }
                                catch (Exception exception)
                                {
                                    Logger.LogException(exception);
                                }
                            }, "Kunde", "", null, null, customers);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // The wait indicator is closed here too, because the failure may have happened
                // after ShowWait.
                try
                {
                    Logger.LogException(exception);
                    InformationPopup.ShowError(Translator._("Datenbankfehler"));
                    CloseWait();
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);                    
                }
            }
        }

        /// <summary>
        /// Lets the operator pick a department of the current customer; it does nothing until a
        /// customer and a database are present. The list always starts with the fixed "empty" and
        /// "all" entries, followed by the customer's departments sorted by name.
        /// </summary>
        public void selectDepartment(Object sender, EventArgs e)
        {
            try
            {
                if (Program.AppManager != null && this.Customer != null)
                {
                    List<Department> departments = new List<Department>();
                    departments.Add(Department.EmptyEntry);
                    departments.Add(Department.AllEntry);
                    foreach (Department dept in this.Customer.Departments.OrderBy(d => d.Name))
                    {
                        departments.Add(dept);
                    }

                    if (departments.Count == 0)
                    {
                        if (QuestionPopup.ShowDialog(Translator._("Keine Abteilungen gefunden"),
                            Translator._("Es sind keine Abteilungen vorhanden. Möchten Sie eine neue anlegen?"), "Ja", "", "Nein"))
                        {
                            CreateDepartment();
                        }
                    }
                    else
                    {
                        Department dept = null;
                        dept = TelverenComboBoxOptionsForm.GetValue<Department>(
                                "Abteilung", departments, this.Department, false);
                        ShowWait(Translator._("Lade Abteilung..."));
                        // Whatever the picker returns, including null, becomes this.Department;
                        // the selected device is not cleared here.
                        this.Department = dept;
                        this.Refresh();
                        this.telverenList.SelectedItem = this.DeviceItem1;
                        CloseWait();
                    }
                }
            }
            catch (Exception exception)
            {
                try
                {
                    Logger.LogException(exception);
                    InformationPopup.ShowError(Translator._("Datenbankfehler"));
                    CloseWait();
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);                    
                }
            }
        }
        /// <summary>
        /// Finds a device of the current customer from text typed on the keyboard, using the device
        /// list as suggestions. Without a customer it shows an error. With no devices it offers to
        /// create one through CreateDevice.
        /// </summary>
        public void selectDeviceByCode(Object sender, EventArgs e)
        {
            try
            {
                if (Program.AppManager != null)
                {
                    if (Customer == null)
                    {
                        InformationPopup.ShowError(Translator._("Kein Kunde ausgewählt!"));
                    }
                    else
                    {
                        List<Device> devices = Devices;
                        if (devices == null || devices.Count == 0)
                        {
                            if(QuestionPopup.ShowDialog(Translator._("Kein Geräte gefunden"),
                                Translator._("Es sind keine Geräte vorhanden. Möchten Sie ein neues Gerät anlegen?"), "Ja", "", "Nein"))
                            {
                                CreateDevice();
                            }
                        }
                        else
                        {
                            // The start button is hidden while the operator types, and its earlier
                            // visibility is kept in lastValue.
                            bool lastValue = startButton.Visible;
                            startButton.Visible = false;
                            KeyboardForm.GetValue((Action<string>)delegate(string name)
                            {
                                try
                                {
                                    Thread t = Thread.CurrentThread;
                                    Logger.Debug(String.Format("{0} AutoTestForm5 thread information ", t.Name) +
                                        String.Format("   Background: {0} ", t.IsBackground) +
                                        String.Format("   Thread ID: {0} ", t.ManagedThreadId));
                                    Logger.Debug(this.Name + "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId);
                                    // The typed ID or the picked entry (ID and designation) must
                                    // match exactly, and it throws if two devices share an ID; that
                                    // exception is logged and nothing is selected, which also leaves
                                    // the start button hidden.
                                    Device device = devices.SingleOrDefault(c => c.Geraete_ID == name || c.ToString() == name);
                                    if (device != null)
                                    {
                                        ShowWait(Translator._("Lade Prüfling..."));
                                        // A match becomes the current device, and the list stays
                                        // on the first device entry.
                                        this.Device = device;
                                        this.Refresh();
                                        this.telverenList.SelectedItem = this.DeviceItem1;
                                        CloseWait();
                                    }
                                    else
                                    {
                                        startButton.Visible = lastValue;
                                    }
                                }
                                catch (Exception exception)
                                {
                                    Logger.LogException(exception);
                                }
                            }, "Ident-Nr.     *... für die Bezeichnungssuche", "", null, null, devices);
                        }
                    }
                }
                                   
            }
            catch (Exception exception)
            {
                // Only errors raised before the keyboard callback reach this catch; errors inside
                // the callback are logged there.
                Logger.LogException(exception);
                InformationPopup.ShowError(Translator._("Datenbankfehler"));
                CloseWait();                    
            }
        }
        /// <summary>
        /// Lets the operator pick a device of the current customer from a list sorted by
        /// Geraete_ID. A pick moves the list to the second device entry, while selectDeviceByCode
        /// uses the first. The start button is hidden before the picker opens and this method does
        /// not restore it.
        /// </summary>
        public void selectDeviceByName(Object sender, EventArgs e)
        {
            try
            {
                if (Program.AppManager != null && this.Customer != null)
                {
                    Device dev;
                    List<Device> devices =
                        Devices.OrderBy(d => d.Geraete_ID).ToList();

                    if (devices == null || devices.Count == 0)
                    {
                        if (QuestionPopup.ShowDialog(Translator._("Kein Geräte gefunden"),
                            Translator._("Es sind keine Geräte vorhanden. Möchten Sie ein neues Gerät anlegen?"), "Ja", "", "Nein"))
                        {
                            CreateDevice();
                        }
                    }
                    else
                    {
                        startButton.Visible = false;
                        dev = TelverenComboBoxOptionsForm.GetValue<Device>(
                            "Prüfling", devices, this.Device, false);
                        if (dev != null)
                        {
                            this.Device = dev;
                            this.Refresh();
                            this.telverenList.SelectedItem = this.DeviceItem2;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                InformationPopup.ShowError(Translator._("Datenbankfehler"));
            }
        }
        /// <summary>
        /// Creates a record at the level of the selected list entry: a database, a customer, a
        /// department or a device. When no known entry applies, it offers to create a database, but
        /// only if none is open.
        /// </summary>
        private void newButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (SelectedItem == DatabaseItem)
                {
                    // A new database needs the medium of the standard database folder. "SD-Karte"
                    // or "SDCARD" requires HasSdCard, and "USB-Stick" or "Hard Disk" requires
                    // HasUsb. When Globals.SimulateCe is set, both checks are skipped.
                    if (Telveren.Gui.Forms.TelverenForm.HasSdCard == false && (SystemData.Active.DBStandardFolder.Equals("SD-Karte") || SystemData.Active.DBStandardFolder.Contains("SDCARD")) && !Globals.SimulateCe)
                        InformationPopup.ShowError(Translator._("Achtung! Keine SD-Karte gesteckt! Bitte SD-Karte stecken!"));
                    else
                        if (Telveren.Gui.Forms.TelverenForm.HasUsb == false && (SystemData.Active.DBStandardFolder.Equals("USB-Stick") || SystemData.Active.DBStandardFolder.ToString().Equals("Hard Disk")) && !Globals.SimulateCe)
                            InformationPopup.ShowError(Translator._("Achtung! Kein USB-Stick gesteckt! Bitte USB-Stick stecken!"));
                        else
                        {
                            KeyboardForm.GetValue((Action<string>)delegate(string name)
                            {
                                try
                                {
                                    Thread t = Thread.CurrentThread;
                                    Logger.Debug(String.Format("{0} AutoTestForm6 thread information ", t.Name) +
                                        String.Format("   Background: {0} ", t.IsBackground) +
                                        String.Format("   Thread ID: {0} ", t.ManagedThreadId));
                                    Logger.Debug(this.Name + "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId);
                                    // A null name means no input was returned. When CreateAppDb
                                    // succeeds, the new database is shown, the customer is cleared
                                    // and the list moves to the customer entry.
                                    if (name != null)
                                    {
                                        if (Updater.CreateAppDb(name))
                                        {
                                            this.Customer = null;
                                            this.DatabaseItem.ActiveItem = Program.AppDb;
                                            this.telverenList.SelectedItem = this.CustomerItem;
                                            this.Refresh();
                                        }
                                    }
                                }
                                catch (Exception exception)
                                {
                                    Logger.LogException(exception);
                                }
                            }, "Name der Datenbank", "", null, null, null);
                        }

                }
                else if (this.SelectedItem == this.CustomerItem)
                {
                    // After the customer edit screen opens, the list moves to the department
                    // entry.
                    this.CreateCustomer();
                    this.telverenList.SelectedItem = this.DepartmentItem;
                }
                else if (this.SelectedItem == this.DepartmentItem && this.Customer != null)
                {
                    // If the department entry is selected without a customer, this branch is
                    // skipped and control reaches the final else.
                    this.CreateDepartment();
                    this.telverenList.SelectedItem = this.DeviceItem1;
                }
                else if (this.SelectedItem == this.DeviceItem1 || this.SelectedItem == this.DeviceItem2)
                {
                    this.CreateDevice();
                }
                else
                {
                    // Reached when no known entry applies, or when the department entry is
                    // selected without a customer; it creates a database the same way as the
                    // database branch, but without the SD card and USB checks.
                    if (Program.AppDb == null)
                    {
                        KeyboardForm.GetValue((Action<string>)delegate(string name)
                        {
                            try
                            {
                                Thread t = Thread.CurrentThread;
                                Logger.Debug(String.Format("{0} AutoTestForm7 thread information ", t.Name) +
                                    String.Format("   Background: {0} ", t.IsBackground) +
                                    String.Format("   Thread ID: {0} ", t.ManagedThreadId));
                                Logger.Debug(this.Name + "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId);
                                if (name != null)
                                {
                                    if (Updater.CreateAppDb(name))
                                    {
                                        this.Customer = null;
                                        this.DatabaseItem.ActiveItem = Program.AppDb;
                                        this.telverenList.SelectedItem = this.CustomerItem;
                                        this.Refresh();
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                Logger.LogException(exception);
                            }
                        }, "Name der Datenbank", "", null, null, null);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                InformationPopup.ShowError(Translator._("Datenbankfehler"));
            }
        }
        #endregion .. event handlers

        #region OTHER METHODES ..

       
        /// <summary>
        /// Tears down the open database in a fixed order: first the in-memory device, department
        /// and customer data, then the database connection and handle, then the shared data
        /// managers. Loading stays set throughout. The finally block resets the menu, clears
        /// Loading and repaints, even when a step fails.
        /// </summary>
        public void CloseDatabase()
        {
            Exception exception;
            try
            {
                Loading = true;
                // The event is never signalled, so each WaitOne simply blocks the calling thread
                // for its timeout: 1000 ms here and 200 ms at the later calls.
                ManualResetEvent pause = new ManualResetEvent(false);
                pause.WaitOne(1000);

                try
                {
                    // The device's results, questions, thresholds and department links are
                    // cleared, and its data manager cache is emptied, before the form drops its
                    // reference.
                    if (Device != null)
                    {
                        if (Device.TestResults != null) Device.TestResults.Clear();
                        if (Device.ViewQuestions != null) Device.ViewQuestions.Clear();
                        if (Device.ThresholdList != null) Device.ThresholdList = null;
                        if (Device.TestResults != null) Device.TestResults.Clear();
                        if (Device.Department != null)
                        {
                            Device.Department._Devices.Clear();
                            Device.Department.Devices.Clear();
                            Device.Department = null;
                        }
                        Device.DataManager.ClearCache();
                        Device.ClearResults();
                        this.Device = null;
                    }
                    
                    try
                    {
                        if (Program.ActiveDevice != null)
                        {
                            Program.ActiveDevice = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }

                    // At department level, its device lists are cleared along with the owning
                    // customer's identifier list and device list, and then the department's cache
                    // is emptied.
                    if (this.Department != null)
                    {
                        this.Department._Devices.Clear();
                        this.Department.Devices.Clear();
                        if (this.Department.Customer != null)
                        {
                            this.Department.Customer.AllIdents.Clear();
                            this.Department.Customer._Devices.Clear();
                            pause.WaitOne(200);
                        }
                        Department.Customer = null;
                        this.Department.DataManager.ClearCache();
                        this.Department = null;
                    }
                    // At customer level, all its device lists, identifiers and departments are
                    // cleared, plus the active department's device list, before the cache is
                    // emptied and the reference dropped.
                    if (this.Customer != null)
                    {
                        this.Customer._Devices.Clear();
                        this.Customer.Devices.Clear();
                        this.Customer.AllIdents.Clear();
                        this.Customer.Departments.Clear();
                        if (this.Customer.ActiveDepartment != null) this.Customer.ActiveDepartment._Devices.Clear();
                        pause.WaitOne(200);
                        Customer.ActiveDepartment = null;
                        this.Customer.DataManager.ClearCache();
                        pause.WaitOne(200);
                        this.Customer = null;
                    }
                    if (Program.ActiveSequence != null)
                    {
                        Program.ActiveSequence = null;
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
                // Failures from Disconnect and closeHandle are swallowed so the rest of the
                // teardown still runs. WaitForPendingFinalizers then waits for queued finalizers
                // before a full collection.
                try
                {
                    Program.AppDb.Disconnect();
                }
                catch
                {
                }
                try
                {
                    Program.AppDb.closeHandle();
                    System.GC.WaitForPendingFinalizers();
                    System.GC.Collect();
                }
                catch
                {
                }
                // The shared "app" data manager is emptied and then set to null in Instances. With
                // Program.AppManager also null, the four select handlers do nothing until a
                // database is opened again.
                DataManager.Instances["app"].ClearCache();
                pause.WaitOne(200);
                DataManager.Instances["app"] = null;

                this.DatabaseItem.ActiveItem = null;
                this.DatabaseItem.ActiveItem = null;
                if (Program.AppManager != null)
                {
                    Program.AppManager.ClearCache();
                    Program.AppManager = null;
                }
                this.Customer = null;
                this.Department = null;
                this.Device = null;
                // No record is left, so the edit and copy buttons are hidden.
                this.editButton.Visible = false;
                this.copyButton.Visible = false;
            }
            catch(Exception e)
            {
                // An error here skips the remaining teardown steps but not the finally block.
                Logger.LogException(e);
            }
            finally
            {
                try
                {
                    smartMenuLevel = SMMAIN;
                    smRefresh();
                    Loading = false;
                    this.Refresh();
                }
                catch (Exception ex)
                {
                    exception = ex;
                    Logger.LogException(exception);
                }
            }
        }
        #endregion .. end OTHER METHODES
    }

}

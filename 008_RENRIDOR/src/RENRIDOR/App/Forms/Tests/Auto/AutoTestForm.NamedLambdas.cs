/*
 * Holds the auto-test form's named helpers: view-switch wrappers, department renaming, auto-ID
 * handling, an overdue-list filter, customer selection, device lookup from a scanned identifier,
 * and small predicates and projections. Most handlers follow one pattern: log the current thread's
 * name, background flag and managed ID, do the work, and catch every exception into Globals.Logger
 * so none reaches the caller. They share the form's Customer, Department, Device, telverenList and
 * startButton state. Several finish by selecting DeviceItem1 in telverenList to return to the
 * device view. FilterOverdue keeps its own throttle timestamp in lastError, and SelectDeviceById
 * falls back to lastValue for the start button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RENRIDOR.Core.Model.App;
using RENRIDOR.Core.Model.UserDB;
using RENRIDOR.Core.Model;
using Telveren.Gui.Forms;
using Telveren.Tools;
using Telveren;
using Telveren.Gui.Forms.Popup;
using Telveren.Core.Data;

namespace RENRIDOR.App.Forms.Tests.Auto
{
    public partial class AutoTestForm : TelverenMenuForm
    {
        /// <summary>
        /// Logs thread details and then runs OnSwitchTo; any exception thrown by OnSwitchTo is
        /// logged here and not rethrown.
        /// </summary>
        private void SwitchToView()
        {
            try
            {
                Thread ct = Thread.CurrentThread;
                // Debug
                Globals.Logger.Debug($"{ct.Name} AutoTestForm1 thread information " +
                    $"   Background: {ct.IsBackground} " +
                    $"   Thread ID: {ct.ManagedThreadId} ");

                Globals.Logger.Debug(this.Name + "Thread ID: " + Thread.CurrentThread.ManagedThreadId);

                OnSwitchTo();
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }


        /// <summary>
        /// Same steps as SwitchToView, with a different log label.
        /// </summary>
        private void WrapperSwitchToView()
        {
            try
            {
                Thread ct = Thread.CurrentThread;
                // Debug
                Globals.Logger.Debug($"{ct.Name} AutoTestForm1.1 thread information " +
                    $"   Background: {ct.IsBackground} " +
                    $"   Thread ID: {ct.ManagedThreadId} ");

                Globals.Logger.Debug(this.Name + "Thread ID: " + Thread.CurrentThread.ManagedThreadId);

                OnSwitchTo();
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Does nothing when name is empty or equals the current department's name. If the customer
        /// already has a department with that name, the devices are merged into it and the current
        /// department is deleted; otherwise the current department is renamed in place.
        /// </summary>
        private void RenameDepartment(String name)
        {
            try
            {
                Thread ct = Thread.CurrentThread;
                // Debug
                Globals.Logger.Debug($"{ct.Name} AutoTestForm8 thread information " +
                    $"   Background: {ct.IsBackground} " +
                    $"   Thread ID: {ct.ManagedThreadId} ");

                Globals.Logger.Debug(this.Name + "Thread ID: " + Thread.CurrentThread.ManagedThreadId);

                if (!StringTools.IsEmpty(name) && !Department.Name.Equals(name))
                {
                    Globals.Loading = true;

                    if (Customer.DepartmentNames.Contains(name))
                    {
                        // Clears the selected device before the merge so no selection still points
                        // into the department that is about to be deleted.
                        Device = null;
                        var newDepartment = Customer.GetOrCreateDepartment(name);
                        newDepartment.ResolveRelations();

                        // Use a thread sleep to wait for the garbage collector to cleanup the listview from old department
                        ManualResetEvent resetEvent = new ManualResetEvent(false);
                        // The event is never set, so WaitOne always runs until the SMMAIN timeout,
                        // which makes this a fixed pause.
                        resetEvent.WaitOne(SMMAIN);

                        // Each device is re-pointed to the target department, gets its Id, name
                        // and change date, and is added to the target's _Devices list, which is
                        // created on first use. It is then persisted through the "app"
                        // DataManager.
                        foreach (Device d in Department.Devices)
                        {
                            d.Department = Customer.GetOrCreateDepartment(name);
                            d.DepartmentId = (Int32)d.Department.Id;
                            d.Geraete_Abteilung = d.Department.Name;
                            d.Aenderungsdatum = DateTime.Now;
                            if (newDepartment._Devices == null) newDepartment._Devices = new List<Device>();
                            newDepartment._Devices.Add(d);
                            DataManager.GetInstance("app").Update((IPersistent)d);
                        }



                        // The old department is deleted only after all of its devices have been
                        // moved. The form then switches Department to the target.
                        Department.Refresh();
                        Department.DeleteDep(Department);
                        Department = Customer.GetOrCreateDepartment(name);
                        Department.ResolveRelations();
                        Device = null;

                        // The selection is stepped through three list items and ends on
                        // DeviceItem1, which stays selected.
                        telverenList.SelectedItem = CustomerInfoItem;
                        telverenList.SelectedItem = OverdueItem;
                        telverenList.SelectedItem = DeviceItem1;
                    }
                    else
                    {
                        // In-place rename: the department is saved first, and then each device is
                        // updated so its copied department name matches, and saved one by one.
                        Department.Name = name;
                        Department.Save();
                        DepartmentItem.Refresh();
                        Department.Refresh();
                        foreach (Device d in Department.Devices)
                        {
                            d.Department = Department;
                            d.DepartmentId = (Int32)Department.Id;
                            d.Geraete_Abteilung = Department.Name;
                            d.Aenderungsdatum = DateTime.Now;
                            d.Save();
                        }
                    }

                    // Refreshes the active customer so its department data reflects the rename or
                    // merge.
                    Program.ActiveCustomer.Refresh();
                    Globals.Loading = false;
                }
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Predicate matching the device whose Geraete_ID equals the active auto ID; the three
        /// copies below have identical bodies.
        /// </summary>
        private static Boolean IsAutoIdDevice(Device d) => d.Geraete_ID.Equals(SystemData.Active.AutoID);

        private static Boolean IsAutoIdDevice2(Device d) => d.Geraete_ID.Equals(SystemData.Active.AutoID);

        /// <summary>
        /// Matches only '\n', so a '\r' from a CRLF pair is not treated as a break.
        /// </summary>
        private static Boolean IsLineBreak(Char x) => x.Equals('\n');

        private static Boolean IsAutoIdDevice3(Device d) => d.Geraete_ID.Equals(SystemData.Active.AutoID);

        private static Boolean IsAutoIdDevice4(Device d) => d.Geraete_ID.Equals(SystemData.Active.AutoID);

        /// <summary>
        /// Key selector that returns the device's Geraete_Index.
        /// </summary>
        private static Int64 GetDeviceIndex(Device d) => d.Geraete_Index;

        /// <summary>
        /// A null or empty t keeps the current AutoID, but CalculateAutoID still runs against
        /// whatever value is active.
        /// </summary>
        private void ApplyAutoId(String t)
        {
            try
            {
                Thread ct = Thread.CurrentThread;
                // Debug
                Globals.Logger.Debug($"{ct.Name} AutoTestForm9 thread information " +
                    $"   Background: {ct.IsBackground} " +
                    $"   Thread ID: {ct.ManagedThreadId} ");

                Globals.Logger.Debug(this.Name + "Thread ID: " + Thread.CurrentThread.ManagedThreadId);

                if (!string.IsNullOrEmpty(t)) SystemData.Active.AutoID = t;
                try
                {
                    // A failure here is reported to the user as an invalid auto-ID format, not as
                    // a general error.
                    SystemData.CalculateAutoID();
                }
                catch (Exception ex)
                {
                    // Nested try so that a failure while logging or showing the popup cannot
                    // escape this method.
                    try
                    {
                        Globals.Logger.LogException(ex);
                        InformationPopup.Show(Globals.Translator._("Auto-ID hat kein gültiges Format"));
                    }
                    catch (Exception exc)
                    {
                        Globals.Logger.LogException(exc);
                    }
                }

             
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Time of the last failed date parse in FilterOverdue. It starts at DateTime.MinValue, so
        /// the first parse attempt is always allowed.
        /// </summary>
        private DateTime lastError;

        /// <summary>
        /// First tries a case-insensitive substring match on OverdueStr. If that fails, it tries to
        /// read search as a date in the translator's format and matches devices due on or before
        /// it. Example: a partly typed date makes the first item's parse throw and sets lastError.
        /// For the next 250 ms every other item is judged only by the text match, so one keystroke
        /// logs one exception, not one per list item.
        /// </summary>
        private bool FilterOverdue(object obj, string search)
        {
            Boolean yres = false;

            Device di = obj as Device;
            if (di != null)
            {
                yres = di.OverdueStr.ToLower().Contains(search.ToLower());
                // Falls der Text nicht gefunden werden konnte, ist die Formatierung des DateTime Textes andes (durch CultureInfo)
                if (yres == false)
                {
                    // Skips the parse attempt within 250 ms of a failed parse.
                    if (lastError.AddMilliseconds(250) < DateTime.Now)
                    {
                        try
                        {
                            DateTime datetime = DateTime.ParseExact(search, Globals.Translator.DateFormat, System.Globalization.CultureInfo.InvariantCulture);
                            // A successful parse also stores the date on the form and sets
                            // overdueTimestampNoUpdate, as a side effect of filtering.
                            this.overdueTimestamp = datetime;
                            this.overdueTimestampNoUpdate = true;

                            // The negated comparison also accepts a next-test date equal to the
                            // parsed date.
                            if (!(di.Geraete_Datum_Naechste_Pruefung > datetime))
                            {
                                // Gültig 
                                yres = true;
                            }
                        }
                        catch (Exception exc)
                        {
                            try
                            {
                                Globals.Logger.LogException(exc);
                                lastError = DateTime.Now;
                            }
                            catch (Exception ox)
                            {
                                Globals.Logger.LogException(ox);
                            }
                        }
                    }
                }
            }

            return yres;
        }

        /// <summary>
        /// When selctedCustomer is given, the exact-name match from the list replaces cust. If Find
        /// finds nothing, cust becomes null and no customer is switched. If the lookup throws, cust
        /// keeps the passed value.
        /// </summary>
        private void SelectCustomer(List<Customer> customers, Customer cust, String selctedCustomer)
        {
            try
            {
                Thread ct = Thread.CurrentThread;
                // Debug
                Globals.Logger.Debug($"{ct.Name} AutoTestForm4 thread information " +
                    $"   Background: {ct.IsBackground} " +
                    $"   Thread ID: {ct.ManagedThreadId} ");

                Globals.Logger.Debug(this.Name + "Thread ID: " + Thread.CurrentThread.ManagedThreadId);

                if (selctedCustomer != null)
                {
                    try
                    {
                        cust = customers.Find(x => x.Kunden_Name.Equals(selctedCustomer));
                    }
                    catch (Exception exc)
                    {
                        try
                        {
                            Globals.Logger.LogException(exc);
                            InformationPopup.Show("Es wurde kein gültiger Kunde ausgewählt.");
                        }
                        catch (Exception ox)
                        {
                            Globals.Logger.LogException(ox);
                        }
                    }
                }

                Globals.ShowWait(Globals.Translator._("Lade Kunden..."));
                if (cust != null)
                {
                    // Department is cleared because it belongs to the previous customer.
                    Customer = cust;
                    this.Department = null;

                    this.Refresh();
                    selectAutoId(null);

                    this.telverenList.SelectedItem = DeviceItem1;
                }
                Globals.CloseWait();
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Visibility restored on startButton when SelectDeviceById is called with a null ident.
        /// </summary>
        private Boolean lastValue;

        /// <summary>
        /// Lookup cascade: the whole ident, then each ';' part, then the text before
        /// Device.Separator, then that text trimmed. Example: "A12;B7" tries "A12;B7", then "A12",
        /// then "B7", and stops at the first hit.
        /// </summary>
        private void SelectDeviceById(String ident)
        {
            try
            {
                Thread ct = Thread.CurrentThread;
                // Debug
                Globals.Logger.Debug($"{ct.Name} AutoTestForm5 thread information " +
                    $"   Background: {ct.IsBackground} " +
                    $"   Thread ID: {ct.ManagedThreadId} ");

               Globals.Logger.Debug(this.Name + "Thread ID: " + Thread.CurrentThread.ManagedThreadId);

                keyString = "";

                if (ident != null)
                {
                   Device d = Device.GetById(ident, Customer);

                    if (d == null)
                    {
                        if (ident.Contains(';'))
                        {
                            string[] barcodes = ident.Split(';');

                            foreach (string barcode in barcodes)
                            {
                                d = Device.GetById(barcode, Customer);
                                if (d != null)
                                {
                                    break;
                                }
                            }
                        }


                    }
                    if (d == null)
                    {
                        Int32 r = (Int32)ident.IndexOf(Device.Separator);
                        if (r != -1)
                        {
                            d = Device.GetById(ident.Substring(0, r), Customer);
                        }

                    }

                    // Same as the previous step but trimmed, so padding before the separator still
                    // finds the device.
                    if (d == null)
                    {
                        Int32 r = (Int32)ident.IndexOf(Device.Separator);
                        if (r != -1)
                        {
                            d = Device.GetById(ident.Substring(0, r).Trim(), Customer);
                        }
                    }


                    if (d != null)
                    {
                        // An out-of-service device is used only if the user agrees to put it back
                        // in service. Declining clears d, and then neither a selection nor the
                        // create prompt follows, because the create branch belongs to the outer
                        // check.
                        if (d.AusserBetrieb)
                        {
                            if (Globals.Ask("Außer Betrieb", "Dieser Prüfling wurde außer Betrieb gesetzt. Möchten Sie den Prüfling wieder in Betrieb nehmen?"))
                            {
                                if (!d.Resolved)
                                {
                                    d.ResolveRelations();
                                }

                                d.AusserBetrieb = false;
                                d.Save();
                                d.Refresh();
                            }
                            else
                            {
                                d = null;
                            }
                        }

                        if (d != null)
                        {
                            // Takes the customer from the device, so scanning another customer's
                            // device switches the customer context.
                            Customer = d.Customer;
                            this.Device = d;
                            this.Refresh();

                            telverenList.SelectedItem = DeviceItem1;
                        }

                    }
                    else
                    {
                        // On no match the user may create a device. This needs a customer; the
                        // edit form is opened first, and the new device gets only the first ';'
                        // part of ident as its ID.
                        if (QuestionPopup.ShowDialog(Globals.Translator._("Kein Gerät gefunden"), Globals.Translator._("Es wurde kein Gerät unter dieser ID $1 gefunden. Möchten Sie ein neues Gerät anlegen?", ident), "Ja", "", "Nein"))
                        {
                            if (this.Customer == null)
                            {
                                InformationPopup.ShowSave(Globals.Translator._("Achtung"), Globals.Translator._("Bitte wählen Sie zunächst einen Kunden"));
                            }
                            else
                            {
                                this.SwitchTo("Edit device", true);
                                Settings.Database.EditDeviceForm.Instance.Device = Device.Create(Customer, this.Department, ident.Split(';')[0], this.Device);
                            }

                        }
                    }
                }
                else
                {
                    startButton.Visible = lastValue;
                }
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Predicate selecting sequences whose TestResult equals t using the == operator.
        /// </summary>
        private static Boolean HasTestResult(Sequence d, TestResult t)
        {
            return d.TestResult == t;
        }

        /// <summary>
        /// Builds project data from a key/value pair. Convert.ToInt32 throws on a non-numeric or
        /// out-of-range key and yields 0 for a null key.
        /// </summary>
        private static RENRIDOR_Cloud_Connection.Classes.Btec.btcProjectData ToProjectData(KeyValuePair<string, string> p) => new RENRIDOR_Cloud_Connection.Classes.Btec.btcProjectData { id = Convert.ToInt32(p.Key), name = p.Value };
    }


}

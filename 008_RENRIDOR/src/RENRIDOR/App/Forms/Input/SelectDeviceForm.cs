/*
 * Lets the user choose, in a chain, an application database, a customer, a department and a
 * device, each shown as one row of a single list. The chosen objects are copied into Program's
 * active fields and saved as Config settings. The Customer, Department and Device setters keep the
 * chain consistent: changing a higher level clears the levels below it and loads objects that are
 * not yet resolved. Each row's click handler opens a picker and writes the result back through
 * those setters, and the New and Edit buttons act on whichever row is selected. Refresh recomputes
 * which rows are enabled and which buttons are visible after every change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telveren;
using Telveren.Tools;
using Telveren.Gui.Forms;
using Telveren.Gui.Controls;
using Telveren.Core.Data;
using Telveren.Core.Reflection;
using Telveren.Gui.Forms.Popup;
using Telveren.Gui.Forms.Input;
using RENRIDOR.App.Forms.Settings;
using RENRIDOR.App.Forms.Settings.Database;
/*using RENRIDOR.App.Core.Application.Updates;*/
using RENRIDOR.Core;
using Telveren.Core.Search;
using RENRIDOR.Core.Model.App;
using System.Drawing;
using RENRIDOR.Core.Application.Remote;


namespace RENRIDOR.App.Forms.Input {
	/// <summary>
	/// All selection state lives in the five row items' ActiveItem values and in Program's active
	/// fields. The form keeps no separate copy of it.
	/// </summary>
	public class SelectDeviceForm : TelverenMenuForm {
		private TelverenButtonSmallDark backButton;
		private TelverenButtonSmallDark selectButton;
		private TelverenButtonSmallDark newButton;
		private TelverenButtonSmallDark editButton;
		/// <summary>
		/// Holds the five selection rows. Its SelectedItem is compared by reference with the row
		/// fields to decide what New, Edit and Refresh do.
		/// </summary>
		private TelverenList telverenList;
		
		/// <summary>
		/// Set by the constructor, so it points to the most recently constructed form.
		/// backButton_Click also goes through this field rather than through this.
		/// </summary>
		private static SelectDeviceForm instance;

		public static SelectDeviceForm Instance {
			get { return SelectDeviceForm.instance; }
			set { SelectDeviceForm.instance = value; }
		}

        /// <summary>
        /// The database row. It is null until the constructor runs, and Refresh uses that null to
        /// skip row enabling.
        /// </summary>
        private DatabaseListItem<IDatabase> databaseItem;

        public DatabaseListItem<IDatabase> DatabaseItem
        {
            get { return databaseItem; }
            set { databaseItem = value; }
        }

        private DatabaseListItem<Customer> customerItem;

        public DatabaseListItem<Customer> CustomerItem
        {
            get { return customerItem; }
            set { customerItem = value; }
        }

        private DatabaseListItem<Department> departmentItem;

        public DatabaseListItem<Department> DepartmentItem
        {
            get { return departmentItem; }
            set { departmentItem = value; }
        }

        /// <summary>
        /// Device row that shows the device by Geraete_ID. Its ActiveItem is the backing value of
        /// the Device property.
        /// </summary>
        private DatabaseListItem<Device> deviceItem1;

        public DatabaseListItem<Device> DeviceItem1
        {
            get { return deviceItem1; }
            set { deviceItem1 = value; }
        }

        /// <summary>
        /// Second device row, showing the same device by Geraete_Bezeichnung. The Device setter
        /// writes both rows so they never show different devices.
        /// </summary>
        private DatabaseListItem<Device> deviceItem2;

        public DatabaseListItem<Device> DeviceItem2
        {
            get { return deviceItem2; }
            set { deviceItem2 = value; }
        }

        
		
		
		/// <summary>
		/// Returns the highlighted row, not a data object. Callers compare it by reference with the
		/// row fields.
		/// </summary>
		public TelverenListItem SelectedItem {
			get {
				return telverenList.SelectedItem;
			}
		}
		
		
		
		
		public Customer Customer {
			get {
				// Reads the row directly, so the property is only usable after the constructor has
				// created CustomerItem.
				return CustomerItem.ActiveItem;
			}
			set {
                // Reset department and device on changed customer
                if (value != CustomerItem.ActiveItem) {
                    Department = null;
                    Device = null;
                }

                // Loads a customer that is not yet resolved before its Devices list is read below.
                if (value != null && !value.Resolved)
                    value.Refresh();
                
                Program.ActiveCustomer = value;
				if (value != null) {
					// EmptyEntry and AllEntry are pseudo-departments whose device lists are
					// rebuilt from the customer here. For example, a customer with 5 devices, 2 of
					// them without a department, gives EmptyEntry 2 devices and AllEntry all 5.
					Department.EmptyEntry.Devices = value.Devices.Where(d => d.Department == null).ToList();
					Department.AllEntry.Devices = value.Devices;
                }
				CustomerItem.ActiveItem = value;
				// Persists Kunden_Index as text, or null when the customer is cleared.
				Config.SetSetting("LastCustomerIndex", value != null ? value.Kunden_Index.ToString() : null);
			}
		}
		
		public Department Department {
			get {
				return DepartmentItem.ActiveItem;
			}
			set {
                // Reset device on changed department
                if (value != DepartmentItem.ActiveItem) {
                    Device = null;
                }

                if (value != null && !value.Resolved)
                    value.Refresh();
                
                Program.ActiveDepartment = value;
                // The department is also stored on the active customer, so the customer carries
                // its own current department.
                if (Program.ActiveCustomer != null) Program.ActiveCustomer.ActiveDepartment = value;
				DepartmentItem.ActiveItem = value;
				// The two pseudo-entries are never saved as LastDepartmentId, so the last real
				// department stays stored. A null department passes this check and clears the
				// setting.
				if (Department.AllEntry != value && Department.EmptyEntry != value)
					Config.SetSetting("LastDepartmentId", value != null ? value.Id.ToString() : null);
			}
		}
		
		public Device Device {
			get {
                // Null-safe so that Refresh and the setters can read it before the device rows
                // exist.
                return DeviceItem1 == null ? null : DeviceItem1.ActiveItem;
			}
			set {

				// Switching to the device's department triggers the Department setter's nested
				// Device = null. That nested call clears the rows before this call fills them with
				// value.
				if (value != null && value.Department != Department) {
					Department = value.Department;
				}

                Program.ActiveDevice = value;

				// Both rows are written and refreshed so their displayed text follows the new
				// device.
				DeviceItem1.ActiveItem = value;
				DeviceItem2.ActiveItem = value;
				DeviceItem1.Refresh();
				DeviceItem2.Refresh();
                Program.ActiveDevice = value;
                
				// If the active department still differs from the device's, the customer is
				// switched too. The Customer setter's cascade can then clear Department and Device
				// again, which is why the device is re-asserted further down.
				if (value != null && value.Department != Department) {
					Customer = value.Customer;
					Department = value.Department;
				}
				
				// Rebuilds the pseudo-department device lists from the customer that is current
				// now, which may have just been changed above.
				if (Customer != null) {
					Department.EmptyEntry.Devices = Customer.Devices.Where(d => d.Department == null).ToList();
					Department.AllEntry.Devices = Customer.Devices;
				}
                // Written again because the nested Customer and Department setters above may have
                // set Device to null. Without these lines the rows and Program.ActiveDevice could
                // end up empty.
                Program.ActiveDevice = value;
				DeviceItem1.ActiveItem = value;
				DeviceItem2.ActiveItem = value;
				// Written last, so it overwrites the null that any nested Device = null call
				// stored.
				Config.SetSetting("LastDeviceIndex", value != null ? value.Geraete_Index.ToString() : null);
			}
		}
		
		
		
		
		
		/// <summary>
		/// Captures the selected list object before Refresh and restores it afterwards, so the same
		/// row stays highlighted when the form becomes active again.
		/// </summary>
		public override void OnSwitchTo() {
            base.OnSwitchTo();
            object itemBeforeUpdate = telverenList.SelectedObject;
            Refresh();
            this.telverenList.SelectedObject = itemBeforeUpdate; 
		}



        public override void Refresh()
        {
            base.Refresh();
            // Skipped when the rows do not exist yet. The customer and ident rows need an open
            // AppDb, while the department and name rows need a chosen customer.
            if (DatabaseItem != null)
            {
                DatabaseItem.Refresh();
                DatabaseItem.Enabled = true;
                CustomerItem.Enabled = Program.AppDb != null;
                DepartmentItem.Enabled = Customer != null;
                DeviceItem1.Enabled = Program.AppDb != null;
                DeviceItem2.Enabled = Customer != null;
            }

            // Button table: the database row offers New only. The customer row offers New when an
            // AppManager exists and Edit when a customer is set. The department and device rows
            // offer New when a customer is set and Edit when their own object is set. Any other
            // row hides both buttons.
            if (SelectedItem == DatabaseItem)
            {
                newButton.Visible = true;
                editButton.Visible = false;
            }
            else if (SelectedItem == CustomerItem)
            {
                newButton.Visible = Program.AppManager != null;
                editButton.Visible = Customer != null;
            }
            else if (SelectedItem == DepartmentItem)
            {
                newButton.Visible = Customer != null;
                editButton.Visible = Department != null;
            }
            else if (SelectedItem == DeviceItem1 || SelectedItem == DeviceItem2)
            {
                newButton.Visible = Customer != null;
                editButton.Visible = Device != null;
            }
            else
            { 
                newButton.Visible = false;
                editButton.Visible = false;
            }

            // The OK button appears only with a device, and pickDeviceButton_Click relies on this
            // because it dereferences Device without a check.
            selectButton.Visible = Device != null;
        }
        /// <summary>
        /// Disposed in Dispose only when not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

		
		
		public SelectDeviceForm() {
			InitializeComponent();

            // Set before the rows are built, so Instance is valid as soon as construction
            // finishes.
            instance = this;

            // Drawing is suspended while the list is cleared and refilled, then resumed once all
            // rows are added.
            telverenList.SuspendDrawing(false);
            telverenList.Clear();
            
            // Each row is created from the matching Program active value and wired to its own
            // click handler. The device rows also pass the property name they display.
            DatabaseItem = new DatabaseListItem<IDatabase>(telverenList, "Datenbank", Program.AppDb, new EventHandler(changeDb), null, false);
            CustomerItem = new DatabaseListItem<Customer>(telverenList, "Kunde", Program.ActiveCustomer, new EventHandler(selectCustomer), null, false);
            DepartmentItem = new DatabaseListItem<Department>(telverenList, "Abteilung", Program.ActiveDepartment, new EventHandler(selectDepartment), null, false);
            DeviceItem1 = new DatabaseListItem<Device>(telverenList, "Ident-Nr.", Program.ActiveDevice, new EventHandler(selectDeviceByCode), "Geraete_ID", false);
            DeviceItem2 = new DatabaseListItem<Device>(telverenList, "Bezeichnung", Program.ActiveDevice, new EventHandler(selectDeviceByName), "Geraete_Bezeichnung", false);

            // The order of AddItem calls is the order of the rows on screen, with a spacer last.
            telverenList.AddItem(DatabaseItem, true);
            telverenList.AddItem(CustomerItem, true);
            telverenList.AddItem(DepartmentItem, true);
            telverenList.AddItem(DeviceItem1, true);
            telverenList.AddItem(DeviceItem2, true);
            telverenList.AddSpacer(true);



            telverenList.ResumeDrawing(false);
		}

		private void backButton_Click(object sender, EventArgs e) {
            // Goes through the Device setter, so Program.ActiveDevice and LastDeviceIndex are
            // cleared before the form is popped.
            instance.Device = null;
            Pop(1);
		}
		
		
		private void telverenList_SelectedItemChanged(object sender, EventArgs e) {
			// Every change of the highlighted row re-evaluates which buttons are visible.
			this.Refresh();
		}

        private void pickDeviceButton_Click(object sender, EventArgs e)
        {
            // The form only closes when the device has both a ProtectionClass and a RuleSet.
            // Otherwise an error is shown and the form stays open.
            if (Device.ProtectionClass == null || Device.RuleSet == null)
            {
                InformationPopup.ShowError("Beim ausgewählten Gerät sind nicht alle Daten hinterlegt. Bitte die Gerätedaten vervollständigen");
            }
            else
            Pop(1);
		}
		
		
		public void CreateCustomer() {
            SwitchTo("Edit customer", true, false);
			// Opens the customer editor with a newly created customer. selectCustomer calls this
			// when the database has no customers.
			EditCustomerForm.Instance.Customer = Customer.Create();
		}

        public void CreateDepartment()
        {
            if (Customer != null)
            {
                // The keyboard result arrives in a callback. Empty input is ignored, and the
                // returned department goes through the Department setter, which clears the device.
                // Exceptions are only logged.
                KeyboardForm.GetValue<string>((name) =>
                {
                    try
                    {
                        if (!StringTools.IsEmpty(name))
                        {
                            Department = Customer.GetOrCreateDepartment(name);
                        }
                    } catch (Exception e) { Globals.Logger.LogException(e); }
                }, "Name der Abteilung");
            }
            else InformationPopup.Show(Telveren.Globals.Translator.@_("Bitte wählen Sie zunächst einen Kunden."));
        }

        public void CreateDevice()
        {
            if (Customer != null)
            {
                KeyboardForm.GetValue<string>((id) =>
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(id))
                        {
                            SwitchTo("Edit device", true, false);
                            // Only the text before the first ';' becomes the ID, so "A1;B2" gives
                            // "A1". Either pseudo-department is mapped to null so the new device
                            // gets no department, and the current device is passed along.
                            EditDeviceForm.Instance.Device = Device.Create(Customer, ((Department == Department.AllEntry || Department == Department.EmptyEntry) ? null : Department), id.Split(';')[0], Device); ;
                        }
                    } catch (Exception e) { Globals.Logger.LogException(e); }
                }, "Geräte ID");
            }
            else InformationPopup.Show(Telveren.Globals.Translator.@_("Bitte wählen Sie zunächst einen Kunden."));
        }


        public void changeDb(object sender, EventArgs e)
        {
            try
            {
                // Continues only when SelectAppDb reports a selection. Refresh runs in either
                // case.
                if (SelectDbForm.SelectAppDb(false))
                {
                    if (Program.AppDb != null)
                    {
                        Globals.Loading = true;

                        // With exactly one row in Kunden, that customer is selected automatically;
                        // otherwise the customer is cleared. The cast requires the query result to
                        // be a boxed long, and any other type throws into the catch below.
                        if ((long)Program.AppDb.GetValueByQuery("SELECT COUNT(*) FROM Kunden") == 1)
                        {
                            foreach (Customer c in Program.AppManager.GetAll<Customer>())
                            {
                                Customer = c;
                                break;
                            }
                        }
                        else
                        {
                            Customer = null;
                        }
                        // Clears the department directly rather than through the setter, so
                        // LastDepartmentId is left unchanged.
                        DepartmentItem.ActiveItem = null;
                        Program.ActiveDepartment = null;

                        Globals.Loading = false;
                    }
                    DatabaseItem.ActiveItem = Program.AppDb;
                }
                Refresh();
            }
            catch (Exception exc) {
                // In remote mode the error goes to the remote side and the log. Otherwise the
                // global handler shows it. A failure in that handling is itself only logged. The
                // other handlers follow the same pattern.
                try
                {
                    if (RemoteController.Instance.IsRemote())
                    {
                        RemoteProtocol.Error.Send("Look at screen:" + exc.Message);
                        Globals.Logger.LogException(exc);
                    }
                    else Globals.HandleException(exc, false);
                }
                catch (Exception handlerExc) { Globals.Logger.LogException(handlerExc); }
            }
        }

        public void selectCustomer(object sender, EventArgs e)
        {
            try
            {
                if (Program.AppManager != null)
                {
                    // Customers are sorted by Kunden_Name. The count chooses the picker: none
                    // offers to create one, 29 uses a combo list, and 30 or more uses the keyboard
                    // with the list as suggestions.
                    var customers = Program.AppManager.GetAll<Customer>().OrderBy(d => d.Kunden_Name).ToList();
                    if (customers.Count == 0)
                    {
                        if (QuestionPopup.ShowDialog(Globals.Translator.@_("Keine Kunden gefunden"), Globals.Translator.@_("Es sind keine Kunden vorhanden. Möchten Sie einen neuen anlegen?"), "Ja", "", "Nein"))
                        {
                            CreateCustomer();
                        }
                    }
                    else
                    {
                        if (customers.Count < 30)
                        {
                            // A null result means nothing was chosen, so the current customer
                            // stays.
                            var cust = TelverenComboBoxOptionsForm.GetValue<Customer>("Kunde", customers, Customer);
                            Globals.ShowWait(Globals.Translator.@_("Lade Kunden..."));
                            if (cust != null)
                            {
                                Customer = cust;
                                // Clears the department even when the same customer was chosen
                                // again, then moves the highlight to the ident row as the next
                                // step.
                                Department = null;
                                Refresh();
                                telverenList.SelectedItem = DeviceItem1;
                            }
                            Globals.CloseWait();
                        }
                        else
                        {
                            KeyboardForm.GetValue<string>((selctedCustomer) =>
                            {
                                try
                                {
                                    if (selctedCustomer != null)
                                    {
                                        try
                                        {
                                            // Matches by exact Kunden_Name. No match yields null,
                                            // which the setter accepts and which clears the
                                            // customer. An exception from the lookup is logged and
                                            // reported to the user.
                                            this.Customer = customers.Find(x => x.Kunden_Name.Equals(selctedCustomer));
                                        }
                                        catch (Exception ee)
                                        {
                                            Globals.Logger.LogException(ee);
                                            InformationPopup.Show("Es wurde kein gültiger Kunde ausgewählt.");
                                        }
                                    }
                                    Globals.ShowWait(Globals.Translator.@_("Lade Kunden..."));
                                    if (this.Customer != null)
                                    {
                                        // The device is cleared before the department, then the
                                        // highlight moves to the ident row.
                                        this.Device = null;
                                        this.Department = null;
                                        this.Refresh();
                                        telverenList.SelectedItem = DeviceItem1;
                                    }
                                    Globals.CloseWait();
                                }
                                catch (Exception ee)
                                {
                                    Globals.Logger.LogException(ee);
                                }
                            }, "Kunde", "", null, null, customers);
                        }    
                    }
                }
            }
            catch (Exception ex)
            {
                if (RemoteController.Instance.IsRemote())
                {
                    RemoteProtocol.Error.Send("Look at screen:" + ex.Message);
                    Globals.Logger.LogException(ex);
                }
                else Globals.HandleException(ex, false);
            }
        }

        

        public void selectDepartment(object sender, EventArgs e)
        {
            try
            {
                if (Program.AppManager != null && Customer != null)
                {
                    // The picker list always starts with the two pseudo-departments, followed by
                    // the customer's departments sorted by Name.
                    var departments = new List<Department>();
                    departments.Add(Department.EmptyEntry);
                    departments.Add(Department.AllEntry);
                    foreach (Department d in Customer.Departments.OrderBy(d => d.Name))
                    {
                        departments.Add(d);
                    }

                    if (departments.Count == 0)
                    {
                        if (QuestionPopup.ShowDialog(Globals.Translator.@_("Keine Abteilungen gefunden"), Globals.Translator.@_("Es sind keine Abteilungen vorhanden. Möchten Sie eine neue anlegen?"), "Ja", "", "Nein"))
                        {
                            CreateDepartment();
                        }
                    }
                    else
                    {
                        var department = TelverenComboBoxOptionsForm.GetValue<Department>(
                                "Abteilung",
                                departments,
                                Department
                         );
                        Globals.ShowWait(Globals.Translator.@_("Lade Abteilung..."));
                        // Whatever the picker returns is passed to the Department setter, which
                        // clears the device when the department changes.
                        Department = department;
                        Refresh();
                        telverenList.SelectedItem = DepartmentItem;
                        Globals.CloseWait();
                    }
                }
            }
            catch (Exception ex) {
                if (RemoteController.Instance.IsRemote())
                {
                    RemoteProtocol.Error.Send("Look at screen:" + ex.Message);
                    Globals.Logger.LogException(ex);
                }
                else Globals.HandleException(ex, false); 
            }
        }

        public void selectDeviceByCode(object sender, EventArgs e)
        {
            try
            {
                if (Program.AppManager != null)
                {
                    // Unlike selectDeviceByName, this shows an error when no customer is set.
                    if (Customer == null)
                    {
                        InformationPopup.ShowError(Globals.Translator.@_("Kein Kunde ausgewählt!"));
                        return;
                    }
                    List<Device> devices;
                    // The device pool is the department's devices, loaded first if needed, or all
                    // of the customer's devices. The pseudo-departments carry the lists built in
                    // the Customer setter.
                    if (Department != null)
                    {
                        if (!Department.Resolved) Department.Refresh();
                        devices = Department.Devices;
                    }
                    else
                    {
                        devices = Customer.Devices;
                    }

                    if (devices == null || devices.Count == 0)
                    {
                        if (QuestionPopup.ShowDialog(Globals.Translator.@_("Kein Geräte gefunden"), Globals.Translator.@_("Es sind keine Geräte vorhanden. Möchten Sie ein neues Gerät anlegen?"), "Ja", "", "Nein"))
                        {
                            CreateDevice();
                        }
                    }
                    else
                    {
                        // The keyboard offers the devices as suggestions, and onDeviceIdentEntered
                        // resolves the entered text.
                        KeyboardForm.GetValue<string>(onDeviceIdentEntered, "Ident-Nr.", "", null, null, devices);
                    }
                }
            }
            catch (Exception ex) {
                if (RemoteController.Instance.IsRemote())
                {
                    RemoteProtocol.Error.Send("Look at screen:" + ex.Message);
                    Globals.Logger.LogException(ex);
                }
                else Globals.HandleException(ex, false);
            }
        }

        public void selectDeviceByName(object sender, EventArgs e)
        {
            try
            {
                // Does nothing without a customer. Apart from that, the pool is chosen as in
                // selectDeviceByCode.
                if (Program.AppManager != null && Customer != null)
                {

                    List<Device> devices;
                    if (Department != null)
                    {
                        if (!Department.Resolved)
                            Department.Refresh();
                        devices = Department.Devices;
                    }
                    else
                    {
                        devices = Customer.Devices;
                    }

                    if (devices == null || devices.Count == 0)
                    {
                        if (QuestionPopup.ShowDialog(Globals.Translator.@_("Kein Geräte gefunden"), Globals.Translator.@_("Es sind keine Geräte vorhanden. Möchten Sie ein neues Gerät anlegen?"), "Ja", "", "Nein"))
                        {
                            CreateDevice();
                        }
                    }
                    else
                    {
                        var device = TelverenComboBoxOptionsForm.GetValue<Device>(
                            "Prüfling",
                            devices,
                                Device
                        );
                        // A null result leaves the device as it is. Otherwise the name row is
                        // highlighted.
                        if (device != null)
                        {
                            Device = device;
                            this.Refresh();
                            telverenList.SelectedItem = DeviceItem2;
                        }
                    }
                }
            }
            catch (Exception ex) {
                if (RemoteController.Instance.IsRemote())
                {
                    RemoteProtocol.Error.Send("Look at screen:" + ex.Message);
                    Globals.Logger.LogException(ex);
                }
                else Globals.HandleException(ex, false); 
            }
        }
		
		private void newButton_Click(object sender, System.EventArgs e) {
			try {


                // Acts on the highlighted row. For the database row, a new database is created
                // from the entered name, and on success the customer is cleared and the row shows
                // the new AppDb.
                if (SelectedItem == this.DatabaseItem)
                {
                    KeyboardForm.GetValue<string>((name) =>
                    {
                        try
                        {
                            if (name != null)
                            {
                                if (Updater.CreateAppDb(name))
                                {
                                    Customer = null;
                                    DatabaseItem.ActiveItem = Program.AppDb;
                                    Refresh();
                                }
                            }
                        }
                        catch (Exception exc) { Globals.Logger.LogException(exc); }
                    }, "Name der Datenbank");
                }
                else     
                if (this.SelectedItem == this.CustomerItem) {
                    SwitchTo("Edit customer", true, false);
					EditCustomerForm.Instance.Customer = Customer.Create();
                }
                else if (this.SelectedItem == this.DepartmentItem && Customer != null)
                {
                    KeyboardForm.GetValue<string>((name) =>
                    {
                        try
                        {
                            if (!StringTools.IsEmpty(name))
                            {
                                Department = Customer.GetOrCreateDepartment(name);
                            }
                        } catch (Exception z) { Globals.Logger.LogException(z); }
                    }, "Name der Abteilung");
                }
                else if (this.SelectedItem == this.DeviceItem1 || this.SelectedItem == this.DeviceItem2) {
                    KeyboardForm.GetValue<string>((id) =>
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(id))
                            {
                                SwitchTo("Edit device", true, false);
                                // The ID is cut at the first ';', and the active Department,
                                // including a pseudo-entry, is passed unchanged.
                                EditDeviceForm.Instance.Device = Device.Create(Customer, Department, id.Split(';')[0], Device);
                            }
                        }
                        catch (Exception er) { Globals.Logger.LogException(er); }
                    }, "Geräte ID");
				} else {
					MessageBox.Show("TODO!");
				}
			} catch (Exception ex) {
				if (RemoteController.Instance.IsRemote())
                {
                    RemoteProtocol.Error.Send("Look at screen:" + ex.Message);
                    Globals.Logger.LogException(ex);
                }
                else Globals.HandleException(ex, false); 
			}
        }
		
		
		
		private void editButton_Click(object sender, System.EventArgs e) {
			try {

				// For the database row, Edit reuses changeDb to pick another database.
				if (this.SelectedItem == DatabaseItem)
                {
                    this.changeDb(sender, e);
                }
                else if (this.SelectedItem == this.CustomerItem) {
					SwitchTo("Edit customer", true, false);
					EditCustomerForm.Instance.Customer = Customer;
                }
                else if (this.SelectedItem == this.DepartmentItem)
                {
                    // Prefills the current name. Non-empty input renames and saves the department,
                    // then redraws only its row.
                    KeyboardForm.GetValue<string>((name) =>
                    {
                        try
                        {
                            if (!StringTools.IsEmpty(name))
                            {
                                Department.Name = name;
                                Department.Save();
                                departmentItem.Refresh();
                            }
                        } catch (Exception x) { Globals.Logger.LogException(x); }
                    }, "Abteilung", Department.Name);
                }
                else if (this.SelectedItem == this.DeviceItem1 || this.SelectedItem == this.DeviceItem2) {
					// Opens the device editor on the currently selected device.
					SwitchTo("Edit device", true, false);
					EditDeviceForm.Instance.Device = Device;
				} else {
					System.Windows.Forms.MessageBox.Show("TODO!");
				}
			} catch (Exception ex) {
				if (RemoteController.Instance.IsRemote())
                {
                    RemoteProtocol.Error.Send("Look at screen:" + ex.Message);
                    Globals.Logger.LogException(ex);
                }
                else Globals.HandleException(ex, false);
            }
		}
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// Releases the designer components before the base form disposes.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectDeviceForm));
			this.backButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
			this.selectButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
			this.newButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
			this.editButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
			this.telverenList = new Telveren.Gui.Controls.TelverenList();
			this.mainPanel.SuspendLayout();
			this.footerPanel.SuspendLayout();
			this.footerTelverenPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainPanel
			// 
			this.mainPanel.Controls.Add(this.telverenList);
			this.mainPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.mainPanel.Size = new System.Drawing.Size(800, 344);
			// 
			// footerPanel
			// 
			this.footerPanel.Controls.Add(this.editButton);
			this.footerPanel.Controls.Add(this.newButton);
			this.footerPanel.Controls.Add(this.selectButton);
			this.footerPanel.Controls.Add(this.backButton);
			this.footerPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.footerPanel.Size = new System.Drawing.Size(800, 64);
			// 
			// burgerMenu
			// 
			this.burgerMenu.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
			this.burgerMenu.Location = new System.Drawing.Point(759, 2);
			// 
			// footerTelverenPanel
			// 
			this.footerTelverenPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
			this.footerTelverenPanel.Location = new System.Drawing.Point(0, 396);
			this.footerTelverenPanel.Size = new System.Drawing.Size(800, 64);
			// 
			// backButton
			// 
			this.backButton.AlignDivisor = 1.5F;
			this.backButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.backButton.Angle = 90;
			this.backButton.AutoTranslate = true;
			this.backButton.BackColor2 = null;
			this.backButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("backButton.BackgroundImage")));
			this.backButton.Border = false;
			this.backButton.BorderColor = System.Drawing.Color.Black;
			this.backButton.BorderWidth = 0;
			this.backButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.SecondaryStyle;
			this.backButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
			this.backButton.DoubleBuffered = false;
			this.backButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
			this.backButton.ForeColor = System.Drawing.Color.White;
			this.backButton.IgnoreClickEvent = false;
			this.backButton.Image = null;
			this.backButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundBack.png";
			this.backButton.IsVisible = true;
			this.backButton.Location = new System.Drawing.Point(488, 6);
			this.backButton.Name = "backButton";
			this.backButton.Size = new System.Drawing.Size(120, 44);
			this.backButton.StyleClass = null;
			this.backButton.StyleId = "button";
			this.backButton.TabIndex = 9;
			this.backButton.Text = "Zurück";
			this.backButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
			this.backButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
			this.backButton.Transparent = false;
			this.backButton.Click += new System.EventHandler(this.backButton_Click);
			// 
			// selectButton
			// 
			this.selectButton.AlignDivisor = 1.5F;
			this.selectButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.selectButton.Angle = 90;
			this.selectButton.AutoTranslate = true;
			this.selectButton.BackColor2 = null;
			this.selectButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("selectButton.BackgroundImage")));
			this.selectButton.Border = false;
			this.selectButton.BorderColor = System.Drawing.Color.Black;
			this.selectButton.BorderWidth = 0;
			this.selectButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.SecondaryStyle;
			this.selectButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
			this.selectButton.DoubleBuffered = false;
			this.selectButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
			this.selectButton.ForeColor = System.Drawing.Color.White;
			this.selectButton.IgnoreClickEvent = false;
			this.selectButton.Image = null;
			this.selectButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundStart.png";
			this.selectButton.IsVisible = true;
			this.selectButton.Location = new System.Drawing.Point(32, 6);
			this.selectButton.Name = "selectButton";
			this.selectButton.Size = new System.Drawing.Size(120, 44);
			this.selectButton.StyleClass = null;
			this.selectButton.StyleId = "button";
			this.selectButton.TabIndex = 18;
			this.selectButton.Text = "OK";
			this.selectButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
			this.selectButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
			this.selectButton.Transparent = false;
			this.selectButton.Click += new System.EventHandler(this.pickDeviceButton_Click);
			// 
			// newButton
			// 
			this.newButton.AlignDivisor = 1.75F;
			this.newButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.newButton.Angle = 90;
			this.newButton.AutoTranslate = true;
			this.newButton.BackColor2 = null;
			this.newButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("newButton.BackgroundImage")));
			this.newButton.Border = false;
			this.newButton.BorderColor = System.Drawing.Color.Black;
			this.newButton.BorderWidth = 0;
			this.newButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.SecondaryStyle;
			this.newButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
			this.newButton.DoubleBuffered = false;
			this.newButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
			this.newButton.ForeColor = System.Drawing.Color.White;
			this.newButton.IgnoreClickEvent = false;
			this.newButton.Image = null;
			this.newButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundNew.png";
			this.newButton.IsVisible = true;
			this.newButton.Location = new System.Drawing.Point(184, 6);
			this.newButton.Name = "newButton";
			this.newButton.Size = new System.Drawing.Size(120, 44);
			this.newButton.StyleClass = null;
			this.newButton.StyleId = "button";
			this.newButton.TabIndex = 19;
			this.newButton.Text = "Neu";
			this.newButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
			this.newButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
			this.newButton.Transparent = false;
			this.newButton.Click += new System.EventHandler(this.newButton_Click);
			// 
			// editButton
			// 
			this.editButton.AlignDivisor = 1.5F;
			this.editButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.editButton.Angle = 90;
			this.editButton.AutoTranslate = true;
			this.editButton.BackColor2 = null;
			this.editButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("editButton.BackgroundImage")));
			this.editButton.Border = false;
			this.editButton.BorderColor = System.Drawing.Color.Black;
			this.editButton.BorderWidth = 0;
			this.editButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.SecondaryStyle;
			this.editButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
			this.editButton.DoubleBuffered = false;
			this.editButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
			this.editButton.ForeColor = System.Drawing.Color.White;
			this.editButton.IgnoreClickEvent = false;
			this.editButton.Image = null;
			this.editButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundChange.png";
			this.editButton.IsVisible = true;
			this.editButton.Location = new System.Drawing.Point(336, 6);
			this.editButton.Name = "editButton";
			this.editButton.Size = new System.Drawing.Size(120, 44);
			this.editButton.StyleClass = null;
			this.editButton.StyleId = "button";
			this.editButton.TabIndex = 20;
			this.editButton.Text = "Ändern";
			this.editButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
			this.editButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
			this.editButton.Transparent = false;
			this.editButton.Click += new System.EventHandler(this.editButton_Click);
			// 
			// telverenList
			// 
			this.telverenList.Angle = 90;
			this.telverenList.AutoTranslate = false;
			this.telverenList.BackColor2 = null;
			this.telverenList.BackgroundImage = null;
			this.telverenList.Border = false;
			this.telverenList.BorderColor = System.Drawing.Color.Black;
			this.telverenList.BorderWidth = 0;
			this.telverenList.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
			this.telverenList.DisabledRefresh = false;
			this.telverenList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.telverenList.DoubleBuffered = false;
			this.telverenList.IgnoreClickEvent = false;
			this.telverenList.ImagePath = null;
			this.telverenList.IsVisible = true;
			this.telverenList.Location = new System.Drawing.Point(0, 0);
			this.telverenList.Maximum = null;
			this.telverenList.Minimum = null;
			this.telverenList.MinWidth = 0;
			this.telverenList.Name = "telverenList";
			this.telverenList.PerformClickEvent = false;
			this.telverenList.PersistentObject = null;
			this.telverenList.ReadOnly = false;
			this.telverenList.Scrollable = true;
			this.telverenList.SelectableItems = true;
			this.telverenList.SelectedItem = null;
			this.telverenList.SelectedItemsValue = null;
			this.telverenList.SelectedObject = null;
			this.telverenList.SelectedObject2 = null;
			this.telverenList.Size = new System.Drawing.Size(800, 344);
			this.telverenList.SoftBorder = false;
			this.telverenList.StyleClass = null;
			this.telverenList.StyleId = null;
			this.telverenList.TabIndex = 1;
			this.telverenList.Text = "telverenList1";
			this.telverenList.Transparent = true;
			this.telverenList.SelectedItemChanged += new System.EventHandler(this.telverenList_SelectedItemChanged);
			// 
			// SelectDeviceForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(800, 460);
			this.HeaderSubImage = "Settings.png";
			this.Ident = "SelectDevice";
			this.Name = "SelectDeviceForm";
			this.Text = "Geräte-Suche";
			this.mainPanel.ResumeLayout(false);
			this.footerPanel.ResumeLayout(false);
			this.footerTelverenPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

        /// <summary>
        /// Tries lookups in order until one finds a device. First it looks up the whole text for
        /// the customer. Next it tries the first part split by Device.Separator, trimmed. Then, if
        /// the text contains ';', it tries each ';' part. Finally it tries the text before " - "
        /// for any customer. For example, "A12 - Pump" reaches the last step and looks up "A12".
        /// </summary>
        private void onDeviceIdentEntered(string ident)
        {
            try
            {
                if (ident != null)
                {
                    string str = ident;
                    Device d = Device.GetById(str, Customer);
                    if (d == null)
                    {
                        string[] idents = StringTools.Split(ident, Device.Separator);
                        if (idents.Length > 0)
                        {
                            // From here on, ident holds the trimmed first part, while str keeps
                            // the full entry for the final lookup.
                            ident = idents[0].Trim();
                            d = Device.GetById(ident, Customer);
                        }
                    }
                    if (d == null)
                    {
                        if (ident.Contains(';'))
                        {
                            foreach (string match in ident.Split(';'))
                            {
                                d = Device.GetById(match, Customer);
                                if (d != null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    if (d == null)
                    {
                        int separatorIndex = str.IndexOf(" - ");
                        if (separatorIndex != -1)
                        {
                            d = Device.GetById(str.Substring(0, separatorIndex));
                        }
                    }

                    if (d != null)
                    {
                        // The customer is set before the device because the Customer setter clears
                        // the device when the customer changes.
                        Customer = d.Customer;
                        Device = d;
                        this.Refresh();
                        telverenList.SelectedItem = DeviceItem1;
                    }
                    else
                    {
                        // The message shows ident, which may already be the trimmed first part
                        // rather than the full entry.
                        if (QuestionPopup.ShowDialog(Globals.Translator.@_("Kein Gerät gefunden"), Globals.Translator.@_("Es wurde kein Gerät unter dieser ID $1 gefunden. Möchten Sie ein neues Gerät anlegen?", ident), "Ja", "", "Nein"))
                        {
                            if (Customer == null)
                            {
                                InformationPopup.ShowSave(
                                Globals.Translator.@_("Achtung"),
                                Globals.Translator.Translate("Bitte wählen Sie zunächst einen Kunden")
                                );
                            }
                            else
                            {
                                SwitchTo("Edit device", true, false);
                                // Creates the device from the text before the first ';' and opens
                                // it in the editor, as the New button does.
                                EditDeviceForm.Instance.Device = Device.Create(Customer, Department, ident.Split(';')[0], Device);
                            }
                        }
                    }
                }
            } catch (Exception e) { Globals.Logger.LogException(e); }
        }
	}
}

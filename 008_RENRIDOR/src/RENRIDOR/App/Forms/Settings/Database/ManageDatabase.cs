using System;
using System.Collections.Generic;
using System.Linq;
using RENRIDOR.Core.Model.App;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Input;

namespace RENRIDOR.App.Forms.Settings.Database
{
    /// <summary>
    /// Datenbank verwalten ("Manage Database", aus dem Hauptmenü und dem Favoriten 2 des Smart-Menüs):
    /// Kunde, Abteilung und Gerät der geöffneten Prüfdatenbank wählen und mit "Ändern" den Kunden
    /// ("Edit customer") oder das Gerät ("Edit device") bearbeiten. Die Bearbeitungsbildschirme
    /// geben gespeicherte Kunden und Geräte über Instance zurück.
    /// </summary>
    public class ManageDatabase : TelverenMenuForm
    {
        /// <summary>Der zuletzt erzeugte Bildschirm (es gibt nur einen, über "Manage Database").</summary>
        public static ManageDatabase Instance { get; set; }

        private TelverenList telverenList;
        private TelverenButtonSmallDark saveButton;
        private TelverenButtonSmallDark backButton;
        private DatabaseListItem<Customer> customerItem;
        private DatabaseListItem<Department> departmentItem;
        private DatabaseListItem<Device> deviceItem;
        private Customer customer;
        private Department department;
        private Device device;

        public ManageDatabase()
        {
            InitializeComponent();
            Instance = this;
        }

        /// <summary>Der gewählte Kunde; ein anderer Kunde leert Abteilung und Gerät.</summary>
        public Customer Customer
        {
            get { return customer; }
            set
            {
                if (value != customer)
                {
                    department = null;
                    device = null;
                }
                customer = value;
                Refresh();
            }
        }

        /// <summary>Die gewählte Abteilung; eine andere Abteilung leert das Gerät.</summary>
        public Department Department
        {
            get { return department; }
            set
            {
                if (value != department)
                    device = null;
                department = value;
                Refresh();
            }
        }

        public Device Device
        {
            get { return device; }
            set
            {
                device = value;
                Refresh();
            }
        }

        public override void OnSwitchTo()
        {
            Refresh();
            base.OnSwitchTo();
        }

        public override void Refresh()
        {
            telverenList.Clear();
            customerItem = new DatabaseListItem<Customer>(telverenList, "Kunde", customer, selectCustomer);
            telverenList.AddItem(customerItem, true);
            telverenList.AddSpacer(true);
            departmentItem = new DatabaseListItem<Department>(telverenList, "Abteilung", department, selectDepartment, "Name");
            telverenList.AddItem(departmentItem, true);
            telverenList.AddSpacer(true);
            deviceItem = new DatabaseListItem<Device>(telverenList, "Gerät", device, selectDevice);
            telverenList.AddItem(deviceItem, true);
            telverenList.AddSpacer(true);
            base.Refresh();
        }

        private void selectCustomer(object sender, EventArgs e)
        {
            if (Program.AppManager == null)
                return;
            KeyboardForm.GetValue<Customer>(c => { if (c != null) Customer = c; }, "Kunde", null, null, null, Program.AppManager.GetAll<Customer>());
        }

        private void selectDepartment(object sender, EventArgs e)
        {
            if (customer == null)
                return;
            KeyboardForm.GetValue<Department>(d => { if (d != null) Department = d; }, "Abteilung", null, null, null, customer.Departments, false, false, false, "Name");
        }

        private void selectDevice(object sender, EventArgs e)
        {
            if (customer == null)
                return;
            IEnumerable<Device> devices = department != null ? department.Devices : customer.Devices;
            KeyboardForm.GetValue<Device>(d => { if (d != null) Device = d; }, "Gerät", null, null, null, devices);
        }

        /// <summary>
        /// Bearbeitet das gewählte Gerät, sonst den gewählten Kunden.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            string ident = device != null ? "Edit device" : "Edit customer";
            if (customer == null || !RegisteredForms.ContainsKey(ident))
                return;
            dynamic form = SwitchTo(ident, true, false);
            if (device != null)
                form.Device = device;
            else
                form.Customer = customer;
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            Pop();
        }

        private void InitializeComponent()
        {
            this.telverenList = new TelverenList();
            this.saveButton = new TelverenButtonSmallDark();
            this.backButton = new TelverenButtonSmallDark();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.SuspendLayout();
            this.telverenList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.telverenList.Name = "telverenList";
            this.telverenList.Scrollable = true;
            this.mainPanel.Controls.Add(this.telverenList);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.saveButton.AutoTranslate = true;
            this.saveButton.ButtonStyle = TelverenButtonStyle.ImageAndText;
            this.saveButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.saveButton.ForeColor = System.Drawing.Color.White;
            this.saveButton.Location = new System.Drawing.Point(530, 8);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(120, 44);
            this.saveButton.Text = "Ändern";
            this.saveButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.saveButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.saveButton.Click += new EventHandler(this.saveButton_Click);
            this.footerPanel.Controls.Add(this.saveButton);
            this.backButton.AutoTranslate = true;
            this.backButton.ButtonStyle = TelverenButtonStyle.ImageAndText;
            this.backButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.backButton.ForeColor = System.Drawing.Color.White;
            this.backButton.Location = new System.Drawing.Point(670, 8);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(120, 44);
            this.backButton.Text = "Zurück";
            this.backButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.backButton.Click += new EventHandler(this.backButton_Click);
            this.footerPanel.Controls.Add(this.backButton);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.Ident = "Manage Database";
            this.Name = "ManageDatabase";
            this.Text = "Datenbank";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

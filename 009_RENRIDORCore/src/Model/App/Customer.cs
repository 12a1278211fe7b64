using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Telveren.Core.Data;
using Telveren.Core.Util;
using static Telveren.Globals; using DataManager = Telveren.Core.Data.DataManager;
using Telveren.Measure;
using Telveren.Measure.Data;
using Newtonsoft.Json;
using Telveren.Graphic;
using Telveren.Db.Globals;
using Telveren.Db.Report;


namespace RENRIDOR.Core.Model.App
{
    #region CUSTOMERS
    /// <summary>
    /// Datenbankobjekt Kunde
    /// </summary>
    [DbTable(Name = "Kunden")]
    public class Customer : PersistentObject
    {
        private int _devCount = 0;
        private List<string> _allIdents = null;

        /// <summary>
        /// Erzeugt ein neues Kunden-Objekt
        /// </summary>
        public static Customer Create()
        {
            // Customers are created through the "app" data manager so the DbTable and DbColumn
            // mapping applies.
            Customer customer = DataManager.GetInstance("app").Create<Customer>();
            return customer;
        }

        /// <summary>
        /// Daten von Kunde sowie verknüpften Geräten und Abteilungen erneut aus
        /// Datenbank holen.
        /// </summary>
        public void refreshData()
        {
            // save database fetching process by getting this directly
            Customer customerUpdate = DataManager.GetInstance("app").GetWhereFast<Customer>("Kunden_Index=" + Kunden_Index)[0];
            Kunden_Strasse = customerUpdate.Kunden_Strasse;
            Kunden_PLZ = customerUpdate.Kunden_PLZ;
            Kunden_Wohnort = customerUpdate.Kunden_Wohnort;
            Kunden_Rufnummer = customerUpdate.Kunden_Rufnummer;
            Kunden_Bemerkung = customerUpdate.Kunden_Bemerkung;
            Kunden_Fax = customerUpdate.Kunden_Fax;
            Kunden_Email = customerUpdate.Kunden_Email;
            Kunden_Ansprechpartner = customerUpdate.Kunden_Ansprechpartner;
            Ansprechpartner_Abteilung = customerUpdate.Ansprechpartner_Abteilung;
            Ansprechpartner_Rufnummer = customerUpdate.Ansprechpartner_Rufnummer;
            Ansprechpartner_Email = customerUpdate.Ansprechpartner_Email;
            Aenderungsdatum = customerUpdate.Aenderungsdatum;
            Kunden_Nummer = customerUpdate.Kunden_Nummer;
            // Devices are read again, including those out of service, so Devices and AllIdents see
            // the new set on their next read.
            DataTable dt = DataManager.GetInstance("app").GetDataTable<Device>("Geraete_Kunden_Index=" + Kunden_Index);
            _Devices = dt.ToList<Device>();
            // Departments and ActiveDepartment take the object references of the freshly loaded
            // customer instead of copies.
            Departments = customerUpdate.Departments;
            ActiveDepartment = customerUpdate.ActiveDepartment;
        }

        [DbColumn(IsPrimaryKey = true, IsGeneratedKey = true, ReadOnly = true, Name = "Kunden_Index")]
        public long Kunden_Index { get; set; }
        [DbColumn(Name = "Kunden_Name")]
        public string Kunden_Name { get; set; }
        [DbColumn(Name = "Kunden_Strasse")]
        public string Kunden_Strasse { get; set; }
        [DbColumn(Name = "Kunden_PLZ")]
        public string Kunden_PLZ { get; set; }
        [DbColumn(Name = "Kunden_Wohnort")]
        public string Kunden_Wohnort { get; set; }
        [DbColumn(Name = "Kunden_Rufnummer")]
        public string Kunden_Rufnummer { get; set; }
        [DbColumn(Name = "Kunden_Bemerkung")]
        public string Kunden_Bemerkung { get; set; }
        [DbColumn(Name = "Kunden_Fax")]
        public string Kunden_Fax { get; set; }
        [DbColumn(Name = "Kunden_Email")]
        public string Kunden_Email { get; set; }
        [DbColumn(Name = "Kunden_Ansprechpartner")]
        public string Kunden_Ansprechpartner { get; set; }
        [DbColumn(Name = "Ansprechpartner_Abteilung")]
        public string Ansprechpartner_Abteilung { get; set; }
        [DbColumn(Name = "Ansprechpartner_Rufnummer")]
        public string Ansprechpartner_Rufnummer { get; set; }
        [DbColumn(Name = "Ansprechpartner_Email")]
        public string Ansprechpartner_Email { get; set; }
        [DbColumn(Name = "Aenderungsdatum")]
        public DateTime? Aenderungsdatum { get; set; }
        [DbColumn(Name = "Kunden_Nummer")]
        public string Kunden_Nummer { get; set; }
        /// <summary>
        /// Alle Abteilungen eines Kunden
        /// </summary>
        [DbList(MyField = "Kunden_Index", ToField = "customerId", AutoResolve = false)]
        public List<Department> Departments { get; set; }
        /// <summary>
        /// nur für Backend. Alle Geräte eines Kunden auch außer Betrieb.
        /// </summary>
        [DbList(MyField = "Kunden_Index", ToField = "Geraete_Kunden_Index", AutoResolve = false)]
        public List<Device> _Devices { get; set; }
        /// <summary>
        /// Gibt nur Geräte im Betrieb zurück.
        /// </summary>
        public List<Device> Devices
        {
            get
            {
                List<Device> devices = null;
                if (_Devices == null)
                {
                    // The list is loaded lazily, only when _Devices is still null. After that it
                    // stays cached until refreshData replaces it.
                    _Devices = DataManager.GetInstance("app").GetWhereFast<Device>("Geraete_Kunden_Index=" + Kunden_Index);
                }
                // Only devices whose AusserBetrieb flag is false are returned, and a new list is
                // built on every read. Callers get a snapshot, so adding to it never reaches
                // _Devices.
                devices = _Devices
                    .Where(d => !d.AusserBetrieb)
                    .ToList();
                return devices;
            }
        }

        /// <summary>
        /// Getter und Setter für aktive Abteilung
        /// </summary>
        public Department ActiveDepartment { get; set; }

        /// <summary>
        /// Gibt Kundenname zurück.
        /// </summary>
        /// <returns>Kundenname</returns>
        public override string ToString()
        {
            return Kunden_Name;
        }

        /// <summary>
        /// Gibt an, ob Customer gefahrlos entfernt werden kann.
        /// </summary>
        public bool MayDelete
        {
            get
            {
                // This always returns true, because no check on devices or departments is made.
                return true;
            }
        }

        /// <summary>
        /// Gibt eine Liste mit den Gerätenames dieses Kunden zurück.
        /// </summary>
        public List<string> AllIdents
        {
            get
            {
                if(Devices == null)
                {
                    Refresh();
                    if (Devices == null)
                    {
                        return null;
                    }

                    // _devCount is only updated on this path. On the normal path it keeps its old
                    // value, so a changed count triggers a rebuild on every read.
                    _devCount = Devices.Count;
                }
                // The cache is rebuilt when the count of in-service devices differs from the count
                // seen last time. A swap that keeps the count the same returns the old
                // identifiers. For example, 5 devices where one is replaced by another still gives
                // 5, so the list is not rebuilt.
                if (_allIdents == null || _devCount != Devices.Count)
                {
                    _allIdents = new List<string>();
                    foreach (Device d in Devices)
                    {
                        _allIdents.Add(d.ToString());
                    }
                }
                return _allIdents;
            }
        }

        /// <summary>
        /// Gibt eine Liste mit den Abteilungsnamen eines Kunden in alphabetischer Reihenfolge zurück.
        /// </summary>
        public List<string> DepartmentNames
        {
            get
            {
                List<string> names = new List<string>();
                if(Departments != null)
                {
                    // Departments are sorted by Name for display. When Departments is null, an
                    // empty list is returned instead of null.
                    foreach(Department d in Departments.OrderBy(d => d.Name))
                    {
                        names.Add(d.Name);
                    }
                }
                
                return names;
            }
        }

        /// <summary>
        /// Gibt Anzahl von Geräten entsprechend ausgewählter abteilung eines Kunden zurück. 
        /// Ist "(alle anzeigen)" ausgewählt wird die Anzahl aller Geräte zurückgegeben und Anzahl auf Geräte begrenzt, die nicht außer Betrieb sind.
        /// </summary>
        public string InfoStr
        {
            get
            {
                string ergebnis = "";
                if (Devices == null)
                {
                    Refresh();
                    if (Devices == null)
                    {
                        return ergebnis;
                    }
                }
               
                if (ActiveDepartment != null)
                {
                    if (ActiveDepartment.Devices == null)
                    {
                        ActiveDepartment.Refresh();
                    }
                    // Both pseudo-department names count every device of the active department.
                    // Any other name counts only the devices whose Customer equals the
                    // department's Customer.
                    if (ActiveDepartment.Name.Equals("(alle anzeigen)") || ActiveDepartment.Name.Equals("(leer)"))
                        ergebnis += ActiveDepartment.Devices.Count;
                    else
                        ergebnis += ActiveDepartment.Devices.Where(d => d.Customer == ActiveDepartment.Customer).ToList().Count;
                }
                
                // " von " is only added when a department count was written first. For example, 3
                // of 12 devices gives "3 von 12 Prüflinge", while no active department gives just
                // "12 Prüflinge".
                ergebnis += string.IsNullOrEmpty(ergebnis) ? "" : Translator._(" von ");
                // A count of 1 uses the singular text. A count of 0 or more than 1 uses the plural
                // form with the number in front.
                ergebnis += Devices.Count == 1 ? Translator._("1 Prüfling") : Devices.Count + " " + Translator._("Prüflinge");
                
                return ergebnis;
            }
        }

        /// <summary>
        /// Erzeugt einen neue Kunde aber übernimmt Werte 
        /// des aktuellen Kunden (außer getrackted Properties).
        /// Änderungen 4.17.1
        /// </summary>
        public Customer Clone()
        {
            // The name gets the translated "Kopie von" prefix so the copy can be told apart from
            // the original in lists.
            Customer cu = DataManager.Copy<Customer>(this);
            cu.Kunden_Name = Translator.Translate("Kopie von") + " " + Kunden_Name;

            return cu;
        }

        protected override void AfterResolve()
        {
            base.AfterResolve();
        }

        /// <summary>
        /// Abteilung anhand des namens suchen, wenn eine solche Abteilung vorhanden ist, wird
        /// die Abteilung zurückgegen, wir keine solche Abteilung vorhanden ist wird eine neue
        /// Abteilung angelegt.
        /// </summary>
        /// <returns>Abteilung</returns>
        public Department GetOrCreateDepartment(string name)
        {
            Department department = null;
            // Departments must not be null here, and name must not be null either, or ToLower
            // throws.
            foreach (Department d in Departments)
            {
                // Names are compared ignoring case, so "Lager" finds an existing "lager" instead
                // of creating a duplicate. The first match in list order wins.
                if (d.Name.ToLower() == name.ToLower())
                {
                    department = d;
                    break;
                }
            }
            if (department == null)
            {
                // The new department is saved before it is added to the list, so it already exists
                // in the database when callers receive it.
                department = DataManager.Create<Department>();
                department.Customer = this;
                department.Name = name;
                department.Save();
                Departments.Add(department);
            }
            return department;
        }
        
        /// <summary>
        /// Wenn Daten des Kunden geändert werden steht Datum und Uhrzeit
        /// des Updates in Aenderungsdatum.
        /// </summary>
        public override void Save(int depth)
        {
            // The change date is only stamped when the object has unsaved changes, so saving an
            // unchanged customer keeps its old Aenderungsdatum.
            if (IsDirty)
            {
                // DateTime.Now stores local device time, not UTC.
                Aenderungsdatum = DateTime.Now;
            }
           
            // The date is set before the base save, so it is written in the same save.
            base.Save(depth);
        }
    }
    #endregion
}

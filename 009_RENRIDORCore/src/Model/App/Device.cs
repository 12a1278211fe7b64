/*
 * Represents one device row of table Geraete, with static factories that build new devices from
 * stored "Last..." settings or from a template device, and lookups by Geraete_ID. Most nullable
 * columns sit behind public getters that turn database NULL into a default and write it back. The
 * four mask fields are pulled from TestRun whenever BitMask is read and again on Save. View
 * questions are stored as two link lists, split by the question's data manager. AfterResolve fills
 * in a missing rule set, protection class and cable values after loading. Save keeps customer and
 * department device lists and derived Manufacturer and Department in step; CopyTo moves a device
 * into another data manager and saves it there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Threading;
using Telveren.Core.Data;
using Telveren.Core;
using static Telveren.Globals; using DataManager = Telveren.Core.Data.DataManager;
using Telveren.Tools;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.UserDB;
using RENRIDOR.Core.Tools;
using Telveren.Core.Text;

namespace RENRIDOR.Core.Model.App
{
    /// <summary>
    /// Binds the class to table "Geraete"; the DbColumn, DbReference and DbList attributes below
    /// define which properties are loaded, saved and copied by reflection in CopyTo.
    /// </summary>
    [DbTable(Name = "Geraete")]
    public class Device : PersistentObject
    {
        #region static
        /// <summary>
        /// One shared handle on the "admin" data manager, fetched when the type is first
        /// initialised; AfterResolve and CopyTo use it to load rule sets, protection classes and
        /// fixed test runs.
        /// </summary>
        static DataManager adminManager = DataManager.GetInstance("admin");

        /// <summary>
        /// Process-wide current device; besides this setter, CopyTo writes to the backing field
        /// directly and stores the copy it has just built.
        /// </summary>
        public static Device ActiveDevice
        {
            get
            {
                return sm_ActiveDevice;
            }
            set
            {
                sm_ActiveDevice = value;
            }
        }
        private static Device sm_ActiveDevice;

        /// <summary>
        /// Doubles every single quote so the text can be embedded in a single-quoted SQL literal,
        /// e.g. ab'c becomes ab''c; null comes back as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Finds a device by its Geraete_ID text in the "app" data manager, optionally limited to
        /// one customer's Kunden_Index. Returns null when the "app" manager is not available;
        /// otherwise the result of GetEntityWhere is returned as it is.
        /// </summary>
        public static Device GetById(string id, Customer customer = null)
        {
            Device d = null;

            string MyId = StringTools.FormatNumber(id, 5, '0');

            DataManager dm = DataManager.GetInstance("app");
            if (dm != null)
            {
                // The id is compared exactly as passed in, quoted and escaped; the customer index
                // is appended as a quoted literal, so both conditions must hold.
                string where = "Geraete_ID ='" + EscapeSql(id) + "'";
                if (customer != null)
                {
                    where += " and Geraete_Kunden_Index = '" + customer.Kunden_Index + "'";
                }
                d = dm.GetEntityWhere<Device>(where);
                return d;
            }
            else
            {
                return null;
            }
        }

        private static List<string> sm_Names = new List<string>();
        /// <summary>
        /// Each read runs a DISTINCT query over non-null Geraete_Bezeichnung values; the cached
        /// list is rebuilt only when it is empty or its count differs from the row count, so a
        /// change that keeps the count the same returns the earlier names.
        /// </summary>
        public static List<string> Names
        {
            get
            {
                DataManager dm = DataManager.GetInstance("app");
                DataRowCollection rows = dm.Db.Query("SELECT DISTINCT Geraete_Bezeichnung FROM Geraete WHERE Geraete.Geraete_Bezeichnung IS NOT NULL").Rows;
                if (sm_Names.Count == 0 || sm_Names.Count != rows.Count)
                {
                    sm_Names.Clear();
                    if (dm != null && dm.Db != null)
                    {
                        foreach (DataRow r in rows)
                        {
                            // The IS NOT NULL filter in the query keeps DBNull out of this cast.
                            sm_Names.Add((string)r["Geraete_Bezeichnung"]);
                        }
                    }
                }
                return sm_Names;
            }
        }

        /// <summary>
        /// Next ident for a customer: MAX(Geraete_ID)+1 over that customer's devices, or 1 when the
        /// customer has none yet; e.g. a highest id of 41 gives "42", which is then run through
        /// FormatNumber with width 5 and fill character '0'. Requires a non-null customer.
        /// </summary>
        public static string GetNextID(Customer cust)
        {
            DataManager dm = DataManager.GetInstance("app");
            string ID = dm.Db.GetValueByQuery("SELECT CASE WHEN MAX(Geraete_ID) IS NULL THEN 1 ELSE MAX(Geraete_ID) + 1 END FROM Geraete WHERE Geraete_Kunden_Index = " + cust.Kunden_Index).ToString();
            return StringTools.FormatNumber(ID, 5, '0');
        }

        /// <summary>
        /// Builds a device with plain new, outside any data manager, for a given rule set and
        /// protection class; protectionClass must not be null because WireCount is read from it. In
        /// the initializer ViewQuestions is assigned before ViewTestMode, and the ViewTestMode
        /// setter then replaces the questions with those of ViewTestMode.Standard.
        /// </summary>
        public static Device Create(RuleSet ruleSet, ProtectionClass protectionClass)
        {

            Device device = new Device
            {
                ViewQuestions = ViewQuestion.Standard.ToList<ViewQuestion>(),
                ViewTestMode = ViewTestMode.Standard,
                RuleSet = ruleSet,
                ProtectionClass = protectionClass,
                AusserBetrieb = false,
                Geraete_Anz_Leiter = protectionClass.WireCount,
                Geraete_Leitungslaenge = 5,
                Geraete_Leitungsquerschnitt = 1.5,
                Geraete_Anz_Messpunkte = 1,
                Geraete_Nennleistung = 0,
                Geraete_Pruefablauf = 3
            };

            return device;
        }

        /// <summary>
        /// Creates a device in the "app" data manager, prefilled from stored settings. Interval,
        /// manufacturer, rule set, protection class and test run each come from a "Last..."
        /// setting. A missing or bad setting is logged and reset to "12" or "1", and the matching
        /// default is used.
        /// </summary>
        public static Device Create(bool templateDevice = true)
        {
            int checkInterval = 12;
            string lastManufacturer = null;
            string lastName = null;

            // Any failure here, whether the setting is missing or not a number, is logged and the
            // setting is rewritten as "12"; checkInterval is 12 in every failure path because the
            // initial value is kept even if rewriting fails too.
            try
            {
                checkInterval = int.Parse(Config.GetSettingsValue("LastCheckInterval"));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                try
                {
                    Config.SetSetting("LastCheckInterval", "12");
                    checkInterval = 12;
                }
                catch (Exception ex2)
                {
                    Logger.LogException(ex2);
                }
            }
            // A failed read leaves the manufacturer null, so Geraete_Hersteller starts empty and
            // Save later derives no Manufacturer.
            try { lastManufacturer = Config.GetSettingsValue("LastManufacturer"); }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            try { lastName = Config.GetSettingsValue("LastDescription"); }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            // Created through the "app" data manager so it belongs there. ViewTestMode is set
            // before ViewQuestions, so the explicit standard question list is the one that
            // remains.
            Device device = DataManager.GetInstance("app").Create<Device>();
            device.ViewTestMode = ViewTestMode.Standard;
            device.ViewQuestions = ViewQuestion.Standard.ToList<ViewQuestion>();
            device.Geraete_Pruefintervall = checkInterval;
            device.Geraete_Zusatz_Pruefungen = 0;
            // A new device is due for testing immediately, at the current time.
            device.Geraete_Datum_Naechste_Pruefung = DateTime.Now;
            device.Geraete_Hersteller = lastManufacturer;
            device.Geraete_Nennleistung = 0;
            device.AusserBetrieb = false;

            {
                try
                {
                    // Looks up the rule set named by LastRuleSet in the global data manager; a
                    // null result or an exception rewrites the setting to 1 and loads rule set 1.
                    // If that fallback fails as well it is only logged and RuleSet stays null.
                    device.RuleSet = Telveren.Globals.DataManager.Get<RuleSet>(Config.GetSettingsValue("LastRuleSet"));
                    if (device.RuleSet == null)
                    {
                        Config.SetSetting("LastRuleSet", 1.ToString());
                        device.RuleSet = Telveren.Globals.DataManager.Get<RuleSet>((object)1);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    try
                    {
                        Config.SetSetting("LastRuleSet", 1.ToString());
                        device.RuleSet = Telveren.Globals.DataManager.Get<RuleSet>((object)1);
                    }
                    catch (Exception ex2)
                    {
                        Logger.LogException(ex2);
                    }
                }

                try
                {
                    // Same pattern for the protection class: a missing or failing
                    // LastProtectionClass is reset to 1 and protection class 1 is loaded.
                    device.ProtectionClass = Telveren.Globals.DataManager.Get<ProtectionClass>((object)Config.GetSettingsValue("LastProtectionClass"));
                    if (device.ProtectionClass == null)
                    {
                        Config.SetSetting("LastProtectionClass", 1.ToString());
                        device.ProtectionClass = Telveren.Globals.DataManager.Get<ProtectionClass>((object)1);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    try
                    {
                        Config.SetSetting("LastProtectionClass", 1.ToString());
                        device.ProtectionClass = Telveren.Globals.DataManager.Get<ProtectionClass>((object)1);
                    }
                    catch (Exception ex2)
                    {
                        Logger.LogException(ex2);
                    }
                }

                try
                {
                    // Same pattern for the test run, except that the fallback key is the string
                    // "1" rather than the integer 1 used above.
                    device.TestRun = Telveren.Globals.DataManager.Get<TestRun>((object)Config.GetSettingsValue("LastTestRun"));
                    if (device.TestRun == null)
                    {
                        Config.SetSetting("LastTestRun", "1");
                        device.TestRun = Telveren.Globals.DataManager.Get<TestRun>((object)"1");
                    }

                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    try
                    {
                        Config.SetSetting("LastTestRun", "1");
                        device.TestRun = Telveren.Globals.DataManager.Get<TestRun>((object)"1");
                    }
                    catch (Exception ex2)
                    {
                        Logger.LogException(ex2);
                    }
                }

                // Requires ProtectionClass to be set by now; if both lookups above failed, reading
                // WireCount throws NullReferenceException out of Create. The cable defaults match
                // the other factories: length 5, cross-section 1.5, one measuring point.
                device.Geraete_Anz_Leiter = device.ProtectionClass.WireCount;
                device.Geraete_Leitungslaenge = 5;
                device.Geraete_Leitungsquerschnitt = 1.5;
                device.Geraete_Anz_Messpunkte = 1;
            }
            return device;
        }

        /// <summary>
        /// Creates a device for a customer and department, either inheriting the test setup from
        /// templateDevice or taking it from the "Last..." settings as the parameterless factory
        /// does. Without deviceId the next free ident of the customer is used.
        /// </summary>
        public static Device Create(Customer customer, Department department, string deviceId = null, Device templateDevice = null)
        {
            int checkInterval = 12;
            string lastManufacturer = null;
            string lastName = null;

            try
            {
                // Same settings preamble as the other Create: any failure is logged, the setting
                // is rewritten to "12" and the interval stays 12.
                checkInterval = int.Parse(Config.GetSettingsValue("LastCheckInterval"));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                try
                {
                    Config.SetSetting("LastCheckInterval", "12");
                    checkInterval = 12;
                }
                catch (Exception ex2)
                {
                    Logger.LogException(ex2);
                }
            }
            try { lastManufacturer = Config.GetSettingsValue("LastManufacturer"); }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            try { lastName = Config.GetSettingsValue("LastDescription"); }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            // The device belongs to the "app" data manager; the standard questions set here are
            // replaced later in both branches.
            Device device = DataManager.GetInstance("app").Create<Device>();
            device.ViewQuestions = ViewQuestion.Standard.ToList<ViewQuestion>();
            device.Customer = customer;
            // The two special entries AllEntry and EmptyEntry are not stored, so such a choice
            // leaves the device without a department. A null department passes this check; the
            // setter then stores a null DepartmentId and no Geraete_Abteilung text is written.
            if (department != Department.AllEntry && department != Department.EmptyEntry)
            {
                device.Department = department;
                if (department != null)
                {
                    device.Geraete_Abteilung = department.Name;
                }
            }
            // A given deviceId is taken as is, without a uniqueness check (CheckSave does that);
            // without one, GetNextID needs a non-null customer.
            device.Geraete_ID = deviceId == null ? GetNextID(customer) : deviceId;
            device.Geraete_Pruefintervall = checkInterval;
            device.Geraete_Zusatz_Pruefungen = 0;
            device.Geraete_Datum_Naechste_Pruefung = DateTime.Now;
            device.Geraete_Hersteller = lastManufacturer;
            device.Geraete_Nennleistung = 0;
            device.AusserBetrieb = false;

            // Template branch: references, view setup, cable values, type, model and
            // private-purchase flag come from the template, while ident, customer, department and
            // dates stay as set above. ViewQuestions is assigned after ViewTestMode so the
            // template's actual question list wins over the mode's default list. The setter
            // creates new link objects owned by this device.
            if (templateDevice != null)
            {
                device.RuleSet = templateDevice.RuleSet;
                device.ProtectionClass = templateDevice.ProtectionClass;
                device.TestRun = templateDevice.TestRun;
                device.ViewTestMode = templateDevice.ViewTestMode;
                device.ViewQuestions = templateDevice.ViewQuestions;

                device.Geraete_Anz_Leiter = templateDevice.Geraete_Anz_Leiter;
                device.Geraete_Leitungslaenge = templateDevice.Geraete_Leitungslaenge;
                device.Geraete_Leitungsquerschnitt = templateDevice.Geraete_Leitungsquerschnitt;
                device.Geraete_Anz_Messpunkte = templateDevice.Geraete_Anz_Messpunkte;
                device.Geraete_Typ = templateDevice.Geraete_Typ;
                device.Geraete_Modell = templateDevice.Geraete_Modell;
                device.Geraete_Private_Anschaffung = templateDevice.Geraete_Private_Anschaffung;
            }
            else
            {
                {
                    try
                    {
                        // Without a template the same settings fallbacks apply: a missing or
                        // failing setting is reset to 1 and entity 1 is loaded.
                        device.RuleSet = Telveren.Globals.DataManager.Get<RuleSet>(Config.GetSettingsValue("LastRuleSet"));
                        if (device.RuleSet == null)
                        {
                            Config.SetSetting("LastRuleSet", 1.ToString());
                            device.RuleSet = Telveren.Globals.DataManager.Get<RuleSet>((object)1);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                        try
                        {
                            Config.SetSetting("LastRuleSet", 1.ToString());
                            device.RuleSet = Telveren.Globals.DataManager.Get<RuleSet>((object)1);
                        }
                        catch (Exception ex2)
                        {
                            Logger.LogException(ex2);
                        }
                    }

                    try
                    {
                        device.ProtectionClass = Telveren.Globals.DataManager.Get<ProtectionClass>((object)Config.GetSettingsValue("LastProtectionClass"));
                        if (device.ProtectionClass == null)
                        {
                            Config.SetSetting("LastProtectionClass", 1.ToString());
                            device.ProtectionClass = Telveren.Globals.DataManager.Get<ProtectionClass>((object)1);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                        try
                        {
                            Config.SetSetting("LastProtectionClass", 1.ToString());
                            device.ProtectionClass = Telveren.Globals.DataManager.Get<ProtectionClass>((object)1);
                        }
                        catch (Exception ex2)
                        {
                            Logger.LogException(ex2);
                        }
                    }

                    try
                    {
                        // As in the other factory, the test run fallback uses the string key "1".
                        device.TestRun = Telveren.Globals.DataManager.Get<TestRun>((object)Config.GetSettingsValue("LastTestRun"));
                        if (device.TestRun == null)
                        {
                            Config.SetSetting("LastTestRun", "1");
                            device.TestRun = Telveren.Globals.DataManager.Get<TestRun>((object)"1");
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                        try
                        {
                            Config.SetSetting("LastTestRun", "1");
                            device.TestRun = Telveren.Globals.DataManager.Get<TestRun>((object)"1");
                        }
                        catch (Exception ex2)
                        {
                            Logger.LogException(ex2);
                        }
                    }

                    // The mode is set first and the explicit standard list after it, so the list
                    // assigned last is the one kept.
                    device.ViewTestMode = ViewTestMode.Standard;
                    device.ViewQuestions = ViewQuestion.Standard.ToList<ViewQuestion>();

                    // ProtectionClass must have been found here; a null value throws when
                    // WireCount is read.
                    device.Geraete_Anz_Leiter = device.ProtectionClass.WireCount;
                    device.Geraete_Leitungslaenge = 5;
                    device.Geraete_Leitungsquerschnitt = 1.5;
                    device.Geraete_Anz_Messpunkte = 1;
                    // Type, model and private purchase are cleared explicitly, since no template
                    // supplies them.
                    device.Geraete_Typ = null;
                    device.Geraete_Modell = null;
                    device.Geraete_Private_Anschaffung = false;

                }
            }

            return device;
        }

        #endregion

        /// <summary>
        /// Drops in-memory test state: question links, procedure overrides, results, threshold list
        /// and sequences. Each sequence is detached from this device before the list is emptied.
        /// Any exception is logged rather than passed on to the caller.
        /// </summary>
        public void ClearResults()
        {
            try
            {
                if (_Device2AdminQuestions != null) _Device2AdminQuestions.Clear();
                if (_Device2CustomerQuestion != null) _Device2CustomerQuestion.Clear();
                _prcdProcedure = null;
                PreRun = null;
                if (TestResults != null) TestResults.Clear();
                _ThresholdList = null;
                if (BitMask != null && BitMask.AutoTestProcedures != null) BitMask.AutoTestProcedures.Clear();
                if (Sequences != null)
                {
                    // Each sequence loses its procedures and its links to this device and its test
                    // result, so sequences still held elsewhere no longer point back here.
                    foreach (Sequence sequence in Sequences)
                    {
                        if (sequence._SqProcedures != null) sequence._SqProcedures.Clear();
                        if (sequence.SqProcedures != null) sequence.SqProcedures.Clear();
                        sequence._StartDevice = null;
                        sequence._TestResult = null;
                        sequence.Device = null;
                        sequence._StartDevice = null;
                        sequence.TestResult = null;
                    }
                    Sequences.Clear();
                }
                if (ThresholdList != null) ThresholdList = null;
                if (ViewQuestions != null) ViewQuestions.Clear();
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        #region properties

        /// <summary>
        /// Generated by the database and marked ReadOnly, so CopyTo's column loop skips it and the
        /// target store assigns its own index.
        /// </summary>
        [DbColumn(Name = "Geraete_Index", IsPrimaryKey = true, IsGeneratedKey = true, ReadOnly = true)]
        public long Geraete_Index { get; set; }

        /// <summary>
        /// Visible ident, stored as text; CheckSave requires it to be unique within one customer.
        /// </summary>
        [DbColumn]
        public string Geraete_ID { get; set; }

        /// <summary>
        /// Joins Geraete_Kunden_Index to Customer.Kunden_Index; GetById and CheckSave filter on the
        /// same column.
        /// </summary>
        [DbReference(MyField = "Geraete_Kunden_Index", ToField = "Kunden_Index")]
        public Customer Customer { get; set; }

        /// <summary>
        /// Loaded from the "admin" data manager through Geraete_VDE; because a DataManager is
        /// named, CopyTo passes this reference through instead of copying it.
        /// </summary>
        [DbReference(MyField = "Geraete_VDE", ToField = "id", DataManager = "admin")]
        public RuleSet RuleSet { get; set; }

        /// <summary>
        /// The attribute sits on this private property; the public ProtectionClass wrapper below
        /// only passes values through.
        /// </summary>
        [DbReference(MyField = "Geraete_SK", ToField = "id", DataManager = "admin")]
        ProtectionClass _ProtectionClass { get; set; }
        public ProtectionClass ProtectionClass
        {
            get
            {
                return _ProtectionClass;
            }
            set
            {
                _ProtectionClass = value;
            }
        }

        /// <summary>
        /// No DataManager is named here, so in CopyTo the test run goes through the ITemplateable
        /// branch rather than being shared.
        /// </summary>
        [DbReference(MyField = "Geraete_Pruefablauf_Index", ToField = "Pruefung_ID")]
        public TestRun TestRun { get; set; }

        /// <summary>
        /// Only the id is stored; the Department getter fetches the object from the data manager on
        /// every read, and the setter keeps only value.Id.
        /// </summary>
        [DbColumn]
        public int? DepartmentId { get; set; }
        public Department Department
        {
            get
            {
                return DepartmentId == null ? null : DataManager.Get<Department>(DepartmentId);
            }
            set
            {
                DepartmentId = value == null ? null : (int?)value.Id;
            }
        }

        /// <summary>
        /// Same id-only storage as Department; Save derives this from the Geraete_Hersteller text
        /// on every save.
        /// </summary>
        [DbColumn]
        public int? ManufacturerId { get; set; }
        public Manufacturer Manufacturer
        {
            get
            {
                return ManufacturerId == null ? null : DataManager.Get<Manufacturer>(ManufacturerId);
            }
            set
            {
                ManufacturerId = value == null ? null : (int?)value.Id;
            }
        }


        [DbColumn]
        public string Geraete_Bezeichnung { get; set; }

        [DbColumn]
        public string Geraete_Bemerkung { get; set; }

        /// <summary>
        /// Pattern used by the nullable columns below: the database value may be NULL, and the
        /// public getter returns a default (here 0) and writes it back into the backing field, so
        /// after the first read the column is no longer NULL.
        /// </summary>
        [DbColumn(Name = "Geraete_Pruefablauf")]
        private long? _Geraete_Pruefablauf { get; set; }
        public long Geraete_Pruefablauf
        {
            get
            {
                if (_Geraete_Pruefablauf == null) _Geraete_Pruefablauf = 0;
                return (long)_Geraete_Pruefablauf;
            }
            set
            {
                _Geraete_Pruefablauf = value;
            }
        }

        /// <summary>
        /// Second mask field; NULL reads as 0, which lets BitMask fill it from the test run.
        /// </summary>
        [DbColumn(Name = "Geraete_Pruefablauf_2")]
        private long? _Geraete_Pruefablauf_2 { get; set; }
        public long Geraete_Pruefablauf_2
        {
            get
            {
                if (_Geraete_Pruefablauf_2 == null) _Geraete_Pruefablauf_2 = 0;
                return (long)_Geraete_Pruefablauf_2;
            }
            set
            {
                _Geraete_Pruefablauf_2 = value;
            }
        }

        [DbColumn]
        public string Geraete_Pruefablauf_Name { get; set; }

        /// <summary>
        /// Same NULL-to-0 pattern, but this backing property is public.
        /// </summary>
        [DbColumn(Name = "Geraete_Pruefoptionen")]
        public int? _Geraete_Pruefoptionen { get; set; }
        public int Geraete_Pruefoptionen
        {
            get
            {
                if (_Geraete_Pruefoptionen == null) _Geraete_Pruefoptionen = 0;
                return (int)_Geraete_Pruefoptionen;
            }
            set
            {
                _Geraete_Pruefoptionen = value;
            }
        }

        /// <summary>
        /// Holds the ViewTestMode id; the ViewTestMode getter turns NULL into 1 and writes it back.
        /// </summary>
        [DbColumn]
        int? Geraete_Sichtpruefung { get; set; }

        [DbColumn]
        public DateTime? Geraete_Pruefdatum { get; set; }

        [DbColumn]
        public DateTime? Geraete_Datum_Naechste_Pruefung { get; set; }

        /// <summary>
        /// NULL reads as 12, the same value the factories fall back to when LastCheckInterval
        /// cannot be read.
        /// </summary>
        [DbColumn(Name = "Geraete_Pruefintervall")]
        public int? _Geraete_Pruefintervall { get; set; }
        public int Geraete_Pruefintervall
        {
            get
            {
                if (_Geraete_Pruefintervall == null) _Geraete_Pruefintervall = 12;
                return (int)_Geraete_Pruefintervall;
            }
            set
            {
                _Geraete_Pruefintervall = value;
            }
        }

        /// <summary>
        /// NULL reads as 0.0; the factories also start every device at 0.
        /// </summary>
        [DbColumn(Name = "Geraete_Nennleistung")]
        private double? _Geraete_Nennleistung { get; set; }
        public double Geraete_Nennleistung
        {
            get
            {
                if (_Geraete_Nennleistung == null) _Geraete_Nennleistung = 0.0;
                return (double)_Geraete_Nennleistung;
            }
            set
            {
                _Geraete_Nennleistung = value;
            }
        }

        [DbColumn]
        public string Geraete_SN { get; set; }        //Serien Nr.

        [DbColumn]
        public DateTime? Aenderungsdatum { get; set; }       // Datum der Aenderung

        [DbColumn(Name = "Geraete_Abteilung")]
        public string Geraete_Abteilung { get; set; }

        [DbColumn(Name = "Geraete_Hersteller")]
        public string Geraete_Hersteller { get; set; }

        /// <summary>
        /// AfterResolve treats null or 0 as missing and sets 5, matching the factories.
        /// </summary>
        [DbColumn]
        public double? Geraete_Leitungslaenge { get; set; }     //Schutzklasse II PCW-Länge

        /// <summary>
        /// AfterResolve treats null or 0 as missing and uses the protection class's WireCount, or 3
        /// without one.
        /// </summary>
        [DbColumn]
        public double? Geraete_Anz_Leiter { get; set; }     //Sichtpruefung - SK II PCW-Anz Leiterv

        /// <summary>
        /// AfterResolve treats null or 0 as missing and sets 1.5.
        /// </summary>
        [DbColumn]
        public double? Geraete_Leitungsquerschnitt { get; set; }     //Sichtpruefung - SK II PCW-querschnitt

        [DbColumn]
        [Obsolete]
        public string Geraete_Fragen { get; set; }

        /// <summary>
        /// NULL reads as 0, the value the factories set.
        /// </summary>
        [DbColumn(Name = "Geraete_Zusatz_Pruefungen")]
        private long? _Geraete_Zusatz_Pruefungen { get; set; }
        public long Geraete_Zusatz_Pruefungen
        {
            get
            {
                if (_Geraete_Zusatz_Pruefungen == null) _Geraete_Zusatz_Pruefungen = 0;
                return (long)_Geraete_Zusatz_Pruefungen;
            }
            set
            {
                _Geraete_Zusatz_Pruefungen = value;
            }
        }    //Zusatzpruefung pruefen

        /// <summary>
        /// NULL reads as false, so a device counts as in operation unless the flag was explicitly
        /// set.
        /// </summary>
        [DbColumn(Name = "AusserBetrieb")]
        private bool? _AusserBetrieb { get; set; }      //ausser Betrieb??? Statusbit
        public bool AusserBetrieb
        {
            get
            {
                if (_AusserBetrieb == null) _AusserBetrieb = false;
                return (bool)_AusserBetrieb;
            }
            set
            {
                _AusserBetrieb = value;
            }
        }

        [DbColumn]
        public string Geraete_Typ { get; set; }

        [DbColumn]
        public string Geraete_Modell { get; set; }

        /// <summary>
        /// NULL reads as false.
        /// </summary>
        [DbColumn(Name = "Geraete_Private_Anschaffung")]
        private bool? _Geraete_Private_Anschaffung { get; set; }      //private Anschaffung
        public bool Geraete_Private_Anschaffung
        {
            get
            {
                if (_Geraete_Private_Anschaffung == null) _Geraete_Private_Anschaffung = false;
                return (bool)_Geraete_Private_Anschaffung;
            }
            set
            {
                _Geraete_Private_Anschaffung = value;
            }
        }

        /// <summary>
        /// A non-null value marks a template device (see isSmartMenuTemplateDevice);
        /// DeleteGeraeteVorlage clears it together with the button lines and the colour.
        /// </summary>
        [DbColumn]
        public double? Geraete_Vorlagen_ID { get; set; }

        [DbColumn]
        public string Geraete_VorlButtZeile1 { get; set; }

        [DbColumn]
        public string Geraete_VorlButtZeile2 { get; set; }

        [DbColumn]
        public string Geraete_VorlButtZeile3 { get; set; }

        [DbColumn]
        public string Geraete_VorlButtZeile4 { get; set; }

        [DbColumn]
        public string Geraete_Vorlagen_Farbe { get; set; }

        /// <summary>
        /// NULL reads as 0; BitMask fills 0 from the test run's Pruefung_EV_Ablauf.
        /// </summary>
        [DbColumn(Name = "Geraete_EV_Pruefablauf")]
        private long? _Geraete_EV_Pruefablauf { get; set; }
        public long Geraete_EV_Pruefablauf
        {
            get
            {
                if (_Geraete_EV_Pruefablauf == null) _Geraete_EV_Pruefablauf = 0;
                return (long)_Geraete_EV_Pruefablauf;
            }
            set
            {
                _Geraete_EV_Pruefablauf = value;
            }
        }

        /// <summary>
        /// NULL reads as 0; BitMask fills 0 from the test run's Pruefung_EV_Fehlertest.
        /// </summary>
        [DbColumn(Name = "Geraete_EV_Fehlertest")]
        private long? _Geraete_EV_Fehlertest { get; set; }
        public long Geraete_EV_Fehlertest
        {
            get
            {
                if (_Geraete_EV_Fehlertest == null) _Geraete_EV_Fehlertest = 0;
                return (long)_Geraete_EV_Fehlertest;
            }
            set
            {
                _Geraete_EV_Fehlertest = value;
            }
        }

        public long Geraete_Anz_Messpunkte { get; set; }

        /// <summary>
        /// Not loaded automatically; the list is filled only when ResolveRelations runs.
        /// </summary>
        [DbList(MyField = "Geraete_Index", ToField = "deviceId", AutoResolve = false)]
        public List<Sequence> Sequences { get; set; }

        /// <summary>
        /// Not loaded automatically; LastTestResult calls ResolveRelations when the list is still
        /// null.
        /// </summary>
        [DbList(MyField = "Geraete_Index", ToField = "Ergebnisse_Geraete_Index", AutoResolve = false)]
        public List<TestResult> TestResults { get; set; }

        /// <summary>
        /// Saved along with the device (AutoSave) but resolved only on demand through the
        /// ThresholdList getter.
        /// </summary>
        [DbReference(MyField = "ThresholdListID", ToField = "Grenzwerte_Index", AutoResolve = false, AutoSave=true)]
        public ThresholdList _ThresholdList { get; set; }
        /// <summary>
        /// Lazy access: a null list on a persisted device that has not been resolved triggers
        /// ResolveRelations. A new device returns whatever was assigned, possibly null.
        /// </summary>
        public ThresholdList ThresholdList
        {
            get
            {
                if (_ThresholdList == null && !Resolved && IsPersistent)
                {
                    ResolveRelations();
                }
                return _ThresholdList;
            }
            set
            {
                _ThresholdList = value;
            }
        }

        /// <summary>
        /// Links to questions from any data manager other than "app" or "user"; saved and deleted
        /// together with the device.
        /// </summary>
        [DbList(MyField = "Geraete_Index", ToField = "GeraeteId", AutoResolve = false, AutoSave = true, AutoDelete = true)]
        List<Device2AdminQuestion> _Device2AdminQuestions { get; set; }
        /// <summary>
        /// Resolves relations whenever the list is null, even on an unsaved device, unlike the
        /// customer list below.
        /// </summary>
        List<Device2AdminQuestion> Device2AdminQuestions
        {
            get
            {
                if (_Device2AdminQuestions == null)
                {
                    ResolveRelations();
                }
                return _Device2AdminQuestions;
            }
            set
            {
                _Device2AdminQuestions = value;
            }
        }
        [DbList(MyField = "Geraete_Index", ToField = "GeraeteId", AutoResolve = false, AutoSave = true, AutoDelete = true)]
        List<Device2CustomerQuestion> _Device2CustomerQuestion { get; set; }
        /// <summary>
        /// Resolves only for persisted devices; on a new device the list stays null until the
        /// ViewQuestions setter creates it.
        /// </summary>
        List<Device2CustomerQuestion> Device2CustomerQuestion
        {
            get
            {
                if (_Device2CustomerQuestion == null && IsPersistent)
                {
                    ResolveRelations();
                }
                return _Device2CustomerQuestion;
            }
            set
            {
                _Device2CustomerQuestion = value;
            }
        }

        /// <summary>
        /// Builds a fresh list on every read: admin-linked questions first, then customer-linked
        /// ones, skipping null and deleted questions and any already added. Because AddRange
        /// inserts one item at a time, duplicates inside one link list are caught too. Links to
        /// A,B,A and B,C give A,B,C. Changing the returned list does not change the links; assign
        /// through the setter.
        /// </summary>
        public List<ViewQuestion> ViewQuestions
        {
            get
            {
                List<ViewQuestion> result = new List<ViewQuestion>();
                if (Device2AdminQuestions != null)
                {
                    result.AddRange(Device2AdminQuestions
                        .Where(v => v.ViewQuestion != null)
                        .Select(v => v.ViewQuestion)
                        .Where(v => !v.IsDeleted && !result.Contains(v)));
                }
                if (Device2CustomerQuestion != null)
                {
                    result.AddRange(Device2CustomerQuestion
                        .Where(v => v.ViewQuestion != null)
                        .Select(v => v.ViewQuestion)
                        .Where(v => !v.IsDeleted && !result.Contains(v)));
                }
                return result;
            }
            // Replaces both link lists with new ones, then routes each question by its data
            // manager name: "app" or "user" go to customer links, everything else to admin links.
            // Links are created through this device's data manager and point back to it. A null
            // value throws after the old lists are already gone.
            set
            {
                Device2AdminQuestions = new List<Device2AdminQuestion>();

                Device2CustomerQuestion = new List<Device2CustomerQuestion>();
                foreach (ViewQuestion v in value)
                {
                    if (v.DataManager.Name == "app" || v.DataManager.Name == "user")
                    {
                        Device2CustomerQuestion a = DataManager.Create<Device2CustomerQuestion>();
                        a.Device = this;
                        a.ViewQuestion = v;
                        if (!Device2CustomerQuestion.Contains(a)) Device2CustomerQuestion.Add(a);
                    }else
                    {
                        Device2AdminQuestion a = DataManager.Create<Device2AdminQuestion>();
                        a.Device = this;
                        a.ViewQuestion = v;

                        if (!Device2AdminQuestions.Contains(a)) Device2AdminQuestions.Add(a);
                    }
                }

            }
        }


        /// <summary>
        /// When true, BitMask uses the stored mask fields as they are and attaches no rule set or
        /// protection class.
        /// </summary>
        public bool ReviewMode { get; set; }
        /// <summary>
        /// Makes Save add the device to its department and customer lists again even when it is
        /// already persisted; Save resets it to false.
        /// </summary>
        public bool HasDepartmentsChanged { get; set; }

        /// <summary>
        /// Never returns null: a null or empty name becomes string.Empty.
        /// </summary>
        public string Geraete_Bezeichnung_Not_Null
        {
            get
            {
                if (String.IsNullOrEmpty(Geraete_Bezeichnung))
                {
                    return string.Empty;
                }
                else
                    return Geraete_Bezeichnung;
            }
        }

        /// <summary>
        /// Picks the threshold list in order: the device's own list, then its test run's list, then
        /// ThresholdList.DefaultList. Reading ThresholdList may resolve relations on a persisted
        /// device.
        /// </summary>
        public ThresholdList ActiveThresholdList
        {
            get
            {
                ThresholdList tl = null;
                if (ThresholdList != null)
                {
                    tl = ThresholdList;
                }
                else if (TestRun != null && TestRun.ThresholdList != null)
                {
                    tl = TestRun.ThresholdList;
                }else
                {
                    tl = ThresholdList.DefaultList;
                }
                return tl;
            }
        }
        #endregion

        /// <summary>
        /// Set in AfterResolve to the test run as it was loaded and cleared in ClearResults.
        /// </summary>
        TestRun PreRun = null;
        /// <summary>
        /// Manual overrides for the procedures; while null, the matching properties fall back to a
        /// freshly built BitMask.
        /// </summary>
        TestProcedure _prcdDCProcedure = null;
        TestProcedure _prcdProcedure = null;
        TestProcedure _evProcedure = null;

        #region methodes
        public Device()
        {
        }
        /// <summary>
        /// Builds a new TestBitMask on every read, so nothing set on the returned mask persists
        /// across reads. Outside review mode, zero mask fields are first filled from TestRun. A
        /// TestRun with non-zero Pruefung_ID then overwrites all four fields. With a test run id of
        /// 0 and Pruefung_Ablauf 12, a Geraete_Pruefablauf of 0 becomes 12 and non-zero fields
        /// stay.
        /// </summary>
        public TestBitMask BitMask
        {
            get
            {
                TestBitMask bm = null;
                if (!ReviewMode)
                {
                    if (Geraete_Pruefablauf == 0)
                    {
                        Geraete_Pruefablauf = TestRun != null ? TestRun.Pruefung_Ablauf : 0;
                    }
                    if (Geraete_Pruefablauf_2 == 0)
                    {
                        Geraete_Pruefablauf_2 = TestRun != null ? TestRun.Pruefung_Ablauf_2 : 0;
                    }
                    if (Geraete_EV_Pruefablauf == 0)
                    {
                        Geraete_EV_Pruefablauf = TestRun != null ? TestRun.Pruefung_EV_Ablauf : 0;
                    }
                    if (Geraete_EV_Fehlertest == 0)
                    {
                        Geraete_EV_Fehlertest = TestRun != null ? TestRun.Pruefung_EV_Fehlertest : 0;
                    }
                    if (TestRun != null && TestRun.Pruefung_ID != 0)
                    {
                        Geraete_Pruefablauf = TestRun.Pruefung_Ablauf;
                        Geraete_Pruefablauf_2 = TestRun.Pruefung_Ablauf_2;
                        Geraete_EV_Pruefablauf = TestRun.Pruefung_EV_Ablauf;
                        Geraete_EV_Fehlertest = TestRun.Pruefung_EV_Fehlertest;
                    }
                }
                // The column name "Geraete_Pruefablauf" is passed along with all four current
                // values.
                bm = new TestBitMask(this, "Geraete_Pruefablauf", Geraete_Pruefablauf, Geraete_Pruefablauf_2, Geraete_EV_Pruefablauf, Geraete_EV_Fehlertest);
                if (!ReviewMode)
                {
                    bm.RuleSet = this.RuleSet;
                    bm.ProtectionClass = this.ProtectionClass;
                }
                return bm;
            }
            // Writes the four mask values back into the device fields; rule set and protection
            // class on the mask are not taken over.
            set
            {
                Geraete_Pruefablauf = value.BitMask;

                Geraete_Pruefablauf_2 = value.BitMask_2;
                Geraete_EV_Pruefablauf = value.BitMask_EV;
                Geraete_EV_Fehlertest = value.BitMask_Fehlertest;
            }
        }

        /// <summary>
        /// A new mask is built per read, so each call yields the list of a fresh mask.
        /// </summary>
        public List<TestProcedure> AutoTestProcedures
        {
            get
            {
                return BitMask.AutoTestProcedures;
            }
        }
        public TestProcedure PrcdDCProcedure
        {
            get
            {
                // A manually set procedure wins; otherwise the value comes from a fresh BitMask
                // and therefore reflects the current test run.
                return _prcdDCProcedure != null ? _prcdDCProcedure : BitMask.PrcdDCProcedure;
            }
            set
            {
                _prcdDCProcedure = value;
            }
        }

        public TestProcedure PrcdProcedure
        {
            get
            {
                return _prcdProcedure != null ? _prcdProcedure : BitMask.PrcdProcedure;
            }
            set
            {
                _prcdProcedure = value;
            }
        }

        public TestProcedure EvProcedure
        {
            get
            {
                return _evProcedure != null ? _evProcedure : BitMask.EVProcedure;
            }
            set
            {
                _evProcedure = value;
            }
        }

        /// <summary>
        /// True when the effective PRCD procedure has one of the ids 3 to 7; no procedure means
        /// false. The manual override is used when set, since this goes through PrcdProcedure.
        /// </summary>
        public bool IsDistributionBoard
        {
            get
            {
                bool value = false;
                TestProcedure prcd = PrcdProcedure;
                if (prcd != null)
                {
                    value = prcd.Id == 4 || prcd.Id == 3 || prcd.Id == 6 || prcd.Id == 7 || prcd.Id == 5;
                }
                return value;
            }
        }

        public bool HasViewTest
        {
            get
            {
                return BitMask.HasViewTest;
            }
        }

        public bool HasConnectionTest
        {
            get
            {
                return BitMask.HasConnectionTest;
            }
        }

        /// <summary>
        /// Mode is stored as its id in Geraete_Sichtpruefung; a NULL column reads as 1 and is
        /// written back. The setter also replaces ViewQuestions with the mode's own questions, so a
        /// custom list must be assigned after the mode.
        /// </summary>
        public ViewTestMode ViewTestMode
        {
            get
            {
                if (Geraete_Sichtpruefung == null) Geraete_Sichtpruefung = 1;
                return ViewTestMode.Get((int)Geraete_Sichtpruefung);
            }
            set
            {
                Geraete_Sichtpruefung = value.Id;
                ViewQuestions = value.ViewQuestions;
            }
        }
        #endregion

        /// <summary>
        /// Date text for the next test prefixed with the rule set. A date whose string form equals
        /// DateTime.MaxValue minus two years, both formatted by the current culture, counts as a
        /// placeholder and shows as "--.--.----". RuleSet must be set whenever a date is present;
        /// no date gives the translated "nicht gesetzt".
        /// </summary>
        public string NextTestStr
        {
            get
            {
                if (Geraete_Datum_Naechste_Pruefung != null)
                {
                    string asdf = Geraete_Datum_Naechste_Pruefung.ToString();
                    DateTime dt = DateTime.MaxValue;
                    dt = dt.AddYears(-2);
                    if (asdf.Equals(dt.ToString()))
                        return Translator._(RuleSet.ToString()) + " | --.--.----";      // Standard
                    else
                        return Translator._(RuleSet.ToString()) + " | " + Translator.FormatDate(Geraete_Datum_Naechste_Pruefung);
                }
                else
                {
                    return Translator.Translate("nicht gesetzt");
                }
            }
        }

        /// <summary>
        /// Resolves relations when the result list was never loaded and returns the last entry in
        /// list order, or null for an empty list. The list must be non-null after resolving, since
        /// Count is read next.
        /// </summary>
        public TestResult LastTestResult
        {
            get
            {
                if (TestResults == null)
                {
                    ResolveRelations();
                }
                if (TestResults.Count > 0)
                {
                    return TestResults.Last<TestResult>();
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// A null date and the value 1900-01-01 both count as "never tested" and give the
        /// translated "noch keine".
        /// </summary>
        public string LastTestStr
        {
            get
            {
                if (Geraete_Pruefdatum != null && Geraete_Pruefdatum != new DateTime(1900, 1, 1))
                {
                    return Translator.FormatDate(Geraete_Pruefdatum);
                }
                else
                {
                    return Translator.Translate("noch keine");
                }
            }
        }

        public void Validate()
        {

        }

        /// <summary>
        /// Set by AfterResolve when it had to fill in a rule set or protection class, and cleared
        /// again by Save.
        /// </summary>
        public bool Reworked { get; set; }

        /// <summary>
        /// Runs after relations are loaded. It records the loaded test run as PreRun before the
        /// base call and fills in a missing rule set, protection class and cable values. A missing
        /// rule set is taken from specific mask bits, or rule set 1 when none is set. A missing
        /// protection class is taken from three bits of Geraete_Pruefablauf, or else from the test
        /// run.
        /// </summary>
        protected override void AfterResolve()
        {
            Reworked = false;
            PreRun = TestRun;
            base.AfterResolve();

            if (RuleSet == null)
            {
                // Bits are checked in a fixed order and the first match wins;
                // Geraete_Pruefablauf_2 is looked at only when neither Geraete_Pruefablauf bit is
                // set. A value of 33554432 + 2097152 gives rule set 2 here and protection class 1
                // below.
                if ((Geraete_Pruefablauf & 33554432L) != 0)
                {
                    RuleSet = adminManager.Get<RuleSet>(2);
                }
                else if ((Geraete_Pruefablauf & 4294967296L) != 0)
                {
                    RuleSet = adminManager.Get<RuleSet>(3);
                }
                else if ((Geraete_Pruefablauf_2 & 1L) != 0)
                {
                    RuleSet = adminManager.Get<RuleSet>(4);
                }
                else if ((Geraete_Pruefablauf_2 & 2L) != 0)
                {
                    RuleSet = adminManager.Get<RuleSet>(5);
                }
                else
                {
                    RuleSet = adminManager.Get<RuleSet>(1);
                }
                Reworked = true;
            }
            if (ProtectionClass == null)
            {
                if ((Geraete_Pruefablauf & 2097152L) != 0)
                {
                    ProtectionClass = adminManager.Get<ProtectionClass>(1);
                }
                else if ((Geraete_Pruefablauf & 4194304L) != 0)
                {
                    ProtectionClass = adminManager.Get<ProtectionClass>(2);
                }
                else if ((Geraete_Pruefablauf & 8388608L) != 0)
                {
                    ProtectionClass = adminManager.Get<ProtectionClass>(3);
                }
                // Set even when no bit matched and the protection class is still null.
                Reworked = true;
            }
            // Used only when no mask bit gave a protection class; a device with no test run keeps
            // null here.
            if (ProtectionClass == null && TestRun != null)
            {
                ProtectionClass = TestRun.ProtectionClass;
                Reworked = true;
            }

            // Zero counts as missing; without a protection class the conductor count becomes 3.
            if (Geraete_Anz_Leiter == null || Geraete_Anz_Leiter == 0)
            {
                if (ProtectionClass != null) Geraete_Anz_Leiter = ProtectionClass.WireCount; else Geraete_Anz_Leiter = 3;
            }
            if (Geraete_Leitungslaenge == null || Geraete_Leitungslaenge == 0)
            {
                Geraete_Leitungslaenge = 5;
            }
            if (Geraete_Leitungsquerschnitt == null || Geraete_Leitungsquerschnitt == 0)
            {
                Geraete_Leitungsquerschnitt = 1.5;
            }
        }

        /// <summary>
        /// Copies this device through its data manager and resets what belongs to one concrete
        /// unit: sequences, results, last test date, template markers, and the ident, which becomes
        /// newCloneId (null by default). The next test date is set to today. For a template the
        /// customer is dropped. Mode is set before the questions, so the original's list is kept as
        /// new links owned by the clone. The clone is not saved here.
        /// </summary>
        public Device Clone(string newCloneId = null, bool isTemplateDevice = false)
        {
            Device clone = DataManager.Copy<Device>(this);
            if (isTemplateDevice) clone.Customer = null;
            clone.ViewTestMode = ViewTestMode;
            clone.ViewQuestions = ViewQuestions;
            clone.Sequences = new List<Sequence>();
            clone.TestResults = new List<TestResult>();
            clone.Geraete_Datum_Naechste_Pruefung = DateTime.Today;
            clone.Geraete_Pruefdatum = null;
            clone.Geraete_ID = newCloneId;
            clone.DeleteGeraeteVorlage();
            return clone;
        }

        /// <summary>
        /// Copies the template's values into newDev, keeping newDev's ident, customer and
        /// department and marking it unsaved. View mode and questions come from the instance this
        /// is called on, not from template. Unlike Clone, TestResults are left as copied.
        /// </summary>
        public Device CopyValues(Device template, Device newDev)
        {
            string deviceId = newDev.Geraete_ID;
            Customer customer = newDev.Customer;
            Department department = newDev.Department;
            newDev = DataManager.CopyValues<Device>(template, newDev);
            newDev.ViewTestMode = ViewTestMode;
            newDev.ViewQuestions = ViewQuestions;
            newDev.Sequences = new List<Sequence>();
            newDev.Geraete_Datum_Naechste_Pruefung = DateTime.Today;
            newDev.Geraete_Pruefdatum = null;
            newDev.Geraete_ID = deviceId;
            newDev.Customer = customer;
            newDev.DeleteGeraeteVorlage();
            // No department after copying: the one newDev had before is restored with its id and
            // name, or all three are cleared.
            if (newDev.Department == null)
            {
                if (department != null)
                {
                    newDev.Department = department;
                    newDev.DepartmentId = (int)newDev.Department.Id;
                    newDev.Geraete_Abteilung = newDev.Department.Name;
                }
                else
                {
                    newDev.Department = null;
                    newDev.DepartmentId = null;
                    newDev.Geraete_Abteilung = null;
                }
            }
            else
            {
                // A department copied over is looked up again by its name under newDev's customer,
                // created if missing, so the device is not tied to the other customer's
                // department.
                newDev.Department = Model.App.Department.GetOrCreate(newDev.Customer, newDev.Geraete_Abteilung);
                newDev.DepartmentId = (int)newDev.Department.Id;
                newDev.Geraete_Abteilung = newDev.Department.Name;
            }
            // Unsaved state makes the next Save treat it as new and add it to its customer and
            // department lists.
            newDev.IsPersistent = false;
            return newDev;
        }

        /// <summary>
        /// Creates a device in the target data manager and copies writable columns, references, the
        /// test run, the threshold list and view questions into it. The copy is made the active
        /// device and saved before being returned. Loading, test-run and question steps log their
        /// failures and the copy continues.
        /// </summary>
        public Device CopyTo(DataManager target)
        {
            Type t = this.GetType();

            Device result = target.Create<Device>();
            result.Geraete_ID = null;

            // Type metadata is keyed by property; key and read-only columns are skipped so the
            // target assigns its own index. Geraete_ID is copied here too, overriding the null set
            // just above.
            foreach (System.Reflection.PropertyInfo pi in Types[t].DbColumns.Keys)
            {
                DbColumn column = Types[t].DbColumns[pi];
                if (!column.IsPrimaryKey && !column.IsGeneratedKey && !column.ReadOnly)
                {
                    pi.SetValue(result, pi.GetValue(this, null), null);
                }
            }
            
            // References: null stays null; ITemplateable values are copied into the target. For a
            // non-"user" target, a fixed TestRun is swapped for the admin run with the same
            // Pruefung_Nr. References with a named DataManager, like RuleSet and ProtectionClass,
            // are shared. Customer gets no value from this loop.
            foreach (System.Reflection.PropertyInfo pi in Types[t].DbReferences.Keys)
            {
                DbReference reference = Types[t].DbReferences[pi];
                if (pi.GetValue(this, null) == null)
                {
                    pi.SetValue(result, null, null); 
                }
                else if (pi.PropertyType.GetInterfaces().Contains(typeof(ITemplateable)))
                {
                    if (pi.Name.Equals("TestRun")||pi.Name.Equals(""))
                    {
                        if (!target.Name.Equals("user"))
                        {
                            var testRun = ((ITemplateable)pi.GetValue(this, null));
                            var test = (TestRun)testRun;

                            if (test.Fest)
                            {
                                // Pruefung_Nr is inserted as text into the query; the result is
                                // assigned both directly and through reflection.
                                var value = adminManager.GetEntityByQuery<TestRun>("Select * from Pruefung where Pruefung_Nr = " + test.Pruefung_Nr + ";");
                                result.TestRun = value;
                                pi.SetValue(result, value, null);


                            }
                            else
                                pi.SetValue(result, ((ITemplateable)pi.GetValue(this, null)).CopyTo(target), null);
                        }
                        else
                            pi.SetValue(result, ((ITemplateable)pi.GetValue(this, null)).CopyTo(target), null);
                    }
                    else
                        pi.SetValue(result, ((ITemplateable)pi.GetValue(this, null)).CopyTo(target), null);
                }
                else if (reference.DataManager != null)
                {
                    pi.SetValue(result, pi.GetValue(this, null), null);
                }
                else if (!pi.PropertyType.Name.ToString().Equals("Geraete_Kunden_Index") && !pi.PropertyType.Name.ToString().Equals("Customer"))
                {
                    // Either compilation is out-of-date or entity class not exists
                    throw new NotImplementedException();
                }
            }

            
            foreach (System.Reflection.PropertyInfo pi in Types[typeof(TestRun)].DbLists.Keys)
            {
                throw new NotImplementedException();
            }
            


            if (this != null && target != null)
            {
                try
                {
                    // For a "user" target this device is refreshed from storage first, then
                    // relations are resolved so the test run, threshold list and question links
                    // are available to copy.
                    if (target.Name.Equals("user"))
                        Refresh();
                    if (!Resolved) ResolveRelations();
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
                try
                {
                    // The test run is refreshed and resolved again; a non-fixed run is copied with
                    // its threshold list, replacing what the reference loop assigned, while a
                    // fixed run keeps the admin lookup.
                    if (TestRun != null)
                    {
                        var testRun = TestRun;
                        testRun.Refresh();
                        if (!testRun.Resolved) testRun.ResolveRelations();
                        if (!testRun.Fest)
                        {
                            result.TestRun = (TestRun)testRun.CopyTo(target);
                            if (testRun.ThresholdList != null) result.TestRun.ThresholdList = (ThresholdList)testRun.ThresholdList.CopyTo(target);
                        }

                    }
                    // The device's own threshold list is copied as well, so the copy does not
                    // point at lists in the source store.
                    if (ThresholdList != null) result.ThresholdList = (ThresholdList)ThresholdList.CopyTo(target);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
                var viewQuestions = new List<ViewQuestion>();
                try
                {
                    // Mode 2 takes over mode and questions directly; the setter creates links
                    // owned by the copy.
                    if (ViewTestMode.Id == 2)
                    {
                        result.ViewTestMode = ViewTestMode;
                        result.ViewQuestions = ViewQuestions;
                    }
                    // Mode 3: every question, from the mode and from the device, is resolved in
                    // the target with GetEqual and copied only when no equal question exists
                    // there. The device's resolved list becomes the copy's questions.
                    if (ViewTestMode.Id == 3)
                    {
                        var viewQ = new List<ViewQuestion>();
                        var viewQuest = ViewTestMode.ViewQuestions;

                        foreach (ViewQuestion vTMHQ in viewQuest)
                        {
                            if (vTMHQ != null)
                            {
                                var copy = vTMHQ.GetEqual(target);
                                if (copy == null)
                                {
                                    copy = vTMHQ.CopyTo(target);
                                }
                                viewQ.Add((ViewQuestion)copy);
                            }
                            
                        }
                        result.ViewTestMode.ViewQuestions.Clear();
                        result.ViewTestMode.ViewQuestions.AddRange(viewQ);
                        if (ViewQuestions != null)
                        {
                            viewQuest.Clear();
                            viewQuest = ViewQuestions;
                            foreach (ViewQuestion vTMHQ in viewQuest)
                            {
                                if (vTMHQ != null)
                                {
                                    var copy = vTMHQ.GetEqual(target);
                                    if (copy == null)
                                    {
                                        copy = (ViewQuestion)vTMHQ.CopyTo(target);
                                    }
                                    viewQuestions.Add((ViewQuestion)copy);
                                }
                            }
                        }
                        result.ViewQuestions.Clear();
                        result.ViewQuestions = viewQuestions;
                    }
                    // The event is never signalled, so each WaitOne(10) just blocks for about 10
                    // ms.
                    ManualResetEvent mre = new ManualResetEvent(false);
                    mre.WaitOne(10);
                    sm_ActiveDevice = result;
                    // Unsaved state makes the Save below insert the copy and add it to its
                    // customer and department lists.
                    result.IsPersistent = false;
                    mre.WaitOne(10);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
            }
            // Ident is cleared again because the column loop copied it back in; the saved copy has
            // no Geraete_ID.
            result.Geraete_ID = null;
            result.Save();
            return result;
        }

        /// <summary>
        /// Stamps the change date when dirty and saves an individual test run first. It syncs the
        /// two main mask fields from the test run and reuses an equal threshold list already
        /// stored. Then it updates customer and department lists and derives Manufacturer and
        /// Department from their text fields before the base save.
        /// </summary>
        public override void Save(int depth)
        {
            if (IsDirty)
            {
                Aenderungsdatum = DateTime.Now;
            }

            Reworked = false;
            if (TestRun != null && TestRun.Individuell)
            {
                TestRun.Save();
            }

            // Only the two main mask fields are synced here; the EV fields are updated when
            // BitMask is read.
            if (TestRun != null && TestRun.Pruefung_ID != 0)
            {
                Geraete_Pruefablauf = TestRun.Pruefung_Ablauf;
                Geraete_Pruefablauf_2 = TestRun.Pruefung_Ablauf_2;
            }
            if (ThresholdList != null)
            {
                // If an equal list already exists the device points to it instead of saving its
                // own, so identical lists are stored once.
                var saveList = ThresholdList.GetEqual(ThresholdList);
                if (saveList == null)
                {
                    ThresholdList.Save();
                }
                else
                {
                    ThresholdList = saveList;
                }
            }
            // The stored name follows the test run, or the translated "Individuell" when there is
            // none.
            Geraete_Pruefablauf_Name = TestRun == null ? Translator._("Individuell") : TestRun.Pruefung_Name;

            if (!IsPersistent || HasDepartmentsChanged)
            {
                if (Department != null)
                {
                    // Reading Devices on a department that has no list yet triggers
                    // ResolveRelations before the device is added to _Devices.
                    if (Department.Devices == null)
                    {
                        Department.ResolveRelations();
                    }
                    Department._Devices.Add(this);
                }
                if (Customer != null) Customer._Devices.Add(this);
            }
            // Manufacturer is derived from the free-text Geraete_Hersteller on every save; empty
            // text gives null, otherwise GetOrCreate finds or creates an entry by that text.
            Manufacturer = StringTools.IsEmpty(Geraete_Hersteller) ? null : Model.Manufacturer.GetOrCreate(Geraete_Hersteller);
            try
            {
                // Department is derived from the Geraete_Abteilung text under the current
                // customer. When it differs from the previous one, the device is moved from the
                // old department's list to the new one's. Errors are logged and the save
                // continues.
                var tempDepartment = Department;
                Department = StringTools.IsEmpty(Geraete_Abteilung) ? null : Model.App.Department.GetOrCreate(Customer, Geraete_Abteilung);
                if (Department != null)
                {
                    if (tempDepartment != Department)
                    {
                        if (tempDepartment != null)
                        {
                            if (tempDepartment._Devices != null)
                            {
                                tempDepartment._Devices.Remove(this);
                            }
                        }
                        if (Department.Devices != null)
                        {
                            Department._Devices.Add(this);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            // If the base save leaves a different Customer, the captured one is put back and the
            // device is saved a second time.
            Customer temp = Customer;
            base.Save(depth);
            if (Customer != temp)
            {
                Customer = temp;
                base.Save(depth);
            }
            // Cleared after saving so later saves skip list registration unless departments change
            // again.
            IsPersistent = true;
            HasDepartmentsChanged = false;
        }

        /// <summary>
        /// Throws when another device of the same customer already has this Geraete_ID. An unsaved
        /// device uses index -1, so every matching row counts; a saved one excludes itself.
        /// Customer must be set.
        /// </summary>
        public void CheckSave()
        {
            long id = IsPersistent ? Geraete_Index : -1;
            Device d = DataManager.GetEntityWhere<Device>("Geraete_Index != " + id + " AND Geraete_ID = '" + EscapeSql(Geraete_ID) + "' AND Geraete_Kunden_Index = " + Customer.Kunden_Index);
            if (d != null)
            {
                throw new Exception("Ident-Nr. unter dem Kunden bereits vorhanden!");
            }
        }

        /// <summary>
        /// A device counts as a template exactly when Geraete_Vorlagen_ID is not null.
        /// </summary>
        public bool isSmartMenuTemplateDevice()
        {
            return Geraete_Vorlagen_ID != null;
        }

        public string GeraeteVorlagenButtonName()
        {
            // Null lines become empty text in the concatenation, e.g. "A","B",null,null gives "A -
            // B -  - ".
            return Geraete_VorlButtZeile1 + " - " + Geraete_VorlButtZeile2 + " - " + Geraete_VorlButtZeile3 + " - " + Geraete_VorlButtZeile4;
        }

        /// <summary>
        /// Removes all template markers so a copied device is no longer treated as a template.
        /// </summary>
        public void DeleteGeraeteVorlage()
        {
            Geraete_Vorlagen_ID = null;
            Geraete_Vorlagen_Farbe = null;
            Geraete_VorlButtZeile1 = null;
            Geraete_VorlButtZeile2 = null;
            Geraete_VorlButtZeile3 = null;
            Geraete_VorlButtZeile4 = null;
        }

        /// <summary>
        /// Deletes from storage first, then removes the device from its customer's and department's
        /// in-memory lists where those lists exist.
        /// </summary>
        public override void Delete()
        {
            base.Delete();
            if (Customer != null && Customer._Devices != null)
            {
                Customer._Devices.Remove(this);
            }
            if (Department != null && Department._Devices != null)
            {
                Department._Devices.Remove(this);
            }
        }

        /// <summary>
        /// Public and mutable; ToString reads it on every call.
        /// </summary>
        public static string Separator = " - ";
        public override string ToString()
        {
            // Ident alone when there is no name, else ident, separator and name, e.g. "00042" and
            // "Drill" give "00042 - Drill".
            return Geraete_ID + (string.IsNullOrEmpty(Geraete_Bezeichnung) ? "" : Separator + Geraete_Bezeichnung);
        }

        public string OverdueStr
        {
            get
            {
                if (Geraete_Datum_Naechste_Pruefung != null)
                {
                    // Formatted with Translator.DateFormat, then followed by the ToString text.
                    return ((DateTime)Geraete_Datum_Naechste_Pruefung).ToString(Translator.DateFormat) + " - " + ToString();
                }
                else
                {
                    return Translator.Translate("Nicht gesetzt") + " - " + ToString();
                }
            }
        }

        public string SortOverDueStr
        {
            get
            {
                // yyyyMMdd text sorts in date order, and a missing date gives "99999999", which
                // sorts after every real date.
                if (Geraete_Datum_Naechste_Pruefung != null)
                {
                    return ((DateTime)Geraete_Datum_Naechste_Pruefung).ToString("yyyyMMdd");
                }
                else
                {
                    return "99999999";
                }
            }
        }

        /// <summary>
        /// Increments two usage counters: one for the test kind and one for the rule set and
        /// protection class pair. Each block logs its own failure, so one failing does not stop the
        /// other. An automatic test needs a TestRun; without one only the second counter changes.
        /// </summary>
        public void Count(bool isAuto)
        {
            string counter;
            try
            {
                counter = "";
                if (isAuto)
                {
                    counter = "TEST_AUTO_";
                    if (TestRun.Fest)
                    {
                        // Fixed runs are counted per id, e.g. id 7 gives "TEST_AUTO_Predefined 7";
                        // non-fixed runs are counted as "Individuell" or "Customers Specific".
                        counter += "Predefined " + TestRun.Pruefung_ID;
                    }
                    else if (TestRun.Individuell)
                    {
                        counter += "Individuell";
                    }
                    else
                    {
                        counter += "Customers Specific";
                    }
                }
                else
                {
                    counter = "TEST_MANUAL";
                }
                Counter.SetCounter(counter, Counter.GetCounter(counter) + 1);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            try
            {
                // An Ident containing "506" is counted as "0701" and any other Ident as it is; a
                // null rule set gives "#NULL#". Ident "X" with protection class "Y" gives
                // "RuleSet-X ProtectionClass-Y".
                counter = "RuleSet-" + (RuleSet != null ? (RuleSet.Ident != null && RuleSet.Ident.Contains("506")) ? "0701" : RuleSet.Ident : "#NULL#");
                counter += " ProtectionClass-" + (ProtectionClass != null ? (ProtectionClass.Ident) : "#NULL#");
                Counter.SetCounter(counter, Counter.GetCounter(counter) + 1);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }
    }
}

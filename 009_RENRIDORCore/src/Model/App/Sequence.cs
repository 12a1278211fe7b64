/*
 * Models one test run of a device, stored in the "Sequences" table. A run starts in one of two
 * ways: from a stored device, where every view question is preset to NotAvailble and the run is an
 * auto test, or from a rule set id with a placeholder device. While the run goes on, procedures
 * are added through StartProcedure and view answers are filled in, and IsOk combines the view
 * test, the connection test and the procedure results. Save writes a TestResult if there is none,
 * sets the device's test dates and saves the device, then saves the sequence itself, one
 * SqProcedure per procedure and one SqProcValue per shown measured item. Related test results and
 * procedure rows are loaded lazily when the object is persistent.
 */
using Telveren;
namespace RENRIDOR.Core.Model.App
{
    using Telveren.Core.Data;
    using static Telveren.Globals; using DataManager = Telveren.Core.Data.DataManager;
    using RENRIDOR.Core.Application.Procedure;
    using RENRIDOR.Core.Model.Admin;
    using RENRIDOR.Core.Model.UserDB;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Entspricht einem Prüfvorgang
    /// </summary>
    [DbTable(Name = "Sequences")]
    public class Sequence : PersistentObject
    {
        public Sequence()
        {
            // The start time is the local time at construction; Save later copies it to the device
            // as its test date.
            this.StartDate = DateTime.Now;
        }

        public static Sequence Create(Device device)
        {
            DataManager dataManager = DataManager.GetInstance("app");
            DataManager dmAdmin = DataManager.GetInstance("admin");

            var seq = dataManager.Create<Sequence>();
            // Each answer is set through the indexer, so a repeated question overwrites its entry
            // instead of throwing; any failure for one question is logged and the loop goes on
            // with the next.
            seq.ViewTest = new Dictionary<ViewQuestion, ViewQuestionAnswer>();
            foreach (var viewQuestion in device.ViewQuestions)
            {
                try
                {
                    seq.ViewTest[viewQuestion] = ViewQuestionAnswer.NotAvailble;
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
            seq.Device = device;
            // Keeps the device the run began with; GenerateDevice updates this together with
            // Device.
            seq._StartDevice = device;
            seq.DataManager = dataManager;
            seq.TestType = dmAdmin.Get<TestType>(1); // Prüfstufe A
            seq.DeviceConnectionTestDone = false;
            seq.IsDeviceConnectionOk = false;
            seq.ForeignVoltageTestOk = false;
            seq.DisplayedGridWarning = false;

            seq.Procedures = new List<Procedure>();
            seq.IsAutoTest = true;
            seq.PrcdTest = null;

            return seq;
        }

        /// <summary>
        /// Builds a run for a device not yet stored: a placeholder device with a default name, a
        /// 12-month interval and the rule set loaded from admin data by id.
        /// </summary>
        public static Sequence Create(int rulesetId)
        {
            DataManager dataManager = DataManager.GetInstance("app");
            DataManager dmAdmin = DataManager.GetInstance("admin");

            var seq = new Sequence();
            seq.Device = new Device(); 
            seq.Device.Geraete_Bezeichnung = Translator._("Unbekanntes Gerät");
            seq.Device.Geraete_Pruefintervall = 12;
            seq.DataManager = dataManager;
            seq.Device.RuleSet = dmAdmin.Get<RuleSet>(rulesetId);
            seq._StartDevice = seq.Device;
            seq.TestType = dmAdmin.Get<TestType>(1); // Prüfstufe A
            seq.IsDeviceConnectionOk = false;
            seq.ForeignVoltageTestOk = false;
            seq.DisplayedGridWarning = false;
            seq.Procedures = new List<Procedure>();
            seq.IsAutoTest = false;
            seq.PrcdTest = null;

            return seq;
        }

        public Device GenerateDevice()
        {
            // The arguments RuleSet and ProtectionClass are read from the current Device before it
            // is replaced, so the new device takes over the placeholder's rule set and protection
            // class.
            Device = Device.Create(RuleSet, ProtectionClass);
            Device.Geraete_Bezeichnung = Translator._("Unbekanntes Gerät");
            Device.Geraete_Pruefintervall = 12;
            _StartDevice = Device;
            return Device;
        }

        /// <summary>
        /// whether the device has a view test, taken from the device on save
        /// </summary>
        public bool HasViewTest { get; set; }

        /// <summary>
        /// Generated by the database and read-only for the mapper.
        /// </summary>
        [DbColumn(IsPrimaryKey = true, IsGeneratedKey = true, ReadOnly = true, Name = "id")]
        public long Id { get; set; }

        [DbReference(MyField = "deviceId", ToField = "Geraete_Index")]
        public Device Device { get; set; }

        [DbReference(MyField = "typeId", ToField = "id", DataManager = "admin")]
        /// <summary>
        /// Prüfstufe
        /// </summary>
        public TestType TestType { get; set; }

        /// <summary>
        /// gesetzt, wenn ein Testablauf erfolgt ist
        /// </summary>

        [DbReference(MyField = "testResultId", ToField = "Ergebnisse_Index", AutoResolve = false, AutoSave = true)]
        public TestResult _TestResult { get; set; }

        public TestResult TestResult
        {
            get
            {
                // Relations are resolved at most once, and only for a persisted sequence whose
                // result is still unset; a new sequence returns null here, which makes Save create
                // a result.
                if (_TestResult == null && !Resolved && IsPersistent)
                {
                    ResolveRelations();
                }
                return _TestResult;
            }
            set
            {
                _TestResult = value;
            }
        }

        [DbColumn]
        public DateTime StartDate { get; set; }

        [DbColumn]
        public string Remark { get; set; }

        [DbColumn(Name="success")]
        /// <summary>
        /// gesetzt, wenn ein Testablauf erfolgt ist und ansonsten nicht zu lesen ist
        /// </summary>
        private bool? _Success { get; set; }

        public bool Success
        {
            get
            {
                // A missing stored value reads as false and is written back, so after the first
                // read the field is no longer null.
                if (_Success == null)
                    _Success = false;
                return _Success.Value;
            }
            set
            {
                _Success = value;
            }
        }

        [DbColumn(Name = "viewTestOk")]
        /// <summary>
        /// gesetzt, wenn ein Testablauf erfolgt ist und ansonsten nicht zu lesen ist
        /// </summary>
        public bool? _ViewTestOk { get; set; }

       

        public bool ViewTestOk
        {
            get
            {
                // Same rule as Success: null reads as false and is stored.
                if (_ViewTestOk == null)
                    _ViewTestOk = false;
                return _ViewTestOk.Value;
            }
            set
            {
                _ViewTestOk = value;
            }
        }

        /// <summary>
        /// Not loaded automatically but saved with the sequence; SqProcedures loads it on demand.
        /// </summary>
        [DbList(MyField = "Id", ToField = "sequenceId", AutoResolve = false, AutoSave = true)]
        public List<SqProcedure> _SqProcedures { get; set; }

        public List<SqProcedure> SqProcedures
        {
            get
            {
                // For a persisted sequence the first read resolves relations; a failure is only
                // logged, and the getter may still return null.
                if (_SqProcedures == null && IsPersistent) 
                {
                    try
                    {
                        ResolveRelations();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                }
                return _SqProcedures;
            }
            set { _SqProcedures = value; }
        }

        public Device _StartDevice { get; set; }

        /// <summary>
        /// is this sequence part of the auto test
        /// </summary>
        public
        bool IsAutoTest { get; set; }

        /// <summary>
        /// was the device connection test performed
        /// </summary>
        public bool DeviceConnectionTestDone { get; set; }

        /// <summary>
        /// result of the device connection test
        /// </summary>
        public bool IsDeviceConnectionOk { get; set; }


        /// <summary>
        /// result of the foreign voltage test
        /// </summary>
        public bool ForeignVoltageTestOk { get; set; }


        /// <summary>
        /// a grid warning has been displayed
        /// </summary>
        public bool DisplayedGridWarning { get; set; }

            /// <summary>
        /// list of all performed procedures
        /// </summary>
        public List<Procedure> Procedures { get; set; }

        public TestProcedure PrcdTest { get; set; }

        /// <summary>
        /// ok value of the complete View test
        /// </summary>
        public bool IsViewTestOk
        {
            get
            {
                // The view test passes when every answer IsGood and at least one answer IsOk or
                // MissingInformation is set; otherwise it passes only when the device has no view
                // test. For example, three good answers with none IsOk and MissingInformation
                // false fall through to the device flag. An empty dictionary passes the first
                // check (0 == 0) but needs MissingInformation for the second.
                if (ViewTest.Where(kvp => kvp.Value.IsGood).Count() == ViewTest.Count
                    && (ViewTest.Where(kvp => kvp.Value.IsOk).Count() > 0 || MissingInformation))
                {
                    return true;
                }
                return Device.HasViewTest == false;
            }
        }
        public Dictionary<ViewQuestion, ViewQuestionAnswer> ViewTest { get; set; }
        
        /// <summary>
        /// there are questions missing
        /// </summary>
        public bool MissingInformation { get; set; }

        
        /// <summary>
        /// complete sequence was ok
        /// </summary>
        public bool IsOk 
        {
            get 
            {
                // A failed connection test only counts when the test was actually done; each
                // procedure must be ok unless Globals.SimulateCe is set. With no procedures the
                // result rests on the first part alone.
                bool isOk = IsViewTestOk && (IsDeviceConnectionOk || !DeviceConnectionTestDone);

                if (isOk)
                {
                    foreach (var procedure in Procedures)
                    {
                        isOk &= (procedure.IsTestOk || Globals.SimulateCe);
                    }
                }
                return isOk;
            }
        }

        public RuleSet RuleSet
        {
            get 
            {
                return Device.RuleSet;
            }
        }

        public string TypeStr
        {
            get
            {
                return this.TestType.ToString();
            }
        }

        public string TestCompany
        {
            get
            {
                // A missing company name is returned as an empty string.
                return this.TestResult.Prueffirma ==null ? "" : this.TestResult.Prueffirma;
            }
        }

        public string Tester
        {
            get
            {
                return this.TestResult.Pruefername;
            }
        }

       
        public ProtectionClass ProtectionClass
        {
            get
            {
                // Reads and writes go straight through to the device.
                return Device.ProtectionClass;
            }
            set
            {
                Device.ProtectionClass = value;
            }
        }

        public void StartProcedure(Procedure procedure)
        {
            // A procedure is listed once, however often it is started.
            if (!this.Procedures.Contains(procedure))
            {
                this.Procedures.Add(procedure);
            }
        }

        public override void Save(int depth)
        {
            try
            {
                this.DataManager = DataManager.GetInstance("app");
                this.HasViewTest = Device.HasViewTest;
                // Records this test type as the last one used for the rule set.
                TestType.SetLastTestType(RuleSet, TestType);
                if (this.TestResult == null)
                {
                    // The result is created, filled from this sequence and saved before the
                    // sequence itself is saved.
                    this.TestResult = this.DataManager.Create<TestResult>();
                    this.TestResult.InitFromSequence(this);
                    this.TestResult.Save();
                }

                if (Device.Sequences == null)
                {
                    // Loads the device's sequence list when it is not loaded yet, so the Add
                    // further down has a list.
                    Device.ResolveRelations();
                }

                if (this.SqProcedures == null)
                {
                    this.SqProcedures = new List<SqProcedure>();
                }


                // Success starts from the view test and is ANDed with each procedure; unlike IsOk
                // it ignores the connection test and SimulateCe.
                this.Success = IsViewTestOk;
                this.ViewTestOk = IsViewTestOk;
                foreach (var procedure in Procedures)
                {
                    Success = Success && procedure.IsTestOk;
                }

                /// Synchronisation, also muss man Geraet auch speichern
                Device.Geraete_Pruefdatum = StartDate;
                // The next test date is the interval in months from today's date, capped at 120
                // months; a failed run makes the device due now, and an interval of zero or less
                // gives a date two years before DateTime.MaxValue. Example: interval 24 and a
                // passed run saved on 15 March gives 15 March two years later at midnight.
                if (Device.Geraete_Pruefintervall > 120)
                {
                    Device.Geraete_Datum_Naechste_Pruefung = IsOk ? DateTime.Now.Date.AddMonths(120) : DateTime.Now;
                }
                else if (Device.Geraete_Pruefintervall > 0)
                {
                    Device.Geraete_Datum_Naechste_Pruefung = IsOk ? DateTime.Now.Date.AddMonths(Device.Geraete_Pruefintervall) : DateTime.Now;
                }
                else
                {
                    Device.Geraete_Datum_Naechste_Pruefung = IsOk ? DateTime.MaxValue.AddYears(-2) : DateTime.Now;
                }
                // The device is saved explicitly here and its test run list refreshed, since the
                // sequence does not save it.
                Device.Sequences.Add(this);
                //kein auto save
                Device.Save();

                Device.TestRun.Refresh();
                

                // A null remark is stored as an empty string.
                this.Remark = this.Remark == null ? "" : this.Remark;
                // The sequence is saved before its child rows are created, so that its generated
                // Id, which the procedure rows link to through sequenceId, is assigned first.
                base.Save(depth);
                foreach (var procedure in Procedures)
                {
                    // One row per procedure keeps its name, its last four bit masks cast to long,
                    // and its result.
                    var sqP = DataManager.Create<SqProcedure>();
                    sqP.Sequence = this;
                    sqP.ProcName = procedure.Name;
                    sqP.BitMask = (long)procedure.LastBitMask;
                    sqP.BitMask_2 = (long)procedure.LastBitMask_2;
                    sqP.BitMask_EV = (long)procedure.LastBitMask_EV;
                    sqP.BitMask_Fehlertest = (long)procedure.LastBitMask_Fehlertest;
                    sqP.Success = procedure.IsTestOk;
                    sqP.Save();
                    this.SqProcedures.Add(sqP);

                    /// Messwerte
                    foreach (var mv in
                        from s in procedure.Items
                        where s.Show == true
                        select s)
                    {
                        // Only items with Show set are stored as values, each with its peak text
                        // and peak number.
                        var sqV = DataManager.Create<SqProcValue>();
                        sqV.SqProcedure = sqP;
                        sqV.Ident = mv.Name;
                        sqV.ValueStr = mv.PeakStr;
                        sqV.Value = mv.PeakMeasure;
                        // Because && binds tighter than ||, an item is valid when it is a bool
                        // item with Ok true, or a float item with a peak that passes the checks.
                        // For an RSL procedure with RPEReDoTest set, the float case needs only a
                        // good peak; otherwise the value must also be good.
                        if (procedure.RecognitionName == "RSL" && (procedure as RPEProcedure).RPEReDoTest)
                        {
                            sqV.IsValid = mv.IsBool && (mv.Ok.HasValue && mv.Ok == true) || (mv.IsFloat && mv.PeakMeasure != null && mv.IsPeakGood);
                        }
                        else
                        {
                            sqV.IsValid = mv.IsBool && (mv.Ok.HasValue && mv.Ok == true) || (mv.IsFloat && mv.PeakMeasure != null && mv.IsValueGood && mv.IsPeakGood);
                        }
                        sqV.Save();
                        sqP.SqProcValues.Add(sqV);
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is logged and the exception rethrown to the caller; rows saved
                // before the failure are not undone here.
                Logger.Debug("sequence save " + ex.Message);
                throw;
               
            }
        }
   
        public override string ToString()
        {
            // A sequence is shown as its formatted start time.
            return Translator.FormatDateTime(StartDate);
        }

        public string SubImage
        {
            get
            {
                string img = null;
                // Rule set idents 50678 and 50699 use the prefix 0701, and all others use their
                // own ident; the protection class ident and ".png" follow. For example, 50699 with
                // class ident X gives 0701X.png, and a run with no rule set gives Empty.png.
                if (RuleSet != null && RuleSet.Ident != null && (RuleSet.Ident.Equals("50678") || RuleSet.Ident.Equals("50699")))
                    img = (RuleSet == null ? "Empty" : "0701" +
                        (ProtectionClass == null ? "" : ProtectionClass.Ident)) + ".png";
                else
                    img = (RuleSet == null ? "Empty" : RuleSet.Ident +
                         (ProtectionClass == null ? "" : ProtectionClass.Ident)) + ".png";

                return img;
            }
        }
    }
}

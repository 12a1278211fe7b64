/*
 * Maps a test-run row of the Pruefung table to an object that can be created, saved, deleted,
 * compared with and copied between data managers. Each run keeps its test sequence as bit masks in
 * two long columns, Pruefung_Ablauf and Pruefung_Ablauf_2, plus the EV columns; protection class
 * and rule set are read from these bits. TestBitMask ties the masks and the protection class
 * together, so setting one side rewrites the other. Constants.ShowFixedSequences decides whether
 * the "admin" or the "app" data manager is used, which ID range new rows get, and which runs Save
 * and Delete act on.
 */
namespace RENRIDOR.Core.Model.Admin
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Telveren;
    using Telveren.Core.Data;
    using Telveren.Core.Presentation;

    [DbTable(Name = "Pruefung")]
    public class TestRun : PersistentObject, ITemplateable
    {
        public TestRun()
        {
            this.Ungueltig = false;
            this.Individuell = false;
            // Runs created while fixed sequences are shown start out marked as fixed (Fest), so
            // they pass the Save and Delete checks of that mode.
            this.Fest = Constants.ShowFixedSequences;
        }

        /// <summary>
        /// Unlike AllValid, this does not check the manager for null before calling it.
        /// </summary>
        public static List<TestRun> AllValidAdmin => DataManager.GetInstance("admin").GetWhere<TestRun>("Ungueltig = 0");

        /// <summary>
        /// Returns an empty list rather than null when no "app" manager is available.
        /// </summary>
        public static List<TestRun> AllValid
        {
            get
            {
                var result = new List<TestRun>();

                DataManager testruns = DataManager.GetInstance("app");

                if (testruns != null)
                {
                    result.AddRange(testruns.GetWhere<TestRun>("Ungueltig = 0"));
                }

                return result;
            }
        }

        /// <summary>
        /// New IDs are MAX(Pruefung_ID) + 1 in the chosen manager's table. Fixed runs count up from
        /// 1 in "admin"; other runs count up from 1,000,000 in "app". For example, if "app" holds
        /// only IDs up to 12 the query yields 13, and Math.Max lifts it to 1000000; if its highest
        /// ID is 1000041, the new one is 1000042.
        /// </summary>
        public static TestRun Create()
        {
            TestRun result = null;
            string nextId;

            if (Constants.ShowFixedSequences)
            {
                result = DataManager.GetInstance("admin").Create<TestRun>();

                nextId = DataManager.GetInstance("admin").Db.GetValueByQuery(
                    "SELECT CASE WHEN MAX(Pruefung_ID) IS NULL THEN 1 ELSE MAX(Pruefung_ID) + 1 END FROM Pruefung").ToString();

                result.Pruefung_ID = int.Parse(nextId);
            }
            else
            {
                result = DataManager.GetInstance("app").Create<TestRun>();

                nextId = DataManager.GetInstance("app").Db.GetValueByQuery(
                    "SELECT CASE WHEN MAX(Pruefung_ID) IS NULL THEN 1000000 ELSE MAX(Pruefung_ID) + 1 END FROM Pruefung").ToString();

                result.Pruefung_ID = Math.Max(int.Parse(nextId), 1_000_000);
            }

            return result;
        }

        [DbColumn(IsPrimaryKey = true)]
        public long Pruefung_ID { get; set; }

        [DbColumn]
        public string Pruefung_Name { get; set; }

        [DbColumn(Name = "Pruefung_Ablauf")]
        private long _Pruefung_Ablauf { get; set; }

        [DbColumn(Name = "Pruefung_Ablauf_2")]
        private long? _Pruefung_Ablauf_2 { get; set; }

        /// <summary>
        /// Setting the mask also rederives the protection class from the new bits, so the two
        /// cannot disagree after this setter.
        /// </summary>
        public long Pruefung_Ablauf
        {
            get
            {
                return this._Pruefung_Ablauf;
            }

            set
            {
                this._Pruefung_Ablauf = value;
                this._ProtectionClass = this.TestBitMask.ProtectionClass;
            }
        }

        public long Pruefung_Ablauf_2
        {
            get
            {
                // A NULL column reads as 0, and that 0 is stored in the backing field, so a later
                // save writes 0 instead of NULL.
                if (!this._Pruefung_Ablauf_2.HasValue) this._Pruefung_Ablauf_2 = 0;
                return this._Pruefung_Ablauf_2.Value;
            }

            set
            {
                this._Pruefung_Ablauf_2 = value;
            }
        }

        [DbColumn(Name = "Pruefung_Nr")]
        private int? _Pruefung_Nr { get; set; }

        /// <summary>
        /// When no number is stored, the run's number falls back to its ID cast to int; assigning
        /// null stores the ID in the same way.
        /// </summary>
        public int? Pruefung_Nr
        {
            get
            {
                if (!this._Pruefung_Nr.HasValue)
                {
                    this._Pruefung_Nr = (int)Pruefung_ID;
                }

                return this._Pruefung_Nr;
            }

            set
            {
                if (!value.HasValue)
                {
                    value = (int)Pruefung_ID;
                }

                this._Pruefung_Nr = value;
            }
        }

        [DbReference(MyField = "Pruefung_SK", ToField = "id", DataManager = "admin")]
        private ProtectionClass _ProtectionClass { get; set; }

        public ProtectionClass ProtectionClass
        {
            get
            {
                return this._ProtectionClass;
            }

            // Writes the masks straight into the backing field rather than through the
            // Pruefung_Ablauf setter, which would derive the protection class from the mask again.
            // The mask object is built from the current values, so bits unrelated to the
            // protection class are kept.
            set
            {
                this._ProtectionClass = value;
                var mask = this.TestBitMask;
                mask.ProtectionClass = value;
                this._Pruefung_Ablauf = mask.BitMask;
                this._Pruefung_Ablauf_2 = mask.BitMask_2;
                this.Pruefung_EV_Ablauf = mask.BitMask_EV;
                this.Pruefung_EV_Fehlertest = mask.BitMask_Fehlertest;
            }
        }

        /// <summary>
        /// AutoResolve is off, so this list is loaded only when the ThresholdList getter first asks
        /// for it.
        /// </summary>
        [DbReference(MyField = "Grenzwerte_Index", ToField = "Grenzwerte_Index", AutoResolve = false, AutoSave = false)]
        public ThresholdList _ThresholdList { get; set; }

        public ThresholdList ThresholdList
        {
            get
            {
                // Relations are resolved at most once, and only for rows that already exist in the
                // database; new objects return whatever was assigned.
                if (this._ThresholdList == null && !this.Resolved && this.IsPersistent)
                {
                    this.ResolveRelations();
                }

                return this._ThresholdList;
            }

            set
            {
                this._ThresholdList = value;
            }
        }

        [DbColumn(Name = "Ungueltig")]
        private bool? _Ungueltig { get; set; }

        /// <summary>
        /// Rows with a NULL flag count as valid. The setter is private, so outside this class the
        /// flag is only read through AllValid, AllValidAdmin and Display.
        /// </summary>
        private bool Ungueltig
        {
            get
            {
                if (!this._Ungueltig.HasValue) this._Ungueltig = false;
                return (bool)this._Ungueltig;
            }

            set
            {
                this._Ungueltig = value;
            }
        }

        [DbColumn(Name = "Fest")]
        private bool? _Fest { get; set; }

        public bool Fest
        {
            get
            {
                if (!this._Fest.HasValue) this._Fest = false;
                return (bool)this._Fest;
            }

            set
            {
                this._Fest = value;
            }
        }

        [DbColumn(Name = "Individuell")]
        private bool? _Individuell { get; set; }

        public bool Individuell
        {
            get
            {
                if (!this._Individuell.HasValue) this._Individuell = false;
                return (bool)this._Individuell;
            }

            set
            {
                this._Individuell = value;
            }
        }

        [DbColumn(Name = "Pruefung_EV_Pruefablauf")]
        private long? _Pruefung_EV_Ablauf { get; set; }

        public long Pruefung_EV_Ablauf
        {
            get
            {
                if (!this._Pruefung_EV_Ablauf.HasValue) this._Pruefung_EV_Ablauf = 0;
                return this._Pruefung_EV_Ablauf.Value;
            }

            set
            {
                this._Pruefung_EV_Ablauf = value;
            }
        }

        [DbColumn(Name = "Pruefung_EV_Fehlertest")]
        private long? _Pruefung_EV_Fehlertest { get; set; }

        public long Pruefung_EV_Fehlertest
        {
            get
            {
                if (!this._Pruefung_EV_Fehlertest.HasValue) this._Pruefung_EV_Fehlertest = 0;
                return this._Pruefung_EV_Fehlertest.Value;
            }

            set
            {
                this._Pruefung_EV_Fehlertest = value;
            }
        }

        /// <summary>
        /// Saves only when (Fest and held by the "admin" manager) equals ShowFixedSequences: in
        /// fixed mode only fixed admin runs are written, otherwise only runs that are not fixed
        /// admin runs. In every other case the call returns without doing anything.
        /// </summary>
        public override void Save(int depth)
        {
            if (!((this.Fest && this.DataManager == DataManager.GetInstance("admin")) ^ Constants.ShowFixedSequences))
            {
                // A new threshold list is replaced by an equal stored one when GetEqual finds it,
                // and saved first otherwise, so the run always points at a stored
                // Grenzwerte_Index.
                if (this.ThresholdList != null)
                {
                    if (!this.ThresholdList.IsPersistent)
                    {
                        var existingThresholdList = ThresholdList.GetEqual(this.ThresholdList);

                        if (existingThresholdList == null)
                        {
                            this.ThresholdList.Save();
                        }
                        else
                        {
                            this.ThresholdList = existingThresholdList;
                        }
                    }
                }

                base.Save(depth);
            }
        }

        public override string ToString()
        {
            // Names of fixed runs are passed through the translator; user-defined names are shown
            // as entered.
            return this.Fest ? Globals.Translator.Translate(this.Pruefung_Name) : this.Pruefung_Name;
        }

        /// <summary>
        /// Returns false for null. Each protection class is tied to one bit of Pruefung_Ablauf, and
        /// only the branch whose Is flag is set can return true.
        /// </summary>
        public bool Has(ProtectionClass protectionClass)
        {
            bool result = false;

            if (protectionClass != null)
            {
                if (protectionClass.IsSK1 && (Pruefung_Ablauf & 2097152) == 2097152)
                {
                    result = true;
                }
                else if (protectionClass.IsSK2 && (Pruefung_Ablauf & 4194304) == 4194304)
                {
                    result = true;
                }
                else if (protectionClass.IsSK3 && (Pruefung_Ablauf & 8388608) == 8388608)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Rule sets map to bits of both masks: three in Pruefung_Ablauf, one of them 4294967296,
        /// which is beyond the 32-bit range and is the reason the column is long, and two in the
        /// low bits of Pruefung_Ablauf_2.
        /// </summary>
        public bool Has(RuleSet ruleSet)
        {
            bool result = false;

            if (ruleSet != null)
            {
                if (ruleSet.IsVDE_0701_0702 && (Pruefung_Ablauf & 16777216) == 16777216)
                {
                    result = true;
                }
                else if (ruleSet.IsVDE_0751 && (Pruefung_Ablauf & 33554432) == 33554432)
                {
                    result = true;
                }
                else if (ruleSet.IsVDE_0544 && (Pruefung_Ablauf & 4294967296) == 4294967296)
                {
                    result = true;
                }
                else if (ruleSet.IsVDE_0701 && (Pruefung_Ablauf_2 & 1) == 1)
                {
                    result = true;
                }
                else if (ruleSet.IsVDE_0702 && (Pruefung_Ablauf_2 & 2) == 2)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Checks the bits in a fixed order and returns the rule set with ID 1 to 5 for the first
        /// bit set, so with several bits set the earlier one wins; null when no rule-set bit is
        /// set.
        /// </summary>
        public RuleSet RuleSet
        {
            get
            {
                RuleSet result = null;

                if ((this.Pruefung_Ablauf & 16777216) == 16777216)
                {
                    result = Globals.DataManager.Get<RuleSet>(1);
                }
                else if ((this.Pruefung_Ablauf & 33554432) == 33554432)
                {
                    result = Globals.DataManager.Get<RuleSet>(2);
                }
                else if ((this.Pruefung_Ablauf & 4294967296) == 4294967296)
                {
                    result = Globals.DataManager.Get<RuleSet>(3);
                }
                else if ((this.Pruefung_Ablauf_2 & 1) == 1)
                {
                    result = Globals.DataManager.Get<RuleSet>(4);
                }
                else if ((this.Pruefung_Ablauf_2 & 2) == 2)
                {
                    result = Globals.DataManager.Get<RuleSet>(5);
                }

                return result;
            }
        }

        /// <summary>
        /// Builds a new mask object from the current column values on each read, so changes to it
        /// reach this run only when written back, as the ProtectionClass setter does.
        /// </summary>
        public RENRIDOR.Core.Tools.TestBitMask TestBitMask
        {
            get
            {
                return new Core.Tools.TestBitMask(this, "Pruefung_Ablauf", this.Pruefung_Ablauf, this.Pruefung_Ablauf_2,
                    this.Pruefung_EV_Ablauf, this.Pruefung_EV_Fehlertest);
            }
        }

        /// <summary>
        /// Uses the same mode check as Save but without the manager test: runs are deleted only
        /// when Fest equals ShowFixedSequences.
        /// </summary>
        public override void Delete()
        {
            if (!(this.Fest ^ Constants.ShowFixedSequences))
            {
                base.Delete();
            }
        }

        #region individuel edited implementation of ITemplateable

        public string Name
        {
            get
            {
                return this.Fest ? Globals.Translator._(this.Pruefung_Name) : this.Pruefung_Name;
            }

            set
            {
                this.Pruefung_Name = value;
            }
        }

        public bool IsTemplate
        {
            get
            {
                // The casts to object make this a reference comparison, so a run is a template
                // only when its manager is the same instance as Globals.UserManager.
                return (object)this.DataManager == (object)Globals.UserManager;
            }
        }

        public bool Display => !this.Ungueltig && !this.Individuell && !this.Fest && !this.DataManager.GetType().ToString().Equals("admin");

        /// <summary>
        /// Properties are taken from this object's type and read from other by reflection, so other
        /// is expected to be a TestRun. Column values are compared through ToString, with the ID
        /// and the name left out.
        /// </summary>
        public bool IsEqual(ITemplateable other)
        {
            Type t = GetType();

            bool result = true;
            var properties = PersistentObject.GetPersistentType(t).DbColumns.Keys;

            // compare DbColumns
            if (result)
            {
                foreach (var p in properties)
                {
                    if (p.Name != "Pruefung_ID" && p.Name != "Pruefung_Name")
                    {
                        object val1 = p.GetValue(other, null);
                        object val2 = p.GetValue(this, null);

                        if ((val1 == null && val2 != null) || (val1 != null && val2 == null))
                        {
                            result = false;
                            break;
                        }
                        else if (val1 != null && val2 != null)
                        {
                            if (val1.ToString() != val2.ToString())
                            {
                                result = false;
                                break;
                            }
                        }
                    }
                }
            }

            // compare DbReferences
            if (result)
            {
                // A reference counts as different when it is null on one side only. Templateable
                // targets are compared recursively with IsEqual; other targets are compared by
                // identity, and only when their reference names a data manager.
                foreach (var p in PersistentObject.GetPersistentType(t).DbReferences.Keys)
                {
                    var dbReference = PersistentObject.Types[t].DbReferences[p];

                    object val1 = p.GetValue(other, null);
                    object val2 = p.GetValue(this, null);

                    if ((val1 == null && val2 != null) || (val1 != null && val2 == null))
                    {
                        result = false;
                        break;
                    }

                    if (val1 != null && val1.GetType().GetInterfaces().Contains(typeof(ITemplateable)))
                    {
                        if ((!((ITemplateable)val1).IsEqual((ITemplateable)val2)))
                        {
                            result = false;
                            break;
                        }
                    }
                    else
                    if (val1 != null)
                    {
                        if (!string.IsNullOrEmpty(dbReference.DataManager))
                        {
                            if (val1 != val2)
                            {
                                result = false;
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first run in target that passes Display and matches IsEqual, or null when
        /// none does.
        /// </summary>
        public ITemplateable GetEqual(DataManager target)
        {
            TestRun result = null;
            var testRuns = target.GetAll<TestRun>();

            foreach (var testRun in testRuns.Where(v => v.Display))
            {
                if (this.IsEqual(testRun))
                {
                    result = testRun;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// The ID range follows the target: copies into "app" get IDs from 1,000,000 upward, copies
        /// into any other manager get the next ID from 1.
        /// </summary>
        public ITemplateable CopyTo(DataManager target)
        {
            Type t = GetType();
            var result = target.Create<TestRun>() as TestRun;

            // retrieve a new unique primary key
            string nextId;
            if (target == DataManager.GetInstance("app"))
            {
                result = target.Create<TestRun>() as TestRun;

                nextId = target.Db.GetValueByQuery(
                    "SELECT CASE WHEN MAX(Pruefung_ID) IS NULL THEN 1000000 ELSE MAX(Pruefung_ID) + 1 END FROM Pruefung").ToString();

                result.Pruefung_ID = Math.Max(int.Parse(nextId), 1_000_000);
            }
            else
            {
                result = target.Create<TestRun>() as TestRun;

                nextId = target.Db.GetValueByQuery(
                    "SELECT CASE WHEN MAX(Pruefung_ID) IS NULL THEN 1 ELSE MAX(Pruefung_ID) + 1 END FROM Pruefung").ToString();

                result.Pruefung_ID = int.Parse(nextId);
            }

            // copy PersistentDbColumns
            foreach (var propInfo in PersistentObject.Types[t].DbColumns.Keys)
            {
                var dbColumn = PersistentObject.Types[t].DbColumns[propInfo];

                // Keys, generated keys and read-only columns are not copied, so the new ID set
                // above is kept.
                if (!dbColumn.IsPrimaryKey && !dbColumn.IsGeneratedKey && !dbColumn.ReadOnly)
                {
                    propInfo.SetValue(result, propInfo.GetValue(this, null), null);
                }
            }

            // copy PersistentDbReferences
            foreach (var propInfo in PersistentObject.Types[t].DbReferences.Keys)
            {
                var dbReference = PersistentObject.Types[t].DbReferences[propInfo];

                // A null reference is copied as null. Templateable targets are copied into the
                // same target as well, and other references that name a data manager are shared as
                // they are. References matching neither case keep the value Create gave them.
                if (propInfo.GetValue(this, null) == null)
                {
                    propInfo.SetValue(result, null, null);
                }
                else if (propInfo.PropertyType.GetInterfaces().Contains(typeof(ITemplateable)))
                {
                    propInfo.SetValue(result, ((ITemplateable)propInfo.GetValue(this, null)).CopyTo(target), null);
                }
                else if (dbReference.DataManager != null)
                {
                    propInfo.SetValue(result, propInfo.GetValue(this, null), null);
                }
            }

            // save
            result.Save();

            return result;
        }

        #endregion
    }
}

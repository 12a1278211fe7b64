/*
 * Maps two database tables onto persistent objects through attribute mappings: a procedure row and
 * its child value rows. Each procedure keeps its bit-mask and success columns as nullable values
 * internally but exposes them as plain numbers and booleans. It also points to a Sequence and
 * holds a list of values that is loaded on first access and saved with the procedure. Each value
 * row points back to its procedure.
 */
using Telveren.Core.Data;
using System.Collections.Generic;

namespace RENRIDOR.Core.Model.App
{
    [DbTable(Name = "SqProcedures")]
    public class SqProcedure : PersistentObject
    {        


        private long id;
        /// <summary>
        /// Generated key, so the database assigns it on insert.
        /// </summary>
        [DbColumn(IsPrimaryKey = true, IsGeneratedKey = true)]
        public long Id
        {
            get { return id; }
            set { id = value; }
        }
        private Sequence sequence;
        /// <summary>
        /// Stored as the sequenceId column, matched against the id of the referenced Sequence.
        /// </summary>
        [DbReference(MyField = "sequenceId", ToField = "id")]
        public Sequence Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }
        private string procName;
        [DbColumn]
        public string ProcName
        {
            get { return procName; }
            set { procName = value; }
        }

        private long? bitMask;
        /// <summary>
        /// The private nullable property carries the column mapping so a NULL column can still be
        /// loaded, while callers use the non-null BitMask below.
        /// </summary>
        [DbColumn(Name = "bitMask")]
        private long? _BitMask
        {
            get { return bitMask; }
            set { bitMask = value; }
        }

        public long BitMask
        {
            // A null mask is replaced by 0 and written back to the backing field, so after one
            // read the object holds 0, and a later save stores 0 instead of NULL.
            get { if (!_BitMask.HasValue) _BitMask = 0; return _BitMask.Value; }
            set { _BitMask = (value); }
        }
        private long? bitMask2;
        /// <summary>
        /// Same pattern as BitMask: nullable mapped column, public property that turns null into 0
        /// on read.
        /// </summary>
        [DbColumn(Name = "bitMask_2")]
        private long? _BitMask_2
        {
            get { return bitMask2; }
            set { bitMask2 = value; }
        }

        public long BitMask_2
        {
            get { if (!_BitMask_2.HasValue) _BitMask_2 = 0; return _BitMask_2.Value; }
            set { _BitMask_2 = (value); }
        }
        private long? bitMaskEv;
        [DbColumn(Name = "bitMask_EV")]
        private long? _BitMask_EV
        {
            get { return bitMaskEv; }
            set { bitMaskEv = value; }
        }

        public long BitMask_EV
        {
            get { if (!_BitMask_EV.HasValue) _BitMask_EV = 0; return _BitMask_EV.Value; }
            set { _BitMask_EV = (value); }
        }

        private long? bitMaskFehlertest;
        [DbColumn(Name = "bitMask_Fehlertest")]
        private long? _BitMask_Fehlertest
        {
            get { return bitMaskFehlertest; }
            set { bitMaskFehlertest = value; }
        }

        public long BitMask_Fehlertest
        {
            get { if (!_BitMask_Fehlertest.HasValue) _BitMask_Fehlertest = 0; return _BitMask_Fehlertest.Value; }
            set { _BitMask_Fehlertest = (value); }
        }
        private bool? success;
        [DbColumn(Name = "success")]
        private bool? _Success
        {
            get { return success; }
            set { success = value; }
        }

        public bool Success
        {
            // Same write-back rule as the masks, with false as the default when the column is NULL
            // or never set.
            get { if (!_Success.HasValue) _Success = false; return _Success.Value; }
            set { _Success = (value); }
        }


        private List<SqProcValue> sqProcValues;
        /// <summary>
        /// Holds the SqProcValues rows whose sqProcId equals this id. AutoResolve is off, so the
        /// list is not loaded with the procedure, and AutoSave saves it along with it.
        /// </summary>
        [DbList(MyField = "id", ToField = "sqProcId", AutoResolve = false, AutoSave = true)]
        public List<SqProcValue> _SqProcValues
        {
            get { return sqProcValues; }
            set { sqProcValues = value; }
        }
        public List<SqProcValue> SqProcValues
        {
            get
            {
                if (this._SqProcValues == null)
                {
                    // Only a persistent object can load its relations. The getter then returns
                    // whatever _SqProcValues holds, which may still be null.
                    if (this.IsPersistent)
                    {
                        this.ResolveRelations();
                    }
                    else
                    {
                        // An unsaved procedure with no list returns null rather than an empty
                        // list, so callers must check before adding values.
                        return null;
                    }
                }
                return this._SqProcValues;
            }
            set
            {
                this._SqProcValues = value;
            }
        }
    }//END CLASS

    [DbTable(Name = "SqProcValues")]
    public class SqProcValue : PersistentObject
    {
        private long Id_MemberField;
        [DbColumn(IsPrimaryKey = true, IsGeneratedKey = true)]
        public long Id
        {
            get { return Id_MemberField; }
            set { Id_MemberField = value; }
        }
        private SqProcedure SqProcedure_MemberField;
        [DbReference(MyField = "SqProcId", ToField = "id")]
        public SqProcedure SqProcedure
        {
            get { return SqProcedure_MemberField; }
            set { SqProcedure_MemberField = value; }
        }
        private string Ident_MemberField;
        [DbColumn]
        public string Ident
        {
            get { return Ident_MemberField; }
            set { Ident_MemberField = value; }
        }
        private string ValueStr_MemberField;
        [DbColumn]
        public string ValueStr
        {
            get { return ValueStr_MemberField; }
            set { ValueStr_MemberField = value; }
        }

        private double? Value_MemberField;
        /// <summary>
        /// Nullable with no default, unlike the parent's masks, so a missing number stays null and
        /// ValueStr may carry the text form.
        /// </summary>
        [DbColumn]
        public double? Value
        {
            get { return Value_MemberField; }
            set { Value_MemberField = value; }
        }
        private bool IsValid_MemberField;
        /// <summary>
        /// Not nullable, so a new value row starts as false until it is set.
        /// </summary>
        [DbColumn]
        public bool IsValid
        {
            get { return IsValid_MemberField; }
            set { IsValid_MemberField = value; }
        }
    }//END CLASS
}

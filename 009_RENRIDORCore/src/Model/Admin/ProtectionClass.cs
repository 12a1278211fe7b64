/*
 * Reference data for protection classes read from the "admin" data manager. All loads every row on
 * first access and keeps that list for the life of the process. SK_1 to SK_3 pick the rows with
 * ids 1 to 3 from that list and cache them as well. The Is flags and BitMask are derived only from
 * Id. WireCount supplies a default when the stored column is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telveren.Core.Data;

namespace RENRIDOR.Core.Model.Admin
{
    [DbTable(Name = "ProtectionClasses")]
    public class ProtectionClass : PersistentObject
    {

        public const int SK_1_ID = 1;
        public const int SK_2_ID = 2;
        public const int SK_3_ID = 3;

        /// <summary>
        /// Filled once and never refreshed, so rows added to the table later are not seen until the
        /// process restarts.
        /// </summary>
        private static List<ProtectionClass> _all = null;
        public static List<ProtectionClass> All
        {
            get
            {
                if (_all == null)
                {
                    _all = DataManager.GetInstance("admin").GetAll<ProtectionClass>();
                }
                return _all;
            }
        }

        private static ProtectionClass _SK_1 = null;
        public static ProtectionClass SK_1
        {
            get
            {
                // Searches the cached All list; First throws InvalidOperationException if no row
                // with this id exists.
                return _SK_1 ?? (_SK_1 = All.First(p => p.Id == SK_1_ID));
            }
        }

        private static ProtectionClass _SK_2 = null;
        public static ProtectionClass SK_2
        {
            get
            {
                return _SK_2 ?? (_SK_2 = All.First(p => p.Id == SK_2_ID));
            }
        }

        private static ProtectionClass _SK_3 = null;
        public static ProtectionClass SK_3
        {
            get
            {
                return _SK_3 ?? (_SK_3 = All.First(p => p.Id == SK_3_ID));
            }
        }

        private long id;
        [DbColumn(IsPrimaryKey = true, IsGeneratedKey = true, ReadOnly = true)]
        public long Id
        {
            get { return id; }
            set { id = value;  }
        }

        private string name;
        [DbColumn]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string ident;
        [DbColumn]
        public string Ident
        {
            get { return ident; }
            set { ident = value; }
        }

        private long? _WireCount;
        /// <summary>
        /// The persistence layer reads and writes the raw nullable value through this private
        /// property, which is mapped to the WireCount column.
        /// </summary>
        [DbColumn(Name = "WireCount")]
        private long? _WireCount_
        {
            get { return _WireCount; }
            set { _WireCount = value; }
        }

        public long WireCount
        {
            get
            {
                // A null column value becomes 3 and is stored back into the field, so the private
                // column property reports 3 from then on as well.
                if (!_WireCount.HasValue) _WireCount = 3;
                return _WireCount.Value;
            }
            set { _WireCount = value; }
        }

        /// <summary>
        /// Maps the three known classes to one bit each: bits 21, 22 and 23 for ids 1, 2 and 3. Any
        /// other id throws NotImplementedException.
        /// </summary>
        public UInt64 BitMask
        {
            get
            {
                if (IsSK1) return (1 << 21);
                else if (IsSK2) return (1 << 22);
                else if (IsSK3) return (1 << 23);
                else throw new NotImplementedException();
            }
        }
        
        public override string ToString()
        {
            return Name;
        }

        public bool IsSK1
        {
            get { return Id == SK_1_ID; }
        }

        public bool IsSK2
        {
            get { return Id == SK_2_ID; }
        }

        public bool IsSK3
        {
            get { return Id == SK_3_ID; }
        }
    }
}

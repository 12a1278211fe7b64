/*
 * Models a test-standard row from the admin database and exposes the known standards as lazily
 * cached statics. All loads every row once through the admin DataManager. Unless
 * Constants.ShowNormVDE0701VDE0702 is set, it then drops the VDE 0701 and VDE 0702 entries. Each
 * named property picks its row from All by the matching id constant. Instances classify themselves
 * by id through the Is... properties, and PruefNorm and PruefNorm_2 turn those checks into numeric
 * codes.
 */
using System.Collections.Generic;
using System;
using Telveren.Core.Data;
using System.Linq;

namespace RENRIDOR.Core.Model.Admin
{
	// Gehört zu Prüfnorm (siehe VB-App)
	// Namen muessen hier mit denen der VB-App für
	// die Batcherstellung uebereinstimmen!
	[DbTable(Name = "RuleSets")]
	public class RuleSet : PersistentObject
	{
		/// <summary>
		/// These ids must match the primary keys of the RuleSets rows, because each named property
		/// below calls First() and throws if its id is absent from All.
		/// </summary>
		public const int VDE_0701_0702_ID = 1;
		public const int VDE_0751_1_ID = 2;
		public const int VDE_0544_4_ID = 3;
		public const int VDE_0701_ID = 4;
		public const int VDE_0702_ID = 5;

		private static List<RuleSet> _all = null;
		public static List<RuleSet> All
		{
			get
			{
				if (_all == null)
				{
					_all = DataManager.GetInstance("admin").GetAll<RuleSet>();
					if (!Constants.ShowNormVDE0701VDE0702)
					{
						// Remove calls the VDE_0701 and VDE_0702 getters, which read All again.
						// This works only because _all is already assigned at this point, so those
						// getters search the full list and cache their entries before the entries
						// are removed.
						_all.Remove(RuleSet.VDE_0701);
						_all.Remove(RuleSet.VDE_0702);
					}
				}
				return _all;
			}
		}

		private static RuleSet _VDE_0701_0702 = null;

		public static RuleSet VDE_0701_0702
		{
			get {
				if (null == _VDE_0701_0702)
				{
					_VDE_0701_0702 = (from r in All where r.id == VDE_0701_0702_ID select r).First();
				}
				return _VDE_0701_0702; 
			}
		}

		private static RuleSet _VDE_0701 = null;

		public static RuleSet VDE_0701
		{
			get
			{
				if (null == _VDE_0701)
				{
					_VDE_0701 = (from r in All where r.id == VDE_0701_ID select r).First();
				}
				return _VDE_0701;
			}
		}

		private static RuleSet _VDE_0702 = null;

		public static RuleSet VDE_0702
		{
			get
			{
				if (null == _VDE_0702)
				{
					_VDE_0702 = (from r in All where r.id == VDE_0702_ID select r).First();
				}
				return _VDE_0702;
			}
		}


		private static RuleSet _VDE_0751_1 = null;


		public static RuleSet VDE_0751_1
		{
			get {
				if (null == _VDE_0751_1)
				{
					_VDE_0751_1 = (from r in All where r.id == VDE_0751_1_ID select r).First();
				}
				return _VDE_0751_1; 
			}
		}

		private static RuleSet _VDE_0544_4 = null;

		public static RuleSet VDE_0544_4
		{
			get {
				if (null == _VDE_0544_4)
				{
					_VDE_0544_4 = (from r in All where r.id == VDE_0544_4_ID select r).First();
                }
				return _VDE_0544_4; 
			}
		}

		[DbColumn(IsPrimaryKey = true, IsGeneratedKey = true, ReadOnly = true)]
		private long? Id { get; set; }
		public long id
		{
			get
			{
				if (Id.HasValue)
					return Id.Value;
				else
				{
					// A missing key is stored as 1, so an unsaved instance counts as VDE_0701_0702
					// in every Is... check and in PruefNorm.
					Id = 1;
					return Id.Value;
				}
			}
			set
			{
				Id = value;
			}
		}

		[DbColumn]
		public string Name { get; set; }

		[DbColumn]
		public string Ident { get; set; }

		public UInt64 PruefNorm
		{
			get
			{
				// Returns 0 for VDE 0701, VDE 0702 and unknown ids; the first two are reported
				// through PruefNorm_2 instead.
				if (IsVDE_0701_0702)
				{
					return 16777216ul;
				}
				else if (IsVDE_0751)
				{
					return 33554432ul;
				}
				else if (IsVDE_0544)
				{
					return 4294967296ul;
				}
				else
				{
					return 0;
				}
			}
		}
		public UInt64 PruefNorm_2
		{
			get
			{
				if(IsVDE_0701)
				{
					return 1ul;
				}
				else if(IsVDE_0702)
				{
					return 2ul;
				}
				else
				{
					return 0;
				}
			}
		}


		public override string ToString()
		{
			return Name;
		}

		public bool IsVDE_0701_0702
		{
			get { return this.id == RuleSet.VDE_0701_0702_ID; }
		}
		public bool IsVDE_0701
		{
			get { return this.id == RuleSet.VDE_0701_ID; }
		}
		public bool IsVDE_0702
		{
			get { return this.id == RuleSet.VDE_0702_ID; }
		}
		public bool IsVDE_0751
		{
			get { return this.id == RuleSet.VDE_0751_1_ID; }
		}
		public bool IsVDE_0544
		{
			get { return this.id == RuleSet.VDE_0544_4_ID; }
		}
	}
}

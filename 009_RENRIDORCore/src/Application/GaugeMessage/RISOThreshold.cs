/*
 * Holds a set of float threshold values together with five STWriteSocket objects and one STSocket,
 * and copies most of those floats to and from a ThresholdList. The constructor records the newest
 * object in the static Instance and then creates the sockets, passing each one this object. Each
 * float is tagged with a MsgPart attribute whose Name string differs from the property name, so
 * renaming a property does not change its Name. SaveTo writes 31 of the 35 floats into a list, and
 * LoadFrom reads the same 31 back, keeping the current value wherever the list holds none. The
 * four reserve floats are handled by neither method.
 */
using RENRIDOR.Core.Application.Message;
using RENRIDOR.Core.Model.Admin;

namespace RENRIDOR.Core.Application.GaugeMessage
{
	/// <summary>
	/// Derives from MessageObject, so any behaviour beyond the properties, the constructor and the
	/// two copy methods below comes from that base type. None of the setters validate or notify, so
	/// any float, including NaN or a negative value, is stored as given.
	/// </summary>
	public class RISOThreshold : MessageObject
	{
		/// <summary>
		/// Backing store for Instance, shared by every RISOThreshold object in the process; it
		/// holds whichever object was constructed or assigned last.
		/// </summary>
		private static RISOThreshold _instance;

		/// <summary>
		/// The constructor sets this on every construction, so a second RISOThreshold replaces the
		/// first here, and earlier references stay valid but are no longer reachable through
		/// Instance. The setter is public, so other code can also overwrite or clear it.
		/// </summary>
		public static RISOThreshold Instance { get => _instance; set => _instance = value; }

		/// <summary>
		/// Created in the constructor and never null afterwards unless someone assigns null through
		/// the public setter.
		/// </summary>
		private STWriteSocket _RISO1;

		/// <summary>
		/// Plain read and write of _RISO1; the extra brace blocks in the accessors have no effect.
		/// </summary>
		public STWriteSocket RISO1
		{
			get
			{
				{
					return _RISO1;
				}
			}
			set
			{
				{
					_RISO1 = value;
				}
			}
		}

		/// <summary>
		/// Built exactly like RISO1, with the same argument 4 and this object.
		/// </summary>
		private STWriteSocket _RISO2;

		public STWriteSocket RISO2
		{
			get
			{
				{
					return _RISO2;
				}
			}
			set
			{
				{
					_RISO2 = value;
				}
			}
		}

		/// <summary>
		/// Third of the five STWriteSocket fields, each built with the same two arguments.
		/// </summary>
		private STWriteSocket _RISO3;

		public STWriteSocket RISO3
		{
			get
			{
				{
					return _RISO3;
				}
			}
			set
			{
				{
					_RISO3 = value;
				}
			}
		}

		/// <summary>
		/// Fourth STWriteSocket field; its accessors are as plain as the others, so replacing it
		/// drops the socket the constructor made.
		/// </summary>
		private STWriteSocket _RISO4;

		public STWriteSocket RISO4
		{
			get
			{
				{
					return _RISO4;
				}
			}
			set
			{
				{
					_RISO4 = value;
				}
			}
		}

		/// <summary>
		/// Fifth STWriteSocket field, built like RISO1 to RISO4; the same argument 4 is passed
		/// here.
		/// </summary>
		private STWriteSocket _RISOOUT;

		public STWriteSocket RISOOUT
		{
			get
			{
				{
					return _RISOOUT;
				}
			}
			set
			{
				{
					_RISOOUT = value;
				}
			}
		}

		/// <summary>
		/// The only STSocket here, and the only socket built with 21 instead of 4 as its first
		/// argument.
		/// </summary>
		private STSocket _DefaultThreshold;

		public STSocket DefaultThreshold
		{
			get
			{
				{
					return _DefaultThreshold;
				}
			}
			set
			{
				{
					_DefaultThreshold = value;
				}
			}
		}

		/// <summary>
		/// Starts the 701 group: sk1 has four values (RISO1 to RISO4), sk2 and sk3 three each. A
		/// float field starts at 0 until a setter or LoadFrom gives it a value.
		/// </summary>
		private float _RISO1_gw_sk1_701;

		/// <summary>
		/// The Name string puts the riso part first, while the property name puts RISO first; code
		/// that looks up a part by Name must use this string, not the property name.
		/// </summary>
		[MsgPart(Name = "gw_riso1_sk1_701")]
		public float RISO1_gw_sk1_701
		{
			get
			{
				{
					return _RISO1_gw_sk1_701;
				}
			}
			set
			{
				{
					_RISO1_gw_sk1_701 = value;
				}
			}
		}

        private float _RISO2_gw_sk1_701;

        [MsgPart(Name = "gw_riso2_sk1_701")]
        public float RISO2_gw_sk1_701
        {
            get
            {
                {
                    return _RISO2_gw_sk1_701;
                }
            }
            set
            {
                {
                    _RISO2_gw_sk1_701 = value;
                }
            }
        }

        private float _RISO3_gw_sk1_701;

        [MsgPart(Name = "gw_riso3_sk1_701")]
        public float RISO3_gw_sk1_701
        {
            get
            {
                {
                    return _RISO3_gw_sk1_701;
                }
            }
            set
            {
                {
                    _RISO3_gw_sk1_701 = value;
                }
            }
        }

        private float _RISO4_gw_sk1_701;

        [MsgPart(Name = "gw_riso4_sk1_701")]
        public float RISO4_gw_sk1_701
        {
            get
            {
                {
                    return _RISO4_gw_sk1_701;
                }
            }
            set
            {
                {
                    _RISO4_gw_sk1_701 = value;
                }
            }
        }

        /// <summary>
        /// The sk2 entries of the 701 group stop at RISO3; there is no RISO4_gw_sk2_701, so SaveTo
        /// and LoadFrom copy only three values for this pair.
        /// </summary>
        private float _RISO1_gw_sk2_701;

        [MsgPart(Name = "gw_riso1_sk2_701")]
        public float RISO1_gw_sk2_701
        {
            get
            {
                {
                    return _RISO1_gw_sk2_701;
                }
            }
            set
            {
                {
                    _RISO1_gw_sk2_701 = value;
                }
            }
        }

        private float _RISO2_gw_sk2_701;

        [MsgPart(Name = "gw_riso2_sk2_701")]
        public float RISO2_gw_sk2_701
        {
            get
            {
                {
                    return _RISO2_gw_sk2_701;
                }
            }
            set
            {
                {
                    _RISO2_gw_sk2_701 = value;
                }
            }
        }


        private float _RISO3_gw_sk2_701;

        [MsgPart(Name = "gw_riso3_sk2_701")]
        public float RISO3_gw_sk2_701
        {
            get
            {
                {
                    return _RISO3_gw_sk2_701;
                }
            }
            set
            {
                {
                    _RISO3_gw_sk2_701 = value;
                }
            }
        }

        /// <summary>
        /// The sk3 row exists only in the 701 group; the 751 and 544 groups have sk1 and sk2 only.
        /// </summary>
        private float _RISO1_gw_sk3_701;

        [MsgPart(Name = "gw_riso1_sk3_701")]
        public float RISO1_gw_sk3_701
        {
            get
            {
                {
                    return _RISO1_gw_sk3_701;
                }
            }
            set
            {
                {
                    _RISO1_gw_sk3_701 = value;
                }
            }
        }

        private float _RISO2_gw_sk3_701;

        [MsgPart(Name = "gw_riso2_sk3_701")]
        public float RISO2_gw_sk3_701
        {
            get
            {
                {
                    return _RISO2_gw_sk3_701;
                }
            }
            set
            {
                {
                    _RISO2_gw_sk3_701 = value;
                }
            }
        }


        private float _RISO3_gw_sk3_701;

        [MsgPart(Name = "gw_riso3_sk3_701")]
        public float RISO3_gw_sk3_701
        {
            get
            {
                {
                    return _RISO3_gw_sk3_701;
                }
            }
            set
            {
                {
                    _RISO3_gw_sk3_701 = value;
                }
            }
        }

        /// <summary>
        /// Starts the 751 group, where RISO3 is split into three values with the suffixes _b, _bf
        /// and _cf instead of one.
        /// </summary>
        private float _RISO1_gw_sk1_751;

        [MsgPart(Name = "gw_riso1_sk1_751")]
        public float RISO1_gw_sk1_751
        {
            get
            {
                {
                    return _RISO1_gw_sk1_751;
                }
            }
            set
            {
                {
                    _RISO1_gw_sk1_751 = value;
                }
            }
        }

        private float _RISO2_gw_sk1_751;

        [MsgPart(Name = "gw_riso2_sk1_751")]
        public float RISO2_gw_sk1_751
        {
            get
            {
                {
                    return _RISO2_gw_sk1_751;
                }
            }
            set
            {
                {
                    _RISO2_gw_sk1_751 = value;
                }
            }
        }

        /// <summary>
        /// One of three RISO3 values for sk1 in the 751 group; the suffix appears in both the field
        /// name and the MsgPart Name.
        /// </summary>
        private float _RISO3_gw_sk1_751_b;

        [MsgPart(Name = "gw_riso3_sk1_751_b")]
        public float RISO3_gw_sk1_751_b
        {
            get
            {
                {
                    return _RISO3_gw_sk1_751_b;
                }
            }
            set
            {
                {
                    _RISO3_gw_sk1_751_b = value;
                }
            }
        }

        /// <summary>
        /// The _bf variant; it is copied by SaveTo and LoadFrom under the same suffix in
        /// ThresholdList.
        /// </summary>
        private float _RISO3_gw_sk1_751_bf;

        [MsgPart(Name = "gw_riso3_sk1_751_bf")]
        public float RISO3_gw_sk1_751_bf
        {
            get
            {
                {
                    return _RISO3_gw_sk1_751_bf;
                }
            }
            set
            {
                {
                    _RISO3_gw_sk1_751_bf = value;
                }
            }
        }

        /// <summary>
        /// The _cf variant, last of the three RISO3 entries for sk1 in the 751 group.
        /// </summary>
        private float _RISO3_gw_sk1_751_cf;

        [MsgPart(Name = "gw_riso3_sk1_751_cf")]
        public float RISO3_gw_sk1_751_cf
        {
            get
            {
                {
                    return _RISO3_gw_sk1_751_cf;
                }
            }
            set
            {
                {
                    _RISO3_gw_sk1_751_cf = value;
                }
            }
        }

        /// <summary>
        /// RISO4 appears for sk1 in the 751 group but not for its sk2 row.
        /// </summary>
        private float _RISO4_gw_sk1_751;

        [MsgPart(Name = "gw_riso4_sk1_751")]
        public float RISO4_gw_sk1_751
        {
            get
            {
                {
                    return _RISO4_gw_sk1_751;
                }
            }
            set
            {
                {
                    _RISO4_gw_sk1_751 = value;
                }
            }
        }

        /// <summary>
        /// The sk2 row of the 751 group repeats the sk1 pattern without RISO4: RISO1, RISO2 and the
        /// three RISO3 variants.
        /// </summary>
        private float _RISO1_gw_sk2_751;

        [MsgPart(Name = "gw_riso1_sk2_751")]
        public float RISO1_gw_sk2_751
        {
            get
            {
                {
                    return _RISO1_gw_sk2_751;
                }
            }
            set
            {
                {
                    _RISO1_gw_sk2_751 = value;
                }
            }
        }

        private float _RISO2_gw_sk2_751;

        [MsgPart(Name = "gw_riso2_sk2_751")]
        public float RISO2_gw_sk2_751
        {
            get
            {
                {
                    return _RISO2_gw_sk2_751;
                }
            }
            set
            {
                {
                    _RISO2_gw_sk2_751 = value;
                }
            }
        }

        /// <summary>
        /// Same suffix scheme as the sk1 RISO3 entries, now for sk2.
        /// </summary>
        private float _RISO3_gw_sk2_751_b;

        [MsgPart(Name = "gw_riso3_sk2_751_b")]
        public float RISO3_gw_sk2_751_b
        {
            get
            {
                {
                    return _RISO3_gw_sk2_751_b;
                }
            }
            set
            {
                {
                    _RISO3_gw_sk2_751_b = value;
                }
            }
        }

        private float _RISO3_gw_sk2_751_bf;

        [MsgPart(Name = "gw_riso3_sk2_751_bf")]
        public float RISO3_gw_sk2_751_bf
        {
            get
            {
                {
                    return _RISO3_gw_sk2_751_bf;
                }
            }
            set
            {
                {
                    _RISO3_gw_sk2_751_bf = value;
                }
            }
        }

        private float _RISO3_gw_sk2_751_cf;

        [MsgPart(Name = "gw_riso3_sk2_751_cf")]
        public float RISO3_gw_sk2_751_cf
        {
            get
            {
                {
                    return _RISO3_gw_sk2_751_cf;
                }
            }
            set
            {
                {
                    _RISO3_gw_sk2_751_cf = value;
                }
            }
        }

        /// <summary>
        /// Starts the 544 group, with four sk1 values and three sk2 values, the same shape as the
        /// first two rows of the 701 group.
        /// </summary>
        private float _RISO1_gw_sk1_544;

        [MsgPart(Name = "gw_riso1_sk1_544")]
        public float RISO1_gw_sk1_544
        {
            get
            {
                {
                    return _RISO1_gw_sk1_544;
                }
            }
            set
            {
                {
                    _RISO1_gw_sk1_544 = value;
                }
            }
        }

        private float _RISO2_gw_sk1_544;

        [MsgPart(Name = "gw_riso2_sk1_544")]
        public float RISO2_gw_sk1_544
        {
            get
            {
                {
                    return _RISO2_gw_sk1_544;
                }
            }
            set
            {
                {
                    _RISO2_gw_sk1_544 = value;
                }
            }
        }

        private float _RISO3_gw_sk1_544;

        [MsgPart(Name = "gw_riso3_sk1_544")]
        public float RISO3_gw_sk1_544
        {
            get
            {
                {
                    return _RISO3_gw_sk1_544;
                }
            }
            set
            {
                {
                    _RISO3_gw_sk1_544 = value;
                }
            }
        }

        private float _RISO4_gw_sk1_544;

        [MsgPart(Name = "gw_riso4_sk1_544")]
        public float RISO4_gw_sk1_544
        {
            get
            {
                {
                    return _RISO4_gw_sk1_544;
                }
            }
            set
            {
                {
                    _RISO4_gw_sk1_544 = value;
                }
            }
        }

        /// <summary>
        /// sk2 of the 544 group, again without a RISO4 entry.
        /// </summary>
        private float _RISO1_gw_sk2_544;

        [MsgPart(Name = "gw_riso1_sk2_544")]
        public float RISO1_gw_sk2_544
        {
            get
            {
                {
                    return _RISO1_gw_sk2_544;
                }
            }
            set
            {
                {
                    _RISO1_gw_sk2_544 = value;
                }
            }
        }

        private float _RISO2_gw_sk2_544;

        [MsgPart(Name = "gw_riso2_sk2_544")]
        public float RISO2_gw_sk2_544
        {
            get
            {
                {
                    return _RISO2_gw_sk2_544;
                }
            }
            set
            {
                {
                    _RISO2_gw_sk2_544 = value;
                }
            }
        }

        private float _RISO3_gw_sk2_544;

        [MsgPart(Name = "gw_riso3_sk2_544")]
        public float RISO3_gw_sk2_544
        {
            get
            {
                {
                    return _RISO3_gw_sk2_544;
                }
            }
            set
            {
                {
                    _RISO3_gw_sk2_544 = value;
                }
            }
        }

        /// <summary>
        /// The property is named RISO_gw_uiso, but its MsgPart Name is gw_uiso_prim_pe, and
        /// ThresholdList uses RISO_gw_uiso. Searching for the Name string alone does not find this
        /// property.
        /// </summary>
        private float _RISO_gw_uiso;

        [MsgPart(Name = "gw_uiso_prim_pe")]
        public float RISO_gw_uiso
        {
            get
            {
                {
                    return _RISO_gw_uiso;
                }
            }
            set
            {
                {
                    _RISO_gw_uiso = value;
                }
            }
        }

        /// <summary>
        /// Property name and MsgPart Name share the uiso_sek_pe ending, unlike RISO_gw_uiso above.
        /// </summary>
        private float _RISO_gw_uiso_sek_pe;

        [MsgPart(Name = "gw_uiso_sek_pe")]
        public float RISO_gw_uiso_sek_pe
        {
            get
            {
                {
                    return _RISO_gw_uiso_sek_pe;
                }
            }
            set
            {
                {
                    _RISO_gw_uiso_sek_pe = value;
                }
            }
        }

        /// <summary>
        /// Last of the three uiso values; SaveTo and LoadFrom end with these three.
        /// </summary>
        private float _RISO_gw_uiso_prim_sek;

        [MsgPart(Name = "gw_uiso_prim_sek")]
        public float RISO_gw_uiso_prim_sek
        {
            get
            {
                {
                    return _RISO_gw_uiso_prim_sek;
                }
            }
            set
            {
                {
                    _RISO_gw_uiso_prim_sek = value;
                }
            }
        }

        /// <summary>
        /// First of the four reserve values. They carry MsgPart Names like every other float but
        /// are absent from SaveTo and LoadFrom, so they never reach or come from a ThresholdList.
        /// </summary>
        private float _RISO_gw_reserve1;

        [MsgPart(Name = "gw_reserve1")]
        public float RISO_gw_reserve1
        {
            get
            {
                {
                    return _RISO_gw_reserve1;
                }
            }
            set
            {
                {
                    _RISO_gw_reserve1 = value;
                }
            }
        }

        /// <summary>
        /// Like reserve1, kept only in this object and its MsgPart attribute.
        /// </summary>
        private float _RISO_gw_reserve2;

        [MsgPart(Name = "gw_reserve2")]
        public float RISO_gw_reserve2
        {
            get
            {
                {
                    return _RISO_gw_reserve2;
                }
            }
            set
            {
                {
                    _RISO_gw_reserve2 = value;
                }
            }
        }

        /// <summary>
        /// Third reserve value; changing it has no effect on what SaveTo writes.
        /// </summary>
        private float _RISO_gw_reserve3;

        [MsgPart(Name = "gw_reserve3")]
        public float RISO_gw_reserve3
        {
            get
            {
                {
                    return _RISO_gw_reserve3;
                }
            }
            set
            {
                {
                    _RISO_gw_reserve3 = value;
                }
            }
        }

        /// <summary>
        /// Fourth and last reserve value; LoadFrom never overwrites it, so it keeps whatever was
        /// last set directly.
        /// </summary>
        private float _RISO_gw_reserve4;

        [MsgPart(Name = "gw_reserve4")]
        public float RISO_gw_reserve4
        {
            get
            {
                {
                    return _RISO_gw_reserve4;
                }
            }
            set
            {
                {
                    _RISO_gw_reserve4 = value;
                }
            }
        }

		/// <summary>
		/// Takes no arguments; every float starts at 0 and every socket is created fresh, so a new
		/// object never shares sockets with an earlier one.
		/// </summary>
		public RISOThreshold()
		{
			// Instance is assigned before the sockets are built, so any code that reads Instance
			// while a socket is being constructed already gets this object rather than an older
			// one.
			Instance = this;
			// Each socket receives this object as its second argument, tying it to the
			// RISOThreshold that created it.
			RISO1 = new STWriteSocket(4, this);
			RISO2 = new STWriteSocket(4, this);
			RISO3 = new STWriteSocket(4, this);
			RISO4 = new STWriteSocket(4, this);
			RISOOUT = new STWriteSocket(4, this);
			// Built last and with a different class and first argument from the five write sockets
			// above it.
			DefaultThreshold = new STSocket(21, this);
		}

		/// <summary>
		/// Copies values one by one from this object into the given list, overwriting whatever the
		/// list held for those 31 entries. A null list throws NullReferenceException on the first
		/// assignment, before anything is written.
		/// </summary>
		public void SaveTo(ThresholdList list)
		{
			// Order follows the property declarations: the 701 group, then 751, then 544, then the
			// three uiso values.
			list.RISO1_gw_sk1_701 = RISO1_gw_sk1_701;
			list.RISO2_gw_sk1_701 = RISO2_gw_sk1_701;
			list.RISO3_gw_sk1_701 = RISO3_gw_sk1_701;
			list.RISO4_gw_sk1_701 = RISO4_gw_sk1_701;
			list.RISO1_gw_sk2_701 = RISO1_gw_sk2_701;
			list.RISO2_gw_sk2_701 = RISO2_gw_sk2_701;
			list.RISO3_gw_sk2_701 = RISO3_gw_sk2_701;
			list.RISO1_gw_sk3_701 = RISO1_gw_sk3_701;
			list.RISO2_gw_sk3_701 = RISO2_gw_sk3_701;
			list.RISO3_gw_sk3_701 = RISO3_gw_sk3_701;
			// The 751 group keeps the _b, _bf and _cf names unchanged in ThresholdList.
			list.RISO1_gw_sk1_751 = RISO1_gw_sk1_751;
			list.RISO2_gw_sk1_751 = RISO2_gw_sk1_751;
			list.RISO3_gw_sk1_751_b = RISO3_gw_sk1_751_b;
			list.RISO3_gw_sk1_751_bf = RISO3_gw_sk1_751_bf;
			list.RISO3_gw_sk1_751_cf = RISO3_gw_sk1_751_cf;
			list.RISO4_gw_sk1_751 = RISO4_gw_sk1_751;
			list.RISO1_gw_sk2_751 = RISO1_gw_sk2_751;
			list.RISO2_gw_sk2_751 = RISO2_gw_sk2_751;
			list.RISO3_gw_sk2_751_b = RISO3_gw_sk2_751_b;
			list.RISO3_gw_sk2_751_bf = RISO3_gw_sk2_751_bf;
			list.RISO3_gw_sk2_751_cf = RISO3_gw_sk2_751_cf;
			list.RISO1_gw_sk1_544 = RISO1_gw_sk1_544;
			list.RISO2_gw_sk1_544 = RISO2_gw_sk1_544;
			list.RISO3_gw_sk1_544 = RISO3_gw_sk1_544;
			list.RISO4_gw_sk1_544 = RISO4_gw_sk1_544;
			list.RISO1_gw_sk2_544 = RISO1_gw_sk2_544;
			list.RISO2_gw_sk2_544 = RISO2_gw_sk2_544;
			list.RISO3_gw_sk2_544 = RISO3_gw_sk2_544;
			// The three uiso values end the copy; RISO_gw_reserve1 to RISO_gw_reserve4 are not
			// written, so they keep whatever the list already held.
			list.RISO_gw_uiso = RISO_gw_uiso;
			list.RISO_gw_uiso_sek_pe = RISO_gw_uiso_sek_pe;
			list.RISO_gw_uiso_prim_sek = RISO_gw_uiso_prim_sek;
		}

		/// <summary>
		/// Reads the same 31 entries SaveTo writes, so SaveTo followed by LoadFrom on the same list
		/// restores those values. Each entry is read as a nullable, and a missing value leaves the
		/// current one in place. For example, if RISO2_gw_sk1_544 is 5.0 and the list entry is
		/// null, it stays 5.0; if the entry is 3.5, it becomes 3.5.
		/// </summary>
		public void LoadFrom(ThresholdList list)
		{
			// The explicit float cast means a wider value held by the list is narrowed to float
			// here. The fallback branch assigns the property to itself, a no-op that keeps the
			// current value.
			RISO1_gw_sk1_701 = (list.RISO1_gw_sk1_701.HasValue ? ((float)list.RISO1_gw_sk1_701.Value) : RISO1_gw_sk1_701);
			RISO2_gw_sk1_701 = (list.RISO2_gw_sk1_701.HasValue ? ((float)list.RISO2_gw_sk1_701.Value) : RISO2_gw_sk1_701);
			RISO3_gw_sk1_701 = (list.RISO3_gw_sk1_701.HasValue ? ((float)list.RISO3_gw_sk1_701.Value) : RISO3_gw_sk1_701);
			RISO4_gw_sk1_701 = (list.RISO4_gw_sk1_701.HasValue ? ((float)list.RISO4_gw_sk1_701.Value) : RISO4_gw_sk1_701);
			RISO1_gw_sk2_701 = (list.RISO1_gw_sk2_701.HasValue ? ((float)list.RISO1_gw_sk2_701.Value) : RISO1_gw_sk2_701);
			RISO2_gw_sk2_701 = (list.RISO2_gw_sk2_701.HasValue ? ((float)list.RISO2_gw_sk2_701.Value) : RISO2_gw_sk2_701);
			RISO3_gw_sk2_701 = (list.RISO3_gw_sk2_701.HasValue ? ((float)list.RISO3_gw_sk2_701.Value) : RISO3_gw_sk2_701);
			RISO1_gw_sk3_701 = (list.RISO1_gw_sk3_701.HasValue ? ((float)list.RISO1_gw_sk3_701.Value) : RISO1_gw_sk3_701);
			RISO2_gw_sk3_701 = (list.RISO2_gw_sk3_701.HasValue ? ((float)list.RISO2_gw_sk3_701.Value) : RISO2_gw_sk3_701);
			RISO3_gw_sk3_701 = (list.RISO3_gw_sk3_701.HasValue ? ((float)list.RISO3_gw_sk3_701.Value) : RISO3_gw_sk3_701);
			RISO1_gw_sk1_751 = (list.RISO1_gw_sk1_751.HasValue ? ((float)list.RISO1_gw_sk1_751.Value) : RISO1_gw_sk1_751);
			RISO2_gw_sk1_751 = (list.RISO2_gw_sk1_751.HasValue ? ((float)list.RISO2_gw_sk1_751.Value) : RISO2_gw_sk1_751);
			// The three RISO3 variants are loaded separately, so a list that holds only _b leaves
			// _bf and _cf unchanged.
			RISO3_gw_sk1_751_b = (list.RISO3_gw_sk1_751_b.HasValue ? ((float)list.RISO3_gw_sk1_751_b.Value) : RISO3_gw_sk1_751_b);
			RISO3_gw_sk1_751_bf = (list.RISO3_gw_sk1_751_bf.HasValue ? ((float)list.RISO3_gw_sk1_751_bf.Value) : RISO3_gw_sk1_751_bf);
			RISO3_gw_sk1_751_cf = (list.RISO3_gw_sk1_751_cf.HasValue ? ((float)list.RISO3_gw_sk1_751_cf.Value) : RISO3_gw_sk1_751_cf);
			RISO4_gw_sk1_751 = (list.RISO4_gw_sk1_751.HasValue ? ((float)list.RISO4_gw_sk1_751.Value) : RISO4_gw_sk1_751);
			RISO1_gw_sk2_751 = (list.RISO1_gw_sk2_751.HasValue ? ((float)list.RISO1_gw_sk2_751.Value) : RISO1_gw_sk2_751);
			RISO2_gw_sk2_751 = (list.RISO2_gw_sk2_751.HasValue ? ((float)list.RISO2_gw_sk2_751.Value) : RISO2_gw_sk2_751);
			RISO3_gw_sk2_751_b = (list.RISO3_gw_sk2_751_b.HasValue ? ((float)list.RISO3_gw_sk2_751_b.Value) : RISO3_gw_sk2_751_b);
			RISO3_gw_sk2_751_bf = (list.RISO3_gw_sk2_751_bf.HasValue ? ((float)list.RISO3_gw_sk2_751_bf.Value) : RISO3_gw_sk2_751_bf);
			RISO3_gw_sk2_751_cf = (list.RISO3_gw_sk2_751_cf.HasValue ? ((float)list.RISO3_gw_sk2_751_cf.Value) : RISO3_gw_sk2_751_cf);
			RISO1_gw_sk1_544 = (list.RISO1_gw_sk1_544.HasValue ? ((float)list.RISO1_gw_sk1_544.Value) : RISO1_gw_sk1_544);
			RISO2_gw_sk1_544 = (list.RISO2_gw_sk1_544.HasValue ? ((float)list.RISO2_gw_sk1_544.Value) : RISO2_gw_sk1_544);
			RISO3_gw_sk1_544 = (list.RISO3_gw_sk1_544.HasValue ? ((float)list.RISO3_gw_sk1_544.Value) : RISO3_gw_sk1_544);
			RISO4_gw_sk1_544 = (list.RISO4_gw_sk1_544.HasValue ? ((float)list.RISO4_gw_sk1_544.Value) : RISO4_gw_sk1_544);
			RISO1_gw_sk2_544 = (list.RISO1_gw_sk2_544.HasValue ? ((float)list.RISO1_gw_sk2_544.Value) : RISO1_gw_sk2_544);
			RISO2_gw_sk2_544 = (list.RISO2_gw_sk2_544.HasValue ? ((float)list.RISO2_gw_sk2_544.Value) : RISO2_gw_sk2_544);
			RISO3_gw_sk2_544 = (list.RISO3_gw_sk2_544.HasValue ? ((float)list.RISO3_gw_sk2_544.Value) : RISO3_gw_sk2_544);
			// List entry RISO_gw_uiso fills the property whose MsgPart Name is gw_uiso_prim_pe.
			RISO_gw_uiso = (list.RISO_gw_uiso.HasValue ? ((float)list.RISO_gw_uiso.Value) : RISO_gw_uiso);
			RISO_gw_uiso_sek_pe = (list.RISO_gw_uiso_sek_pe.HasValue ? ((float)list.RISO_gw_uiso_sek_pe.Value) : RISO_gw_uiso_sek_pe);
			// After this last entry the reserve values are untouched; a list with every entry null
			// leaves the whole object as it was.
			RISO_gw_uiso_prim_sek = (list.RISO_gw_uiso_prim_sek.HasValue ? ((float)list.RISO_gw_uiso_prim_sek.Value) : RISO_gw_uiso_prim_sek);
		}
	}
}

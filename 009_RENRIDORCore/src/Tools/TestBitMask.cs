/*
 * Keeps a selection of electrical tests as four 64-bit masks (main sequence, second sequence, EV
 * plug tests, EV error tests) and turns them into typed flags, choices and runnable test
 * procedures. Every flag and choice property reads and writes those masks through Has, Set and
 * Remove, whose number argument 1 to 4 picks the mask. Rule set and protection class are stored as
 * bits too and are resolved to objects through DataManager lookups. The nested TestChoice class
 * names single bits, supplies the option lists for selection and decodes a mask back to the chosen
 * entry. AutoTestProcedures turns the current bits into an ordered list of TestProcedure objects
 * with preselected options. Apply writes the masks back to the owner object, picking the target
 * properties by the Property name given at construction.
 */
using System;
using System.Collections.Generic;
using Telveren.Core.Data;

using static Telveren.Globals; using DataManager = Telveren.Core.Data.DataManager;

using RENRIDOR.Core.Model.Admin;

using RENRIDOR.Core.Application.GaugeMessage;

namespace RENRIDOR.Core.Tools
{
    /// <summary>
    /// Each mask is addressed by an index throughout the class: 1 = BitMask, 2 = BitMask_2, 3 =
    /// BitMask_EV, 4 = BitMask_Fehlertest. The same bit position means different things in
    /// different masks; for example, bit 0 is the view test in mask 1 but VDE_0701 in mask 2.
    /// </summary>
    [DbTable(Name="BitMasks")]
    public class TestBitMask : PersistentObject
    {
        /// <summary>
        /// Besitzer des Testbits (Geraet, Warenkorb, Testparametrierung)
        /// </summary>
        public PersistentObject Owner { get; set; }

        /// <summary>
        /// Eigenschaftsname des Testbits bei Besitzer
        /// </summary>
        public string Property { get; set; }

        #region Testbits

        /// <summary>
        /// Pruefablauf DB 1
        /// </summary>
        [DbColumn(IsPrimaryKey = true, Name = "BitMask")]
        private long? _BitMask { get; set; }

        /// <summary>
        /// Pruefablauf DB 1
        /// </summary>
        public long BitMask
        {
            // A null column value is replaced by 0 on first read and written back into the
            // nullable backing property, so after any read the backing value is never null. The
            // other three masks follow the same pattern.
            get
            {
                if (!_BitMask.HasValue)
                    _BitMask = 0;

                return _BitMask.Value;
            }
            set
            {
                // The setter stores the value unchanged, so any 64-bit pattern, including one with
                // the sign bit, can be held here; Has only reports bits that give a positive AND.
                _BitMask = value;
            }
        }

        /// <summary>
        /// Pruefablauf DB 2
        /// </summary>
        [DbColumn(IsPrimaryKey = true, Name = "BitMask_2")]
        private long? _BitMask_2 { get; set; }

        /// <summary>
        /// Pruefablauf DB 2
        /// </summary>
        public long BitMask_2
        {
            // In this mask, bits 0 and 1 carry the VDE_0701 and VDE_0702 rule sets, bits 4 to 6
            // the EV Mode 2 choice, bits 7 to 9 the EV Mode 3 choice and bits 10 to 14 the EV
            // wallbox choice.
            get 
            {
                if (!_BitMask_2.HasValue)
                    _BitMask_2 = 0;

                return _BitMask_2.Value;
            }
            set
            {
                _BitMask_2 = value;
            }
        }

        /// <summary>
        /// Pruefablauf DB 3 - EV PLugs
        /// </summary>
        [DbColumn(IsPrimaryKey = true, Name = "BitMask_EV")]
        private long? _BitMask_EV { get; set; }

        /// <summary>
        /// Pruefablauf DB 3 - EV PLugs
        /// </summary>
        public long BitMask_EV
        {
            // The EV choice setters rewrite this mask wholesale: they clear bits 0 to 62 and then
            // OR in a fixed bit set for the chosen variant, so individual HasEv flags set earlier
            // do not survive a new selection.
            get
            {
                if (!_BitMask_EV.HasValue)
                    _BitMask_EV = 0;

                return _BitMask_EV.Value;
            }
            set
            {
                _BitMask_EV = value;
            }
        }

        /// <summary>
        /// Pruefablauf DB 4 - Fehlertests
        /// </summary>
        [DbColumn(IsPrimaryKey = true, Name = "BitMask_Fehlertest")]
        private long? _BitMask_Fehlertest { get; set; }

        /// <summary>
        /// Pruefablauf DB 4 - Fehlertests
        /// </summary>
        public long BitMask_Fehlertest
        {
            // The EV_MODE_2, EV_MODE_3 and EV_WALLBOX setters clear bits 0 to 14 of this mask
            // (0x7FFF) on every assignment, including an assignment of Disabled.
            get
            {
                if (!_BitMask_Fehlertest.HasValue)
                    _BitMask_Fehlertest = 0;

                return _BitMask_Fehlertest.Value;
            }
            set
            {
                _BitMask_Fehlertest = value;
            }
        }

        /// <summary>
        /// Grenzwert-Liste
        /// </summary>
        public ThresholdList Thresholds { get; set; }

        #endregion

        #region Konstruktoren

        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        public TestBitMask()
        {
            // The masks are zeroed first because the following property setters only OR bits into
            // them; the defaults below then become the only bits set.
            BitMask = 0;
            BitMask_2 = 0;
            BitMask_EV = 0;
            BitMask_Fehlertest = 0;

            // These default flags are bits 0 and 1 of mask 1, so a fresh instance has BitMask = 3
            // before the rule set and protection class bits are added.
            HasViewTest = true;
            HasConnectionTest = true;

            // Both setters translate the loaded object back into a bit. If record 1 carries none
            // of the flags the setters test, no bit is set and the getters later return null. The
            // ProtectionClass setter ignores a null lookup result entirely.
            RuleSet = DataManager.Get<RuleSet>(1);
            ProtectionClass = DataManager.Get<ProtectionClass>(1);

            // With a null Owner, Apply does nothing, so this instance only edits its own masks
            // until an owner is supplied.
            Owner = null;
            Property = null;
        }

        /// <summary>
        /// Liefert, ob Owner vom Typ Testrun ist
        /// </summary>
        public bool IsTestRunOwner
        {
            get
            {
                // A null owner fails the type test as well, so the result is false both without an
                // owner and for any owner that is not a TestRun.
                return Owner != null
                    && Owner is TestRun;
            }
        }

        /// <summary>
        /// Konstruktor mit Owner
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="property"></param>
        public TestBitMask(PersistentObject owner, string property)
            : this()
        {
            // Owner and Property are assigned after the parameterless constructor has already set
            // the default bits, so those defaults stay in place for this overload.
            Owner = owner;
            Property = property;
        }

        /// <summary>
        /// Konstruktor mit Dbase-Testbitmaske
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="property"></param>
        /// <param name="bitMask"></param>
        /// <param name="bitMask_2"></param>
        /// <param name="ev_Pruefablauf"></param>
        /// <param name="ev_Fehlertest"></param>
        public TestBitMask(PersistentObject owner, string property, long? bitMask, long? bitMask_2 = 0, long? ev_Pruefablauf = 0, long? ev_Fehlertest = 0)
            : this(owner, property)
        {
            // The four values passed here replace whole masks, discarding the view, connection,
            // rule set and protection class bits that the chained constructors set. A null
            // argument counts as 0. Example: bitMask = 3 and bitMask_2 = 1 keep view and
            // connection tests, and RuleSet then resolves to id 4 through bit 0 of mask 2.
            if (!bitMask.HasValue)
                bitMask = 0;

            BitMask = bitMask.Value;

            if (!bitMask_2.HasValue)
                bitMask_2 = 0;

            BitMask_2 = bitMask_2.Value;

            if (!ev_Pruefablauf.HasValue)
                ev_Pruefablauf = 0;

            BitMask_EV = ev_Pruefablauf.Value;

            if (!ev_Fehlertest.HasValue)
                ev_Fehlertest = 0;

            BitMask_Fehlertest = ev_Fehlertest.Value;
        }

        #endregion

        #region Messbereiche

        /// <summary>
        /// Funktionen zur Auswahl der Regelwerke für die Pruefung
        /// </summary>
        public RuleSet RuleSet
        {
            get
            {
                // Checks run in a fixed order and the first set bit wins: bits 24, 25, 32 of mask
                // 1, then bits 0, 1 of mask 2, giving ids 1 to 5. Example: with bit 25 of mask 1
                // and bit 0 of mask 2 both set, id 2 is returned. No matching bit gives null.
                if (Has(1L << 24, 1))//VDE_0701_0702
                    return DataManager.Get<RuleSet>(1);
                else if (Has(1L << 25, 1))//VDE_0751
                    return DataManager.Get<RuleSet>(2);
                else if (Has(1L << 32, 1))//VDE_0544
                    return DataManager.Get<RuleSet>(3);
                else if (Has(1L << 0, 2))//VDE_0701
                    return DataManager.Get<RuleSet>(4);
                else if (Has(1L << 1, 2))//VDE_0702
                    return DataManager.Get<RuleSet>(5);
                else
                    return null; 
            }
            // All five rule-set bits are cleared before one is set, so a value assigned through
            // this setter leaves at most one rule-set bit across masks 1 and 2; assigning null
            // leaves none.
            set
            {
                //kein Regelwerk ausgewählt
                Remove(1L << 24 | 1L << 25 | 1L << 32, 1);//VDE_0701_0702, VDE_0751, VDE_0544
                // 1L + 2 is 3, which covers bits 0 and 1 of mask 2.
                Remove(1L + 2, 2);//VDE_0701, VDE_0702

                //setze vorhandenes Regelwerk
                if (value == null)
                    return;

                // Only the first flag that is true is used. A value with none of these five flags
                // still clears all rule-set bits, so the getter then returns null.
                if (value.IsVDE_0701_0702)
                    Set(1L << 24, true, 1);
                else if (value.IsVDE_0751)
                    Set(1L << 25, true, 1);
                else if (value.IsVDE_0544)
                    Set(1L << 32, true, 1);
                else if (value.IsVDE_0701)
                    Set(1L << 0, true, 2);
                else if (value.IsVDE_0702)
                    Set(1L << 1, true, 2);
            }
        }

        /// <summary>
        /// Funktionen zur Auswahl der Schutzklassen für die Pruefung
        /// </summary>
        public ProtectionClass ProtectionClass
        {
            get
            {
                // The first set bit among 21, 22 and 23 wins, giving ids 1, 2 or 3; none of them
                // set gives null.
                if (Has(1L << 21, 1))//SK1
                    return DataManager.Get<ProtectionClass>(1);
                else if (Has(1L << 22, 1))//SK2
                    return DataManager.Get<ProtectionClass>(2);
                else if (Has(1L << 23, 1))//SK3
                    return DataManager.Get<ProtectionClass>(3);
                else
                    return null;
            }
            set
            {
                // A null value changes nothing, unlike RuleSet, where null clears the bits. 14 is
                // binary 1110, so 14L << 20 covers bits 21, 22 and 23 and leaves bit 20 (HasPELV)
                // untouched.
                if (value != null)
                {
                    //keine Schutzklasse ausgewählt
                    Remove(14L << 20, 1);//SK1-3

                    //setze vorhandene Schutzklasse
                    if (value.IsSK1)
                        Set(1L << 21, true, 1);
                    else if (value.IsSK2)
                        Set(1L << 22, true, 1);
                    else if (value.IsSK3)
                        Set(1L << 23, true, 1);
                }
            }
        }

        #region Pruefanlauf 1

        public bool HasViewTest
        {
            get
            {
                // Bit 0 of mask 1. The constructors and ResetTests switch it on by default.
                return Has(1L << 0, 1);
            }
            set
            {
                if (value)
                {
                    Set(1L << 0, true, 1);
                }
                else
                {
                    Remove(1L << 0, 1);
                }
            }
        }

        public bool HasConnectionTest
        {
            get
            {
                // Bit 1 of mask 1, also switched on by default.
                return Has(1L << 1, 1);
            }
            set
            {
                if (value)
                {
                    Set(1L << 1, true, 1);
                }
                else
                {
                    Remove(1L << 1, 1);
                }
            }
        }

        public bool HasRpe600mA
        {
            get
            {
                return Has(1L << 2, 1);
            }
            set
            {
                // The two RPE variants exclude each other: setting this flag clears bit 3.
                // Example: BitMask 0b1000 becomes 0b0100. Clearing this flag does not set the
                // other one.
                if (value)
                {
                    Set(1L << 2, true, 1);
                    Remove(1L << 3, 1);
                }
                else
                {
                    Remove(1L << 2, 1);
                }
            }
        }

        public bool HasRpe10A
        {
            get
            {
                return Has(1L << 3, 1);
            }
            set
            {
                // The mirror of HasRpe600mA: bit 3 is set and bit 2 is cleared, so at most one RPE
                // variant is set when only these setters are used.
                if (value)
                {
                    Set(1L << 3, true, 1);
                    Remove(1L << 2, 1);
                }
                else
                {
                    Remove(1L << 3, 1);
                }
            }
        }

        public bool HasRiso1
        {
            get
            {
                return Has(1L << 4, 1);
            }
            set
            {
                // Set with value false clears the bit, so a single call covers both directions.
                // Bit 4 drives the RISO 1 block in AutoTestProcedures.
                Set(1L << 4, value, 1);
            }
        }

        public bool HasRiso2
        {
            get
            {
                return Has(1L << 30, 1);
            }
            set
            {
                // Bit 30 triggers test procedure 16 in AutoTestProcedures.
                Set(1L << 30, value, 1);
            }
        }

        public bool HasRiso3
        {
            get
            {
                return Has(1L << 31, 1);
            }
            set
            {
                // Bit 31 triggers test procedure 17, whose second option also depends on the
                // applied-part bits.
                Set(1L << 31, value, 1);
            }
        }

        public bool HasRiso4
        {
            get
            {
                return Has(1L << 51, 1);
            }
            set
            {
                // Bit 51 triggers test procedure 32.
                Set(1L << 51, value, 1);
            }
        }

        public bool HasRisoOut
        {
            get
            {
                return Has(1L << 48, 1);
            }
            set
            {
                // Bit 48 triggers test procedure 18.
                Set(1L << 48, value, 1);
            }
        }

        public bool HasKabel
        {
            get
            {
                return Has(1L << 19, 1);
            }
            set
            {
                // Bit 19 adds test procedure 26 without any option preset.
                Set(1L << 19, value, 1);
            }
        }

        public bool HasPELV
        {
            get
            {
                return Has(1L << 20, 1);
            }
            set
            {
                // Bit 20 adds test procedure 24. It sits just below the protection-class bits 21
                // to 23, which the ProtectionClass setter's mask leaves alone.
                Set(1L << 20, value, 1);
            }
        }

        public bool HasUaSchw
        {
            get
            {
                return Has(1L << 33, 1);
            }
            set
            {
                // Bit 33 adds test procedure 25.
                Set(1L << 33, value, 1);
            }
        }

        public bool HasPRCDDC
        {
            get
            {
                return Has(1L << 62, 1);
            }
            set
            {
                // Bit 62 is the highest bit used in mask 1. It adds test procedure 33 both to
                // AutoTestProcedures and as PrcdDCProcedure.
                Set(1L << 62, value, 1);
            }
        }

        #endregion

        #region EV-Plugs

        public bool HasEvResistPpPeCharger
        {
            get
            {
                // EV plug flags live in mask 3, bits 0 to 10. A later EV_MODE_2, EV_MODE_3 or
                // EV_WALLBOX assignment overwrites them with that variant's fixed bit set.
                return Has(1L << 0, 3);
            }
            set
            {
                Set(1L << 0, value, 3);
            }
        }

        public bool HasEvResistPpPeCar
        {
            get
            {
                return Has(1L << 1, 3);
            }
            set
            {
                Set(1L << 1, value, 3);
            }
        }

        public bool HasEvConnectionCP
        {
            get
            {
                return Has(1L << 2, 3);
            }
            set
            {
                Set(1L << 2, value, 3);
            }
        }

        public bool HasEvModeA
        {
            get
            {
                return Has(1L << 3, 3);
            }
            set
            {
                Set(1L << 3, value, 3);
            }
        }

        public bool HasEvModeB
        {
            get
            {
                return Has(1L << 4, 3);
            }
            set
            {
                Set(1L << 4, value, 3);
            }
        }

        public bool HasEvModeC
        {
            get
            {
                return Has(1L << 5, 3);
            }
            set
            {
                Set(1L << 5, value, 3);
            }
        }

        public bool HasEvModeCCurrInRange
        {
            get
            {
                return Has(1L << 6, 3);
            }
            set
            {
                Set(1L << 6, value, 3);
            }
        }

        public bool HasEvModeD
        {
            get
            {
                return Has(1L << 7, 3);
            }
            set
            {
                Set(1L << 7, value, 3);
            }
        }

        public bool HasEvModeDCurrInRange
        {
            get
            {
                return Has(1L << 8, 3);
            }
            set
            {
                Set(1L << 8, value, 3);
            }
        }

        public bool HasEvTyp1SwitchCharger
        {
            get
            {
                return Has(1L << 9, 3);
            }
            set
            {
                Set(1L << 9, value, 3);
            }
        }

        public bool HasEvTyp1SwitchCar
        {
            get
            {
                return Has(1L << 10, 3);
            }
            set
            {
                Set(1L << 10, value, 3);
            }
        }

        public bool HasEVErrorModeEDiscon
        {
            get
            {
                // EV error flags live in mask 4. Every EV choice assignment clears bits 0 to 14 of
                // this mask, so these flags must be set after the EV variant is chosen.
                return Has(1L << 0, 4);
            }
            set
            {
                Set(1L << 0, value, 4);
            }
        }

        public bool HasEVErrorPEOpenDiscon
        {
            get
            {
                return Has(1L << 1, 4);
            }
            set
            {
                if (value)
                {
                    // Passing value here is always true, so this branch and the else branch
                    // together behave like Set(bit, value, 4).
                    Set(1L << 1, value, 4);
                }
                else
                {
                    Remove(1L << 1, 4);
                }

            }
        }

        public bool HasEVErrorDIDiscon
        {
            get
            {
                return Has(1L << 2, 4);
            }
            set
            {
                if (value)
                {
                    Set(1L << 2, value, 4);
                }
                else
                {
                    Remove(1L << 2, 4);
                }
                
            }
        }

        public bool HasEVErrorModeETime
        {
            get
            {
                return Has(1L << 3, 4);
            }
            set
            {
                if (value)
                {
                    Set(1L << 3, value, 4);
                }
                else
                {
                    Remove(1L << 3, 4);;
                }
                
            }
        }

        public bool HasEVErrorPEOpenTime
        {
            get
            {
                return Has(1L << 4, 4);
            }
            set
            {
                if (value)
                {
                    Set(1L << 4, value, 4);
                }
                else
                {
                    Remove(1L << 4, 4); ;
                }
            }
        }

        public bool HasEVErrorDITime
        {
            get
            {
                return Has(1L << 5, 4);
            }
            set
            {
                if (value)
                {
                    Set(1L << 5, value, 4);
                }
                else
                {
                    Remove(1L << 5, 4); ;
                }

            }
        }

        public bool HasEVErrorL1Discon
        {
            get
            {
                return Has(1L << 6, 4);
            }
            set
            {
                if (value)
                {
                    Set(1L << 6, value, 4);
                }
                else
                {
                    Remove(1L << 6, 4);
                }
                
            }
        }

        public bool HasEVErrorL2Discon
        {
            get
            {
                return Has(1L << 7, 4);
            }
            set
            {
                if (value)
                {
                    Set(1L << 7, value, 4);
                }
                else
                {
                    Remove(1L << 7, 4);
                }
                
            }
        }

        public bool HasEVErrorL3Discon
        {
            get
            {
                return Has(1L << 8, 4);
            }
            set
            {
                if (value)
                {
                    Set(1L << 8, value, 4);
                }
                else
                {
                    Remove(1L << 8, 4);
                }
            }
        }

        public bool HasEVError3Ph_N_Discon
        {
            get
            {
                return Has(1L << 9, 4);
            }
            set
            {
                if (value)
                {
                    Set(1L << 9, value, 4);
                }
                else
                {
                    Remove(1L << 9, 4);
                }
            }
        }

        public bool HasEVErrorLSchukoDiscon
        {
            get
            {
                // Bit positions in this mask do not follow declaration order: bit 10 is
                // HasEVErrorPEDiscon, and bits 11 and 12 are the two flags here.
                return Has(1L << 11, 4);
            }
            set
            {
                if (value)
                {
                    Set(1L << 11, value, 4);
                }
                else
                {
                    Remove(1L << 11, 4);
                }
            }
        }

        public bool HasEVErrorNSchukoDiscon
        {
            get
            {
                return Has(1L << 12, 4);
            }
            set
            {
                if (value)
                {
                    Set(1L << 12, value, 4);
                }
                else
                {
                    Remove(1L << 12, 4);
                }
            }
        }

        public bool HasEVErrorPEDiscon
        {
            get
            {
                return Has(1L << 10, 4);
            }
            set
            {
                if (value)
                {
                    Set(1L << 10, value, 4);
                }
                else
                {
                    Remove(1L << 10, 4);
                }
            }
        }

        public bool HasEVErrorLPEPrimShort
        {
            get
            {
                // Bits 13 and 14 are the last two error flags. Both are still inside the 0x7FFF
                // range that the EV choice setters clear.
                return Has(1L << 13, 4);
            }
            set
            {
                if (value)
                {
                    Set(1L << 13, value, 4);
                }
                else
                {
                    Remove(1L << 13, 4);
                }
            }
        }

        public bool HasEVErrorLPEPrimShortInOp
        {
            get
            {
                return Has(1L << 14, 4);
            }
            set
            {
                if (value)
                {
                    Set(1L << 14, value, 4);
                }
                else
                {
                    Remove(1L << 14, 4);
                }
            }
        }

        #endregion

        #region Testauswahl zum Setzen der Bits, von der GUI aus
        /// <summary>
        /// Pruefauswahl IPE
        /// </summary>
        public TestChoice Ipe
        {
            get
            {
                // Decoding goes through TestChoice.GetIPE, which returns the first set bit in its
                // fixed order or Disabled when none of the group's bits are set.
                return TestChoice.GetIPE(BitMask);
            }
            set
            {
                // The whole group is cleared first, so at most one choice of the group remains
                // set. Assigning Disabled (bit 0) then ORs 0 and leaves the group empty. The value
                // must not be null, and its Bit always goes into mask 1 regardless of its Number.
                Remove(1L << 5 | 1L << 6 | 1L << 7 | 1L << 8 | 1L << 53 | 1L << 58, 1);
                Set(value.Bit, true, 1);
            }
        }

        /// <summary>
        /// Pruefauswahl IBER
        /// </summary>
        public TestChoice Iber
        {
            get
            {
                // GetIBER reads bits 9 to 12, 54 and 59 in that priority order.
                return TestChoice.GetIBER(BitMask);
            }
            set
            {
                // Same clear-then-set pattern for bits 9 to 12, 54 and 59; Disabled leaves all six
                // cleared.
                Remove(1L << 9 | 1L << 10 | 1L << 11 | 1L << 12 | 1L << 54 | 1L << 59, 1);
                Set(value.Bit, true, 1);
            }
        }

        /// <summary>
        /// Pruefauswahl IBER-AUSG
        /// </summary>
        public TestChoice IberAusg
        {
            get
            {
                return TestChoice.GetIBER_AUSG(BitMask);
            }
            set
            {
                // Only bits 49 and 56 form this group, matching the two non-disabled entries of
                // TestChoice.IBER_AUSG.
                Remove(1L << 49 | 1L << 56, 1);
                Set(value.Bit, true, 1);
            }
        }

        /// <summary>
        /// Pruefauswahl IABL
        /// </summary>
        public TestChoice IAbl
        {
            get
            {
                return TestChoice.GetIABL(BitMask);
            }
            set
            {
                // Same clear-then-set pattern for bits 13 to 16, 55 and 60.
                Remove((1L << 13) | (1L << 14) | (1L << 15) | (1L << 16) | (1L << 55) | (1L << 60), 1);
                Set(value.Bit, true, 1);
            }
        }

        /// <summary>
        /// Pruefauswahl Anwendungsteil
        /// </summary>
        public TestChoice AppliedPart
        {
            get
            {
                // GetAppliedPart never returns Disabled: with none of bits 57, 28 or 29 set it
                // still reports CF.
                return TestChoice.GetAppliedPart(BitMask);
            }
            set
            {
                // Clears bits 57, 28 and 29 before setting the new one. The applied-part list has
                // no Disabled entry, so a value from that list always leaves exactly one of them
                // set.
                Remove((1L << 57) | (1L << 28) | (1L << 29), 1);
                Set(value.Bit, true, 1);
            }
        }

        /// <summary>
        /// Pruefauswahl PABL
        /// </summary>
        public TestChoice PAbl
        {
            get
            {
                return TestChoice.GetPABL(BitMask);
            }
            set
            {
                // Clears bits 26 and 27 before setting the chosen one; Disabled leaves both
                // cleared.
                Remove(1L << 26 | 1L << 27, 1);
                Set(value.Bit, true, 1);
            }
        }

        /// <summary>
        /// Pruefauswahl Funktionstest
        /// </summary>
        public TestChoice Funkt
        {
            get
            {
                return TestChoice.GetFunkt(BitMask);
            }
            set
            {
                // Clears bits 17, 18, 50, 52 and 61. Bit 18 also counts towards HasClaw, bit 52
                // towards Has3PhasenAdapter, and bit 61 towards HasMA3_Extension.
                Remove((1L << 17) | (1L << 18) | (1L << 50) | (1L << 52) | (1L << 61), 1);
                Set(value.Bit, true, 1);
            }
        }

        /// <summary>
        /// Pruefauswahl PRCD
        /// </summary>
        public TestChoice PRCD
        {
            get
            {
                return TestChoice.GetPRCD(BitMask);
            }
            set
            {
                // Clears all ten type bits 34 to 43, so PrcdProcedure, which lets the last set bit
                // win, sees at most one type after this setter runs.
                Remove(1L << 34 | 1L << 35 | 1L << 36 | 1L << 37 | 1L << 38 | 1L << 39 | 1L << 40 | 1L << 41 | 1L << 42 | 1L << 43, 1);
                Set(value.Bit, true, 1);
            }
        }

        /// <summary>
        /// Pruefauswahl PRCD-I
        /// </summary>
        public TestChoice PRCD_I
        {
            get
            {
                return TestChoice.GetPRCD_I(BitMask);
            }
            set
            {
                // Clears the current bits 44 to 47. PRCD_AG has bit 0, so choosing it leaves all
                // four cleared, and the getter then falls back to PRCD_AG again.
                Remove(1L << 44 | 1L << 45 | 1L << 46 | 1L << 47, 1);
                Set(value.Bit, true, 1);
            }
        }

        #endregion

        #endregion

        #region Testprozess

        /// <summary>
        /// Liefert die auszuführenden Testprozeduren für den Anlauf inkl. möglicher 
        /// Benutzereingaben
        /// </summary>
        public List<TestProcedure> AutoTestProcedures
        {
            get
            {
                // Blocks run in a fixed order and each appends at most one procedure, so the list
                // order is RPE, RISO variants, the three current groups, then the remaining single
                // tests, PRCD and EV. Inside a block, later if statements overwrite the option set
                // by earlier ones. An all-zero mask gives an empty list.
                List<TestProcedure> result = new List<TestProcedure>();
                TestProcedure testProcedure;

                TestRun testrun = null;

                if (Owner is Core.Model.App.Device)
                {
                    testrun = (Owner as Core.Model.App.Device).TestRun;
                }

                //RPE
                if (Has(1L << 2) || Has(1L << 3))
                {
                    // If both RPE bits are set, bit 2 takes precedence and TestValue 1 is chosen;
                    // otherwise TestValue 2.
                    var isRpe600 = Has(1L << 2);
                    
                    testProcedure = DataManager.Get<TestProcedure>(1);
                    testProcedure.Options[0].SelectedValue = isRpe600 ? 
                        DataManager.Get<TestValue>(1) : DataManager.Get<TestValue>(2);
                    
                    result.Add(testProcedure);
                }

                //RISO 1
                if (Has(1L << 4))
                {
                    testProcedure = DataManager.Get<TestProcedure>(15);

                    // The threshold is matched by its exact text. Example: a value printing as
                    // "500" selects TestValue 10, while any other text, such as a different
                    // number, selects TestValue 81.
                    switch (RISOThreshold.Instance.RISO_gw_uiso.ToString())
                    {
                        case "250":
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(9);
                            break;
                        case "500":
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(10);
                            break;
                        case "1000":
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(11);
                            break;
                        default:
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(81);
                            break;

                    }

                    result.Add(testProcedure);
                }

                //RISO 2
                if (Has(1L << 30))
                {
                    testProcedure = DataManager.Get<TestProcedure>(16);

                    // Same text matching against RISO_gw_uiso_sek_pe, giving TestValue 55, 56 or
                    // 57 and TestValue 83 otherwise.
                    switch (RISOThreshold.Instance.RISO_gw_uiso_sek_pe.ToString())
                    {
                        case "250":
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(55);
                            break;
                        case "500":
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(56);
                            break;
                        case "1000":
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(57);
                            break;
                        default:
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(83);
                            break;

                    }

                    result.Add(testProcedure);
                }

                //RISO 3
                if (Has(1L << 31))
                {
                    testProcedure = DataManager.Get<TestProcedure>(17);

                    // Same text matching against RISO_gw_uiso_prim_sek, giving TestValue 58, 59 or
                    // 60 and TestValue 84 otherwise.
                    switch (RISOThreshold.Instance.RISO_gw_uiso_prim_sek.ToString())
                    {
                        case "250":
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(58);
                            break;
                        case "500":
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(59);
                            break;
                        case "1000":
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(60);
                            break;
                        default:
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(84);
                            break;

                    }

                    //durch anwendungsteile
                    if (Has(1L << 25))
                    {
                        // The second option is only filled when bit 25 of mask 1 (the rule set the
                        // RuleSet getter maps to id 2) is set. Bits 57, 28 and 29 are checked in
                        // sequence, so if several are set the last one, bit 29 with TestValue 70,
                        // wins.
                        if (Has(1L << 57))
                        {
                            testProcedure.Options[1].SelectedValue = DataManager.Get<TestValue>(68);
                        }
                        if (Has(1L << 28))
                        {
                            testProcedure.Options[1].SelectedValue = DataManager.Get<TestValue>(69);
                        }
                        if (Has(1L << 29))
                        {
                            testProcedure.Options[1].SelectedValue = DataManager.Get<TestValue>(70);
                        }
                    }

                    result.Add(testProcedure);
                }

                //RISO 4
                if (Has(1L << 51))
                {
                    testProcedure = DataManager.Get<TestProcedure>(32);

                    // RISO 4 reads the same threshold as RISO 3 but maps it to TestValue 71, 72 or
                    // 73 and to TestValue 85 otherwise.
                    switch (RISOThreshold.Instance.RISO_gw_uiso_prim_sek.ToString())
                    {
                        case "250":
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(71);
                            break;
                        case "500":
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(72);
                            break;
                        case "1000":
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(73);
                            break;
                        default:
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(85);
                            break;

                    }

                    result.Add(testProcedure);
                }

                //RISO Ausgang
                if (Has(1L << 48))
                {
                    testProcedure = DataManager.Get<TestProcedure>(18);

                    // RISO output reuses RISO_gw_uiso, the RISO 1 threshold, mapped to TestValue
                    // 61, 62 or 63 and TestValue 82 otherwise.
                    switch (RISOThreshold.Instance.RISO_gw_uiso.ToString())
                    {
                        case "250":
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(61);
                            break;
                        case "500":
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(62);
                            break;
                        case "1000":
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(63);
                            break;
                        default:
                            testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(82);
                            break;

                    }

                    result.Add(testProcedure);
                }

                //Funktions
                if (Has(1L << 5) || Has(1L<<6) || Has(1L<< 8) || Has(1L<< 7)
                    || Has(1L << 53) || Has(1L << 58))
                {
                    // Procedure 19 covers bits 5 to 8, 53 and 58, the bits the Ipe setter manages.
                    // The if statements run in the order 5, 6, 8, 7, 53, 58 and the last set bit
                    // wins. Example: bits 6 and 53 both set give TestValue 74.
                    testProcedure = DataManager.Get<TestProcedure>(19);

                    if (Has(1L << 5))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(12);
                    }

                    if (Has(1L << 6))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(13);
                    }

                    if (Has(1L << 8))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(15);
                    }

                    if (Has(1L << 7))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(14);
                    }
                    
                    if (Has(1L << 53))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(74);
                    }

                    if (Has(1L << 58))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(87);
                    }

                    result.Add(testProcedure);
                }

                //IPE
                if (Has(1L << 9) || Has(1L << 10) || Has(1L << 12) || Has(1L << 11)
                    || Has(1L << 54) || Has(1L << 59))
                {
                    // Procedure 20 covers bits 9 to 12, 54 and 59, the bits the Iber setter
                    // manages, checked in the order 9, 10, 12, 11, 54, 59 with the last set bit
                    // deciding TestValue 16 to 19, 76 or 88.
                    testProcedure = DataManager.Get<TestProcedure>(20);

                    if (Has(1L << 9))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(16);
                    }

                    if (Has(1L << 10))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(17);
                    }

                    if (Has(1L << 12))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(19);
                    }

                    if (Has(1L << 11))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(18);
                    }

                    if (Has(1L << 54))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(76);
                    }

                    if (Has(1L << 59))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(88);
                    }

                    result.Add(testProcedure);
                }

                //IABL
                if (Has(1L << 13) || Has(1L << 14) || Has(1L << 16) || Has(1L << 15) 
                    || Has(1L << 55) || Has(1L << 60))
                {
                    // Procedure 21 covers bits 13 to 16, 55 and 60, the IAbl group, with TestValue
                    // 32 to 35, 77 or 89 and the last set bit winning.
                    testProcedure = DataManager.Get<TestProcedure>(21);

                    if (Has(1L << 13))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(32);
                    }

                    if (Has(1L << 14))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(33);
                    }

                    if (Has(1L << 16))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(35);
                    }

                    if (Has(1L << 15))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(34);
                    }

                    if (Has(1L << 55))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(77);
                    }
                   
                    if (Has(1L << 60))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(89);
                    }

                    result.Add(testProcedure);
                }

                //Ueber Anwendungsteile
                if (Has(1L << 20))
                {
                    // Bit 20 adds procedure 24 with no option changed.
                    testProcedure = DataManager.Get<TestProcedure>(24);
                    result.Add(testProcedure);
                }

                //PABL
                if (Has(1L << 17) || Has(1L << 18) || Has(1L << 50) || Has(1L << 52) || Has(1L << 61))
                {
                    // Procedure 31 covers the Funkt group, bits 17, 18, 50, 52 and 61. Bits 17 and
                    // 50 lead to TestValue 51 and 52, bit 18 to TestValue 54.
                    testProcedure = DataManager.Get<TestProcedure>(31);

                    if (Has(1L << 17))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(51);
                    }

                    if (Has(1L << 18))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(54);
                    }

                    if (Has(1L << 50))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(52);
                    }
                    
                    if (Has(1L << 52))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(75);
                    }

                    if (Has(1L << 61))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(90);
                    }

                    result.Add(testProcedure);
                }

                // Bit 19 adds procedure 26 with no option changed.
                if (Has(1L << 19))
                {
                    testProcedure = DataManager.Get<TestProcedure>(26);
                    result.Add(testProcedure);
                }

                if (Has(1L << 26) || Has(1L << 27))
                {
                    // Procedure 22 covers the PAbl bits 26 and 27. If both were set, bit 27 and
                    // TestValue 38 would win.
                    testProcedure = DataManager.Get<TestProcedure>(22);

                    if (Has(1L << 26))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(37);
                    }

                    if (Has(1L << 27))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(38);
                    }

                    // As in RISO 3, the applied-part option is only filled when bit 25 is set,
                    // here with TestValue 80, 48 or 49; bit 29 wins if several are set.
                    if (Has(1L << 25))
                    {
                        if (Has(1L << 57))
                        {
                            testProcedure.Options[1].SelectedValue = DataManager.Get<TestValue>(80);
                        }
                        if (Has(1L << 28))
                        {
                            testProcedure.Options[1].SelectedValue = DataManager.Get<TestValue>(48);
                        }
                        if (Has(1L << 29))
                        {
                            testProcedure.Options[1].SelectedValue = DataManager.Get<TestValue>(49);
                        }
                    }

                    result.Add(testProcedure);
                }

                if (Has(1L << 49) || Has(1L << 56))
                {
                    // Procedure 23 covers the IberAusg bits 49 and 56, with bit 56 winning if both
                    // are set.
                    testProcedure = DataManager.Get<TestProcedure>(23);

                    if (Has(1L << 49))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(64);
                    }

                    if (Has(1L << 56))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(78);
                    }

                    result.Add(testProcedure);
                }

                if (Has(1L << 33))
                {
                    // Bit 33 adds procedure 25 with no option changed.
                    testProcedure = DataManager.Get<TestProcedure>(25);
                    result.Add(testProcedure);
                }

                if (PrcdProcedure != null)
                {
                    // Any PRCD type bit (34 to 43) adds procedure 13 here, not the type-specific
                    // procedure from PrcdProcedure. Its current option follows the first set bit
                    // of 44 to 47, else TestValue 86, which matches PRCD_AG when no current bit is
                    // set.
                    testProcedure = DataManager.Get<TestProcedure>(13);

                    if (Has(1L << 44))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(5);
                    }
                    else if (Has(1L << 45))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(6);
                    }
                    else if (Has(1L << 46))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(7);
                    }
                    else if (Has(1L << 47))
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(8);
                    }
                    else
                    {
                        testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(86);
                    }

                    result.Add(testProcedure);
                }

                if (Has(1L << 62))
                {
                    // Bit 62 adds procedure 33, the same one PrcdDCProcedure returns.
                    testProcedure = DataManager.Get<TestProcedure>(33);
                    result.Add(testProcedure);
                }

                if (EVProcedure != null)
                {
                    // EVProcedure is only non-null when one of bits 4 to 9 of mask 2 is set, so
                    // inside this branch at least one of the checks below holds and the option is
                    // always TestValue 91. Wallbox bits 10 to 14 alone add no EV procedure.
                    testProcedure = DataManager.Get<TestProcedure>(35);

                    if (Has(1L << 4, 2)) testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(91);
                    if (Has(1L << 5, 2)) testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(91);
                    if (Has(1L << 6, 2)) testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(91);
                    if (Has(1L << 7, 2)) testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(91);
                    if (Has(1L << 8, 2)) testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(91);
                    if (Has(1L << 9, 2)) testProcedure.Options[0].SelectedValue = DataManager.Get<TestValue>(91);

                    result.Add(testProcedure);
                }

                return result;
            }
        }

        /// <summary>
        /// PRCD-DC Mindestprozedur
        /// </summary>
        public TestProcedure PrcdDCProcedure
        {
            get 
            {
                // Returns procedure 33 when bit 62 of mask 1 is set, otherwise null.
                TestProcedure result = null;

                if (Has(1L << 62))
                {
                    result = DataManager.Get<TestProcedure>(33);
                }

                return result; 
            }
        }

        public TestChoice EV_MODE_2
        {
            get
            {
                return TestChoice.GetEVMode2(BitMask_2);
            }
            set
            {
                // 7L << 4 covers bits 4, 5 and 6 of mask 2, the three Mode 2 variants. Bits 7 to
                // 14 for Mode 3 and wallbox are left as they are. The value must not be null.
                Remove(7L << 4, 2);
                Set(value.Bit, true, 2);

                // 0x7FFF clears bits 0 to 14 of the error-test mask on every assignment, so error
                // flags chosen before this call are dropped.
                Remove(0x7FFF, 4);

                // value.Bit is a long and the case labels are int constants, which C# widens for
                // the comparison. Disabled (bit 0) matches no case, so mask 3 then keeps its
                // previous bits.
                switch (value.Bit)
	            {
                    case 1 << 4:
                        // ~long.MaxValue leaves only the sign bit, so this clears bits 0 to 62 of
                        // mask 3 before the fixed set is applied.
                        Remove(long.MaxValue, 3);
                        // For 1<<4 the fixed set is bits 1, 3, 4, 5, 6, 10, 11, 14, 17, 20 and 21.
                        // The 1<<5 case is the same set without bit 10, and the 1<<6 case adds
                        // bits 12, 13, 15, 16, 18 and 19.
                        Set(1 << 1 | 1<<10 | 1 << 3 | 1 << 4 | 1 << 5 | 1 << 6 | 1 << 11 | 1 << 14 | 1 << 17 | 1 << 20 | 1 << 21, true, 3);
                        break;
                    case 1 << 5:
                        Remove(long.MaxValue, 3);
                        Set(1 << 1  | 1 << 3 | 1 << 4 | 1 << 5 | 1 << 6 | 1 << 11 | 1 << 14 | 1 << 17 | 1 << 20 | 1 << 21, true, 3);
                        break;
                    case 1 << 6:
                        Remove(long.MaxValue, 3);
                        Set(1 << 1 | 1 << 3 | 1 << 4 | 1 << 5 | 1 << 6 | 1 << 11 | 1 << 12 | 1 << 13 | 1 << 14 | 1 << 15 | 1 << 16 | 1 << 17 | 1 << 18 | 1 << 19 | 1 << 20 | 1 << 21, true, 3);
                        break;
	            }
            }
        }

        public TestChoice EV_MODE_3
        {
            get
            {
                return TestChoice.GetEVMode3(BitMask_2);
            }
            set
            {
                // 7L << 7 covers bits 7, 8 and 9 of mask 2, the three Mode 3 variants; the Mode 2
                // and wallbox bits stay as they are.
                Remove(7L << 7, 2);
                Set(value.Bit, true, 2);

                Remove(0x7FFF, 4);

                switch (value.Bit)
                {
                    case 1 << 7:
                        Remove(long.MaxValue, 3);
                        // Mode 3 sets start from bits 0, 1, 2, 11, 14, 17 and 21; the 1<<7 case
                        // adds bit 10, and the 1<<9 case adds bits 12, 13, 15, 16, 18 and 19.
                        Set(1 << 0 | 1 << 1 | 1 << 10 | 1 << 2 | 1 << 11 | 1 << 14 | 1 << 17 | 1 << 21, true, 3);
                        break;
                    case 1 << 8:
                        Remove(long.MaxValue, 3);
                        Set(1 << 0 | 1 << 1 | 1 << 2 | 1 << 11 | 1 << 14 | 1 << 17 | 1 << 21, true, 3);
                        break;
                    case 1 << 9:
                        Remove(long.MaxValue, 3);
                        Set(1 << 0 | 1 << 1 | 1 << 2 | 1 << 11 | 1 << 12 | 1 << 13 | 1 << 14 | 1 << 15 | 1 << 16 | 1 << 17 | 1 << 18 | 1 << 19 | 1 << 21, true, 3);
                        break;
                }
            }
        }

        public TestChoice EV_WALLBOX
        {
            get
            {
                return TestChoice.GetEVWallbox(BitMask_2);
            }
            set
            {
                // 0x1F << 10 is 31744, covering bits 10 to 14 of mask 2, the five wallbox
                // variants.
                Remove(0x1F << 10, 2);
                Set(value.Bit, true, 2);

                Remove(0x7FFF, 4);

                switch (value.Bit)
                {
                    // The 1<<11 and 1<<12 cases apply the same set as 1<<10 without bit 10. The
                    // 1<<13 and 1<<14 cases both add bits 12, 13, 15, 16, 18 and 19. None of the
                    // wallbox sets include bit 20.
                    case 1 << 10:
                        Remove(long.MaxValue, 3);
                        Set(1 << 1 | 1 << 10 | 1 << 3 | 1 << 4 | 1 << 5 | 1 << 6 | 1 << 11 | 1 << 14 | 1 << 17 | 1 << 21, true, 3);
                        break;
                    case 1 << 11:
                     		Remove(long.MaxValue, 3);
                            Set(1 << 1 | 1 << 3 | 1 << 4 | 1 << 5 | 1 << 6 | 1 << 11 | 1 << 14 | 1 << 17 | 1 << 21, true, 3);
			            break;
                    case 1 << 12:
		                    Remove(long.MaxValue, 3);
		                    Set(1 << 1 | 1 << 3 | 1 << 4 | 1 << 5 | 1 << 6 | 1 << 11 | 1 << 14 | 1 << 17 | 1 << 21, true, 3);
		                break;
                    case 1 << 13:
                        Remove(long.MaxValue, 3);
                        Set(1 << 1 | 1 << 3 | 1 << 4 | 1 << 5 | 1 << 6 | 1 << 11 | 1 << 12 | 1 << 13 | 1 << 14 | 1 << 15 | 1 << 16 | 1 << 17 | 1 << 18 | 1 << 19 | 1 << 21, true, 3);
                        break;
                    case 1 << 14:
                        Remove(long.MaxValue, 3);
                        Set(1 << 1 | 1 << 3 | 1 << 4 | 1 << 5 | 1 << 6 | 1 << 11  | 1 << 12 | 1 << 13 | 1 << 14 | 1 << 15 | 1 << 16 | 1 << 17 | 1 << 18 | 1 << 19 | 1 << 21, true, 3);
			            break;
                }
            }
        }

        public TestProcedure EVProcedure
        {
            get
            {
                // The first set bit of 4 to 9 in mask 2 decides procedures 36 to 41. Wallbox bits
                // are not checked, so a wallbox-only selection returns null.
                TestProcedure testProcedure = null;

                if (Has(1L << 4, 2))
                {
                    testProcedure = DataManager.Get<TestProcedure>(36);
                }
                else if (Has(1L << 5, 2))
                {
                    testProcedure = DataManager.Get<TestProcedure>(37);
                }
                else if (Has(1L << 6, 2))
                {
                    testProcedure = DataManager.Get<TestProcedure>(38);
                }

                else if (Has(1L << 7, 2))
                {
                    testProcedure = DataManager.Get<TestProcedure>(39);
                }
                else if (Has(1L << 8, 2))
                {
                    testProcedure = DataManager.Get<TestProcedure>(40);
                }
                else if (Has(1L << 9, 2))
                {
                    testProcedure = DataManager.Get<TestProcedure>(41);
                }

                return testProcedure;
            }
        }

        /// <summary>
        /// Testprozedur für PRCD TripT, TripI, PRCD Auto (und ohne PRCD Typ A)
        /// </summary>
        public TestProcedure PrcdProcedure
        {
            get
            {
                // Unlike TestChoice.GetPRCD, which returns the first match, these are independent
                // if statements, so the highest set bit among 34 to 43 decides. Example: bits 35
                // and 40 both set give procedure 9.
                TestProcedure testProcedure = null;

                if (Has(1L << 34))//PRCD_AC
                {
                    testProcedure = DataManager.Get<TestProcedure>(3);//PRCDAUTO
                }

                if (Has(1L << 35))//PRCD_A
                {
                    testProcedure = DataManager.Get<TestProcedure>(4);//PRCD_A 
                }

                if (Has(1L << 36))//PRCD_F
                {
                    testProcedure = DataManager.Get<TestProcedure>(5);//PRCD_F
                }

                if (Has(1L << 37))//PRCD_B
                {
                    testProcedure = DataManager.Get<TestProcedure>(6);//PRCD_B
                }

                if (Has(1L << 38))//PRCD_B_PL
                {
                    testProcedure = DataManager.Get<TestProcedure>(7);//PRCD_B+
                }

                if (Has(1L << 39))//PRCD_2_POL
                {
                    testProcedure = DataManager.Get<TestProcedure>(8);//PRCD_2polig
                }

                if (Has(1L << 40))//PRCD_3_POL
                {
                    testProcedure = DataManager.Get<TestProcedure>(9);//PRCD_3polig
                }

                if (Has(1L << 41))//PRCD_K
                {
                    testProcedure = DataManager.Get<TestProcedure>(10);//PRCD_K
                }

                if (Has(1L << 42))//PRCD_S
                {
                    testProcedure = DataManager.Get<TestProcedure>(11);//PRCD_S
                }

                if (Has(1L << 43))//PRCD_S_PL
                {
                    testProcedure = DataManager.Get<TestProcedure>(12);//PRCD_S+
                }

                return testProcedure;
            }
        }

        /// <summary>
        /// Testadbfrage
        /// </summary>
        /// <param name="bit"></param>
        /// <param name="number"></param>
        public bool Has(long bit, int number = 1)
        {
            // The number argument picks the mask; any value outside 1 to 4 returns false. With
            // several bits in one argument, the result is true if any of them is set. The
            // comparison is > 0, which holds for every bit used here, since all lie at 62 or
            // below.
            bool result = false;

            switch (number)
            {
                case 1:
                    result = ((BitMask & bit) > 0);
                    break;
                case 2:
                    result = ((BitMask_2 & bit) > 0);
                    break;
                case 3:
                    result = ((BitMask_EV & bit) > 0);
                    break;
                case 4:
                    result = ((BitMask_Fehlertest & bit) > 0);
                    break;
            }


            return result;
        }

        /// <summary>
        /// Testsetzen
        /// </summary>
        /// <param name="bit"></param>
        /// <param name="value"></param>
        /// <param name="number"></param>
        public void Set(long bit, bool value = true, int number = 1)
        {
            // value true ORs the bits in and false clears them. A number outside 1 to 4 changes
            // nothing. A bit argument of 0, as with Disabled or PRCD_AG, leaves the mask unchanged
            // in both cases.
            switch (number)
            {
                case 1:
                    if (value)
                    {
                        BitMask |= bit;
                    }
                    else
                    {
                        BitMask &= ~bit;
                    }
                    break;
                case 2:
                    if (value)
                    {
                        BitMask_2 |= bit;
                    }
                    else
                    {
                        BitMask_2 &= ~bit;
                    }
                    break;
                case 3:
                    if (value)
                    {
                        BitMask_EV |= bit;
                    }
                    else
                    {
                        BitMask_EV &= ~bit;
                    }
                    break;
                case 4:
                    if (value)
                    {
                        BitMask_Fehlertest |= bit;
                    }
                    else
                    {
                        BitMask_Fehlertest &= ~bit;
                    }
                    break;
            }
        }

        /// <summary>
        /// Testentfernen
        /// </summary>
        /// <param name="bit"></param>
        /// <param name="number"></param>
        public void Remove(long bit, int number = 1)
        {
            // Clears every bit in the argument from the selected mask. Example: Remove(0x7FFF, 4)
            // turns 0x18003 into 0x10000. A number outside 1 to 4 changes nothing.
            switch (number)
            {
                case 1:
                    BitMask &= ~bit;
                    break;
                case 2:
                    BitMask_2 &= ~bit;
                    break;
                case 3:
                    BitMask_EV &= ~bit;
                    break;
                case 4:
                    BitMask_Fehlertest &= ~bit;
                    break;
            }
        }

        /// <summary>
        /// Rueckschreiben in die zugehörigen Objektdaten der Instanz
        /// </summary>
        public void Apply()
        {
            // Only the Property names Geraete_Pruefablauf and Pruefung_Ablauf are handled; any
            // other name does nothing. In both cases the owner must expose the three matching
            // sibling properties, whose values are cast to long.
            if (Owner != null)
            {
                long ablauf = 0L;
                long ablauf_2 = 0L;
                long ablauf_EV = 0L;
                long ablauf_fehlertest = 0L;

                // When Owner is set, Property must not be null, because Equals is called on it.
                if(Property.Equals("Geraete_Pruefablauf"))
                {
                    ablauf = (long)Telveren.Tools.ClassTools.Resolve(Owner, Property);
                    ablauf_2 = (long)Telveren.Tools.ClassTools.Resolve(Owner, "Geraete_Pruefablauf_2");
                    ablauf_EV = (long)Telveren.Tools.ClassTools.Resolve(Owner, "Geraete_EV_Pruefablauf");
                    ablauf_fehlertest = (long)Telveren.Tools.ClassTools.Resolve(Owner, "Geraete_EV_Fehlertest");

                    long mask = BitMask;
                    long mask_2 = BitMask_2;
                    long mask_EV = BitMask_EV;
                    long mask_fehlertest = BitMask_Fehlertest;
                    long ablauf_test = ablauf;
                    long ablauf_2_test = ablauf_2;
                    long ablauf_EV_test = ablauf_EV;
                    long ablauf_fehlertest_test = ablauf_fehlertest;

                    //VDE0701_0702 muö immer gesetzt sein wenn indivduelle Prüfungen gewählt werden.
                    if(RuleSet != null && (RuleSet.IsVDE_0701 || RuleSet.IsVDE_0702 || RuleSet.IsVDE_0701_0702))
                    {
                        // For these rule sets, bit 24 of mask 1 and bits 0 and 1 of mask 2 are
                        // dropped on both sides before comparing, so a difference only in those
                        // bits triggers no write. Example: owner 0x1000003 against mask 0x3
                        // compares equal.
                        mask = BitMask & ~(1L << 24);//VDE_0701_0702
                        mask_2 = BitMask_2 & ~(1L); //VDE_0701
                        mask_2 = mask_2 & ~(1L << 1); //VDE_0702

                        ablauf_test = ablauf & ~(1L << 24);//VDE_0701_0702
                        ablauf_2_test = ablauf_2 & ~(1L); //VDE_0701
                        ablauf_2_test = ablauf_2_test & ~(1L << 1); //VDE_0702
                    }

                    //update wenn testbits geaendert wurden
                    if (ablauf_test != mask || ablauf_2_test != mask_2 || ablauf_EV_test != mask_EV || ablauf_fehlertest_test != mask_fehlertest) 
                    {
                        //wenn Geraete-Besitzer dann wird ein neuer Testrun angelegt (ohne speichern) 
                        //und die Prüfparameter gesetzt
                        if (Owner is Core.Model.App.Device)
                        {
                            // A changed selection on a device replaces its TestRun with a freshly
                            // created one marked as individual, and copies all four masks plus
                            // rule set and protection class into it.
                            var device = (Owner as Core.Model.App.Device);
                            device.TestRun = TestRun.Create();
                            device.TestRun.Pruefung_Name = Translator._("Individuell");
                            device.TestRun.Individuell = true;

                            // Without an own Thresholds list, the default list is activated first
                            // and a new list is then built from the current setting. A list that
                            // is already present is reused and saved.
                            if (Thresholds == null)
                            {
                                ThresholdList.DefaultList.Activate();

                                device.TestRun.ThresholdList = device.DataManager.Create<ThresholdList>();
                                device.TestRun.ThresholdList.InitFromCurrentSetting();
                            }
                            else
                            {
                                device.TestRun.ThresholdList = Thresholds;
                                Thresholds.Save();
                            }

                            // These assignments copy the full masks, including the rule-set bits
                            // that the comparison above ignored.
                            device.TestRun.Pruefung_Ablauf = BitMask;
                            device.TestRun.Pruefung_Ablauf_2 = BitMask_2;
                            device.TestRun.Pruefung_EV_Ablauf = BitMask_EV;
                            device.TestRun.Pruefung_EV_Fehlertest = BitMask_Fehlertest;
                            device.RuleSet = RuleSet;
                            device.ProtectionClass = ProtectionClass;
                        }

                        //Testbits setzen
                        Telveren.Tools.ClassTools.SetProperty(Owner, Property, BitMask);
                        Telveren.Tools.ClassTools.SetProperty(Owner, "Geraete_Pruefablauf_2", BitMask_2);
                        Telveren.Tools.ClassTools.SetProperty(Owner, "Geraete_EV_Pruefablauf", BitMask_EV);
                        Telveren.Tools.ClassTools.SetProperty(Owner, "Geraete_EV_Fehlertest", BitMask_Fehlertest);
                    }

                    //warenkorb muss geupdatet werden welcher die Pruefparameter speichert
                    //und beim speichern des Warenkorbs der Testrun mit abgespeichert wird
                    if (Owner is TestRun)
                    {
                        // Only a TestRun owner is saved here. A device owner gets its properties
                        // changed in memory only.
                        Owner.Save();
                    }
                }
                else if(Property.Equals("Pruefung_Ablauf"))
                {
                    // This branch reads the four Pruefung_* properties and compares all bits with
                    // no rule-set masking, so any differing bit causes all four values to be
                    // written back.
                    ablauf = (long)Telveren.Tools.ClassTools.Resolve(Owner, Property);
                    ablauf_2 = (long)Telveren.Tools.ClassTools.Resolve(Owner, "Pruefung_Ablauf_2");
                    ablauf_EV = (long)Telveren.Tools.ClassTools.Resolve(Owner, "Pruefung_EV_Ablauf");
                    ablauf_fehlertest = (long)Telveren.Tools.ClassTools.Resolve(Owner, "Pruefung_EV_Fehlertest");


                    // All four properties are written together, so the owner never ends up with a
                    // mix of old and new masks.
                    if (ablauf != BitMask || ablauf_2 != BitMask_2 || ablauf_EV != BitMask_EV || ablauf_fehlertest != BitMask_Fehlertest)  // wurde verändert
                    {
                        //dann schreibe alle Werte zurueck
                        Telveren.Tools.ClassTools.SetProperty(Owner, Property, BitMask);
                        Telveren.Tools.ClassTools.SetProperty(Owner, "Pruefung_Ablauf_2", BitMask_2);
                        Telveren.Tools.ClassTools.SetProperty(Owner, "Pruefung_EV_Ablauf", BitMask_EV);
                        Telveren.Tools.ClassTools.SetProperty(Owner, "Pruefung_EV_Fehlertest", BitMask_Fehlertest);
                    }

                    //warenkorb muss geupdatet werden welcher die Pruefparameter speichert
                    //und beim speichern des Warenkorbs der Testrun mit abgespeichert wird
                    if (Owner is TestRun)
                    {
                        Owner.Save();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Tests zurücksetzen
        /// </summary>
        public void ResetTests()
        {
            // Rule set and protection class are read before the masks are zeroed because both are
            // stored as bits and would be lost. They are restored after the default view and
            // connection bits; a null protection class stays unset, since that setter ignores
            // null.
            RuleSet ruleSet = RuleSet;
            ProtectionClass protectionClass = ProtectionClass;

            BitMask = 0;
            BitMask_2 = 0;
            BitMask_EV = 0;
            BitMask_Fehlertest = 0;

            HasViewTest = true;
            HasConnectionTest = true;

            RuleSet = ruleSet;
            ProtectionClass = protectionClass;
        }

        #region Testioneneigenschaften

        public bool HasEvMode2_1Ph_Typ1
        {
            get
            {
                // Read-only views of the EV Mode 2 bits 4 to 6 of mask 2. They are written through
                // EV_MODE_2, not here.
                return Has(1 << 4, 2);
            }
        }

        public bool HasEvMode2_1Ph_Typ2
        {
            get
            {
                return Has(1 << 5, 2);
            }
        }

        public bool HasEvMode2_3Ph_Typ2
        {
            get
            {
                return Has(1 << 6, 2);
            }
        }

        public bool HasEvMode3_1Ph_2Typ1
        {
            get
            {
                // Read-only views of the EV Mode 3 bits 7 to 9 of mask 2, written through
                // EV_MODE_3.
                return Has(1 << 7, 2);
            }
        }

        public bool HasEvMode3_1Ph_2Typ2
        {
            get
            {
                return Has(1 << 8, 2);
            }
        }

        public bool HasEvMode3_3Ph_2Typ2
        {
            get
            {
                return Has(1 << 9, 2);
            }
        }

        /// <summary>
        /// Förtestregelsatz 3 Phasenadapter wurde ausgewählt
        /// </summary>
        public bool Has3PhasenAdapter
        {
            get
            {
                // True if any of bits 52 to 56 is set, which are FUNKT_3PH, IPE_3Phasen, IBER_3PH,
                // IABL_3PH and IBER_AUSG_3PH.
                return Has(1L << 52, 1) || Has(1L << 53, 1) || Has(1L << 54, 1) || Has(1L << 55, 1) || Has(1L << 56, 1);
            }
        }

        /// <summary>
        /// Gibt an, ob in den aktuellen Einstellungen auch Tests durch den Klauenadapter berücksichtigt werden
        /// </summary>
        public bool HasClaw
        {
            get
            { 
                // True if any of bits 8, 12, 16 or 18 is set, the Zange choices of the IPE, IBER,
                // IABL and function-test groups.
                return Has(1L << 8) || Has(1L << 12) || Has(1L << 16) || Has(1L << 18);
               
            }

        }

        public bool HasMA3_ERS
        {
            get
            {
                // True if any of bits 58, 59 or 60 is set, the IPE_MA3, IBER_MA3 and IABL_MA3
                // choices.
                return Has(1L << 58) || Has(1L << 59) || Has(1L << 60);
            }
        }

        public bool HasMA3_Extension
        {
            get
            {
                // Bit 61 is FUNKT_MA3.
                return Has(1L << 61);
            }
        }

        public bool HasMA3
        {
            get
            {
                // True if any of bits 58 to 61 of mask 1 is set.
                return HasMA3_ERS || HasMA3_Extension;
            }
        }

        #endregion

        #region Hilfsklassen

        /// <summary>
        /// Programminterne Benennung der Tests in Bitkodierter Form (Testbits im Ablauf)
        /// </summary>
        public class TestChoice
        {
            /// <summary>
            /// Programminterner Name, soll in der XX zur Übersetzung angemeldet werden.
            /// </summary>
            private string title;

            /// <summary>
            /// Programminterner Name, soll in der XX zur Übersetzung angemeldet werden.
            /// </summary>
            public string Title
            {
                // A TestChoice pairs a display title with a bit value and the index of the mask it
                // belongs to. The static instances below are shared, and the choice setters
                // compare them only by their Bit value.
                get { return title; }
                set { title = value; }
            }

            /// <summary>
            /// Testbit im Prüfablauf einer Prüfung, soll in der Bibliothek angemeldet werden.
            /// </summary>
            private long bit;

            /// <summary>
            /// Testbit im Prüfablauf einer Prüfung, soll in der Bibliothek angemeldet werden.
            /// </summary>
            public long Bit
            {
                get { return bit; }
                set { bit = value; }
            }

            /// <summary>
            /// Nummer des korrespondierenden Testbit-Fields, soll in der Bibliothek angemeldet werden.
            /// </summary>
            private int number;

            /// <summary>
            /// Nummer des korrespondierenden Testbit-Fields, soll in der Bibliothek angemeldet werden.
            /// </summary>
            public int Number
            {
                get { return number; }
                set { number = value; }
            }
            

            /// <summary>
            /// Standardkonstruktor
            /// </summary>
            /// <param name="title">Messbereichstitel</param>
            /// <param name="bit">Messbereichsbitwert</param>
            /// <param name="number">Nummer des Bitfeldes</param>
            public TestChoice(string title, long bit, int number = 1)
            {
                // number defaults to 1 (mask 1); only the EV choices pass 2.
                Title = title;
                Bit = bit;
                Number = number;
            }

            /// <summary>
            /// ToString-Methode
            /// </summary>
            /// <returns>String</returns>
            public override string ToString()
            {
                // The displayed text is the translated Title, so list controls show the localised
                // name.
                return Translator.Translate(Title);
            }

            #region Auswahl (static)

            /// <summary>
            /// Alle Testbits deaktivieren
            /// </summary>
            public static TestChoice Disabled = new TestChoice("Off", 0);

            #region IPE

            /// <summary>
            /// Datendefinition IPE Diff.
            /// </summary>
            public static TestChoice IPE_Diff = new TestChoice("IPE Diff.", 1L << 5);

            /// <summary>
            /// Datendefinition IPE Dir.
            /// </summary>
            public static TestChoice IPE_Dir = new TestChoice("IPE Dir.", 1L << 6);

            /// <summary>
            /// Datendefinition IPE Ers.
            /// </summary>
            public static TestChoice IPE_Ers = new TestChoice("IPE Ers.", 1L << 7);

            /// <summary>
            /// Datendefinition IPE Zange
            /// </summary>
            public static TestChoice IPE_Zange = new TestChoice("IPE Zange", 1L << 8);

            /// <summary>
            /// Datendefinition IPE 3 Phasen
            /// </summary>
            public static TestChoice IPE_3Phasen = new TestChoice("IPE 3 Phasen", 1L << 53);

            /// <summary>
            /// Datendefinition IPE CEE-Leitungsadapter
            /// </summary>
            public static TestChoice IPE_MA3 = new TestChoice("IPE CEE-Leitungsadapter", 1L << 58);

            #endregion

            #region IBER

            /// <summary>
            /// Datendefinition IBER Diff.
            /// </summary>
            public static TestChoice IBER_Diff = new TestChoice("IBER Diff.", 1L << 9);

            /// <summary>
            /// Datendefinition IBER Dir.
            /// </summary>
            public static TestChoice IBER_Dir = new TestChoice("IBER Dir.", 1L << 10);

            /// <summary>
            /// Datendefinition IBER Ers.
            /// </summary>
            public static TestChoice IBER_Ers = new TestChoice("IBER Ers.", 1L << 11);

            /// <summary>
            /// Datendefinition IBER Zange
            /// </summary>
            public static TestChoice IBER_Zange = new TestChoice("IBER Zange", 1L << 12);

            /// <summary>
            /// Datendefinition IBER 3 Phasen
            /// </summary>
            public static TestChoice IBER_3PH = new TestChoice("IBER 3 Phasen", 1L << 54);

            /// <summary>
            /// Datendefinition IBER CEE-Leitungsadapter
            /// </summary>
            public static TestChoice IBER_MA3 = new TestChoice("IBER CEE-Leitungsadapter", 1L << 59);

            /// <summary>
            /// Datendefinition IBER-AUSG Dir.
            /// </summary>
            public static TestChoice IBER_AUSG_Dir = new TestChoice("IBer-Schw. Dir.", 1L << 49);

            /// <summary>
            /// Bit 56 is also one of the five 3-phase bits checked by Has3PhasenAdapter.
            /// </summary>
            public static TestChoice IBER_AUSG_3PH = new TestChoice("IBer-Schw. 3 Phasen", 1L << 56);

            #endregion

            #region IABL

            /// <summary>
            /// Datendefinition IABL Diff.
            /// </summary>
            public static TestChoice IABL_Diff = new TestChoice("IABL Diff.", 1L << 13);

            /// <summary>
            /// Datendefinition IABL Dir.
            /// </summary>
            public static TestChoice IABL_Dir = new TestChoice("IABL Dir.", 1L << 14);

            /// <summary>
            /// Datendefinition IABL Ers.
            /// </summary>
            public static TestChoice IABL_Ers = new TestChoice("IABL Ers.", 1L << 15);

            /// <summary>
            /// Datendefinition IABL Zange
            /// </summary>
            public static TestChoice IABL_Zange = new TestChoice("IABL Zange", 1L << 16);

            /// <summary>
            /// Bits 55 and 60 complete the IABL group that the IAbl setter clears.
            /// </summary>
            public static TestChoice IABL_3PH = new TestChoice("IABL 3 Phasen", 1L << 55);

            public static TestChoice IABL_MA3 = new TestChoice("IABL CEE-Leitungsadapter", 1L << 60);

            #endregion

            #region PABL

            /// <summary>
            /// Datendefinition PABL Dir.
            /// </summary>
            public static TestChoice PABL_Dir = new TestChoice("PABL Dir.", 1L << 26);

            /// <summary>
            /// Datendefinition PABL Ers.
            /// </summary>
            public static TestChoice PABL_Ers = new TestChoice("PABL Ers.", 1L << 27);

            #endregion
           
            #region Funktionstest

            /// <summary>
            /// Datendefinition Funkt. Diff.
            /// </summary>
            public static TestChoice FUNKT_Diff = new TestChoice("Funkt. Diff.", 1L << 17);

            /// <summary>
            /// Datendefinition Funkt. Dir.
            /// </summary>
            public static TestChoice FUNKT_Dir = new TestChoice("Funkt. Dir.", 1L << 50);

            /// <summary>
            /// Datendefinition Funkt. Zange
            /// </summary>
            public static TestChoice FUNKT_Zange = new TestChoice("Funkt. Zange", 1L << 18);

            /// <summary>
            /// Bits 52 and 61 complete the function-test group that the Funkt setter clears.
            /// </summary>
            public static TestChoice FUNKT_3PH = new TestChoice("Funkt. 3 Phasen", 1L << 52);

            public static TestChoice FUNKT_MA3 = new TestChoice("Funkt. CEE-Leitungsadapter", 1L << 61);

            #endregion

            #region PRCD

            /// <summary>
            /// Datendefinition PRCD A
            /// </summary>
            public static TestChoice PRCD_A = new TestChoice("PRCD A", 1L << 35);

            /// <summary>
            /// Datendefinition PRCD AC
            /// </summary>
            public static TestChoice PRCD_AC = new TestChoice("PRCD AC", 1L << 34);

            /// <summary>
            /// Datendefinition PRCD F
            /// </summary>
            public static TestChoice PRCD_F = new TestChoice("PRCD F", 1L << 36);

            /// <summary>
            /// Datendefinition PRCD B
            /// </summary>
            public static TestChoice PRCD_B = new TestChoice("PRCD B", 1L << 37);

            /// <summary>
            /// Datendefinition PRCD B+
            /// </summary>
            public static TestChoice PRCD_B_PL = new TestChoice("PRCD B+", 1L << 38);

            /// <summary>
            /// Datendefinition PRCD 2-polig
            /// </summary>
            public static TestChoice PRCD_2_POL = new TestChoice("PRCD 2-polig", 1L << 39);

            /// <summary>
            /// Datendefinition PRCD 3-polig
            /// </summary>
            public static TestChoice PRCD_3_POL = new TestChoice("PRCD 3-polig", 1L << 40);

            /// <summary>
            /// Datendefinition PRCD K
            /// </summary>
            public static TestChoice PRCD_K = new TestChoice("PRCD K", 1L << 41);

            /// <summary>
            /// Datendefinition PRCD S
            /// </summary>
            public static TestChoice PRCD_S = new TestChoice("PRCD S", 1L << 42);

            /// <summary>
            /// Datendefinition PRCD S+
            /// </summary>
            public static TestChoice PRCD_S_PL = new TestChoice("PRCD S Plus", 1L << 43);

            /// <summary>
            /// Datendefinition PRCD 10mA
            /// </summary>
            public static TestChoice PRCD_10MA = new TestChoice("10mA", 1L << 44);

            /// <summary>
            /// Datendefinition PRCD 30mA
            /// </summary>
            public static TestChoice PRCD_30MA = new TestChoice("30mA", 1L << 45);
            /// <summary>
            /// Datendefinition PRCD 100mA
            /// </summary>
            public static TestChoice PRCD_100MA = new TestChoice("100mA", 1L << 46);

            /// <summary>
            /// Datendefinition PRCD 300mA
            /// </summary>
            public static TestChoice PRCD_300MA = new TestChoice("300mA", 1L << 47);

            /// <summary>
            /// Datendefinition PRCD aus Grenzwerten
            /// </summary>
            public static TestChoice PRCD_AG = new TestChoice("aus Grenzwerten", 0);

            /// <summary>
            /// Auswahl der Angewendeten Teile
            /// </summary>
            public static TestChoice B = new TestChoice("Anwendungsteil B", 1L << 57);
            /// <summary>
            /// BF and CF sit at bits 28 and 29, next to the PABL bits 26 and 27, while B sits at
            /// bit 57.
            /// </summary>
            public static TestChoice BF = new TestChoice("Anwendungsteil BF", 1L << 28);
            public static TestChoice CF = new TestChoice("Anwendungsteil CF", 1L << 29);

            /// <summary>
            /// PRCD-DC Test
            /// </summary>
            public static TestChoice PRCDDC = new TestChoice("PRCD DC", 1L << 62);

            #endregion

            #region EV Tests

            /// <summary>
            /// The EV choices carry number 2 because their bits live in mask 2. Bits 4 to 6 are
            /// Mode 2, 7 to 9 Mode 3 and 10 to 14 wallbox.
            /// </summary>
            public static TestChoice EVMODE2_1PH_TYP1 = new TestChoice("EV Mode 2 1ph. Typ 1", 1L << 4, 2);
            public static TestChoice EVMODE2_1PH_TYP2 = new TestChoice("EV Mode 2 1ph. Typ 2", 1L << 5, 2);
            public static TestChoice EVMODE2_3PH_TYP2 = new TestChoice("EV Mode 2 3ph. Typ 2", 1L << 6, 2);
            public static TestChoice EVMODE3_1PH_2TYP1 = new TestChoice("EV Mode 3 1ph. Typ 2 auf Typ 1", 1L << 7, 2);
            public static TestChoice EVMODE3_1PH_2TYP2 = new TestChoice("EV Mode 3 1ph. Typ 2 auf Typ 2", 1L << 8, 2);
            public static TestChoice EVMODE3_3PH_2TYP2 = new TestChoice("EV Mode 3 3ph.", 1L << 9, 2);
            public static TestChoice EVWALLB_1PH_TYP1 = new TestChoice("EV Wallbox 1ph. Typ 1", 1L << 10, 2);
            public static TestChoice EVWALLB_1PH_TYP2 = new TestChoice("EV Wallbox 1ph. Typ 2 mit Ladekabel", 1L << 11, 2);
            public static TestChoice EVWALLB_1PH_TYP2_WITHOUT_CABLE = new TestChoice("EV Wallbox 1ph. Typ 2 ohne Ladekabel", 1L << 12, 2);
            public static TestChoice EVWALLB_3PH_TYP2 = new TestChoice("EV Wallbox 3ph. Typ 2 mit Ladekabel", 1L << 13, 2);
            public static TestChoice EVWALLB_3PH_TYP2_WITHOUT_CABLE = new TestChoice("EV Wallbox 3ph. Typ 2 ohne Ladekabel", 1L << 14, 2);

            #endregion

            #endregion

            #region Auswahl (Listen)

            /// <summary>
            /// Liste der verfügbaren Anwendungsteile
            /// </summary>
            public static List<TestChoice> AppliedPart
            {
                get
                {
                    // Each list getter builds a new list on every call, so callers can reorder or
                    // trim it freely; the entries themselves are the shared static instances. This
                    // list has no Disabled entry, so an applied part cannot be switched off
                    // through it.
                    List<TestChoice> result = new List<TestChoice>();
                    result.Add(B);
                    result.Add(BF);
                    result.Add(CF);

                    return result;
                }
            }

            /// <summary>
            /// Liste der verfügbaren IPE-Tests
            /// </summary>
            public static List<TestChoice> IPE
            {
                get
                {
                    List<TestChoice> result = new List<TestChoice>();
                    // Disabled comes first, so it is the first entry a list-based selection
                    // offers.
                    result.Add(Disabled);
                    result.Add(IPE_Diff);
                    result.Add(IPE_Dir);
                    result.Add(IPE_Ers);
                    result.Add(IPE_Zange);
                    result.Add(IPE_3Phasen);
                    result.Add(IPE_MA3);

                    return result;
                }
            }

            /// <summary>
            /// Liste der verfügbaren IBER-Tests
            /// </summary>
            public static List<TestChoice> IBER
            {
                get
                {
                    List<TestChoice> result = new List<TestChoice>();
                    result.Add(Disabled);
                    result.Add(IBER_Diff);
                    result.Add(IBER_Dir);
                    result.Add(IBER_Ers);
                    result.Add(IBER_Zange);
                    result.Add(IBER_3PH);
                    result.Add(IBER_MA3);
                    return result;
                }
            }

            /// <summary>
            /// Liste der verfügbaren IBER_AUSG-Tests
            /// </summary>
            public static List<TestChoice> IBER_AUSG
            {
                get
                {
                    List<TestChoice> result = new List<TestChoice>();
                    // Only three entries, matching the two bits 49 and 56 that the IberAusg setter
                    // clears.
                    result.Add(Disabled);
                    result.Add(IBER_AUSG_Dir);
                    result.Add(IBER_AUSG_3PH);
                    return result;
                }
            }

            /// <summary>
            /// Liste der verfügbaren IABL-Tests
            /// </summary>
            public static List<TestChoice> IABL
            {
                get
                {
                    List<TestChoice> result = new List<TestChoice>();
                    result.Add(Disabled);
                    result.Add(IABL_Diff);
                    result.Add(IABL_Dir);
                    result.Add(IABL_Ers);
                    result.Add(IABL_Zange);
                    result.Add(IABL_3PH);
                    result.Add(IABL_MA3);
                    return result;
                }
            }

            /// <summary>
            /// Liste der verfügbaren PABL-Tests
            /// </summary>
            public static List<TestChoice> PABL
            {
                get
                {
                    List<TestChoice> result = new List<TestChoice>();
                    result.Add(Disabled);
                    result.Add(PABL_Dir);
                    result.Add(PABL_Ers);

                    return result;
                }
            }

            /// <summary>
            /// Liste der verfügbaren Funktionstests
            /// </summary>
            public static List<TestChoice> Funkt
            {
                get
                {
                    List<TestChoice> result = new List<TestChoice>();
                    result.Add(Disabled);
                    result.Add(FUNKT_Diff);
                    result.Add(FUNKT_Dir);
                    result.Add(FUNKT_Zange);
                    result.Add(FUNKT_3PH);
                    result.Add(FUNKT_MA3);
                  
                    return result;
                }
            }

            /// <summary>
            /// Liste der verfügbaren PRCD-Tests
            /// </summary>
            public static List<TestChoice> PRCD
            {
                get
                {
                    List<TestChoice> result = new List<TestChoice>();

                    // The order here differs from the bit order (A at 35 is listed before AC at
                    // 34); GetPRCD checks in the same order as this list.
                    result.Add(Disabled);
                    result.Add(PRCD_A);
                    result.Add(PRCD_AC);
                    result.Add(PRCD_B);
                    result.Add(PRCD_B_PL);
                    result.Add(PRCD_F);
                    result.Add(PRCD_2_POL);
                    result.Add(PRCD_3_POL);
                    result.Add(PRCD_K);
                    result.Add(PRCD_S);
                    result.Add(PRCD_S_PL);

                    return result;
                }
            }

            /// <summary>
            /// Liste der verfügbaren PRCD_I-Tests
            /// </summary>
            public static List<TestChoice> PRCD_I
            {
                get
                {
                    List<TestChoice> result = new List<TestChoice>();
                    // No Disabled entry: PRCD_AG (bit 0) comes last and also acts as the fallback
                    // that GetPRCD_I returns.
                    result.Add(PRCD_10MA);
                    result.Add(PRCD_30MA);
                    result.Add(PRCD_100MA);
                    result.Add(PRCD_300MA);
                    result.Add(PRCD_AG);

                    return result;
                }
            }

            /// <summary>
            /// Liste der verfügbaren PRCD_I-Tests
            /// </summary>
            public static List<TestChoice> PRCD_I_SMALL
            {
                get
                {
                    List<TestChoice> result = new List<TestChoice>();
                    // A shorter variant offering only 10mA, 30mA and the fallback.
                    result.Add(PRCD_10MA);
                    result.Add(PRCD_30MA);
                    result.Add(PRCD_AG);

                    return result;
                }
            }

            /// <summary>
            /// Liste der verfügbaren EV_MODE_2 Tests
            /// </summary>
            public static List<TestChoice> EV_MODE_2
            {
                get
                {
                    List<TestChoice> result = new List<TestChoice>();

                    // Disabled leaves the Mode 2 bits cleared, but the setter still clears bits 0
                    // to 14 of the error-test mask.
                    result.Add(Disabled);
                    result.Add(EVMODE2_1PH_TYP1);
                    result.Add(EVMODE2_1PH_TYP2);
                    result.Add(EVMODE2_3PH_TYP2);

                    return result;
                }
            }

            /// <summary>
            /// Liste der verfügbaren EV_MODE_3 Tests
            /// </summary>
            public static List<TestChoice> EV_MODE_3
            {
                get
                {
                    List<TestChoice> result = new List<TestChoice>();

                    result.Add(Disabled);
                    result.Add(EVMODE3_1PH_2TYP1);
                    result.Add(EVMODE3_1PH_2TYP2);
                    result.Add(EVMODE3_3PH_2TYP2);

                    return result;
                }
            }

            /// <summary>
            /// Liste der verfügbaren EV_WALLBOX Tests
            /// </summary>
            public static List<TestChoice> EV_WALLBOX
            {
                get
                {
                    List<TestChoice> result = new List<TestChoice>();

                    // Five wallbox variants, matching bits 10 to 14 of mask 2.
                    result.Add(Disabled);
                    result.Add(EVWALLB_1PH_TYP1);
                    result.Add(EVWALLB_1PH_TYP2);
                    result.Add(EVWALLB_1PH_TYP2_WITHOUT_CABLE);
                    result.Add(EVWALLB_3PH_TYP2);
                    result.Add(EVWALLB_3PH_TYP2_WITHOUT_CABLE);

                    return result;
                }
            }

            #endregion

            /// <summary>
            /// Abfrage der Bits anhand des kodierten Auswahltests
            /// </summary>
            /// <param name="bitmask"></param>
            /// <returns></returns>
            public static TestChoice GetIPE(long bitmask)
            {
                // Bits are tested in a fixed priority and the first set bit wins; no set bit gives
                // Disabled. Example: a mask with bits 7 and 53 set returns IPE_Ers.
                if ((bitmask & IPE_Diff.Bit) > 0)
                {
                    return IPE_Diff;
                }
                else if ((bitmask & IPE_Dir.Bit) > 0)
                {
                    return IPE_Dir;
                }
                else if ((bitmask & IPE_Ers.Bit) > 0)
                {
                    return IPE_Ers;
                }
                else if ((bitmask & IPE_Zange.Bit) > 0)
                {
                    return IPE_Zange;
                }
                else if ((bitmask & IPE_3Phasen.Bit) > 0)
                {
                    return IPE_3Phasen;
                }
                else if ((bitmask & IPE_MA3.Bit) > 0)
                {
                    return IPE_MA3;
                }
                else
                {
                    return Disabled;
                }
            }

            /// <summary>
            /// Abfrage der Bits anhand des kodierten Auswahltests
            /// </summary>
            /// <param name="bitmask"></param>
            /// <returns></returns>
            public static TestChoice GetIBER(long bitmask)
            {
                // Same first-match pattern over bits 9, 10, 11, 12, 54 and 59.
                if ((bitmask & IBER_Diff.Bit) > 0)
                {
                    return IBER_Diff;
                }
                else if ((bitmask & IBER_Dir.Bit) > 0)
                {
                    return IBER_Dir;
                }
                else if ((bitmask & IBER_Ers.Bit) > 0)
                {
                    return IBER_Ers;
                }
                else if ((bitmask & IBER_Zange.Bit) > 0)
                {
                    return IBER_Zange;
                }
                else if ((bitmask & IBER_3PH.Bit) > 0)
                {
                    return IBER_3PH;
                }
                else if ((bitmask & IBER_MA3.Bit) > 0)
                {
                    return IBER_MA3;
                }
                else
                {
                    return Disabled;
                }
            }

            /// <summary>
            /// Abfrage der Bits anhand des kodierten Auswahltests
            /// </summary>
            /// <param name="bitmask"></param>
            /// <returns></returns>
            public static TestChoice GetIBER_AUSG(long bitmask)
            {
                // Bit 49 is preferred over bit 56 when both are set.
                if ((bitmask & IBER_AUSG_Dir.Bit) > 0)
                {
                    return IBER_AUSG_Dir;
                }
                else if ((bitmask & IBER_AUSG_3PH.Bit) > 0)
                {
                    return IBER_AUSG_3PH;
                }
                else
                {
                    return Disabled;
                }
            }

            /// <summary>
            /// Abfrage der Bits anhand des kodierten Auswahltests
            /// </summary>
            /// <param name="bitmask"></param>
            /// <returns></returns>
            public static TestChoice GetIABL(long bitmask)
            {
                // Same first-match pattern over bits 13, 14, 15, 16, 55 and 60.
                if ((bitmask & IABL_Diff.Bit) > 0)
                {
                    return IABL_Diff;
                }
                else if ((bitmask & IABL_Dir.Bit) > 0)
                {
                    return IABL_Dir;
                }
                else if ((bitmask & IABL_Ers.Bit) > 0)
                {
                    return IABL_Ers;
                }
                else if ((bitmask & IABL_Zange.Bit) > 0)
                {
                    return IABL_Zange;
                }
                else if ((bitmask & IABL_3PH.Bit) > 0)
                {
                    return IABL_3PH;
                }
                else if ((bitmask & IABL_MA3.Bit) > 0)
                {
                    return IABL_MA3;
                }
                else
                {
                    return Disabled;
                }
            }

            /// <summary>
            /// Abfrage der Bits anhand des kodierten Auswahltests
            /// </summary>
            /// <param name="bitmask"></param>
            /// <returns></returns>
            public static TestChoice GetAppliedPart(long bitmask)
            {
                // The order is B (57), then BF (28); everything else, including no applied-part
                // bit at all, returns CF.
                if ((bitmask & B.Bit) > 0)
                {
                    return B;
                }
                else if ((bitmask & BF.Bit) > 0)
                {
                    return BF;
                }
                else
                {
                    return CF;
                }
            }

            /// <summary>
            /// Abfrage der Bits anhand des kodierten Auswahltests
            /// </summary>
            /// <param name="bitmask"></param>
            /// <returns></returns>
            public static TestChoice GetPABL(long bitmask)
            {
                // Bit 26 is preferred over bit 27 when both are set.
                if ((bitmask & PABL_Dir.Bit) > 0)
                {
                    return PABL_Dir;
                }
                else if ((bitmask & PABL_Ers.Bit) > 0)
                {
                    return PABL_Ers;
                }
                else
                {
                    return Disabled;
                }
            }

            /// <summary>
            /// Abfrage der Bits anhand des kodierten Auswahltests
            /// </summary>
            /// <param name="bitmask"></param>
            /// <returns></returns>
            public static TestChoice GetFunkt(long bitmask)
            {
                // The order is 17, 50, 18, 52, 61, which differs from the order the PABL block in
                // AutoTestProcedures uses.
                if ((bitmask & FUNKT_Diff.Bit) > 0)
                {
                    return FUNKT_Diff;
                }
                else if ((bitmask & FUNKT_Dir.Bit) > 0)
                {
                    return FUNKT_Dir;
                }
                else if ((bitmask & FUNKT_Zange.Bit) > 0)
                {
                    return FUNKT_Zange;
                }
                else if ((bitmask & FUNKT_3PH.Bit) > 0)
                {
                    return FUNKT_3PH;
                }
                else if ((bitmask & FUNKT_MA3.Bit) > 0)
                {
                    return FUNKT_MA3;
                }
                else
                {
                    return Disabled;
                }
            }

            /// <summary>
            /// Abfrage der Bits anhand des kodierten Auswahltests
            /// </summary>
            /// <param name="bitmask"></param>
            /// <returns></returns>
            public static TestChoice GetPRCD(long bitmask)
            {
                // First match in list order, starting with A at bit 35 before AC at 34. This can
                // differ from PrcdProcedure, where the highest set bit wins.
                if ((bitmask & PRCD_A.Bit) > 0)
                {
                    return PRCD_A;
                }
                else if ((bitmask & PRCD_AC.Bit) > 0)
                {
                    return PRCD_AC;
                }
                else if ((bitmask & PRCD_B.Bit) > 0)
                {
                    return PRCD_B;
                }
                else if ((bitmask & PRCD_B_PL.Bit) > 0)
                {
                    return PRCD_B_PL;
                }
                else if ((bitmask & PRCD_F.Bit) > 0)
                {
                    return PRCD_F;
                }
                else if ((bitmask & PRCD_2_POL.Bit) > 0)
                {
                    return PRCD_2_POL;
                }
                else if ((bitmask & PRCD_3_POL.Bit) > 0)
                {
                    return PRCD_3_POL;
                }
                else if ((bitmask & PRCD_K.Bit) > 0)
                {
                    return PRCD_K;
                }
                else if ((bitmask & PRCD_S.Bit) > 0)
                {
                    return PRCD_S;
                }
                else if ((bitmask & PRCD_S_PL.Bit) > 0)
                {
                    return PRCD_S_PL;
                }
                else
                {
                    return Disabled;
                }
            }

            /// <summary>
            /// Abfrage der Bits anhand des kodierten Auswahltests
            /// </summary>
            /// <param name="bitmask"></param>
            /// <returns></returns>
            public static TestChoice GetPRCD_I(long bitmask)
            {
                // Checks bits 44 to 47 in ascending order; none set returns PRCD_AG instead of
                // Disabled.
                if ((bitmask & PRCD_10MA.Bit) > 0)
                {
                    return PRCD_10MA;
                }
                else if ((bitmask & PRCD_30MA.Bit) > 0)
                {
                    return PRCD_30MA;
                }
                else if ((bitmask & PRCD_100MA.Bit) > 0)
                {
                    return PRCD_100MA;
                }
                else if ((bitmask & PRCD_300MA.Bit) > 0)
                {
                    return PRCD_300MA;
                }
                else
                {
                    return PRCD_AG;
                }
            }

            /// <summary>
            /// Abfrage der Bits im Testfeld 2 anhand des kodierten EV Mode 2 Auswahltests
            /// </summary>
            /// <param name="bitmask"></param>
            /// <returns></returns>
            public static TestChoice GetEVMode2(long bitmask)
            {
                // Reads mask 2 bits 4, 5 and 6 in that order; none set returns Disabled.
                if ((bitmask & EVMODE2_1PH_TYP1.Bit) > 0)
                {
                    return EVMODE2_1PH_TYP1;
                }
                else if ((bitmask & EVMODE2_1PH_TYP2.Bit) > 0)
                {
                    return EVMODE2_1PH_TYP2;
                }
                else if ((bitmask & EVMODE2_3PH_TYP2.Bit) > 0)
                {
                    return EVMODE2_3PH_TYP2;
                }
                else
                {
                    return Disabled;
                }
            }

            /// <summary>
            /// Abfrage der Bits im Testfeld 2 anhand des kodierten EV Mode 3 Auswahltests
            /// </summary>
            /// <param name="bitmask"></param>
            /// <returns></returns>
            public static TestChoice GetEVMode3(long bitmask)
            {
                // Reads mask 2 bits 7, 8 and 9 in that order; none set returns Disabled.
                if ((bitmask & EVMODE3_1PH_2TYP1.Bit) > 0)
                {
                    return EVMODE3_1PH_2TYP1;
                }
                else if ((bitmask & EVMODE3_1PH_2TYP2.Bit) > 0)
                {
                    return EVMODE3_1PH_2TYP2;
                }
                else if ((bitmask & EVMODE3_3PH_2TYP2.Bit) > 0)
                {
                    return EVMODE3_3PH_2TYP2;
                }
                else
                {
                    return Disabled;
                }
            }

            /// <summary>
            /// Abfrage der Bits im Testfeld 2 anhand des kodierten EV Wallbox Auswahltests
            /// </summary>
            /// <param name="bitmask"></param>
            /// <returns></returns>
            public static TestChoice GetEVWallbox(long bitmask)
            {
                // Reads mask 2 bits 10 to 14 in ascending order; none set returns Disabled.
                if ((bitmask & EVWALLB_1PH_TYP1.Bit) > 0)
                {
                    return EVWALLB_1PH_TYP1;
                }
                else if ((bitmask & EVWALLB_1PH_TYP2.Bit) > 0)
                {
                    return EVWALLB_1PH_TYP2;
                }
                else if ((bitmask & EVWALLB_1PH_TYP2_WITHOUT_CABLE.Bit) > 0)
                {
                    return EVWALLB_1PH_TYP2_WITHOUT_CABLE;
                }
                else if ((bitmask & EVWALLB_3PH_TYP2.Bit) > 0)
                {
                    return EVWALLB_3PH_TYP2;
                }
                else if ((bitmask & EVWALLB_3PH_TYP2_WITHOUT_CABLE.Bit) > 0)
                {
                    return EVWALLB_3PH_TYP2_WITHOUT_CABLE;
                }
                else
                {
                    return Disabled;
                }
            }

        }

        #endregion
    }
}

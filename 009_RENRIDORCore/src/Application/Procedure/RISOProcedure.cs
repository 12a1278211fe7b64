/*
 * Defines a family of insulation-resistance test procedures. They share one abstract base and
 * differ in the measurement path, the limit tables and the labels they use. The base constructor
 * registers every named reading and limit and builds the shared voltage and current displays. Each
 * subclass constructor then binds three resistance displays, one per protection class, to those
 * named values and groups each one with the voltage and current displays. Before a run, a subclass
 * sets its measurement-type flag and calls the base hook, which picks the display list by
 * protection class id and copies the subclass's resistance limit and test voltage into Threshold1
 * and Threshold2.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Telveren.Core.Extensions;
using Telveren.Core.Helpers;
using Telveren.Core.Application;
using Telveren.Core.Gui.Controls;
using Globals = Telveren.Globals;
using Telveren.Core.Data;

using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.UserDB;
using RENRIDOR.Core.Application.GaugeMessage;
using RENRIDOR.Core.Application.Services;
using RENRIDOR.Core.Gui.Controls;
using RENRIDOR.Core.Application.Protocoll;
using RENRIDOR.Gui.Forms;
using RENRIDOR.Core.Application.Exceptions;
using RENRIDOR.Core.Gui.Controls.MeasureRelated;
using RENRIDOR.Core.Application;
using Telveren.TI.Measurement.PrimaryDataAcq;
using RENRIDOR.Core.Terminal.Connector;
using RENRIDOR.Core.Application.GaugeMessage.Status;
using RENRIDOR.Core.Application.GaugeMessage.Connector;


namespace RENRIDOR.Core.Application.Procedure
{
    /// <summary>
    /// Subclasses must supply ResistorValue, Pruefspannung, TestType and Descriptor. The base reads
    /// these in OnPreSetControlValues and in LongName, so each must give an answer once the
    /// sequence is set.
    /// </summary>
    public abstract class RISOProcedure : Procedure
    {
        /// <summary>
        /// Upper end of the resistance scale. It is used as Max of every resistance display and as
        /// the start value of three of the peak readings created in the base constructor, so those
        /// peaks begin at 100 rather than 0.
        /// </summary>
        public static float GW_RISO_MAX = 100.0f;
        public static float GW_SK1 = 1.0f;
        public static float GW_SK1_HEITZ = 0.3f;
        public static float GW_SK2 = 2.0f;
        public static float GW_SK3 = 0.25f;
        public static float GW_SK1_751 = 2.0f;
        public static float GW_SK2_751 = 7.0f;
        public static float GW_751_CF = 70.0f;
        public static float GW_UISO_PRIM_PE = 500.0f;
        public static float GW_UISO_SEK_PE = 250.0f;
        public static float GW_UISO_PRIM_SEK = 500.0f;
        public static float GW_SCHW_PRIM_SCHWK = 5.0f;
        public static float GW_SCHW_PRIM_PE = 2.5f;
        public static float GW_SCHW_SCHWK_PE = 2.5f;
        public static float GW_RISO_RESERVE1 = 0.0f;

        /// <summary>
        /// Primary-to-PE variant, chosen in OnPreSetControlValues. Its displays use the limit
        /// gw_riso_prim_pe and the peak mw_riso_peak_prim_pe, and it passes id 1 to the base.
        /// </summary>
        public class RISO_1 : RISOProcedure
        {
            /// <summary>
            /// Assigned in the constructor, so it always refers to the most recently constructed
            /// RISO_1; constructing another one replaces the reference.
            /// </summary>
            public static RISO_1 Instance { get; set; }

            public RISO_1()
                : base(1)
            {
                Instance = this;

                // The three per-class displays are configured identically but are separate
                // objects. Sk1List, Sk2List and Sk3List therefore each hold their own object,
                // whose Name and ShortName the base hook rewrites. All of them read the live value
                // mw_riso. The format "##0.0#" shows 12.5 as "12.5" and 0.123 as "0.12".
                RIsoSk1 = new MeasuredValue(this.LongName, MeasuredValue.MegaOhm)
                {
                    FormatString = "##0.0#",
                    CurrentMeasurePV = this.GetMeasureValue<float>("mw_riso"),
                    Thresholds =
                    {
                        new ProcedureThreshold(this.GetMeasureValue<float>("gw_riso_prim_pe"), false)
                    },
                    PeakMeasurePV = this.GetMeasureValue<float>("mw_riso_peak_prim_pe"),
                    Max = GW_RISO_MAX,
                    IsPrimary = true
                };
                RIsoSk2 = new MeasuredValue(this.LongName, MeasuredValue.MegaOhm)
                {
                    FormatString = "##0.0#",
                    CurrentMeasurePV = this.GetMeasureValue<float>("mw_riso"),
                    Thresholds =
                    {
                        new ProcedureThreshold(this.GetMeasureValue<float>("gw_riso_prim_pe"), false)
                    },
                    PeakMeasurePV = this.GetMeasureValue<float>("mw_riso_peak_prim_pe"),
                    Max = GW_RISO_MAX,
                    IsPrimary = true
                };
                RIsoSk3 = new MeasuredValue(this.LongName, MeasuredValue.MegaOhm)
                {
                    FormatString = "##0.0#",
                    CurrentMeasurePV = this.GetMeasureValue<float>("mw_riso"),
                    Thresholds =
                    {
                        new ProcedureThreshold(this.GetMeasureValue<float>("gw_riso_prim_pe"), false)
                    },
                    PeakMeasurePV = this.GetMeasureValue<float>("mw_riso_peak_prim_pe"),
                    Max = GW_RISO_MAX,
                    IsPrimary = true
                };
                // Voltage and Electricity are created in the base constructor, which finishes
                // before this body runs, so they are already set here. The same two objects are
                // shared by all three lists.
                Sk1List = new List<MeasuredValue>() { RIsoSk1, Voltage, Electricity };
                Sk2List = new List<MeasuredValue>() { RIsoSk2, Voltage, Electricity };
                Sk3List = new List<MeasuredValue>() { RIsoSk3, Voltage, Electricity };
            }

            #region implementation

            /// <summary>
            /// "RISO-1" o. "RISO-IN"
            /// </summary>
            public override string Name
            {
                get
                {
                    // During a PRCD test the name is the literal "RISO-IN" and is not translated;
                    // otherwise it is the translated "RISO-1". LongName and ShortName are built
                    // from Name, so the PRCD state at the time of OnPreSetControlValues decides
                    // the display labels.
                    return Procedure.PRCDTest ? "RISO-IN" : Globals.Translator._("RISO-1");
                }
            }
            /// <summary>
            /// Each subclass reads its own threshold socket from RISOThreshold.Instance (RISO1,
            /// RISO2 and so on), but all of them return the same DefaultThreshold.
            /// </summary>
            public override STWriteSocket Threshold { get { return RISOThreshold.Instance.RISO1; } }
            public override STSocket DefaultThreshold { get { return RISOThreshold.Instance.DefaultThreshold; } }
            /// <summary>
            /// All five subclasses return 0x04, so this id does not tell them apart; the BitMask
            /// values differ.
            /// </summary>
            public override byte RecognitionId { get { return 0x04; } }

            protected override float ResistorValue
            {
                // The rule-set flags are tested in the order 701/702, 751, 544, so if more than
                // one is set, the first one wins. Example: rule set 751 with protection class 2
                // gives RISO1_gw_sk2_751. Under 751 or 544 a class-3 sequence matches no branch
                // and the result stays 0.0f, as it also does when no rule-set flag is set.
                get
                {
                    float refvalue = 0.0f;
                    if ((Procedure.RuleSet701_702))
                    {
                        if (ProtectionClass1) refvalue = RISOThreshold.Instance.RISO1_gw_sk1_701;
                        else if (ProtectionClass2) refvalue = RISOThreshold.Instance.RISO1_gw_sk2_701;
                        else if (ProtectionClass3) refvalue = RISOThreshold.Instance.RISO1_gw_sk3_701;
                    }
                    else if (Procedure.RuleSet751)
                    {
                        if (ProtectionClass1)
                            refvalue = RISOThreshold.Instance.RISO1_gw_sk1_751;
                        else if (ProtectionClass2)
                            refvalue = RISOThreshold.Instance.RISO1_gw_sk2_751;
                    }
                    else if (Procedure.RuleSet544)
                    {
                        if (ProtectionClass1)
                            refvalue = RISOThreshold.Instance.RISO1_gw_sk1_544;
                        else if (ProtectionClass2)
                            refvalue = RISOThreshold.Instance.RISO1_gw_sk2_544;
                    }
                    return refvalue;
                }
            }

            protected override void OnPreSetControlValues()
            {
                // Selects the primary-to-PE measurement type. Under rule set 751 the CF flag is
                // also cleared. The base call comes last, so it works with these flags already set
                // when it reads ResistorValue and Pruefspannung.
                Procedure.RISOMeasureTypePrimaryToPE = true;
                if (RuleSet751) VDE751_CF = false;
                base.OnPreSetControlValues();
            }

            public override string TestType
            {
                get
                {
                    // The PRCD check comes before the sequence check, so it answers even without a
                    // sequence. With no sequence otherwise, or a class that is none of SK1 to SK3,
                    // the result is "?".
                    if (PRCDTest) return Globals.Translator._("RISO-IN");
                    if (Sequence == null) return "?";
                    if (Sequence.ProtectionClass.IsSK1) return Globals.Translator._("LN-PE");
                    if (Sequence.ProtectionClass.IsSK2) return Globals.Translator._("LN-Körper");
                    if (Sequence.ProtectionClass.IsSK3) return Globals.Translator._("Eing.-Körper");
                    return "?";
                }
            }
            public override string Descriptor
            {
                get
                {
                    // Maps rule set and protection class to a path label. The 0701/0702 family
                    // with SK3 gives the input-to-body label. SK1 under 0544, the 0701 family or
                    // 0751 gives LN-PE, and SK2 under the same sets gives LN-Körper. Any other
                    // pairing, such as 0751 with SK3, returns "#unknown#".
                    if ((Sequence.RuleSet.IsVDE_0701_0702 || Sequence.RuleSet.IsVDE_0701 ||
                        Sequence.RuleSet.IsVDE_0702) && Sequence.ProtectionClass.IsSK3)
                        return Globals.Translator._("Isolationstest\\Eing.-Körper");
                    else if((Sequence.RuleSet.IsVDE_0544 && Sequence.ProtectionClass.IsSK1) ||
                        ((Sequence.RuleSet.IsVDE_0701_0702 || Sequence.RuleSet.IsVDE_0701 ||
                        Sequence.RuleSet.IsVDE_0702) && Sequence.ProtectionClass.IsSK1) ||
                        (Sequence.RuleSet.IsVDE_0751 && Sequence.ProtectionClass.IsSK1))
                        return Globals.Translator._("Isolationstest\\LN-PE");
                    else if ((Sequence.RuleSet.IsVDE_0544 && Sequence.ProtectionClass.IsSK2) ||
                        ((Sequence.RuleSet.IsVDE_0701_0702 || Sequence.RuleSet.IsVDE_0701 ||
                        Sequence.RuleSet.IsVDE_0702) && Sequence.ProtectionClass.IsSK2) ||
                        (Sequence.RuleSet.IsVDE_0751 && Sequence.ProtectionClass.IsSK2))
                        return Globals.Translator._("Isolationstest\\LN-Körper");
                    else
                        return "#unknown#";
                }
            }
            /// <summary>
            /// Enables the first condition of the base AllowPassThrough for this procedure; the
            /// base default is false.
            /// </summary>
            public override bool RIsoAllowPassThrough
            {
                get
                {
                    return true;
                }
            }
            /// <summary>
            /// A re-run needs the system setting and is refused for SK1 sequences, so only SK2 and
            /// SK3 can re-run.
            /// </summary>
            public override bool AllowTestReRun
            {
                get
                {
                    // sk1 never
                    return SystemData.Active.ReRunTest && !Sequence.ProtectionClass.IsSK1;
                }
            }
            /// <summary>
            /// 16 is bit 4. Each subclass returns a different single bit (4, 30, 31, 48 and 51),
            /// while the other three masks are zero in all of them.
            /// </summary>
            public override UInt64 BitMask { get { return 16; } }
            public override ulong BitMask_2 { get { return 0x0; } }
            public override ulong BitMask_EV { get { return 0x0; } }
            public override ulong BitMask_Fehlertest { get { return 0x0; } }

            /// <summary>
            /// The base hook copies this into Threshold2, and it is shown through the
            /// "Pruefspannung" info value.
            /// </summary>
            public override float Pruefspannung
            {
                get
                {
                    return Procedure.RIso1Voltage;
                }
            }

            #endregion implementation
        }

        /// <summary>
        /// Secondary-to-PE variant with id 2. It uses the limit gw_riso_sek_pe, whose default is
        /// 0.25, and the peak mw_riso_peak_sek_pe.
        /// </summary>
        public class RISO_2 : RISOProcedure
        {
            /// <summary>
            /// Replaced by every newly constructed RISO_2, like the Instance of the other
            /// subclasses.
            /// </summary>
            public static RISO_2 Instance { get; set; }

            public RISO_2()
                : base(2)
            {
                Instance = this;

                // Same display pattern as RISO_1, but bound to the secondary-to-PE limit and peak.
                RIsoSk1 = new MeasuredValue(this.LongName, MeasuredValue.MegaOhm)
                {
                    FormatString = "##0.0#",
                    CurrentMeasurePV = this.GetMeasureValue<float>("mw_riso"),
                    Thresholds =
                    {
                        new ProcedureThreshold(this.GetMeasureValue<float>("gw_riso_sek_pe"), false)
                    },
                    PeakMeasurePV = this.GetMeasureValue<float>("mw_riso_peak_sek_pe"),
                    Max = GW_RISO_MAX,
                    IsPrimary = true
                };
                RIsoSk2 = new MeasuredValue(this.LongName, MeasuredValue.MegaOhm)
                {
                    FormatString = "##0.0#",
                    CurrentMeasurePV = this.GetMeasureValue<float>("mw_riso"),
                    Thresholds =
                    {
                        new ProcedureThreshold(this.GetMeasureValue<float>("gw_riso_sek_pe"), false)
                    },
                    PeakMeasurePV = this.GetMeasureValue<float>("mw_riso_peak_sek_pe"),
                    Max = GW_RISO_MAX,
                    IsPrimary = true
                };
                RIsoSk3 = new MeasuredValue(this.LongName, MeasuredValue.MegaOhm)
                {
                    FormatString = "##0.0#",
                    CurrentMeasurePV = this.GetMeasureValue<float>("mw_riso"),
                    Thresholds =
                    {
                        new ProcedureThreshold(this.GetMeasureValue<float>("gw_riso_sek_pe"), false)
                    },
                    PeakMeasurePV = this.GetMeasureValue<float>("mw_riso_peak_sek_pe"),
                    Max = GW_RISO_MAX,
                    IsPrimary = true
                };
                // Relies on the base constructor having already built Voltage and Electricity.
                Sk1List = new List<MeasuredValue>() { RIsoSk1, Voltage, Electricity };
                Sk2List = new List<MeasuredValue>() { RIsoSk2, Voltage, Electricity };
                Sk3List = new List<MeasuredValue>() { RIsoSk3, Voltage, Electricity };
            }

            #region implementation

            public override string Name
            {
                get
                {
                    // Unlike RISO_1, this name has no PRCD variant.
                    return Globals.Translator._("RISO-2");
                }
            }
            public override STWriteSocket Threshold { get { return RISOThreshold.Instance.RISO2; } }
            public override STSocket DefaultThreshold { get { return RISOThreshold.Instance.DefaultThreshold; } }
            public override byte RecognitionId { get { return 0x04; } }

            protected override float ResistorValue
            {
                // Uses the same rule-set order as RISO_1 but reads the RISO2_* limits. For
                // example, rule set 701/702 with class 3 gives RISO2_gw_sk3_701, while 544 with
                // class 3 leaves 0.0f.
                get
                {
                    float refvalue = 0.0f;
                    if ((Procedure.RuleSet701_702))
                    {
                        if (ProtectionClass1) refvalue = RISOThreshold.Instance.RISO2_gw_sk1_701;
                        else if (ProtectionClass2) refvalue = RISOThreshold.Instance.RISO2_gw_sk2_701;
                        else if (ProtectionClass3) refvalue = RISOThreshold.Instance.RISO2_gw_sk3_701;
                    }
                    else if (Procedure.RuleSet751)
                    {
                        if (ProtectionClass1)
                            refvalue = RISOThreshold.Instance.RISO2_gw_sk1_751;
                        else if (ProtectionClass2)
                            refvalue = RISOThreshold.Instance.RISO2_gw_sk2_751;
                    }
                    else if (Procedure.RuleSet544)
                    {
                        if (ProtectionClass1)
                            refvalue = RISOThreshold.Instance.RISO2_gw_sk1_544;
                        else if (ProtectionClass2)
                            refvalue = RISOThreshold.Instance.RISO2_gw_sk2_544;
                    }
                    return refvalue;
                }
            }

            protected override void OnPreSetControlValues()
            {
                // Selects the secondary-to-PE measurement type and clears CF under rule set 751
                // before the base hook runs.
                Procedure.RISOMeasureTypeSecondaryToPE = true;
                if (RuleSet751) VDE751_CF = false;
                base.OnPreSetControlValues();
            }

            public override string TestType
            {
                get
                {
                    // There is no PRCD check here, so a PRCD run still gets a label based on the
                    // protection class.
                    if (Sequence == null) return "?";
                    if (Sequence.ProtectionClass.IsSK1) return Globals.Translator._("Sek.-PE");
                    if (Sequence.ProtectionClass.IsSK2) return Globals.Translator._("Sek.-Körper");
                    if (Sequence.ProtectionClass.IsSK3) return Globals.Translator._("Ausg.-Körper");
                    return "?";
                }
            }
            public override string Descriptor
            {
                get
                {
                    // Same structure as the RISO_1 descriptor but with secondary labels. The
                    // "#unknown#" fallback here is passed through the translator.
                    if ((Sequence.RuleSet.IsVDE_0701_0702 || Sequence.RuleSet.IsVDE_0701 ||
                        Sequence.RuleSet.IsVDE_0702) && Sequence.ProtectionClass.IsSK3)
                        return Globals.Translator._("Isolationstest\\Ausg.-Körper");
                    else if ((Sequence.RuleSet.IsVDE_0544 && Sequence.ProtectionClass.IsSK1) ||
                        ((Sequence.RuleSet.IsVDE_0701_0702 || Sequence.RuleSet.IsVDE_0701 ||
                        Sequence.RuleSet.IsVDE_0702) && Sequence.ProtectionClass.IsSK1) ||
                        (Sequence.RuleSet.IsVDE_0751 && Sequence.ProtectionClass.IsSK1))
                        return Globals.Translator._("Isolationstest\\Sek.-PE");
                    else if ((Sequence.RuleSet.IsVDE_0544 && Sequence.ProtectionClass.IsSK2) ||
                        ((Sequence.RuleSet.IsVDE_0701_0702 || Sequence.RuleSet.IsVDE_0701 ||
                        Sequence.RuleSet.IsVDE_0702) && Sequence.ProtectionClass.IsSK2) ||
                        (Sequence.RuleSet.IsVDE_0751 && Sequence.ProtectionClass.IsSK2))
                        return Globals.Translator._("Isolationstest\\Sek.-Körper");
                    else
                        return Globals.Translator._("#unknown#");
                }
            }

            public override bool AllowTestReRun
            {
                get
                {
                    // Re-runs depend only on the system setting, for every protection class.
                    return SystemData.Active.ReRunTest; // all sk
                }
            }
            /// <summary>
            /// 0x40000000 is bit 30.
            /// </summary>
            public override UInt64 BitMask { get { return 0x40000000; } }
            public override ulong BitMask_2 { get { return 0x0; } }
            public override ulong BitMask_EV { get { return 0x0; } }
            public override ulong BitMask_Fehlertest { get { return 0x0; } }

            public override float Pruefspannung
            {
                get
                {
                    // Shares RIso2Voltage with RISO_Out.
                    return Procedure.RIso2Voltage;
                }
            }

            #endregion implementation
        }

        /// <summary>
        /// Primary-to-secondary variant with id 3. It uses the limit gw_riso_prim_sek, whose
        /// default is 2.0, and the peak mw_riso_peak_prim_sek.
        /// </summary>
        public class RISO_3 : RISOProcedure
        {
            public static RISO_3 Instance { get; set; }

            public RISO_3()
                : base(3)
            {
                Instance = this;

                // Same display pattern, bound to the primary-to-secondary limit and peak.
                RIsoSk1 = new MeasuredValue(this.LongName, MeasuredValue.MegaOhm)
                {
                    FormatString = "##0.0#",
                    CurrentMeasurePV = this.GetMeasureValue<float>("mw_riso"),
                    Thresholds =
                    {
                        new ProcedureThreshold(this.GetMeasureValue<float>("gw_riso_prim_sek"), false)
                    },
                    PeakMeasurePV = this.GetMeasureValue<float>("mw_riso_peak_prim_sek"),
                    Max = GW_RISO_MAX,
                    IsPrimary = true
                };
                RIsoSk2 = new MeasuredValue(this.LongName, MeasuredValue.MegaOhm)
                {
                    FormatString = "##0.0#",
                    CurrentMeasurePV = this.GetMeasureValue<float>("mw_riso"),
                    Thresholds =
                    {
                        new ProcedureThreshold(this.GetMeasureValue<float>("gw_riso_prim_sek"), false)
                    },
                    PeakMeasurePV = this.GetMeasureValue<float>("mw_riso_peak_prim_sek"),
                    Max = GW_RISO_MAX,
                    IsPrimary = true
                };
                RIsoSk3 = new MeasuredValue(this.LongName, MeasuredValue.MegaOhm)
                {
                    FormatString = "##0.0#",
                    CurrentMeasurePV = this.GetMeasureValue<float>("mw_riso"),
                    Thresholds =
                    {
                        new ProcedureThreshold(this.GetMeasureValue<float>("gw_riso_prim_sek"), false)
                    },
                    PeakMeasurePV = this.GetMeasureValue<float>("mw_riso_peak_prim_sek"),
                    Max = GW_RISO_MAX,
                    IsPrimary = true
                };
                // The shared voltage and current displays come from the base constructor.
                Sk1List = new List<MeasuredValue>() { RIsoSk1, Voltage, Electricity };
                Sk2List = new List<MeasuredValue>() { RIsoSk2, Voltage, Electricity };
                Sk3List = new List<MeasuredValue>() { RIsoSk3, Voltage, Electricity };
            }

            #region implementation

            public override string Name
            {
                get
                {
                    return Globals.Translator._("RISO-3");
                }
            }
            public override STWriteSocket Threshold { get { return RISOThreshold.Instance.RISO3; } }
            public override STSocket DefaultThreshold { get { return RISOThreshold.Instance.DefaultThreshold; } }
            public override byte RecognitionId { get { return 0x04; } }

            protected override float ResistorValue
            {
                // Under rule set 751 the limit also depends on the applied-part flags, tested in
                // the order B, BF, CF. For example, class 1 with BF set and B clear gives
                // RISO3_gw_sk1_751_bf. If none of the three flags is set, or the class is 3, the
                // value stays 0.0f. The 701/702 and 544 branches follow RISO_1, using the RISO3_*
                // limits.
                get
                {
                    float refvalue = 0.0f;
                    if ((Procedure.RuleSet701_702))
                    {
                        if (ProtectionClass1) refvalue = RISOThreshold.Instance.RISO3_gw_sk1_701;
                        else if (ProtectionClass2) refvalue = RISOThreshold.Instance.RISO3_gw_sk2_701;
                        else if (ProtectionClass3) refvalue = RISOThreshold.Instance.RISO3_gw_sk3_701;
                    }
                    else if (Procedure.RuleSet751)
                    {
                        if (ProtectionClass1)
                        {
                            if (VDE751_B)
                                refvalue = RISOThreshold.Instance.RISO3_gw_sk1_751_b;
                            else if (VDE751_BF)
                                refvalue = RISOThreshold.Instance.RISO3_gw_sk1_751_bf;
                            else if (VDE751_CF)
                                refvalue = RISOThreshold.Instance.RISO3_gw_sk1_751_cf;
                        }
                        else if (ProtectionClass2)
                        {
                            if (VDE751_B)
                                refvalue = RISOThreshold.Instance.RISO3_gw_sk2_751_b;
                            else if (VDE751_BF)
                                refvalue = RISOThreshold.Instance.RISO3_gw_sk2_751_bf;
                            else if (VDE751_CF)
                                refvalue = RISOThreshold.Instance.RISO3_gw_sk2_751_cf;
                        }
                    }
                    else if (Procedure.RuleSet544)
                    {
                        if (ProtectionClass1)
                            refvalue = RISOThreshold.Instance.RISO3_gw_sk1_544;
                        else if (ProtectionClass2)
                            refvalue = RISOThreshold.Instance.RISO3_gw_sk2_544;
                    }
                    return refvalue;
                }
            }

            protected override void OnPreSetControlValues()
            {
                // Selects the primary-to-secondary measurement type. Unlike the other four
                // subclasses, this hook leaves VDE751_CF untouched, so a CF setting made elsewhere
                // still reaches the 751 branch of ResistorValue.
                Procedure.RISOMeasureTypePrimaryToSecondary = true;
                base.OnPreSetControlValues();
            }
            public override string TestType
            {
                get
                {
                    // SK1 and SK2 share the LN-Sek. label, and SK3 gets the input-to-output label.
                    if (Sequence == null) return "?";
                    if (Sequence.ProtectionClass.IsSK1) return Globals.Translator._("LN-Sek.");
                    if (Sequence.ProtectionClass.IsSK2) return Globals.Translator._("LN-Sek.");
                    if (Sequence.ProtectionClass.IsSK3) return Globals.Translator._("Eing.-Ausg.");
                    return "?";
                }
            }
            public override string Descriptor
            {
                get
                {
                    // The 0701 family with SK3 is tested first. After that, any protection class
                    // under 0544 or 0751, or SK1 or SK2 under the 0701 family, gives LN-Sek. Only
                    // the remaining combinations reach "#unknown#".
                    if ((Sequence.RuleSet.IsVDE_0701_0702 || Sequence.RuleSet.IsVDE_0701 ||
                        Sequence.RuleSet.IsVDE_0702) && Sequence.ProtectionClass.IsSK3)
                        return Globals.Translator._("Isolationstest\\Eing.-Ausg.");
                    else if ((Sequence.RuleSet.IsVDE_0544) ||
                        ((Sequence.RuleSet.IsVDE_0701_0702 || Sequence.RuleSet.IsVDE_0701 ||
                        Sequence.RuleSet.IsVDE_0702) && Sequence.ProtectionClass.IsSK1) ||
                        (Sequence.RuleSet.IsVDE_0751) ||
                        ((Sequence.RuleSet.IsVDE_0701_0702 || Sequence.RuleSet.IsVDE_0701 ||
                        Sequence.RuleSet.IsVDE_0702) && Sequence.ProtectionClass.IsSK2))
                        return Globals.Translator._("Isolationstest\\LN-Sek.");
                    else
                        return Globals.Translator._("#unknown#");
                }
            }
            public override bool AllowTestReRun
            {
                get
                {
                    // Depends only on the system setting, for every protection class.
                    return SystemData.Active.ReRunTest;
                }
            }
            /// <summary>
            /// 0x80000000 is bit 31.
            /// </summary>
            public override UInt64 BitMask { get { return 0x80000000; } }
            public override ulong BitMask_2 { get { return 0x0; } }
            public override ulong BitMask_EV { get { return 0x0; } }
            public override ulong BitMask_Fehlertest { get { return 0x0; } }

            public override float Pruefspannung
            {
                get
                {
                    // Shares RIso3Voltage with RISO_4.
                    return Procedure.RIso3Voltage;
                }
            }

            #endregion implementation
        }

        /// <summary>
        /// IEC-PE variant with id 4. It binds its displays to the same secondary-to-PE limit and
        /// peak values as RISO_2.
        /// </summary>
        public class RISO_Out : RISOProcedure
        {
            public static RISO_Out Instance { get; set; }

            public RISO_Out()
                : base(4)
            {
                Instance = this;

                // Configured exactly like the RISO_2 displays.
                RIsoSk1 = new MeasuredValue(this.LongName, MeasuredValue.MegaOhm)
                {
                    FormatString = "##0.0#",
                    CurrentMeasurePV = this.GetMeasureValue<float>("mw_riso"),
                    Thresholds =
                    {
                        new ProcedureThreshold(this.GetMeasureValue<float>("gw_riso_sek_pe"), false)
                    },
                    PeakMeasurePV = this.GetMeasureValue<float>("mw_riso_peak_sek_pe"),
                    Max = GW_RISO_MAX,
                    IsPrimary = true
                };
                RIsoSk2 = new MeasuredValue(this.LongName, MeasuredValue.MegaOhm)
                {
                    FormatString = "##0.0#",
                    CurrentMeasurePV = this.GetMeasureValue<float>("mw_riso"),
                    Thresholds =
                    {
                        new ProcedureThreshold(this.GetMeasureValue<float>("gw_riso_sek_pe"), false)
                    },
                    PeakMeasurePV = this.GetMeasureValue<float>("mw_riso_peak_sek_pe"),
                    Max = GW_RISO_MAX,
                    IsPrimary = true
                };
                RIsoSk3 = new MeasuredValue(this.LongName, MeasuredValue.MegaOhm)
                {
                    FormatString = "##0.0#",
                    CurrentMeasurePV = this.GetMeasureValue<float>("mw_riso"),
                    Thresholds =
                    {
                        new ProcedureThreshold(this.GetMeasureValue<float>("gw_riso_sek_pe"), false)
                    },
                    PeakMeasurePV = this.GetMeasureValue<float>("mw_riso_peak_sek_pe"),
                    Max = GW_RISO_MAX,
                    IsPrimary = true
                };
                // The shared voltage and current displays come from the base constructor.
                Sk1List = new List<MeasuredValue>() { RIsoSk1, Voltage, Electricity };
                Sk2List = new List<MeasuredValue>() { RIsoSk2, Voltage, Electricity };
                Sk3List = new List<MeasuredValue>() { RIsoSk3, Voltage, Electricity };
            }

            #region implementation

            public override string Name
            {
                get
                {
                    // Always the translated "RISO-OUT", with no PRCD variant in the name itself.
                    return Globals.Translator._("RISO-OUT");
                }
            }
            public override STWriteSocket Threshold { get { return RISOThreshold.Instance.RISOOUT; } }
            public override STSocket DefaultThreshold { get { return RISOThreshold.Instance.DefaultThreshold; } }
            public override byte RecognitionId { get { return 0x04; } }

            protected override float ResistorValue
            {
                // Returns RISO2_gw_sk1_701 whatever the rule set or protection class.
                get
                {
                    return RISOThreshold.Instance.RISO2_gw_sk1_701;
                }
            }

            protected override void OnPreSetControlValues()
            {
                // Selects the IEC-PE measurement type and clears CF under rule set 751 before the
                // base hook runs.
                Procedure.RISOMeasureTypeIECPE = true;
                if (RuleSet751) VDE751_CF = false;
                base.OnPreSetControlValues();
            }

            public override string TestType
            {
                get
                {
                    // During a PRCD test the label is "RISO-OUT"; otherwise it uses the same class
                    // labels as RISO_1.
                    if (PRCDTest) return Globals.Translator._("RISO-OUT");

                    if (Sequence == null) return "?";
                    if (Sequence.ProtectionClass.IsSK1) return Globals.Translator._("LN-PE");
                    if (Sequence.ProtectionClass.IsSK2) return Globals.Translator._("LN-Körper");
                    if (Sequence.ProtectionClass.IsSK3) return Globals.Translator._("Eing.-Körper");
                    return "?";
                }
            }
            public override string Descriptor
            {
                get
                {
                    // One fixed label, whatever the rule set or protection class.
                    return Globals.Translator._("Isolationstest\\Kaltger.-PE");
                }
            }
            /// <summary>
            /// Like RISO_1, this enables the first pass-through condition. AllowTestReRun is not
            /// overridden here.
            /// </summary>
            public override bool RIsoAllowPassThrough
            {
                get
                {
                    return true;
                }
            }
            /// <summary>
            /// 0x1000000000000 is bit 48.
            /// </summary>
            public override UInt64 BitMask { get { return 0x1000000000000; } }
            public override ulong BitMask_2 { get { return 0x0; } }
            public override ulong BitMask_EV { get { return 0x0; } }
            public override ulong BitMask_Fehlertest { get { return 0x0; } }

            public override float Pruefspannung
            {
                get
                {
                    // Uses the same voltage property as RISO_2.
                    return Procedure.RIso2Voltage;
                }
            }

            #endregion implementation
        }

        /// <summary>
        /// Touch measurement type with id 5. It uses the limit gw_riso_prim_sek and the peak
        /// mw_riso_peak_prim_bert.
        /// </summary>
        public class RISO_4 : RISOProcedure
        {
            public static RISO_4 Instance { get; set; }

            public RISO_4()
                : base(5)
            {
                Instance = this;

                // The peak is bound to mw_riso_peak_prim_bert, which the base constructor starts
                // at 0.0 rather than at GW_RISO_MAX like the other three peaks.
                RIsoSk1 = new MeasuredValue(this.LongName, MeasuredValue.MegaOhm)
                {
                    FormatString = "##0.0#",
                    CurrentMeasurePV = this.GetMeasureValue<float>("mw_riso"),
                    Thresholds =
                    {
                        new ProcedureThreshold(this.GetMeasureValue<float>("gw_riso_prim_sek"), false)
                    },
                    PeakMeasurePV = this.GetMeasureValue<float>("mw_riso_peak_prim_bert"),
                    Max = GW_RISO_MAX,
                    IsPrimary = true
                };
                RIsoSk2 = new MeasuredValue(this.LongName, MeasuredValue.MegaOhm)
                {
                    FormatString = "##0.0#",
                    CurrentMeasurePV = this.GetMeasureValue<float>("mw_riso"),
                    Thresholds =
                    {
                        new ProcedureThreshold(this.GetMeasureValue<float>("gw_riso_prim_sek"), false)
                    },
                    PeakMeasurePV = this.GetMeasureValue<float>("mw_riso_peak_prim_bert"),
                    Max = GW_RISO_MAX,
                    IsPrimary = true
                };
                RIsoSk3 = new MeasuredValue(this.LongName, MeasuredValue.MegaOhm)
                {
                    FormatString = "##0.0#",
                    CurrentMeasurePV = this.GetMeasureValue<float>("mw_riso"),
                    Thresholds =
                    {
                        new ProcedureThreshold(this.GetMeasureValue<float>("gw_riso_prim_sek"), false)
                    },
                    PeakMeasurePV = this.GetMeasureValue<float>("mw_riso_peak_prim_bert"),
                    Max = GW_RISO_MAX,
                    IsPrimary = true
                };
                Sk1List = new List<MeasuredValue>() { RIsoSk1, Voltage, Electricity };
                Sk2List = new List<MeasuredValue>() { RIsoSk2, Voltage, Electricity };
                Sk3List = new List<MeasuredValue>() { RIsoSk3, Voltage, Electricity };
            }

            #region implementation

            public override string Descriptor
            {
                get
                {
                    // One fixed label, whatever the rule set or protection class.
                    return Globals.Translator._("LN-berührbare\\Teile ohne PE");
                }
            }
            public override string Name
            {
                get
                {
                    return Globals.Translator._("RISO-4");
                }
            }
            public override STWriteSocket Threshold { get { return RISOThreshold.Instance.RISO4; } }
            public override STSocket DefaultThreshold { get { return RISOThreshold.Instance.DefaultThreshold; } }
            public override byte RecognitionId { get { return 0x04; } }

            protected override float ResistorValue
            {
                // Only protection class 1 gets a limit. Any other class, or no matching rule set,
                // leaves 0.0f; for example, 751 with class 2 gives 0.0f.
                get
                {
                    float refvalue = 0.0f;
                    if ((Procedure.RuleSet701_702))
                    {
                        if (ProtectionClass1) refvalue = RISOThreshold.Instance.RISO4_gw_sk1_701;
                    }
                    else if (Procedure.RuleSet751)
                    {
                        if (ProtectionClass1)
                            refvalue = RISOThreshold.Instance.RISO4_gw_sk1_751;
                    }
                    else if (Procedure.RuleSet544)
                    {
                        if (ProtectionClass1)
                            refvalue = RISOThreshold.Instance.RISO4_gw_sk1_544;
                    }
                    return refvalue;
                }
            }

            protected override void OnPreSetControlValues()
            {
                // Selects the touch measurement type and clears CF under rule set 751 before the
                // base hook runs.
                Procedure.RISOMeasureTypeTouch = true;
                if (RuleSet751) VDE751_CF = false;
                base.OnPreSetControlValues();
            }

            public override string TestType
            {
                get
                {
                    // One fixed label, whatever the protection class.
                    return Globals.Translator._("LN-berührb.Teile\\ohne PE oder LN-Teile\\ohne PE");
                }
            }
            public override bool AllowTestReRun
            {
                get
                {
                    // The opposite of RISO_1: a re-run is allowed only for SK1 sequences, and only
                    // when the system setting is on.
                    return SystemData.Active.ReRunTest && Sequence.ProtectionClass.IsSK1;
                }
            }
            /// <summary>
            /// 0x8000000000000 is bit 51.
            /// </summary>
            public override UInt64 BitMask { get { return 0x8000000000000; } }
            public override ulong BitMask_2 { get { return 0x0; } }
            public override ulong BitMask_EV { get { return 0x0; } }
            public override ulong BitMask_Fehlertest { get { return 0x0; } }


            public override float Pruefspannung
            {
                get
                {
                    // Shares RIso3Voltage with RISO_3.
                    return Procedure.RIso3Voltage;
                }
            }

            #endregion implementation
        }


        /// <summary>
        /// Voltage and Electricity are created once in the base constructor and shared by every
        /// list. The three resistance displays and the lists are assigned by the subclass
        /// constructor, so they stay null until that body runs.
        /// </summary>
        public MeasuredValue Voltage { get; set; }
        public MeasuredValue Electricity { get; set; }
        public MeasuredValue RIsoSk1 { get; set; }
        public MeasuredValue RIsoSk2 { get; set; }
        public MeasuredValue RIsoSk3 { get; set; }

        public List<MeasuredValue> Sk1List { get; set; }
        public List<MeasuredValue> Sk2List { get; set; }
        public List<MeasuredValue> Sk3List { get; set; }

        /// <summary>
        /// Builds the named value set that the GetMeasureValue lookups in this class use, so it has
        /// to complete before any subclass asks for a value by name. C# ordering guarantees this.
        /// </summary>
        public RISOProcedure(int id)
        {
            // The gw_riso_* entries become display thresholds, and mw_riso is the live reading.
            // The peaks for prim_pe, sek_pe and prim_sek start at GW_RISO_MAX (100), while
            // mw_riso_peak_prim_bert starts at 0.0. The resistance limits start at 1.0
            // (primary-PE), 0.25 (secondary-PE) and 2.0 (primary-secondary), and every other entry
            // starts at 0.0.
            this.MeasuredValues = new List<IProcedureValue>()
            {
                new ProcedureValue<float>(0.0f, "mw_uiso"),
                new ProcedureValue<float>(0.0f, "mw_iiso"),
                new ProcedureValue<float>(0.0f, "mw_riso"),
                new ProcedureValue<float>(GW_RISO_MAX, "mw_riso_peak_prim_pe"),
                new ProcedureValue<float>(GW_RISO_MAX, "mw_riso_peak_sek_pe"),
                new ProcedureValue<float>(GW_RISO_MAX, "mw_riso_peak_prim_sek"),

                new ProcedureValue<float>(0.0f, "gw_uiso_prim_pe"),
                new ProcedureValue<float>(1.0f, "gw_riso_prim_pe"),
                new ProcedureValue<float>(0.0f, "gw_uiso_sek_pe"),
                new ProcedureValue<float>(0.25f, "gw_riso_sek_pe"),
                new ProcedureValue<float>(0.0f, "gw_uiso_prim_sek"),
                new ProcedureValue<float>(2.0f, "gw_riso_prim_sek"),
                new ProcedureValue<float>(0.0f, "gw_schw_prim_schw"),
                new ProcedureValue<float>(0.0f, "gw_schw_prim_koerp"),
                new ProcedureValue<float>(0.0f, "gw_schw_schw_koerp"),
                new ProcedureValue<float>(0.0f, "mw_riso_peak_prim_bert"),
                new ProcedureValue<float>(0.0f, "mw_riso_reserve2"),
                new ProcedureValue<float>(0.0f, "mw_riso_reserve3"),
                new ProcedureValue<float>(0.0f, "mw_riso_reserve4")
            };

            // The format "##0" shows 499.6 as "500". This object goes into every class list, so
            // changing it affects all protection classes of every subclass.
            Voltage = new MeasuredValue("Prüfspannung", MeasuredValue.VoltDC)
            {
                FormatString = "##0",
                CurrentMeasurePV = this.GetMeasureValue<float>("mw_uiso"),
            };
            // The format "#0.000" shows 1.5 as "1.500". This object reads mw_iiso, the value that
            // OnMeasureValuesReceive clamps.
            Electricity = new MeasuredValue("Prüfstrom", MeasuredValue.MilliAmpere)
            {
                FormatString = "#0.000",
                CurrentMeasurePV = this.GetMeasureValue<float>("mw_iiso")
            };

            // Stays empty until OnPreSetControlValues assigns the list for the current protection
            // class.
            Items = new List<MeasuredValue>();
        }

        /// <summary>
        /// The default is false; RISO_1 and RISO_Out override it to true.
        /// </summary>
        public virtual bool RIsoAllowPassThrough
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Returns Threshold1, which OnPreSetControlValues sets from ResistorValue; before that
        /// hook runs, it holds whatever Threshold1 held earlier. The "Grenzwert" info value reads
        /// this property.
        /// </summary>
        public float Grenzwert
        {
            get
            {
                return Procedure.Threshold1;
            }
        }
        public override string ThresholdListName
        {
            get
            {
                return "RISO";
            }
        }
        public override ProcViewMode ViewMode { get { return ProcViewMode.FourColsMin; } }
        public override string RecognitionName { get { return "RIso"; } }

        public override string ThresholdCategory
        {
            get { return "RISO"; }
        }
        public override string HelpCategory { get { return "zeile_3_4"; } }
        public abstract string TestType { get; }
        public abstract string Descriptor { get; }
        /// <summary>
        /// Example: Name "RISO-2" and test type "Sek.-PE" give "RISO-2 Sek.-PE". Without a sequence
        /// the RISO_2 test type is "?", so the result ends in " ?".
        /// </summary>
        public string LongName { get { return Name + " " + TestType; } }
        /// <summary>
        /// When no test time is configured, the time falls back to 5; the result is cast to ushort.
        /// </summary>
        public override ushort AutotestTime { get { return (ushort)(Sequence.Device.ActiveThresholdList.GW_Testzeit_riso ?? 5); } }

        /// <summary>
        /// Each subclass chooses its limit from the rule set and protection class, and returns 0.0f
        /// when no branch matches.
        /// </summary>
        protected abstract float ResistorValue { get; }

        public abstract float Pruefspannung { get; }

        /// <summary>
        /// Runs in this order: relabel the displays, rebuild the info rows, choose the display
        /// list, then copy the limit and voltage. Subclass hooks set their flags before calling
        /// this one.
        /// </summary>
        protected override void OnPreSetControlValues()
        {
            // The names are reassigned here because LongName depends on the PRCD flag and the
            // sequence, which may differ from when the constructor ran.
            RIsoSk1.Name = LongName;
            RIsoSk2.Name = LongName;
            RIsoSk3.Name = LongName;
            RIsoSk1.ShortName = Name;
            RIsoSk2.ShortName = Name;
            RIsoSk3.ShortName = Name;

            // Cleared first so that repeated calls do not add duplicate info rows.
            InfoValues.Clear();
            // The third argument of each row names a property of this class (TestType, Grenzwert,
            // Pruefspannung). The label of the first row switches with the PRCD flag.
            InfoValues.Add(new InfoValue(this, Procedure.PRCDTest ? "Prüfung" : "Isolationstest", "TestType", null));
            InfoValues.Add(new InfoValue(this, "Grenzwert " + Name, "Grenzwert", "#,##0.0# MΩ"));
            InfoValues.Add(new InfoValue(this, "Prüfspannung", "Pruefspannung", "0.## V"));

            // Class id 1, 2 or 3 picks the matching list, and any other id throws
            // NotImplementedException. Example: an SK2 sequence shows RIsoSk2 together with the
            // voltage and current displays.
            switch ((int)Sequence.ProtectionClass.Id)
            {
                case 1:
                    Items = Sk1List;
                    break;
                case 2:
                    Items = Sk2List;
                    break;
                case 3:
                    Items = Sk3List;
                    break;
                default:
                    throw new NotImplementedException("ProtectionClass Measure");
            }

            // Set after the subclass hook has adjusted flags such as VDE751_CF, so the limit
            // reflects them; Grenzwert then returns this value.
            Threshold1 = ResistorValue;
            Threshold2 = Pruefspannung;
        }

        public override bool AllowPassThrough
        {
            get
            {
                // Example: RISO_1 on SK1, with no "Kabel" procedure, a test step other than 0 (or
                // no test procedure) and not a distribution board, gives true. A procedure that
                // leaves RIsoAllowPassThrough false can still get true through the final
                // condition.
                Boolean value = this.RIsoAllowPassThrough;
                value = value && Sequence.ProtectionClass.IsSK1;
                // SingleOrDefault throws InvalidOperationException if more than one procedure is
                // named "Kabel". With exactly one such procedure, pass-through is refused.
                value = value && Sequence.Procedures.SingleOrDefault(p => p.RecognitionName == "Kabel") == null;
                // If a test procedure exists, step 0 refuses pass-through; if there is none, this
                // condition holds.
                value = value && (TestProcedure == null || TestProcedure.Step != 0);
                value = value && !IsDistributionBoard;
                // The OR lets Maev1 modes 2 and 3 enable pass-through for any subclass, whatever
                // the earlier conditions gave, unless the debug automatic-test flag is on.
                value = value || (Procedure.current != null && (Procedure.current.isMaev1Mode2() || Procedure.current.isMaev1Mode3()) && !Telveren.Gui.Forms.TelverenForm.DEBUG_AUTOMATIC_TEST_MODE);
                return value;
            }
        }

        public override void OnMeasureValuesReceive(ProcedureReceiver.ValuesReceivedEventArgs e)
        {
            try
            {
                // A current of 1000 or more, or a resistance below -1, is treated as a defective
                // reading. Example: mw_riso = -3.0 is logged, then mw_iiso is set to 1000 and
                // mw_riso to 0. A resistance of exactly -1.0 passes unchanged.
                if (this.GetMeasureValue<float>("mw_iiso").Value >= 1000.0f || this.GetMeasureValue<float>("mw_riso").Value < -1.0f)
                {
                    // Under simulation the out-of-range values are neither logged nor changed.
                    if (!Globals.SimulateCe)
                    {
                        Globals.Logger.Debug(Globals.Translator._("Werte defekt!") + 
                            "mw_iiso: " + this.GetMeasureValue<float>("mw_iiso").Value + 
                            "mw_riso: " + this.GetMeasureValue<float>("mw_riso").Value);
                        this.GetMeasureValue<float>("mw_iiso").Value = 1000.0f;
                        this.GetMeasureValue<float>("mw_riso").Value = 0.0f;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the check is logged and not rethrown, so the caller never
                // sees it.
                Globals.Logger.LogException(ex);
            }
        }
    }
}

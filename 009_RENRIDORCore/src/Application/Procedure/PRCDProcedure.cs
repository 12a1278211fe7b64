/*
 * Defines a PRCD test procedure that registers named procedure values, binds display items to
 * them, and merges readings across repeated runs. The constructor creates float and uint procedure
 * values and wraps them in MeasuredValue items. Those items read their value and their measure and
 * display states from bits of "rcd_status", and are grouped into candidate lists. Before control
 * values are sent, OnPreSetControlValues picks a list from Sequence.Device.PrcdProcedure.Id or the
 * EV mode and computes Threshold1 to Threshold5. Start snapshots or clears the public mw_* fields
 * and increments "count", and MixMax folds that snapshot into the current readings once more than
 * one run has happened. OnControlValuesReceive turns device flags into operator prompts, and
 * OnStop keeps the last control "rcd_status".
 */
#region

using System;
using System.Collections.Generic;
using Telveren;
using Telveren.Core.Base;
using Telveren.Core.Data;
using RENRIDOR.Core.Application.GaugeMessage;
using RENRIDOR.Core.Application.Remote;
using static RENRIDOR.Core.Application.Remote.RemoteProtocol;
using RENRIDOR.Core.Data;
using RENRIDOR.Core.Fb.Interface;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.Admin;

#endregion

namespace RENRIDOR.Core.Application.Procedure
{
    public class PRCDProcedure : Application.Procedure.Procedure
    {
        #region Statics

        /// <summary>
        /// Assigned in the constructor, so it always refers to the most recently constructed
        /// PRCDProcedure; ThresholdCategory reads its Name through this property.
        /// </summary>
        public static PRCDProcedure Instance { get; set; }

        #endregion

        #region Constants

        #region Grenzwerte

        /// <summary>
        /// Fixed limit values: trip current 30, trip times 300, 40 and 300, and contact voltage 25,
        /// with four reserve entries at 0; the limits actually applied come from PRCDThreshold in
        /// OnPreSetControlValues.
        /// </summary>
        public const float GW_RCD_IAUSL = 30f;
        public const float GW_RCD_TAUSL_1I = 300f;
        public const float GW_RCD_TAUSL_5I = 40f;
        public const float GW_RCD_TAUSL_2I = 300f;
        public const float GW_RCD_U_BER = 25f;
        public const float GW_RCD_RESERVE1 = 0f;
        public const float GW_RCD_RESERVE2 = 0f;
        public const float GW_RCD_RESERVE3 = 0f;
        public const float GW_RCD_RESERVE4 = 0f;

        #endregion

        #endregion

        #region Properties

        #region MeasuredValues

        #region MeasuredValues

        /// <summary>
        /// Display items built once in the constructor; each binds to a named procedure value and
        /// to bits of "rcd_status", and is then placed into one or more of the lists below.
        /// </summary>
        private MeasuredValue Electricity1Pos { get; set; }
        private MeasuredValue Electricity1Neg { get; set; }
        private MeasuredValue TimeHalfPos { get; set; }
        private MeasuredValue Time1Pos { get; set; }
        private MeasuredValue Time5Pos { get; set; }
        private MeasuredValue VoltageContact { get; set; }
        private MeasuredValue Button { get; set; }
        private MeasuredValue DisconnectedL { get; set; }
        private MeasuredValue DisconnectedN { get; set; }
        private MeasuredValue DisconnectedPE { get; set; }
        private MeasuredValue ConductingPE { get; set; }
        private MeasuredValue Probe { get; set; }
        private MeasuredValue Completed { get; set; }
        private MeasuredValue Executions { get; set; }

        /// <summary>
        /// Candidate item sets; OnPreSetControlValues assigns one of them to Items, so the same
        /// MeasuredValue instances are shared between lists.
        /// </summary>
        private List<MeasuredValue> WithoutConductor { get; set; }
        private List<MeasuredValue> WithoutPE { get; set; }
        private List<MeasuredValue> WithConductingPE { get; set; }
        private List<MeasuredValue> WithDisconnectedPEAndProbe { get; set; }
        private List<MeasuredValue> WithEV { get; set; }

        #endregion

        #region VirtualMeasuredValues

        /// <summary>
        /// Snapshot of the previous run's readings: Start fills these from the procedure values on
        /// a super-soft reset and clears them to 0 otherwise, and MixMax merges them back into the
        /// current readings.
        /// </summary>
        public float mw_irms = 0f;
        public float mw_iausl_1I_pos = 0f;
        public float mw_iausl_1I_neg = 0f;
        public float mw_tausl_1I_pos = 0f;
        public float mw_tausl_1I_neg = 0f;
        public float mw_tausl_5I_pos = 0f;
        public float mw_tausl_5I_neg = 0f;
        public float mw_tausl_1_2I_pos = 0f;
        public float mw_tausl_1_2I_neg = 0f;
        public float mw_ul_n = 0f;
        public float mw_ul_pe = 0f;
        public float mw_un_pe = 0f;
        public float mw_uber = 0f;

        #endregion

        #region InfoValues

        /// <summary>
        /// Kept in a field rather than only added to InfoValues, so OnPreSetControlValues can
        /// retarget its Property and Title between the Ix5 and Ix2 limits.
        /// </summary>
        private InfoValue Time2Threshold { get; set; }

        #endregion

        #endregion

        #region Threshold

        /// <summary>
        /// Both threshold sockets come from the PRCDThreshold singleton, so this procedure holds no
        /// threshold storage of its own.
        /// </summary>
        public override STWriteSocket Threshold => PRCDThreshold.Instance.PRCD;
        public override STSocket DefaultThreshold => PRCDThreshold.Instance.DefaultThreshold;

        #endregion

        #region Control

        public override byte RecognitionId => 0x12;
        public override string Name => "PRCD";
        public string TestType => "PRCD";
        /// <summary>
        /// Reflects Threshold1 as set by OnPreSetControlValues, including any pulsed-type
        /// multiplier; it reads 0 or a stale value until that method has run.
        /// </summary>
        public float GrenzwertAusloeseStrom => Threshold1;
        public float GrenzwertAusloesezeit1 => PRCDThreshold.Instance.RCD_gw_tausl_1I;
        /// <summary>
        /// Half the Ix1 limit, used as the Ix2 limit in 300 mA mode; for example, an Ix1 limit of
        /// 300 gives 150.
        /// </summary>
        public float GrenzwertAusloesezeit2 => PRCDThreshold.Instance.RCD_gw_tausl_1I / 2;

        public float GrenzwertAusloesezeit5 => PRCDThreshold.Instance.RCD_gw_tausl_5I;

        /// <summary>
        /// Mirrors Threshold5, which OnPreSetControlValues copies unchanged from RCD_gw_u_ber.
        /// </summary>
        public float GrenzwertBeruehrungsSpannung => Threshold5;
        public override string RecognitionName => "RCD";

        /// <summary>
        /// Uses the static Instance rather than this object, so with several instances the
        /// last-constructed one supplies the name.
        /// </summary>
        public override string ThresholdCategory => Instance.Name;

        public override string HelpCategory => "zeile_3_14";

        /// <summary>
        /// The result combines one procedure bit with the current-rating bits. For example, Id 9
        /// with only the 30 mA flag set gives 0x10000000000 | 0x200000000000 = 0x210000000000.
        /// </summary>
        public override ulong BitMask
        {
            get
            {
                ulong lResult = 0;

                // Ids 3 to 12 each set one bit, from bit 34 for Id 3 up to bit 43 for Id 12; any
                // other Id throws, just as in OnPreSetControlValues. PrcdProcedure must be
                // non-null here.
                switch (Sequence.Device.PrcdProcedure.Id)
                {
                    case 3:
                        lResult |= 0x400000000UL;
                        break;
                    case 4:
                        lResult |= 0x800000000UL;
                        break;
                    case 5:
                        lResult |= 0x1000000000UL;
                        break;
                    case 6:
                        lResult |= 0x2000000000UL;
                        break;
                    case 7:
                        lResult |= 0x4000000000UL;
                        break;
                    case 8:
                        lResult |= 0x8000000000UL;
                        break;
                    case 9:
                        lResult |= 0x10000000000UL;
                        break;
                    case 10:
                        lResult |= 0x20000000000UL;
                        break;
                    case 11:
                        lResult |= 0x40000000000UL;
                        break;
                    case 12:
                        lResult |= 0x80000000000UL;
                        break;

                    default:
                        throw new Exception("Unknonw Type");
                }

                // Bits 44 to 47 are ORed in independently, so if several current flags are true,
                // several bits are set, unlike OnPreSetControlValues, which uses only the first
                // true flag.
                lResult |= (UInt64)(Procedure.IsPRCDCurrent10mA ? 0x100000000000L : 0L);
                lResult |= (UInt64)(Procedure.IsPRCDCurrent30mA ? 0x200000000000L : 0L);
                lResult |= (UInt64)(Procedure.IsPRCDCurrent100mA ? 0x400000000000L : 0L);
                lResult |= (UInt64)(Procedure.IsPRCDCurrent300mA ? 0x800000000000L : 0L);

                return lResult;
            }
        }

        /// <summary>
        /// This procedure contributes nothing to the secondary, EV or fault-test masks.
        /// </summary>
        public override ulong BitMask_2 => 0;
        public override ulong BitMask_EV => 0;
        public override ulong BitMask_Fehlertest => 0;
        /// <summary>
        /// Falls back to 5 when the active threshold list has no PRCD test time; the value is
        /// truncated to ushort.
        /// </summary>
        public override ushort AutotestTime => (ushort) (Sequence.Device.ActiveThresholdList.GW_Testzeit_prcd ?? 5);
        public override ProcViewMode ViewMode => ProcViewMode.ThreeCols;

        public override bool IsGridActivated => true;


        public override bool AllowTestReRun => true;
        public override bool IsPRCD => true;

        #endregion

        #endregion

        #region MyRegion

        /// <summary>
        /// Backing store for LastStateRCDStatus, written by OnStop.
        /// </summary>
        private uint _lastStateRCDStatus = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// Sets Instance first, then builds the procedure values; every GetMeasureValue lookup
        /// below depends on the names registered in MeasuredValues.
        /// </summary>
        public PRCDProcedure()
        {
            Instance = this;

            // The mw_* names match the snapshot fields, and the gw_* names serve as thresholds for
            // the items. "rcd_status" carries the per-item measure and display bits, and "count"
            // is the run counter that Start increments and MixMax checks.
            MeasuredValues = new List<IProcedureValue>
            {
                new ProcedureValue<float>(0, "mw_irms"),
                new ProcedureValue<float>(0, "mw_iausl_1I_pos"),
                new ProcedureValue<float>(0, "mw_iausl_1I_neg"),
                new ProcedureValue<float>(0, "mw_tausl_1I_pos"),
                new ProcedureValue<float>(0, "mw_tausl_1I_neg"),
                new ProcedureValue<float>(0, "mw_tausl_5I_pos"),
                new ProcedureValue<float>(0, "mw_tausl_5I_neg"),
                new ProcedureValue<float>(0, "mw_tausl_1_2I_pos"),
                new ProcedureValue<float>(0, "mw_tausl_1_2I_neg"),
                new ProcedureValue<float>(0, "mw_ul_n"),
                new ProcedureValue<float>(0, "mw_ul_pe"),
                new ProcedureValue<float>(0, "mw_un_pe"),
                new ProcedureValue<float>(0, "mw_uber"),
                new ProcedureValue<float>(0, "gw_iausl_1I"),
                new ProcedureValue<float>(0, "gw_tausl_1I"),
                new ProcedureValue<float>(0, "gw_tausl_5I"),
                new ProcedureValue<float>(0, "gw_tausl_1_2I"),
                new ProcedureValue<float>(0, "gw_uber"),
                
                new ProcedureValue<uint>(0, "rcd_status"),
                new ProcedureValue<uint>(0, "rcd_status_3"),
                
                new ProcedureValue<float>(0, "count", true)
            };

            // For each numeric item, the MeasureState bit is the DisplayState bit shifted left by
            // 10. Here 0x40 << 10 = 0x10000, and the same holds for 0x80/0x20000, 0x1000/0x400000,
            // 0x100/0x40000, 0x400/0x100000 and 0x4000/0x1000000.
            Electricity1Pos = new MeasuredValue("Ausl.-Str. 0°", MeasuredValue.MilliAmpere)
            {
                FormatString = "###0.0",
                CurrentMeasurePV = GetMeasureValue<float>("mw_iausl_1I_pos"),
                Thresholds = {new ProcedureThreshold(GetMeasureValue<float>("gw_iausl_1I"))},
                IsPrimary = true,
                MeasureState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x10000)),
                DisplayState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x40)),
                IsFloat = true
            };
            Electricity1Neg = new MeasuredValue("Ausl.-Str. 180°", MeasuredValue.MilliAmpere)
            {
                FormatString = "###0.0",
                CurrentMeasurePV = GetMeasureValue<float>("mw_iausl_1I_neg"),
                Thresholds = {new ProcedureThreshold(GetMeasureValue<float>("gw_iausl_1I"))},
                IsPrimary = true,
                MeasureState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x20000)),
                DisplayState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x80)),
                IsFloat = true
            };
            // This item's threshold is constructed with two extra arguments, unlike the other
            // trip-time items, and it is the only one that MixMax merges with Math.Min instead of
            // Math.Max.
            TimeHalfPos = new MeasuredValue("Ausl.-Zeit Ix1/2", MeasuredValue.MilliSecond)
            {
                FormatString = "###0",
                CurrentMeasurePV = GetMeasureValue<float>("mw_tausl_1_2I_pos"),
                Thresholds = {new ProcedureThreshold(GetMeasureValue<float>("gw_tausl_1_2I"), false, true)},
                IsPrimary = true,
                MeasureState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x400000)),
                DisplayState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x1000)),
                IsFloat = true
            };

            Time1Pos = new MeasuredValue("Ausl.-Zeit Ix1", MeasuredValue.MilliSecond)
            {
                FormatString = "###0",
                CurrentMeasurePV = GetMeasureValue<float>("mw_tausl_1I_pos"),
                Thresholds = {new ProcedureThreshold(GetMeasureValue<float>("gw_tausl_1I"))},
                IsPrimary = true,
                MeasureState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x40000)),
                DisplayState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x100)),
                IsFloat = true
            };
            Time5Pos = new MeasuredValue("Ausl.-Zeit Ix5", MeasuredValue.MilliSecond)
            {
                FormatString = "###0",
                CurrentMeasurePV = GetMeasureValue<float>("mw_tausl_5I_pos"),
                Thresholds = {new ProcedureThreshold(GetMeasureValue<float>("gw_tausl_5I"))},
                IsPrimary = true,
                MeasureState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x100000)),
                DisplayState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x400)),
                IsFloat = true
            };
            VoltageContact = new MeasuredValue("Berührungsspg.", MeasuredValue.Volt)
            {
                FormatString = "###0.0",
                CurrentMeasurePV = GetMeasureValue<float>("mw_uber"),
                Thresholds = {new ProcedureThreshold(GetMeasureValue<float>("gw_uber"))},
                IsPrimary = true,
                MeasureState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x1000000)),
                DisplayState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x4000)),
                IsFloat = true
            };

            // The status items (button, L/N/PE separation, PE continuity, probe) take MeasureState
            // from the measured "rcd_status" bits 0x1 to 0x20, but take DisplayState from the
            // control value "rcd_status" with a third flag set.
            Button = new MeasuredValue("Auslösetaste.", MeasuredValue.None)
            {
                MeasureState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x1)),
                DisplayState =
                    new ProcedureBitState(GetControlValue<uint>("rcd_status"),
                        new ProcedureValue<uint>(0x400000), true),
                IsPrimary = true
            };
            DisconnectedL = new MeasuredValue("L-getrennt", MeasuredValue.None)
            {
                MeasureState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x2)),
                DisplayState =
                    new ProcedureBitState(GetControlValue<uint>("rcd_status"),
                        new ProcedureValue<uint>(0x800000), true),
                IsPrimary = true
            };
            DisconnectedN = new MeasuredValue("N-getrennt", MeasuredValue.None)
            {
                MeasureState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x4)),
                DisplayState =
                    new ProcedureBitState(GetControlValue<uint>("rcd_status"),
                        new ProcedureValue<uint>(0x1000000), true),
                IsPrimary = true
            };
            DisconnectedPE = new MeasuredValue("PE-getrennt", MeasuredValue.None)
            {
                MeasureState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x8)),
                DisplayState =
                    new ProcedureBitState(GetControlValue<uint>("rcd_status"),
                        new ProcedureValue<uint>(0x2000000), true),
                IsPrimary = true
            };
            ConductingPE = new MeasuredValue("PE-Durchgang", MeasuredValue.None)
            {
                MeasureState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x10)),
                DisplayState =
                    new ProcedureBitState(GetControlValue<uint>("rcd_status"),
                        new ProcedureValue<uint>(0x4000000), true),
                IsPrimary = true
            };
            Probe = new MeasuredValue("Prüfsonde", MeasuredValue.None)
            {
                MeasureState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x20)),
                DisplayState =
                    new ProcedureBitState(GetControlValue<uint>("rcd_status"),
                        new ProcedureValue<uint>(0x8000000), true),
                IsPrimary = true
            };
            // Tracks bit 0x8000 but is hidden; it is still included in every item list.
            Completed = new MeasuredValue("Test vollständig", MeasuredValue.None)
            {
                MeasureState = new ProcedureBitState(GetMeasureValue<uint>("rcd_status"),
                    new ProcedureValue<uint>(0x8000)),
                Show = false
            };
            // Displays the run counter maintained by Start.
            Executions = new MeasuredValue("Durchführung", MeasuredValue.None)
            {
                CurrentMeasurePV = GetMeasureValue<float>("count"),
                IsPrimary = true
            };

            // Each list begins with the same measured values. The lists for Ids 8, 9/10 and 11/12
            // progressively add the separation checks, then either PE continuity or PE separation
            // plus probe, and all of them end with Completed and Executions.
            WithoutConductor = new List<MeasuredValue>
            {
                Electricity1Pos,
                Electricity1Neg,
                VoltageContact,
                TimeHalfPos,
                Time1Pos,
                Time5Pos,
                Button,
                Completed,
                Executions
            };
            WithoutPE = new List<MeasuredValue>
            {
                Electricity1Pos,
                Electricity1Neg,
                VoltageContact,
                TimeHalfPos,
                Time1Pos,
                Time5Pos,
                Button,
                DisconnectedL,
                DisconnectedN,
                Completed,
                Executions
            };
            WithConductingPE = new List<MeasuredValue>
            {
                Electricity1Pos,
                Electricity1Neg,
                VoltageContact,
                TimeHalfPos,
                Time1Pos,
                Time5Pos,
                Button,
                DisconnectedL,
                DisconnectedN,
                ConductingPE,
                Completed,
                Executions
            };
            // Uses DisconnectedPE and Probe in place of ConductingPE; the two are never in the
            // same list.
            WithDisconnectedPEAndProbe = new List<MeasuredValue>
            {
                Electricity1Pos,
                Electricity1Neg,
                VoltageContact,
                TimeHalfPos,
                Time1Pos,
                Time5Pos,
                Button,
                DisconnectedL,
                DisconnectedN,
                DisconnectedPE,
                Probe,
                Completed,
                Executions
            };
            // EV mode reduces the display to the 0° trip current, contact voltage, the Ix5/Ix2
            // trip time, completion and the run count.
            WithEV = new List<MeasuredValue>
            {
                Electricity1Pos,
                VoltageContact,
                Time5Pos,
                Completed,
                Executions
            };
                
            // The third argument names a property of this class ("GrenzwertAusloesezeit5"); the
            // strings in the InfoValues below likewise match the property names declared above, so
            // renaming a property also requires updating its string.
            Time2Threshold = new InfoValue(this, "Grenzwert Auslösezeit Ix5", "GrenzwertAusloesezeit5", "0 ms");

            // TestType supplies the fixed label; its format argument is null because the value is
            // text.
            InfoValues.Add(new InfoValue(this, "Prüfung", "TestType", null));
            InfoValues.Add(new InfoValue(this, "Grenzwert Auslösestrom IΔN", "GrenzwertAusloeseStrom", "0.0## mA"));
            InfoValues.Add(new InfoValue(this, "Grenzwert Auslösezeit Ix1", "GrenzwertAusloesezeit1", "0 ms"));
            InfoValues.Add(Time2Threshold);
            InfoValues.Add(new InfoValue(this, "Grenzwert Berührungsspg.", "GrenzwertBeruehrungsSpannung", "0.0## V"));

            // Starts empty, so MixMax refreshes nothing until OnPreSetControlValues assigns a
            // list.
            Items = new List<MeasuredValue>();
        }

        #endregion
        
        /// <summary>
        /// Merges the snapshot taken by Start into the current readings, so a repeated test keeps
        /// its worst case. For example, a stored Ix1 time of 25 and a new reading of 30 leave 30.
        /// </summary>
        public override void MixMax()
        {
            // On the first run "count" is 1, so nothing is merged; merging starts on the second
            // run of a super-soft-reset sequence, when Start has raised "count" to 2.
            if (GetMeasureValue<float>("count").Value > 1.0f)
            {
                GetMeasureValue<float>("mw_irms").Value = Math.Max(mw_irms, GetMeasureValue<float>("mw_irms").Value);
                GetMeasureValue<float>("mw_iausl_1I_pos").Value = Math.Max(mw_iausl_1I_pos, GetMeasureValue<float>("mw_iausl_1I_pos").Value);
                GetMeasureValue<float>("mw_iausl_1I_neg").Value = Math.Max(mw_iausl_1I_neg, GetMeasureValue<float>("mw_iausl_1I_neg").Value);
                GetMeasureValue<float>("mw_tausl_1I_pos").Value = Math.Max(mw_tausl_1I_pos, GetMeasureValue<float>("mw_tausl_1I_pos").Value);
                GetMeasureValue<float>("mw_tausl_1I_neg").Value = Math.Max(mw_tausl_1I_neg, GetMeasureValue<float>("mw_tausl_1I_neg").Value);
                GetMeasureValue<float>("mw_tausl_5I_pos").Value = Math.Max(mw_tausl_5I_pos, GetMeasureValue<float>("mw_tausl_5I_pos").Value);
                GetMeasureValue<float>("mw_tausl_5I_neg").Value = Math.Max(mw_tausl_5I_neg, GetMeasureValue<float>("mw_tausl_5I_neg").Value);
                // The half-current trip times keep the smaller value instead of the larger.
                GetMeasureValue<float>("mw_tausl_1_2I_pos").Value = Math.Min(mw_tausl_1_2I_pos, GetMeasureValue<float>("mw_tausl_1_2I_pos").Value);
                GetMeasureValue<float>("mw_tausl_1_2I_neg").Value = Math.Min(mw_tausl_1_2I_neg, GetMeasureValue<float>("mw_tausl_1_2I_neg").Value);
                GetMeasureValue<float>("mw_ul_n").Value = Math.Max(mw_ul_n, GetMeasureValue<float>("mw_ul_n").Value);
                GetMeasureValue<float>("mw_ul_pe").Value = Math.Max(mw_ul_pe, GetMeasureValue<float>("mw_ul_pe").Value);
                GetMeasureValue<float>("mw_un_pe").Value = Math.Max(mw_un_pe, GetMeasureValue<float>("mw_un_pe").Value);
                GetMeasureValue<float>("mw_uber").Value = Math.Max(mw_uber, GetMeasureValue<float>("mw_uber").Value);
                
                // Re-reads the merged values into whichever item list OnPreSetControlValues
                // selected.
                foreach (MeasuredValue item in Items)
                {
                    item.RefreshData();
                }
            }
        }

        /// <summary>
        /// The snapshot is taken before base.Start and "count" is written after it; MixMax relies
        /// on the fields holding the previous run's values.
        /// </summary>
        public override void Start(ushort targetTime = 0, bool skipGridWarning = false, bool superSoftReset = false,
            bool forceStart = false, bool clawInput = false)
        {
            float lCount = 0f;
            
            // A super-soft reset keeps the run count and copies every mw_* reading into the
            // snapshot fields, so the next MixMax can compare against them.
            if (superSoftReset)
            {
                lCount = GetMeasureValue<float>("count").Value;
                this.mw_irms = GetMeasureValue<float>("mw_irms").Value;
                this.mw_iausl_1I_pos = GetMeasureValue<float>("mw_iausl_1I_pos").Value;
                this.mw_iausl_1I_neg = GetMeasureValue<float>("mw_iausl_1I_neg").Value;
                this.mw_tausl_1I_pos = GetMeasureValue<float>("mw_tausl_1I_pos").Value;
                this.mw_tausl_1I_neg = GetMeasureValue<float>("mw_tausl_1I_neg").Value;
                this.mw_tausl_5I_pos = GetMeasureValue<float>("mw_tausl_5I_pos").Value;
                this.mw_tausl_5I_neg = GetMeasureValue<float>("mw_tausl_5I_neg").Value;
                this.mw_tausl_1_2I_pos = GetMeasureValue<float>("mw_tausl_1_2I_pos").Value;
                this.mw_tausl_1_2I_neg = GetMeasureValue<float>("mw_tausl_1_2I_neg").Value;
                this.mw_ul_n = GetMeasureValue<float>("mw_ul_n").Value;
                this.mw_ul_pe = GetMeasureValue<float>("mw_ul_pe").Value;
                this.mw_un_pe = GetMeasureValue<float>("mw_un_pe").Value;
                this.mw_uber = GetMeasureValue<float>("mw_uber").Value;
            }
            else
            {
                // On a normal start the snapshot is cleared and lCount stays 0, so "count" becomes
                // 1 and MixMax is skipped.
                this.mw_irms = 0;
                this.mw_iausl_1I_pos = 0;
                this.mw_iausl_1I_neg = 0;
                this.mw_tausl_1I_pos = 0;
                this.mw_tausl_1I_neg = 0;
                this.mw_tausl_5I_pos = 0;
                this.mw_tausl_5I_neg = 0;
                this.mw_tausl_1_2I_pos = 0;
                this.mw_tausl_1_2I_neg = 0;
                this.mw_ul_n = 0;
                this.mw_ul_pe = 0;
                this.mw_un_pe = 0;
                this.mw_uber = 0;
            }

            // Clears all measure and display bits only on a super-soft reset, before base.Start
            // runs.
            if (superSoftReset)
            {
                GetMeasureValue<uint>("rcd_status").Value = 0x00000000;
            }

            // The last argument is always passed as false, whatever clawInput was given.
            base.Start(targetTime, skipGridWarning, superSoftReset, forceStart, false);

            // When the base start leaves the procedure paused, "count" is not updated, so a paused
            // start does not count as a run.
            if (this.State.CurrentState != ProcedureState.State.PAUSED)
            {
                this.GetMeasureValue<float>("count").Value = lCount + 1f;
            }
        }

        #region MyRegion

        /// <summary>
        /// Holds the control "rcd_status" captured by OnStop; it is otherwise a plain accessor with
        /// no side effects.
        /// </summary>
        public uint LastStateRCDStatus
        {
            get =>_lastStateRCDStatus;
            set => _lastStateRCDStatus = value;
        }

        #endregion
        
        #region Virtual Functions

        /// <summary>
        /// Runs before control values are sent. It relabels the Ix5/Ix2 entries, chooses the item
        /// list, encodes the current rating and computes Threshold1 to Threshold5 from
        /// PRCDThreshold.
        /// </summary>
        protected override void OnPreSetControlValues()
        {
            // In 300 mA mode, the same Time5Pos item and threshold entry are relabelled as Ix2 and
            // bound to the half Ix1 limit.
            Time5Pos.Name = IsPRCDCurrent300mA ? "Ausl.-Zeit Ix2" : "Ausl.-Zeit Ix5";
            Time2Threshold.Property = IsPRCDCurrent300mA ? "GrenzwertAusloesezeit2" : "GrenzwertAusloesezeit5";
            Time2Threshold.Title = IsPRCDCurrent300mA ? "Grenzwert Auslösezeit Ix2" : "Grenzwert Auslösezeit Ix5";

            // Outside an automatic test, a missing procedure defaults to the TestProcedure with Id
            // 3; an automatic test must already have one set.
            if (!Sequence.IsAutoTest && Sequence.Device.PrcdProcedure == null)
            {
                Sequence.Device.PrcdProcedure = Globals.DataManager.Get<TestProcedure>(3);
            }

            // Id 8 uses WithoutPE, 9 and 10 use WithConductingPE, 11 and 12 use
            // WithDisconnectedPEAndProbe, and 3 to 7 use WithoutConductor; any other Id throws
            // before the thresholds are computed.
            switch (Sequence.Device.PrcdProcedure.Id)
            {
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                    Items = WithoutConductor;
                    break;
                case 8:
                    Items = WithoutPE;
                    break;
                case 9:
                case 10:
                    Items = WithConductingPE;
                    break;
                case 11:
                case 12:
                    Items = WithDisconnectedPEAndProbe;
                    break;
                default:
                    throw new Exception("Unknonw Type");
            }

            // Any of the three EV modes overrides the Id-based choice and also sets Maev1Reset.
            if (EVMode2_1PH_Typ1 || EVMode2_1PH_Typ2 || EVMode2_3PH_Typ2)
            {
                Items = WithEV;
                Maev1Reset = true;
            }

            // Read before the pulsed multiplier is applied, so the comparison at the Threshold3
            // line uses the unscaled current limit.
            float lThresholdIAus = PRCDThreshold.Instance.RCD_gw_iausl;
            float lThresholdUBer = PRCDThreshold.Instance.RCD_gw_u_ber;

            // Only the first true flag in the order 10, 30, 100, 300 mA is encoded, as 0x1000,
            // 0x2000, 0x4000 or 0x8000; if none is set, NotSupportedException is thrown.
            if (IsPRCDCurrent10mA)
            {
                PRCDCurrent = 0x1000;
            }
            else if (IsPRCDCurrent30mA)
            {
                PRCDCurrent = 0x2000;
            }
            else if (IsPRCDCurrent100mA)
            {
                PRCDCurrent = 0x4000;
            }
            else if (IsPRCDCurrent300mA)
            {
                PRCDCurrent = 0x8000;
            }
            else
            {
                throw new NotSupportedException();
            }

            // Threshold2 is the Ix1 trip-time limit, and Threshold4 below is the half-current
            // limit.
            Threshold2 = PRCDThreshold.Instance.RCD_gw_tausl_1I;
            // A current limit of 300 or more selects half the Ix1 time instead of the Ix5 time.
            // For example, Ix1 = 300 gives 150.
            Threshold3 = lThresholdIAus >= 300 ? PRCDThreshold.Instance.RCD_gw_tausl_1I / 2 : PRCDThreshold.Instance.RCD_gw_tausl_5I;

            // Pulsed A/F types raise the current limit by 1.4 and pulsed B/B+ types by 2; for
            // example, 30 becomes 42 or 60.
            if (PRCDTypeAPulsed || PRCDTypeFPulsed)
            {
                lThresholdIAus *= 1.4F;
            }
            else if (PRCDTypeBPulsed || PRCDTypeBPlusPulsed)
            {
                lThresholdIAus *= 2;
            }

            // Threshold1 therefore includes the multiplier and is what GrenzwertAusloeseStrom
            // displays.
            Threshold1 = lThresholdIAus;

            Threshold4 = PRCDThreshold.Instance.RCD_gw_tausl_1_2I;
            Threshold5 = lThresholdUBer;
        }

        /// <summary>
        /// Picks at most one operator prompt from the device flags, publishes it through
        /// InfoMessage and to remote sessions, then forwards to OnMeasureValuesReceive.
        /// </summary>
        public override void OnControlValuesReceive(ProcedureReceiver.ValuesReceivedEventArgs e)
        {
            try
            {
                string lMessage = null;
                string lCurrentMessage = InfoMessage;

                // Prompts are produced only while the procedure is active in a PRCD test. The
                // order of checks decides which message wins: switched off, then test button, then
                // probe, then load too high.
                if (ProcedureActive && PRCDTest)
                {
                    if (PRCDIsOff)
                    {
                        // In EV Mode 2 no prompt is produced; a worker thread is started instead,
                        // and the 20 ms sleep lets it begin before this handler continues.
                        if (Procedure.current != null && Procedure.current.isMaev1Mode2())
                        {
                            if (EV_STHW_GOTO_STATE_A)
                            {
                                // The flag is set before the thread starts, so a second receive
                                // cycle does not start another disconnection thread.
                                if (!Maev1CPDisconnectRunning)
                                {
                                    Maev1CPDisconnectRunning = true;
                                    var lThread =
                                        new System.Threading.Thread(MAEV1CpDisconnect) {Name = "EV-Disconnection-Thread"};
                                    lThread.Start();
                                    System.Threading.Thread.Sleep(20);
                                }
                            }
                            else
                            {
                                // Starts the sequencer only when Maev1TestPlanSeqRunning reports
                                // it is not running; this method does not set that flag itself.
                                if (!Maev1TestPlanSeqRunning)
                                {
                                    var lThread = new System.Threading.Thread(Maev1TestPlanSequencer)
                                        {Name = "EV-Thread"};
                                    lThread.Start();
                                    System.Threading.Thread.Sleep(20);
                                }
                            }
                        }
                        else
                        {
                            // Blocks this receive handler for one second before asking for the
                            // PRCD to be switched on.
                            new System.Threading.ManualResetEvent(false).WaitOne(1000);
                            lMessage = Globals.Translator._("PRCD bitte einschalten!");
                        }
                    }
                    else if (PRCDShouldTriggerButton)
                    {
                        // The messages pass through the translator, so their German text is the
                        // lookup key.
                        lMessage = Globals.Translator._("Bitte Prüftaste betätigen!");
                    }
                    else if (PRCDShouldTouchWithProbe)
                    {
                        lMessage = Globals.Translator._(
                            "Bitte Taste \"On\" mit der Sonde berühren! Achtung! Prüfsonde trägt gefährliche Spannung.");
                    }
                    else if (PRCDILoadHigh)
                    {
                        lMessage =
                            Globals.Translator._("PRCD-Prüfung ist nur ohne Last möglich, bitte die Last abschalten!");
                    }
                }

                // A change from one message to another goes through null first. With current "A"
                // and new "B", this call clears InfoMessage, and the next call, seeing null, sets
                // "B".
                if (lMessage != lCurrentMessage && lCurrentMessage != null)
                {
                    if (AllowOwnMessages)
                    {
                        InfoMessage = null;
                    }
                }
                else
                {
                    if (AllowOwnMessages)
                    {
                        InfoMessage = lMessage;
                    }
                }

                // Remote sessions receive the same prompt with a "Look at screen:" prefix; nothing
                // is sent when there is no prompt.
                if (RemoteController.Instance.IsRemoteSuperUser() || RemoteController.Instance.IsRemote())
                    if (lMessage != null) Error.Send("Look at screen:" + lMessage);

                // Forwards with new, empty event arguments rather than e.
                OnMeasureValuesReceive(this, new ProcedureReceiver.ValuesReceivedEventArgs());
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so a failure here does not stop later
                // receive cycles.
                Globals.Logger.LogException(ex);
            }
        }

        #endregion

        /// <summary>
        /// Allowed when no TestProcedure is set, when its step is nonzero, or when an EV Mode 2
        /// procedure is current; always disallowed in the debug automatic test mode.
        /// </summary>
        public override bool AllowPassThrough =>
            (TestProcedure == null || TestProcedure.Step != 0 ||
             Procedure.current != null && Procedure.current.isMaev1Mode2()) &&
            !Telveren.Gui.Forms.TelverenForm.DEBUG_AUTOMATIC_TEST_MODE;

        /// <summary>
        /// Keeps the final control status for later reads through LastStateRCDStatus.
        /// </summary>
        public override void OnStop()
        {
            try
            {
                // If the lookup throws, the exception is logged and LastStateRCDStatus keeps its
                // previous value.
                LastStateRCDStatus = GetControlValue<uint>("rcd_status").Value;
            }
            catch (Exception ex)
            {
                Telveren.Globals.Logger.LogException(ex);
            }
        }
    }
}

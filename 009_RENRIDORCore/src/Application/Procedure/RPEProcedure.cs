/*
 * Runs an RPE resistance test: it measures resistance, peak resistance, test voltage, test current
 * and cable length, and checks the resistance against a limit worked out from cable length,
 * cross-section and the active rule set. The constructor registers the named procedure values and
 * wraps them in display objects. OnPreSetControlValues runs before measuring: it picks the
 * displayed items, computes Threshold1 and clears the per-test flags. OnMeasureValuesReceive then
 * adjusts each sample while the procedure is STARTED: it subtracts an offset, tracks the peak,
 * beeps, and handles endurance mode. Stop keeps the final reading across base.Stop.
 */
using System;
using Telveren.Core.Hardware.Gauge.Message;
using Briberen.CANBUS.MAEV1;
using RENRIDOR.Core.Application.Communication;
using RENRIDOR.Core.Application.Hardware;
using RENRIDOR.Core.Application.Protocol;
using RENRIDOR.Core.Application.Remote;
using RENRIDOR.Core.Application.Scripting;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.UserDB;
using RENRIDOR.Core.Application.Services;
using RENRIDOR.Core.Application.Cache;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using Telveren;
using Telveren.Core.Data;

using Telveren.Core.Gauge;
using Telveren.Core.Sound;
using RENRIDOR.Core.Application.Exceptions;
using RENRIDOR.Core.Application.GaugeMessage;
using RENRIDOR.Core.Application.Remote.RemoteSocketProtocol;
using RENRIDOR.Core.Application.Remote.RemoteSocketProtocol.Messages;
using RENRIDOR.Core.Model.DB;
using RENRIDOR.Core.Model.Utility;

namespace RENRIDOR.Core.Application.Procedure {
    /// <summary>
    /// The constructor assigns the static Instance, so Instance always points to the most recently
    /// built object; ThresholdCategory reads Name through it.
    /// </summary>
    public class RPEProcedure : Procedure {
        /// <summary>
        /// Cable length in metres above which the small cross-section limit is forced to
        /// GW_MAX_RSL.
        /// </summary>
        public const float RSL_MAX_LAENGE = 57.5f;
        public const float RSL_MAX_SONDE = 10f;
        /// <summary>
        /// Added to the computed resistance when the cross-section is larger than GW_LEIT_QUERSCH.
        /// </summary>
        public const float RSL_RES_UEBERG = 0.1f;

        private static RPEProcedure instance;

        /// <summary>
        /// Counts control-value callbacks while the EV charge state reads "C", and drops back to
        /// zero otherwise; it is compared against Procedure.TargetTime to stop the measurement
        /// thread.
        /// </summary>
        public int rpe_time_counter = 0;
        /// <summary>
        /// Holds the reading and the peak that Stop saves before base.Stop and writes back
        /// afterwards.
        /// </summary>
        public float temp_rpe_value = 0;
        public float temp_rpe_max_value = 0;

        /// <summary>
        /// Upper display bound for the resistance; Error() also writes this value, and peak updates
        /// skip readings of 15 and above.
        /// </summary>
        public static float GW_RSL_MAX = 15f;

        /// <summary>
        /// Fallback limits used when the cable length is not positive; the _751 value applies under
        /// the VDE 0751 rule set.
        /// </summary>
        public static float GW_RSL = 0.3f;
        public static float GW_RSL_751 = 0.3f;
        public static float GW_RSLX = 0.1f;
        public static float GW_ISL_600 = 0.600f;
        public static float GW_ISL_10 = 10.000f;
        /// <summary>
        /// Base length, cross-section cap and part length used by the limit calculation in
        /// OnPreSetControlValues.
        /// </summary>
        public static float GW_LEIT_LAENGE = 5.0f;
        public static float GW_LEIT_QUERSCH = 1.5f;
        /// <summary>
        /// Cap for the small cross-section limit.
        /// </summary>
        public static float GW_MAX_RSL = 1.0f;
        public static float GW_TEIL_LAENGE = 7.5f;

        public static float GW_RSL_RESERVE1 = 0.0f;
        public static float GW_RSL_RESERVE2 = 0.0f;
        public static float GW_RSL_RESERVE3 = 0.0f;
        public static float GW_RSL_RESERVE4 = 0.0f;

        /// <summary>
        /// Values of mw_rsl and mw_rsl_peak after the offset was last subtracted. A sample equal to
        /// the stored value counts as already adjusted, so the offset is not taken off the same
        /// reading twice.
        /// </summary>
        private float? mwRslOldValue = null;
        private float? mwRslPeakOldValue = null;

        /// <summary>
        /// Stop the pass/fail beep (signaled) and the endurance fail beep (signaled2) from
        /// repeating; each is cleared once its condition lapses, which arms it again.
        /// </summary>
        private bool signaled = false;

        private bool signaled2 = false;

        #region Properties
        public static RPEProcedure Instance {
            get { return instance; }
            set { instance = value; }
        }

        private MeasuredValue resistance;
        private MeasuredValue cableLength;
        private MeasuredValue voltage;
        private MeasuredValue electricity;
        private MeasuredValue measurementCount;
        private List<MeasuredValue> withoutMeasurementCount;
        private List<MeasuredValue> withMeasurementCount;

        public MeasuredValue Resistance {
            get { return resistance; }
            set { resistance = value; }
        }

        public MeasuredValue CableLength {
            get { return cableLength; }
            set { cableLength = value; }
        }

        public MeasuredValue Voltage {
            get { return voltage; }
            set { voltage = value; }
        }

        public MeasuredValue Electricity {
            get { return electricity; }
            set { electricity = value; }
        }

        public MeasuredValue MeasurementCount {
            get { return measurementCount; }
            set { measurementCount = value; }
        }

        public List<MeasuredValue> WithoutMeasurementCount {
            get { return withoutMeasurementCount; }
            set { withoutMeasurementCount = value; }
        }

        public List<MeasuredValue> WithMeasurementCount {
            get { return withMeasurementCount; }
            set { withMeasurementCount = value; }
        }
        #endregion //Properties

        /// <summary>
        /// Offset subtraction flag, endurance mode flag and the highest reading seen in endurance
        /// mode. OnPreSetControlValues resets all three, and the public toggle methods flip the
        /// first two.
        /// </summary>
        private bool Rpe_offset_Overwrite = false;
        private bool RPE_endurance_test_active = false;
        private float RPE_endurance_mw_rsl = 0.0f;

        public RPEProcedure() {
            Instance = this;
            // GetMeasureValue looks values up by these names. gw_rsl starts at GW_RSL and the
            // cable length starts at 5.
            this.MeasuredValues = new List<IProcedureValue> {
                new ProcedureValue<float>(0, "mw_usl"),
                new ProcedureValue<float>(0, "mw_isl"),
                new ProcedureValue<float>(0, "mw_rsl"),
                new ProcedureValue<float>(0, "mw_rsl_peak"),
                new ProcedureValue<float>(GW_RSL, "gw_rsl"),
                new ProcedureValue<float>(5, "mw_rsl_leit_laenge"),
                new ProcedureValue<float>(0, "anz_mess_stellen"),
                
                new ProcedureValue<float>(0, "mw_rsl_reserve1"),
                new ProcedureValue<float>(0, "mw_rsl_reserve2"),
                new ProcedureValue<float>(0, "mw_rsl_reserve3"),
            };

            // The resistance threshold is bound to gw_rsl and its peak to mw_rsl_peak, so both
            // shown values follow those entries.
            Resistance = new MeasuredValue("RPE Widerstand", MeasuredValue.Ohm) {
                FormatString = "#0.000",
                CurrentMeasurePV = GetMeasureValue<float>("mw_rsl"),
                Thresholds = { new ProcedureThreshold(GetMeasureValue<float>("gw_rsl")) },
                PeakMeasurePV = GetMeasureValue<float>("mw_rsl_peak"),
                Max = GW_RSL_MAX,
                IsPrimary = true
            };

            CableLength = new MeasuredValue("Leitungslänge", MeasuredValue.Meter) {
                FormatString = "#0.0",
                CurrentMeasurePV = GetMeasureValue<float>("mw_rsl_leit_laenge"),
                Thresholds = { new ProcedureThreshold(true, GetMeasureValue<float>("mw_rsl_leit_laenge")) },
                IsPrimary = true
            };

            Voltage = new MeasuredValue("Prüfspannung", MeasuredValue.Volt) {
                FormatString = "#0.000",
                CurrentMeasurePV = GetMeasureValue<float>("mw_usl")
            };

            Electricity = new MeasuredValue("Prüfstrom", MeasuredValue.Ampere) {
                FormatString = "0.###",
                CurrentMeasurePV = GetMeasureValue<float>("mw_isl"),
                IsPrimary = true
            };

            MeasurementCount = new MeasuredValue("Anzahl RPE Mess.", MeasuredValue.None) {
                FormatString = "#0",
                CurrentMeasurePV = GetMeasureValue<float>("anz_mess_stellen"),
                IsPrimary = true,
                ShortName = "Anz. RPE Mess."
            };

            // OnPreSetControlValues puts one of these two lists into Items; the second one adds
            // the measurement count when the RPE repeat mode is on.
            this.WithoutMeasurementCount = new List<MeasuredValue> {
                Resistance, CableLength, Voltage, Electricity
            };
            this.WithMeasurementCount = new List<MeasuredValue> {
                Resistance, CableLength, Voltage, Electricity, MeasurementCount
            };

            // Items stays empty until OnPreSetControlValues fills it, so OnMeasureValuesReceive
            // refreshes nothing before then.
            this.Items = new List<MeasuredValue>();
        }

        public override STWriteSocket Threshold {
            get {
                return RPEThreshold.Instance.RPE;
            }
        }

        public override STSocket DefaultThreshold {
            get {
                return RPEThreshold.Instance.DefaultThreshold;
            }
        }

        public override byte RecognitionId {
            get { return 3; }
        }

        public override string Name {
            get { return "RPE"; }
        }

        public string TestType {
            get {
                return "RPE";
            }
        }

        /// <summary>
        /// Returns the limit OnPreSetControlValues stored in Threshold1; the "Grenzwert" InfoValue
        /// reads it by property name.
        /// </summary>
        public float Grenzwert {
            get {
                return Procedure.Threshold1;
            }
        }

        /// <summary>
        /// Nominal test current for the selected range, 10 A or 0.6 A.
        /// </summary>
        public float Pruefstrom {
            get {
                return CurrentIs10A ? GW_ISL_10 : GW_ISL_600;
            }
        }

        public override string RecognitionName {
            get {
                return "RSL";
            }
        }

        public override string ThresholdCategory {
            get {
                return Instance.Name;
            }
        }

        public override string HelpCategory {
            get {
                return "zeile_3_3";
            }
        }

        /// <summary>
        /// Picks the threshold bit for the 10 A or the 600 mA range; the other three masks are
        /// always None.
        /// </summary>
        public override ulong BitMask {
            get {
                return (ulong)(CurrentIs10A ? RpeCurrent.RpeGW10A : RpeCurrent.RpeGW600mA);
            }
        }

        public override ulong BitMask_2 {
            get {
                return (ulong)RpeCurrent.None;
            }
        }

        public override ulong BitMask_EV {
            get {
                return (ulong)RpeCurrent.None;
            }
        }

        public override ulong BitMask_Fehlertest {
            get {
                return (ulong)RpeCurrent.None;
            }
        }

        #region TIMES

        /// <summary>
        /// Test time from the active threshold list, or 5 when that entry is null.
        /// </summary>
        public override ushort AutotestTime {
            get {
                return (ushort)(Sequence.Device.ActiveThresholdList.GW_Testzeit_rsl ?? 5);
            }
        }
        #endregion

        /// <summary>
        /// True for a PRCD test of type S or S+, or for an EV test in any of the three Mode 2
        /// variants.
        /// </summary>
        public override bool IsGridActivated {
            get {
                return (Procedure.PRCDTest && (Procedure.PRCDTypeS || Procedure.PRCDTypeSPlus))
                    || (Procedure.EVTest && (((Procedure.EVMode2_1PH_Typ1 || Procedure.EVMode2_1PH_Typ2)) || Procedure.EVMode2_3PH_Typ2));
            }
        }

        /// <summary>
        /// Gives each current range its own counter name, for example base name plus "_10A".
        /// </summary>
        public override string CounterName {
            get {
                return base.CounterName + (CurrentIs10A ? "_10A" : "_600mA");
            }
        }

        /// <summary>
        /// Forces both the reading and the peak to the display maximum of 15.
        /// </summary>
        public void Error() {
            GetMeasureValue<float>("mw_rsl").Value = GW_RSL_MAX;
            GetMeasureValue<float>("mw_rsl_peak").Value = GW_RSL_MAX;
        }

        protected override void OnPreSetControlValues() {
            try {
                this.InfoValues.Clear();

                if (PRCDTest) {
                    this.InfoValues.Add(new InfoValue(this, "Prüfung", "TestType", null));
                }

                this.InfoValues.Add(new InfoValue(this, "Grenzwert RPE", "Grenzwert", "0.000 Ω"));
                this.InfoValues.Add(new InfoValue(this, "Leitungslänge", "Leitungslaenge", "0.0 m"));
                this.InfoValues.Add(new InfoValue(this, "Prüfstrom", "Pruefstrom", "0.### A"));
                // Must follow the RPEReDoTest check, because OnMeasureValuesReceive refreshes
                // whichever list ends up here.
                this.Items = this.RPEReDoTest ? this.WithMeasurementCount : this.WithoutMeasurementCount;

                // limit anpassung
                float newLimit = 0;
                // Number of extra length parts beyond the 5 m base. Length 20: the remainder of 15
                // by 7.5 is 0, so 15/7.5 gives 2. Length 13: the remainder is 0.5, so 1 plus 1
                // gives 2. Length 3: the C# remainder of -2 keeps its sign and is not positive, so
                // the cast truncates -0.27 to 0.
                int anzahlTeile = 0;
                try {
                    if ((Leitungslaenge - GW_LEIT_LAENGE) % GW_TEIL_LAENGE > 0) {
                        anzahlTeile = (int)((Leitungslaenge - GW_LEIT_LAENGE) / GW_TEIL_LAENGE) + (Leitungslaenge > 5 ? 1 : 0);
                    }
                    else {
                        anzahlTeile = (int)((Leitungslaenge - GW_LEIT_LAENGE) / GW_TEIL_LAENGE);
                    }

                    // Small cross-section: one rslx step per part plus the rule set's base limit,
                    // capped at GW_MAX_RSL. Larger cross-section: length divided by (56 times
                    // cross-section), plus the transition resistance. Example: 10 m at 2.5 gives
                    // 10/140 = 0.0714, plus 0.1 gives 0.1714.
                    if (Leitungslaenge > 0) {
                        if (Leitungsquerschnitt <= GW_LEIT_QUERSCH) {
                            newLimit = RPEThreshold.Instance.RSL_gw_rslx * anzahlTeile;

                            // If none of the listed rule sets match, only the per-part amount
                            // remains before the cap.
                            if (Sequence.RuleSet.IsVDE_0544) {
                                newLimit += RPEThreshold.Instance.RSL_gw_rsl_544;
                            }
                            else if (Sequence.RuleSet.IsVDE_0701_0702 || Sequence.RuleSet.IsVDE_0701 || Sequence.RuleSet.IsVDE_0702) {
                                newLimit += RPEThreshold.Instance.RSL_gw_rsl_701;
                            }
                            else if (Sequence.RuleSet.IsVDE_0751) {
                                newLimit += RPEThreshold.Instance.RSL_gw_rsl_751;
                            }

                            // The cap also applies to any length over RSL_MAX_LAENGE, whatever the
                            // sum.
                            newLimit = (newLimit > GW_MAX_RSL || Leitungslaenge > RSL_MAX_LAENGE) ? GW_MAX_RSL : newLimit;
                        }
                        else {
                            newLimit = (float)(Leitungslaenge / (56 * Leitungsquerschnitt));
                            newLimit += RSL_RES_UEBERG;
                        }
                    }
                    else {
                        newLimit =  Sequence.RuleSet.IsVDE_0751 ? GW_RSL_751 : GW_RSL;
                    }

                    // Rounds to three decimals to match the "0.000 Ω" display, so 0.1714 becomes
                    // 0.171.
                    newLimit = Convert.ToSingle(Math.Round((double)newLimit, 3));
                }

                catch (Exception e) {
                    // After an exception, newLimit keeps whatever it held at that point (0 if it
                    // failed early), and that value is still stored below.
                    Telveren.Globals.Logger.LogException(e);
                }

                // Threshold1 is the pass/fail limit that Grenzwert shows; Threshold2 carries the
                // cable length.
                Procedure.Threshold1 = newLimit;
                Procedure.Threshold2 = (float)Leitungslaenge;
                // Clear the beep flags and endurance state so each new test starts unsignalled,
                // with no old endurance peak.
                this.signaled = false;
                this.signaled2 = false;

                this.RPE_endurance_mw_rsl = 0.0f;
                this.RPE_endurance_test_active = false;
                this.Rpe_offset_Overwrite = false;

                // The if without braces guards only the next assignment. The flag turns on for a
                // fixed distribution-board run without MA3 variants or a 3-phase adapter, or
                // whenever an EV procedure is present on either object.
                if(Sequence != null && Sequence._StartDevice != null && Sequence._StartDevice.BitMask != null)
                // Stromverteiler wird rpe_offset immer aktiv gesetzt, es gibt dort keinen Reiter zum aktivieren wir die Funktionstaste:
                this.Rpe_offset_Overwrite = (!Sequence._StartDevice.BitMask.HasMA3 && !Sequence._StartDevice.BitMask.HasMA3_ERS && !Sequence._StartDevice.BitMask.HasMA3_Extension && !Sequence._StartDevice.BitMask.Has3PhasenAdapter && Sequence._StartDevice.BitMask.PrcdProcedure != null && Sequence._StartDevice.BitMask.PrcdProcedure.IsDistributionBoard && Sequence._StartDevice.Geraete_Pruefablauf_Name != null && Sequence._StartDevice.Geraete_Pruefablauf_Name.Contains("Stromverteiler") && Sequence._StartDevice.TestRun != null && Sequence._StartDevice.TestRun.Fest) || (Sequence._StartDevice.BitMask.EVProcedure != null || Sequence._StartDevice.EvProcedure != null);
            }
            catch (Exception e) {
                Telveren.Globals.Logger.LogException(e);
            }
        }

        public override void OnControlValuesReceive(ProcedureReceiver.ValuesReceivedEventArgs e) {
            try {

                string tmpInfo = null;

                // Only for PRCD procedure ids 11 or 12: a measured current below 0.05 while the
                // PRCD reads off sets a prompt to switch it on.
                if (Procedure.ProcedureActive && PRCDTest) {
                    if (PRCDIsOff) {
                        long id = Sequence.Device.PrcdProcedure.Id;
                        if (id == 11 || id == 12) {
                            if (this.GetMeasureValue<float>("mw_isl").Value < 0.05) {
                                tmpInfo = Telveren.Globals.Translator._("PRCD bitte einschalten!");
                            }
                        }

                    }
                }

                // In EV Mode 2 the counter advances once per callback in charge state "C". When
                // both the actual time and the counter exceed a positive target time, the
                // measurement thread is told to stop.
                if (Procedure.ProcedureActive && (Procedure.EVMode2_1PH_Typ1 || Procedure.EVMode2_1PH_Typ2 || Procedure.EVMode2_3PH_Typ2)) {
                    if (Procedure.current.Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_chrg_state.ToString().Equals("C")) {
                        this.rpe_time_counter = this.rpe_time_counter + 1;

                        if (Procedure.ActualTime > Procedure.TargetTime && Procedure.TargetTime > 0) {
                            if (rpe_time_counter > Procedure.TargetTime) {
                                Procedure.Maev1StopMeasureThread = true;
                            }
                        }
                    }
                    else {
                        this.rpe_time_counter = 0;
                    }


                    // In EV mode any PRCD prompt set above is discarded.
                    tmpInfo = null;

                    // Starts the EV test-plan sequencer on its own thread when it is not already
                    // running, then pauses 20 ms before returning.
                    if (!Procedure.Maev1TestPlanSeqRunning) {
                        Thread maev1Thread = new Thread(Maev1TestPlanSequencer) { Name = "EV-Thread" };
                        maev1Thread.Start();
                        Thread.Sleep(20);
                    }
                }

                // InfoMessage is assigned even when tmpInfo is null, which clears an earlier
                // prompt. Remote sessions get the prompt only when there is one.
                if (AllowOwnMessages) {
                    this.InfoMessage = tmpInfo;

                    if (RemoteController.Instance.IsRemote() || RemoteController.Instance.IsRemoteSuperUser())
                        if (tmpInfo != null)
                            Remote.RemoteProtocol.Error.Send("Look at screen:" + tmpInfo);
                }
            }
            catch (Exception ex) {
                Telveren.Globals.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// False when RepeatRPE is off. Otherwise it is false only when the test is both an EV test
        /// and a PRCD test on a device that is not a distribution board.
        /// </summary>
        public override bool RPEReDoTest {
            get {
                return !SystemData.Active.RepeatRPE ? false :
                    !(PRCDTest && !Sequence.Device.IsDistributionBoard) || !EVTest;
            }
        }

        /// <summary>
        /// Re-running is allowed only when ReRunTest is on and the RPE repeat mode is off; in
        /// repeat mode finishing is also blocked.
        /// </summary>
        public override bool AllowTestReRun {
            get {
                return !SystemData.Active.ReRunTest ? false : RPEReDoTest ? false : true;
            }
        }

        public override bool AllowFinish {
            get {
                return RPEReDoTest ? false : base.AllowFinish;
            }
        }

        public override bool StopOnPause {
            get {
                return false;
            }
        }

        /// <summary>
        /// The reading and the peak are read before base.Stop and written back afterwards, so the
        /// final values survive. The peak rises to the reading only when the reading is higher and
        /// below 15. Reading 0.25 with peak 0.20 gives peak 0.25; a reading of 15 from Error()
        /// leaves the peak as it was.
        /// </summary>
        public override void Stop() {
            temp_rpe_value = GetMeasureValue<float>("mw_rsl").Value;
            temp_rpe_max_value = GetMeasureValue<float>("mw_rsl_peak").Value;
            
            base.Stop();

            GetMeasureValue<float>("mw_rsl").Value = temp_rpe_value;

            if ((temp_rpe_value > temp_rpe_max_value) && (temp_rpe_value < 15))
                GetMeasureValue<float>("mw_rsl_peak").Value = temp_rpe_value;
            else
                GetMeasureValue<float>("mw_rsl_peak").Value = temp_rpe_max_value;
        }

        /// <summary>
        /// Samples are processed only while the current procedure is in STARTED state; a sample
        /// arriving at any other time is ignored.
        /// </summary>
        public override void OnMeasureValuesReceive(ProcedureReceiver.ValuesReceivedEventArgs e) {
            try {
                if (Procedure.ProcedureActive &&
                    (Procedure.current != null) &&
                    (Procedure.current.State != null) &&
                    Procedure.current.State.CurrentState == ProcedureState.State.STARTED) {
                    // A current of 100 or more breaks into the debugger unless values are being
                    // simulated.
                    if (this.GetMeasureValue<float>("mw_isl").Value >= 100) {
                        if (!Telveren.Globals.SimulateCe) {
                            Telveren.Globals.Logger.Warn("Werte kaputt!");
                            Debugger.Break();
                        }
                    }

                    // Offset example: with an offset of 0.05, a raw 0.30 becomes 0.25 and is
                    // stored. A later callback still holding 0.25 is left alone, and a new raw
                    // 0.31 becomes 0.26. Readings below the offset are set to 0, and the peak is
                    // handled the same way.
                    if (this.Rpe_offset_Overwrite) {
                        if ((this.mwRslOldValue == null) || (this.GetMeasureValue<float>("mw_rsl").Value != mwRslOldValue)) {
                            if ((this.GetMeasureValue<float>("mw_rsl").Value >= SystemData.Active.MA4RPEOffset)) {
                                this.GetMeasureValue<float>("mw_rsl").Value -= (float)SystemData.Active.MA4RPEOffset;
                            }
                            else {
                                this.GetMeasureValue<float>("mw_rsl").Value = 0;
                            }
                            mwRslOldValue = this.GetMeasureValue<float>("mw_rsl").Value;
                        }
                        if ((this.mwRslPeakOldValue == null) || (this.GetMeasureValue<float>("mw_rsl_peak").Value != mwRslPeakOldValue)) {
                            if ((this.GetMeasureValue<float>("mw_rsl_peak").Value >= SystemData.Active.MA4RPEOffset)) {
                                this.GetMeasureValue<float>("mw_rsl_peak").Value -= (float)SystemData.Active.MA4RPEOffset;
                            }
                            else {
                                this.GetMeasureValue<float>("mw_rsl_peak").Value = 0;
                            }
                            mwRslPeakOldValue = this.GetMeasureValue<float>("mw_rsl_peak").Value;
                        }
                    }

                    // In repeat mode the peak follows the highest reading below 15, so the Error()
                    // value never becomes the peak.
                    if (this.RPEReDoTest && this.GetMeasureValue<float>("mw_rsl").Value < 15f && (this.GetMeasureValue<float>("mw_rsl").Value > this.GetMeasureValue<float>("mw_rsl_peak").Value)) {
                        this.GetMeasureValue<float>("mw_rsl_peak").Value = this.GetMeasureValue<float>("mw_rsl").Value;
                    }

                    // Outside endurance mode, a stable reading in repeat mode (not EV) beeps pass
                    // or fail once. An unstable reading re-arms the beep for the next measurement
                    // point.
                    if (!RPE_endurance_test_active) {
                        if (this.RPEReDoTest && Procedure.RPETestStable && !Procedure.EVTest) {
                            if (!this.signaled)     // 1x pro Messung
                            {
                                Beeper.Instance.DoBeep(this.IsTestOk ? SoundType.Pass : SoundType.Fail, 500);
                                this.signaled = true;
                            }
                        }
                        else {
                            this.signaled = false;
                        }
                    }

                    // In endurance mode, a reading at or above the resistance threshold maximum
                    // beeps fail once until it drops back below. Each new maximum is also saved in
                    // RPE_endurance_mw_rsl.
                    if (RPE_endurance_test_active) {
                        if ((this.GetMeasureValue<float>("mw_rsl").Value >= Resistance.ThresholdMax)) {
                            if (!this.signaled2)     // 1x pro Messung
                            {
                                Beeper.Instance.DoBeep(SoundType.Fail, 500);
                                this.signaled2 = true;
                            }
                        }
                        else {
                            this.signaled2 = false;
                        }

                        if ((this.GetMeasureValue<float>("mw_rsl").Value > (this.GetMeasureValue<float>("mw_rsl_peak").Value))) {
                            this.GetMeasureValue<float>("mw_rsl_peak").Value = this.GetMeasureValue<float>("mw_rsl").Value;
                            this.RPE_endurance_mw_rsl = this.GetMeasureValue<float>("mw_rsl_peak").Value;
                        }
                    }

                    // The saved endurance maximum is put back into the peak on every sample, even
                    // after endurance mode is switched off, until Reset or OnPreSetControlValues
                    // clears it.
                    if ((this.RPE_endurance_mw_rsl > this.GetMeasureValue<float>("mw_rsl_peak").Value)) {
                        this.GetMeasureValue<float>("mw_rsl_peak").Value = this.RPE_endurance_mw_rsl;
                    }

                    // Pushes the adjusted values to the items chosen in OnPreSetControlValues.
                    foreach (MeasuredValue i in this.Items) {
                        i.RefreshData();
                    }
                }
            }
            catch (Exception ex) {
                Telveren.Globals.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Clears the endurance maximum before base.Reset so it is not restored into the peak
        /// afterwards.
        /// </summary>
        public override void Reset() {
            this.RPE_endurance_mw_rsl = 0.0f;
            base.Reset();
        }

        public override bool GetRPEEndurancetest() {
            return this.RPE_endurance_test_active;
        }

        public override bool GetRPEOffset() {
            return this.Rpe_offset_Overwrite;
        }

        /// <summary>
        /// Toggles endurance mode and returns the new state; the next sample applies it.
        /// </summary>
        public override bool RPEEndurancetest() {
            this.RPE_endurance_test_active = !this.RPE_endurance_test_active;
            return this.RPE_endurance_test_active;
        }

        /// <summary>
        /// Toggles offset subtraction and returns the new state, overriding the value
        /// OnPreSetControlValues derived from the start device.
        /// </summary>
        public override bool manuallyRPEOffset() {
            this.Rpe_offset_Overwrite = !this.Rpe_offset_Overwrite;
            return this.Rpe_offset_Overwrite;
        }

        public override void OnStop() {
        }
    }
}

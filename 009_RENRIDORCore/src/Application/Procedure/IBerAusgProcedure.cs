/*
 * Defines a measurement procedure that registers fourteen named single-precision procedure values
 * and wraps the current and voltage readings in MeasuredValue display objects. Each current
 * display object has a limit read from a procedure value and a fixed ceiling gated by a status
 * bit. Before control values are set, OnPreSetControlValues picks the full or the simple display
 * list, sets minimums, edit rights and voltage visibility from the measurement-mode flags, and
 * loads Threshold1. The bit masks, polarity rules and finish rules are derived from the same
 * flags. Received control values may start the EV sequencer thread or post an on-screen message,
 * which is also forwarded to a remote super user.
 */
using System;
using System.Collections.Generic;
using static Telveren.Globals;
using RENRIDOR.Core.Application.GaugeMessage;
using RENRIDOR.Core.Application.Remote;
using static RENRIDOR.Core.Application.Remote.RemoteProtocol;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.UserDB;
using Thread = System.Threading.Thread;

namespace RENRIDOR.Core.Application.Procedure
{
    /// <summary>
    /// Each instance sets itself as the static Instance when constructed, so a later construction
    /// replaces the earlier one.
    /// </summary>
    public class IBerAusgProcedure : Procedure
    {
        public static IBerAusgProcedure Instance { get; set; }
        public MeasuredValue Electricity { get; set; }
        public MeasuredValue ElectricityRMS { get; set; }
        public MeasuredValue ElectricityAC { get; set; }
        public MeasuredValue ElectricityDC { get; set; }
        public MeasuredValue Voltage { get; set; }
        public List<MeasuredValue> FullList { get; set; }
        public List<MeasuredValue> SimpleList { get; set; }

        #region Fields

        public static Single GW_IB_MAX = 25.0f;
        public static Single GW_ID_SK1 = 3.5f;
        public static Single GW_ID_SK2 = 0.5f;
        public static Single GW_IB = 0.5f;
	    public static Single GW_IB_SCHW = 0.5f;
	    public static Single IB_SCHW_AUSG = 10.0f;
	    public static Single GW_IB_RESERVE1 = 0.0f;
	    public static Single GW_IB_RESERVE2 = 0.0f;
        #endregion

        public IBerAusgProcedure() : base()
        {
            Instance = this;
            // MeasuredValues must be assigned before the GetMeasureValue lookups below, which find
            // entries by these exact name strings.
            MeasuredValues = new List<IProcedureValue>
                {
                    new ProcedureValue<Single>(default(Single), "mw_ib_rms"),
                    new ProcedureValue<Single>(default(Single), "mw_ib_rms_peak"),
                    new ProcedureValue<Single>(default(Single), "mw_ib_ac"),
                    new ProcedureValue<Single>(default(Single), "mw_ib_ac_peak"),
                    new ProcedureValue<Single>(default(Single), "mw_ib_dc"),
                    new ProcedureValue<Single>(default(Single), "mw_ib_dc_peak"),
                    new ProcedureValue<Single>(default(Single), "mw_uvers"),
                    new ProcedureValue<Single>(default(Single), "gw_ib_rms"),
                    new ProcedureValue<Single>(default(Single), "gw_ib_ac"),
                    new ProcedureValue<Single>(default(Single), "gw_ib_dc"),
                    new ProcedureValue<Single>(default(Single), "mw_ib_reserve1"),
                    new ProcedureValue<Single>(default(Single), "mw_ib_reserve2"),
                    new ProcedureValue<Single>(default(Single), "mw_ib_reserve3"),
                    new ProcedureValue<Single>(default(Single), "mw_ib_reserve4")
                };

            // The info values name the GrenzwertIber and MeasureStr properties as strings, so
            // renaming either property would break this binding.
            InfoValues.Add(new InfoValue(this, "Grenzwert " + Name, "GrenzwertIber", "0.0## mA"));
            InfoValues.Add(new InfoValue(this, "Messverfahren", "MeasureStr"));

            // Electricity is the combined display used by SimpleList, and ElectricityRMS is its
            // counterpart in FullList. Both read mw_ib_rms and use the same thresholds.
            Electricity = new MeasuredValue(Name, MeasuredValue.MilliAmpere)
            {
                FormatString = "#0.000",
                CurrentMeasurePV = GetMeasureValue<Single>("mw_ib_rms"),
                Thresholds =
                    {
                        new ProcedureThreshold(GetMeasureValue<Single>("gw_ib_rms")),
                        new ProcedureThreshold(
                            new ProcedureValue<Single>(IBerProcedure.GW_IB_MAX),
                            new ProcedureBitState(
                                GetControlValue<Byte>("mess_status"),
                                new ProcedureValue<Byte>((Byte)0x08), false, true),
                                true)
                    },
                PeakMeasurePV = GetMeasureValue<Single>("mw_ib_rms_peak"),
                Max = IBerProcedure.GW_IB_MAX,
                IsPrimary = true
            };
            // Editing the value during an auto test advances the test. A two-pole setup switches
            // polarity, otherwise polarity is set to false and the procedure restarts.
            Electricity.OnEdit += (o, ea) =>
            {
                try
                {
                    if (Sequence.IsAutoTest)
                    {
                        if (this.IsTwoPole)
                            this.ChangePolarity();
                        else
                        {
                            this.ChangePolarity(false);
                            this.Start();
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions from the polarity change or restart are logged so they do not
                    // escape the edit event.
                    Logger.LogException(exception);
                }
            };

            ElectricityRMS = new MeasuredValue("IBer. RMS", MeasuredValue.MilliAmpere)
            {
                FormatString = "#0.000",
                CurrentMeasurePV = GetMeasureValue<Single>("mw_ib_rms"),
                Thresholds =
                    {
                        new ProcedureThreshold(GetMeasureValue<Single>("gw_ib_rms")),
                        new ProcedureThreshold(
                            new ProcedureValue<Single>(IBerProcedure.GW_IB_MAX),
                            new ProcedureBitState(
                                GetControlValue<Byte>("mess_status"),
                                new ProcedureValue<Byte>((Byte)0x08), false, true),
                                true)
                    },
                PeakMeasurePV = GetMeasureValue<Single>("mw_ib_rms_peak"),
                Max = IBerProcedure.GW_IB_MAX,
                IsPrimary = true
            };
            // Runs the same steps as the Electricity handler but without its try/catch, so an
            // exception here reaches whatever raised OnEdit.
            ElectricityRMS.OnEdit += (o, ea) =>
            {
                if (Sequence.IsAutoTest)
                {
                    if (this.IsTwoPole)
                        this.ChangePolarity();
                    else
                    {
                        this.ChangePolarity(false);
                        this.Start();
                    }
                }
            };
            ElectricityAC = new MeasuredValue("IBer. AC", MeasuredValue.MilliAmpere)
            {
                FormatString = "#0.000",
                CurrentMeasurePV = GetMeasureValue<Single>("mw_ib_ac"),
                Thresholds =
                    {
                        new ProcedureThreshold(GetMeasureValue<Single>("gw_ib_ac")),
                        new ProcedureThreshold(
                            new ProcedureValue<Single>(IBerProcedure.GW_IB_MAX),
                            new ProcedureBitState(
                                GetControlValue<Byte>("mess_status"),
                                new ProcedureValue<Byte>((Byte)0x08), false, true),
                                true)
                    },
                PeakMeasurePV = GetMeasureValue<Single>("mw_ib_ac_peak"),
                Max = IBerProcedure.GW_IB_MAX,
                IsPrimary = true
            };
            ElectricityDC = new MeasuredValue("IBer. DC", MeasuredValue.MilliAmpere)
            {
                FormatString = "#0.000",
                CurrentMeasurePV = GetMeasureValue<Single>("mw_ib_dc"),
                Thresholds =
                    {
                        new ProcedureThreshold(GetMeasureValue<Single>("gw_ib_dc")),
                        new ProcedureThreshold(
                            new ProcedureValue<Single>(IBerProcedure.GW_IB_MAX),
                            new ProcedureBitState(
                                GetControlValue<Byte>("mess_status"),
                                new ProcedureValue<Byte>((Byte)0x08), false, true),
                                true)
                    },
                PeakMeasurePV = GetMeasureValue<Single>("mw_ib_dc_peak"),
                Max = IBerProcedure.GW_IB_MAX,
                IsPrimary = true
            };
            // Voltage has no thresholds and no peak value. Its name, visibility and primary flag
            // are changed in OnPreSetControlValues.
            Voltage = new MeasuredValue("Eingangsspg.", MeasuredValue.Volt)
            {
                FormatString = "#0.00",
                CurrentMeasurePV = GetMeasureValue<Single>("mw_uvers")
            };
            // FullList shows the RMS, AC and DC parts separately, and SimpleList shows only the
            // combined value. OnPreSetControlValues assigns one of them to Items.
            FullList = new List<MeasuredValue>
                {
                    ElectricityRMS,
                    ElectricityAC,
                    ElectricityDC,
                    Voltage
                };
            SimpleList = new List<MeasuredValue>
                {
                    Electricity,
                    Voltage
                };
        }

        #region Procedure

        public override STWriteSocket Threshold
        {
            get { return IBERThreshold.Instance.IBerAusg; }
        }
        public override STSocket DefaultThreshold
        {
            get { return IBERThreshold.Instance.DefaultThreshold; }
        }
        public override Byte RecognitionId
        {
            get { return 19; }
        }

        public override String Name { get { return "IBer-Schw."; } }

        /// <summary>
        /// Exposes Threshold1, which OnPreSetControlValues sets, for the info value bound by name
        /// in the constructor.
        /// </summary>
        public Single GrenzwertIber { get { return Threshold1; } }
        public String MeasureStr { get { return MeasureString; } }
        public override String RecognitionName { get { return "AusgIBer"; } }

        public override String HelpCategory { get { return "zeile_3_13"; } }
        /// <summary>
        /// The threshold category and list name come from IBerProcedure.Instance, so that instance
        /// must exist before these are read.
        /// </summary>
        public override String ThresholdCategory { get { return IBerProcedure.Instance.Name; } }
        public override String ThresholdListName { get { return IBerProcedure.Instance.ThresholdListName; } }

        /// <summary>
        /// DirectMeasure is checked first, so when both it and ThreePhasesMeasure are true the
        /// direct mask is returned. When neither is set, reading the mask throws.
        /// </summary>
        public override UInt64 BitMask
        {
            get
            {
                if (DirectMeasure)
                {
                    return 0x0002000000000000;
                }
                if (ThreePhasesMeasure)
                {
                    return 0x0100000000000000;
                }
                else
                    throw new Exception("Messverfahren nicht gesetzt!");
            }
        }
        public override UInt64 BitMask_2 { get { return 0; } }

        public override UInt64 BitMask_EV { get { return 0; } }
        public override UInt64 BitMask_Fehlertest { get { return 0; } }

        public override UInt16 AutotestTime
        {
            // Falls back to 5 when the active threshold list has no value for this test time.
            get { return (UInt16)(Sequence.Device.ActiveThresholdList.GW_Testzeit_iber_ausg ?? 5); }
        }

        public override bool IsGridActivated { get { return !LeakageCurrentMeasure; } }

        #region Automatic Polarity Change

        /// <summary>
        /// IsTwoPole and AllowPolarityChanges compute the same condition: not a leakage,
        /// three-phase or claw measurement, and polarity changes allowed in the active system data.
        /// </summary>
        public override Boolean IsTwoPole
        {
            get
            {
                return (!LeakageCurrentMeasure && !ThreePhasesMeasure && !ClawMeasure
                    && SystemData.Active.AllowPolarityChanges);
            }
        }
        /// <summary>
        /// Every start begins with polarity false, matching the ChangePolarity(false) call in the
        /// edit handlers.
        /// </summary>
        public override Nullable<bool> OnStartPolarity { get { return false; } }
        public override Boolean AllowPolarityChanges
        {
            get
            {
                return (!LeakageCurrentMeasure && !ThreePhasesMeasure && !ClawMeasure
                    && SystemData.Active.AllowPolarityChanges);
            }
        }
        public override Boolean RequirePolarityChange { get { return AllowPolarityChanges; } }

        #endregion

        /// <summary>
        /// Finishing is allowed only in auto test. For example, AutotestTime 0 or 6 allows it,
        /// while 5 allows it only when both ClawSpecific and ClawMeasure are true.
        /// </summary>
        public override Boolean AllowFinish { get { return Sequence.IsAutoTest && (AutotestTime == 0 || AutotestTime > 5 || (ClawSpecific && ClawMeasure)); } }
        /// <summary>
        /// A rerun needs both the ReRunTest setting and a ruleset where IsVDE_0544 is true.
        /// </summary>
        public override Boolean AllowTestReRun { get { return SystemData.Active.ReRunTest && Sequence.RuleSet.IsVDE_0544; } }

        protected override void OnPreSetControlValues()
        {
            // A lower limit of 0.03 applies only to difference or leakage measurements. Otherwise
            // null clears any limit left from an earlier run.
            ElectricityRMS.Min = DifferenceMeasure || LeakageCurrentMeasure ? 0.03f : (Single?)null;
            // Manual editing, and with it the OnEdit handlers, is enabled only for claw
            // measurements. The AC and DC values never get an edit flag here.
            ElectricityRMS.MayEdit = ClawMeasure;
            Electricity.Min = DifferenceMeasure || LeakageCurrentMeasure ? 0.03f : (Single?)null;
            Electricity.MayEdit = ClawMeasure;
            ElectricityAC.Min = DifferenceMeasure || LeakageCurrentMeasure ? 0.03f : (Single?)null;
            ElectricityDC.Min = DifferenceMeasure || LeakageCurrentMeasure ? 0.03f : (Single?)null;
            // The ShowElectricityParts setting is read on every call, so changing it takes effect
            // at the next preparation.
            Items = SystemData.Active.ShowElectricityParts ? FullList : SimpleList;
            Voltage.Name = LeakageCurrentMeasure ? "Prüfspannung" : "Eingangsspg.";
            // Voltage is hidden and non-primary for three-phase or claw measurements. Otherwise
            // both flags are set again, so a previous hide does not persist.
            if (ThreePhasesMeasure || ClawMeasure)
            {
                Voltage.Show = false;
                Voltage.IsPrimary = false;
            }
            else
            {
                Voltage.Show = true;
                Voltage.IsPrimary = true;
            }
            // Maev1Reset is set only when the current sequence is in MAEV1 mode 2 or 3 or is named
            // "EV". It is never cleared here.
            if (current != null && (current.isMaev1Mode2() || current.isMaev1Mode3() || current.Name.Equals("EV")))
                Maev1Reset = true;

            #region Schwellwert

            // Threshold1 is 0 unless RuleSet544 is true, in which case it takes the value of
            // IBER_gw_ib_544_ausg.
            Single th_iber_ausg = 0.0f;
		
            if (RuleSet544)
            {
                th_iber_ausg = IBERThreshold.Instance.IBER_gw_ib_544_ausg;
            }

            Threshold1 = th_iber_ausg;
            #endregion
        }
        public override void OnControlValuesReceive(ProcedureReceiver.ValuesReceivedEventArgs e)
        {
            try
            {
                // infoMessage stays null unless the PRCD branch sets it, so when AllowOwnMessages
                // is true each received update clears the displayed message.
                String infoMessage = null;
                if (ProcedureActive && (PRCDTest || EVMode2_Cable))
                {
                    if (PRCDIsOff)
                    {
                        // In MAEV1 mode 2 the sequencer thread is started only when it is not
                        // already running. The 20 ms sleep gives the new thread time to start
                        // before this handler returns.
                        if (current != null && current.isMaev1Mode2())
                        {
                            if (!Maev1TestPlanSeqRunning)
                            {
                                (new Thread(this.Maev1TestPlanSequencer) { Name = "EV-Thread" }).Start();
                                Thread.Sleep(20);
                            }
                        }
                        else
                        {
                            // A fresh event that nothing sets, so this blocks the receiving thread
                            // for the full second before the message is prepared.
                            new System.Threading.ManualResetEvent(false).WaitOne(1000);
                            infoMessage = Translator._("PRCD bitte einschalten!");
                        }
                    }
                }
                if (AllowOwnMessages)
                {
                    InfoMessage = infoMessage;
                    // The message is forwarded only to a remote super user and only when it is not
                    // null.
                    if (RemoteController.Instance.IsRemoteSuperUser())
                        if (infoMessage != null)
                            Error.Send("Look at screen:" + infoMessage);
                }
            }
            catch (Exception exception)
            {
                // Any failure while handling received values is logged and not rethrown, so the
                // receiver keeps running.
                Logger.LogException(exception);
            }
        }

        #endregion
    }
}

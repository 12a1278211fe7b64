/*
 * Models a functional test that measures the protective-conductor, leakage or touch current
 * together with input voltage, input current, real power and apparent power. The constructor
 * registers the named raw values, binds the displayed items to them and wires edit handlers that
 * restart, pause or switch polarity. Static flags on Procedure (measurement method, rule set,
 * protection class, EV type) steer the bit mask, displayed name, limits and polarity options.
 * OnPreSetControlValues recomputes these per run and writes the selected limit to
 * Procedure.Threshold1. The two receive handlers react to a switched-off PRCD and copy mains PE
 * current from MAEV1 data in EV three-phase mode.
 */
using UserDB = RENRIDOR.Core.Model.UserDB;
using Telveren;
using static Telveren.Globals;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Input;
/*using Maev1CommInterface.MAEV1;*/
using RENRIDOR.Core.Application.GaugeMessage;
using RENRIDOR.Core.Application.Remote;
using RENRIDOR.Core.Application.Sequencer;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.UserDB;
using System;
using System.Collections.Generic;
using System.Threading;

namespace RENRIDOR.Core.Application.Procedure
{
    public class FunctionalProcedure : Procedure
    {
        /// <summary>
        /// GW_IFEHLER_MAX serves both as a fixed threshold and as the display maximum of
        /// Electricity. These fields are public static and mutable, so any change affects every
        /// instance.
        /// </summary>
        public static float GW_IFEHLER_MAX = 25.0f;
        public static float GW_IFEHLER_SK1 = 3.5f;
        public static float GW_IFEHLER_SK2 = 0.5f;
        public static float GW_IFEHLER_SK1_751 = 0.5f;
        public static float GW_IFEHLER_SK2_751 = 0.1f;
        public static float GW_FUNKT_RESERVE1 = 0;
        public static float GW_FUNKT_RESERVE2 = 0;
        public static float GW_FUNKT_RESERVE3 = 0;
        public static float GW_FUNKT_RESERVE4 = 0;

        /// <summary>
        /// Overwritten by each constructor call, so it refers to the most recently created
        /// procedure.
        /// </summary>
        private static FunctionalProcedure instance;
        private ProcedureValue<byte> evaluation;
        private MeasuredValue functionalityOk;
        private MeasuredValue electricity;
        private MeasuredValue voltage;
        private MeasuredValue powerReal;
        private MeasuredValue electricityPeak;

        public static FunctionalProcedure Instance { get => instance; set => instance = value; }

        public ProcedureValue<byte> Evaluation
        {
            get => evaluation;
            set => evaluation = value;
        }

        public MeasuredValue FunctionalityOk
        {
            get => functionalityOk;
            set => functionalityOk = value;
        }

        public MeasuredValue Electricity
        {
            get => electricity;
            set => electricity = value;
        }

        public MeasuredValue Voltage
        {
            get => voltage;
            set => voltage = value;
        }

        public MeasuredValue ElectricityPeak
        {
            get => electricityPeak;
            set => electricityPeak = value;
        }

        public MeasuredValue PowerReal
        {
            get => powerReal;
            set => powerReal = value;
        }

        public MeasuredValue Power
        {
            get
            {
                return power;
            }

            set
            {
                power = value;
            }
        }
        private MeasuredValue power;

        public FunctionalProcedure()
        {
            Instance = this;

            // The "_peak" entries hold maxima for the value of the same name. "gw_funkt_ifehler"
            // is a limit value and is used below as a threshold, not as a reading.
            List<IProcedureValue> l = new List<IProcedureValue>();
            l.Add(new ProcedureValue<float>(0, "mw_funkt_u_l1"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_u_l1_peak"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_u_l2"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_u_l2_peak"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_u_l3"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_u_l3_peak"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_i_l1"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_i_l1_peak"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_i_l2"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_i_l2_peak"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_i_l3"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_i_l3_peak"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_ifehler"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_ifehler_peak"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_p"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_p_peak"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_s"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_s_peak"));
            l.Add(new ProcedureValue<float>(0, "gw_funkt_ifehler"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_test_ok"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_reserve1"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_reserve2"));
            l.Add(new ProcedureValue<float>(0, "mw_funkt_reserve3"));
            MeasuredValues = l;

            // Starts at 1, the same byte the OK bit state below compares against.
            this.Evaluation = new ProcedureValue<byte>(1, "State");

            this.FunctionalityOk = new MeasuredValue("Beurteilung", MeasuredValue.None);
            FunctionalityOk.MayEdit = true;
            FunctionalityOk.IsBool = true;
            FunctionalityOk.MeasureState = new ProcedureBitState(Evaluation, new ProcedureValue<byte>(1));
            FunctionalityOk.IsPrimary = true;
            // Runs after the user edits the verdict. A non-OK verdict pauses the run unless claw
            // measurement is active, then asks for a remark.
            FunctionalityOk.OnEdit += (o, ea) =>
            {
                Action<string> action = null;
                try
                {
                    if (!FunctionalityOk.Ok.Value)
                    {
                        if (!Procedure.ClawMeasure)
                        {
                            Pause();
                        }
                        // action is still null here, so the delegate is always created.
                        if (action == null)
                            action = delegate (string remark)
                            {
                                try
                                {
                                    Thread currentThread = Thread.CurrentThread;
                                    Logger.Debug(string.Format("{0} FunctionalProcedure thread information ", currentThread.Name) + string.Format("   Background: {0} ", currentThread.IsBackground) + string.Format("   Thread ID: {0} ", currentThread.ManagedThreadId));
                                    // The remark is stored on the sequence before the restart, so
                                    // the new run carries it.
                                    Sequence.Remark = remark;
                                    if (!Procedure.ClawMeasure)
                                    {
                                        // Restarts with the autotest time and superSoftReset set.
                                        Start(AutotestTime, false, true);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger.LogException(ex);
                                }
                            };
                        // Opens the keyboard input prefilled with the device's current remark. The
                        // delegate runs later with the entered text, not inside this handler.
                        KeyboardForm.GetValue(action, "Bemerkung", Sequence.Device.Geraete_Bemerkung);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            };
            FunctionalityOk.FixPosition = true;

            // Named from MeasureName at construction time; OnPreSetControlValues renames it,
            // because the rule-set and protection-class flags may differ by then.
            this.Electricity = new MeasuredValue(MeasureName, MeasuredValue.MilliAmpere);
            Electricity.FormatString = "#0.000";
            Electricity.CurrentMeasurePV = GetMeasureValue<float>("mw_funkt_ifehler");
            // The first limit comes from the device value "gw_funkt_ifehler". The second is the
            // fixed 25 mA limit, tied to bit state 8 of the "mess_status" control value.
            Electricity.Thresholds.Add(new ProcedureThreshold(GetMeasureValue<float>("gw_funkt_ifehler")));
            Electricity.Thresholds.Add(new ProcedureThreshold(new ProcedureValue<float>(GW_IFEHLER_MAX), new ProcedureBitState(GetControlValue<byte>("mess_status"), new ProcedureValue<byte>(8), false, true), true));
            Electricity.PeakMeasurePV = GetMeasureValue<float>("mw_funkt_ifehler_peak");
            Electricity.IsPrimary = true;
            // In an auto test, editing the current either switches polarity for two-pole tests or
            // restarts with superSoftReset and clawInput set.
            Electricity.OnEdit += (o, ea) =>
            {
                try
                {
                    if (Sequence.IsAutoTest)
                    {
                        if (IsTwoPole)
                            ChangePolarity();
                        else
                        {
                            Start(0, false, true, false, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            };

            this.Voltage = new MeasuredValue("Eingangsspg.", MeasuredValue.Volt);
            Voltage.FormatString = "##0.0";
            Voltage.CurrentMeasurePV = GetMeasureValue<float>("mw_funkt_u_l1");
            Voltage.PeakMeasurePV = GetMeasureValue<float>("mw_funkt_u_l1_peak");
            Voltage.IsPrimary = true;

            this.ElectricityPeak = new MeasuredValue("Eingangsstrom", MeasuredValue.Ampere);
            ElectricityPeak.FormatString = "#0.000";
            ElectricityPeak.CurrentMeasurePV = GetMeasureValue<float>("mw_funkt_i_l1");
            ElectricityPeak.PeakMeasurePV = GetMeasureValue<float>("mw_funkt_i_l1_peak");
            ElectricityPeak.IsPrimary = true;

            this.PowerReal = new MeasuredValue("Wirkleistung", MeasuredValue.Watt);
            PowerReal.FormatString = "##0.0";
            PowerReal.CurrentMeasurePV = GetMeasureValue<float>("mw_funkt_p");
            PowerReal.PeakMeasurePV = GetMeasureValue<float>("mw_funkt_p_peak");
            PowerReal.IsPrimary = true;

            this.Power = new MeasuredValue("Scheinleistung", MeasuredValue.VoltAmpere);
            Power.FormatString = "##0.0";
            Power.CurrentMeasurePV = GetMeasureValue<float>("mw_funkt_s");
            Power.PeakMeasurePV = GetMeasureValue<float>("mw_funkt_s_peak");
            Power.IsPrimary = true;

            List<MeasuredValue> ll = new List<MeasuredValue>();
            ll.Add(FunctionalityOk);
            ll.Add(Electricity);
            ll.Add(Voltage);
            ll.Add(ElectricityPeak);
            ll.Add(PowerReal);
            ll.Add(Power);
            Items = ll;
        }

        /// <summary>
        /// Both socket properties come from the IABL threshold singleton, whatever the protection
        /// class.
        /// </summary>
        public override STWriteSocket Threshold => IABLThreshold.Instance.IABL;
        public override STSocket DefaultThreshold => IABLThreshold.Instance.DefaultThreshold;

        public override byte RecognitionId => 8;

        public override string Name
        {
            get
            {
                return "Funkt.";
            }
        }

        public override string RecognitionName => "Funkt";

        public override string HelpCategory => "zeile_3_9";

        public float GrenzwertIPE
        {
            get
            {
                return Procedure.Threshold1;
            }
        }

        public string MeasureStr
        {
            get
            {
                return Procedure.MeasureString;
            }
        }

        public override string ThresholdCategory
        {
            get
            {
                // Protection class 2 borrows limits from the IBer procedure, otherwise from IAbl.
                return Procedure.ProtectionClass2 ? IBerProcedure.Instance.Name : IAblProcedure.Instance.Name;
            }
        }

        public override string ThresholdListName
        {
            get
            {
                return Procedure.ProtectionClass2 ? IBerProcedure.Instance.ThresholdListName : IAblProcedure.Instance.ThresholdListName;
            }
        }

        /// <summary>
        /// The first matching flag wins, in this order. Example: with DifferenceMeasure and
        /// ClawMeasure both set, the result is 0x20000. With no method flag set, this throws.
        /// </summary>
        public override ulong BitMask
        {
            get
            {
                if (Procedure.DifferenceMeasure)
                    return 0x20000UL;
                if (Procedure.ClawMeasure)
                    return 0x40000UL;
                if (Procedure.DirectMeasure)
                    return 0x4000000000000UL;
                if (Procedure.ThreePhasesMeasure)
                    return 0x10000000000000UL;
                if (RENRIDOR.Core.Application.Procedure.Procedure.MA3Extension)
                    return 0x2000000000000000UL;
                throw new Exception("Messverfahren nicht gesetzt!");
            }
        }

        public override ulong BitMask_2
        {
            get
            {
                return 0x0;
            }
        }

        public override ulong BitMask_EV
        {
            get
            {
                return 0x0;
            }
        }

        public override ulong BitMask_Fehlertest
        {
            get
            {
                return 0x0;
            }
        }

        public override ushort AutotestTime
        {
            get
            {
                // The list value is a nullable long; when it is absent, 5 seconds is used.
                return (ushort)(this.Sequence.Device.ActiveThresholdList.GW_Testzeit_funkt ?? 5L);
            }
        }

        public string MeasureName
        {
            get
            {
                // RuleSet751 is checked first, so under that rule set class 2 still shows "IAbl.".
                if (Procedure.RuleSet751)
                {
                    return "IAbl.";
                }
                else if (Procedure.ProtectionClass2)
                {
                    return "IBer.";
                }
                else
                {
                    return "IPE";
                }
            }
        }

        public override bool IsGridActivated
        {
            get
            {
                return !Procedure.LeakageCurrentMeasure;
            }
        }

        public override bool IsTwoPole
        {
            get
            {
                // Same conditions as AllowPolarityChanges. For EV devices, only single-phase types
                // qualify; EvType 0 always passes this part.
                return !Procedure.LeakageCurrentMeasure && !RENRIDOR.Core.Application.Procedure.Procedure.MA3Extension && !Procedure.ThreePhasesMeasure && !Procedure.ClawMeasure && UserDB.SystemData.Active.AllowPolarityChanges && ((Procedure.EvType != 0 && Procedure.isEV1phase) || Procedure.EvType == 0);
            }
        }

        public override bool AllowPolarityChanges
        {
            get
            {
                return !Procedure.LeakageCurrentMeasure && !Procedure.ThreePhasesMeasure && !Procedure.ClawMeasure && !RENRIDOR.Core.Application.Procedure.Procedure.MA3Extension && UserDB.SystemData.Active.AllowPolarityChanges && ((Procedure.EvType != 0 && Procedure.isEV1phase) || Procedure.EvType == 0);
            }
        }

        public override bool RequirePolarityChange
        {
            get
            {
                return AllowPolarityChanges;
            }
        }

        public override bool AllowFinish
        {
            get
            {
                // Example: AutotestTime 5 gives false unless claw-specific claw measurement
                // applies; 0 or 6 gives true. Outside auto test, always false.
                return Sequence.IsAutoTest && ((AutotestTime == 0 || AutotestTime > 5) || (TestProcedure.ClawSpecific && Procedure.ClawMeasure));
            }
        }

        public override bool AllowTestReRun
        {
            get
            {
                // Re-runs need both the system setting and an SK2 protection class.
                return (UserDB.SystemData.Active.ReRunTest && Sequence.ProtectionClass.IsSK2);
            }
        }

        public override bool AllowPassThrough
        {
            get
            {
                // Pass-through is offered only in MAEV1 mode 2 and never in the debug automatic
                // test mode.
                return (Procedure.current != null && Procedure.current.isMaev1Mode2()) && !TelverenForm.DEBUG_AUTOMATIC_TEST_MODE;
            }
        }

        public override bool? OnStartPolarity
        {
            get
            {
                return null;
            }
        }

        protected override void OnPreSetControlValues()
        {
            // The info rows bind by property name ("GrenzwertIPE", "MeasureStr") to properties of
            // this class. Clearing first avoids duplicates on repeated setup.
            InfoValues.Clear();
            InfoValues.Add(new InfoValue(this, "Grenzwert " + MeasureName, "GrenzwertIPE", "0.0## mA"));
            InfoValues.Add(new InfoValue(this, "Messverfahren", "MeasureStr", null));
            this.Electricity.Name = MeasureName;
            MeasuredValue mv = this.Electricity;
            // No upper display limit in claw measurement, else 25. The 0.03 minimum applies only
            // to three-phase, difference or leakage-current measurement.
            mv.Max = Procedure.ClawMeasure ? ((float?)null) : ((float?)GW_IFEHLER_MAX);
            mv = this.Electricity;
            mv.Min = !Procedure.ThreePhasesMeasure && !Procedure.DifferenceMeasure && !Procedure.LeakageCurrentMeasure ? ((float?)null) : ((float?)0.03f);
            // The current can be entered by hand only in claw measurement, which is what makes its
            // OnEdit handler reachable.
            this.Electricity.MayEdit = Procedure.ClawMeasure;
            // The secondary readings are hidden and not primary for three-phase, claw and MA3
            // measurement, and restored otherwise, so the state never carries over between runs.
            if (Procedure.ThreePhasesMeasure || Procedure.ClawMeasure || RENRIDOR.Core.Application.Procedure.Procedure.MA3Extension)
            {
                this.ElectricityPeak.Show = false;
                this.Voltage.Show = false;
                this.PowerReal.Show = false;
                this.Power.Show = false;
                this.ElectricityPeak.IsPrimary = false;
                this.Voltage.IsPrimary = false;
                this.PowerReal.IsPrimary = false;
                this.Power.IsPrimary = false;
            }
            else
            {
                this.ElectricityPeak.Show = true;
                this.Voltage.Show = true;
                this.PowerReal.Show = true;
                this.Power.Show = true;
                this.ElectricityPeak.IsPrimary = true;
                this.Voltage.IsPrimary = true;
                this.PowerReal.IsPrimary = true;
                this.Power.IsPrimary = true;
            }
            // Requests a MAEV1 reset when the current procedure is MAEV1 mode 2 or 3, or is named
            // "EV".
            if (Procedure.current != null && (Procedure.current.isMaev1Mode2() || Procedure.current.isMaev1Mode3() || Procedure.current.Name.Equals("EV")))
                Procedure.Maev1Reset = true;

            // Chooses the limit by rule set and protection class. 751 uses IABL for both classes;
            // 544 and the default use IBER for class 2 and IABL for class 1. The result is stored
            // in the shared Threshold1, which GrenzwertIPE reads back.
            float value = 0;
            if (Procedure.RuleSet751)
            {
                if (RENRIDOR.Core.Application.Procedure.Procedure.ProtectionClass2)
                {
                    value = GaugeMessage.IABLThreshold.Instance.IABL_gw_sk2_751;
                }
                else
                {
                    value = GaugeMessage.IABLThreshold.Instance.IABL_gw_sk1_751;
                }
            }
            else if (Procedure.RuleSet544)
            {
                if (RENRIDOR.Core.Application.Procedure.Procedure.ProtectionClass2)
                {
                    value = GaugeMessage.IBERThreshold.Instance.IBER_gw_ib_544;
                }
                else
                {
                    value = GaugeMessage.IABLThreshold.Instance.IABL_gw_sk1_544;
                }
            }
            else
            {
                if (RENRIDOR.Core.Application.Procedure.Procedure.ProtectionClass2)
                {
                    value = GaugeMessage.IBERThreshold.Instance.IBER_gw_ib_701;
                }
                else
                {
                    value = GaugeMessage.IABLThreshold.Instance.IABL_gw_sk1_701;
                }
            }
            RENRIDOR.Core.Application.Procedure.Procedure.Threshold1 = value;
        }

        public override void OnControlValuesReceive(ProcedureReceiver.ValuesReceivedEventArgs e)
        {
            try
            {
                string infoMessage = null;
                if (RENRIDOR.Core.Application.Procedure.Procedure.ProcedureActive)
                {
                    if (RENRIDOR.Core.Application.Procedure.Procedure.PRCDTest || RENRIDOR.Core.Application.Procedure.Procedure.EVMode2_Cable)
                    {
                        if (RENRIDOR.Core.Application.Procedure.Procedure.PRCDIsOff)
                        {
                            // In MAEV1 mode 2, a switched-off PRCD starts the EV test-plan
                            // sequencer on its own thread, unless it is already running.
                            if (RENRIDOR.Core.Application.Procedure.Procedure.current != null && RENRIDOR.Core.Application.Procedure.Procedure.current.isMaev1Mode2())
                            {
                                if (!RENRIDOR.Core.Application.Procedure.Procedure.Maev1TestPlanSeqRunning)
                                {
                                    new Thread(Maev1TestPlanSequencer)
                                    {
                                        Name = "EV-Thread"
                                    }.Start();
                                    // A short pause after starting the thread, on the receiving
                                    // thread.
                                    Thread.Sleep(20);
                                }
                            }
                            else
                            {
                                // Waiting on a never-signalled event blocks this receive call for
                                // one second before asking the user to switch the PRCD on.
                                new ManualResetEvent(false).WaitOne(1000);
                                infoMessage = Translator._("PRCD bitte einschalten!");
                            }
                        }
                    }
                }
                if (AllowOwnMessages)
                {
                    // Assigned even when null, which clears an earlier message once the PRCD
                    // condition no longer holds.
                    this.InfoMessage = infoMessage;
                    if (RemoteController.Instance.IsRemoteSuperUser())
                        if (infoMessage != null)
                            RemoteProtocol.Error.Send("Look at screen:" + infoMessage);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public override void OnMeasureValuesReceive(ProcedureReceiver.ValuesReceivedEventArgs e)
        {
            try
            {
                // In EV mode 2 three-phase type 2, current and peak are overwritten with the mains
                // PE values from the MAEV1 data, then the display is refreshed.
                if (RENRIDOR.Core.Application.Procedure.Procedure.EVMode2_3PH_Typ2)
                {
                    this.Electricity.CurrentMeasurePV.Value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.MainsMwDat.mw_ipe_mains;
                    this.Electricity.PeakMeasurePV.Value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.MainsMwDat.mw_ipe_mains_max;
                    this.Electricity.RefreshData();
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public override void OnStop()
        {
        }
    }
}

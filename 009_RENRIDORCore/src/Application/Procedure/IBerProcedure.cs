/*
 * Defines the "IBer." current-measurement procedure. The constructor registers fourteen named
 * float slots and builds current and voltage displays from them, with thresholds and an edit
 * handler. Before control values are set, OnPreSetControlValues chooses which display list is
 * shown, their bounds and the limit for the active rule set. The measurement-method flags drive
 * BitMask, the polarity properties and grid activation. OnControlValuesReceive handles the PRCD
 * and EV mode-2 cases while the procedure is active. The static Instance and the static GW_ limits
 * are shared by every instance.
 */
using System.Windows.Forms;

using Telveren.Core;
using Telveren.Core.IO;
using Telveren.Core.Gui;
using Telveren.Core.Language;
using Telveren.Core.I2C.Controls;

using Briberen.STSystem;
using System.Collections.Generic;
using System;
using RENRIDOR.Core.Application.GaugeMessage;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.UserDB;
using RENRIDOR.Core;

namespace RENRIDOR.Core.Application.Procedure
{
    /// <summary>
    /// Procedure for the current test; the latest constructed instance is reachable through the
    /// static Instance.
    /// </summary>
    public class IBerProcedure : Procedure
    {
        /// <summary>
        /// der aktuelle Pruefschritt
        /// </summary>
        public static IBerProcedure Instance { get; set; }


        /// <summary>
        /// Static limits shared by all instances. GW_IB_MAX is the upper bound for the current
        /// values, which are created in milliampere units.
        /// </summary>
        public static float GW_IB_MAX = 25f;
        public static float GW_ID_SK1 = 3.5f;
        public static float GW_ID_SK2 = 0.5f;
        public static float GW_IB = 0.5f;
        public static float GW_IB_SCHW = 0.5f;
        public static float IB_SCHW_AUSG = 10f;
        public static float GW_IB_RESERVE1 = 0f;
        public static float GW_IB_RESERVE2 = 0f;

        /// <summary>
        /// Four views of the current. Electricity and ElectricityRMS both read mw_ib_rms;
        /// Electricity is used in SimpleList and ElectricityRMS in FullList.
        /// </summary>
        public RENRIDOR.Core.Model.MeasuredValue Electricity { get; set; }
        public RENRIDOR.Core.Model.MeasuredValue ElectricityRMS { get; set; }
        public RENRIDOR.Core.Model.MeasuredValue ElectricityAC { get; set; }
        public RENRIDOR.Core.Model.MeasuredValue ElectricityDC { get; set; }

        public RENRIDOR.Core.Model.MeasuredValue Voltage { get; set; }

        /// <summary>
        /// OnPreSetControlValues assigns one of these two lists to Items.
        /// </summary>
        public List<RENRIDOR.Core.Model.MeasuredValue> FullList { get; set; }
        public List<RENRIDOR.Core.Model.MeasuredValue> SimpleList { get; set; }

        /// <summary>
        /// Ctor
        /// </summary>
        public IBerProcedure()
        {
            // Each construction overwrites the static Instance, so the last instance created wins.
            Instance = this;

            // Every name passed to GetMeasureValue below appears in this list, which is why the
            // list is built first.
            MeasuredValues = new List<IProcedureValue>()
                {
    new ProcedureValue<float>(0, "mw_ib_rms"),
    new ProcedureValue<float>(0, "mw_ib_rms_peak"),
    new ProcedureValue<float>(0, "mw_ib_ac"),
    new ProcedureValue<float>(0, "mw_ib_ac_peak"),
    new ProcedureValue<float>(0, "mw_ib_dc"),
    new ProcedureValue<float>(0, "mw_ib_dc_peak"),
    new ProcedureValue<float>(0, "mw_uvers"),
    new ProcedureValue<float>(0, "gw_ib_rms"),
    new ProcedureValue<float>(0, "gw_ib_ac"),
    new ProcedureValue<float>(0, "gw_ib_dc"),
    new ProcedureValue<float>(0, "mw_ib_reserve1"),
    new ProcedureValue<float>(0, "mw_ib_reserve2"),
    new ProcedureValue<float>(0, "mw_ib_reserve3"),
    new ProcedureValue<float>(0, "mw_ib_reserve4"),
                };

            Electricity = new RENRIDOR.Core.Model.

                MeasuredValue("IBer.", RENRIDOR.Core.Model.MeasuredValue.MilliAmpere);
            Electricity.FormatString = "#0.000";

            Electricity.CurrentMeasurePV = GetMeasureValue<float>("mw_ib_rms");
            // The first threshold follows the gw_ib_rms slot, so its limit changes when that
            // slot's value changes.
            Electricity.Thresholds.Add(new ProcedureThreshold(GetMeasureValue<float>("gw_ib_rms")));
            // The second threshold is fixed at GW_IB_MAX and gated by a bit state on the
            // mess_status control value with 8. The float is passed by value, so a later change to
            // GW_IB_MAX does not reach this threshold.
            Electricity.Thresholds.Add(new ProcedureThreshold(new ProcedureValue<float>(GW_IB_MAX), new ProcedureBitState(GetControlValue<byte>("mess_status"), new ProcedureValue<byte>(8), false, true), true));
            Electricity.PeakMeasurePV = GetMeasureValue<float>("mw_ib_rms_peak");


            Electricity.IsPrimary = true;
            // Editing is possible only when MayEdit is true, which OnPreSetControlValues sets for
            // claw measurement. In autotest, a two-pole setup calls ChangePolarity(null);
            // otherwise polarity is set to false and the test starts. Exceptions are logged and
            // not rethrown.
            Electricity.OnEdit += (o, ea) =>
            {
                try
                {
                    if (Sequence.IsAutoTest)
                    {
                        if (IsTwoPole)
                        {
                            ChangePolarity(null);
                        }
                        else
                        {
                            ChangePolarity(false);
                            Start();
                        }
                    }
                }
                catch (Exception exc) { Telveren.Globals.Logger.LogException(exc); }
            };

            ElectricityRMS = new RENRIDOR.Core.Model.MeasuredValue("IBer. RMS", RENRIDOR.Core.Model.MeasuredValue.MilliAmpere);
            ElectricityRMS.FormatString = "#0.000";

            ElectricityRMS.CurrentMeasurePV = GetMeasureValue<float>("mw_ib_rms");
            ElectricityRMS.Thresholds.Add(new ProcedureThreshold(GetMeasureValue<float>("gw_ib_rms")));
            ElectricityRMS.Thresholds.Add(new ProcedureThreshold(new ProcedureValue<float>(GW_IB_MAX), new ProcedureBitState(GetControlValue<byte>("mess_status"), new ProcedureValue<byte>(8), false, true), true));
            ElectricityRMS.PeakMeasurePV = GetMeasureValue<float>("mw_ib_rms_peak");

            ElectricityRMS.IsPrimary = true;
            // Same handler as on Electricity, so either display behaves the same when edited.
            ElectricityRMS.OnEdit += (o, ea) =>
            {
                try
                {
                    if (Sequence.IsAutoTest)
                    {
                        if (IsTwoPole)
                        {
                            ChangePolarity(null);
                        }
                        else
                        {
                            ChangePolarity(false);
                            Start();
                        }
                    }
                }
                catch (Exception exc) { Telveren.Globals.Logger.LogException(exc); }
            };

            // AC and DC carry no thresholds, peak slot or edit handler, so they only display
            // values.
            ElectricityAC = new RENRIDOR.Core.Model.MeasuredValue("IBer. AC", RENRIDOR.Core.Model.MeasuredValue.MilliAmpere);
            ElectricityAC.FormatString = "#0.000";

            ElectricityAC.CurrentMeasurePV = GetMeasureValue<float>("mw_ib_ac");
            ElectricityAC.IsPrimary = true;

            ElectricityDC = new RENRIDOR.Core.Model.MeasuredValue("IBer. DC", RENRIDOR.Core.Model.MeasuredValue.MilliAmpere);
            ElectricityDC.FormatString = "#0.000";

            ElectricityDC.CurrentMeasurePV = GetMeasureValue<float>("mw_ib_dc");
            ElectricityDC.IsPrimary = true;

            // OnPreSetControlValues can rename this to "Prüfspannung" for leakage-current
            // measurement.
            Voltage = new RENRIDOR.Core.Model.MeasuredValue("Eingangsspg.", RENRIDOR.Core.Model.MeasuredValue.Volt);
            Voltage.FormatString = "#0.00";

            Voltage.CurrentMeasurePV = GetMeasureValue<float>("mw_uvers");

            // Detailed view: RMS, AC, DC and voltage.
            FullList = new List<RENRIDOR.Core.Model.MeasuredValue>
            {
                ElectricityRMS, ElectricityAC, ElectricityDC,
                Voltage
            };

            // Reduced view: one current value and voltage.
            SimpleList = new List<RENRIDOR.Core.Model.MeasuredValue>
            {
                Electricity,
                Voltage
            };
        }

        public override RENRIDOR.Core.Application.GaugeMessage.STWriteSocket Threshold
        {
            // Both threshold sockets come from the IBERThreshold singleton, not from this
            // instance.
            get { return RENRIDOR.Core.Application.GaugeMessage.IBERThreshold.Instance.IBer; }
        }
        public override RENRIDOR.Core.Application.GaugeMessage.STSocket DefaultThreshold
        {
            get { return RENRIDOR.Core.Application.GaugeMessage.IBERThreshold.Instance.DefaultThreshold; }
        }

        public override byte RecognitionId { get { return 0x07; } }
        /// <summary>
        /// der Name der Pruefung
        /// </summary>
        public override string Name { get { return "IBer."; } }
        /// <summary>
        /// der Name der Pruefung auf der Anzeige (An-, Entwicklung)
        /// </summary>
        public override string RecognitionName { get { return "IBer"; } }

        public override string ThresholdCategory
        {
            // Reads Name through the static Instance rather than this. Name is a constant, so the
            // result is "IBer." either way.
            get { return Instance.Name; }
        }
        public override string HelpCategory { get { return "zeile_3_6"; } }

        /// <summary>
        /// Bound by the property name "GrenzwertIber" in OnPreSetControlValues, so a rename must
        /// change that string too.
        /// </summary>
        public float GrenzwertIber { get { return Threshold1; } }

        /// <summary>
        /// der Pruefstring (welche Messung)
        /// </summary>
        public string MeasureStr { get { return MeasureString; } }

        public override ulong BitMask
        {
            get
            {
                // The first set flag wins in this order. For example, DifferenceMeasure and
                // DirectMeasure both true gives IBKorrektur. With no flag set, reading the
                // property throws.
                if (DifferenceMeasure)
                    return (ulong)eDatex_Steuerbit1.IBKorrektur;
                else if (DirectMeasure)
                    return (ulong)eDatex_Steuerbit1.IB;
                else if (ClawMeasure)
                    return (ulong)eDatex_Steuerbit1.Haenkeln;
                else if (LeakageCurrentMeasure)
                    return (ulong)eDatex_Steuerbit1.IA;
                else if (ThreePhasesMeasure)
                    return (ulong)eDatex_Steuerbit1.DreiPhasenPowercheck;
                else if (MA3LeakageCurrentMeasure)
                    return (ulong)eDatex_Steuerbit1.IA_MessAdapter3;

                else throw new Exception("Messverfahren nicht gesetzt!");
            }
        }
        /// <summary>
        /// This procedure sets no bits in the second mask, the EV mask or the error-test mask.
        /// </summary>
        public override ulong BitMask_2 { get { return 0; } }
        public override ulong BitMask_EV { get { return 0; } }
        public override ulong BitMask_Fehlertest { get { return 0; } }



        /// <summary>
        /// A null test-time threshold falls back to 5.
        /// </summary>
        public override ushort AutotestTime => (ushort)(Sequence.Device.ActiveThresholdList.GW_Testzeit_iber ?? 5);

        public override bool IsGridActivated
        {
            get
            {
                // The grid stays off for both leakage-current methods.
                return !(LeakageCurrentMeasure || MA3LeakageCurrentMeasure);
            }
        }
        public override bool IsTwoPole
        {
            get
            {
                // False if any listed method is active, if polarity changes are disabled
                // system-wide, or if an EV type is set that is not single-phase. For example,
                // EvType 2 with isEV1phase false gives false.
                return !(
                    LeakageCurrentMeasure ||
                    MA3LeakageCurrentMeasure ||
                    ThreePhasesMeasure ||
                    ClawMeasure ||
                    !SystemData.Active.AllowPolarityChanges ||
                    (EvType != 0 && !isEV1phase));
            }
        }
        public override bool AllowPolarityChanges
        {
            get
            {
                // Uses the same conditions as IsTwoPole, so the two always agree.
                return !(
                    LeakageCurrentMeasure ||
                    ThreePhasesMeasure ||
                    ClawMeasure ||
                    MA3LeakageCurrentMeasure ||
                    !SystemData.Active.AllowPolarityChanges ||
                    (EvType != 0 && !isEV1phase));
            }

        }
        /// <summary>
        /// A polarity change is required exactly when one is allowed.
        /// </summary>
        public override bool RequirePolarityChange
        {
            get
            {
                return AllowPolarityChanges;
            }
        }
        /// <summary>
        /// Requires autotest, plus either a test time of 0 or above 5, or claw-specific claw
        /// measurement. With AutotestTime 5, finishing is refused unless the claw case holds; with
        /// 6 or 0 it is allowed.
        /// </summary>
        public override bool AllowFinish => Sequence.IsAutoTest && (!(AutotestTime != 0 && AutotestTime <= 5) || (TestProcedure.ClawSpecific && ClawMeasure));
        /// <summary>
        /// Re-runs are refused for protection class SK3 and for the VDE 0751 rule set, even when
        /// enabled system-wide.
        /// </summary>
        public override bool AllowTestReRun => SystemData.Active.ReRunTest && !Sequence.ProtectionClass.IsSK3 && !Sequence.RuleSet.IsVDE_0751;

        /// <summary>
        /// The test starts with polarity false.
        /// </summary>
        public override bool? OnStartPolarity => false;

        /// <summary>
        /// Testtypeninfo
        /// </summary>
        public String TestType
        {
            get
            {
                // Bound by the property name "TestType" in the PRCD info line.
                return "IBer.";
            }
        }
        /// <summary>
        /// Fügt neue Text in dem rechten unter Textbox hinzu
        /// </summary>
        protected override void OnPreSetControlValues()
        {
            // Clearing first keeps repeated calls from adding duplicate info lines. Each InfoValue
            // binds to a property of this object by its name string.
            InfoValues.Clear();
            if (PRCDTest)
            {
                InfoValues.Add(new InfoValue(this, "Prüfung", "TestType"));
            }
            InfoValues.Add(new InfoValue(this, "Grenzwert IBer.", "GrenzwertIber", "0.00# mA"));
            InfoValues.Add(new InfoValue(this, "Messverfahren", "MeasureStr"));

            // Claw measurement has no upper bound. Difference and leakage-current measurement get
            // a lower bound of 0.03; other methods have none.
            Electricity.Max = ClawMeasure ? null : (float?)GW_IB_MAX;
            Electricity.Min = DifferenceMeasure || LeakageCurrentMeasure ? (float?)0.03f : null;
            // Only claw measurement allows manual entry, which triggers the OnEdit handler.
            Electricity.MayEdit = ClawMeasure;

            ElectricityRMS.Max = ClawMeasure ? null : (float?)GW_IB_MAX;
            ElectricityRMS.Min = DifferenceMeasure || LeakageCurrentMeasure ? (float?)0.03f : null;

            ElectricityRMS.MayEdit = ClawMeasure;

            ElectricityAC.Max = ClawMeasure ? null : (float?)GW_IB_MAX;
            ElectricityAC.Min = DifferenceMeasure || LeakageCurrentMeasure ? (float?)0.03f : null;

            ElectricityDC.Max = ClawMeasure ? null : (float?)GW_IB_MAX;
            ElectricityDC.Min = DifferenceMeasure || LeakageCurrentMeasure ? (float?)0.03f : null;

            Voltage.Name = LeakageCurrentMeasure ? "Prüfspannung" : "Eingangsspg.";

            // PRCD tests and systems that hide the current parts show the reduced list.
            Items = PRCDTest || !SystemData.Active.ShowElectricityParts ? SimpleList : FullList;

            // Voltage is hidden and not primary for three-phase and claw measurement.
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

            // Sets Maev1Reset for the mode-2, mode-3 and "EV" cases; it is never cleared here.
            if (current != null && (current.isMaev1Mode2() || current.isMaev1Mode3() || current.Name.Equals("EV"))) Maev1Reset = true;

            // The limit stays 0 when neither rule set applies. If both flags are set, the 701/702
            // value wins.
            float threshold = 0;
            if (RuleSet701_702)
            {
                threshold = IBERThreshold.Instance.IBER_gw_ib_701;
            }
            else if (RuleSet544)
            {
                threshold = IBERThreshold.Instance.IBER_gw_ib_544;
            }
            // Threshold1 also feeds GrenzwertIber in the info line.
            Threshold1 = threshold;
        }

        /// <summary>
        /// Auswertung der Messdaten
        /// </summary>
        public override void OnControlValuesReceive(ProcedureReceiver.ValuesReceivedEventArgs e)
        {
            try
            {
                string info = null;
                // Only runs while the procedure is active and either a PRCD test or an EV mode-2
                // cable test is running.
                if (ProcedureActive && (PRCDTest || EVMode2_Cable))
                {
                    if (PRCDIsOff)
                    {
                        if (current != null && current.isMaev1Mode2())
                        {
                            // Starts the EV sequencer thread only if one is not already running,
                            // then pauses this thread for 20 ms.
                            if (!Maev1TestPlanSeqRunning)
                            {
                                new System.Threading.Thread(new System.Threading.ThreadStart(Maev1TestPlanSequencer))
                                { Name = "EV-Thread" }.Start();
                                System.Threading.Thread.Sleep(20);
                            }
                        }
                        else
                        {
                            // Blocks the receiving thread for one second before asking the user to
                            // switch the PRCD on.
                            new System.Threading.ManualResetEvent(false).WaitOne(1000);
                            info = Telveren.Globals.Translator._("PRCD bitte einschalten!");
                        }
                    }
                }
                // When own messages are allowed, a null info clears any earlier message.
                if (AllowOwnMessages)
                {
                    InfoMessage = info;
                    // A remote super user also gets the text, prefixed with "Look at screen:".
                    if (RENRIDOR.Core.Application.Remote.RemoteController.Instance.IsRemoteSuperUser() && info != null)
                    {
                        RENRIDOR.Core.Application.Remote.RemoteProtocol.Error.Send("Look at screen:" + info);
                    }
                }
            }
            catch (Exception exc) { Telveren.Globals.Logger.LogException(exc); }
        }


        /// <summary>
        /// No stop-specific handling is needed for this procedure.
        /// </summary>
        public override void OnStop()
        {
        }
    }
}

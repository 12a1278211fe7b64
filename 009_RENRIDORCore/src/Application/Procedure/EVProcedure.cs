/*
 * Runs an electric-vehicle charging test: it defines result rows for six test layouts, loads the
 * limits they are judged against, and reacts to values arriving from the hardware. The constructor
 * builds two named lists of procedure values and binds each result row to them by identifier,
 * taking pass and display state from single bits of four status words. OnPreSetControlValues picks
 * one of six preset row lists by the device's EV subtype id, adds or removes optional fault-test
 * rows according to a bitmask, and calls setPPResistance. setPPResistance writes PP-PE resistance
 * and charge-current limits both into the public gw_ fields and into the procedure values of the
 * same name. Start clears measured values and status words, copies six time limits between the
 * start device's threshold list and the global device list, and recomputes the limits before
 * calling the base start. The two receive handlers answer one-shot result requests and start a
 * background sequencer thread while the test is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Telveren.Core;
using Telveren.Core.Data;
using Telveren.Core.Data.Filter;
using Telveren.Core.Curve;
using Telveren.Gui;
using Telveren.Gui.Asserts;
using Telveren.Gui.Controls;
using Telveren.Gui.Controls.Buttons;
using Telveren.Gui.Controls.Forms;
using Telveren.Gui.Controls.Grid;
using Telveren.Gui.Controls.Input;
using Telveren.Gui.Controls.Panels;
using Telveren.Gui.Controls.Tables;
using Telveren.Gui.Data;
using Telveren.Gui.Data.Grid;
using Telveren.Gui.Events;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.ControlUtils;
using Telveren.Gui.Forms.Popup;
using Telveren.Gui.Messages;
/*using Telveren.Gui.Resources;*/

using static Telveren.Globals;
using HardwareController.HWController;
using Messages.Readonly.Procedures;
using Messages.Writable;
using System.Windows.Forms;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.Admin;
/*using RENRIDOR.Core.Resources;*/
using RENRIDOR.Core.Services;
using RENRIDOR.Core.Controls;
using RENRIDOR.Core.Application;
using HardwareController.HWController.ThreadManager;
using RENRIDOR.Core.Application.GaugeMessage;
using RENRIDOR.Core.Application.Remote;
/*using RENRIDOR.Core.Resources.Localize;*/
using RENRIDOR.Core.Application.EV.Dut;
using RENRIDOR.Core.Application.EV;

namespace RENRIDOR.Core.Application.Procedure
{
	/// <summary>
	/// Test procedure for EV subtype ids 36 to 41. One object creates every row for all six layouts
	/// once, in the constructor; which rows are shown depends only on which preset list Items
	/// refers to.
	/// </summary>
	public class EVProcedure : Procedure
	{
        #region STW
        /// <summary>
        /// Static handle to the most recently constructed EVProcedure, because the constructor
        /// overwrites it. ThresholdCategory reads Name through this handle rather than through
        /// this, and the public setter lets other code replace it.
        /// </summary>
        private static EVProcedure instance;
        public static EVProcedure Instance { get { return instance; } set { instance = value; } }
        #endregion

        #region EV Measure Values
        /// <summary>
        /// Result rows. Each reads its number from a procedure value in MeasuredValuesEV and its
        /// state from one bit of a status word, as wired in the constructor. The Mode2 PP-PE and
        /// charge-current rows are configured like their unprefixed twins but are separate objects,
        /// and only the Mode2 lists contain them.
        /// </summary>
        private MeasuredValue PpPeResistCarMax { get; set; }
        private MeasuredValue PpPeResistCarMin { get; set; }
        private MeasuredValue PpPeResistChargerMax { get; set; }
        private MeasuredValue PpPeResistChargerMin { get; set; }
        private MeasuredValue Mode2PpPeResistCarMax { get; set; }
        private MeasuredValue Mode2PpPeResistCarMin { get; set; }
        private MeasuredValue CpConnectionOk { get; set; }
        private MeasuredValue Typ1Button { get; set; }
        private MeasuredValue VoltageCarL1 { get; set; }
        private MeasuredValue VoltageCarL2 { get; set; }
        private MeasuredValue VoltageCarL3 { get; set; }
        private MeasuredValue CurrentCarL1 { get; set; }
        private MeasuredValue CurrentCarL2 { get; set; }
        private MeasuredValue CurrentCarL3 { get; set; }
        private MeasuredValue CarL1Ok { get; set; }
        private MeasuredValue CarL2Ok { get; set; }
        private MeasuredValue CarL3Ok { get; set; }
        private MeasuredValue ModeAOk { get; set; }
        private MeasuredValue ModeBOk { get; set; }
        private MeasuredValue ModeCOk { get; set; }

        /// <summary>
        /// The four CP rows all read the State C procedure values and share bit 20 of
        /// mw_ev_status_EV1 with both maximum charge current rows.
        /// </summary>
        private MeasuredValue CpFreq { get; set; }
        private MeasuredValue CpDutyCycle { get; set; }
        private MeasuredValue CpVoltagePos { get; set; }
        private MeasuredValue CpVoltageNeg { get; set; }
        private MeasuredValue MaxChargeCurrent { get; set; }
        private MeasuredValue Mode2MaxChargeCurrent { get; set; }

        /// <summary>
        /// Fault-test rows, added to the active list only when the matching bit of
        /// BitMask_Fehlertest is set. In declaration order, from EvErrorModeEDisconOk to
        /// EV_ERROR_L_PE_PRIM_SHORT_IN_OP, they read bits 0 to 14 of mw_fehlertest_status_EV1.
        /// </summary>
        private MeasuredValue EvErrorModeEDisconOk { get; set; }
        private MeasuredValue EvErrorPeOpenDisconOk { get; set; }
        private MeasuredValue EvErrorDiShDisconOk { get; set; }
        private MeasuredValue EvErrorModeETime { get; set; }
        private MeasuredValue EvErrorPeOpenTime { get; set; }
        private MeasuredValue EvErrorDiShTime { get; set; }
        private MeasuredValue EV_ERROR_L1_disconnect { get; set; }
        private MeasuredValue EV_ERROR_L2_disconnect { get; set; }
        private MeasuredValue EV_ERROR_L3_disconnect { get; set; }
        private MeasuredValue EV_ERROR_N_disconnect { get; set; }
        private MeasuredValue EV_ERROR_PE_disconnect { get; set; }
        private MeasuredValue EV_ERROR_L_Schuko_disconnect { get; set; }
        private MeasuredValue EV_ERROR_N_Schuko_disconnect { get; set; }
        private MeasuredValue EV_ERROR_L_PE_PRIM_SHORT { get; set; }
        private MeasuredValue EV_ERROR_L_PE_PRIM_SHORT_IN_OP { get; set; }
        /// <summary>
        /// Hidden completion row bound to bit 21 of mw_ev_status_EV1. OnPreSetControlValues keeps
        /// it as the last entry of whichever layout is active.
        /// </summary>
        private MeasuredValue EV_Completed { get; set; }
        private MeasuredValue Executions { get; set; }
        /// <summary>
        /// Preset row layouts, one per subtype id. Items is set to one of these instances, not to a
        /// copy. isMaev1Mode2 and setPPResistance therefore tell layouts apart by reference, and
        /// any Add or Remove on Items changes the preset list itself for later runs.
        /// </summary>
        private List<MeasuredValue> Mode2_1Ph_Typ1 { get; set; }
        private List<MeasuredValue> Mode2_1Ph_Typ2 { get; set; }
        private List<MeasuredValue> Mode2_3Ph_Typ2 { get; set; }
        private List<MeasuredValue> Mode3_1Ph_2Typ1 { get; set; }
        private List<MeasuredValue> Mode3_1Ph_2Typ2 { get; set; }
        private List<MeasuredValue> Mode3_3Ph_2Typ2 { get; set; }
        private List<MeasuredValue> EvFailureTestplan { get; set; }
        #endregion

        #region EV Gauge Values
        /// <summary>
        /// Both thresholds come from the EVThreshold singleton, so every EVProcedure instance reads
        /// the same threshold objects.
        /// </summary>
        public override GaugeMessage.STWriteSocket Threshold { get { return GaugeMessage.EVThreshold.Instance.EV; } }
        public override GaugeMessage.STSocket DefaultThreshold { get { return GaugeMessage.EVThreshold.Instance.DefaultThreshold; } }
        #endregion

        #region MAEV1_EV_Data
        private MAEV1Data MAEV1_MW_Data = new MAEV1Data();
        public MAEV1Data MAEV1_MWData = new MAEV1Data();
        /// <summary>
        /// Plain float mirrors of the measured values with the same names in MeasuredValuesEV, and
        /// Start zeroes them all. They are separate fields, so assigning one does not change the
        /// procedure value of the same name.
        /// </summary>
        public float mw_EV_PpPeResistCar = 0.0f;
        public float mw_EV_PpPeResistCharger = 0.0f;
        public float mw_EV_Connection_CP_Resist = 0.0f;
        public float mw_EV_PpPeResistTyp1Button = 0.0f;
        public float mw_EV_VoltageCarL1 = 0.0f;
        public float mw_EV_VoltageCarL2 = 0.0f;
        public float mw_EV_VoltageCarL3 = 0.0f;
        public float mw_EV_CurrentCarL1 = 0.0f;
        public float mw_EV_CurrentCarL2 = 0.0f;
        public float mw_EV_CurrentCarL3 = 0.0f;
        public float mw_EV_ModeA_CpFreq = 0.0f;
        public float mw_EV_ModeA_CpDutyCycle = 0.0f;
        public float mw_EV_ModeA_CpVoltagePos = 0.0f;
        public float mw_EV_ModeA_CpVoltageNeg = 0.0f;
        public float mw_EV_ModeB_CpFreq = 0.0f;
        public float mw_EV_ModeB_CpDutyCycle = 0.0f;
        public float mw_EV_ModeB_CpVoltagePos = 0.0f;
        public float mw_EV_ModeB_CpVoltageNeg = 0.0f;
        public float mw_EV_ModeC_CpFreq = 0.0f;
        public float mw_EV_ModeC_CpDutyCycle = 0.0f;
        public float mw_EV_ModeC_CpVoltagePos = 0.0f;
        public float mw_EV_ModeC_CpVoltageNeg = 0.0f;
        public float mw_EV_MaxChargeCurrent = 0.0f;
        public float mw_EV_ErrorModeETime = 0.0f;
        public float mw_EV_ErrorPeOpenTime = 0.0f;
        public float mw_EV_ErrorDiShTime = 0.0f;
        /// <summary>
        /// Status words. mw_ev_status_EV1 carries the pass bits of the main rows and
        /// mw_fehlertest_status_EV1 those of the fault rows. The control_ words feed the
        /// DisplayState of the OK-type and fault rows.
        /// </summary>
        public uint mw_ev_status_EV1 = 0;
        public uint mw_fehlertest_status_EV1 = 0;
        public uint control_ev_status_EV1 = 0;
        public uint control_fehlertest_status_EV1 = 0;
        /// <summary>
        /// Limits. setPPResistance and Start write these together with the procedure values of the
        /// same name. CheckPPCableTypeCar and CheckPPCableTypeCharger compare against the fields,
        /// while row thresholds read the procedure values, so both must be changed together.
        /// </summary>
        public float gw_EV_PpPeResistMax = 0.0f;
        public float gw_EV_PpPeResistMin = 0.0f;
        public float gw_EV_Connection_CP_Resist = 2.0f;
        public float gw_EV_PpPeResistTyp1Button = 1500.0f;
        public float gw_EV_PpPeResistMaxChargerStation = 0.0f;
        public float gw_EV_PpPeResistMinChargerStation = 0.0f;
        public float gw_EV_Imax_AC_limit = 0.0f;
        /// <summary>
        /// Field initializers run before the constructor body, so the constructor can copy these
        /// three times (3000, 100 and 3000) into their procedure values. Start later replaces them
        /// from the threshold lists.
        /// </summary>
        public float gw_EV_ErrorModeEDisconTime = 3000.0f;
        public float gw_EV_ErrorPeOpenDisconTime = 100.0f;
        public float gw_EV_ErrorDiShDisconTime = 3000.0f;
        public float gw_EV_MinTimeAfterFailure = 5000.0f;
        public float gw_EV_MinTimeModeA = 5000.0f;
        public float gw_EV_MinTimeModeB = 5000.0f;
        public float gw_EV_Imax_AC_Mains_Plug = 0.0f;
        public float gw_EV_Imax_AC_Car_Plug = 0.0f;
        public float gw_EV_Imax_AC = 0.0f;
        #endregion

        #region Procedure

        /// <summary>
        /// Builds the procedure-value lists first, because the rows below take their bound values
        /// from MeasuredValuesEV through GetMeasureValueEv, so the list must be filled before any
        /// row is wired.
        /// </summary>
        public EVProcedure() : base()
        {
            // Registers this object as the static instance before anything else in the constructor
            // runs.
            instance = this;

            // Values of the base MeasuredValues list. OnMeasureValuesReceive reads
            // EV_mw_fehlertest_status_ST from here by identifier with Single, which throws unless
            // exactly one entry carries that identifier.
            MeasuredValues = new List<IProcedureValue>
            {
                new ProcedureValue<UInt16> (0, "EV_mw_ErrorModeEDisconTime"),
                new ProcedureValue<UInt16> (0, "EV_mw_ErrorPeOpenDisconTime"),
                new ProcedureValue<UInt16> (0, "EV_mw_ErrorDiShDisonTime"),
                new ProcedureValue<UInt16> (0, "EV_mw_PpPeResist"),
                new ProcedureValue<float> (0.0f, "EV_mw_Imax_AC"),
                new ProcedureValue<UInt16> (0, "EV_gw_ErrorModeEDisconTimeHWController"),
                new ProcedureValue<UInt16> (0, "EV_gw_ErrorPeOpenDisconTimeHWController"),
                new ProcedureValue<UInt16> (0, "EV_gw_ErrorDiShDisconTimeHWController"),
                new ProcedureValue<UInt16> (0, "EV_gw_EV_PpPeResist"),
                new ProcedureValue<float> (0.0f, "EV_gw_Imax_AC"),
                new ProcedureValue<UInt32> (0, "EV_mw_ev_status_ST"),
                new ProcedureValue<UInt32> (0, "EV_mw_fehlertest_status_ST"),
            };

            // The EV procedure values that every row and limit refers to. Lookups with Single(s =>
            // s.Ident == ...) elsewhere in this class need each identifier to appear exactly once;
            // a duplicate or missing identifier throws.
            MeasuredValuesEV = new List<IProcedureValue>
            {
                new ProcedureValue<float> (0.0f, "mw_EV_PpPeResistCar"),
                new ProcedureValue<float> (0.0f, "mw_EV_PpPeResistCharger"),
                new ProcedureValue<float> (0.0f, "mw_EV_Connection_CP_Resist"),
                new ProcedureValue<float> (0.0f, "mw_EV_PpPeResistTyp1Button"),
                new ProcedureValue<float> (0.0f, "mw_EV_VoltageCarL1"),
                new ProcedureValue<float> (0.0f, "mw_EV_VoltageCarL2"),
                new ProcedureValue<float> (0.0f, "mw_EV_VoltageCarL3"),
                new ProcedureValue<float> (0.0f, "mw_EV_CurrentCarL1"),
                new ProcedureValue<float> (0.0f, "mw_EV_CurrentCarL2"),
                new ProcedureValue<float> (0.0f, "mw_EV_CurrentCarL3"),
                new ProcedureValue<float> (0.0f, "mw_EV_ModeA_CpFreq"),
                new ProcedureValue<float> (0.0f, "mw_EV_ModeA_CpDutyCycle"),
                new ProcedureValue<float> (0.0f, "mw_EV_ModeA_CpVoltagePos"),
                new ProcedureValue<float> (0.0f, "mw_EV_ModeA_CpVoltageNeg"),
                new ProcedureValue<float> (0.0f, "mw_EV_ModeB_CpFreq"),
                new ProcedureValue<float> (0.0f, "mw_EV_ModeB_CpDutyCycle"),
                new ProcedureValue<float> (0.0f, "mw_EV_ModeB_CpVoltagePos"),
                new ProcedureValue<float> (0.0f, "mw_EV_ModeB_CpVoltageNeg"),
                new ProcedureValue<float> (0.0f, "mw_EV_ModeC_CpFreq"),
                new ProcedureValue<float> (0.0f, "mw_EV_ModeC_CpDutyCycle"),
                new ProcedureValue<float> (0.0f, "mw_EV_ModeC_CpVoltagePos"),
                new ProcedureValue<float> (0.0f, "mw_EV_ModeC_CpVoltageNeg"),
                new ProcedureValue<float> (0.0f, "mw_EV_MaxChargeCurrent"),
                new ProcedureValue<float> (0.0f, "mw_EV_ErrorModeETime"),
                new ProcedureValue<float> (0.0f, "mw_EV_ErrorPeOpenTime"),
                new ProcedureValue<float> (0.0f, "mw_EV_ErrorDiShTime"),
                new ProcedureValue<uint> (0, "mw_ev_status_EV1"),
                new ProcedureValue<uint> (0, "mw_fehlertest_status_EV1"),
                new ProcedureValue<uint> (0, "control_ev_status_EV1"),
                new ProcedureValue<uint> (0, "control_fehlertest_status_EV1"),
                new ProcedureValue<float> (0.0f, "gw_EV_PpPeResistMax"),
                new ProcedureValue<float> (0.0f, "gw_EV_PpPeResistMin"),
                new ProcedureValue<float> (0.0f, "gw_EV_Connection_CP_Resist"),
                new ProcedureValue<float> (0.0f, "gw_EV_PpPeResistTyp1Button"),
                new ProcedureValue<float> (0.0f, "gw_EV_PpPeResistMaxChargerStation"),
                new ProcedureValue<float> (0.0f, "gw_EV_PpPeResistMinChargerStation"),
                new ProcedureValue<float> (0.0f, "gw_EV_Imax_AC_limit"),
                new ProcedureValue<float> (0.0f, "gw_EV_Imax_AC_Mains_Plug"),
                new ProcedureValue<float> (0.0f, "gw_EV_Imax_AC_Car_Plug"),
                new ProcedureValue<float> (0.0f, "gw_EV_ErrorModeEDisconTime"),
                new ProcedureValue<float> (0.0f, "gw_EV_ErrorPeOpenDisconTime"),
                new ProcedureValue<float> (0.0f, "gw_EV_ErrorDiShDisconTime"),
                new ProcedureValue<float> (0.0f, "gw_EV_MinTimeAfterFailure"),
                new ProcedureValue<float> (0.0f, "gw_EV_MinTimeModeA"),
                new ProcedureValue<float> (0.0f, "gw_EV_MinTimeModeB")
            };
            // Appends the alias values built from the finished list. This has to follow the
            // initializer because the list itself is passed in as their source.
            MeasuredValuesEV.AddRange(ProcedureValueAlias.Maev1TestPlanValues(MeasuredValuesEV));

            // Car-side PP-PE rows use status bit 1 for both measure and display state. The Max row
            // passes gw_EV_PpPeResistMax with the one-argument threshold. The Min row passes
            // false, as the other Min rows and the Typ1 button row do.
            Mode2PpPeResistCarMax = new MeasuredValue("PP-PE Fahrzeug Max.", MeasuredValue.Ohm);
            Mode2PpPeResistCarMax.FormatString = "###0";
            Mode2PpPeResistCarMax.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_PpPeResistCar");
            Mode2PpPeResistCarMax.Thresholds.Add(new ProcedureThreshold(GetMeasureValueEv<float>("gw_EV_PpPeResistMax")));
            Mode2PpPeResistCarMax.IsPrimary = true;
            // Bit layout of mw_ev_status_EV1 used by the rows: 0 charger PP-PE, 1 car PP-PE, 2 CP
            // connection, 3 to 5 States A to C, 10 Typ1 button, 11 to 13 voltages L1 to L3, 14 to
            // 16 currents L1 to L3, 17 to 19 phase OK L1 to L3, 20 CP and charge-current values,
            // 21 test completed.
            Mode2PpPeResistCarMax.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 1)));
            Mode2PpPeResistCarMax.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 1)));
            Mode2PpPeResistCarMax.IsFloat = true;

            Mode2PpPeResistCarMin = new MeasuredValue("PP-PE Fahrzeug Min.", MeasuredValue.Ohm);
            Mode2PpPeResistCarMin.FormatString = "###0";
            Mode2PpPeResistCarMin.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_PpPeResistCar");
            Mode2PpPeResistCarMin.Thresholds.Add(new ProcedureThreshold(GetMeasureValueEv<float>("gw_EV_PpPeResistMin"), false));
            Mode2PpPeResistCarMin.IsPrimary = true;
            Mode2PpPeResistCarMin.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 1)));
            Mode2PpPeResistCarMin.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 1)));
            Mode2PpPeResistCarMin.IsFloat = true;

            // Same wiring as the Mode2 pair above; these two are the instances placed in the Mode3
            // lists.
            PpPeResistCarMax = new MeasuredValue("PP-PE Fahrzeug Max.", MeasuredValue.Ohm);
            PpPeResistCarMax.FormatString = "###0";
            PpPeResistCarMax.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_PpPeResistCar");
            PpPeResistCarMax.Thresholds.Add(new ProcedureThreshold(GetMeasureValueEv<float>("gw_EV_PpPeResistMax")));
            PpPeResistCarMax.IsPrimary = true;
            PpPeResistCarMax.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 1)));
            PpPeResistCarMax.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 1)));
            PpPeResistCarMax.IsFloat = true;

            PpPeResistCarMin = new MeasuredValue("PP-PE Fahrzeug Min.", MeasuredValue.Ohm);
            PpPeResistCarMin.FormatString = "###0";
            PpPeResistCarMin.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_PpPeResistCar");
            PpPeResistCarMin.Thresholds.Add(new ProcedureThreshold(GetMeasureValueEv<float>("gw_EV_PpPeResistMin"), false));
            PpPeResistCarMin.IsPrimary = true;
            PpPeResistCarMin.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 1)));
            PpPeResistCarMin.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 1)));
            PpPeResistCarMin.IsFloat = true;

            // Charger-side PP-PE rows use bit 0 and the charger-station limits. Only
            // setPPResistanceMode3 assigns those limits; the Mode2 path leaves them unchanged.
            PpPeResistChargerMax = new MeasuredValue("PP-PE Ladestation Max.", MeasuredValue.Ohm);
            PpPeResistChargerMax.FormatString = "###0";
            PpPeResistChargerMax.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_PpPeResistCharger");
            PpPeResistChargerMax.Thresholds.Add(new ProcedureThreshold(GetMeasureValueEv<float>("gw_EV_PpPeResistMaxChargerStation")));
            PpPeResistChargerMax.IsPrimary = true;
            PpPeResistChargerMax.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 0)));
            PpPeResistChargerMax.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 0)));
            PpPeResistChargerMax.IsFloat = true;

            PpPeResistChargerMin = new MeasuredValue("PP-PE Ladestation Min.", MeasuredValue.Ohm);
            PpPeResistChargerMin.FormatString = "###0";
            PpPeResistChargerMin.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_PpPeResistCharger");
            PpPeResistChargerMin.Thresholds.Add(new ProcedureThreshold(GetMeasureValueEv<float>("gw_EV_PpPeResistMinChargerStation"), false));
            PpPeResistChargerMin.IsPrimary = true;
            PpPeResistChargerMin.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 0)));
            PpPeResistChargerMin.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 0)));
            PpPeResistChargerMin.IsFloat = true;

            // The CP connection row has no number, only a state. Its measure state comes from bit
            // 2 of mw_ev_status_EV1 and its display state from bit 2 of control_ev_status_EV1.
            CpConnectionOk = new MeasuredValue("CP Verbindung", MeasuredValue.None);
            CpConnectionOk.IsPrimary = true; 
            CpConnectionOk.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 2)));
            CpConnectionOk.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("control_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 2)));

            Typ1Button = new MeasuredValue("Typ 1 Verriegelung", MeasuredValue.Ohm);
            Typ1Button.FormatString = "###0";
            Typ1Button.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_PpPeResistTyp1Button");
            // setPPResistance writes 400 to this limit only for the two Type 1 layouts, which are
            // also the only lists that contain this row.
            Typ1Button.Thresholds.Add(new ProcedureThreshold(GetMeasureValueEv<float>("gw_EV_PpPeResistTyp1Button"),false));
            Typ1Button.IsPrimary = true;
            Typ1Button.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint>("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 10)));
            Typ1Button.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint>("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 10)));
            Typ1Button.IsFloat = true;

            // Voltage and current rows all follow one pattern: each has its own status bit, one
            // decimal place and no threshold.
            VoltageCarL1 = new MeasuredValue("Spannung L1", MeasuredValue.Volt);
            VoltageCarL1.FormatString = "###0.0";
            VoltageCarL1.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_VoltageCarL1");
            VoltageCarL1.IsPrimary = true;
            VoltageCarL1.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 11)));
            VoltageCarL1.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 11)));
            VoltageCarL1.IsFloat = true;

            VoltageCarL2 = new MeasuredValue("Spannung L2", MeasuredValue.Volt);
            VoltageCarL2.FormatString = "###0.0";
            VoltageCarL2.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_VoltageCarL2");
            VoltageCarL2.IsPrimary = true;
            VoltageCarL2.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 12)));
            VoltageCarL2.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 12)));
            VoltageCarL2.IsFloat = true;

            VoltageCarL3 = new MeasuredValue("Spannung L3", MeasuredValue.Volt);
            VoltageCarL3.FormatString = "###0.0";
            VoltageCarL3.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_VoltageCarL3");
            VoltageCarL3.IsPrimary = true;
            VoltageCarL3.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 13)));
            VoltageCarL3.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 13)));
            VoltageCarL3.IsFloat = true;

            CurrentCarL1 = new MeasuredValue("Strom L1", MeasuredValue.Ampere);
            CurrentCarL1.FormatString = "###0.0";
            CurrentCarL1.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_CurrentCarL1");
            CurrentCarL1.IsPrimary = true;
            CurrentCarL1.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 14)));
            CurrentCarL1.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 14)));
            CurrentCarL1.IsFloat = true;

            CurrentCarL2 = new MeasuredValue("Strom L2", MeasuredValue.Ampere);
            CurrentCarL2.FormatString = "###0.0";
            CurrentCarL2.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_CurrentCarL2");
            CurrentCarL2.IsPrimary = true;
            CurrentCarL2.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 15)));
            CurrentCarL2.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 15)));
            CurrentCarL2.IsFloat = true;

            CurrentCarL3 = new MeasuredValue("Strom L3", MeasuredValue.Ampere);
            CurrentCarL3.FormatString = "###0.0";
            CurrentCarL3.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_CurrentCarL3");
            CurrentCarL3.IsPrimary = true;
            CurrentCarL3.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 16)));
            CurrentCarL3.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 16)));
            CurrentCarL3.IsFloat = true;

            // Phase OK rows carry no value. Their measure state reads mw_ev_status_EV1, while
            // their display state reads control_ev_status_EV1 with an extra true argument. The
            // State A to C rows and the fault pass/fail rows use the same split.
            CarL1Ok = new MeasuredValue("L1", MeasuredValue.None);
            CarL1Ok.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint>("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 17)));
            CarL1Ok.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint>("control_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 17)), true);
            CarL1Ok.IsPrimary = true;

            CarL2Ok = new MeasuredValue("L2", MeasuredValue.None);
            CarL2Ok.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 18)));
            CarL2Ok.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("control_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 18)), true);
            CarL2Ok.IsPrimary = true;

            CarL3Ok = new MeasuredValue("L3", MeasuredValue.None);
            CarL3Ok.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 19)));
            CarL3Ok.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("control_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 19)), true);
            CarL3Ok.IsPrimary = true;

            // State rows use bits 3, 4 and 5, which BitMask_EV includes only for the three Mode2
            // subtypes (ids 36 to 38).
            ModeAOk = new MeasuredValue("State A", MeasuredValue.None);
            ModeAOk.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 3)));
            ModeAOk.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("control_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 3)), true);
            ModeAOk.IsPrimary = true;

            ModeBOk = new MeasuredValue("State B", MeasuredValue.None);
            ModeBOk.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 4)));
            ModeBOk.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("control_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 4)), true);
            ModeBOk.IsPrimary = true;

            ModeCOk = new MeasuredValue("State C", MeasuredValue.None);
            ModeCOk.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 5)));
            ModeCOk.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("control_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 5)), true);
            ModeCOk.IsPrimary = true;

            // Labelled State C and bound to the ModeC values; the ModeA and ModeB mirrors and
            // procedure values have no row here.
            CpFreq = new MeasuredValue("State C: CP Frequenz", MeasuredValue.Hertz);
            CpFreq.FormatString = "###0";
            CpFreq.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_ModeC_CpFreq");
            CpFreq.IsPrimary = true; 
            CpFreq.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint>("mw_ev_status_EV1"), new ProcedureValue<uint>((uint)(1 << 20)));
            CpFreq.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint>("mw_ev_status_EV1"), new ProcedureValue<uint>((uint)(1 << 20)));
            CpFreq.IsFloat = true;

            CpDutyCycle = new MeasuredValue("State C: CP PWM", MeasuredValue.DutyCycle);
            CpDutyCycle.FormatString = "###0";
            CpDutyCycle.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_ModeC_CpDutyCycle");
            CpDutyCycle.IsPrimary = true;
            CpDutyCycle.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint>("mw_ev_status_EV1"), new ProcedureValue<uint>((uint)(1 << 20)));
            CpDutyCycle.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint>("mw_ev_status_EV1"), new ProcedureValue<uint>((uint)(1 << 20)));
            CpDutyCycle.IsFloat = true;
            
            CpVoltagePos = new MeasuredValue("State C: CP pos. Spg.", MeasuredValue.VoltDC);
            CpVoltagePos.FormatString = "###0";
            CpVoltagePos.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_ModeC_CpVoltagePos");
            CpVoltagePos.IsPrimary = true;
            CpVoltagePos.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint>("mw_ev_status_EV1"), new ProcedureValue<uint>((uint)(1 << 20)));
            CpVoltagePos.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint>("mw_ev_status_EV1"), new ProcedureValue<uint>((uint)(1 << 20)));
            CpVoltagePos.IsFloat = true;
            
            CpVoltageNeg = new MeasuredValue("State C: CP neg. Spg.", MeasuredValue.VoltDC);
            CpVoltageNeg.FormatString = "###0";
            CpVoltageNeg.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_ModeC_CpVoltageNeg");
            CpVoltageNeg.IsPrimary = true;
            CpVoltageNeg.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint>("mw_ev_status_EV1"), new ProcedureValue<uint>((uint)(1 << 20)));
            CpVoltageNeg.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint>("mw_ev_status_EV1"), new ProcedureValue<uint>((uint)(1 << 20)));
            CpVoltageNeg.IsFloat = true;

            // Upper limit gw_EV_Imax_AC_limit. setPPResistanceMode3 sets it to the cable rating,
            // and setPPResistanceMode2 sets it to the smaller plug rating plus one.
            MaxChargeCurrent = new MeasuredValue("CP max. Ladestrom", MeasuredValue.Ampere);
            MaxChargeCurrent.FormatString = "###0";
            MaxChargeCurrent.CurrentMeasurePV = GetMeasureValueEv<float> ("mw_EV_MaxChargeCurrent");
            MaxChargeCurrent.Thresholds.Add(new ProcedureThreshold(GetMeasureValueEv<float>("gw_EV_Imax_AC_limit")));
            MaxChargeCurrent.IsPrimary = true;
            MaxChargeCurrent.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 20)));
            MaxChargeCurrent.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 20)));
            MaxChargeCurrent.IsFloat = true;

			// Mode2 copy bound to the same procedure values and limit; this is the charge-current
			// row that the Mode2 lists show.
			Mode2MaxChargeCurrent = new MeasuredValue("CP max. Ladestrom", MeasuredValue.Ampere);
			Mode2MaxChargeCurrent.FormatString = "###0";
			Mode2MaxChargeCurrent.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_MaxChargeCurrent");
			Mode2MaxChargeCurrent.Thresholds.Add(new ProcedureThreshold(GetMeasureValueEv<float>("gw_EV_Imax_AC_limit")));
			Mode2MaxChargeCurrent.IsPrimary = true;
			Mode2MaxChargeCurrent.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint>("mw_ev_status_EV1"), new ProcedureValue<uint>((uint)(1 << 20)));
			Mode2MaxChargeCurrent.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint>("mw_ev_status_EV1"), new ProcedureValue<uint>((uint)(1 << 20)));
			Mode2MaxChargeCurrent.IsFloat = true;


			// The three disconnect rows reuse the time values as their number but take pass state
			// from fault bits 0 to 2. The matching time rows further down use bits 3 to 5 and add
			// a time limit.
			EvErrorModeEDisconOk = new MeasuredValue("Fehler CP Short", MeasuredValue.MilliSecond);
            EvErrorModeEDisconOk.FormatString = "###0";
            EvErrorModeEDisconOk.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_ErrorModeETime");
            EvErrorModeEDisconOk.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 0)));
            EvErrorModeEDisconOk.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("control_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 0)), true);
            EvErrorModeEDisconOk.IsPrimary = true;
            EvErrorModeEDisconOk.IsFloat = true;

            EvErrorPeOpenDisconOk = new MeasuredValue("Fehler PE Open", MeasuredValue.MilliSecond);
            EvErrorPeOpenDisconOk.FormatString = "###0";
            EvErrorPeOpenDisconOk.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_ErrorPeOpenTime");
            EvErrorPeOpenDisconOk.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint> ("mw_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 1)));
            EvErrorPeOpenDisconOk.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint> ("control_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 1)), true);
            EvErrorPeOpenDisconOk.IsPrimary = true;
            EvErrorPeOpenDisconOk.IsFloat = true;

            EvErrorDiShDisconOk = new MeasuredValue("Fehler Diode Short", MeasuredValue.MilliSecond);
            EvErrorDiShDisconOk.FormatString = "###0";
            EvErrorDiShDisconOk.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_ErrorDiShTime");
            EvErrorDiShDisconOk.MeasureState = new ProcedureBitState (GetMeasureValueEv<uint> ("mw_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 2)));
            EvErrorDiShDisconOk.DisplayState = new ProcedureBitState (GetMeasureValueEv<uint> ("control_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 2)), true);
            EvErrorDiShDisconOk.IsPrimary = true;
            EvErrorDiShDisconOk.IsFloat = true;

            EvErrorModeETime = new MeasuredValue("CP Short Abschaltzeit", MeasuredValue.MilliSecond);
            EvErrorModeETime.FormatString = "###0";
            EvErrorModeETime.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_ErrorModeETime");
            EvErrorModeETime.IsPrimary = true; 
            EvErrorModeETime.MeasureState = new ProcedureBitState (GetMeasureValueEv<uint> ("mw_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 3)));
            EvErrorModeETime.DisplayState = new ProcedureBitState (GetMeasureValueEv<uint> ("control_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 3)));
            EvErrorModeETime.IsFloat = true;

            // The time row's threshold reads the gw_ procedure value. The next line seeds that
            // value from the field default, so it holds 3000 before Start reloads it; Single
            // throws if the identifier is absent or repeated.
            EvErrorModeETime.Thresholds.Add(new ProcedureThreshold(GetMeasureValueEv<float>("gw_EV_ErrorModeEDisconTime")));
            MeasuredValuesEV.Single (s => s.Ident == "gw_EV_ErrorModeEDisconTime").Val = gw_EV_ErrorModeEDisconTime;

			EvErrorPeOpenTime = new MeasuredValue("PE Open Abschaltzeit", MeasuredValue.MilliSecond);
			EvErrorPeOpenTime.FormatString = "###0";
			EvErrorPeOpenTime.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_ErrorPeOpenTime");
            EvErrorPeOpenTime.IsPrimary = true; 
			EvErrorPeOpenTime.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint>("mw_fehlertest_status_EV1"), new ProcedureValue<uint>((uint)(1 << 4)));
			EvErrorPeOpenTime.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint>("control_fehlertest_status_EV1"), new ProcedureValue<uint>((uint)(1 << 4)));
			EvErrorPeOpenTime.IsFloat = true;

			EvErrorPeOpenTime.Thresholds.Add(new ProcedureThreshold(GetMeasureValueEv<float>("gw_EV_ErrorPeOpenDisconTime")));
			MeasuredValuesEV.Single (s => s.Ident == "gw_EV_ErrorPeOpenDisconTime").Val = gw_EV_ErrorPeOpenDisconTime;


			EvErrorDiShTime = new MeasuredValue("Diode Short Abschaltzeit", MeasuredValue.MilliSecond);
			EvErrorDiShTime.FormatString = "###0";
			EvErrorDiShTime.CurrentMeasurePV = GetMeasureValueEv<float>("mw_EV_ErrorDiShTime");
            EvErrorDiShTime.IsPrimary = true; 
			EvErrorDiShTime.MeasureState = new ProcedureBitState(GetMeasureValueEv<uint>("mw_fehlertest_status_EV1"), new ProcedureValue<uint>((uint)(1 << 5)));
			EvErrorDiShTime.DisplayState = new ProcedureBitState(GetMeasureValueEv<uint>("control_fehlertest_status_EV1"), new ProcedureValue<uint>((uint)(1 << 5)));
			EvErrorDiShTime.IsFloat = true;

			EvErrorDiShTime.Thresholds.Add(new ProcedureThreshold(GetMeasureValueEv<float>("gw_EV_ErrorDiShDisconTime")));
			MeasuredValuesEV.Single (s => s.Ident == "gw_EV_ErrorDiShDisconTime").Val = gw_EV_ErrorDiShDisconTime;

			// Disconnect and short checks are pass/fail only, using fault bits 6 to 14 with
			// display state taken from control_fehlertest_status_EV1.
			EV_ERROR_L1_disconnect = new MeasuredValue("L1 getrennt", MeasuredValue.None);
			EV_ERROR_L1_disconnect.MeasureState = new ProcedureBitState (GetMeasureValueEv<uint> ("mw_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 6)));
			EV_ERROR_L1_disconnect.DisplayState = new ProcedureBitState (GetMeasureValueEv<uint> ("control_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 6)), true);
            EV_ERROR_L1_disconnect.IsPrimary = true;

			EV_ERROR_L2_disconnect = new MeasuredValue("L2 getrennt", MeasuredValue.None);
			EV_ERROR_L2_disconnect.MeasureState = new ProcedureBitState (GetMeasureValueEv<uint> ("mw_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 7)));
			EV_ERROR_L2_disconnect.DisplayState = new ProcedureBitState (GetMeasureValueEv<uint> ("control_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 7)), true);
            EV_ERROR_L2_disconnect.IsPrimary = true;

			EV_ERROR_L3_disconnect = new MeasuredValue("L3 getrennt", MeasuredValue.None);
			EV_ERROR_L3_disconnect.MeasureState = new ProcedureBitState (GetMeasureValueEv<uint> ("mw_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 8)));
			EV_ERROR_L3_disconnect.DisplayState = new ProcedureBitState (GetMeasureValueEv<uint> ("control_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 8)), true);
            EV_ERROR_L3_disconnect.IsPrimary = true;
            
			EV_ERROR_N_disconnect = new MeasuredValue("N getrennt", MeasuredValue.None);
			EV_ERROR_N_disconnect.MeasureState = new ProcedureBitState (GetMeasureValueEv<uint> ("mw_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 9)));
			EV_ERROR_N_disconnect.DisplayState = new ProcedureBitState (GetMeasureValueEv<uint> ("control_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 9)), true);
            EV_ERROR_N_disconnect.IsPrimary = true;

			EV_ERROR_PE_disconnect = new MeasuredValue("PE getrennt", MeasuredValue.None);
			EV_ERROR_PE_disconnect.MeasureState = new ProcedureBitState (GetMeasureValueEv<uint> ("mw_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 10)));
			EV_ERROR_PE_disconnect.DisplayState = new ProcedureBitState (GetMeasureValueEv<uint> ("control_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 10)), true);
            EV_ERROR_PE_disconnect.IsPrimary = true;

			EV_ERROR_L_Schuko_disconnect = new MeasuredValue("Schuko L getrennt", MeasuredValue.None);
			EV_ERROR_L_Schuko_disconnect.MeasureState = new ProcedureBitState (GetMeasureValueEv<uint> ("mw_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 11)));
			EV_ERROR_L_Schuko_disconnect.DisplayState = new ProcedureBitState (GetMeasureValueEv<uint> ("control_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 11)), true);
            EV_ERROR_L_Schuko_disconnect.IsPrimary = true;

			EV_ERROR_N_Schuko_disconnect = new MeasuredValue("Schuko N getrennt", MeasuredValue.None);
			EV_ERROR_N_Schuko_disconnect.MeasureState = new ProcedureBitState (GetMeasureValueEv<uint> ("mw_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 12)));
			EV_ERROR_N_Schuko_disconnect.DisplayState = new ProcedureBitState (GetMeasureValueEv<uint> ("control_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 12)), true);
            EV_ERROR_N_Schuko_disconnect.IsPrimary = true;

			EV_ERROR_L_PE_PRIM_SHORT = new MeasuredValue("Spg. auf PE", MeasuredValue.None);
			EV_ERROR_L_PE_PRIM_SHORT.MeasureState = new ProcedureBitState (GetMeasureValueEv<uint> ("mw_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 13)));
			EV_ERROR_L_PE_PRIM_SHORT.DisplayState = new ProcedureBitState (GetMeasureValueEv<uint> ("control_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 13)), true);
            EV_ERROR_L_PE_PRIM_SHORT.IsPrimary = true;

			EV_ERROR_L_PE_PRIM_SHORT_IN_OP = new MeasuredValue("Spg. auf PE im Betrieb", MeasuredValue.None);
			EV_ERROR_L_PE_PRIM_SHORT_IN_OP.MeasureState = new ProcedureBitState (GetMeasureValueEv<uint> ("mw_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 14)));
			EV_ERROR_L_PE_PRIM_SHORT_IN_OP.DisplayState = new ProcedureBitState (GetMeasureValueEv<uint> ("control_fehlertest_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 14)), true);
            EV_ERROR_L_PE_PRIM_SHORT_IN_OP.IsPrimary = true;

			// Completion flag on bit 21. Unlike the other rows it sets no DisplayState, and it is
			// hidden from display.
			EV_Completed = new MeasuredValue("Test vollständig", MeasuredValue.None);
			EV_Completed.MeasureState = new ProcedureBitState (GetMeasureValueEv<uint> ("mw_ev_status_EV1"), new ProcedureValue<uint> ((uint)(1 << 21)));
			EV_Completed.Show = false;

			// Mode3 layouts include car- and charger-side PP-PE rows and the CP connection, but no
			// State or CP signal rows. Only the Type 1 variant adds the button row.
			Mode3_1Ph_2Typ1 = new List<MeasuredValue>
			{
				PpPeResistCarMax,
				PpPeResistCarMin,
				PpPeResistChargerMax,
				PpPeResistChargerMin,
				CpConnectionOk,
				VoltageCarL1,
				CurrentCarL1,
				CarL1Ok,
				Typ1Button,
			};

			Mode3_1Ph_2Typ2 = new List<MeasuredValue>
			{
				PpPeResistCarMax,
				PpPeResistCarMin,
				PpPeResistChargerMax,
				PpPeResistChargerMin,
				CpConnectionOk,
				VoltageCarL1,
				CurrentCarL1,
				CarL1Ok,
			};

			// The three-phase Mode3 layout adds the L2 and L3 voltage, current and OK rows.
			Mode3_3Ph_2Typ2 = new List<MeasuredValue>
			{
				PpPeResistCarMax,
				PpPeResistCarMin,
				PpPeResistChargerMax,
				PpPeResistChargerMin,
				CpConnectionOk,
				VoltageCarL1,
				VoltageCarL2,
				VoltageCarL3,
				CurrentCarL1,
				CurrentCarL2,
				CurrentCarL3,
				CarL1Ok,
				CarL2Ok,
				CarL3Ok,
			};

			// Mode2 layouts use the Mode2 PP-PE twins, the State A to C rows, the State C signal
			// rows and Mode2MaxChargeCurrent. They have no charger-side PP-PE rows, and only the
			// Type 1 variant has the button row.
			Mode2_1Ph_Typ1 = new List<MeasuredValue>
			{
				Mode2PpPeResistCarMax,
				Mode2PpPeResistCarMin,
				Typ1Button,
				ModeAOk,
				ModeBOk,
				ModeCOk,
				VoltageCarL1,
				CurrentCarL1,
				CarL1Ok,
				CpFreq,
				CpDutyCycle,
				CpVoltagePos,
				CpVoltageNeg,
				Mode2MaxChargeCurrent,
			};

			Mode2_1Ph_Typ2 = new List<MeasuredValue>
			{
				Mode2PpPeResistCarMax,
				Mode2PpPeResistCarMin,
				ModeAOk,
				ModeBOk,
				ModeCOk,
				VoltageCarL1,
				CurrentCarL1,
				CarL1Ok,
				CpFreq,
				CpDutyCycle,
				CpVoltagePos,
				CpVoltageNeg,
				Mode2MaxChargeCurrent,
			};

			Mode2_3Ph_Typ2 = new List<MeasuredValue>
			{
				Mode2PpPeResistCarMax,
				Mode2PpPeResistCarMin,
				ModeAOk,
				ModeBOk,
				ModeCOk,
				VoltageCarL1,
				VoltageCarL2,
				VoltageCarL3,
				CurrentCarL1,
				CurrentCarL2,
				CurrentCarL3,
				CarL1Ok,
				CarL2Ok,
				CarL3Ok,
				CpFreq,
				CpDutyCycle,
				CpVoltagePos,
				CpVoltageNeg,
				Mode2MaxChargeCurrent,
			};

            // Starts empty. Until OnPreSetControlValues points Items at a preset list,
            // isMaev1Mode2 returns false and setPPResistance takes the Mode3 path with its
            // non-Type-1 branch.
            Items = new List<MeasuredValue>();
        }
        
        public override byte RecognitionId
        {
            get
            {
                return 35;
            }
        }
        public override string Name
        {
            get { return "EV"; }
        }

		public override String RecognitionName
		{
			get { return "EV"; }
		}

		public override String ThresholdCategory
		{
			// Reads Name through the static instance; because Name is constant, this yields "EV"
			// whichever instance is asked.
			get { return instance.Name; }
		}

		public override String HelpCategory
		{
			get { return "zeile_3_15"; }
		}

		/// <summary>
		/// Referenced by the string "TestType" in the first InfoValue row built by
		/// OnPreSetControlValues, so a rename must update that string.
		/// </summary>
		public string TestType
		{
			get { return "EV"; }
		}

		/// <summary>
		/// These three read the EVThreshold singleton on every access. OnPreSetControlValues names
		/// them as strings in its InfoValue rows, so renaming them requires changing those strings
		/// too.
		/// </summary>
		public float GrenzwertEV_Imax_AC_Mains_Plug
		{
			get { return GaugeMessage.EVThreshold.Instance.Ev_gw_Imax_AC_Mains_Plug; }
		}

		public float GrenzwertEV_Imax_AC_Car_Plug
		{
			get { return GaugeMessage.EVThreshold.Instance.Ev_gw_Imax_AC_Car_Plug; }
		}

		public float GrenzwertEV_Imax_AC_Mode3
		{
			get { return GaugeMessage.EVThreshold.Instance.Ev_gw_Imax_AC; }
		}
        
		/// <summary>
		/// Detects Mode2 by reference equality with the three Mode2 preset lists. A copied list
		/// holding the same rows would be treated as Mode3.
		/// </summary>
		public override Boolean isMaev1Mode2()
		{
			Boolean isMode2 = false;

			if(this.Items == this.Mode2_1Ph_Typ1 || this.Items == this.Mode2_1Ph_Typ2 || this.Items == this.Mode2_3Ph_Typ2)
			{
				isMode2 = true;
			}
			
			return isMode2;
		}

		/// <summary>
		/// The first mask has no bits for any subtype; the subtype is encoded in BitMask_2 instead.
		/// </summary>
		public override UInt64 BitMask
		{
			get{ return (UInt64)((UInt64)(0));}
		}

		public override UInt64 BitMask_2
		{
			//EV_Prüfungsart
			get
			{ 
                // Maps subtype ids 36 to 41 onto bits 4 to 9, so the bit index is the id minus 32.
                // For example, id 38 gives 1 << 6 = 64.
                switch (Sequence.Device.EvProcedure.Id)
				{ 
                    case 36: return (UInt64)((UInt64)(1 << 4)); 
                    case 37: return (UInt64)((UInt64)(1 << 5)); 
                    case 38: return (UInt64)((UInt64)(1 << 6));
                    case 39: return (UInt64)((UInt64)(1 << 7));
                    case 40: return (UInt64)((UInt64)(1 << 8));
                    case 41: return (UInt64)((UInt64)(1 << 9));
				// Any other id throws, and BitMask_EV throws with it because it switches on this
				// getter.
				default: throw new Exception("Unknonw Type");
				}
			} 
		}
        
		/// <summary>
		/// Derives the expected mw_ev_status_EV1 bits from the subtype bit. Mode2 subtypes (bits 4
		/// to 6) expect car PP-PE, States A to C and bit 6. Mode3 subtypes (bits 7 to 9) expect
		/// charger and car PP-PE and the CP connection. The Type 1 variant of each group adds bit
		/// 10 for the button.
		/// </summary>
		public override UInt64 BitMask_EV
		{
            get
            {
                switch (this.BitMask_2)
                {
						case (UInt64)(1 << 4):
                    // Id 36, Mode2 Type 1: 2 + 8 + 16 + 32 + 64 + 1024 = 1146.
                    return((1 << 1) | (1 << 3) | (1 << 4) | (1 << 5) | (1 << 6) | (1 << 10)); 
                        case (UInt64)(1 << 5):
                    return((1 << 1) | (1 << 3) | (1 << 4) | (1 << 5) | (1 << 6)); 
                        case (UInt64)(1 << 6):
                    return((1 << 1) | (1 << 3) | (1 << 4) | (1 << 5) | (1 << 6)); 
                        case (UInt64)(1 << 7):
                    // Id 39, Mode3 Type 1: 2 + 1 + 4 + 1024 = 1031; ids 40 and 41 give 2 + 1 + 4 =
                    // 7.
                    return((1 << 1) | (1 << 0) | (1 << 2) | (1 << 10)); 
                        case (UInt64)(1 << 8):
                    return((1 << 1) | (1 << 0) | (1 << 2)); 
                        case (UInt64)(1 << 9):
                    return((1 << 1) | (1 << 0) | (1 << 2)); 
                    default: throw new Exception("Unknonw Type");
                }
            }
        }

        /// <summary>
        /// Selects the fault tests. The test-run value is read first, then the device value
        /// overwrites it whenever it is present, so the device setting wins when both exist. With
        /// neither present, or with Sequence or Device null, the mask is 0 and no fault rows are
        /// added.
        /// </summary>
        public override UInt64 BitMask_Fehlertest
        {
            get
            {
						UInt64 tmp = 0;
						if (Sequence != null && Sequence.Device != null && Sequence.Device.TestRun != null && Sequence.Device.TestRun.Pruefung_EV_Fehlertest != null)
							tmp = (UInt64)(Sequence.Device.TestRun.Pruefung_EV_Fehlertest);
						if (Sequence != null && Sequence.Device != null && Sequence.Device.Geraete_EV_Fehlertest != null)
							tmp = (UInt64)(Sequence.Device.Geraete_EV_Fehlertest);
            
                return tmp;
            }
        }
        
        public override UInt16 AutotestTime
		{
			get{ return (UInt16)0; }
		}

		public override Boolean AllowFinish
		{
            get { return false; }
        }

        public override ProcViewMode ViewMode
        {
            get { return ProcViewMode.ThreeCols; }
        }

        public override Boolean IsGridActivated
        {
            get { return true; }
        }

        public override Boolean AllowTestReRun
        {
            get { return false; }
        }

        /// <summary>
        /// Each HasEvError helper tests one bit of BitMask_Fehlertest, bits 0 to 14, in the same
        /// order as the fault-row status bits; the &gt;= 1 test is the same as a nonzero test.
        /// Every call re-reads the mask through the Sequence chain. With a mask of 5, only this
        /// helper and HasEvErrorDiShDiscon return true.
        /// </summary>
        public bool HasEvErrorModeEDiscon()
        {
            return (BitMask_Fehlertest & (UInt64)((uint)(1 << 0))) >= 1;
        }

        public bool HasEvErrorPeOpenDiscon()
        {
            return (BitMask_Fehlertest & (UInt64)((uint)(1 << 1))) >= 1;
        }

        public bool HasEvErrorDiShDiscon()
        {
            return (BitMask_Fehlertest & (UInt64)((uint)(1 << 2))) >= 1;
        }

        public bool HasEvErrorModeETime()
        {
            return (BitMask_Fehlertest & (UInt64)((uint)(1 << 3))) >= 1;
        }

        public bool HasEvErrorPeOpenTime()
        {
            return (BitMask_Fehlertest & (UInt64)((uint)(1 << 4))) >= 1;
        }

        public bool HasEvErrorDiShTime()
        {
            return (BitMask_Fehlertest & (UInt64)((uint)(1 << 5))) >= 1;
        }

        public bool HasEvErrorL1Discon()
        {
            return (BitMask_Fehlertest & (UInt64)((uint)(1 << 6))) >= 1;
        }

        public bool HasEvErrorL2Discon()
        {
            return (BitMask_Fehlertest & (UInt64)((uint)(1 << 7))) >= 1;
        }

        public bool HasEvErrorL3Discon()
        {
            return (BitMask_Fehlertest & (UInt64)((uint)(1 << 8))) >= 1;
        }

        public bool HasEvErrorNDiscon()
        {
            return (BitMask_Fehlertest & (UInt64)((uint)(1 << 9))) >= 1;
        }

        public bool HasEvErrorPEDiscon()
        {
            return (BitMask_Fehlertest & (UInt64)((uint)(1 << 10))) >= 1;
        }

        public bool HasEvErrorSchukoLDiscon()
        {
            return (BitMask_Fehlertest & (UInt64)((uint)(1 << 11))) >= 1;
        }

        public bool HasEvErrorSchukoNDiscon()
        {
            return (BitMask_Fehlertest & (UInt64)((uint)(1 << 12))) >= 1;
        }

        public bool HasEvErrorLPePrimShort()
        {
            return (BitMask_Fehlertest & (UInt64)((uint)(1 << 13))) >= 1;
        }

        public bool HasEvErrorLPePrimShortInOp()
        {
            return (BitMask_Fehlertest & (UInt64)((uint)(1 << 14))) >= 1;
        }

        public override bool IsPRCD
		{
            get { return false; }
        }

        public override void MixMax()
        {
        }

		/// <summary>
		/// Checks a car-side PP-PE reading against the current limits. If the reading is outside
		/// them, it matches the reading against four fixed resistance bands and offers to switch
		/// the cable rating. Example: with 13 A limits (1100 to 2460), a reading of 220 falls
		/// outside, is not caught by the 200 check, lies in the 164 to 308 band and offers 32 A.
		/// </summary>
		public bool CheckPPCableTypeCar(float measValue)
		{
			bool switched = false;
			// Both bounds are exclusive, so a reading equal to either limit fails this test. With
			// no rating selected, both limits are 0 and this test cannot pass.
			if(measValue < gw_EV_PpPeResistMax && measValue > gw_EV_PpPeResistMin)
			{
				return true;
			}
            else if (gw_EV_PpPeResistMax == 200.0f)
            {
                // With a 200 ohm maximum, which setPPResistance sets only for the two Type 1
                // layouts, an out-of-range reading is never reclassified.
                return false;
            }

			else if(measValue < 2460.0f && measValue > 1100.0f)
			{
                // Remote sessions accept without asking; locally, the dialog's Yes button accepts.
                // The bands are the same exclusive ranges that setPPResistance uses for 13, 20, 32
                // and 63 A, so a reading of exactly 308 or 936 matches none of them.
                if (RemoteController.Instance.IsRemoteSuperUser() || RemoteController.Instance.IsRemote() || QuestionPopup.ShowDialog("Steckertyp?", "Es wurde ein 13A Ladestecker an diesem Kabel erkannt. Möchten Sie den Ladestecker auf 13A ändern?", "Ja", "", "Nein"))
                {
                    // Sets both the cable rating and the car-plug rating, then recomputes the
                    // limits and refreshes all six PP-PE rows so they show the new thresholds. The
                    // refreshes must come after setPPResistance.
                    Procedure.EVCableCurrent = 13;
                    Procedure.EVCableCurCarPlug = 13;
                    setPPResistance();
                    this.PpPeResistCarMax.Refresh();
                    this.PpPeResistCarMin.Refresh();
                    this.PpPeResistChargerMax.Refresh();
                    this.PpPeResistChargerMin.Refresh();
                    this.Mode2PpPeResistCarMax.Refresh();
                    this.Mode2PpPeResistCarMin.Refresh();
                    switched = true;
                }
            }

			else if(measValue < 936.0f && measValue > 400.0f)
			{
                if (RemoteController.Instance.IsRemoteSuperUser() || RemoteController.Instance.IsRemote() || QuestionPopup.ShowDialog("Steckertyp?", "Es wurde ein 20A Ladestecker an diesem Kabel erkannt. Möchten Sie den Ladestecker auf 20A ändern?", "Ja", "", "Nein"))
                {
                    Procedure.EVCableCurrent = 20;
                    Procedure.EVCableCurCarPlug = 20;
					setPPResistance();
					this.PpPeResistCarMax.Refresh();
					this.PpPeResistCarMin.Refresh();
					this.PpPeResistChargerMax.Refresh();
					this.PpPeResistChargerMin.Refresh();
                    this.Mode2PpPeResistCarMax.Refresh();
                    this.Mode2PpPeResistCarMin.Refresh();
					switched = true;
                }
            }

			else  if(measValue < 308.0f && measValue > 164.0f)
			{
                if (RemoteController.Instance.IsRemoteSuperUser() || RemoteController.Instance.IsRemote() || QuestionPopup.ShowDialog("Steckertyp?", "Es wurde ein 32A Ladestecker an diesem Kabel erkannt. Möchten Sie den Ladestecker auf 32A ändern?", "Ja", "", "Nein"))
                {
                    Procedure.EVCableCurrent = 32;
                    Procedure.EVCableCurCarPlug = 32;
                    setPPResistance();
                    this.PpPeResistCarMax.Refresh();
                    this.PpPeResistCarMin.Refresh();
                    this.PpPeResistChargerMax.Refresh();
                    this.PpPeResistChargerMin.Refresh();
                    this.Mode2PpPeResistCarMax.Refresh();
                    this.Mode2PpPeResistCarMin.Refresh();
                    switched = true;
                }
            }

			else if(measValue < 140.0f && measValue > 80.0f)
			{
                if (RemoteController.Instance.IsRemoteSuperUser() || RemoteController.Instance.IsRemote() || QuestionPopup.ShowDialog("Steckertyp?", "Es wurde ein 63A Ladestecker an diesem Kabel erkannt. Möchten Sie den Ladestecker auf 63A ändern?", "Ja", "", "Nein"))
                {
                    Procedure.EVCableCurrent = 63;
                    Procedure.EVCableCurCarPlug = 63;
                    setPPResistance();
                    this.PpPeResistCarMax.Refresh();
                    this.PpPeResistCarMin.Refresh();
                    this.PpPeResistChargerMax.Refresh();
                    this.PpPeResistChargerMin.Refresh();
                    this.Mode2PpPeResistCarMax.Refresh();
                    this.Mode2PpPeResistCarMin.Refresh();
                    switched = true;
                }
            }

			// true means the reading was in range or the user accepted a switch. false means the
			// switch was declined, the Type 1 200 ohm case applied, or the reading matched no
			// band.
			return switched;
		}

		/// <summary>
		/// Charger-side variant. It has no 200 ohm guard, changes only EVCableCurrent, and
		/// refreshes only the four Mode3 PP-PE rows. switched is never set here, so the method
		/// returns true only when the reading is already inside the charger-station limits.
		/// </summary>
		public bool CheckPPCableTypeCharger(float measValue)
		{
			bool switched = false;
			// Exclusive bounds, as on the car side. With no rating selected both limits are 0, so
			// the bands below decide.
			if(measValue < gw_EV_PpPeResistMaxChargerStation && measValue > gw_EV_PpPeResistMinChargerStation)
			{
				return true;
			}

			else if(measValue < 2460.0f && measValue > 1100.0f)
			{
                // Same bands and the same remote-or-dialog rule as the car check, but the dialog
                // asks about the cable type.
                if (RemoteController.Instance.IsRemoteSuperUser() || RemoteController.Instance.IsRemote() || QuestionPopup.ShowDialog("Steckertyp?", "Es wurde ein 13A Wallbox-Stecker an diesem Kabel erkannt. Möchten Sie den Kabeltyp auf 13A ändern?", "Ja", "", "Nein"))
                {
                    Procedure.EVCableCurrent = 13;
					setPPResistance();
					this.PpPeResistCarMax.Refresh();
					this.PpPeResistCarMin.Refresh();
					this.PpPeResistChargerMax.Refresh();
					this.PpPeResistChargerMin.Refresh();
				}
			}

			else if(measValue < 936.0f && measValue > 400.0f)
			{
                if (RemoteController.Instance.IsRemoteSuperUser() || RemoteController.Instance.IsRemote() || QuestionPopup.ShowDialog("Steckertyp?", "Es wurde ein 20A Wallbox-Stecker an diesem Kabel erkannt. Möchten Sie den Kabeltyp auf 20A ändern?", "Ja", "", "Nein"))
                {
                    Procedure.EVCableCurrent = 20;
					setPPResistance();
					this.PpPeResistCarMax.Refresh();
					this.PpPeResistCarMin.Refresh();
					this.PpPeResistChargerMax.Refresh();
					this.PpPeResistChargerMin.Refresh();
				}
			}

			else  if(measValue < 308.0f && measValue > 164.0f)
			{
                if (RemoteController.Instance.IsRemoteSuperUser() || RemoteController.Instance.IsRemote() || QuestionPopup.ShowDialog("Steckertyp?", "Es wurde ein 32A Wallbox-Stecker an diesem Kabel erkannt. Möchten Sie den Kabeltyp auf 32A ändern?", "Ja", "", "Nein"))
                {
                    Procedure.EVCableCurrent = 32;
					setPPResistance();
					this.PpPeResistCarMax.Refresh();
					this.PpPeResistCarMin.Refresh();
					this.PpPeResistChargerMax.Refresh();
					this.PpPeResistChargerMin.Refresh();
				}
			}

			else if(measValue < 140.0f && measValue > 80.0f)
			{
                if (RemoteController.Instance.IsRemoteSuperUser() || RemoteController.Instance.IsRemote() || QuestionPopup.ShowDialog("Steckertyp?", "Es wurde ein 63A Wallbox-Stecker an diesem Kabel erkannt. Möchten Sie den Kabeltyp auf 63A ändern?", "Ja", "", "Nein"))
                {
                    Procedure.EVCableCurrent = 63;
                    setPPResistance();
                    this.PpPeResistCarMax.Refresh();
                    this.PpPeResistCarMin.Refresh();
                    this.PpPeResistChargerMax.Refresh();
                    this.PpPeResistChargerMin.Refresh();
                }
            }

			return switched;
		}

        /// <summary>
        /// Resets all measured state and loads the six fault and timing limits. It then recomputes
        /// the PP-PE limits for the current Items and clears the four status words, and only then
        /// starts the base procedure.
        /// </summary>
        public override void Start(UInt16 targetTime = 0, Boolean skipGridWarning = false, Boolean superSoftReset = false, bool forceStart = false, bool clawInput = false)
        {
            // Clears both value lists with the caller's superSoftReset flag before the mirror
            // fields are zeroed.
            this.ClearMeasuredValues(superSoftReset);
            this.ClearMeasuredValuesEV(superSoftReset);

            mw_EV_PpPeResistCar = 0.0f;
            mw_EV_PpPeResistCharger = 0.0f;
            mw_EV_Connection_CP_Resist = 0.0f;
            mw_EV_PpPeResistTyp1Button = 0.0f;
            mw_EV_VoltageCarL1 = 0.0f;
            mw_EV_VoltageCarL2 = 0.0f;
            mw_EV_VoltageCarL3 = 0.0f;
            mw_EV_CurrentCarL1 = 0.0f;
            mw_EV_CurrentCarL2 = 0.0f;
            mw_EV_CurrentCarL3 = 0.0f;
            mw_EV_ModeA_CpFreq = 0.0f;
            mw_EV_ModeA_CpDutyCycle = 0.0f;
            mw_EV_ModeA_CpVoltagePos = 0.0f;
            mw_EV_ModeA_CpVoltageNeg = 0.0f;
            mw_EV_ModeB_CpFreq = 0.0f;
            mw_EV_ModeB_CpDutyCycle = 0.0f;
            mw_EV_ModeB_CpVoltagePos = 0.0f;
            mw_EV_ModeB_CpVoltageNeg = 0.0f;
            mw_EV_ModeC_CpFreq = 0.0f;
            mw_EV_ModeC_CpDutyCycle = 0.0f;
            mw_EV_ModeC_CpVoltagePos = 0.0f;
            mw_EV_ModeC_CpVoltageNeg = 0.0f;
            mw_EV_MaxChargeCurrent = 0.0f;
            mw_EV_ErrorModeETime = 0.0f;
            mw_EV_ErrorPeOpenTime = 0.0f;
            mw_EV_ErrorDiShTime = 0.0f;
            mw_ev_status_EV1 = 0;
            mw_fehlertest_status_EV1 = 0;
            control_ev_status_EV1 = 0;
            control_fehlertest_status_EV1 = 0;

            // In an automatic test, the start device's active threshold list is the source.
            // Missing entries get defaults (3000, 100, 3000, 3, 3, 3), and each value goes into
            // the field, the procedure value and the global device list, so both lists agree
            // afterwards. Example: a null PE-open time becomes 100, stored as 100f in the field
            // and procedure value and as 100.0 in the device list.
            if (Sequence.IsAutoTest)
            {
                if (!Sequence._StartDevice.ActiveThresholdList.Ev_gw_ErrorModeEDisconTime.HasValue) Sequence._StartDevice.ActiveThresholdList.Ev_gw_ErrorModeEDisconTime = 3000;
                if (!Sequence._StartDevice.ActiveThresholdList.Ev_gw_ErrorPeOpenDisconTime.HasValue) Sequence._StartDevice.ActiveThresholdList.Ev_gw_ErrorPeOpenDisconTime = 100;
                if (!Sequence._StartDevice.ActiveThresholdList.Ev_gw_ErrorDiShDisconTime.HasValue) Sequence._StartDevice.ActiveThresholdList.Ev_gw_ErrorDiShDisconTime = 3000;
                if (!Sequence._StartDevice.ActiveThresholdList.Ev_gw_MinTimeAfterFailure.HasValue) Sequence._StartDevice.ActiveThresholdList.Ev_gw_MinTimeAfterFailure = 3;
                if (!Sequence._StartDevice.ActiveThresholdList.Ev_gw_MinTimeModeA.HasValue) Sequence._StartDevice.ActiveThresholdList.Ev_gw_MinTimeModeA = 3;
                if (!Sequence._StartDevice.ActiveThresholdList.Ev_gw_MinTimeModeB.HasValue) Sequence._StartDevice.ActiveThresholdList.Ev_gw_MinTimeModeB = 3;

                gw_EV_ErrorModeEDisconTime = (float)Sequence._StartDevice.ActiveThresholdList.Ev_gw_ErrorModeEDisconTime.Value;
                this.MeasuredValuesEV.Single(s => s.Ident == "gw_EV_ErrorModeEDisconTime").Val = gw_EV_ErrorModeEDisconTime;
                RENRIDOR.Core.Model.Admin.ThresholdList.DeviceList.Ev_gw_ErrorModeEDisconTime = (double)gw_EV_ErrorModeEDisconTime;

                gw_EV_ErrorPeOpenDisconTime = (float)Sequence._StartDevice.ActiveThresholdList.Ev_gw_ErrorPeOpenDisconTime.Value;
                this.MeasuredValuesEV.Single(s => s.Ident == "gw_EV_ErrorPeOpenDisconTime").Val = gw_EV_ErrorPeOpenDisconTime;
                RENRIDOR.Core.Model.Admin.ThresholdList.DeviceList.Ev_gw_ErrorPeOpenDisconTime = (double)gw_EV_ErrorPeOpenDisconTime;

                gw_EV_ErrorDiShDisconTime = (float)Sequence._StartDevice.ActiveThresholdList.Ev_gw_ErrorDiShDisconTime.Value;
                this.MeasuredValuesEV.Single(s => s.Ident == "gw_EV_ErrorDiShDisconTime").Val = gw_EV_ErrorDiShDisconTime;
                RENRIDOR.Core.Model.Admin.ThresholdList.DeviceList.Ev_gw_ErrorDiShDisconTime = (double)gw_EV_ErrorDiShDisconTime;

                
                gw_EV_MinTimeAfterFailure = (float)Sequence._StartDevice.ActiveThresholdList.Ev_gw_MinTimeAfterFailure.Value;
                this.MeasuredValuesEV.Single(s => s.Ident == "gw_EV_MinTimeAfterFailure").Val = gw_EV_MinTimeAfterFailure;
                RENRIDOR.Core.Model.Admin.ThresholdList.DeviceList.Ev_gw_MinTimeAfterFailure = (double)gw_EV_MinTimeAfterFailure;

                gw_EV_MinTimeModeA = (float)Sequence._StartDevice.ActiveThresholdList.Ev_gw_MinTimeModeA.Value;
                this.MeasuredValuesEV.Single(s => s.Ident == "gw_EV_MinTimeModeA").Val = gw_EV_MinTimeModeA;
                RENRIDOR.Core.Model.Admin.ThresholdList.DeviceList.Ev_gw_MinTimeModeA = (double)gw_EV_MinTimeModeA;

                gw_EV_MinTimeModeB = (float)Sequence._StartDevice.ActiveThresholdList.Ev_gw_MinTimeModeB.Value;
                this.MeasuredValuesEV.Single(s => s.Ident == "gw_EV_MinTimeModeB").Val = gw_EV_MinTimeModeB;
                RENRIDOR.Core.Model.Admin.ThresholdList.DeviceList.Ev_gw_MinTimeModeB = (double)gw_EV_MinTimeModeB;
            }
            else // Manuell
            {
                // A manual test reverses the direction: the global device list is the source, gets
                // the same defaults when empty, and is copied into the start device's active list.
                if (!ThresholdList.DeviceList.Ev_gw_ErrorModeEDisconTime.HasValue) ThresholdList.DeviceList.Ev_gw_ErrorModeEDisconTime = 3000;
                if (!ThresholdList.DeviceList.Ev_gw_ErrorPeOpenDisconTime.HasValue) ThresholdList.DeviceList.Ev_gw_ErrorPeOpenDisconTime = 100;
                if (!ThresholdList.DeviceList.Ev_gw_ErrorDiShDisconTime.HasValue) ThresholdList.DeviceList.Ev_gw_ErrorDiShDisconTime = 3000;
                if (!ThresholdList.DeviceList.Ev_gw_MinTimeAfterFailure.HasValue) ThresholdList.DeviceList.Ev_gw_MinTimeAfterFailure = 3;
                if (!ThresholdList.DeviceList.Ev_gw_MinTimeModeA.HasValue) ThresholdList.DeviceList.Ev_gw_MinTimeModeA = 3;
                if (!ThresholdList.DeviceList.Ev_gw_MinTimeModeB.HasValue) ThresholdList.DeviceList.Ev_gw_MinTimeModeB = 3;

                gw_EV_ErrorModeEDisconTime = (float)ThresholdList.DeviceList.Ev_gw_ErrorModeEDisconTime.Value;
                this.MeasuredValuesEV.Single(s => s.Ident == "gw_EV_ErrorModeEDisconTime").Val = gw_EV_ErrorModeEDisconTime;
                Sequence._StartDevice.ActiveThresholdList.Ev_gw_ErrorModeEDisconTime = (double)gw_EV_ErrorModeEDisconTime;

                gw_EV_ErrorPeOpenDisconTime = (float)ThresholdList.DeviceList.Ev_gw_ErrorPeOpenDisconTime.Value;
                this.MeasuredValuesEV.Single(s => s.Ident == "gw_EV_ErrorPeOpenDisconTime").Val = gw_EV_ErrorPeOpenDisconTime;
                Sequence._StartDevice.ActiveThresholdList.Ev_gw_ErrorPeOpenDisconTime = (double)gw_EV_ErrorPeOpenDisconTime;

                gw_EV_ErrorDiShDisconTime = (float)ThresholdList.DeviceList.Ev_gw_ErrorDiShDisconTime.Value;
                this.MeasuredValuesEV.Single(s => s.Ident == "gw_EV_ErrorDiShDisconTime").Val = gw_EV_ErrorDiShDisconTime;
                Sequence._StartDevice.ActiveThresholdList.Ev_gw_ErrorDiShDisconTime = (double)gw_EV_ErrorDiShDisconTime;

                gw_EV_MinTimeAfterFailure = (float)ThresholdList.DeviceList.Ev_gw_MinTimeAfterFailure.Value;
                this.MeasuredValuesEV.Single(s => s.Ident == "gw_EV_MinTimeAfterFailure").Val = gw_EV_MinTimeAfterFailure;
                Sequence._StartDevice.ActiveThresholdList.Ev_gw_MinTimeAfterFailure = (double)gw_EV_MinTimeAfterFailure;

                gw_EV_MinTimeModeA = (float)ThresholdList.DeviceList.Ev_gw_MinTimeModeA.Value;
                this.MeasuredValuesEV.Single(s => s.Ident == "gw_EV_MinTimeModeA").Val = gw_EV_MinTimeModeA;
                Sequence._StartDevice.ActiveThresholdList.Ev_gw_MinTimeModeA = (double)gw_EV_MinTimeModeA;

                gw_EV_MinTimeModeB = (float)ThresholdList.DeviceList.Ev_gw_MinTimeModeB.Value;
                this.MeasuredValuesEV.Single(s => s.Ident == "gw_EV_MinTimeModeB").Val = gw_EV_MinTimeModeB;
                Sequence._StartDevice.ActiveThresholdList.Ev_gw_MinTimeModeB = (double)gw_EV_MinTimeModeB;
            }

            // Runs after the time limits and uses the Items chosen by OnPreSetControlValues. If
            // Items is still the constructor's empty list, the Mode3 non-Type-1 limits are
            // applied.
            setPPResistance();
            // The status words are zeroed in the procedure values, which the rows read, and not
            // only in the mirror fields above. This is done before the base start begins.
            this.MeasuredValuesEV.Single(s => s.Ident == "mw_ev_status_EV1").Val = (UInt32)(0);
            this.MeasuredValuesEV.Single(s => s.Ident == "mw_fehlertest_status_EV1").Val = (UInt32)(0);
            this.MeasuredValuesEV.Single(s => s.Ident == "control_ev_status_EV1").Val = (UInt32)(0);
            this.MeasuredValuesEV.Single(s => s.Ident == "control_fehlertest_status_EV1").Val = (UInt32)(0);
			// clawInput is passed on as false whatever the caller supplied.
			base.Start(targetTime, skipGridWarning, superSoftReset, forceStart, false);
		}
        
		/// <summary>
		/// Dispatches on the same reference test as isMaev1Mode2, so Items must already point at a
		/// preset list for the Mode2 limits to apply.
		/// </summary>
		public void setPPResistance()
		{
			if(this.Items == this.Mode2_1Ph_Typ1 || this.Items == this.Mode2_1Ph_Typ2 || this.Items == this.Mode2_3Ph_Typ2)
			{
				setPPResistanceMode2();
			}
			else
			{
				setPPResistanceMode3();
			}		
		}
        
		/// <summary>
		/// Sets car-side and charger-side PP-PE limits and the charge-current limit for the Mode3
		/// layouts from the selected cable rating. Each limit goes to the procedure value that the
		/// row threshold reads and to the gw_ field that the CheckPPCableType methods compare
		/// against.
		/// </summary>
		public void setPPResistanceMode3()
		{
			// In automatic tests, the Imax value from the start device's list is first pushed into
			// the EVThreshold singleton; a null entry becomes 0.
			if (Procedure.IsAutoTest && RENRIDOR.Core.Application.GaugeMessage.EVThreshold.Instance != null && this.Sequence != null && this.Sequence._StartDevice != null && this.Sequence._StartDevice.ActiveThresholdList != null)
            {
                EVThreshold.Instance.Ev_gw_Imax_AC = (float)(this.Sequence._StartDevice.ActiveThresholdList.Ev_gw_Imax_AC ?? 0);
                gw_EV_Imax_AC = EVThreshold.Instance.Ev_gw_Imax_AC;
            }

            // Type 1 layout: the car side has a fixed 100 to 200 ohm window, which
            // CheckPPCableTypeCar recognises by its 200 maximum. Only the charger side follows the
            // cable rating.
            if (this.Items == this.Mode3_1Ph_2Typ1)
			{
				GetMeasureValueEv("gw_EV_PpPeResistMax").Val = 200.0f;
				GetMeasureValueEv("gw_EV_PpPeResistMin").Val = 100.0f;
				gw_EV_PpPeResistMax = 200.0f;
				gw_EV_PpPeResistMin = 100.0f;

				// The 400 button limit is written only here and in the Mode2 Type 1 branch; in
				// other layouts this limit keeps whatever value it held.
				GetMeasureValueEv("gw_EV_PpPeResistTyp1Button").Val = 400.0f;
				gw_EV_PpPeResistTyp1Button = 400.0f;

				// Rating table: 13 A gives 1100 to 2460, 20 A gives 400 to 936, 32 A gives 164 to
				// 308 and 63 A gives 80 to 140 ohms, and gw_EV_Imax_AC_limit equals the rating.
				// The first matching flag wins.
				if (Procedure.IsEVCableCurrent13A)
				{
					GetMeasureValueEv("gw_EV_PpPeResistMaxChargerStation").Val = 2460.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMinChargerStation").Val = 1100.0f;
					gw_EV_PpPeResistMaxChargerStation = 2460.0f;
					gw_EV_PpPeResistMinChargerStation = 1100.0f;
					gw_EV_Imax_AC_limit = 13f;
					GetMeasureValueEv("gw_EV_Imax_AC_limit").Val = 13f;
				}
				else if (Procedure.IsEVCableCurrent20A)
				{
					GetMeasureValueEv("gw_EV_PpPeResistMaxChargerStation").Val = 936.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMinChargerStation").Val = 400.0f;
					gw_EV_PpPeResistMaxChargerStation = 936.0f;
					gw_EV_PpPeResistMinChargerStation = 400.0f;
					gw_EV_Imax_AC_limit = 20f;
					GetMeasureValueEv("gw_EV_Imax_AC_limit").Val = 20f;
				}
				else if (Procedure.IsEVCableCurrent32A)
				{
					GetMeasureValueEv("gw_EV_PpPeResistMaxChargerStation").Val = 308.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMinChargerStation").Val = 164.0f;
					gw_EV_PpPeResistMaxChargerStation = 308.0f;
					gw_EV_PpPeResistMinChargerStation = 164.0f;
					gw_EV_Imax_AC_limit = 32f;
					GetMeasureValueEv("gw_EV_Imax_AC_limit").Val = 32f;
				}
				else if (Procedure.IsEVCableCurrent63A)
				{
					GetMeasureValueEv("gw_EV_PpPeResistMaxChargerStation").Val = 140.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMinChargerStation").Val = 80.0f;
					gw_EV_PpPeResistMaxChargerStation = 140.0f;
					gw_EV_PpPeResistMinChargerStation = 80.0f;
					gw_EV_Imax_AC_limit = 63f;
					GetMeasureValueEv("gw_EV_Imax_AC_limit").Val = 63f;
				}
				else
				{
					// When no rating flag is set, both charger limits and the current limit become
					// 0.
					GetMeasureValueEv("gw_EV_PpPeResistMaxChargerStation").Val = 0.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMinChargerStation").Val = 0.0f;
					gw_EV_PpPeResistMaxChargerStation = 0.0f;
					gw_EV_PpPeResistMinChargerStation = 0.0f;
					gw_EV_Imax_AC_limit = 0f;
					GetMeasureValueEv("gw_EV_Imax_AC_limit").Val = 0f;
				}
			}
			else
			{
				// The other Mode3 layouts give the car side the same window as the charger side,
				// taken from the same rating table.
				if (Procedure.IsEVCableCurrent13A)
				{
					GetMeasureValueEv("gw_EV_PpPeResistMax").Val = 2460.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMin").Val = 1100.0f;
					gw_EV_PpPeResistMax = 2460.0f;
					gw_EV_PpPeResistMin = 1100.0f;

					GetMeasureValueEv("gw_EV_PpPeResistMaxChargerStation").Val = 2460.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMinChargerStation").Val = 1100.0f;
					gw_EV_PpPeResistMaxChargerStation = 2460.0f;
					gw_EV_PpPeResistMinChargerStation = 1100.0f;
					gw_EV_Imax_AC_limit = 13f;
					GetMeasureValueEv("gw_EV_Imax_AC_limit").Val = 13f;
				}
				else if (Procedure.IsEVCableCurrent20A)
				{
					GetMeasureValueEv("gw_EV_PpPeResistMax").Val = 936.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMin").Val = 400.0f;
					gw_EV_PpPeResistMax = 936.0f;
					gw_EV_PpPeResistMin = 400.0f;

					GetMeasureValueEv("gw_EV_PpPeResistMaxChargerStation").Val = 936.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMinChargerStation").Val = 400.0f;
					gw_EV_PpPeResistMaxChargerStation = 936.0f;
					gw_EV_PpPeResistMinChargerStation = 400.0f;
					gw_EV_Imax_AC_limit = 20f;
					GetMeasureValueEv("gw_EV_Imax_AC_limit").Val = 20f;
				}
				else if (Procedure.IsEVCableCurrent32A)
				{
					GetMeasureValueEv("gw_EV_PpPeResistMax").Val = 308.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMin").Val = 164.0f;
					gw_EV_PpPeResistMax = 308.0f;
					gw_EV_PpPeResistMin = 164.0f;

					GetMeasureValueEv("gw_EV_PpPeResistMaxChargerStation").Val = 308.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMinChargerStation").Val = 164.0f;
					gw_EV_PpPeResistMaxChargerStation = 308.0f;
					gw_EV_PpPeResistMinChargerStation = 164.0f;
					gw_EV_Imax_AC_limit = 32f;
					GetMeasureValueEv("gw_EV_Imax_AC_limit").Val = 32f;
				}
				else if (Procedure.IsEVCableCurrent63A)
				{
					GetMeasureValueEv("gw_EV_PpPeResistMax").Val = 140.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMin").Val = 80.0f;
					gw_EV_PpPeResistMax = 140.0f;
					gw_EV_PpPeResistMin = 80.0f;

					GetMeasureValueEv("gw_EV_PpPeResistMaxChargerStation").Val = 140.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMinChargerStation").Val = 80.0f;
					gw_EV_PpPeResistMaxChargerStation = 140.0f;
					gw_EV_PpPeResistMinChargerStation = 80.0f;
					gw_EV_Imax_AC_limit = 63f;
					GetMeasureValueEv("gw_EV_Imax_AC_limit").Val = 63f;
				}
				else
				{
					// When no rating flag is set, all four resistance limits and the current limit
					// become 0.
					GetMeasureValueEv("gw_EV_PpPeResistMax").Val = 0.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMin").Val = 0.0f;
					gw_EV_PpPeResistMax = 0.0f;
					gw_EV_PpPeResistMin = 0.0f;

					GetMeasureValueEv("gw_EV_PpPeResistMaxChargerStation").Val = 0.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMinChargerStation").Val = 0.0f;
					gw_EV_PpPeResistMaxChargerStation = 0.0f;
					gw_EV_PpPeResistMinChargerStation = 0.0f;
					gw_EV_Imax_AC_limit = 0f;
					GetMeasureValueEv("gw_EV_Imax_AC_limit").Val = 0f;
				}
			}

			// Refreshes gw_EV_Imax_AC from the singleton on every call, including outside
			// automatic tests.
			if(RENRIDOR.Core.Application.GaugeMessage.EVThreshold.Instance != null)
			{
				gw_EV_Imax_AC = RENRIDOR.Core.Application.GaugeMessage.EVThreshold.Instance.Ev_gw_Imax_AC;
			}
		}

		/// <summary>
		/// Sets the car-side PP-PE window and the charge-current limit for the Mode2 layouts;
		/// charger-station limits are left as they were.
		/// </summary>
		public void setPPResistanceMode2()
		{
			// In automatic tests, the car-plug and mains-plug currents from the start device's
			// list go into the singleton; null entries become 0.
			if (Procedure.IsAutoTest && RENRIDOR.Core.Application.GaugeMessage.EVThreshold.Instance != null && this.Sequence != null && this.Sequence._StartDevice != null && this.Sequence._StartDevice.ActiveThresholdList != null)
            {
                EVThreshold.Instance.Ev_gw_Imax_AC_Car_Plug = (float)(this.Sequence._StartDevice.ActiveThresholdList.Ev_gw_Imax_AC_Car_Plug ?? 0);
                EVThreshold.Instance.Ev_gw_Imax_AC_Mains_Plug = (float)(this.Sequence._StartDevice.ActiveThresholdList.Ev_gw_Imax_AC_Mains_Plug ?? 0);
                gw_EV_Imax_AC_Car_Plug = EVThreshold.Instance.Ev_gw_Imax_AC_Car_Plug;
                gw_EV_Imax_AC_Mains_Plug = EVThreshold.Instance.Ev_gw_Imax_AC_Mains_Plug;
            }

			// Type 1 gets a fixed 100 to 200 ohm window and a 400 button limit. The other Mode2
			// layouts take the window from the car-plug rating flags, using the same ohm table as
			// Mode3.
			if (this.Items == this.Mode2_1Ph_Typ1)
			{
				GetMeasureValueEv("gw_EV_PpPeResistMax").Val = 200.0f;
				GetMeasureValueEv("gw_EV_PpPeResistMin").Val = 100.0f;
				gw_EV_PpPeResistMax = 200.0f;
				gw_EV_PpPeResistMin = 100.0f;
				GetMeasureValueEv("gw_EV_PpPeResistTyp1Button").Val = 400.0f;
				gw_EV_PpPeResistTyp1Button = 400.0f;
			}
			else
			{
				if (Procedure.IsEVCableCurrent13ACarPlug)
				{
					GetMeasureValueEv("gw_EV_PpPeResistMax").Val = 2460.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMin").Val = 1100.0f;
					gw_EV_PpPeResistMax = 2460.0f;
					gw_EV_PpPeResistMin = 1100.0f;
				}
				else if (Procedure.IsEVCableCurrent20ACarPlug)
				{
					GetMeasureValueEv("gw_EV_PpPeResistMax").Val = 936.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMin").Val = 400.0f;
					gw_EV_PpPeResistMax = 936.0f;
					gw_EV_PpPeResistMin = 400.0f;
				}
				else if (Procedure.IsEVCableCurrent32ACarPlug)
				{
					GetMeasureValueEv("gw_EV_PpPeResistMax").Val = 308.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMin").Val = 164.0f;
					gw_EV_PpPeResistMax = 308.0f;
					gw_EV_PpPeResistMin = 164.0f;
				}
				else if (Procedure.IsEVCableCurrent63ACarPlug)
				{
					GetMeasureValueEv("gw_EV_PpPeResistMax").Val = 140.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMin").Val = 80.0f;
					gw_EV_PpPeResistMax = 140.0f;
					gw_EV_PpPeResistMin = 80.0f;
				}
				else
				{
					GetMeasureValueEv("gw_EV_PpPeResistMax").Val = 0.0f;
					GetMeasureValueEv("gw_EV_PpPeResistMin").Val = 0.0f;
					gw_EV_PpPeResistMax = 0.0f;
					gw_EV_PpPeResistMin = 0.0f;
				}
			}
			// Plug ratings are re-read from the singleton and written to their procedure values.
			// Without a singleton, the fields keep whatever they held, which is 0 on first use.
			if(RENRIDOR.Core.Application.GaugeMessage.EVThreshold.Instance != null)
			{
				gw_EV_Imax_AC_Car_Plug = RENRIDOR.Core.Application.GaugeMessage.EVThreshold.Instance.Ev_gw_Imax_AC_Car_Plug;
				gw_EV_Imax_AC_Mains_Plug = RENRIDOR.Core.Application.GaugeMessage.EVThreshold.Instance.Ev_gw_Imax_AC_Mains_Plug;
				GetMeasureValueEv("gw_EV_Imax_AC_Car_Plug").Val = gw_EV_Imax_AC_Car_Plug;
				GetMeasureValueEv("gw_EV_Imax_AC_Mains_Plug").Val = gw_EV_Imax_AC_Mains_Plug;
			}
            // The limit is the smaller plug rating plus one, and equal ratings take the car-plug
            // branch. Examples: car 32 and mains 16 give 17; car 16 and mains 16 give 17; both at
            // 0 give 1.
            this.gw_EV_Imax_AC_limit = (gw_EV_Imax_AC_Car_Plug > gw_EV_Imax_AC_Mains_Plug) ? gw_EV_Imax_AC_Mains_Plug + 1 : gw_EV_Imax_AC_Car_Plug + 1;
            // Mode2MaxChargeCurrent's threshold reads this procedure value, so the new limit
            // reaches the Mode2 row through it.
            this.GetMeasureValueEv("gw_EV_Imax_AC_limit").Val = gw_EV_Imax_AC_limit;

            // Also sets MaxChargeCurrent's ThresholdMax directly and reloads its data.
            this.MaxChargeCurrent.ThresholdMax = gw_EV_Imax_AC_limit;
            this.MaxChargeCurrent.RefreshData();
        }

		#region Measure
        /// <summary>
        /// Prepares the layout before control values are set. It clears the shared status, chooses
        /// the preset list and the subtype flag, recomputes limits, adds or removes the fault-test
        /// rows, moves the completion row to the end and rebuilds the info rows.
        /// </summary>
        protected override void OnPreSetControlValues()
        {
			// Clearing Maev1TestPlanSeqDone lets OnControlValuesReceive start the sequencer again
			// for this run.
			Procedure.EvStatus = 0;
			Procedure.FehlerStatus = 0;
			Procedure.Maev1TestPlanSeqDone = false;
			// Ids 36 to 38 select Mode2 layouts and 39 to 41 select Mode3 layouts; the same id
			// drives BitMask_2. Any other id throws before any limit is set.
			switch (Sequence.Device.EvProcedure.Id)
			{
				case 36:
					Items = Mode2_1Ph_Typ1;
					Procedure.EVMode2_1PH_Typ1 = true;
					break;
				case 37:
					Items = Mode2_1Ph_Typ2;
					Procedure.EVMode2_1PH_Typ2 = true;
					break;
				case 38:
					Items = Mode2_3Ph_Typ2;
					Procedure.EVMode2_3PH_Typ2 = true;
					break;
				case 39:
					Items = Mode3_1Ph_2Typ1;
					Procedure.EVMode3_1PH_Typ1 = true;
					break;
				case 40:
					Items = Mode3_1Ph_2Typ2;
					Procedure.EVMode3_1PH_Typ2 = true;
					break;
				case 41:
					Items = Mode3_3Ph_2Typ2;
					Procedure.EVMode3_3PH_Typ2 = true;
					break;
				default:
					throw new Exception("Unknonw Type");
			}

			// Must follow the Items assignment, because it dispatches on which list Items refers
			// to.
			setPPResistance();
            
            // Explicit cast of the nullable device-list value, which throws if the list holds no
            // value. Start fills a default there in both automatic and manual mode.
            Procedure.Threshold1 = (float)ThresholdList.DeviceList.Ev_gw_MinTimeAfterFailure;

            // Each fault row is added when its bit is set and no row with the same Name is
            // present, and it is removed when the bit is clear. Because Items is the preset list
            // itself, rows added in one run stay in it, and these checks stop duplicates and drop
            // deselected rows. Example: a mask of 1 adds only the CP short row; a later run with
            // mask 0 removes it.
            if (HasEvErrorModeEDiscon()) { if (Items.Find(x => x.Name.Equals(EvErrorModeEDisconOk.Name)) == null) Items.Add(EvErrorModeEDisconOk); }
            else { if (Items.Find(x => x.Name.Equals(EvErrorModeEDisconOk.Name)) != null) Items.Remove(EvErrorModeEDisconOk); }

            if (HasEvErrorPeOpenDiscon()) { if (Items.Find(x => x.Name.Equals(EvErrorPeOpenDisconOk.Name)) == null) Items.Add(EvErrorPeOpenDisconOk); }
            else { if (Items.Find(x => x.Name.Equals(EvErrorPeOpenDisconOk.Name)) != null) Items.Remove(EvErrorPeOpenDisconOk); }

            if (HasEvErrorDiShDiscon()) { if (Items.Find(x => x.Name.Equals(EvErrorDiShDisconOk.Name)) == null) Items.Add(EvErrorDiShDisconOk); }
            else { if (Items.Find(x => x.Name.Equals(EvErrorDiShDisconOk.Name)) != null) Items.Remove(EvErrorDiShDisconOk); }

            if (HasEvErrorModeETime()) { if (Items.Find(x => x.Name.Equals(EvErrorModeETime.Name)) == null) Items.Add(EvErrorModeETime); }
            else { if (Items.Find(x => x.Name.Equals(EvErrorModeETime.Name)) != null) Items.Remove(EvErrorModeETime); }

            if (HasEvErrorPeOpenTime()) { if (Items.Find(x => x.Name.Equals(EvErrorPeOpenTime.Name)) == null) Items.Add(EvErrorPeOpenTime); }
            else { if (Items.Find(x => x.Name.Equals(EvErrorPeOpenTime.Name)) != null) Items.Remove(EvErrorPeOpenTime); }

            if (HasEvErrorDiShTime()) { if (Items.Find(x => x.Name.Equals(EvErrorDiShTime.Name)) == null) Items.Add(EvErrorDiShTime); }
            else { if (Items.Find(x => x.Name.Equals(EvErrorDiShTime.Name)) != null) Items.Remove(EvErrorDiShTime); }

            if (HasEvErrorL1Discon()) { if (Items.Find(x => x.Name.Equals(EV_ERROR_L1_disconnect.Name)) == null) Items.Add(EV_ERROR_L1_disconnect); }
            else { if (Items.Find(x => x.Name.Equals(EV_ERROR_L1_disconnect.Name)) != null) Items.Remove(EV_ERROR_L1_disconnect); }

            if (HasEvErrorL2Discon()) { if (Items.Find(x => x.Name.Equals(EV_ERROR_L2_disconnect.Name)) == null) Items.Add(EV_ERROR_L2_disconnect); }
            else { if (Items.Find(x => x.Name.Equals(EV_ERROR_L2_disconnect.Name)) != null) Items.Remove(EV_ERROR_L2_disconnect); }

            if (HasEvErrorL3Discon()) { if (Items.Find(x => x.Name.Equals(EV_ERROR_L3_disconnect.Name)) == null) Items.Add(EV_ERROR_L3_disconnect); }
            else { if (Items.Find(x => x.Name.Equals(EV_ERROR_L3_disconnect.Name)) != null) Items.Remove(EV_ERROR_L3_disconnect); }

            if (HasEvErrorNDiscon()) { if (Items.Find(x => x.Name.Equals(EV_ERROR_N_disconnect.Name)) == null) Items.Add(EV_ERROR_N_disconnect); }
            else { if (Items.Find(x => x.Name.Equals(EV_ERROR_N_disconnect.Name)) != null) Items.Remove(EV_ERROR_N_disconnect); }

            if (HasEvErrorPEDiscon()) { if (Items.Find(x => x.Name.Equals(EV_ERROR_PE_disconnect.Name)) == null) Items.Add(EV_ERROR_PE_disconnect); }
            else { if (Items.Find(x => x.Name.Equals(EV_ERROR_PE_disconnect.Name)) != null) Items.Remove(EV_ERROR_PE_disconnect); }

            if (HasEvErrorSchukoLDiscon()) { if (Items.Find(x => x.Name.Equals(EV_ERROR_L_Schuko_disconnect.Name)) == null) Items.Add(EV_ERROR_L_Schuko_disconnect); }
            else { if (Items.Find(x => x.Name.Equals(EV_ERROR_L_Schuko_disconnect.Name)) != null) Items.Remove(EV_ERROR_L_Schuko_disconnect); }

            if (HasEvErrorSchukoNDiscon()) { if (Items.Find(x => x.Name.Equals(EV_ERROR_N_Schuko_disconnect.Name)) == null) Items.Add(EV_ERROR_N_Schuko_disconnect); }
            else { if (Items.Find(x => x.Name.Equals(EV_ERROR_N_Schuko_disconnect.Name)) != null) Items.Remove(EV_ERROR_N_Schuko_disconnect); }

            if (HasEvErrorLPePrimShort()) { if (Items.Find(x => x.Name.Equals(EV_ERROR_L_PE_PRIM_SHORT.Name)) == null) Items.Add(EV_ERROR_L_PE_PRIM_SHORT); }
            else { if (Items.Find(x => x.Name.Equals(EV_ERROR_L_PE_PRIM_SHORT.Name)) != null) Items.Remove(EV_ERROR_L_PE_PRIM_SHORT); }

            if (HasEvErrorLPePrimShortInOp()) { if (Items.Find(x => x.Name.Equals(EV_ERROR_L_PE_PRIM_SHORT_IN_OP.Name)) == null) Items.Add(EV_ERROR_L_PE_PRIM_SHORT_IN_OP); }
            else { if (Items.Find(x => x.Name.Equals(EV_ERROR_L_PE_PRIM_SHORT_IN_OP.Name)) != null) Items.Remove(EV_ERROR_L_PE_PRIM_SHORT_IN_OP); }

            // Removing and re-adding the completion row puts it last, after any fault rows added
            // above.
            if (Items.Find(x => x.Name.Equals(EV_Completed.Name)) != null) Items.Remove(EV_Completed);
            Items.Add(EV_Completed);

			// Info rows are rebuilt from scratch on each call, so a Mode2 run followed by a Mode3
			// run does not keep the plug rows.
			InfoValues.Clear();
			InfoValues.Add(new InfoValue(this, "Prüfung", "TestType", null));

			// Mode2 subtypes show the mains-plug and car-plug ratings; Mode3 subtypes show the
			// single current rating.
			if(Procedure.EVMode2_1PH_Typ1 || Procedure.EVMode2_1PH_Typ2 || Procedure.EVMode2_3PH_Typ2)
			{
				InfoValues.Add(new InfoValue(this, "Netzanschluss", "GrenzwertEV_Imax_AC_Mains_Plug", "0 A"));
				InfoValues.Add(new InfoValue(this, "Ladestecker", "GrenzwertEV_Imax_AC_Car_Plug", "0 A"));
			}
			else
			{
				InfoValues.Add(new InfoValue(this, "Stromtragfähigkeit", "GrenzwertEV_Imax_AC_Mode3", "0 A"));
			}
        }
        
        /// <summary>
        /// Serves two one-shot requests signalled by Procedure flags. When a Get flag is set, the
        /// matching bit of EV_mw_fehlertest_status_ST (bit 0 for Schuko L, bit 1 for Schuko N) is
        /// read once. The result flag is set true only if that bit is set, and the request is then
        /// cleared. A clear bit leaves the result flag as it was.
        /// </summary>
        public override void OnMeasureValuesReceive(ProcedureReceiver.ValuesReceivedEventArgs e)
        {
            try
            {
                IProcedureValue PrimaryValue = null;
                if (Procedure.EV_Get_Fehler_Schuko_L_Result)
                {
                    PrimaryValue = this.MeasuredValues.Single(s => s.Ident == "EV_mw_fehlertest_status_ST");
                    // Val is cast to UInt32, which matches the ProcedureValue<UInt32> registered
                    // under this identifier in the constructor.
                    if ((((UInt32)PrimaryValue.Val) & (UInt32)(1 << 0)) != 0)
                    {
                        Procedure.EV_Fehler_Schuko_L_Result = true;
                    }
                    // The request is cleared whether or not the bit was set, so each request is
                    // answered on exactly one receive.
                    Procedure.EV_Get_Fehler_Schuko_L_Result = false;
                }

                if (Procedure.EV_Get_Fehler_Schuko_N_Result)
                {
                    PrimaryValue = this.MeasuredValues.Single(s => s.Ident == "EV_mw_fehlertest_status_ST");
                    if ((((UInt32)PrimaryValue.Val) & (UInt32)(1 << 1)) != 0)
                    {
                        Procedure.EV_Fehler_Schuko_N_Result = true;
                    }
                    Procedure.EV_Get_Fehler_Schuko_N_Result = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as Single finding no entry, is logged and not rethrown.
                Logger.LogException(ex);
            }
        }

		/// <summary>
		/// Runs on each control-value update. It records a CP connection result when the hardware
		/// flag is set. It then starts the test-plan sequencer on a new thread when no CP
		/// disconnect is running, the procedure is active, and this run's sequence is neither done
		/// nor running.
		/// </summary>
		public override void OnControlValuesReceive(ProcedureReceiver.ValuesReceivedEventArgs e)
		{
			try
			{
                // The CP result is set and its request cleared every time the flag is true; the
                // flag itself is not reset here.
                if (Procedure.EV_STHW_Connection_CP)
                {
                    Procedure.EV_CP_Connection_Result = true;
                    Procedure.EV_Get_CP_Connection_Result = false;
                }

				if (!Procedure.Maev1CPDisconnectRunning && Procedure.ProcedureActive && !Procedure.Maev1TestPlanSeqDone)
				{
					if (!Procedure.Maev1TestPlanSeqRunning)
					{
						// A new sequencer thread starts only while Maev1TestPlanSeqRunning reads
						// false; the calling thread then sleeps 20 ms before returning.
						new Thread(new ThreadStart(Maev1TestPlanSequencer)) { Name = "EV-Thread" }.Start();
						Thread.Sleep(20);
					}
				}
			}
			catch(Exception ex)
			{
				// Errors are logged and not rethrown.
				Logger.LogException(ex);
			}
		}
	
        /// <summary>
        /// Pass-through is allowed when there is no test procedure, when its step is not 0, or when
        /// the current procedure runs a Mode2 layout. The debug automatic test mode forbids it in
        /// every case.
        /// </summary>
        public override Boolean AllowPassThrough
        {
            get
            {
				return (this.TestProcedure == null || this.TestProcedure.Step != 0 || (Procedure.current != null && Procedure.current.isMaev1Mode2())) && !TelverenForm.DEBUG_AUTOMATIC_TEST_MODE;
            }
        }

        public override void OnStop()
        {
        }
		#endregion Measure
	}
	#endregion
}

using System;
using System.Collections.Generic;
using System.Linq;
using RENRIDOR.Core.Application.GaugeMessage;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;

namespace RENRIDOR.Core.Application.Procedure
{
    /// <summary>
    /// What a procedure measures and how: the sequence and test step it runs in, the rule set and
    /// protection class, the measuring method chosen in the test step's options and the settings
    /// the procedures share; the defaults the procedures override.
    /// </summary>
    public abstract partial class Procedure
    {
        #region Sequence, rule set, protection class

        public Sequence Sequence { get; set; }
        public TestProcedure TestProcedure { get; set; }

        private static Sequence CurrentSequence
        {
            get { return current != null ? current.Sequence : null; }
        }

        public static bool IsAutoTest
        {
            get { return CurrentSequence != null && CurrentSequence.IsAutoTest; }
        }

        public static bool RuleSet701_702
        {
            get
            {
                RuleSet ruleSet = CurrentSequence != null ? CurrentSequence.RuleSet : null;
                return ruleSet != null && (ruleSet.IsVDE_0701_0702 || ruleSet.IsVDE_0701 || ruleSet.IsVDE_0702);
            }
        }

        public static bool RuleSet751
        {
            get { return CurrentSequence != null && CurrentSequence.RuleSet != null && CurrentSequence.RuleSet.IsVDE_0751; }
        }

        public static bool RuleSet544
        {
            get { return CurrentSequence != null && CurrentSequence.RuleSet != null && CurrentSequence.RuleSet.IsVDE_0544; }
        }

        public static bool ProtectionClass1
        {
            get { return CurrentSequence != null && CurrentSequence.ProtectionClass != null && CurrentSequence.ProtectionClass.IsSK1; }
        }

        public static bool ProtectionClass2
        {
            get { return CurrentSequence != null && CurrentSequence.ProtectionClass != null && CurrentSequence.ProtectionClass.IsSK2; }
        }

        public bool ProtectionClass3
        {
            get { return Sequence != null && Sequence.ProtectionClass != null && Sequence.ProtectionClass.IsSK3; }
        }

        /// <summary>A PRCD test belongs to the sequence of the current procedure.</summary>
        public static bool PRCDTest
        {
            get { return CurrentSequence != null && CurrentSequence.PrcdTest != null; }
        }

        public static bool EVTest
        {
            get { return EVMode2_1PH_Typ1 || EVMode2_1PH_Typ2 || EVMode2_3PH_Typ2 || EVMode3_1PH_Typ1 || EVMode3_1PH_Typ2 || EVMode3_3PH_Typ2; }
        }

        public bool IsDistributionBoard
        {
            get { return TestProcedure != null && TestProcedure.IsDistributionBoard; }
        }

        /// <summary>Cable length (m) of the device under test from its active limits, 0 = none.</summary>
        public int Leitungslaenge
        {
            get { return (int)(ActiveThresholdList != null ? ActiveThresholdList.CableLength ?? 0 : 0); }
        }

        /// <summary>Conductor cross-section (mm²) of the device under test from its active limits.</summary>
        public int Leitungsquerschnitt
        {
            get { return (int)(ActiveThresholdList != null ? ActiveThresholdList.CableCrossSection ?? 0 : 0); }
        }

        private ThresholdList ActiveThresholdList
        {
            get { return Sequence != null && Sequence.Device != null ? Sequence.Device.ActiveThresholdList : null; }
        }

        #endregion

        #region Measuring method (from the test step's options when a measurement starts)

        public static bool ClawMeasure { get; set; }
        public static bool ThreePhasesMeasure { get; set; }
        public static bool LeakageCurrentMeasure { get; set; }
        public static bool DifferenceMeasure { get; set; }
        public static bool DirectMeasure { get; set; }
        public static bool MA3Extension { get; set; }
        public static bool MA3LeakageCurrentMeasure { get; set; }
        public static string MeasureString { get; set; }

        /// <summary>
        /// Takes the measuring method from the options selected for the test step.
        /// </summary>
        private void SetMeasureMethod()
        {
            if (TestProcedure == null)
                return;
            List<string> selected = new List<string>();
            foreach (TestOption option in TestProcedure.AllOptions)
            {
                if (option.SelectedValue == null) option.SelectedValue = option.DefaultValue;
                if (option.SelectedValue == null) continue;
                selected.Add(option.SelectedValue.Name);
                if (option.SelectedValue.SubTest != null)
                    selected.AddRange(option.SelectedValue.SubTest.AllOptions.Where(o => o.SelectedValue != null).Select(o => o.SelectedValue.Name));
            }
            ClawMeasure = selected.Contains("Zangenmessung");
            ThreePhasesMeasure = selected.Contains("Dreiphasenmessung");
            LeakageCurrentMeasure = selected.Contains("Ersatzableitstrommessung");
            DifferenceMeasure = selected.Contains("Differenzstrommessung");
            DirectMeasure = selected.Contains("Direktmessung");
            MA3Extension = selected.Contains("CEE-Leitungsadapter");
            MA3LeakageCurrentMeasure = MA3Extension && (LeakageCurrentMeasure || DifferenceMeasure || DirectMeasure);
        }

        #endregion

        #region Shared settings

        public static bool RISOMeasureTypeIECPE { get; set; }
        public static bool RISOMeasureTypePrimaryToPE { get; set; }
        public static bool RISOMeasureTypePrimaryToSecondary { get; set; }
        public static bool RISOMeasureTypeSecondaryToPE { get; set; }
        public static bool RISOMeasureTypeTouch { get; set; }
        public static float RIso1Voltage { get; set; } = 500;
        public static float RIso2Voltage { get; set; } = 500;
        public static float RIso3Voltage { get; set; } = 500;
        public static bool RPETestStable { get; set; }

        public static bool IsPRCDCurrent10mA { get; set; }
        public static bool IsPRCDCurrent30mA { get; set; }
        public static bool IsPRCDCurrent100mA { get; set; }
        public static bool IsPRCDCurrent300mA { get; set; }
        public static int PRCDDCCurrent { get; set; }
        public static bool PRCDILoadHigh { get; set; }
        public static bool PRCDIsOff { get; set; }
        public static bool PRCDShouldTouchWithProbe { get; set; }
        public static bool PRCDShouldTriggerButton { get; set; }
        public static bool PRCDTypeS { get; set; }
        public static bool PRCDTypeSPlus { get; set; }
        public bool PRCDTypeAPulsed { get; set; }
        public bool PRCDTypeBPulsed { get; set; }
        public bool PRCDTypeBPlusPulsed { get; set; }
        public bool PRCDTypeFPulsed { get; set; }

        public static bool EVMode2_1PH_Typ1 { get; set; }
        public static bool EVMode2_1PH_Typ2 { get; set; }
        public static bool EVMode2_3PH_Typ2 { get; set; }
        public static bool EVMode3_1PH_Typ1 { get; set; }
        public static bool EVMode3_1PH_Typ2 { get; set; }
        public static bool EVMode3_3PH_Typ2 { get; set; }
        public static bool EVMode2_Cable { get; set; }
        public static bool isEV1phase { get; set; }
        public static int EvType { get; set; }
        public static uint EvStatus { get; set; }
        public static uint FehlerStatus { get; set; }
        public static int EVCableCurrent { get; set; }
        public static int EVCableCurCarPlug { get; set; }
        // the plug ratings the PP checks set (CheckPPCableTypeCar/-Charger), as the limits read them
        public static bool IsEVCableCurrent13A { get { return EVCableCurrent == 13; } }
        public static bool IsEVCableCurrent20A { get { return EVCableCurrent == 20; } }
        public static bool IsEVCableCurrent32A { get { return EVCableCurrent == 32; } }
        public static bool IsEVCableCurrent63A { get { return EVCableCurrent == 63; } }
        public static bool IsEVCableCurrent13ACarPlug { get { return EVCableCurCarPlug == 13; } }
        public static bool IsEVCableCurrent20ACarPlug { get { return EVCableCurCarPlug == 20; } }
        public static bool IsEVCableCurrent32ACarPlug { get { return EVCableCurCarPlug == 32; } }
        public static bool IsEVCableCurrent63ACarPlug { get { return EVCableCurCarPlug == 63; } }
        public static bool EV_CP_Connection_Result { get; set; }
        public static bool EV_Get_CP_Connection_Result { get; set; }
        public static bool EV_Fehler_Schuko_L_Result { get; set; }
        public static bool EV_Fehler_Schuko_N_Result { get; set; }
        public static bool EV_Get_Fehler_Schuko_L_Result { get; set; }
        public static bool EV_Get_Fehler_Schuko_N_Result { get; set; }
        public static bool EV_STHW_Connection_CP { get; set; }
        public static bool EV_STHW_GOTO_STATE_A { get; set; }

        public bool isMaev1Mode3()
        {
            return EVMode3_1PH_Typ1 || EVMode3_1PH_Typ2 || EVMode3_3PH_Typ2;
        }

        public virtual bool isMaev1Mode2()
        {
            return EVMode2_1PH_Typ1 || EVMode2_1PH_Typ2 || EVMode2_3PH_Typ2;
        }

        /// <summary>
        /// Clears the measuring methods and the PRCD and EV modes before another test run.
        /// </summary>
        public static void ResetProcedures()
        {
            ClawMeasure = ThreePhasesMeasure = LeakageCurrentMeasure = DifferenceMeasure = DirectMeasure = false;
            MA3Extension = MA3LeakageCurrentMeasure = false;
            RISOMeasureTypeIECPE = RISOMeasureTypePrimaryToPE = RISOMeasureTypePrimaryToSecondary = false;
            RISOMeasureTypeSecondaryToPE = RISOMeasureTypeTouch = false;
            IsPRCDCurrent10mA = IsPRCDCurrent30mA = IsPRCDCurrent100mA = IsPRCDCurrent300mA = false;
            PRCDILoadHigh = PRCDIsOff = PRCDShouldTouchWithProbe = PRCDShouldTriggerButton = false;
            PRCDTypeS = PRCDTypeSPlus = false;
            EVMode2_1PH_Typ1 = EVMode2_1PH_Typ2 = EVMode2_3PH_Typ2 = false;
            EVMode3_1PH_Typ1 = EVMode3_1PH_Typ2 = EVMode3_3PH_Typ2 = EVMode2_Cable = isEV1phase = false;
            current = null;
        }

        #endregion

        #region Procedure state and display

        public List<IProcedureValue> MeasuredValuesEV { get; set; } = new List<IProcedureValue>();
        public List<InfoValue> InfoValues { get; set; } = new List<InfoValue>();
        public string InfoMessage { get; set; }
        public string StopableTestMessage { get; set; }
        public bool AllowOwnMessages { get; set; } = true;
        public bool ShowTestTime { get; set; } = true;
        public bool ProcedureFormReady { get; set; }
        public bool ErrorFlag { get; set; }
        public bool CurrentIs10A { get; set; }
        public bool ClawSpecific { get; set; }
        public bool PatientMeasure { get; set; }
        public bool VDE751_B { get; set; }
        public bool VDE751_BF { get; set; }
        public bool VDE751_CF { get; set; }
        public long LastBitMask { get; set; }
        public long LastBitMask_2 { get; set; }
        public long LastBitMask_EV { get; set; }
        public long LastBitMask_Fehlertest { get; set; }

        public string FormatName()
        {
            return Telveren.Globals.Translator._(Name);
        }

        public IProcedureValue GetMeasureValueEv(string ident)
        {
            return MeasuredValuesEV.Single(v => v.Ident == ident);
        }

        public ProcedureValue<T> GetMeasureValueEv<T>(string ident)
        {
            return GetMeasureValueEv(ident) as ProcedureValue<T>;
        }

        public void ClearMeasuredValues(bool superSoftReset)
        {
            if (!superSoftReset && MeasuredValues != null)
                MeasuredValues.ForEach(v => v.SetToDefault());
        }

        public void ClearMeasuredValuesEV(bool superSoftReset)
        {
            if (!superSoftReset)
                MeasuredValuesEV.ForEach(v => v.SetToDefault());
        }

        /// <summary>Toggles the polarity (null) or sets it, and sends it to the board.</summary>
        public void ChangePolarity(bool? value = null)
        {
            SetMeasurePolarityOnSender(value);
        }

        /// <summary>
        /// Checks before a start that the measuring board answers.
        /// </summary>
        public void Check()
        {
            if (ControlReceiver.SyncRecv() == null)
                throw new ProcedureException(Telveren.Globals.Translator._("Die Messplatine antwortet nicht.")) { Echo = true };
        }

        /// <summary>True when the measurement ran for its whole test time.</summary>
        public bool MeasureStopCourse()
        {
            return TargetTime == 0 || ActualTime >= TargetTime;
        }

        public virtual void Reset()
        {
            ClearMeasuredValues(false);
            if (Items != null)
                Items.ForEach(item => item.Reset());
        }

        #endregion

        #region Overridables

        public virtual string RecognitionName { get { return Name; } }
        public virtual string ThresholdCategory { get { return Name; } }
        public virtual string ThresholdListName { get { return Name; } }
        public virtual string HelpCategory { get { return null; } }
        public virtual string CounterName { get { return RecognitionName; } }
        public virtual STWriteSocket Threshold { get { return null; } }
        public virtual STSocket DefaultThreshold { get { return null; } }
        public virtual ulong BitMask { get { return 0; } }
        public virtual ulong BitMask_2 { get { return 0; } }
        public virtual ulong BitMask_EV { get { return 0; } }
        public virtual ulong BitMask_Fehlertest { get { return 0; } }
        public virtual ushort AutotestTime { get { return 0; } }
        public virtual ProcViewMode ViewMode { get { return ProcViewMode.Default; } }
        public virtual bool AllowAbortTest { get { return true; } }
        public virtual bool AllowFinish { get { return true; } }
        public virtual bool AllowPassThrough { get { return false; } }
        public virtual bool AllowPolarityChanges { get { return false; } }
        public virtual bool AllowTestReRun { get { return true; } }
        public virtual bool RequirePolarityChange { get { return false; } }
        public virtual bool? OnStartPolarity { get { return null; } }
        public virtual bool CheckForm { get { return false; } }
        public virtual bool IsGridActivated { get { return false; } }
        public virtual bool IsPRCD { get { return false; } }
        public virtual bool IsTwoPole { get { return false; } }
        public virtual bool IsUaSchweiss { get { return false; } }
        public virtual bool StopOnPause { get { return false; } }
        public virtual bool RPEReDoTest { get { return false; } }
        public virtual bool RPEEndurancetest() { return false; }
        public virtual bool GetRPEEndurancetest() { return false; }
        public virtual bool GetRPEOffset() { return false; }
        public virtual bool manuallyRPEOffset() { return false; }
        public virtual void MixMax() { }
        public virtual void OnReview() { }

        #endregion

        #region IProcedureValue

        public string Ident { get { return RecognitionName; } set { } }
        public string Comment { get; set; }
        public bool Ignore { get; set; }

        /// <summary>The result of the procedure: true when the test is ok.</summary>
        public object Val { get { return IsTestOk; } set { } }

        public byte[] Produce()
        {
            return MeasuredValues.Where(v => !v.Ignore).SelectMany(v => v.Produce()).ToArray();
        }

        public int Consume(byte[] bytes, int offset)
        {
            int start = offset;
            foreach (IProcedureValue value in MeasuredValues.Where(v => !v.Ignore))
                offset += value.Consume(bytes, offset);
            return offset - start;
        }

        public void Clear()
        {
            MeasuredValues.ForEach(v => v.Clear());
        }

        public void SetToDefault()
        {
            MeasuredValues.ForEach(v => v.SetToDefault());
        }

        public void SetInitial()
        {
            MeasuredValues.ForEach(v => v.SetInitial());
        }

        #endregion
    }
}

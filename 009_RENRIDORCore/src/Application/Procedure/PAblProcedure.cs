/*
 * Sets up a measurement procedure that reports a current in RMS, AC and DC form plus a voltage,
 * and the limit those currents are checked against. The constructor sets the static Instance,
 * registers named float process values, then builds MeasuredValue display objects by looking those
 * names up, so a value must be registered before it is fetched. Before each run,
 * OnPreSetControlValues picks the displayed list from the measurement mode and sets the caps on
 * the current values. It then writes the limit into the shared static Procedure.Threshold1, which
 * GrenzwertIPABL reads back. The overrides tie the procedure to the IABLThreshold and
 * IAblProcedure singletons and to the controller bit masks.
 */
using RENRIDOR.Core.Application.GaugeMessage;
using RENRIDOR.Core.Communication;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.UserDB;
using System;
using System.Collections.Generic;


namespace RENRIDOR.Core.Application.Procedure
{
    /// <summary>
    /// Integilla Procedure`s Ad IPABL
    /// </summary>
    public class PAblProcedure : Procedure
    {
        #region limits IPAbl
        /// <summary>
        /// Read on every OnPreSetControlValues call as the display cap for all three currents, but
        /// copied only once into the RMS object's second threshold in the constructor. Changing it
        /// later therefore moves the cap but not that threshold.
        /// </summary>
        public static float GW_IABL_MAX = 25f;
        public static float GW_IGA_SK1 = 3.5f;
        public static float GW_IGA_SK2 = 0.5f;

        /// <summary>
        /// Only GW_IGA_SK1_751 from this group is read in this file, as the starting value of
        /// "gw_pabl_rms".
        /// </summary>
        public static  float GW_IGA_SK1_751 = 0.5f;
        public static float GW_IGA_SK2_751 = 0.1f;

        public static  float GW_IGA_751_ANM_1_3 = 2.5f;
        public static float GW_IGA_751_ANM_2 = 5f;

        public static float GW_PABL_B_BF_AC = 0.1f;
        public static float GW_PABL_CF_AC = 0.01f;

        public static float GW_PABL_B_BF_DC = 0.01f;
        public static float GW_PABL_CF_DC = 0.01f;

        public static float GW_IABL_SCHW = 5f;

        public static float GW_IABL_RESERVE1 = 0f;
        public static float GW_IABL_RESERVE2 = 0f;
        public static float GW_IABL_RESERVE3 = 0f;
        #endregion

        private static PAblProcedure _Instance;
        /// <summary>
        /// Each constructor call overwrites this, so it refers to the most recently constructed
        /// instance.
        /// </summary>
        public static PAblProcedure Instance
        {
            get { return _Instance; }
            set { _Instance = value; }
        }

        /// <summary>Elektrische Stromstärke</summary>
        private MeasuredValue _ElectricityRMS;
        /// <summary>Elektrische Stromstärke</summary>
        public MeasuredValue ElectricityRMS
        {
            get { return _ElectricityRMS; }
            set { _ElectricityRMS = value; }
        }
        /// <summary>Elektrische Stromstärke</summary>
        private MeasuredValue _ElectricityAC;
        /// <summary>Elektrische Stromstärke</summary>
        public MeasuredValue ElectricityAC
        {
            get { return _ElectricityAC; }
            set { _ElectricityAC = value; }
        }
        /// <summary>Elektrische Stromstärke</summary>
        private MeasuredValue _ElectricityDC;
        /// <summary>Elektrische Stromstärke</summary>
        public MeasuredValue ElectricityDC
        {
            get { return _ElectricityDC; }
            set { _ElectricityDC = value; }
        }
         /// <summary>Eingangsspannung</summary>
        private MeasuredValue voltage;
        /// <summary>Eingangsspannung</summary>
        public MeasuredValue Voltage
        {
            get { return voltage; }
            set { voltage = value; }
        }

        /// <summary>
        /// Both initial lists are replaced at the end of the constructor.
        /// </summary>
        public List<MeasuredValue> SimpleList = new List<MeasuredValue>();
        public List<MeasuredValue> FullList = new List<MeasuredValue>();

        public PAblProcedure() 
            : base()
        {
            Instance = this;
            #region MeasureValues
            // The names registered here are the keys that the GetMeasureValue calls below look up,
            // so they must match character for character.
            List<IProcedureValue> _values = new List<IProcedureValue>();
            _values.Add(new ProcedureValue<float>(0f, "mw_pabl_rms"));
            _values.Add(new ProcedureValue<float>(0f, "mw_pabl_rms_peak"));
            _values.Add(new ProcedureValue<float>(0f, "mw_pabl_ac"));
            _values.Add(new ProcedureValue<float>(0f, "mw_pabl_ac_peak"));
            _values.Add(new ProcedureValue<float>(0f, "mw_pabl_dc"));
            _values.Add(new ProcedureValue<float>(0f, "mw_pabl_dc_peak"));
            _values.Add(new ProcedureValue<float>(0f, "mw_uvers"));
            // The RMS limit starts at GW_IGA_SK1_751 (0.5), read when the object is constructed.
            // The AC and DC limits start at 0 and are never attached as thresholds in this file.
            _values.Add(new ProcedureValue<float>(GW_IGA_SK1_751, "gw_pabl_rms"));
            _values.Add(new ProcedureValue<float>(0f, "gw_pabl_ac"));
            _values.Add(new ProcedureValue<float>(0f, "gw_pabl_dc"));    
            _values.Add(new ProcedureValue<float>(0f, "mw_pabl_reserve1"));
            _values.Add(new ProcedureValue<float>(0f, "mw_pabl_reserve2"));
            _values.Add(new ProcedureValue<float>(0f, "mw_pabl_reserve3"));
            _values.Add(new ProcedureValue<float>(0f, "mw_pabl_reserve4"));  
            // Must be assigned before the GetMeasureValue lookups below, which search these
            // registered values.
            MeasuredValues = _values;
            #endregion
            #region InfoValues
            // The third argument names a property of this class (GrenzwertIPABL, MeasureStr,
            // declared below), and the label includes Name, here "IPabl.".
            InfoValues.Add(new InfoValue(this, "Grenzwert " + Name, "GrenzwertIPABL", "0.0##mA"));
            InfoValues.Add(new InfoValue(this, "Messverfahren", "MeasureStr", null));
            #endregion

            // Name is the overridden constant "IPabl.", so the label becomes "IPabl. RMS".
            ElectricityRMS = new MeasuredValue(Name + " RMS", MeasuredValue.MilliAmpere);
            ElectricityRMS.FormatString = "#0.000";
            ElectricityRMS.CurrentMeasurePV = GetMeasureValue<float>("mw_pabl_rms");
            ElectricityRMS.Thresholds.Add(new ProcedureThreshold(GetMeasureValue<float>("gw_pabl_rms")));
            // The second threshold holds a fixed copy of GW_IABL_MAX (25) and pairs it with a
            // bit-state test of the control value "mess_status" against the MSTAT_MEAS_SCW status.
            ElectricityRMS.Thresholds.Add(new ProcedureThreshold(new ProcedureValue<float>(GW_IABL_MAX), new ProcedureBitState(Procedure.GetControlValue<byte>("mess_status"), new ProcedureValue<byte>((byte)MeasureStatus.MSTAT_MEAS_SCW), false, true), true));
            ElectricityRMS.PeakMeasurePV = GetMeasureValue<float>("mw_pabl_rms_peak");
            ElectricityRMS.IsPrimary = true;

            ElectricityAC = new MeasuredValue(Name + " AC", MeasuredValue.MilliAmpere);
            ElectricityAC.FormatString = "#0.000";
            ElectricityAC.CurrentMeasurePV = GetMeasureValue<float>("mw_pabl_ac");
            ElectricityAC.PeakMeasurePV = GetMeasureValue<float>("mw_pabl_ac_peak");
            ElectricityAC.IsPrimary = true; 

            ElectricityDC = new MeasuredValue(Name + " DC", MeasuredValue.MilliAmpere);
            ElectricityDC.FormatString = "#0.000";
            ElectricityDC.CurrentMeasurePV = GetMeasureValue<float>("mw_pabl_dc");
            ElectricityDC.PeakMeasurePV = GetMeasureValue<float>("mw_pabl_dc_peak");
            ElectricityDC.IsPrimary = true;


            Voltage = new MeasuredValue("Eingangsspg.", MeasuredValue.Volt);
            Voltage.FormatString = "#0.0";
            Voltage.CurrentMeasurePV = GetMeasureValue<float>("mw_uvers");

            // Both lists share the same MeasuredValue objects, so the Max and Name changes in
            // OnPreSetControlValues apply whichever list is shown.
            SimpleList = new List<MeasuredValue> { ElectricityRMS, Voltage };
            FullList = new List<MeasuredValue> { ElectricityRMS, ElectricityAC, ElectricityDC, Voltage };
        }


        #region Overrides
        /// <summary>
        /// Both threshold sockets come from the IABLThreshold singleton, so this procedure has no
        /// threshold storage of its own.
        /// </summary>
        public override STWriteSocket Threshold
        {
            get { return IABLThreshold.Instance.PABL; }
        }

        public override STSocket DefaultThreshold
        {
            get { return IABLThreshold.Instance.DefaultThreshold; }
        }

        /// <summary>ID Erkennungsprocedure</summary>
        public override byte RecognitionId
        {
            get { return 0x11; }
        }
        /// <summary>Name der Procedure</summary>
        public override string Name
        {
            get { return "IPabl."; }
        }

        /// <summary>Grenzwert Ableitstrom</summary>
        public new float GrenzwertIPABL
        {
            // Hides the base member and returns the static Procedure.Threshold1, which holds
            // whatever the last OnPreSetControlValues call wrote.
            get { return Procedure.Threshold1; }
        }

        /// <summary>Messverfahren</summary>
        public string MeasureStr
        {
            get { return Procedure.MeasureString; }
        }

        public override string ThresholdCategory
        {
            // Depends on IAblProcedure.Instance having been constructed; if it is null, this
            // getter and ThresholdListName throw.
            get { return IAblProcedure.Instance.Name; }
        }

        public override string ThresholdListName
        {
            get { return IAblProcedure.Instance.ThresholdListName; }
        }

        public override string RecognitionName
        {
            get { return "PABL"; }
        }

        public override string HelpCategory
        {
            get { return "zeile_3_8"; }
        }

        /// <summary>Maske für den Controlregler</summary>
        public override ulong BitMask
        {
            // DirectMeasure is checked first, giving 0x4000000 (bit 26). LeakageCurrentMeasure
            // gives 0x8000000 (bit 27). If neither flag is set, reading the mask throws, so one of
            // them must be set before the controller mask is built.
            get { if (DirectMeasure) return 0x4000000UL; else if (LeakageCurrentMeasure) return 0x8000000UL; else throw new Exception("Messverfahren nicht gesetzt!"); }
        }

        public override ulong BitMask_2
        {
            get { return 0; }
        }

        public override ulong BitMask_EV
        {
            get { return 0; }
        }

        public override ulong BitMask_Fehlertest
        {
            get { return 0; }
        }


        public override ushort AutotestTime
        {
            // Falls back to 5 when the active threshold list has no test time for this procedure;
            // the result is truncated to ushort.
            get { return (ushort)(Sequence.Device.ActiveThresholdList.GW_Testzeit_pabl ?? 5); }
        }

        /// <summary>Prozedure benötigt einen Netzsynchrone Messung</summary>
        public override bool IsGridActivated
        {
            // Grid-synchronous measurement is requested in every mode except
            // LeakageCurrentMeasure.
            get { return !LeakageCurrentMeasure; }
        }

        /// <summary>Die Polaritätsumschaltung wird von der Procedure genutzt, wenn sie auf Parallel gesetzt ist</summary>
        public override bool IsTwoPole
        {
            // Uses the same condition as AllowPolarityChanges below. Polarity switching needs
            // every special mode (leakage, three-phase, Claw) to be off and the system setting to
            // allow it.
            get { return !LeakageCurrentMeasure && !ThreePhasesMeasure && !ClawMeasure && SystemData.Active.AllowPolarityChanges; }
        }

        public override bool AllowPolarityChanges
        {
            get { return !LeakageCurrentMeasure && !ThreePhasesMeasure && !ClawMeasure && SystemData.Active.AllowPolarityChanges; }
        }

        public override bool RequirePolarityChange
        {
            // Switching is required whenever it is allowed.
            get { return AllowPolarityChanges; }
        }

        public override bool AllowTestReRun
        {
            // A rerun needs both the system setting and the VDE 0751 rule set.
            get { return SystemData.Active.ReRunTest && Sequence.RuleSet.IsVDE_0751; }
        }

        public override bool? OnStartPolarity
        {
            // Returns false rather than null, so a start polarity is always given.
            get { return false; }
        }
        #endregion

        /// <summary>Wird aufgerufen, wenn die Procedure vor dem Start des Easytest aktiviert wird und vor dem Easytest schreiben</summary>
        protected override void OnPreSetControlValues()
        {
            // Direct measurement shows RMS, AC, DC and voltage. Every other mode shows only RMS
            // and voltage.
            if (DirectMeasure)
            {
                Items = FullList;
            }
            else
            {
                Items = SimpleList;
            }
            PatientMeasure = true;
            // With ClawMeasure, null removes the display cap. Otherwise each current is capped at
            // GW_IABL_MAX (25).
            ElectricityRMS.Max = ClawMeasure ? null : (float?)GW_IABL_MAX;
            ElectricityAC.Max = ClawMeasure ? null : (float?)GW_IABL_MAX;
            ElectricityDC.Max = ClawMeasure ? null : (float?)GW_IABL_MAX;

            Voltage.Name = LeakageCurrentMeasure ? "Prüfspannung" : "Eingangsspg.";

            // Stays 0 unless the 0751 rule set applies and one protection-class and applied-part
            // combination matches below, so 0 is written as the limit in every other case.
            float threshold1 = 0;

            if(RuleSet751)
            {
                if(ProtectionClass1)
                {
                    if (VDE751_B)
                    {
                        // Type B uses IABL_gw_sk2_751 in both protection classes. Only BF and CF
                        // differ by class.
                        threshold1 = IABLThreshold.Instance.IABL_gw_sk2_751; 
                    }
                    else if (VDE751_BF)
                    {
                        threshold1 = IABLThreshold.Instance.IPABL_gw_sk1_bf_ac_751;
                    }
                    else if (VDE751_CF)
                    {
                        threshold1 = IABLThreshold.Instance.IPABL_gw_sk1_cf_ac_751;
                    }
                }
                else if (ProtectionClass2)
                {
                    if (VDE751_B)
                    {
                        threshold1 = IABLThreshold.Instance.IABL_gw_sk2_751;
                    }
                    else if (VDE751_BF)
                    {
                        threshold1 = IABLThreshold.Instance.IPABL_gw_sk2_bf_ac_751;
                    }
                    else if (VDE751_CF)
                    {
                        // Example: RuleSet751, ProtectionClass2 and VDE751_CF give
                        // IPABL_gw_sk2_cf_ac_751.
                        threshold1 = IABLThreshold.Instance.IPABL_gw_sk2_cf_ac_751;
                    }
                }
            }

            // Overwrites the static limit shared through Procedure, which GrenzwertIPABL then
            // reports.
            Procedure.Threshold1 = threshold1;
        }
    }
}

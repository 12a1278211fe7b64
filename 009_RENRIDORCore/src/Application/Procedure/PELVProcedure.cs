/*
 * Sets up a procedure that measures an output voltage, checks it against a peak limit and shows it
 * either as one combined value or as RMS, AC and DC parts. The constructor sets the static
 * Instance, registers named float process values and then binds display objects to them by name.
 * Voltage and VoltageRMS read the same current, peak and limit values and differ only in label.
 * Before each run, OnPreSetControlValues chooses the displayed list from a system setting and
 * writes the limit from the UAThreshold singleton into the shared static Procedure.Threshold1.
 */
using RENRIDOR.Core.Application.GaugeMessage;
using RENRIDOR.Core.Communication;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.UserDB;
using System.Collections.Generic;


namespace RENRIDOR.Core.Application.Procedure
{
    /// <summary>
    /// Integilla Procedure`s Ad UPELV
    /// </summary>
    public class PELVProcedure : Procedure
    {
        #region limits PELV
        public static float GW_UPEAK = 25f;
        public static float GW_SCHW_UPEAK = 48f;

        public static float GW_PELV_RESERVE1 = 0f;
        public static float GW_PELV_RESERVE2 = 0f;
        public static float GW_PELV_RESERVE3 = 0f;
        #endregion

        private static PELVProcedure _Instance;
        /// <summary>
        /// Overwritten by each constructor call, so it refers to the latest instance;
        /// ThresholdCategory reads it.
        /// </summary>
        public static PELVProcedure Instance
        {
            get { return _Instance; }
            set { _Instance = value; }
        }

        /// <summary>Gemeinsame Dartellung für UPELV und Sicherheitsabschaltung Uaus</summary>
        private MeasuredValue Voltage;
        /// <summary>RMS Ausgangsspannung der Sicherheitsabschaltung</summary>
        private MeasuredValue VoltageRMS;
        /// <summary>AC Ausgangsspannung der Sicherheitsabschaltung</summary>
        private MeasuredValue VoltageAC;
        /// <summary>DC Ausgangsspannung der Sicherheitsabschaltung</summary>
        private MeasuredValue VoltageDC;

        private List<MeasuredValue> FullList;
        private List<MeasuredValue> SimpleList;

        public PELVProcedure()
            : base()
        {
            Instance = this;
            #region MeasureValues
            // These names are the keys for the GetMeasureValue lookups below and must be
            // registered first, which is why MeasuredValues is assigned before any lookup.
            List<IProcedureValue> _values = new List<IProcedureValue>();
            _values.Add(new ProcedureValue<float>(0, "mw_pelv_upelv_rms"));
            _values.Add(new ProcedureValue<float>(0, "mw_pelv_upelv_rms_peak"));
            // Starts at 0 and becomes the single threshold of both Voltage and VoltageRMS.
            _values.Add(new ProcedureValue<float>(0, "gw_pelv_upelv_rms_peak"));
            _values.Add(new ProcedureValue<float>(0, "mw_pelv_upelv_dc"));
            _values.Add(new ProcedureValue<float>(0, "mw_pelv_upelv_ac"));
            _values.Add(new ProcedureValue<float>(0, "mw_pelv_i_schw"));
            _values.Add(new ProcedureValue<float>(0, "mw_pelv_schw_upeak"));
            _values.Add(new ProcedureValue<float>(0, "gw_pelv_schw_upeak"));
            _values.Add(new ProcedureValue<float>(0, "mw_pelv_reserve1"));
            _values.Add(new ProcedureValue<float>(0, "mw_pelv_reserve2"));
            MeasuredValues = _values;
            #endregion
            #region InfoValues
            InfoValues.Add(new InfoValue(this, "Grenzwert Ausgangsspannung", "GrenzwertAusgangsspannung", "0.### V"));
            #endregion

            // Bound to the same current, peak and threshold values as VoltageRMS. It differs only
            // in its label.
            Voltage = new MeasuredValue("U-Ausg.", MeasuredValue.Volt);
            Voltage.FormatString = "#0.0";
            Voltage.CurrentMeasurePV =  GetMeasureValue<float>("mw_pelv_upelv_rms");
            Voltage.Thresholds.Add(new ProcedureThreshold(GetMeasureValue<float>("gw_pelv_upelv_rms_peak")));
            Voltage.PeakMeasurePV = GetMeasureValue<float>("mw_pelv_upelv_rms_peak");
            Voltage.IsPrimary = true;

            VoltageRMS = new MeasuredValue("U-Ausg. RMS", MeasuredValue.Volt);
            VoltageRMS.FormatString = "#0.0";
            VoltageRMS.CurrentMeasurePV = GetMeasureValue<float>("mw_pelv_upelv_rms");
            VoltageRMS.Thresholds.Add(new ProcedureThreshold(GetMeasureValue<float>("gw_pelv_upelv_rms_peak")));
            VoltageRMS.PeakMeasurePV = GetMeasureValue<float>("mw_pelv_upelv_rms_peak");
            VoltageRMS.IsPrimary = true; 

            // The AC and DC parts get neither a threshold nor a peak value, so only the RMS-based
            // values are checked against a limit.
            VoltageAC = new MeasuredValue("U-Ausg. AC", MeasuredValue.Volt);
            VoltageAC.FormatString = "#0.0";
            VoltageAC.CurrentMeasurePV = GetMeasureValue<float>("mw_pelv_upelv_ac");
            VoltageAC.IsPrimary = true; 

            VoltageDC = new MeasuredValue("U-Ausg. DC", MeasuredValue.Volt);
            VoltageDC.FormatString = "#0.0";
            VoltageDC.CurrentMeasurePV = GetMeasureValue<float>("mw_pelv_upelv_dc");
            VoltageDC.IsPrimary = true;

            // FullList holds the three separate parts. SimpleList holds only the combined value.
            FullList = new List<MeasuredValue> { VoltageRMS, VoltageAC, VoltageDC };
            SimpleList = new List<MeasuredValue> { Voltage };
        }

        #region Overrides
        public override STWriteSocket Threshold
        {
            get { return UAThreshold.Instance.PELV; }
        }

        public override STSocket DefaultThreshold
        {
            get { return UAThreshold.Instance.DefaultThreshold; }
        }

        /// <summary>ID Erkennungsprocedure</summary>
        public override byte RecognitionId
        {
            get { return 0x09; }
        }

        /// <summary>Name der Procedure</summary>
        public override string Name
        {
            get { return "Ua"; }
        }

        /// <summary>Grenzwert Ausgangsspannung</summary>
        public new float GrenzwertAusgangsspannung
        {
            // Hides the base member and returns the static Procedure.Threshold1 last written by
            // OnPreSetControlValues.
            get { return Procedure.Threshold1 ; }
        }

        public override string RecognitionName
        {
            get { return "PELV"; }
        }

        public override string ThresholdCategory
        {
            // Reads Name through the static Instance rather than this object. The result is "Ua"
            // as long as an instance exists.
            get { return PELVProcedure.Instance.Name; }
        }

        public override string HelpCategory
        {
            get { return "zeile_3_11"; }
        }

        /// <summary>Maske für den Controlregler</summary>
        public override ulong BitMask
        {
            // A single fixed mask, 0x100000 (bit 20), independent of any measurement mode.
            get { return 0x100000UL; }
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
            // Defaults to 5 when the active threshold list gives no test time, then narrows to
            // ushort.
            get { return (ushort)(Sequence.Device.ActiveThresholdList.GW_Testzeit_pelv ?? 5); }
        }

        public override bool IsGridActivated
        {
            // Grid-synchronous measurement is requested for every protection class except 3.
            get { return !Sequence.ProtectionClass.IsSK3; }
        }
        #endregion

        protected override void OnPreSetControlValues()
        {
            // ShowElectricityParts switches between the RMS, AC and DC breakdown and the single
            // combined value.
            Items = SystemData.Active.ShowElectricityParts ? FullList : SimpleList;
            // Unlike the current procedure, the limit does not depend on rule set or protection
            // class. UA_gw_701 is always used.
            Procedure.Threshold1 = UAThreshold.Instance.UA_gw_701;
        }
    }
}

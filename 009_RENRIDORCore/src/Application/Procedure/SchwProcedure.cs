/*
 * Describes a procedure with three primary readings: voltage as RMS/AC or DC, voltage peak, and
 * current. The constructor registers ten named float slots and binds the readings to them.
 * OnPreSetControlValues replaces the two voltage thresholds with limits computed from
 * UAThreshold.Instance, choosing the AC or DC formula by whether UA_gw_544_ac is positive.
 * OnReview swaps those limits for the values currently held in the gw_ slots. Threshold sockets
 * come from UAThreshold.Instance, and the category and list names come from
 * PELVProcedure.Instance, so both must exist before these members are read.
 */
using UserDB = RENRIDOR.Core.Model.UserDB;
using System;
using System.Collections.Generic;
using System.Linq;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Application.GaugeMessage;
using Telveren;
using RENRIDOR.Core.Application.Remote;

namespace RENRIDOR.Core.Application.Procedure
{
    public class SchwProcedure : Procedure
    {
        /// <summary>
        /// Set by every constructor call, so the last object created wins.
        /// </summary>
        public static SchwProcedure Instance { get; set; }

        public override STWriteSocket Threshold
        {
            get { return UAThreshold.Instance.Schweiss; }
        }

        public override STSocket DefaultThreshold
        {
            get { return UAThreshold.Instance.DefaultThreshold; }
        }

        public override byte RecognitionId
        {
            get { return 9; } //ST: 9
        }

        public override string Name
        {
            get { return "Ua-Schw."; }
        }

        public string RmsPeakStr
        {
            // Formats the two limits computed in OnPreSetControlValues; for example 42 and 68 give
            // "42.0 V / 68.0 V", because the " V" in the format is literal text.
            get { return Threshold1.ToString("0.0 V") + " / " + Threshold2.ToString("0.0 V"); }
        }

        public override string RecognitionName
        {
            get { return "Schweiss"; } //ST: Schweiss
        }

        public override string HelpCategory
        {
            get { return "zeile_3_9"; }
        }

        public override bool IsGridActivated
        {
            get { return true; }
        }

        #region Bitmaske für die Messzeilen:

        /// <summary>
        /// BIT_SCHWFELD = 0x02 (2)
        /// BIT_DAUER = 0x04 (4) (not used in st 755)
        /// BIT_SCHWANTRIGGERUNG = 0x08 (8)
        /// BIT_AUTOTEST = 0x10 (16)
        /// BIT_POLARIT = 0x20 (32)
        /// BIT_EVG = 0x40 (64)
        /// BIT_ELEKTROGERAETE = 0x80 (128)
        /// BIT_PE = 0x100 (256)
        /// BIT_ND = 0x200 (512)
        /// BIT_AUTOTEST_1P = 0x400 (1024)
        /// BIT_TESTOHNEABSCHALTUNG = 0x800 (2048)
        /// BIT_UA_SCHWEISS = 0x1 00000 0000 (4294967296)
        /// BIT_CONCLUSIO = 0x2 00000 0000 (8589934592)
        /// BIT_TEST_WIDERSTAND = 0x4 00000 0000 (17179869184)
        /// BIT_FEHLTEST_SIGNAL = 0x8 00000 0000 (34359738368)
        /// BIT_TEST_PEAK = 0x10 00000 0000 (68719476736)
        /// </summary>
        public override ulong BitMask
        {
            get { return 8589934592; }
        }

        /// <summary>
        /// BIT_EVP = 0x40 (64)
        /// BIT_ISO_SPG = 0x80 (128)
        /// BIT_LAST = 0x400 (1024)
        /// BIT_GENERATOR = 0x800 (2048)
        /// </summary>
        public override ulong BitMask_2
        {
            get { return 0; }
        }

        /// <summary>
        /// BIT_EV = 0x20 (32)
        /// </summary>
        public override ulong BitMask_EV
        {
            get { return 0; }
        }

        /// <summary>
        /// BIT_FEHLERTEST_A = 0x200
        /// BIT_FEHLERTEST_AFW = 0x400
        /// BIT_FEHLERTEST_AQW = 0x800
        /// BIT_FEHLERTEST_A3L = 0x1000
        /// BIT_FEHLERTEST_AGEW = 0x2000
        /// BIT_FEHLERTEST_EINLAGIG = 0x4000
        /// BIT_FEHLERTEST_DREILAGIG = 0x8000
        /// </summary>
        public override ulong BitMask_Fehlertest
        {
            get { return 0; }
        }

        #endregion

        public override ushort AutotestTime
        {
            // Takes the active list's GW_Testzeit_u_schw and falls back to 5 when it is null, then
            // casts the result to ushort.
            get { return (ushort)(Sequence.Device.ActiveThresholdList.GW_Testzeit_u_schw ?? 5); }
        }

        public override bool AllowAbortTest
        {
            get { return true; }
        }

        public override bool AllowPolarityChanges
        {
            // Disabled whenever any leakage-current, three-phase, claw or MA3 leakage measurement
            // flag is set; otherwise it follows the active system data setting.
            get { return !LeakageCurrentMeasure && !ThreePhasesMeasure && !ClawMeasure && !MA3LeakageCurrentMeasure && UserDB.SystemData.Active.AllowPolarityChanges; }
        }

        public override bool RequirePolarityChange
        {
            // A polarity change is demanded exactly when one is allowed.
            get { return AllowPolarityChanges; }
        }

        public override bool AllowFinish
        {
            // Applies only in an auto test. With the fallback test time of 5 this is false unless
            // the claw case holds; a time of 0, or of 6 and above, allows finishing.
            get { return Sequence.IsAutoTest && (AutotestTime == 0 || AutotestTime > 5 || (TestProcedure.ClawSpecific && Procedure.ClawMeasure)); }
        }

        public override string ThresholdCategory
        {
            // The threshold grouping borrows the PELV procedure's name and list, so
            // PELVProcedure.Instance must already be constructed.
            get { return PELVProcedure.Instance.Name; }
        }
        public override string ThresholdListName
        {
            get { return PELVProcedure.Instance.ThresholdListName; }
        }
        public override bool IsUaSchweiss
        {
            get { return true; }
        }
        public void Error()
        {
            // Sets the inherited ErrorFlag; nothing in this class clears it again.
            ErrorFlag = true;
        }

        public MeasuredValue Voltage { get; set; }
        
        public MeasuredValue VoltageRMS { get; set; }

        public MeasuredValue VoltagePeak { get; set; }

        public MeasuredValue Electricity { get; set; }

        public SchwProcedure()
        {
            Instance = this;

            // Filled before the GetMeasureValue lookups below, which name these entries.
            MeasuredValues = new List<IProcedureValue>
            {
                new ProcedureValue<float>(0.0f, "mw_pelv_upelv_rms"),
                new ProcedureValue<float>(0.0f, "mw_pelv_upelv_rms_peak"),
                new ProcedureValue<float>(0.0f, "gw_pelv_upelv_rms_peak"),
                new ProcedureValue<float>(0.0f, "mw_pelv_upelv_dc"),
                new ProcedureValue<float>(0.0f, "mw_pelv_upelv_ac"),
                new ProcedureValue<float>(0.0f, "mw_pelv_i_schw"),
                new ProcedureValue<float>(0.0f, "mw_pelv_schw_upeak"),
                new ProcedureValue<float>(0.0f, "gw_pelv_schw_upeak"),
                new ProcedureValue<float>(0.0f, "mw_pelv_reserve1"),
                new ProcedureValue<float>(0.0f, "mw_pelv_reserve2"),
            };

            // The first info row has no bound property (null); the second displays RmsPeakStr.
            InfoValues.Add(new InfoValue(this, "Grenzwert Leerlaufspg.", null));
            InfoValues.Add(new InfoValue(this, "(RMS/Peak)", "RmsPeakStr"));

            VoltageRMS = new MeasuredValue("Ua-Schw. RMS", MeasuredValue.Volt);
            VoltageRMS.FormatString = "#0.0";
            VoltageRMS.CurrentMeasurePV = GetMeasureValue<float>("mw_pelv_upelv_rms");
            // Starting limits come from the gw_ slots; OnPreSetControlValues later replaces them
            // with computed values.
            VoltageRMS.Thresholds.Add(new ProcedureThreshold(GetMeasureValue<float>("gw_pelv_upelv_rms_peak")));
            VoltageRMS.PeakMeasurePV = GetMeasureValue<float>("mw_pelv_upelv_rms_peak");
            VoltageRMS.IsPrimary = true;

            VoltagePeak = new MeasuredValue("Ua-Schw. Peak", MeasuredValue.Volt);
            VoltagePeak.FormatString = "#0.0";
            // The peak reading shows mw_pelv_upelv_dc as its current value and mw_pelv_schw_upeak
            // as its peak value.
            VoltagePeak.CurrentMeasurePV = GetMeasureValue<float>("mw_pelv_upelv_dc");
            VoltagePeak.Thresholds.Add(new ProcedureThreshold(GetMeasureValue<float>("gw_pelv_schw_upeak")));
            VoltagePeak.PeakMeasurePV = GetMeasureValue<float>("mw_pelv_schw_upeak");
            VoltagePeak.IsPrimary = true;

            Electricity = new MeasuredValue("Ia-Schw.", MeasuredValue.Ampere);
            Electricity.FormatString = "#0.000";
            Electricity.CurrentMeasurePV = GetMeasureValue<float>("mw_pelv_i_schw");
            Electricity.IsPrimary = true;

            Items = new List<MeasuredValue>
            {
                VoltageRMS,
                VoltagePeak,
                Electricity
            };
        }

        protected override void OnPreSetControlValues()
        {
            // Cleared first so that repeated calls leave exactly one threshold per reading and a
            // single set of info rows.
            VoltageRMS.Thresholds.Clear();
            VoltagePeak.Thresholds.Clear();
            InfoValues.Clear();

            InfoValues.Add(new InfoValue(this, "Grenzwert Leerlaufspg.", null));

            // A positive UA_gw_544_ac selects the AC branch, and zero or a negative value selects
            // DC; the same test sets this slot's label.
            GetMeasureValue<float>("mw_pelv_upelv_rms").Comment = UAThreshold.Instance.UA_gw_544_ac > 0.0f ? "Ua-Schw. AC" : "Ua-Schw. DC";
            if (UAThreshold.Instance.UA_gw_544_ac > 0.0f)
            {
                InfoValues.Add(new InfoValue(this, "(AC/Peak)", "RmsPeakStr"));
                VoltageRMS.Name = "Ua-Schw. AC";
                // Missing limits are written back into the shared UAThreshold.Instance, so the
                // defaults persist for later readers: upeak becomes 113, and u0_ac copies the AC
                // limit.
                if (UAThreshold.Instance.UA_gw_544_upeak == 0.0f)
                    UAThreshold.Instance.UA_gw_544_upeak = 113;
                if (UAThreshold.Instance.UA_gw_544_u0_ac == 0.0f)
                    UAThreshold.Instance.UA_gw_544_u0_ac = UAThreshold.Instance.UA_gw_544_ac;
                // The peak cap is 68 when u0_ac is at most 48, and upeak otherwise. For example,
                // with ac 42 and u0_ac and upeak unset, u0_ac becomes 42 and the cap is 68.
                // Threshold1 = min(48.3, 42) = 42 and Threshold2 = min(42·1.414·1.15 ≈ 68.3, 68) =
                // 68.
                float Ywert_ueps = UAThreshold.Instance.UA_gw_544_u0_ac <= 48.0f ? 68.0f : UAThreshold.Instance.UA_gw_544_upeak; 
                Procedure.Threshold1 = (float)Math.Min(UAThreshold.Instance.UA_gw_544_ac * 1.15f, UAThreshold.Instance.UA_gw_544_u0_ac);
                Procedure.Threshold2 = (float)Math.Min(UAThreshold.Instance.UA_gw_544_ac * 1.414f * 1.15f, Ywert_ueps);
            }
            else
            {
                VoltageRMS.Name = "Ua-Schw. DC";
                InfoValues.Add(new InfoValue(this, "(DC/Peak)", "RmsPeakStr"));
                if (UAThreshold.Instance.UA_gw_544_upeak == 0.0f)
                    UAThreshold.Instance.UA_gw_544_upeak = 113;
                // Both DC limits use the same formula, so they come out equal: dc 60 with upeak
                // unset gives min(69, 113) = 69 for each.
                Procedure.Threshold1 = (float)Math.Min(UAThreshold.Instance.UA_gw_544_dc * 1.15f, UAThreshold.Instance.UA_gw_544_upeak);
                Procedure.Threshold2 = (float)Math.Min(UAThreshold.Instance.UA_gw_544_dc  * 1.15f, UAThreshold.Instance.UA_gw_544_upeak);
            }

            // Each new ProcedureValue holds the computed float by value, so later changes to
            // Threshold1 or Threshold2 do not alter these limits until the next call.
            VoltageRMS.Thresholds.Add(new ProcedureThreshold(new ProcedureValue<float>(Threshold1)));
            VoltagePeak.Thresholds.Add(new ProcedureThreshold(new ProcedureValue<float>(Threshold2)));
        }

        public override void OnReview()
        {
            VoltageRMS.Thresholds.Clear();
            VoltagePeak.Thresholds.Clear();

            // For review, the computed limits are replaced by the values the gw_ slots hold at
            // this moment, read once rather than bound.
            VoltageRMS.Thresholds.Add(new ProcedureThreshold(new ProcedureValue<float>(GetMeasureValue<float>("gw_pelv_upelv_rms_peak").Value)));
            VoltagePeak.Thresholds.Add(new ProcedureThreshold(new ProcedureValue<float>(GetMeasureValue<float>("gw_pelv_schw_upeak").Value)));
        }
    }
}

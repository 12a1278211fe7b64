/*
 * Models a continuity (short-circuit) measurement that exposes voltage, current and resistance
 * readings and decides from them whether a short circuit or no device is present. The constructor
 * registers the named raw values and binds three displayed values to them. OnPreSetControlValues
 * rebuilds the resistance threshold before a run. Start and Stop track whether the user ended the
 * run. The static Instance is reassigned by each construction, so it refers to the most recently
 * created object.
 */
using UserDB = RENRIDOR.Core.Model.UserDB;
using System;
using System.Collections.Generic;

using static Telveren.Globals;

using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.UserDB;

namespace RENRIDOR.Core.Application.Procedure
{
    public class ContinuityProcedure : Procedure
    {
        public const float GW_EING_RES = 100;

        private MeasuredValue resistance;
        private MeasuredValue voltage;
        private MeasuredValue electricity;
        public static ContinuityProcedure Instance;
        private bool stoppedByUser;

        public MeasuredValue Resistance { get => resistance; set => resistance = value; }
        public MeasuredValue Voltage { get => voltage; set => voltage = value; }
        public MeasuredValue Electricity { get => electricity; set => electricity = value; }

        public ContinuityProcedure()
        {
            ContinuityProcedure.Instance = this;

            // These names are the ones looked up below through GetMeasureValue, so the list is
            // assigned to MeasuredValues before the bindings.
            List<IProcedureValue> al = new List<IProcedureValue>();
            al.Add(new ProcedureValue<float>(0, "mw_durchg_u"));
            al.Add(new ProcedureValue<float>(0, "mw_durchg_i"));
            al.Add(new ProcedureValue<float>(0, "mw_durchg_r"));
            al.Add(new ProcedureValue<float>(0, "mw_durchg_reserve1"));
            al.Add(new ProcedureValue<float>(0, "mw_durchg_reserve2"));
            al.Add(new ProcedureValue<float>(0, "mw_durchg_reserve3"));
            al.Add(new ProcedureValue<float>(0, "mw_durchg_reserve4"));
            MeasuredValues = al;

            // Ergebnisse
            this.Voltage = new MeasuredValue("#unnamed#", MeasuredValue.Volt);
            this.Voltage.FormatString = "##0.0#";
            this.Voltage.CurrentMeasurePV = GetMeasureValue<float>("mw_durchg_u");
            this.Voltage.IsPrimary = true;

            // Resistance is in kiloohm, voltage in volt and current in milliampere, so V / mA
            // gives kiloohm directly.
            this.Resistance = new MeasuredValue("#unnamed#", MeasuredValue.KiloOhm);
            this.Resistance.FormatString = "###0.0###";
            this.Resistance.CurrentMeasurePV = GetMeasureValue<float>("mw_durchg_r");
            this.Resistance.IsPrimary = true;

            this.Electricity = new MeasuredValue("#unnamed#", MeasuredValue.MilliAmpere);
            this.Electricity.FormatString = "#0.0##";
            this.Electricity.CurrentMeasurePV = GetMeasureValue<float>("mw_durchg_i");
            this.Electricity.IsPrimary = true;

            List<MeasuredValue> tl = new List<MeasuredValue>();
            tl.Add(this.Voltage);
            tl.Add(this.Resistance);
            tl.Add(this.Electricity);
            Items = tl;
        }

        public override byte RecognitionId => 11;

        public override string Name => "ContinuityProcedure";

        public override string RecognitionName => "Durchg";

        public override ulong BitMask => 0x2;

        public override ulong BitMask_2 => 0x0;

        public override ulong BitMask_EV => 0x0;

        public override ulong BitMask_Fehlertest => 0x0;

        public override ushort AutotestTime => 3;

        public override bool CheckForm => false;

        protected override void OnPreSetControlValues()
        {
            // Clearing first keeps repeated calls from stacking duplicate 0.01 thresholds.
            Resistance.Thresholds.Clear();
            if (UserDB.SystemData.Active.ShortCircuitTest)
            {
                Resistance.Thresholds.Add(new ProcedureThreshold(new ProcedureValue<float>(0.01f), false));
            }
            // Sets the shared static flag on Procedure, which other procedures also read.
            Procedure.DifferenceMeasure = true;
        }

        public bool ShortCircuit
        {
            get
            {
                // Stays 0 when no resistance reading is bound, so a missing value counts as a
                // short if the test is enabled.
                float resistance = 0;
                try
                {
                    if (Resistance.CurrentMeasurePV != null)
                    {
                        resistance = Resistance.CurrentMeasurePV.Value;
                    }

                    if (resistance < 0.01f)
                    {
                        float v = 0;
                        float i = 0;
                        if (Voltage.CurrentMeasurePV != null)
                        {
                            v = Voltage.CurrentMeasurePV.Value;
                        }
                        if (Electricity.CurrentMeasurePV != null)
                        {
                            i = Electricity.CurrentMeasurePV.Value;
                        }
                        if (v != 0 && i != 0)
                        {
                            resistance = v / i;
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
                // Returns false whenever ShortCircuitTest is off, whatever the readings. After a
                // caught exception, the last value assigned to resistance is used.
                return UserDB.SystemData.Active.ShortCircuitTest && resistance < 0.01f;
            }
        }

        public bool NoDeviceConnected
        {
            get
            {
                // Defaults to 1000 so a missing reading reports no device (1000 ≥ 100).
                float resistance = 1000;
                try
                {
                    if (Resistance.CurrentMeasurePV != null)
                    {
                        resistance = Resistance.CurrentMeasurePV.Value;
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
                // GW_EING_RES is compared in the same unit as the resistance reading, kiloohm.
                return resistance >= GW_EING_RES;
            }
        }

        public bool StoppedByUser { get => stoppedByUser; set => stoppedByUser = value; }

        public override void Start(
            ushort targetTime = 0,
            bool skipGridWarning = false,
            bool superSoftReset = false,
            bool forceStart = false,
            bool clawInput = false)
        {
            Logger.Debug("ContinuityProcedure.Start: Start");
            StoppedByUser = false;
            // The clawInput argument is not forwarded; the base always receives false here.
            base.Start(targetTime, skipGridWarning, superSoftReset, forceStart, false);
            Logger.Debug("ContinuityProcedure.Start: Ende");
        }

        public override void Stop()
        {
            Logger.Debug("ContinuityProcedure: Stop");
            // Set before MeasureStopCourse, so code running during the stop sequence already sees
            // a user stop.
            StoppedByUser = true;
            if (!MeasureStopCourse())
            {
                Logger.Warn("Anschlusstest nicht nach Plan beendet!");
            }
            // The base stop runs even when the stop sequence reports a failure; that case is only
            // logged.
            base.Stop();
            Logger.Debug("ContinuityProcedure: Stop finished");
        }
    }
}

/*
 * Defines a short-circuit test procedure whose constructor registers seven float measured values
 * by key and binds three display items (voltage, resistance and current in milliamperes) to the
 * keys ending in u, r and i. The three items, all marked primary, form the procedure's Items list.
 * Before control values are set, the resistance item's thresholds are rebuilt from the active
 * system data.
 */
using UserDB = RENRIDOR.Core.Model.UserDB;
using RENRIDOR.Core.Model;
using System;
using System.Collections.Generic;

namespace RENRIDOR.Core.Application.Procedure
{
    public class LNPEProcedure : Procedure
    {
        public static LNPEProcedure Instance;

        public MeasuredValue Resistance { get; set; }
        public MeasuredValue Voltage { get; set; }
        public MeasuredValue Electricity { get; set; }

        public LNPEProcedure() : base()
        {
            // Each construction overwrites Instance, so it refers to the most recently created
            // procedure.
            Instance = this;

            List<IProcedureValue> procedureValues = new List<IProcedureValue>
             {
                 new ProcedureValue<float>(0, "mw_short_u"),
                 new ProcedureValue<float>(0, "mw_short_i"),
                 new ProcedureValue<float>(0, "mw_short_r"),
                 new ProcedureValue<float>(0, "mw_short_reserve1"),
                 new ProcedureValue<float>(0, "mw_short_reserve2"),
                 new ProcedureValue<float>(0, "mw_short_reserve3"),
                 new ProcedureValue<float>(0, "mw_short_reserve4"),

             };
            // The three GetMeasureValue calls below name keys from this list, so it is assigned
            // before them.
            this.MeasuredValues = procedureValues;

            Voltage = new MeasuredValue("#unnamed#", MeasuredValue.Volt);
            Voltage.FormatString = "##0.0#";
            Voltage.CurrentMeasurePV = GetMeasureValue<float>("mw_short_u");
            Voltage.IsPrimary = true;

            Resistance = new MeasuredValue("#unnamed#", MeasuredValue.Ohm);
            Resistance.FormatString = "##0.0#";
            Resistance.CurrentMeasurePV = GetMeasureValue<float>("mw_short_r");
            Resistance.IsPrimary = true;

            Electricity = new MeasuredValue("#unnamed#", MeasuredValue.MilliAmpere);
            Electricity.FormatString = "#0.0##";
            Electricity.CurrentMeasurePV = GetMeasureValue<float>("mw_short_i");
            Electricity.IsPrimary = true;

            Items = new List<MeasuredValue>
            {
                Voltage,
                Resistance,
                Electricity
            };
        }

        public override byte RecognitionId => 12;
        public override string Name => "LN PE Kurzschlusstest";
        public override string RecognitionName => "LNPE";

        public override UInt64 BitMask => throw new NotImplementedException();
        public override UInt64 BitMask_2 => 0;
        public override UInt64 BitMask_EV => 0;
        public override UInt64 BitMask_Fehlertest => 0;


        protected override void OnPreSetControlValues()
        {
            // Clearing first means repeated calls hold at most one threshold instead of adding
            // another each time.
            Resistance.Thresholds.Clear();
            if (UserDB.SystemData.Active.ShortCircuitTest)
            {
                // Added only when the active system data enables the short-circuit test; otherwise
                // the resistance has no threshold.
                Resistance.Thresholds.Add(new ProcedureThreshold(new ProcedureValue<float>(10), false));
            }

        }
    }
}

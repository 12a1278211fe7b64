/*
 * Defines a procedure with three readings: voltage, resistance and current. The constructor
 * registers seven float slots starting at 0 and binds three of them to primary readings, leaving
 * the reserve slots unbound. It lists those readings in Items.
 */
using System.Collections.Generic;
using RENRIDOR.Core.Model;

namespace RENRIDOR.Core.Application.Procedure
{
    public class VerbrProcedure : Procedure
    {
        public static VerbrProcedure Instance;

        public override byte RecognitionId { get { return 11; } } //ST: 11

        public override string Name { get { return "Verbraucherspg.-Messung"; } }

        public override string RecognitionName { get { return "VerbrSpg"; } }

        public MeasuredValue Voltage { get; set; }

        public MeasuredValue Resistance { get; set; }
        
        public MeasuredValue Electricity { get; set; }

        public VerbrProcedure()
        {
            // The static Instance is overwritten by each construction.
            Instance = this;

            // Filled before the GetMeasureValue lookups below, which name these slots.
            MeasuredValues = new List<IProcedureValue>
            {
                new ProcedureValue<float>(0.0f, "mw_durchg_u"),
                new ProcedureValue<float>(0.0f, "mw_durchg_i"),
                new ProcedureValue<float>(0.0f, "mw_durchg_r"),
                new ProcedureValue<float>(0.0f, "mw_durchg_reserve1"),
                new ProcedureValue<float>(0.0f, "mw_durchg_reserve2"),
                new ProcedureValue<float>(0.0f, "mw_durchg_reserve3"),
                new ProcedureValue<float>(0.0f, "mw_durchg_reserve4"),
        };

            // All three readings keep the placeholder name "#unnamed#"; nothing in this class
            // renames them.
            Voltage = new MeasuredValue("#unnamed#", MeasuredValue.Volt);
            Voltage.FormatString = "##0.0#";
            Voltage.CurrentMeasurePV = GetMeasureValue<float>("mw_durchg_u");
            // Only the voltage gets a limit, a fixed 50.0; resistance and current carry none.
            Voltage.Thresholds.Add(new ProcedureThreshold(new ProcedureValue<float>(50.0f)));
            Voltage.IsPrimary = true;

            Resistance = new MeasuredValue("#unnamed#", MeasuredValue.KiloOhm);
            Resistance.FormatString = "###0.0###";
            Resistance.CurrentMeasurePV = GetMeasureValue<float>("mw_durchg_r");
            Resistance.IsPrimary = true;

            Electricity = new MeasuredValue("#unnamed#", MeasuredValue.MilliAmpere);
            Electricity.FormatString = "#0.0##";
            Electricity.CurrentMeasurePV = GetMeasureValue<float>("mw_durchg_i");
            Electricity.IsPrimary = true;

            Items = new List<MeasuredValue>
            {
                Voltage,
                Resistance,
                Electricity
            };

        }

        /// <summary>
        /// Nothing is recomputed before the controls are set, so the limits from the constructor
        /// stay in force.
        /// </summary>
        protected override void OnPreSetControlValues()
        {

        }
    }
}

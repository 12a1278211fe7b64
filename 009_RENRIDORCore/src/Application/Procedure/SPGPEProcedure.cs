/*
 * Defines a single-value voltage measurement procedure. The constructor registers ten float slots,
 * all starting at 0. It binds only mw_u to the primary Voltage reading with a fixed 5.0 threshold
 * and makes that reading the sole entry in Items.
 */
using System.Collections.Generic;
using RENRIDOR.Core.Model;

namespace RENRIDOR.Core.Application.Procedure
{
    public class SPGPEProcedure : Procedure
    {
        public static SPGPEProcedure Instance;

        public override byte RecognitionId { get { return 13; } } //ST: 13

        public override string Name { get { return "Spannungsmessung"; } }

        public override string RecognitionName { get { return "SpgPENetz"; } } //ST: SpgPENetz

        public MeasuredValue Voltage { get; set; }

        public SPGPEProcedure()
        {
            // Each construction overwrites the static Instance, so it points at the most recently
            // created object.
            Instance = this;

            // Must be filled before the GetMeasureValue call below, which names one of these
            // entries.
            MeasuredValues = new List<IProcedureValue>
            {
                new ProcedureValue<float>(0.0f, "mw_u"),
                new ProcedureValue<float>(0.0f, "mw_u_l"),
                new ProcedureValue<float>(0.0f, "mw_u_n"),
                new ProcedureValue<float>(0.0f, "mw_u_pruef"),
                new ProcedureValue<float>(0.0f, "mw_u_kaltg"),
                new ProcedureValue<float>(0.0f, "mw_u_sonde"),
                new ProcedureValue<float>(0.0f, "mw_durchg_reserve1"),
                new ProcedureValue<float>(0.0f, "mw_durchg_reserve2"),
                new ProcedureValue<float>(0.0f, "mw_durchg_reserve3"),
                new ProcedureValue<float>(0.0f, "mw_durchg_reserve4"),
            };

            Voltage = new MeasuredValue("Spannung L-N", MeasuredValue.Volt);
            Voltage.FormatString = "##0.0#";
            Voltage.CurrentMeasurePV = GetMeasureValue<float>("mw_u");
            // A constant threshold that nothing in this class recomputes, since
            // OnPreSetControlValues is empty.
            Voltage.Thresholds.Add(new ProcedureThreshold(new ProcedureValue<float>(5.0f), false));
            Voltage.IsPrimary = true;

            Items = new List<MeasuredValue>
            {
                Voltage
            };

        }

        protected override void OnPreSetControlValues()
        {

        }
    }
}

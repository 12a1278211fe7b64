using System.Collections.Generic;
using System.Linq;

namespace RENRIDOR.Core.Application.Procedure
{
    /// <summary>
    /// A second name of a procedure value: every read and write goes to the value it stands for.
    /// The EV test plan (Procedure.Maev1TestPlanSequencer) sets its result bits under one name per
    /// test step ("gw_EV_MeasValue_PP", "gw_EV_ResultFlag_PP", ...), while the EV items read them
    /// from the four status words of EVProcedure: the measured/passed bits (conditional) go to
    /// mw_ev_status_EV1 or, for the fault tests, mw_fehlertest_status_EV1; the done bits (set
    /// whatever the outcome) go to control_ev_status_EV1 or control_fehlertest_status_EV1.
    /// </summary>
    public class ProcedureValueAlias : IProcedureValue
    {
        private readonly IProcedureValue target;

        public ProcedureValueAlias(string ident, IProcedureValue target)
        {
            Ident = Name = ident;
            this.target = target;
        }

        /// <summary>The names the EV test plan writes, each bound to its status word in values.</summary>
        public static IEnumerable<IProcedureValue> Maev1TestPlanValues(List<IProcedureValue> values)
        {
            string[] steps = { "PP", "PP_Min", "PP_AC", "PP_AC_Min", "CP_Connection", "PP_Typ_1_1", "3_Phase_Connection", "3_Phase_Connection_2",
                "3_Phase_Connection_3", "Stream_Value", "Stream_Value_2", "Stream_Value_3", "StateA", "StateB", "StateC", "StateD", "StateC_Frequency" };
            string[] faults = { "Charge_Current", "Disable_Current", "Diode_Current", "Charge_Current_Time", "Disable_Current_Time", "Diode_Current_Time" };
            string[] disconnects = { "Mains_Voltage_{0}L1", "Mains_Voltage_{0}L2", "Mains_Voltage_{0}L3", "Mains_Voltage_{0}N", "Mains_Voltage_{0}PE",
                "Mains_Voltage_{0}Schuko_L", "Mains_Voltage_{0}Schuko_N", "{0}Fault", "Voltage_{0}PE_Operating" };
            var names = new Dictionary<string, string>();
            foreach (string s in steps)
            {
                names["gw_EV_MeasValue_" + s] = "mw_ev_status_EV1";
                names["gw_EV_ResultFlag_" + s] = "control_ev_status_EV1";
            }
            names["gw_EV_Meas_Value_Max_Charge_Current"] = "mw_ev_status_EV1";
            names["gw_EV_Result_Max_Charge_Current"] = "control_ev_status_EV1";
            names["gw_EV_Meas_Value_Complete_Measure"] = "mw_ev_status_EV1";
            names["gw_EV_Measure_Complete"] = "control_ev_status_EV1";
            foreach (string s in faults)
            {
                names["gw_EV_MeasValue_Error_" + s] = "mw_fehlertest_status_EV1";
                names["gw_EV_Result_Error_" + s] = "control_fehlertest_status_EV1";
            }
            foreach (string s in disconnects)
            {
                names["gw_EV_Error_Disconnect_" + string.Format(s, "")] = "mw_fehlertest_status_EV1";
                names["gw_EV_Error_Disconnect_" + string.Format(s, "Result_")] = "control_fehlertest_status_EV1";
            }
            return names.Select(n => (IProcedureValue)new ProcedureValueAlias(n.Key, values.Single(v => v.Ident == n.Value))).ToList();
        }

        public string Name { get; set; }
        public string Ident { get; set; }
        public string Comment { get { return target.Comment; } set { target.Comment = value; } }
        public object Val { get { return target.Val; } set { target.Val = value; } }
        public bool Ignore { get; set; }
        public byte[] Produce() { return target.Produce(); }
        public int Consume(byte[] bytes, int offset) { return target.Consume(bytes, offset); }
        public void Clear() { target.Clear(); }
        public void SetToDefault() { target.SetToDefault(); }
        public void SetInitial() { target.SetInitial(); }
        public override string ToString() { return target.ToString(); }
    }
}

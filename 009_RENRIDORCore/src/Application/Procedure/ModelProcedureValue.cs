namespace RENRIDOR.Core.Model
{
    /// <summary>
    /// A measured or control value of a procedure as Procedure.GetValue (Procedure.Values.cs) returns it (a float value).
    /// </summary>
    public class ProcedureValue : RENRIDOR.Core.Application.Procedure.ProcedureValue<float>
    {
        public ProcedureValue(float value, string name)
            : base(value, name)
        {
        }
    }
}

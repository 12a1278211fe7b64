namespace RENRIDOR.Core.Application.Procedure
{
    /// <summary>
    /// A measurement procedure (implemented by Procedure).
    /// </summary>
    public interface IProcedure
    {
    }
}

namespace RENRIDOR.Core.Application.Procedure
{
    /// <summary>
    /// Layout choices for showing procedure values in columns.
    /// </summary>
    public enum ProcViewMode
    {
        Default,
        ThreeCols,
        FourColsMax,
        FourColsMin,
    }
}

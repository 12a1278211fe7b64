/*
 * Enumerates the named display modes for procedure views, with Default first.
 */
namespace RENRIDOR.Core.Application.Procedure
{
    public enum ProcViewMode
    {
        Default,
        ThreeCols,
        FourColsMax,
        FourColsMin, Active, Active_Reactive_Apparent, Active_Reactive_Farthest,
    }
}

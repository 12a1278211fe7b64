/*
 * Exposes a boolean state flag that callers can read and reset.
 */
namespace RENRIDOR.Core.Application.Procedure
{
    public interface IProcedureBitState
    {
        bool State { get; }

        void Reset();
    }
}

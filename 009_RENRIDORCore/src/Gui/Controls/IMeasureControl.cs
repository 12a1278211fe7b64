/*
 * Lets a control hold a MeasuredValue plus a changed flag callers can set.
 */
using RENRIDOR.Core.Model;

namespace RENRIDOR.Core.Gui.Controls
{
    public interface IMeasureControl
    {
        bool Changed { get; set; }

        MeasuredValue MeasuredValue { get; set; }
    }
}

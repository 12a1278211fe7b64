/*
 * Shows a row of measured values side by side, each as a name label followed by a reading label.
 * The constructor lays out these label pairs and maps each value to its reading label, which
 * Refresh later fills from the value's current measure string.
 */
using System.Collections.Generic;

using Telveren.Gui.Controls;

namespace RENRIDOR.Core.Gui.Controls
{
    public class TelverenCheckboxValue : TelverenListItem
    {
        private RENRIDOR.Core.Application.Procedure.Procedure proc;
        private Dictionary<RENRIDOR.Core.Model.MeasuredValue, TelverenLabel> checkboxValues;

        public RENRIDOR.Core.Application.Procedure.Procedure Procedure { get { return proc; } set { proc = value; } }

        public Dictionary<RENRIDOR.Core.Model.MeasuredValue, TelverenLabel> CheckboxValues { get { return checkboxValues; } set { checkboxValues = value; } }

        public TelverenCheckboxValue(TelverenList owner, List<RENRIDOR.Core.Model.MeasuredValue> values, RENRIDOR.Core.Application.Procedure.Procedure proc, int? forceItemCount = null)
            : base(owner, values)
        {
            // Each value gets an equal slot of the row width, divided by forceItemCount when
            // given, else by the value count; e.g. width 600 with 3 values gives 200 per slot.
            int singleItemWidth = Width / (forceItemCount == null ? values.Count : (int)forceItemCount);
            int xCoordValues = 0;

            checkboxValues = new Dictionary<RENRIDOR.Core.Model.MeasuredValue, TelverenLabel>();
            foreach (RENRIDOR.Core.Model.MeasuredValue mv in values)
            {
                TelverenLabel blHeadline = GenerateLabel(mv.Name, true, 16);
                blHeadline.Size = new System.Drawing.Size((int)((double)singleItemWidth * 0.7), 40);
                blHeadline.Location = new System.Drawing.Point(xCoordValues, 0);

                TelverenLabel blCurrentValue = GenerateLabel(mv.Name, true, 16);
                blCurrentValue.Size = new System.Drawing.Size((int)((double)singleItemWidth * 0.3), 40);
                // The reading label starts where the headline ends, so a 200 slot gives a
                // 140-pixel headline and a 60-pixel reading at x+140.
                blCurrentValue.Location = new System.Drawing.Point(xCoordValues + (int)((double)singleItemWidth * 0.7), 0);
                xCoordValues += singleItemWidth;

                mv.Control = this;
                this.Controls.Add(blHeadline);
                this.Controls.Add(blCurrentValue);

                // Dictionary.Add throws if the same value appears twice in the list.
                checkboxValues.Add(mv, blCurrentValue);
            }
            AutoFit();
        }

        public override void Refresh()
        {
            base.Refresh();
            foreach (KeyValuePair<RENRIDOR.Core.Model.MeasuredValue, TelverenLabel> kvp in checkboxValues)
            {
                // Only the reading labels change; the headlines keep the name set at construction.
                kvp.Value.Text = kvp.Key.CurrentMeasureStr;
            }
        }
    }
}

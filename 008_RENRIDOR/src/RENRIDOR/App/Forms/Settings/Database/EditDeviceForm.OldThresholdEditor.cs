/*
 * Opens a modal threshold editor for the current device, seeded with the device's thresholds, and
 * writes the edited list back when it closes. Errors are logged, not thrown.
 */
using System;
using Telveren;
using Telveren.Gui.Forms;

namespace RENRIDOR.App.Forms.Settings.Database
{
    public partial class EditDeviceForm : TelverenMenuForm
    {
        public static bool ForceDepartment = false; 
        
        private void Threshold_ElementClicked(object sender, EventArgs e)
        {
            try
            {
                var form = new Tests.ThresholdForm();
                
                // Copies the device's entries into the form's own list, which is what the user
                // edits.
                form.WorkingList.AddRange(Device.ThresholdList);

                // Runs on every close, so the working list replaces the device's list however the
                // dialog was dismissed.
                form.FormClosed += (o, eventArgs) =>
                {
                    try
                    {
                        Device.ThresholdList = form.WorkingList;
                        
                        // Refreshes the displayed summary after the list has been replaced.
                        Threshold.Text = ThresholdState;
                    }
                    catch (Exception ex)
                    {
                        Globals.Logger.LogException(ex);
                    }
                };

                // Blocks until the dialog closes, so the write-back above finishes before this
                // method returns.
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }
    }
}

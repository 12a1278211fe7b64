/*
 * Shows a test-time row whose label is updated from the procedure's ActualTime every half second
 * by a Windows Forms timer started in the constructor. StopTimer only pauses updates, while Clear
 * detaches the tick handlers and drops the timer and labels, after which StopTimer would fail on
 * the null Timer.
 */
using System;
using System.Windows.Forms;
using static Telveren.Globals;
using Telveren.Gui.Controls;
using Telveren.Tools;
using RENRIDOR.Core.Application.Procedure;

namespace RENRIDOR.Core.Gui.Controls
{
    public class TelverenListTestTime: TelverenListItem
    {
        public TelverenLabel NameLabel { get; set; }
        public TelverenLabel TimeLabel { get; set; }
        public Procedure Procedure { get; set; }
        public Timer Timer { get; set; }




        /// <summary>
        /// The row has no linked model item, so null is passed to the base.
        /// </summary>
        public TelverenListTestTime(TelverenList owner, Procedure proc):
            base(owner, null)
        {
            int currentX = 0;
            int currWidth = 100;

            if (proc.ViewMode == ProcViewMode.Default)
            {
                currWidth = Width / 4;
            }
            else if (proc.ViewMode == ProcViewMode.ThreeCols)
            {
                currWidth = Width / 3;
            }

            Procedure = proc;

            NameLabel = GenerateLabel("Testzeit", true);
            NameLabel.Size = new System.Drawing.Size(120, 40);
            NameLabel.Location = new System.Drawing.Point(currentX, 0);
            currentX += 120;


            TimeLabel = GenerateLabel("00:00:00");
            TimeLabel.HorizontalAlign = TelverenHorizontalAlign.Center;
            TimeLabel.Size = new System.Drawing.Size(120, 40);
            TimeLabel.Location = new System.Drawing.Point(currentX, 0);

            

            Controls.Add(NameLabel);
            Controls.Add(TimeLabel);
            AutoFit();

            // A Windows Forms timer ticks on the UI thread, so TimerTick may set the label text
            // directly.
            Timer = new Timer();
            Timer.Tick += TimerTick;
            Timer.Interval = 500;
            Timer.Enabled = true;
            
        }

        public void TimerTick(Object sender, EventArgs e)
        {
            try
            {
                // Splits ActualTime, treated as seconds, into hours, minutes and seconds with
                // two-digit padding, e.g. 3725 gives 01:02:05; hours are not wrapped at 24.
                TimeLabel.Text = (Procedure.ActualTime / 3600).ToString("00") + ":" + ((Procedure.ActualTime / 60) % 60).ToString("00") + ":" + (Procedure.ActualTime % 60).ToString("00");
                if (TimeLabel.Text.Length < 2)
                {
                    TimeLabel.Text = "00:00:00";
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(exc);
            }
        }

      public void StopTimer()
      {
         Timer.Enabled = false;
      }

        public void Clear()
        {
            // Tick handlers are removed before the timer is dropped so it no longer calls into
            // this row.
            ClassTools.ClearEvents(Timer, "Tick");
            Timer.Enabled = false;
            Timer = null;
            NameLabel = null;
            TimeLabel = null;
        }

    }
}

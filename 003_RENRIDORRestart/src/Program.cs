/*
 * Waits three seconds, then launches the updater batch script and exits with code 0.
 */
using System.Diagnostics;
using System.Threading;

namespace RENRIDOR.Restart
{
    class Program
    {
        static int Main(string[] args)
        {
            var eventReset = new ManualResetEvent(false);
            // Nothing signals this event, so WaitOne always blocks for the full 3000 ms timeout.
            eventReset.WaitOne(3000);
            Process.Start("/FFSDISK/startup/Programm/Updater.bat", "");
            return 0;
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using MAEV1Communication;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>The EV adapter MA-EV1 (009 MAEV1Communication) over the D2XX stand-in (stubs/ftd2xx,
    /// found through LD_LIBRARY_PATH from stubs/device/env.sh) against the simulated adapter
    /// stubs/maev1-sim, installed on the stand-in device with its config maev1.ini.</summary>
    public class Maev1Tests
    {
        [Fact]
        public void ReadsChargingStationThroughTheCommunicator()
        {
            string disk = Device.Create();
            using (Process sim = StartSim(disk))
            {
                try
                {
                    var link = new MAEV1communication();
                    Assert.Equal("MA EV 1", link.GetMaEv1Info().bezeichnung.TrimEnd('\0'));
                    Assert.NotNull(link.SendSteuerData("EIN", "C", "32"));
                    var cp = link.GetDUTCPData();
                    Assert.Equal('C', cp.mw_chrg_state);
                    Assert.Equal(16f, cp.mw_charger_current, 2);        // i_max = 16 in maev1.ini
                    Assert.Equal(230f, link.GetEv3PhData().mw_u_ev_l3);  // three phases switched on
                }
                finally
                {
                    StopCommunicator();
                    sim.Kill();
                }
            }
        }

        static Process StartSim(string disk)
        {
            var sim = Process.Start(new ProcessStartInfo("mono", Path.Combine(disk, "stubs/Maev1Sim.exe")) { UseShellExecute = false, RedirectStandardOutput = true });
            sim.StandardOutput.ReadLine();   // "listening on ...": the frame log goes to maev1.log
            return sim;
        }

        /// <summary>The communicator thread and its flags are static: end it so the next test starts afresh.</summary>
        static void StopCommunicator()
        {
            if (!MAEV1communication.Maev1CommunicatorRunning)
                return;
            MAEV1communication.Maev1StopCommunicator = true;
            for (int i = 0; i < 100 && MAEV1communication.Maev1CommunicatorRunning; i++)
                Thread.Sleep(100);
        }
    }
}

using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using RENRIDOR.App;
using RENRIDOR.Core.Application;
using Telveren.Gui.Forms;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>
    /// The tester's header shows the charge: the start code's battery thread (BatteryThread.Start, as
    /// Initializer.InitDevice calls it) starts the battery server that the stand-in device holds as
    /// /FFSDISK/startup/Programm/ST755BatteryApp.exe, asks it on 127.0.0.1:9998 and shows the charge on
    /// the current screen. The program's side runs in its own application domain (TestJobsRunner).
    /// </summary>
    public class BatteryHeaderTests
    {
        [Fact]
        public void The_current_screens_header_shows_the_simulated_chips_charge()
        {
            string disk = Device.Create();
            AppDomain domain = AppDomain.CreateDomain("battery", null, AppDomain.CurrentDomain.SetupInformation);
            var run = (BatteryRunner)domain.CreateInstanceAndUnwrap(typeof(BatteryRunner).Assembly.FullName, typeof(BatteryRunner).FullName);
            try
            {
                run.Init(disk, false);
                run.StartBatteryThread();
                run.StartAt("SettingsMenu");

                // state of charge of the simulated STC3115: registers 02/03 in 1/512 %
                Func<double> charge = () =>
                {
                    string[] regs = File.ReadAllLines(Path.Combine(disk, "stubs", "I2C2.txt"));
                    Func<string, int> reg = a => int.Parse(regs.Where(l => l.StartsWith(a + "=")).Select(l => l.Substring(3)).FirstOrDefault() ?? "0", NumberStyles.HexNumber);
                    return (reg("02") | reg("03") << 8) / 512.0;
                };
                Func<string, bool> shows = text => text != null && text.EndsWith("%") && charge() > 0 && Math.Abs(double.Parse(text.TrimEnd('%')) - charge()) < 1;
                string label = run.Header()[0];
                for (int i = 0; i < 600 && !shows(label); i++)
                {
                    Thread.Sleep(100);
                    label = run.Header()[0];
                }
                Assert.True(shows(label), "header: '" + label + "', chip: " + charge() + " %\n" + run.Logs());
                Assert.Equal("Resources.Icons.statusBattery.png", run.Header()[1]);

                // the mains line, as the software update checks it, follows the server's reading
                Assert.False(run.OnBattery());
                File.WriteAllText(Path.Combine(disk, "stubs", "DIO1.txt"), "00\n");
                for (int i = 0; i < 100 && !run.OnBattery(); i++)
                    Thread.Sleep(100);
                Assert.True(run.OnBattery());
            }
            finally
            {
                try { run.Stop(); } catch (Exception) { }
                Device.Unload(domain);
                foreach (Process server in Device.Started("ST755BatteryApp.exe"))
                {
                    server.Kill();
                    server.WaitForExit(5000);
                    server.Dispose();
                }
            }
        }
    }

    /// <summary>The program's side: TestJobsRunner's screens and globals, the capacity from setup.ini, the battery thread.</summary>
    public class BatteryRunner : TestJobsRunner
    {
        public void StartBatteryThread()
        {
            SetupObject.Instance.Nennkapazität = 2600;
            BatteryThread.Start();
        }

        public bool OnBattery()
        {
            return RENRIDOR.Core.Application.Hardware.Battery.Instance.OnBattery;
        }

        /// <summary>The current screen's battery text and icon.</summary>
        public string[] Header()
        {
            return Invoke(() => new[] { TelverenForm.Current.GetBatteryLabel(), TelverenForm.Current.GetBatteryImage() });
        }
    }
}

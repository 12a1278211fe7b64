using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RENRIDOR.App.Forms.Settings.Expert.Update;
using RENRIDOR.Core.Application.Hardware;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms.Popup;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>
    /// The tester program reads the battery state in-process (Battery.Instance): on battery power an
    /// update is refused.
    /// </summary>
    public class BatteryUpdateTests
    {
        private static string PopupText()
        {
            Form popup = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "PopupForm");
            if (popup == null || !popup.IsHandleCreated)
                return null;
            return (string)popup.Invoke((Func<string>)(() =>
                string.Join("|", popup.Controls.OfType<TelverenLabel>().Select(l => l.Text))));
        }

        [Fact]
        public void On_battery_the_web_update_is_refused()
        {
            string disk = Device.Create();
            Device.Run("bash", Path.Combine(Device.Root, "stubs/coredll/build.sh") + " " + AppDomain.CurrentDomain.BaseDirectory, 60000);
            File.WriteAllText(Path.Combine(disk, "stubs", "DIO1.txt"), "00\n");
            // The program's first read of the battery state creates the instance and reads the mains line.
            Battery.Instance = null;

            Exception error = null;
            Thread ui = new Thread(() =>
            {
                try { new WebUpdate().DoUpdate(new WebUpdate.UpdateURL("Update.zip", "Update"), true); }
                catch (Exception ex) { error = ex; }
            }) { IsBackground = true, Name = "UI" };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();

            string shown = null;
            for (int i = 0; i < 400 && shown == null; i++)
            {
                Thread.Sleep(100);
                shown = PopupText();
            }
            InformationPopup.ClosePopup();

            Assert.True(ui.Join(10000), "DoUpdate did not return");
            Assert.Null(error);
            Assert.Contains("Das Update kann nur im Netzbetrieb gestartet werden.", shown);
            Assert.True(Battery.Instance.OnBattery);
        }
    }
}

using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>
    /// The battery server (004 RENRIDOR_Cloud_Test/Program.cs, RENRIDOR.BatteryApp.exe) on a stand-in
    /// device: a client on 127.0.0.1:9998 sends "capacity;abort". Its first calibration waits about 8 s.
    /// </summary>
    public class BatteryServerTests
    {
        private static Process StartServer(out string disk)
        {
            disk = Device.Create();
            Device.Run("bash", Path.Combine(Device.Root, "stubs/coredll/build.sh") + " " + AppDomain.CurrentDomain.BaseDirectory, 60000);
            var psi = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RENRIDOR.BatteryApp.exe")) { UseShellExecute = false };
            return Process.Start(psi);
        }

        private static TcpClient Connect()
        {
            for (int i = 0; ; i++)
            {
                try { return new TcpClient("127.0.0.1", 9998); }
                catch (SocketException) { if (i == 100) throw; Thread.Sleep(100); }
            }
        }

        private static void Send(NetworkStream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>The reply has no terminator: reads until the JSON object closes.</summary>
        private static JObject ReadJson(NetworkStream stream)
        {
            stream.ReadTimeout = 40000;
            string text = "";
            byte[] buffer = new byte[4096];
            do
            {
                int read = stream.Read(buffer, 0, buffer.Length);
                Assert.True(read > 0, "connection closed after: " + text);
                text += Encoding.ASCII.GetString(buffer, 0, read);
            } while (text.Count(c => c == '{') != text.Count(c => c == '}'));
            return JObject.Parse(text);
        }

        private static void Stop(Process server)
        {
            if (!server.HasExited)
                server.Kill();
            server.Dispose();
        }

        [Fact]
        public void Server_answers_the_chip_readings_as_json_and_ends_on_abort()
        {
            string disk;
            Process server = StartServer(out disk);
            try
            {
                using (TcpClient client = Connect())
                {
                    NetworkStream stream = client.GetStream();
                    Send(stream, "2250;false");
                    JObject battery = ReadJson(stream);

                    // State of charge of the simulated STC3115 (registers 02/03, 1/512 %) of 2250 mAh.
                    string[] regs = File.ReadAllLines(Path.Combine(disk, "stubs", "I2C2.txt"));
                    Func<string, int> reg = a => int.Parse(regs.Single(l => l.StartsWith(a + "=")).Substring(3), NumberStyles.HexNumber);
                    double charge = (reg("02") | reg("03") << 8) / 512.0 * 2250 / 100;
                    Assert.InRange((double)battery["BatteryCharge"], charge - 1, charge + 1);
                    Assert.Equal(3.96, (double)battery["BatteryVoltage"], 2);
                    Assert.Equal(-29.4, (double)battery["BatteryCurrent"], 1);
                    Assert.False((bool)battery["OnBattery"]);

                    Send(stream, "2250;true");
                    Assert.True(server.WaitForExit(10000), "the server did not end");
                    Assert.Equal(0, stream.Read(new byte[16], 0, 16));
                }
            }
            finally
            {
                Stop(server);
            }
        }

        [Fact]
        public void A_request_without_separator_gets_no_reply_and_the_server_keeps_running()
        {
            string disk;
            Process server = StartServer(out disk);
            try
            {
                using (TcpClient client = Connect())
                {
                    NetworkStream stream = client.GetStream();
                    Send(stream, "2250");
                    Thread.Sleep(2000);
                    Assert.Equal(0, client.Available);
                    Assert.False(server.HasExited);

                    Send(stream, "2250;false");
                    Assert.Equal(2250, (double)ReadJson(stream)["Nennkapazitaet"]);
                }
            }
            finally
            {
                Stop(server);
            }
        }
    }
}

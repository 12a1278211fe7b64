using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using RENRIDOR.Core.Application.Hardware;
using RENRIDOR.Core.Application.Remote;
using Telveren;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>
    /// Remote control (009 Remote): a PC (stubs/remote-pc) sends command lines over COM2, a
    /// socat pseudo-terminal in the program's folder /FFSDISK/startup/Programm, and reads the answers.
    /// The program's side (RemoteController started as the program starts it, with the measuring-board
    /// stand-in) runs in its own application domain based in that folder, where setup.ini lies.
    /// </summary>
    public class RemoteTests
    {
        [Fact]
        public void Identity_help_ping_and_remote_mode_with_errors_sent_to_the_pc()
        {
            using (var pc = new RemotePc())
            {
                Assert.Equal("IAm;RENRIDOR ST 755;106000000001", pc.Ask("*WhoAreYou"));
                string help = pc.Ask("Help");
                Assert.StartsWith("KnownCommands;*WhoAreYou;", help);
                Assert.Contains(";PING;", help);
                Assert.Contains(";RPE;", help);
                Assert.Equal("PONG", pc.Ask("PING"));

                Assert.False(pc.Runner.IsRemote());
                Assert.Equal("OK", pc.Ask("REMOTE"));
                Assert.True(pc.Runner.IsRemote());
                File.Delete(Path.Combine(pc.Folder, "setup.ini"));
                Assert.StartsWith("ERROR: Look at screen:", pc.Ask("SetAccuCapacity;3000"));
                Assert.Equal("OK", pc.Next());
                Assert.Equal("OK", pc.Ask("LOCAL"));
                Assert.False(pc.Runner.IsRemote());
            }
        }

        [Fact]
        public void Device_data_read_and_set()
        {
            using (var pc = new RemotePc())
            {
                Assert.Equal("OK", pc.Ask("SetDateTime;24.12.2030 18:30:00"));
                Assert.Equal("24.12.2030", pc.Ask("GetDate"));
                Assert.StartsWith("18:3", pc.Ask("GetTime"));

                Assert.Equal("TeilenummerA=0000000000-Typ A;TeilenummerB=0000000000-Typ B;TypA=ST 755;TypB=ST 755", pc.Ask("GetSystemTypes"));
                Assert.Equal("OK", pc.Ask("SetSystemTypes;TeilenummerA=1234567890-Typ A;TeilenummerB=1234567890-Typ B;TypA=ST 760;TypB=ST 760 PLUS"));
                Assert.Equal("TeilenummerA=1234567890-Typ A;TeilenummerB=1234567890-Typ B;TypA=ST 760;TypB=ST 760 PLUS", pc.Ask("GetSystemTypes"));

                Assert.Equal("OK", pc.Ask("SetSerialNumber;Serial=106000000002"));
                Assert.Equal("IAm;RENRIDOR ST 760;106000000002", pc.Ask("*WhoAreYou"));

                Assert.Equal("2600", pc.Ask("GetAccuCapacity"));
                Assert.Equal("OK", pc.Ask("SetAccuCapacity;3000"));
                Assert.Equal("3000", pc.Ask("GetAccuCapacity"));
                Assert.Contains("mAh", pc.Ask("GetAccuState"));

                Assert.Equal("OK", pc.Ask("SetDisplayBrightness;40"));
                Assert.Equal("40", pc.Ask("GetDisplayBrightness"));

                string ini = File.ReadAllText(Path.Combine(pc.Folder, "setup.ini"));
                Assert.Contains("typA = ST 760", ini);
                Assert.Contains("seriennummer = 106000000002", ini);
                Assert.Contains("nennkapazität = 3000", ini);
            }
        }

        [Fact]
        public void Rpe_measurement_started_read_and_stopped()
        {
            using (var pc = new RemotePc())
            {
                Assert.Equal("OK", pc.Ask("RPE;VDE701;SK1"));
                Thread.Sleep(1000);
                string values = pc.Ask("GetMeasureValues");
                Assert.StartsWith("MeasureValues{Procedure=RPE;State=STARTED;", values);
                Assert.Contains(";mw_rsl=0.12;", values);
                Assert.Equal("OK", pc.Ask("STOP"));
                Assert.StartsWith("MeasureValues{Procedure=RPE;State=STOPPED;", pc.Ask("GetMeasureValues"));
                Assert.Contains("< FB-00-00-00-FB", File.ReadAllText(Path.Combine(pc.Folder, "Communicator.log")));
            }
        }

        [Fact]
        public void Unknown_command_answered_after_300_ms()
        {
            using (var pc = new RemotePc())
            {
                pc.Send("HELLO");
                var watch = Stopwatch.StartNew();
                Assert.Equal("ERROR: unknown command", pc.Next());
                Assert.True(watch.ElapsedMilliseconds >= 300, "after " + watch.ElapsedMilliseconds + " ms");
            }
        }

        [Fact]
        public void Serial_number_out_of_range_refused()
        {
            using (var pc = new RemotePc())
            {
                Assert.StartsWith("ERROR: Invalid serial number: Serial=107000000000", pc.Ask("SetSerialNumber;Serial=107000000000"));
                // the message's parse fails: reported as a command it was unable to set
                while (!pc.Next().StartsWith("ERROR:  Unable to set SetSerialNumber."))
                {
                }
                Assert.Equal("IAm;RENRIDOR ST 755;106000000001", pc.Ask("*WhoAreYou"));
                Assert.Contains("seriennummer = 106000000001", File.ReadAllText(Path.Combine(pc.Folder, "setup.ini")));
            }
        }

        /// <summary>
        /// A stand-in device with the measuring-board stand-in, the PC stand-in on COM2 and the
        /// program's side in a domain based in /FFSDISK/startup/Programm.
        /// </summary>
        sealed class RemotePc : IDisposable
        {
            public readonly string Folder;
            public readonly RemoteRunner Runner;
            readonly Process sim;
            readonly Process pc;
            readonly AppDomain domain;
            readonly BlockingCollection<string> lines = new BlockingCollection<string>();
            int answered;

            public RemotePc()
            {
                string disk = Device.Create();
                Folder = Path.Combine(disk, "startup", "Programm");
                foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                    File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)), true);
                sim = Device.StartBoard(disk);
                pc = Process.Start(new ProcessStartInfo("bash", Path.Combine(Device.Root, "stubs/remote-pc/remote-pc.sh") + " " + Folder)
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
                pc.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
                pc.BeginOutputReadLine();
                Assert.StartsWith("ready", Next());
                domain = AppDomain.CreateDomain("remote", null, new AppDomainSetup { ApplicationBase = Folder });
                Runner = (RemoteRunner)domain.CreateInstanceAndUnwrap(typeof(RemoteRunner).Assembly.FullName, typeof(RemoteRunner).FullName);
                Runner.Start(disk);
            }

            /// <summary>
            /// Sends a command line and returns the first answer line. A PC on the 9600 baud line has
            /// an answer only after its transmission (10 bits a byte); the pseudo-terminal hands it
            /// over at once, so the PC waits that long before its next command, as the program drops
            /// what comes in while it is still sending (RemotePort.Write, then ClearRecvBuffer).
            /// </summary>
            public string Ask(string command)
            {
                Send(command);
                return Next();
            }

            public void Send(string command)
            {
                Thread.Sleep(50 + answered * 10 * 1000 / RemotePort.BAUD_RATE);
                pc.StandardInput.Write(command + "\n");
                pc.StandardInput.Flush();
            }

            public string Next()
            {
                string line;
                Assert.True(lines.TryTake(out line, 10000), "no answer");
                answered = line.Length + 2;
                return line;
            }

            public void Dispose()
            {
                try
                {
                    Runner.Stop();
                    AppDomain.Unload(domain);
                }
                catch (Exception)
                {
                }
                pc.StandardInput.Close();
                if (!pc.WaitForExit(5000))
                    pc.Kill();
                sim.Kill();
                sim.WaitForExit(5000);
                pc.Dispose();
                sim.Dispose();
            }
        }
    }

    /// <summary>The program's side: the board link and the remote controller as the program starts them.</summary>
    public class RemoteRunner : GaugeRunner
    {
        public void Start(string disk)
        {
            Globals.SystemEnvironment = new Briberen.CeEnvironment();
            Init(disk, false);
            string folder = System.Environment.CurrentDirectory;
            System.Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                RemoteController.Instance.Start();
            }
            finally
            {
                System.Environment.CurrentDirectory = folder;
            }
            Assert.True(RemotePort.Instance.IsOpen, "COM2 not open");
        }

        public bool IsRemote()
        {
            return RemoteController.Instance.IsRemote();
        }

        public void Stop()
        {
            var procedure = RENRIDOR.Core.Application.Procedure.Procedure.current;
            if (procedure != null)
                procedure.Stop();
            RemotePort.CloseHandleManual();
        }
    }
}

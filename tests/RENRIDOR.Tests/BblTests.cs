using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Telveren;
using Telveren.TI;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>BBL (001): a TI-TXT image flashed through the TI serial bootloader over a serial
    /// line, here a socat pseudo-terminal (stubs/maev1-sim/serial.sh) served by the simulated bootloader
    /// of stubs/maev1-sim, which keeps what it was flashed with in MA-EV1.image.txt.</summary>
    public class BblTests
    {
        [Fact]
        public void FlashesTiTxtImageOverSerialLine()
        {
            string disk = Device.Create();
            string stubs = Path.Combine(disk, "stubs");
            string firmware = Path.Combine(disk, "startup/Programm/MA-EV1.txt");
            string link = Path.Combine(Path.GetDirectoryName(disk), "COM1");
            Process sim = Start("mono", Path.Combine(stubs, "Maev1Sim.exe"));
            sim.StandardOutput.ReadLine();   // "listening on ...": the frame log goes to maev1.log
            using (sim)
            using (Process line = Start("bash", Path.Combine(Device.Root, "stubs/maev1-sim/serial.sh") + " " + link))
            {
                try
                {
                    for (int i = 0; i < 50 && !File.Exists(link); i++)
                        Thread.Sleep(100);

                    var states = new BlockingCollection<BBL.StateChangedArgs>();
                    var port = new SerialPort(link);
                    var bbl = new BBL(port);
                    bbl.StateChanged += (s, e) => states.Add(e);
                    bbl.Connect();
                    WaitFor(states, BBL.BootLoaderState.CONNECTED);
                    Assert.True(bbl.Flash(firmware));
                    Assert.Equal("device successfully flashed", WaitFor(states, BBL.BootLoaderState.OK));
                    bbl.Dispose();
                }
                finally
                {
                    Stop(line);
                    Stop(sim);
                }
            }
            Assert.Equal(Bytes(firmware), Bytes(Path.Combine(stubs, "MA-EV1.image.txt")));
        }

        static Process Start(string file, string args)
        {
            return Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true });
        }

        static void Stop(Process p)
        {
            if (!p.HasExited)
                p.Kill();
        }

        static string WaitFor(BlockingCollection<BBL.StateChangedArgs> states, BBL.BootLoaderState state)
        {
            BBL.StateChangedArgs e;
            while (states.TryTake(out e, 30000))
            {
                Assert.NotEqual(BBL.BootLoaderState.ERROR, e.state);
                if (e.state == state)
                    return e.result;
            }
            throw new TimeoutException("no " + state);
        }

        /// <summary>The image as address and byte, read with the project's own TI-TXT reader.</summary>
        internal static SortedDictionary<uint, byte> Bytes(string file)
        {
            var image = new SortedDictionary<uint, byte>();
            foreach (DataChunk chunk in TITxtFileReader.ReadEnBloc(file))
                for (int i = 0; i < chunk.Data.Length; i++)
                    image[chunk.Address + (uint)i] = chunk.Data[i];
            return image;
        }
    }
}

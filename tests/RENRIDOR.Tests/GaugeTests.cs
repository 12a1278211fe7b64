using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using RENRIDOR.Core.Application.GaugeMessage;
using RENRIDOR.Core.Application.Procedure;
using RENRIDOR.Core.Data;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;
using Telveren;
using Telveren.Core.Data;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>
    /// The measurements through the procedure engine (009 Procedure) and the gauge link (GaugePort,
    /// comPort, GaugeMessage) against the measuring-board stand-in (stubs/gauge-sim), installed on the
    /// stand-in device as Communicator.exe with its config Communicator.ini (the device under test).
    /// comPort connects once per application domain, so the program's side of each test runs in a
    /// fresh domain (GaugeRunner).
    /// </summary>
    public class GaugeTests
    {
        /// <summary>Values of a device under test that fails every measurement.</summary>
        static readonly string[] BadDevice = { "rpe = 1.5", "riso = 0.5", "iabl = 5", "ifehler = 5", "prcd_iausl = 45" };

        [Theory]
        [InlineData("RPE")]
        [InlineData("RISO")]
        [InlineData("IPE")]
        [InlineData("IAbl")]
        [InlineData("PRCD")]
        [InlineData("Funktion")]
        public void Measurement_passes_for_a_good_device_and_fails_for_a_bad_one(string kind)
        {
            using (var board = new Board(true))
            {
                board.Runner.Init(board.Disk, false);
                Assert.Equal("ok", board.Runner.Measure(kind));
                board.SetDevice(BadDevice);
                Assert.Equal("failed", board.Runner.Measure(kind));
            }
        }

        [Fact]
        public void Defaults_written_read_back_the_same_and_system_reset_restores_the_board_defaults()
        {
            using (var board = new Board(true))
            {
                board.Runner.Init(board.Disk, false);
                Assert.Equal("0.3 0.25 0.3", board.Runner.WriteDefaultsAndReset(0.25f));
            }
        }

        [Fact]
        public void Measurement_stopped_mid_run_ends_stopped_and_sends_the_stop_frame()
        {
            using (var board = new Board(true))
            {
                board.Runner.Init(board.Disk, false);
                Assert.Equal("STOPPED", board.Runner.StartAndStop());
                Assert.Contains("< FB-00-00-00-FB", File.ReadAllText(board.Log));
            }
        }

        [Fact]
        public void Link_starts_the_board_communicator_when_none_runs()
        {
            using (var board = new Board(false))
            {
                Assert.Equal("1.00 SIM", board.Runner.Init(board.Disk, true));
            }
        }

        [Fact]
        public void Without_the_board_the_first_request_fails_at_once()
        {
            using (var board = new Board(false))
            {
                var watch = Stopwatch.StartNew();
                Assert.Throws<InvalidOperationException>(() => board.Runner.Init(board.Disk, false));
                Assert.True(watch.ElapsedMilliseconds < 20000, "took " + watch.ElapsedMilliseconds + " ms");
            }
        }

        /// <summary>A stand-in device with the board stand-in (started when asked) and a fresh domain.</summary>
        sealed class Board : IDisposable
        {
            public readonly string Disk;
            public readonly GaugeRunner Runner;
            readonly AppDomain domain;
            readonly string config;

            public string Log { get { return Path.Combine(Disk, "startup/Programm/Communicator.log"); } }

            public Board(bool running)
            {
                Assert.False(Device.BoardListening(), "127.0.0.1:9999 is taken by another program");
                Disk = Device.Create();
                config = File.ReadAllText(Path.Combine(Disk, "startup/Programm/Communicator.ini"));
                if (running)
                    Device.StartBoard(Disk).Dispose();
                domain = AppDomain.CreateDomain("gauge", null, AppDomain.CurrentDomain.SetupInformation);
                Runner = (GaugeRunner)domain.CreateInstanceAndUnwrap(typeof(GaugeRunner).Assembly.FullName, typeof(GaugeRunner).FullName);
            }

            /// <summary>Sets values of the device under test (the stand-in reads its config again).</summary>
            public void SetDevice(string[] lines)
            {
                string text = config;
                foreach (string line in lines)
                {
                    string key = line.Split('=')[0].Trim();
                    text = string.Join("\n", text.Split('\n').Select(l => l.StartsWith(key + " ") ? line : l));
                }
                File.WriteAllText(Path.Combine(Disk, "startup/Programm/Communicator.ini"), text);
            }

            public void Dispose()
            {
                // the board stand-ins this test process started (itself or through comPort)
                foreach (Process sim in Device.Started("Communicator.exe"))
                {
                    sim.Kill();
                    sim.WaitForExit(5000);
                    sim.Dispose();
                }
                try
                {
                    AppDomain.Unload(domain);
                }
                catch (CannotUnloadAppDomainException)
                {
                }
            }
        }
    }

    /// <summary>The program's side of a gauge test, in its own application domain.</summary>
    public class GaugeRunner : MarshalByRefObject
    {
        DataManager admin;

        /// <summary>Sets up the link to the board; comPort starts the board stand-in unless told not to.</summary>
        public string Init(string disk, bool startBoard)
        {
            admin = new DataManager("admin", new SqlLiteDb(Path.Combine(disk, "DB", "admin.db")), Globals.Logger, true);
            Globals.DataManager = admin;
            Globals.UserManager = new DataManager("user", new SqlLiteDb(Path.Combine(disk, "DB", "user.db")), Globals.Logger, false);
            // while an update runs comPort starts no Communicator.exe
            Globals.UpdateRunning = !startBoard;
            try
            {
                Procedure.InitDevice();
            }
            catch (Exception e)
            {
                throw new InvalidOperationException(e.GetType().Name + ": " + e.Message);
            }
            return Procedure.FirmwareVersion;
        }

        /// <summary>Runs one measurement on a protection class I device under VDE 0701-0702.</summary>
        public string Measure(string kind)
        {
            Procedure procedure;
            int step;
            switch (kind)
            {
                case "RPE": procedure = RPEProcedure.Instance; step = TestProcedure.RPE; break;
                case "RISO": procedure = RISOProcedure.RISO_1.Instance; step = TestProcedure.RISO1; break;
                case "IPE": procedure = IPEProcedure.Instance; step = TestProcedure.IPE; break;
                case "IBer": procedure = IBerProcedure.Instance; step = TestProcedure.IBER; break;
                case "IAbl": procedure = IAblProcedure.Instance; step = TestProcedure.IAbl; break;
                case "PAbl": procedure = PAblProcedure.Instance; step = TestProcedure.PAbl; break;
                case "PRCD": procedure = PRCDProcedure.Instance; step = TestProcedure.PRCDProcedure; break;
                default: procedure = FunctionalProcedure.Instance; step = TestProcedure.FUNKT; break;
            }
            var sequence = new Sequence { Device = new RENRIDOR.Core.Model.App.Device(), Procedures = new List<Procedure>() };
            sequence.Device.RuleSet = RuleSet.VDE_0701_0702;
            sequence.Device.ProtectionClass = ProtectionClass.SK_1;
            sequence.Device.PrcdProcedure = admin.Get<TestProcedure>(TestProcedure.PRCDAC);
            Procedure.IsPRCDCurrent30mA = true;
            procedure.Sequence = sequence;
            procedure.TestProcedure = admin.Get<TestProcedure>(step);
            procedure.Executed = false;

            procedure.Start(0);
            for (int i = 0; i < 50 && !procedure.Executed; i++)
                Thread.Sleep(100);
            Thread.Sleep(500);
            bool measured = procedure.Items.Any(item => item.CurrentMeasure != null);
            bool ok = procedure.IsTestOk;
            procedure.Stop();
            return !measured ? "no values" : ok ? "ok" : "failed";
        }

        /// <summary>
        /// Writes the default blocks as the threshold form does (RPE limit rsl_701 changed), reads
        /// all limits back (AllThresholds compares them byte for byte), then resets the board.
        /// Returns rsl_701 before, after the write and after the reset.
        /// </summary>
        public string WriteDefaultsAndReset(float rsl701)
        {
            string before = RPEThreshold.Instance.RSL_gw_rsl_701.ToString(System.Globalization.CultureInfo.InvariantCulture);
            RPEThreshold.Instance.RSL_gw_rsl_701 = rsl701;
            STSocket[] blocks =
            {
                SystemValues.Instance.DefaultThreshold, RPEThreshold.Instance.DefaultThreshold, RISOThreshold.Instance.DefaultThreshold,
                IABLThreshold.Instance.DefaultThreshold, IBERThreshold.Instance.DefaultThreshold, UAThreshold.Instance.DefaultThreshold,
                KabelThreshold.Instance.DefaultThreshold, PRCDThreshold.Instance.DefaultThreshold, Timings.Instance.DefaultThreshold,
                PRCDDCThreshold.Instance.DefaultThreshold, EVThreshold.Instance.DefaultThreshold
            };
            byte[] written = AllThresholds.Instance.ByteStream;
            foreach (STSocket block in blocks)
                if (!block.WriteRequest.SyncSend())
                    return "write failed";
            RPEThreshold.Instance.RSL_gw_rsl_701 = 0;
            AllThresholds.Instance.InitialThresholds();
            if (!written.SequenceEqual(AllThresholds.Instance.ByteStream))
                return "read back differs";
            string after = RPEThreshold.Instance.RSL_gw_rsl_701.ToString(System.Globalization.CultureInfo.InvariantCulture);

            if (!Procedure.SystemReset.SyncSend())
                return "reset failed";
            Procedure.InitDevice();
            return before + " " + after + " " + RPEThreshold.Instance.RSL_gw_rsl_701.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Starts an RPE measurement of 30 s and stops it once values came in.</summary>
        public string StartAndStop()
        {
            Procedure procedure = RPEProcedure.Instance;
            var sequence = new Sequence { Device = new RENRIDOR.Core.Model.App.Device(), Procedures = new List<Procedure>() };
            sequence.Device.RuleSet = RuleSet.VDE_0701_0702;
            sequence.Device.ProtectionClass = ProtectionClass.SK_1;
            procedure.Sequence = sequence;
            procedure.Executed = false;
            procedure.Start(30);
            for (int i = 0; i < 50 && !procedure.Executed; i++)
                Thread.Sleep(100);
            if (procedure.State.CurrentState != ProcedureState.State.STARTED)
                return "not started";
            procedure.Stop();
            return procedure.State.CurrentState.ToString();
        }
    }
}

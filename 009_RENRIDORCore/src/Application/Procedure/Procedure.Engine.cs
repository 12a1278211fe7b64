using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using RENRIDOR.Core.Application.EV;
using RENRIDOR.Core.Application.GaugeMessage;
using RENRIDOR.Core.Application.Hardware;
using RENRIDOR.Core.Model;

namespace RENRIDOR.Core.Application.Procedure
{
    /// <summary>
    /// The measuring engine of a procedure: the link to the measuring board (control block, commands,
    /// the poll loop that reads control and measured values) and the start, pause and stop of a
    /// measurement.
    /// </summary>
    /// <remarks>
    /// Board ids (the table of Application/EV/MAEV1constants.cs): control block 0x01 (read 0x01, written
    /// 0x81), version 0x10; commands sent as id | 0x80 with an empty payload: start 0x7A, stop 0x7B,
    /// pause 0x7C, system reset 0x7E. The serial number of the device is kept on the board under 0x30.
    /// Control block: byte mess_art (recognition id), byte reserve, byte polarity, byte mess_status,
    /// ushort test time (s), ushort reserve, float gw_1..gw_5 (Threshold1..5), uint rcd_status,
    /// uint rcd_strom (PRCDCurrent).
    /// </remarks>
    public abstract partial class Procedure
    {
        #region Board link

        private const byte STEUER_DAT = 0x01;
        private const byte G_VERS_DAT = 0x10;
        private const byte SERIAL_DAT = 0x30;
        private const int POLL_INTERVAL = 200;

        /// <summary>
        /// A frame from the board: its token and its payload.
        /// </summary>
        public class ProcedureEventArgs : EventArgs
        {
            public ProcedureEventArgs(byte token, byte[] rawData)
            {
                Token = token;
                RawData = rawData;
            }

            public byte Token { get; private set; }
            public byte[] RawData { get; private set; }
        }

        /// <summary>
        /// Raised for every frame the board answers; the senders and receivers pick theirs by token.
        /// </summary>
        public static event EventHandler<ProcedureEventArgs> Received;

        public static readonly object syncProcedure = new object();

        public static List<IProcedureValue> ControlValues { get; private set; }

        private static ProcedureSender _controlSender;

        /// <summary>
        /// Sends the control block; the polarity is taken from MeasurePolarity at each use.
        /// </summary>
        public static ProcedureSender ControlSender
        {
            get
            {
                GetControlValue<byte>("polaritaet").Value = (byte)(MeasurePolarity ? 1 : 0);
                return _controlSender;
            }
            set { _controlSender = value; }
        }

        public static ProcedureReceiver ControlReceiver { get; set; }
        public static ProcedureSender SystemReset { get; set; }
        private static ProcedureSender StartSender { get; set; }
        private static ProcedureSender StopSender { get; set; }
        private static ProcedureSender PauseSender { get; set; }

        static Procedure()
        {
            ControlValues = new List<IProcedureValue>
            {
                new ProcedureValue<byte>(0, "mess_art"),
                new ProcedureValue<byte>(0, "reserve_1"),
                new ProcedureValue<byte>(0, "polaritaet"),
                new ProcedureValue<byte>(0, "mess_status"),
                new ProcedureValue<ushort>(0, "test_zeit"),
                new ProcedureValue<ushort>(0, "reserve_2"),
                new ProcedureValue<float>(0, "gw_1"),
                new ProcedureValue<float>(0, "gw_2"),
                new ProcedureValue<float>(0, "gw_3"),
                new ProcedureValue<float>(0, "gw_4"),
                new ProcedureValue<float>(0, "gw_5"),
                new ProcedureValue<uint>(0, "rcd_status"),
                new ProcedureValue<uint>(0, "rcd_strom")
            };
            GaugePort.Instance.CheckProtocol += OnBoardFrame;
            _controlSender = new ProcedureSender("Steuerdaten", STEUER_DAT, ControlValues);
            ControlReceiver = new ProcedureReceiver("Steuerdaten", STEUER_DAT, ControlValues);
            ControlReceiver.ValuesReceived += (sender, e) =>
            {
                Procedure procedure = current;
                if (procedure != null && ProcedureActive)
                    procedure.OnControlValuesReceive(e);
            };
            SystemReset = new ProcedureSender("SystemReset", MAEV1constants.RecognitionIds.Control.SYSTEM_RESET);
            StartSender = new ProcedureSender("StartMessung", MAEV1constants.RecognitionIds.Control.START_MESS);
            StopSender = new ProcedureSender("StopMessung", MAEV1constants.RecognitionIds.Control.STOP_MESS);
            PauseSender = new ProcedureSender("UnterbrechungMessung", MAEV1constants.RecognitionIds.Control.UNTERBR_MESS);
        }

        private static bool OnBoardFrame(object sender, GaugePort.CheckProtocolEventArgs e)
        {
            if (e.Bytes == null || e.Bytes.Length < GaugePort.OVERHEAD_SIZE)
                return false;
            EventHandler<ProcedureEventArgs> handler = Received;
            if (handler != null)
                handler(null, new ProcedureEventArgs(e.Bytes[0], ProcedureReceiver.extractBytesReceived(e.Bytes)));
            return true;
        }

        public static ProcedureValue<T> GetControlValue<T>(string ident)
        {
            return ControlValues.Single(v => v.Ident == ident) as ProcedureValue<T>;
        }

        /// <summary>
        /// Firmware version of the measuring board, read by InitDevice.
        /// </summary>
        public static string FirmwareVersion { get; set; } = "";

        private static byte[] Request(byte id, byte[] payload = null)
        {
            lock (Telveren.Globals.communicationSync)
            {
                return ProcedureReceiver.extractBytesReceived(GaugePort.Instance.SendProtocol(id, payload, true));
            }
        }

        /// <summary>
        /// Creates the procedures once; each constructor publishes itself as its class's Instance.
        /// </summary>
        private static void CreateProcedures()
        {
            Func<Procedure>[] constructors =
            {
                () => new RPEProcedure(), () => new RISOProcedure.RISO_1(), () => new RISOProcedure.RISO_2(),
                () => new RISOProcedure.RISO_3(), () => new RISOProcedure.RISO_4(), () => new RISOProcedure.RISO_Out(),
                () => new IPEProcedure(), () => new IBerProcedure(), () => new IBerAusgProcedure(), () => new IAblProcedure(),
                () => new PAblProcedure(), () => new PELVProcedure(), () => new SchwProcedure(), () => new KabelProcedure(),
                () => new LNPEProcedure(), () => new ContinuityProcedure(), () => new VerbrProcedure(), () => new SPGPEProcedure(),
                () => new FunctionalProcedure(), () => new PRCDProcedure(), () => new PRCDDCProcedure(), () => new EVProcedure()
            };
            foreach (Func<Procedure> create in constructors)
            {
                try
                {
                    create();
                }
                catch (Exception ex)
                {
                    Telveren.Globals.Logger.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Sets up the procedures and the link to the measuring board: the threshold blocks, the
        /// firmware version and the limits the board holds (read and checked by AllThresholds).
        /// </summary>
        public static void InitDevice()
        {
            lock (syncProcedure)
            {
                if (AllThresholds.Instance == null)
                {
                    new SystemValues();
                    new RPEThreshold();
                    new RISOThreshold();
                    new IABLThreshold();
                    new IBERThreshold();
                    new UAThreshold();
                    new KabelThreshold();
                    new PRCDThreshold();
                    new Timings();
                    new PRCDDCThreshold();
                    new EVThreshold();
                    new AllThresholds();
                }
                if (RPEProcedure.Instance == null)
                    CreateProcedures();
                FirmwareVersion = Encoding.ASCII.GetString(Request(G_VERS_DAT)).TrimEnd('\0');
                AllThresholds.Instance.InitialThresholds();
            }
        }

        public static string GetDeviceSerialNumber()
        {
            return Encoding.ASCII.GetString(Request(SERIAL_DAT)).TrimEnd('\0');
        }

        public static void SetDeviceSerialNumber(string serial)
        {
            if (Request(SERIAL_DAT | ProcedureSender.WRITE, Encoding.ASCII.GetBytes(serial ?? "")).Length != 1)
                throw new ProcedureException("Seriennummer konnte nicht geschrieben werden.");
        }

        #endregion

        #region Current procedure and limits

        public static Procedure current { get; set; }

        public static float Threshold1 { get; set; }
        public static float Threshold2 { get; set; }
        public static float Threshold3 { get; set; }
        public static float Threshold4 { get; set; }
        public static float Threshold5 { get; set; }

        /// <summary>Test time of the running measurement in seconds, 0 = until stopped.</summary>
        public static int TargetTime { get; set; }

        /// <summary>Seconds the running measurement has been measuring.</summary>
        public static int ActualTime { get; set; }

        #endregion

        #region Values

        public List<MeasuredValue> Items { get; set; }
        public List<IProcedureValue> MeasuredValues { get; set; }
        public List<IProcedureValue> Values { get { return MeasuredValues; } set { MeasuredValues = value; } }
        public ProcedureState State { get; set; } = new ProcedureState();
        public bool isValid { get; set; }
        public bool Executed { get; set; }
        public int PRCDCurrent { get; set; }

        public ProcedureValue<T> GetMeasureValue<T>(string ident)
        {
            return MeasuredValues.Single(v => v.Ident == ident) as ProcedureValue<T>;
        }

        /// <summary>
        /// True when every item is within its limits.
        /// </summary>
        public bool IsTestOk
        {
            get
            {
                return Items != null && Items.All(item => !item.IsBool && !item.IsFloat || item.IsValueGood);
            }
        }

        private ProcedureReceiver measureReceiver;

        private ProcedureReceiver MeasureReceiver
        {
            get
            {
                if (measureReceiver == null)
                {
                    measureReceiver = new ProcedureReceiver(Name, RecognitionId, MeasuredValues);
                    measureReceiver.ValuesReceived += OnMeasureValuesReceive;
                }
                return measureReceiver;
            }
        }

        public void OnMeasureValuesReceive(object sender, ProcedureReceiver.ValuesReceivedEventArgs e)
        {
            RaiseValuesReceivedEvent(e);
        }

        #endregion

        #region Overridables

        public virtual byte RecognitionId { get { return 0; } }
        public virtual string Name { get { return GetType().Name; } set { } }

        /// <summary>Sets the items and the limits (Threshold1..5) before the control block goes out.</summary>
        protected virtual void OnPreSetControlValues()
        {
        }

        public virtual void OnControlValuesReceive(ProcedureReceiver.ValuesReceivedEventArgs e)
        {
        }

        public virtual void OnMeasureValuesReceive(ProcedureReceiver.ValuesReceivedEventArgs e)
        {
        }

        public virtual void OnStop()
        {
        }

        #endregion

        #region Start, pause, stop

        private Thread pollThread;
        private readonly Stopwatch measureTime = new Stopwatch();

        private static void SendCommand(ProcedureSender command)
        {
            for (int i = 0; i < 3; i++)
                if (command.SyncSend(1000, true))
                    return;
            throw new ProcedureException("Die Messplatine antwortet nicht (" + command.Name + ").") { Echo = true };
        }

        /// <summary>
        /// Starts the measurement: sets the items and limits, sends the control block and the start
        /// command, then polls the board until the test time has passed or the measurement is stopped.
        /// With superSoftReset the values measured so far are kept (a paused measurement continues).
        /// </summary>
        public virtual void Start(ushort targetTime = 0, bool skipGridWarning = false, bool superSoftReset = false, bool forceStart = false, bool clawInput = false)
        {
            lock (syncProcedure)
            {
                Procedure previous = current;
                if (previous != null && previous != this && previous.State.CurrentState != ProcedureState.State.STOPPED)
                    previous.Stop();

                current = this;
                isValid = true;
                ClearMeasuredValues(superSoftReset);
                if (!superSoftReset)
                {
                    measureTime.Reset();
                    ActualTime = 0;
                }
                SetMeasureMethod();
                OnPreSetControlValues();
                if (!superSoftReset && Items != null)
                    Items.ForEach(item => item.Reset());
                LastBitMask = (long)BitMask;
                LastBitMask_2 = (long)BitMask_2;
                LastBitMask_EV = (long)BitMask_EV;
                LastBitMask_Fehlertest = (long)BitMask_Fehlertest;

                TargetTime = targetTime;
                GetControlValue<byte>("mess_art").Value = RecognitionId;
                GetControlValue<byte>("mess_status").Value = 0;
                GetControlValue<ushort>("test_zeit").Value = targetTime;
                GetControlValue<float>("gw_1").Value = Threshold1;
                GetControlValue<float>("gw_2").Value = Threshold2;
                GetControlValue<float>("gw_3").Value = Threshold3;
                GetControlValue<float>("gw_4").Value = Threshold4;
                GetControlValue<float>("gw_5").Value = Threshold5;
                GetControlValue<uint>("rcd_status").Value = 0;
                GetControlValue<uint>("rcd_strom").Value = (uint)PRCDCurrent;
                SendCommand(ControlSender);
                SendCommand(StartSender);

                ProcedureActive = true;
                measureTime.Start();
                State.CurrentState = ProcedureState.State.STARTED;
                if (pollThread == null || !pollThread.IsAlive)
                {
                    pollThread = new Thread(Poll) { IsBackground = true, Name = "Procedure " + Name };
                    pollThread.Start();
                }
            }
        }

        private void Poll()
        {
            while (current == this && State.CurrentState != ProcedureState.State.STOPPED)
            {
                if (State.CurrentState == ProcedureState.State.STARTED)
                {
                    ControlReceiver.SyncRecv();
                    MeasureReceiver.SyncRecv();
                    ActualTime = (int)(measureTime.ElapsedMilliseconds / 1000);
                    // the EV test plan ends the measurement by clearing ProcedureActive (Maev1TestPlanSequencer)
                    if ((!ProcedureActive || (TargetTime > 0 && ActualTime >= TargetTime)) && State.CurrentState == ProcedureState.State.STARTED)
                    {
                        Stop();
                        break;
                    }
                }
                Thread.Sleep(POLL_INTERVAL);
            }
        }

        /// <summary>
        /// Holds the measurement (or ends it, for a procedure that stops on pause); Start with
        /// superSoftReset continues it.
        /// </summary>
        public void Pause()
        {
            lock (syncProcedure)
            {
                if (State.CurrentState != ProcedureState.State.STARTED)
                    return;
                if (StopOnPause)
                {
                    Stop();
                    return;
                }
                SendCommand(PauseSender);
                measureTime.Stop();
                State.CurrentState = ProcedureState.State.PAUSED;
            }
        }

        /// <summary>
        /// Ends the measurement: sends the stop command and keeps the values read last.
        /// </summary>
        public virtual void Stop()
        {
            lock (syncProcedure)
            {
                try
                {
                    SendCommand(StopSender);
                }
                catch (ProcedureException ex)
                {
                    // The measurement ends here whether or not the board confirms the stop.
                    Telveren.Globals.Logger.LogException(ex);
                }
                measureTime.Stop();
                ProcedureActive = false;
                State.CurrentState = ProcedureState.State.STOPPED;
                OnStop();
                if (Items != null)
                    Items.ForEach(item => item.RefreshData());
            }
        }

        #endregion
    }
}

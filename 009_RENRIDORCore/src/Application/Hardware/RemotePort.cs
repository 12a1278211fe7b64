/*
 * Wraps a serial port as a process-wide singleton for a remote-control protocol. The port is
 * rebuilt through Create and otherwise reached lazily through Instance. Incoming bytes are
 * appended to a fixed buffer under a per-instance lock and offered in turn to each registered
 * TryParseHandler, and the first handler that returns true consumes the buffer. If no handler
 * accepts the bytes, a one-shot timer fires 300 ms later; if bytes are still pending then, it
 * clears them and sends an "unknown command" error through RemoteProtocol. Create carries
 * registered handlers over to the replacement port, and Write splits outgoing data into 1024-byte
 * blocks with waits sized to the baud rate.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Telveren;
using RENRIDOR.Core.Application.Remote;

namespace RENRIDOR.Core.Application.Hardware
{
    /// <summary>
    /// serial port for remote control
    /// </summary>
    public class RemotePort : SerialPort
    {
        /// <summary>
        /// portname eView5 Remote-Port for EFUS-Debug
        /// </summary>
        public const string EFUS_DEBUG_PORT_NAME = "COM1";
        /// <summary>
        /// DEBUG_PORT_NAME replaces any requested port name whenever
        /// Globals.SimulateCeNotWorkingAtPC is set, as the constructor shows.
        /// </summary>
        public const string DEBUG_PORT_NAME = "COM8";
        public const string PORT_NAME = "COM2";

        /// <summary>
        /// portname of eView5 Remote-Port on USB 1.
        /// </summary>
        public const string PORT_NAME_USB = "COM5";

        /// <summary>
        /// portname of eView5 Remote-Port on USB 2.
        /// </summary>
        public const string PORT_NAME_USB2 = "COM6";

        /// <summary>
        /// Only one of these two rates is used, chosen by speed_rate at the moment a port is
        /// constructed.
        /// </summary>
        public const int HIGH_BAUD_RATE = 115200;
        public const int BAUD_RATE = 9600;
        public const Parity PARITY_BIT = Parity.None;
        public const byte DATA_BIT = 8;
        public const StopBits STOP_BIT = StopBits.One;

        /// <summary>
        /// recvIndex is the next free slot in recvBuffer; the data handler and the timer callback
        /// touch both only while holding sync.
        /// </summary>
        private byte[] recvBuffer = new byte[GaugePort.BUFFERSIZE];
        private int recvIndex;

        private object sync = new object();

        private static volatile RemotePort remotePort;

        // events
        public delegate bool TryParseHandler(byte[] data);

        /// <summary>
        /// Public backing field of the OnReceive event; Create reads its invocation list to move
        /// subscribers to a new port.
        /// </summary>
        public TryParseHandler _OnReceive;

        private static bool highSpeedRate;

        /// <summary>
        /// Read only by the constructor, so changing it affects the baud rate only of the next port
        /// built by Create.
        /// </summary>
        public static bool speed_rate
        {
            get { return highSpeedRate; }
            set { highSpeedRate = value; }
        }

        /// <summary>
        /// One-shot timer that calls CheckSerialData; it is created only after Open succeeds.
        /// </summary>
        private Timer checkTimer;

        private Timer Timer
        {
            get { return checkTimer; }
            set { checkTimer = value; }
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="portName">serial port</param>
        private RemotePort(string portName) :
            base(Globals.SimulateCeNotWorkingAtPC ? DEBUG_PORT_NAME : portName,
            speed_rate ? HIGH_BAUD_RATE : BAUD_RATE, PARITY_BIT, DATA_BIT, STOP_BIT)
        {
            DataReceived += OnSerialDataReceived;
            PinChanged += OnSerialPinChanged;
            ErrorReceived += OnSerialErrorReceived;
            // If Open throws, the failure is only logged and the remaining setup steps are
            // skipped, but the object is still constructed and stored by Create.
            try
            {
                Open();
                Timer = new Timer(CheckSerialData);
                // ShortenTimeouts cuts both the read and the write timeout from 2000 ms to 5 ms.
                ReadTimeout = Telveren.Environment.ShortenTimeouts ? 5 : 2000;
                WriteTimeout = Telveren.Environment.ShortenTimeouts ? 5 : 2000;
                SerialReceiver.Start(this);
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Static lock that guards creation and replacement of the singleton; the static
        /// constructor sets it, so it exists before any Create call.
        /// </summary>
        private static object syncRoot;

        public static object Sync
        {
            get { return syncRoot; }
            private set { syncRoot = value; }
        }

        static RemotePort()
        {
            Sync = new object();
        }

        public static RemotePort Create(string portName
            = PORT_NAME
            )
        {
            lock (Sync)
            {
                // Subscribers of the old port are saved here and re-added to the new one, so
                // callers that registered once keep receiving data after a reconnect.
                Delegate[] handlers = null;
                if (remotePort != null)
                {
                    if (remotePort._OnReceive != null) handlers = remotePort._OnReceive.GetInvocationList();
                    try
                    {
                        // A close failure is logged and then ignored; finally drops the old
                        // reference either way, so a new port is always built.
                        remotePort.Close();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            Globals.Logger.LogException(ex);
                            if (ex.Message != "IOException")
                                Globals.Logger.Debug("ERROR: closing port " + ex.Message);
                        }
                        catch (Exception e)
                        {
                            Globals.Logger.LogException(e);
                        }
                    }
                    finally
                    {
                        remotePort = null;
                    }
                }

                remotePort = new RemotePort(portName);
                if (handlers != null)
                {
                    foreach (var handler in handlers)
                    {
                        remotePort.OnReceive += (TryParseHandler)handler;
                    }
                }
            }
            return Instance;
        }

        public static RemotePort Instance
        {
            get
            {
                // Lazy creation uses the default PORT_NAME; this null check runs outside the lock,
                // while Create itself locks Sync.
                if (remotePort == null) Create();
                return remotePort;
            }
            private set
            {
                lock (Sync) remotePort = value;
            }
        }

        public static void CloseHandleManual()
        {
            try
            {
                if (Instance != null) Instance.Close();
                // Clearing through the private setter takes Sync, so the next read of Instance
                // builds a new port on PORT_NAME.
                Instance = null;
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Blocks the caller: before each block it polls every 5 ms until the driver's output queue
        /// is empty, then sleeps for the estimated transmission time. For example, 100 bytes at
        /// 9600 baud give 100*8*1000/9600 = 83 ms in integer math, plus 30, so 113 ms of waiting
        /// after one write.
        /// </summary>
        public void Write(byte[] data)
        {
            const int SEND_BLOCK_MAX_LEN = 1024;
            int sendIndex = 0;
            while (sendIndex < data.Length)
            {
                while (base.BytesToWrite > 0)
                {
                    new ManualResetEvent(false).WaitOne(5);
                }
                int timeout = (data.Length - sendIndex) * 8 * 1000 / base.BaudRate + 30; //bytelength*bits/baudrate=time in seconds; *1000=>millisecs;+inter-byte timeout
                int sendLen = Math.Min(data.Length - sendIndex, SEND_BLOCK_MAX_LEN);
                // Skip/Take copies at most one block starting at sendIndex, and sendLen equals its
                // length, so the final, shorter block is written in full.
                base.Write(data.Skip(sendIndex).Take(SEND_BLOCK_MAX_LEN).ToArray(), 0, sendLen);
                new ManualResetEvent(false).WaitOne(timeout);
                sendIndex += SEND_BLOCK_MAX_LEN;
            }
        }

        /// <summary>
        /// checks whether smth came over the line after enough time should passed.
        /// </summary>
        /// <param name="state">status</param>
        private void CheckSerialData(object state)
        {
            // Runs on a timer thread, so it takes the same lock as the data handler; a non-zero
            // recvIndex means bytes arrived that no handler accepted within 300 ms.
            lock (sync)
            {
                if (recvIndex != 0)
                {
                    ClearRecvBuffer();
                    RemoteProtocol.Error.Send("unknown command");
                }
            }
        }


        /// <summary>
        /// Event Handler receives serial data.
        /// It calls delegate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSerialDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                lock (sync)
                {
                    int index = 0;
                    // Only the bytes already queued when the event fires are read here; bytes that
                    // arrive later raise another event.
                    int noOfBytes = BytesToRead;
                    string bytes = "";
                    bool found = false;
                    for (index = 0; index < noOfBytes; index++)
                    {
                        byte readVal = (byte)base.ReadByte();
                        bytes += (bytes.Length == 0 ? "" : "-") + readVal.ToString("X2");
                        recvBuffer[recvIndex++] = readVal;
                        // When the buffer end is reached, everything collected so far is dropped
                        // and filling restarts at index 0, so a message longer than the buffer is
                        // never delivered whole.
                        if (recvIndex >= recvBuffer.Length)
                        {
                            ClearRecvBuffer();
                            Globals.Logger.Warn("GaugePort Recv-Buffer Overflow " + e.EventType);
                        }
                    }

                    var receiveEvent = _OnReceive;
                    if (receiveEvent != null)
                        foreach (var rec in receiveEvent.GetInvocationList())
                        {
                            var handler = (TryParseHandler)rec;
                            // Each handler sees the whole buffer, including zeroed slots past
                            // recvIndex, and must find the end of the message itself; invocation
                            // order decides which parser wins.
                            if (handler(recvBuffer))
                            {
                                ClearRecvBuffer();
                                found = true;
                                break;
                            }
                        }

                    if (!found)
                    {
                        // Every data event without a match restarts the 300 ms due time (a period
                        // of -1 means no repetition), so the error is sent only after the line has
                        // been quiet that long.
                        Timer.Change(300, -1);//delayed check for undefined Commands
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Event Handler for serial Pin events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ex"></param>
        private void OnSerialPinChanged(object sender, SerialPinChangedEventArgs ex)
        {
            Globals.Logger.Warn("Remote GaugePort Pin-Change with " + ex);
        }

        /// <summary>
        /// Event Handler encountering an error
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ex"></param>
        private void OnSerialErrorReceived(object sender, SerialErrorReceivedEventArgs ex)
        {
            try
            {
                Globals.Logger.Error("GaugePort Error " + ex.EventType);
                ClearRecvBuffer();
            }
            catch (Exception e)
            {
                Globals.Logger.LogException(e);
            }
        }

        /// <summary>
        /// clears recieve buffer.
        /// </summary>
        public void ClearRecvBuffer()
        {
            try
            {
                recvIndex = 0;
                // DiscardInBuffer also drops bytes still waiting in the driver, not only the
                // copied ones, so the start of a following message is lost as well.
                DiscardInBuffer();
                Array.Clear(recvBuffer, 0, recvBuffer.Length);
            }
            catch (Exception e)
            {
                try
                {
                    Globals.Logger.LogException(e);
                    Globals.Logger.Warn("ClearRecvBuffer exception with message " + e.Message + " and type " + e.GetType().Name);
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                }
            }
        }

        /// <summary>
        /// event delegate. called when data sets arrive.
        /// </summary>
        public event TryParseHandler OnReceive
        {
            // Adding or removing a handler goes straight to the public _OnReceive field, so
            // subscribers added through either path share one list.
            add { _OnReceive += value; }
            remove { _OnReceive -= value; }
        }
    }
}

/*
 * Talks to an external device over either the FTD2XX driver or a SerialPort, using frames of
 * token, big-endian length, payload and a 16-bit sum checksum. The public Get, Set and Start
 * methods go through SendProtocolToQueue, which queues a request, starts the Maev1Communicator
 * worker if needed and waits for that same object to come back carrying the reply. The worker
 * opens the transport on demand, retries sends, adds keep-alive frames and closes an idle port. On
 * the SerialPort path SendProtocol, Send and sendDataReceiveAnswer run one exchange, and repeated
 * failures reconnect through ReconnectUSB or ConnectUSB. Queues, flags, port and receive buffer
 * are static and shared by all instances.
 */
using static Telveren.Globals;
using Microsoft.Win32;
using RENRIDOR.Core.Application.EV;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Linq;
using System.IO.Ports;
using System.Diagnostics;
using RENRIDOR.Core.Models.MA_EV_1;


namespace MAEV1Communication
{
    public partial class MAEV1communication
    {
        #region Fields & Defines
        /// <summary>
        /// Baud-rate codes for the FTD2XX calls; each value equals the rate in bits per second.
        /// FTD_OpenComPort passes only FT_BAUD_115200, which matches BaudRate on the SerialPort
        /// path.
        /// </summary>
        public const uint FT_BAUD_300 = 300;
        public const uint FT_BAUD_600 = 600;
        public const uint FT_BAUD_1200 = 1200;
        public const uint FT_BAUD_2400 = 2400;
        public const uint FT_BAUD_4800 = 4800;
        public const uint FT_BAUD_9600 = 9600;
        public const uint FT_BAUD_14400 = 14400;
        public const uint FT_BAUD_19200 = 19200;
        public const uint FT_BAUD_38400 = 38400;
        public const uint FT_BAUD_57600 = 57600;
        public const uint FT_BAUD_115200 = 115200;
        public const uint FT_BAUD_230400 = 230400;
        public const uint FT_BAUD_460800 = 460800;
        public const uint FT_BAUD_921600 = 921600;
        /// <summary>
        /// Flag bits for FT_ListDevices. FT_LIST_NUMBER_ONLY asks only for the device count.
        /// ListUnopenDevices stores FT_LIST_ALL in dwListDescFlags, and FTD_OpenComPort masks
        /// FT_LIST_ALL out of that field to choose between opening by index and opening by
        /// description.
        /// </summary>
        public const UInt32 FT_LIST_NUMBER_ONLY = 0x80000000;
        public const UInt32 FT_LIST_BY_INDEX = 0x40000000;
        public const UInt32 FT_LIST_ALL = 0x20000000;

        /// <summary>
        /// dwFlags values for FT_OpenEx; FTD_OpenComPort uses FT_OPEN_BY_DESCRIPTION whenever it
        /// opens by the description string.
        /// </summary>
        public const uint FT_OPEN_BY_SERIAL_NUMBER = 1;
        public const uint FT_OPEN_BY_DESCRIPTION = 2;

        /// <summary>
        /// Data-bit, stop-bit and parity codes for FT_SetDataCharacteristics. The port is set to 8
        /// data bits, 1 stop bit and no parity, the same 8N1 setting that CreateOpenComPort gives
        /// the SerialPort.
        /// </summary>
        public const Byte FT_BITS_8 = 8;
        public const Byte FT_BITS_7 = 7;
        public const Byte FT_BITS_6 = 6;
        public const Byte FT_BITS_5 = 5;
        public const Byte FT_STOP_BITS_1 = 0;
        public const Byte FT_STOP_BITS_1_5 = 1;
        public const Byte FT_STOP_BITS_2 = 2;
        public const Byte FT_PARITY_NONE = 0;
        public const Byte FT_PARITY_ODD = 1;
        public const Byte FT_PARITY_EVEN = 2;
        public const Byte FT_PARITY_MARK = 3;
        public const Byte FT_PARITY_SPACE = 4;

        /// <summary>
        /// Flow-control codes. FT_FLOW_NONE is cast to char at the call site because the
        /// FT_SetFlowControl import declares that parameter as char.
        /// </summary>
        public const UInt16 FT_FLOW_NONE = 0x0000;
        public const UInt16 FT_FLOW_RTS_CTS = 0x0100;
        public const UInt16 FT_FLOW_DTR_DSR = 0x0200;
        public const UInt16 FT_FLOW_XON_XOFF = 0x0400;

        /// <summary>
        /// Purge mask bits. ORed together they give 3, which clears both the receive and the
        /// transmit buffer, as FTD_OpenComPort and FTD_ResetPort do.
        /// </summary>
        public const Byte FT_PURGE_RX = 1;
        public const Byte FT_PURGE_TX = 2;

        public const uint FT_EVENT_RXCHAR = 1;
        public const uint FT_EVENT_MODEM_STATUS = 2;

        /// <summary>
        /// Millisecond timeouts passed to FT_SetTimeouts. The worker also reuses FT_WRITE_TIMEOUT
        /// as a one-second idle sleep, and FTD_ClosePort waits FT_READ_TIMEOUT before FT_Close,
        /// which is as long as a single read may block.
        /// </summary>
        public const int FT_WRITE_TIMEOUT = 1000;
        public const int FT_READ_TIMEOUT = 2000;

        /// <summary>
        /// Millisecond timeouts set on the SerialPort before every write in sendDataReceiveAnswer.
        /// A ReadByte that finds no data within ReadTimeout throws TimeoutException.
        /// </summary>
        public const int WriteTimeout = 300;
        public const int ReadTimeout = 1500;

        public const int BaudRate = 115200;

        /// <summary>
        /// Frame layout in bytes: token (1), big-endian payload length (2), payload, big-endian
        /// checksum (2). So OVERHEAD_SIZE is 5, and a frame with a 3-byte payload is 8 bytes long.
        /// </summary>
        public const int TOKEN_SIZE = 1;
        public const int LENGTH_SIZE = 2;
        public const int CHECKSUM_SIZE = 2;
        /// <summary>
        /// Fixed widths of the text fields in the SetMaEv1Info payload: 12 + 8 + 64 = 84 bytes in
        /// total.
        /// </summary>
        public const int SNR_SIZE = 12;
        public const int TNR_SIZE = 8;
        public const int BEZ_SIZE = 64;
        public const int HW_SIZE = 6;
        public const int SW_SIZE = 8;
        public const int PRC_SIZE = 6;
        public const int HEADER_SIZE = TOKEN_SIZE + LENGTH_SIZE;
        public const int TAIL_SIZE = CHECKSUM_SIZE;
        public const int OVERHEAD_SIZE = HEADER_SIZE + TAIL_SIZE;

        /// <summary>
        /// Seconds. The worker closes an idle port 60 s after the last real exchange and sends a
        /// keep-alive frame 3 s after the last exchange of any kind.
        /// </summary>
        public const int addTimeForClosingPort = 60;
        public const int addTimeForNextKeepAliveMsg = 3;

        /// <summary>
        /// dwListDescFlags decides the FTD open mode (see FTD_OpenComPort). m_hPort holds the
        /// FTD2XX handle, with 0 meaning none: FTD_OpenComPort opens only while it is 0, and
        /// FTD_ClosePort sets it back to 0. fContinue is set on open and cleared on close.
        /// </summary>
        protected uint dwListDescFlags;
        protected uint m_hPort;
        protected bool fContinue;

        /// <summary>
        /// Static and volatile, so all instances and threads share one SerialPort object.
        /// portSecureClose sets it to null and CreateOpenComPort replaces it.
        /// </summary>
        private static volatile SerialPort port;
        private static Timer timer;

        /// <summary>
        /// Filled by ListUnopenDevices with one entry per attached FTD2XX device.
        /// </summary>
        protected List<string> cmbDevList = new List<string>();

        #endregion
        /// <summary>
        /// When true, SendProtocol logs each frame it sends and each reply it receives as a hex
        /// string.
        /// </summary>
        public Boolean MAEV1COMDebug = false;

        /// <summary>
        /// Bit flags for the vehicle-side faults. cp_error_string maps UI labels onto them, and
        /// StartErrorEV uses the first three values as bits 0x01, 0x02 and 0x04 of its fault mask.
        /// </summary>
        private enum ErrorElectroVehicle : ushort
        {
            error_E_discon = 1,
            error_PE_Open_discon = 2,
            error_Di_Short_discon = 4,
            error_E_time = 8,
            error_PE_Open_time = 16,
            error_Di_Short_time = 32
        }

        /// <summary>
        /// Bit flags for the station-side faults. StartErrorEV sets its own bits, 0x0040 to 0x2000,
        /// for faults of the same names instead of these values.
        /// </summary>
        private enum ErrorChargerStation : ushort
        {
            L1_open = 1,
            L2_open = 2,
            L3_open = 4,
            N_open = 8,
            PE_open = 16,
            L_PE_1MOhm = 32
        }

        private delegate void ConnectUSBCallback();

        /// <summary>
        /// Fault-test settings passed to StartErrorEV. Only the first flag that is set, in
        /// StartErrorEV's priority order, takes effect. The *_time flags pick their own timeout
        /// field; every other case sends timeout_in_ms. Each timeout is sent to the device as two
        /// bytes, unchanged.
        /// </summary>
        public class Fehlertest
        {
            public Boolean L1_open = false;
            public Boolean L2_open = false;
            public Boolean L3_open = false;
            public Boolean N_open = false;
            public Boolean PE_open = false;
            public Boolean L_PE_1MOhm = false;

            public Boolean E_discon = false;
            public Boolean PE_Open_discon = false;
            public Boolean Di_Short_discon = false;
            public Boolean E_time = false;
            public Boolean PE_Open_time = false;
            public Boolean Di_Short_time = false;
            public UInt16 timeout_in_ms = 5000;
            public UInt16 timeout_PE_Open = 100;
            public UInt16 timeout_Mode_E = 3000;
            public UInt16 timeout_diode_Short = 3000;

            public bool Schuko_L_open = false;
            public bool Schuko_N_open = false;
        }

        /// <summary>
        /// Limit in milliseconds for one try in sendDataReceiveAnswer to collect a complete reply.
        /// With three tries, a silent device costs about 5.7 s before null is returned.
        /// </summary>
        private int WAIT_MESSAGE_TIMEOUT = 1900;

        #region FTD

        // FTD2XX API Functions
        private enum FT_STATUS
        {
            /// <summary>
            /// Status codes returned by every FTD2XX import. FT_OK is 0 and the rest count upward
            /// in declaration order, so their numbers depend on this order matching the native
            /// library's codes.
            /// </summary>
            FT_OK = 0,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            FT_DEVICE_NOT_OPENED_FOR_ERASE,
            FT_DEVICE_NOT_OPENED_FOR_WRITE,
            FT_FAILED_TO_WRITE_DEVICE,
            FT_EEPROM_READ_FAILED,
            FT_EEPROM_WRITE_FAILED,
            FT_EEPROM_ERASE_FAILED,
            FT_EEPROM_NOT_PRESENT,
            FT_EEPROM_NOT_PROGRAMMED,
            FT_INVALID_ARGS,
            FT_OTHER_ERROR
        };

        /// <summary>
        /// Native FTD2XX entry points. Handles are marshalled as UInt32 and buffers as IntPtr. The
        /// two FT_ListDevices overloads differ in their first argument: a pointer that receives the
        /// count for FT_LIST_NUMBER_ONLY, or a device index for FT_LIST_BY_INDEX.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_ListDevices(IntPtr pvArg1, IntPtr pvArg2, UInt32 dwFlags);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_ListDevices(UInt32 pvArg1, IntPtr pvArg2, UInt32 dwFlags);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Open(UInt32 uiPort, ref uint ftHandle);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_OpenEx(IntPtr pvArg1, UInt32 dwFlags, ref uint ftHandle);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Close(UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Read(UInt32 ftHandle, IntPtr lpBuffer, UInt32 dwBytesToRead, ref UInt32 lpdwBytesReturned);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Write(UInt32 ftHandle, IntPtr lpBuffer, UInt32 dwBytesToWrite, ref UInt32 lpdwBytesWritten);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetBaudRate(UInt32 ftHandle, UInt32 dwBaudRate);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetDataCharacteristics(UInt32 ftHandle, Byte uWordLength, Byte uStopBits, Byte uParity);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetFlowControl(UInt32 ftHandle, char usFlowControl, Byte uXon, Byte uXoff);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetDtr(UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_ClrDtr(UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetRts(UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_ClrRts(UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_GetModemStatus(UInt32 ftHandle, ref UInt32 lpdwModemStatus);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetChars(UInt32 ftHandle, Byte uEventCh, Byte uEventChEn, Byte uErrorCh, Byte uErrorChEn);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Purge(UInt32 ftHandle, UInt32 dwMask);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetTimeouts(UInt32 ftHandle, UInt32 dwReadTimeout, UInt32 dwWriteTimeout);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_GetQueueStatus(UInt32 ftHandle, ref UInt32 lpdwAmountInRxQueue);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetBreakOn(UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetBreakOff(UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_GetStatus(UInt32 ftHandle, ref UInt32 lpdwAmountInRxQueue, ref UInt32 lpdwAmountInTxQueue, ref UInt32 lpdwEventStatus);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetEventNotification(UInt32 ftHandle, UInt32 dwEventMask, IntPtr pvArg);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_ResetDevice(UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetDivisor(UInt32 ftHandle, char usDivisor);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_GetLatencyTimer(UInt32 ftHandle, ref byte pucTimer);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetLatencyTimer(UInt32 ftHandle, byte ucTimer);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_GetBitMode(UInt32 ftHandle, ref byte pucMode);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetBitMode(UInt32 ftHandle, byte ucMask, byte ucEnable);
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetUSBParameters(UInt32 ftHandle, UInt32 dwInTransferSize, UInt32 dwOutTransferSize);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_ResetPort(UInt32 ftHandle);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_CyclePort(UInt32 ftHandle);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_RestartInTask(UInt32 ftHandle);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_StopInTask(UInt32 ftHandle);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetResetPipeRetryCount(UInt32 ftHandle, UInt32 dwCount);

        /// <summary>
        /// FT_Reload takes a vendor and product ID pair rather than a handle; FTD_ResetPort calls
        /// it after the port is closed.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Reload(UInt16 wVID, UInt16 wPID);

        #endregion
        public String selected_port = "";
        /// <summary>
        /// Parses replies. Each reading method hands the raw reply to one of its Add* or
        /// checkMessage methods and, on true, returns the object stored under MAEV1AllData.
        /// </summary>
        public MAEV1Data MAEV1 = new MAEV1Data();

        /// <summary>
        /// Selects the worker's transport. True uses FTD_OpenComPort, FTD_SendProtocol and
        /// FTD_ClosePort; false uses ConnectUSB, SendProtocol and the static SerialPort.
        /// </summary>
        private Boolean FTD_CONNECTION = true;
        public static String HID_CLIENT_REGKEY_SZ = "Drivers\\USB\\ClientDrivers\\FTDI_D2XX";
        public static String HID_REGKEY_SZ = "Drivers\\USB\\LoadClients\\1027_63629\\Default\\255\\FTDI_D2XX";
        public static IntPtr Device = IntPtr.Zero;

        #region MAEV1Communicator

        /// <summary>
        /// One request on its way through the worker. The caller fills in the token, payload and
        /// options. The worker then overwrites rawMessage with the reply, or null, and posts the
        /// same object to ReceiveQueueFromMaev1, where SendProtocolToQueue finds it by reference.
        /// </summary>
        public class MAEV1msg
        {
            public byte token;
            public byte[] rawMessage;
            public bool waitForAnswer;
            /// <summary>
            /// reconnectAllowed and waitTimeForReconnect are passed on to SendProtocol, so they
            /// matter only on the SerialPort path.
            /// </summary>
            public bool reconnectAllowed;
            public bool waitTimeForReconnect;
            public bool keepAliveMessage = false;
            /// <summary>
            /// Forwarded only to FTD_SendProtocol. The default of 5 equals OVERHEAD_SIZE, the size
            /// of a reply frame with an empty payload.
            /// </summary>
            public uint answerLength = 5;
        }

        private static string _selectFile = "Please select a file";
        /// <summary>
        /// Each queue has its own lock object. The Boolean flags and counters below are plain
        /// statics that callers and the worker read and write without locking.
        /// </summary>
        private static readonly object SendQueueLockObject = new object();
        private static readonly object ReceiveQueueLockObject = new object();
        public static Queue<MAEV1msg> SendQueueToMaev1 = new Queue<MAEV1msg>();
        public static Queue<MAEV1msg> ReceiveQueueFromMaev1 = new Queue<MAEV1msg>();
        /// <summary>
        /// Worker state. Maev1StopCommunicator and Maev1ClearSendingMessages are requests that the
        /// worker acts on and then resets. Maev1CommunicatorComPortOpen tracks whether the
        /// transport is open. Maev1KeepAliveMsgActive enables keep-alive frames.
        /// Maev1ProcedureActive lets keep-alive replies postpone the idle close.
        /// </summary>
        public static Boolean Maev1CommunicatorRunning = false;
        public static Boolean Maev1StopCommunicator = false;
        public static Boolean Maev1CommunicatorComPortOpen = false;
        public static Boolean Maev1ClearSendingMessages = false;
        public static Boolean Maev1KeepAliveMsgActive = false;
        public static Boolean Maev1ProcedureActive = false;
        /// <summary>
        /// Maev1ComFailureCounter counts consecutive null replies in SendProtocol and drives its
        /// reconnect and shutdown thresholds. Maev1CannotOpenPort counts failed opens in the
        /// worker, which drops the pending requests after the fourth failure.
        /// </summary>
        public static int Maev1ComFailureCounter = 0;
        public static int Maev1CannotOpenPort = 0;
        public static int lastKeepAliveMessage = 0;
        /// <summary>
        /// Held by sendDataReceiveAnswer for a whole write-and-read exchange, so exchanges made
        /// through it run one at a time.
        /// </summary>
        private static readonly object serialData = new object();
        public static int ftd_failurecounter = 0;

        /// <summary>
        /// Worker loop that owns the device connection. Each pass handles stop and clear requests,
        /// takes the next queued request or builds a keep-alive frame, opens the transport if
        /// needed, and sends with up to three attempts before posting the reply. On idle passes it
        /// closes the port once closeCommPort has passed. Exceptions inside a pass are logged and
        /// the loop carries on; only a stop request ends it.
        /// </summary>
        public void Maev1Communicator()
        {
            // A call that finds the flag set returns at once, so it does not start a second loop
            // alongside the running one.
            if (Maev1CommunicatorRunning)
            {
                return;
            }
            // One recvMsg object is reused to take each reply. The reply is handed on inside the
            // request object itself, so each caller receives the answer to its own message.
            MAEV1msg actualMaev1Msg = null, recvMsg = new MAEV1msg();
            // Both deadlines start from now and are pushed forward after each finished exchange
            // below.
            DateTime nextKeepAliveMsg = DateTime.Now.AddSeconds(addTimeForNextKeepAliveMsg);
            DateTime closeCommPort = DateTime.Now.AddSeconds(addTimeForClosingPort);

            try
            {
                Maev1CommunicatorRunning = true;
                while (true)
                {
                    try
                    {
                        // Stop path. On the SerialPort branch the port is closed between fixed
                        // pauses of 1.81 s and 2.5 s; the loop then breaks and the outer finally
                        // block runs.
                        if (Maev1StopCommunicator)
                        {
                            // close com port, no messages will be send to MA EV 1
                            if (Maev1CommunicatorComPortOpen)
                            {
                                Maev1KeepAliveMsgActive = false;
                                Maev1CommunicatorComPortOpen = false;

                                if (FTD_CONNECTION)
                                {
                                    FTD_ClosePort();
                                }
                                else
                                {
                                    Thread.Sleep(1810);
                                    port.Close();
                                    Thread.Sleep(2500);
                                }
                            }
                            //exit
                            Logger.Debug("MAEV1Communicator has to stop now...");
                            Thread.Sleep(500);
                            break;
                        }

                        // Clearing drops the queued requests and any request held for retry.
                        // Callers waiting on them get no posted reply, so they return null only
                        // when their 20 s wait in SendProtocolToQueue runs out.
                        if (Maev1ClearSendingMessages)
                        {
                            lock (SendQueueLockObject)
                            {
                                SendQueueToMaev1.Clear();
                            }
                            actualMaev1Msg = null;
                            Maev1ClearSendingMessages = false;
                        }
                        // A request stays in actualMaev1Msg across passes while the port cannot be
                        // opened, so a new one is taken only when that field is null.
                        if (actualMaev1Msg == null)
                        {
                            lock (SendQueueLockObject)
                            {
                                if (SendQueueToMaev1.Count > 0)
                                {
                                    // get new message from queue
                                    actualMaev1Msg = SendQueueToMaev1.Dequeue();
                                    // Every dequeued request has keepAliveMessage reset, so only
                                    // frames built below carry the keep-alive mark.
                                    actualMaev1Msg.keepAliveMessage = false;
                                    lastKeepAliveMessage = 0;
                                }
                                else
                                {
                                    actualMaev1Msg = null;

                                    if (Maev1KeepAliveMsgActive)
                                    {
                                        // ToFileTime turns both times into 100 ns ticks, and the
                                        // keep-alive is due once nextKeepAliveMsg lies in the
                                        // past. Token 0x00 with an empty payload becomes five zero
                                        // bytes once SendProtocol frames it.
                                        if (nextKeepAliveMsg.ToFileTime() < DateTime.Now.ToFileTime())
                                        {
                                            // Keep Again Alive
                                            GC.Collect();
                                            actualMaev1Msg = new MAEV1msg();
                                            actualMaev1Msg.token = 0x00;
                                            actualMaev1Msg.rawMessage = new byte[0];
                                            actualMaev1Msg.waitForAnswer = true;
                                            actualMaev1Msg.keepAliveMessage = true;
                                            actualMaev1Msg.answerLength = (uint)5;
                                            lastKeepAliveMessage = 0;
                                        }
                                    }
                                }

                            }
                        }

                        if (actualMaev1Msg != null)
                        {
                            // If opening fails, the request stays pending, Maev1CannotOpenPort
                            // grows, and the open is retried on the next pass. On the FTD branch a
                            // failed open also calls FTD_ClosePort, which sets m_hPort back to 0,
                            // so FTD_OpenComPort can attempt the open again.
                            if (!Maev1CommunicatorComPortOpen)
                            {
                                if (FTD_CONNECTION)
                                {
                                    if (FTD_OpenComPort("FTD0"))
                                        Maev1CommunicatorComPortOpen = true;
                                    else
                                    {
                                        Maev1CommunicatorComPortOpen = false;
                                        FTD_ClosePort();
                                        Maev1CannotOpenPort++;
                                    }
                                }
                                else
                                {
                                    if (ConnectUSB())
                                        Maev1CommunicatorComPortOpen = true;
                                    else
                                    {
                                        Maev1CommunicatorComPortOpen = false;
                                        Maev1CannotOpenPort++;
                                    }
                                }
                            }

                            // Up to three attempts per request; a null reply or an exception
                            // counts as a failure, and each attempt ends with a 100 ms pause. On
                            // the SerialPort path one attempt already includes up to three tries
                            // in sendDataReceiveAnswer, plus any reconnect delay.
                            int cnt = 0, max_attempts = 3;
                            if (Maev1CommunicatorComPortOpen)
                            {
                                while (cnt < max_attempts)
                                {
                                    try
                                    {
                                        if (FTD_CONNECTION)
                                            recvMsg.rawMessage = FTD_SendProtocol(actualMaev1Msg.token, actualMaev1Msg.rawMessage, actualMaev1Msg.waitForAnswer, actualMaev1Msg.answerLength);
                                        else
                                            recvMsg.rawMessage = SendProtocol(actualMaev1Msg.token,
                                                                                                actualMaev1Msg.rawMessage,
                                                                                                actualMaev1Msg.waitForAnswer,
                                                                                                actualMaev1Msg.reconnectAllowed,
                                                                                                actualMaev1Msg.waitTimeForReconnect);
                                    }
                                    catch (System.IO.IOException)
                                    {
                                        Logger.Debug("MA EV 1: Communicator: IOException in Sendprotocol");
                                        recvMsg.rawMessage = null;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.LogException(ex);
                                        Logger.Debug("MA EV 1: Communicator: Excecption in SendProtocol");
                                        recvMsg.rawMessage = null;
                                    }
                                    finally
                                    {
                                        // Only as quick fix, until error management is done
                                        if (!Maev1CommunicatorComPortOpen)
                                            cnt = max_attempts - 1;

                                        Thread.Sleep(100);
                                    }

                                    // The request is finished once a reply has arrived or this was
                                    // the last attempt (cnt 2, or cnt forced to 2 because the port
                                    // was marked closed). A finished request with a null reply is
                                    // still posted, so the waiting caller gets null at once
                                    // instead of waiting out its timeout.
                                    if ((recvMsg.rawMessage != null) || ((cnt + 1) >= max_attempts))
                                    {
                                        Maev1CannotOpenPort = 0;

                                        // Token 0x00 is the keep-alive. Any other token counts as
                                        // real traffic: it switches keep-alive on and restarts the
                                        // 60 s idle timer.
                                        if (actualMaev1Msg.token != 0)
                                        {
                                            // Keep Alive if valid message is received
                                            Maev1KeepAliveMsgActive = true;

                                            if (actualMaev1Msg.waitForAnswer)
                                            {
                                                // The request object carries the reply back to its
                                                // caller. Requests sent with waitForAnswer false are
                                                // never posted; their SendProtocolToQueue call
                                                // returns null without waiting.
                                                actualMaev1Msg.rawMessage = recvMsg.rawMessage;
                                                lock (ReceiveQueueLockObject)
                                                {
                                                    ReceiveQueueFromMaev1.Enqueue(actualMaev1Msg);
                                                }
                                            }
                                            nextKeepAliveMsg = DateTime.Now.AddSeconds(addTimeForNextKeepAliveMsg);
                                            closeCommPort = DateTime.Now.AddSeconds(addTimeForClosingPort);
                                        }
                                        else
                                        {
                                            // A keep-alive reply postpones the close only while
                                            // Maev1ProcedureActive is set. Otherwise the port
                                            // closes 60 s after the last real request, even though
                                            // keep-alives continue every 3 s.
                                            if (Maev1ProcedureActive)
                                                closeCommPort = DateTime.Now.AddSeconds(addTimeForClosingPort);
                                            nextKeepAliveMsg = DateTime.Now.AddSeconds(addTimeForNextKeepAliveMsg);
                                        }

                                        break;

                                    }
                                    cnt++;
                                }

                                // Once the attempts are over the request is dropped, whether or
                                // not it got a reply; with the port open nothing is carried over
                                // to later passes.
                                actualMaev1Msg = null;
                            }
                            else
                            {
                                // Reached when opening failed. After the fourth consecutive
                                // failure the pending request is dropped and the queue is cleared
                                // on the next pass. Before that, the same request is tried again.
                                if (Maev1CannotOpenPort > 3)
                                {
                                    Maev1ClearSendingMessages = true;
                                    actualMaev1Msg = null;
                                    Maev1CannotOpenPort = 0;
                                    Maev1CommunicatorComPortOpen = false;
                                    Maev1KeepAliveMsgActive = false;
                                    Maev1ProcedureActive = false;
                                }
                            }
                        }
                        else
                        {
                            // With the port closed and nothing to send, each idle pass waits an
                            // extra second.
                            if (!Maev1CommunicatorComPortOpen)
                            {
                                Thread.Sleep(FT_WRITE_TIMEOUT);
                            }
                            else
                            {
                                // Com Port is open and it passes the last 1,0 minutes
                                if (closeCommPort.ToFileTime() < DateTime.Now.ToFileTime())
                                {
                                    if (Maev1CommunicatorComPortOpen)
                                    {
                                        // The flags are reset before the transport is closed.
                                        // Setting Maev1ClearSendingMessages means requests queued
                                        // during the close are dropped on the next pass instead of
                                        // reopening the port at once.
                                        Logger.Debug("COM-PORT is closing.......");
                                        Maev1KeepAliveMsgActive = false;
                                        Maev1CommunicatorComPortOpen = false;
                                        Maev1ProcedureActive = false;
                                        Maev1ClearSendingMessages = true;
                                        Thread.Sleep(FT_WRITE_TIMEOUT);

                                        if (FTD_CONNECTION)
                                        {
                                            FTD_ClosePort();
                                        }
                                        else
                                        {
                                            Thread.Sleep(1810);
                                            port.Close();
                                            Thread.Sleep(2500);
                                        }
                                        GC.Collect();
                                        Logger.Debug("COM-PORT is closed now.......");
                                    }
                                    Thread.Sleep(500);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The 100 ms pause in finally follows every pass, including ones that
                        // threw, and so sets the loop's minimum period.
                        Logger.LogException(ex);

                    }
                    finally
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            catch (Exception ex)
            {
                // unexpected exception in thread, therefore write to log and exit thread
                Logger.LogException(ex);
            }
            finally
            {
                try
                {
                    // Runs however the loop ended. Resetting Maev1StopCommunicator afterwards lets
                    // a later SendProtocolToQueue start a fresh worker that does not stop at once.
                    if (Maev1CommunicatorComPortOpen)
                    {
                        Maev1KeepAliveMsgActive = false;
                        Maev1CommunicatorComPortOpen = false;
                        if (FTD_CONNECTION)
                        {
                            FTD_ClosePort();
                        }
                        else
                        {
                            Thread.Sleep(1810);
                            port.Close();
                            Thread.Sleep(2500);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // unexpected exception in thread, therefore write to log and exit thread
                    Logger.LogException(ex);
                }
                Maev1StopCommunicator = false;
                Maev1CommunicatorRunning = false;
                Maev1ProcedureActive = false;
                Logger.Debug("MAEV1Communicator is stopped now");
            }       
        }

        /// <summary>
        /// Queued request API used by every Get, Set and Start method. It starts the worker if it
        /// is not running and enqueues the request. It then waits up to 30 × 500 ms = 15 s for the
        /// port to open and, when an answer is wanted, polls up to 200 × 100 ms = 20 s for the same
        /// object to return. Returns the reply bytes, or null on failure, on timeout, or whenever
        /// waitForAnswer is false.
        /// </summary>
        public byte[] SendProtocolToQueue(byte token, byte[] rawMessage = null,
                                                bool waitForAnswer = false,
                                                bool waitTimeForReconnect = false,
                                                uint answerLength = 5)
        {
            byte[] return_message = null;

            MAEV1msg maev1msg = new MAEV1msg();
            maev1msg.token = token;
            maev1msg.rawMessage = rawMessage;
            maev1msg.waitForAnswer = waitForAnswer;
            maev1msg.waitTimeForReconnect = waitTimeForReconnect;
            maev1msg.reconnectAllowed = true;
            maev1msg.answerLength = answerLength;

            if (!Maev1CommunicatorRunning)
            {
                
                // A background thread does not keep the process alive when the application exits.
                Thread A = new Thread(Maev1Communicator);
                A.Name = "MA-EV1-Communicator-Interface";
                A.IsBackground = true;
                A.Start();
            }
            lock (SendQueueLockObject)
            {
                SendQueueToMaev1.Enqueue(maev1msg);
            }

            int i;
            // This only delays the caller, because the request is already queued and goes out as
            // soon as the worker opens the port. If the port never opens, the reply wait below
            // still starts after 15 s.
            if (!Maev1CommunicatorComPortOpen)
            {
                for (i = 0; i < 30; i++)
                {
                    if (Maev1CommunicatorComPortOpen)
                        break;

                    Thread.Sleep(500);
                }

            }

            // Replies are matched to the queued request object. Replies ahead of it, such as ones
            // whose callers gave up, are discarded.
            if (waitForAnswer)
            {
                for (i = 0; i < 200; i++)
                {
                    lock (ReceiveQueueLockObject)
                    {
                        // Contains and Peek compare by reference, since MAEV1msg does not override
                        // equality.
                        while (ReceiveQueueFromMaev1.Contains(maev1msg) && ReceiveQueueFromMaev1.Peek() != maev1msg)
                            ReceiveQueueFromMaev1.Dequeue();
                        if (ReceiveQueueFromMaev1.Count > 0 && ReceiveQueueFromMaev1.Peek() == maev1msg)
                        {
                            maev1msg = ReceiveQueueFromMaev1.Dequeue();
                            // A request whose send failed comes back with rawMessage null, so null
                            // is returned.
                            if (maev1msg.rawMessage != null)
                                return_message = maev1msg.rawMessage;
                            maev1msg = null;
                            break;
                        }
                    }
                    Thread.Sleep(100);

                    // Once a stop is requested the wait ends after the fifth poll (i = 4), about
                    // half a second.
                    if (Maev1StopCommunicator == true)
                    {
                        if (i > 3)
                        {
                            break;
                        }
                    }
                }
            }
            return return_message;
        }
        #endregion

        #region OPEN FTD
        /// <summary>
        /// Opens the first matching FTD2XX device and sets it to 115200 8N1 with no flow control.
        /// It purges both buffers and sets a 2 s read and 1 s write timeout. Only the open call
        /// decides success; the six configuration results are logged but not checked. With m_hPort
        /// already non-zero nothing is opened, result_1 keeps FT_OTHER_ERROR, and the method
        /// returns false.
        /// </summary>
        unsafe private Boolean FTD_OpenComPort(string portname = "FTD0")
        {
            Boolean ret = false;

            try
            {
                Thread.Sleep(500);
                FT_STATUS result_1 = FT_STATUS.FT_OTHER_ERROR;
                FT_STATUS result_2 = FT_STATUS.FT_OTHER_ERROR;
                FT_STATUS result_3 = FT_STATUS.FT_OTHER_ERROR;
                FT_STATUS result_4 = FT_STATUS.FT_OTHER_ERROR;
                FT_STATUS result_5 = FT_STATUS.FT_OTHER_ERROR;
                FT_STATUS result_6 = FT_STATUS.FT_OTHER_ERROR;
                FT_STATUS result_7 = FT_STATUS.FT_OTHER_ERROR;

                // The mode depends on dwListDescFlags with FT_LIST_ALL masked out. A result of 0
                // (no flags, or only FT_LIST_ALL as set by ListUnopenDevices) opens device index 0
                // with FT_Open. Any other bit, e.g. 0x40000002, opens by description with
                // FT_OpenEx.
                if (m_hPort == 0)
                {
                    uint dwListFlags = 0;
                    dwListFlags = (dwListDescFlags & ~FT_LIST_BY_INDEX);
                    dwListFlags = (dwListDescFlags & ~FT_LIST_ALL);						// Exclude All.
                    if (dwListFlags == 0)
                    {

                        uint uiPortIndex = 0;
                        result_1 = FT_Open(uiPortIndex, ref m_hPort);
                    }
                    else
                    {
                        // Connect using "Description"
                        ASCIIEncoding enc = new ASCIIEncoding();
                        String strPortString = "MA EV 1";

                        dwListFlags = FT_OPEN_BY_DESCRIPTION;


                        byte[] bDesc = new byte[2];
                        bDesc = enc.GetBytes(portname);
                        bDesc = enc.GetBytes(strPortString);

                        // fixed pins the byte array, so the native call gets a pointer that stays
                        // valid for the whole FT_OpenEx call.
                        fixed (byte* pDescStr = bDesc)
                        {
                            result_1 = FT_OpenEx((IntPtr)pDescStr, dwListFlags, ref m_hPort);
                        }
                    }
                }
                if (result_1 == FT_STATUS.FT_OK)
                {
                    result_2 = FT_SetBaudRate(m_hPort, FT_BAUD_115200);
                    result_3 = FT_SetDataCharacteristics(m_hPort, FT_BITS_8, FT_STOP_BITS_1, FT_PARITY_NONE);
                    result_4 = FT_SetFlowControl(m_hPort, (char)FT_FLOW_NONE, 00, 00);
                    result_5 = FT_Purge(m_hPort, (FT_PURGE_RX | FT_PURGE_TX));
                    result_6 = FT_SetTimeouts(m_hPort, FT_READ_TIMEOUT, FT_WRITE_TIMEOUT);
                    result_7 = FT_SetResetPipeRetryCount(m_hPort, 150);
                    fContinue = true;
                    ret = true;
                    Logger.Debug("FTD_OpenComPort: Successfully Open" +
                                            result_1.ToString() +
                                            result_2.ToString() +
                                            result_3.ToString() +
                                            result_4.ToString() +
                                            result_5.ToString() +
                                            result_6.ToString() +
                                            result_7.ToString());
                    Thread.Sleep(500);
                }
                else
                {
                    ret = false;
                }
            }
            catch
            {
                if (port != null)
                    port = null;
                ret = false;
            }

            return ret;
        }

        #endregion

        #region CLOSE-Thread
        /// <summary>
        /// Closes the FTD2XX handle. fContinue is cleared first, then the method waits 2 s (200 ms
        /// with closefast) before FT_Close. m_hPort is set to 0 even if FT_Close fails, which lets
        /// FTD_OpenComPort open again. A normal close takes about 2.5 s in total.
        /// </summary>
        private void FTD_ClosePort(Boolean closefast = false)
        {
            try
            {
                Logger.Debug("FTP_ClosePort: Start");
                fContinue = false;

                if (closefast)
                    Thread.Sleep(200);
                else
                    Thread.Sleep(FT_READ_TIMEOUT);

                FT_STATUS result = FT_STATUS.FT_OTHER_ERROR;

                result = FT_Close(m_hPort);
                m_hPort = 0;
                if (closefast)
                    Thread.Sleep(200);
                else
                    Thread.Sleep(500);
                Logger.Debug("FTP_ClosePort: End " + result.ToString());
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        // if we are not able to open FTD again, we do a com port reset (works like a connection reconnected by USB)
        private void FTD_ResetPort()
        {
            // Sequence: close the handle, call FT_Reload with the vendor and product ID pair, stop
            // the in-task, purge both buffers, then restart the in-task. Each step is logged and
            // followed by a 500 ms pause.
            try
            {
                Logger.Debug("FTD_ResetPort: Start");
                fContinue = false;
                Thread.Sleep(500);
                FT_STATUS result = FT_STATUS.FT_OTHER_ERROR;
                FTD_ClosePort();     // close first current open port           
                Thread.Sleep(500);

                ushort wVID = 0x0403;
                ushort wPID = 0xF88D;
                result = FT_Reload(wVID, wPID);
                Logger.Debug("FTD_ResetPort: FT_Reload-FT-Status: " + result.ToString());
                Thread.Sleep(500);
                result = FT_StopInTask(m_hPort);
                Logger.Debug("FTD_ResetPort: FT_StopInTask-FT-Status: " + result.ToString());
                Thread.Sleep(500);
                result = FT_Purge(m_hPort, FT_PURGE_RX | FT_PURGE_TX);
                Logger.Debug("FTD_ResetPort: Purge-FT-Status: " + result.ToString());
                Thread.Sleep(500);
                result = FT_RestartInTask(m_hPort);
                Logger.Debug("FTD_ResetPort: FT_RestartInTask-FT-Status: " + result.ToString());

                // The status is compared through its enum name, so any result other than FT_OK
                // (value 0) closes the port and opens it again with FTD_OpenComPort.
                if (!result.ToString().Equals("FT_OK"))
                {
                    FTD_ClosePort();     // close first current open port           
                    Thread.Sleep(500);
                    FTD_OpenComPort();
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            finally
            {
                Thread.Sleep(100);
                Logger.Debug("FTD_ResetPort: End");
            }
        }
        #endregion


        #region LIST_UNOPEN_DIVCE
        /// <summary>
        /// Counts attached FTD2XX devices and fills cmbDevList. With FT_LIST_NUMBER_ONLY,
        /// FT_ListDevices writes the count through the pointer to the local ftdNumDevs.
        /// dwListDescFlags is set to FT_LIST_ALL first, so the list receives the indices "0", "1"
        /// and so on, and a later FTD_OpenComPort opens by index 0. Returns true even when counting
        /// fails; the list is then empty.
        /// </summary>
        unsafe private bool ListUnopenDevices()
        {

            FT_STATUS result = FT_STATUS.FT_OTHER_ERROR;
            UInt32 ftdNumDevs;
            byte[] bDesc = new byte[MAEV1communication.BEZ_SIZE];


            dwListDescFlags = MAEV1communication.FT_LIST_ALL;
            cmbDevList.Clear();

            void* p_ftdNumDevs = (&ftdNumDevs);
            result = FT_ListDevices((IntPtr)p_ftdNumDevs, IntPtr.Zero, MAEV1communication.FT_LIST_NUMBER_ONLY);

            int i;
            if (result == FT_STATUS.FT_OK)
            {
                if (dwListDescFlags == MAEV1communication.FT_LIST_ALL)
                {
                    for (i = 0; i < ftdNumDevs; i++)
                    {
                        cmbDevList.Add(i.ToString());
                    }
                }
                else
                {

                    for (i = 0; i < ftdNumDevs; i++)
                    {
                        // Connect using "Description"
                        ASCIIEncoding enc = new ASCIIEncoding();
                        String strPortString = "MA EV 1";

                        dwListDescFlags = MAEV1communication.FT_LIST_BY_INDEX | MAEV1communication.FT_OPEN_BY_DESCRIPTION;

                        bDesc = enc.GetBytes(strPortString);

                        fixed (byte* pDescStr = bDesc)
                        {
                            result = FT_ListDevices((uint)i, (IntPtr)pDescStr, dwListDescFlags);
                            if (result == FT_STATUS.FT_OK)
                            {
                                enc = new ASCIIEncoding();
                                String strDesc = enc.GetString(bDesc, 0, bDesc.Length);
                                cmbDevList.Add(strDesc);
                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show("Error list devices" + System.Convert.ToString(result), "Error");
                                return false;
                            }

                        }
                    }
                }
            }
            return true;
        }
        #endregion
        #region SET-COMMUNICATOR-FUNCTIONS

        /// <summary>
        /// These setters only change the static flags; the worker reacts on its next pass.
        /// </summary>
        public void SetMaev1ClearSendingMessages(Boolean value)
        {
            Maev1ClearSendingMessages = value;
        }

        public void SetMaev1KeepAliveMsgActive(Boolean value)
        {
            Maev1KeepAliveMsgActive = value;
        }

        public void SetMaev1ProcedureActive(Boolean value)
        {
            Maev1ProcedureActive = value;
        }
        #endregion

        #region MAEV1-Communication

        #region Receiving and Sending of data

        /// <summary>
        /// Sends token 0x02 with a two-byte zero payload, up to three times with 100 ms between
        /// tries, and returns a non-null result only when a reply arrived.
        /// </summary>
        public MAEV1Data.AllMaEV1Data.MwData GetAllMwData()
        {
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    byte[] data = new byte[2] { 0, 0 };
                    byte[] recvBytes = SendProtocolToQueue(0x02, data, true);
                    MAEV1Data.AllMaEV1Data.MwData mAEV1data = new MAEV1Data.AllMaEV1Data.MwData();
                    if (recvBytes != null)
                    {
                        return mAEV1data;
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Shared pattern of the reading methods below: up to three queued requests 100 ms apart.
        /// Each reply goes to the matching MAEV1.Add* method, and the object that method stored
        /// under MAEV1AllData is returned on the first true; after three failures or an exception
        /// the result is null. This one sends token 0x54 with an empty payload. Each request may
        /// wait up to 35 s in SendProtocolToQueue, so three failures can take well over a minute.
        /// </summary>
        public MAEV1Data.AllMaEV1Data.MwData.MWDataPruefEingang GetPruefDATA()
        {
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    byte[] data = new byte[0];
                    byte[] recvBytes = SendProtocolToQueue(0x54, data, true, false, 17);
                    MAEV1Data.AllMaEV1Data.MwData.MWDataPruefEingang PruefMwDat = null;
                    if (MAEV1.AddMWDataPruefEingang(recvBytes))
                    {
                        PruefMwDat = MAEV1.MAEV1AllData.MaEvMwData.PruefMwDat;
                        return PruefMwDat;
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Token 0x58 with an empty payload, using the same three-try pattern as GetPruefDATA; the
        /// reply is parsed by AddMWData3PhaseEV.
        /// </summary>
        public MAEV1Data.AllMaEV1Data.MwData.MWData3PhaseEV GetEv3PhData()
        {
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    byte[] data = new byte[0];
                    byte[] recvBytes = SendProtocolToQueue(0x58, data, true, false, 17);
                    MAEV1Data.AllMaEV1Data.MwData.MWData3PhaseEV EV3phMwDat = null;
                    if (MAEV1.AddMWData3PhaseEV(recvBytes))
                    {
                        EV3phMwDat = MAEV1.MAEV1AllData.MaEvMwData.EV3phMwDat;
                        return EV3phMwDat;
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Token 0x55 with an empty payload and the same three-try pattern. answerLength 0x3D (61)
        /// is used only on the FTD path.
        /// </summary>
        public MAEV1Data.AllMaEV1Data.MwData.MWData3PhaseMainsEingang GetMains3PhaseData()
        {
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    byte[] data = new byte[0];
                    byte[] recvBytes = SendProtocolToQueue(0x55, data, true, false, 0x3D);
                    MAEV1Data.AllMaEV1Data.MwData.MWData3PhaseMainsEingang MainsMwDat = null;
                    if (MAEV1.AddMWData3PhaseMainsEingang(recvBytes))
                    {
                        MainsMwDat = MAEV1.MAEV1AllData.MaEvMwData.MainsMwDat;
                        return MainsMwDat;
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Maps three UI strings to one byte each and sends them as a 3-byte payload with token
        /// 0x81. Example: ("EIN", "B", "32") gives 01 02 08, and on the SerialPort path the frame
        /// is 81 00 03 01 02 08 00 8F, where 0x8F = 0x81 + 0x03 + 0x01 + 0x02 + 0x08. Unknown
        /// strings map to 0. Send accepts a reply token of 0x81 or 0x01.
        /// </summary>
        public MAEV1Data.AllMaEV1Data.SteuerData SendSteuerData(String connection_state = "AUS", String cp_state = "N", String pp_state = "NC")
        {
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    byte[] data = new byte[3];
                    data[0] = connection_state_string(connection_state);
                    data[1] = cp_state_string(cp_state);
                    data[2] = pp_state_string(pp_state);
                    byte[] recvBytes = SendProtocolToQueue(0x81, data, true, waitTimeForReconnect: true, answerLength: 6); 
                    // Each attempt waits another second after the reply and before checking it;
                    // there is no other pause between attempts.
                    Thread.Sleep(FT_WRITE_TIMEOUT);

                    MAEV1Data.AllMaEV1Data.SteuerData MAEvSteuerData = null;
                    if (MAEV1.AddSendedSteuerData(recvBytes))
                    {
                        MAEvSteuerData = MAEV1.MAEV1AllData.MAEvSteuerData;
                        return MAEvSteuerData;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Token 0x01 with three zero bytes, using the three-try pattern; the reply is parsed by
        /// MAEV1.AddSteuerData.
        /// </summary>
        public MAEV1Data.AllMaEV1Data.SteuerData GetSteuerData()
        {
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    byte[] data = new byte[3];
                    byte[] recvBytes = SendProtocolToQueue(0x01, data, true, false, 0x13);
                    MAEV1Data.AllMaEV1Data.SteuerData MAEvSteuerData = null;
                    if (MAEV1.AddSteuerData(recvBytes))
                    {
                        MAEvSteuerData = MAEV1.MAEV1AllData.MAEvSteuerData;
                        return MAEvSteuerData;
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Token 0x0F with an empty payload and answerLength 19; the reply is parsed by AddGWData.
        /// </summary>
        public MAEV1Data.AllMaEV1Data.GwData GetGWData()
        {
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    byte[] data = new byte[0];
                    byte[] recvBytes = SendProtocolToQueue(0x0F, data, true, false, 19);
                    MAEV1Data.AllMaEV1Data.GwData MAEvGwData = null;
                    if (MAEV1.AddGWData(recvBytes))
                    {
                        MAEvGwData = MAEV1.MAEV1AllData.MAEvGwData;
                        return MAEvGwData;
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Token 0x50 with an empty payload, using the three-try pattern; the reply is parsed by
        /// AddMWDataPPCS.
        /// </summary>
        public MAEV1Data.AllMaEV1Data.MwData.MWDataPPCS GetPPCSMeas()
        {
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    byte[] data = new byte[0];
                    byte[] recvBytes = new byte[0];
                    recvBytes = SendProtocolToQueue(0x50, data, true, false, 0x09);
                    MAEV1Data.AllMaEV1Data.MwData.MWDataPPCS mAEVDUTPPCSData = null;
                    if (MAEV1.AddMWDataPPCS(recvBytes))
                    {
                        mAEVDUTPPCSData = MAEV1.MAEV1AllData.MaEvMwData.DUTPPCSMwDat;
                        return mAEVDUTPPCSData;
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Sends token 0xD0 up to three times and returns true on the first reply that
        /// MAEV1.checkMessage accepts. Each attempt adds a one-second pause after the reply. Send
        /// accepts a reply token of 0xD0 or 0x50.
        /// </summary>
        public Boolean StartPPCSMeas()
        {
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    byte[] data = new byte[0];
                    byte[] recvBytes = new byte[0];
                    recvBytes = SendProtocolToQueue(0xD0, data, true, false, 0x06);
                    Thread.Sleep(FT_WRITE_TIMEOUT);
                    if (MAEV1.checkMessage(recvBytes))
                        return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Token 0x51 with an empty payload, using the three-try pattern; the reply is parsed by
        /// AddMWDataPPEV.
        /// </summary>
        public MAEV1Data.AllMaEV1Data.MwData.MWDataPPEV GetPPEVMeas()
        {
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    byte[] data = new byte[0];
                    byte[] recvBytes = new byte[0];
                    recvBytes = SendProtocolToQueue(0x51, data, true, false, 0x09);
                    MAEV1Data.AllMaEV1Data.MwData.MWDataPPEV mAEVDUTPPEVData = null;
                    if (MAEV1.AddMWDataPPEV(recvBytes))
                    {
                        mAEVDUTPPEVData = MAEV1.MAEV1AllData.MaEvMwData.DUTPPEVMwDat;
                        return mAEVDUTPPEVData;
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Token 0xD1 up to three times, with a one-second pause after each reply; true on the
        /// first reply that checkMessage accepts.
        /// </summary>
        public Boolean StartPPEVMeas()
        {
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    byte[] data = new byte[0];
                    byte[] recvBytes = new byte[0];
                    recvBytes = SendProtocolToQueue(0xD1, data, true, false, 0x06);
                    Thread.Sleep(FT_WRITE_TIMEOUT);
                    if (MAEV1.checkMessage(recvBytes))
                        return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Same pattern with five attempts. After the fourth and fifth failed attempts (i = 3 and
        /// 4) it waits an extra second.
        /// </summary>
        public MAEV1Data.AllMaEV1Data.MwData.MWDataCP GetDUTCPData()
        {
            try
            {
                for (int i = 0; i < 5; i++)
                {
                    byte[] data = new byte[0];
                    byte[] recvBytes = SendProtocolToQueue(0x57, data, true, false, 0x1B);
                    MAEV1Data.AllMaEV1Data.MwData.MWDataCP DUTCPMwDat = null;
                    if (MAEV1.AddMWDataCP(recvBytes))
                    {
                        DUTCPMwDat = MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat;
                        return DUTCPMwDat;
                    }
                    Thread.Sleep(100);
                    if (i > 2)
                        Thread.Sleep(FT_WRITE_TIMEOUT);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Token 0x56 with an empty payload and answerLength 17; the reply is parsed by
        /// AddMWData3PhaseDUT.
        /// </summary>
        public MAEV1Data.AllMaEV1Data.MwData.MWData3PhaseDUT GetDUT3Phase()
        {
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    byte[] data = new byte[0];
                    byte[] recvBytes = SendProtocolToQueue(0x56, data, true, false, 17);
                    MAEV1Data.AllMaEV1Data.MwData.MWData3PhaseDUT DUT3phMwDat = null;
                    if (MAEV1.AddMWData3PhaseDUT(recvBytes))
                    {
                        DUT3phMwDat = MAEV1.MAEV1AllData.MaEvMwData.DUT3phMwDat;
                        return DUT3phMwDat;
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Firmware update through an external tool. The timer is stopped with Change(-1, -1), i.e.
        /// Timeout.Infinite, and token 0xFD is queued without waiting for an answer. The port is
        /// then closed and the tool run with the COM port, the file and 115200 baud, e.g. "-c COM5
        /// -f fw.hex -b 115200 -a Reset". The call blocks until the tool exits, then ConnectUSB
        /// reconnects; an exception skips the reconnect.
        /// </summary>
        private void UpdateApplication(String filename, String comPort)
        {
            try
            {
                timer.Change(-1, -1);
                Logger.Debug("MA EV 1: Start Sending Bootloader Command");
                byte[] data = new byte[0];
                byte[] recvBytes = SendProtocolToQueue(0xFD, data);
                Logger.Debug("MA EV 1: Finished Sending Bootloader Command");
                port.Close();
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = "BBLUtility\\BBLUtility.exe";
                process.StartInfo.Arguments = "-c " + comPort + " -f " + filename + " -b 115200 -a Reset";
                process.StartInfo.UseShellExecute = false;

                process.EnableRaisingEvents = true;
                Logger.Debug("MA EV 1: !!! IF FLASH OPERATION STARTED:\r\n DO NOT TURN OFF THE DEVICE !!!\r\n");
                process.Start();
                process.WaitForExit();
                Logger.Debug("MA EV 1: Finished flashing... :-)");
                ConnectUSB();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
        }

        /// <summary>
        /// Arms one fault on the device. Only the first flag set, in the order E, PE open, diode
        /// short, L1, L2, L3, N, PE, L-PE 1 MΩ, adds a bit. The 10-byte payload holds the 64-bit
        /// mask little-endian in bytes 0–7 and the timeout little-endian in bytes 8–9, and is sent
        /// once with token 210 (0xD2). Example: only PE_open set, default timeout 5000 = 0x1388,
        /// gives 00 04 00 00 00 00 00 00 88 13.
        /// </summary>
        public Boolean StartErrorEV(Fehlertest fehler)
        {
            try
            {
                UInt16 timeout = 0;
                UInt64 fehler3 = 0;
                // E_discon and E_time both set bit 0x01; the PE and diode pairs set 0x02 and 0x04
                // the same way. The *_time variants differ only in the timeout chosen below.
                if (fehler.E_discon 
                                || fehler.E_time)
                    fehler3 |= ((ulong)ErrorElectroVehicle.error_E_discon);
                else
                    if (fehler.PE_Open_discon 
                                || fehler.PE_Open_time)
                    fehler3 |= ((ulong)ErrorElectroVehicle.error_PE_Open_discon);
                else
                    if (fehler.Di_Short_discon 
                                || fehler.Di_Short_time)
                    fehler3 |= ((ulong)ErrorElectroVehicle.error_Di_Short_discon);
                else
                    if (fehler.L1_open)
                    fehler3 |= 0x0040;
                else
                    if (fehler.L2_open)
                    fehler3 |= 0x0080;
                else
                    if (fehler.L3_open)
                    fehler3 |= 0x0100;
                else
                    if (fehler.N_open)
                    fehler3 |= 0x0200;
                else
                    if (fehler.PE_open)
                    fehler3 |= 0x0400;
                else
                    if (fehler.L_PE_1MOhm)
                    fehler3 |= 0x2000;

                // The shift counts mix hex and decimal (0x38 = 56, 40 = 0x28); byte i holds bits
                // 8i to 8i+7.
                byte[] data = new byte[10];
                data[7] = (byte)((fehler3 >> 0x38) & 0xFF);
                data[6] = (byte)((fehler3 >> 0x30) & 0xFF);
                data[5] = (byte)((fehler3 >> 40) & 0xFF);
                data[4] = (byte)((fehler3 >> 0x20) & 0xFF);
                data[3] = (byte)((fehler3 >> 0x18) & 0xFF);
                data[2] = (byte)((fehler3 >> 0x10) & 0xFF);
                data[1] = (byte)((fehler3 >> 8) & 0xFF);
                data[0] = (byte)(fehler3 & 0xFF);
                // The timeout follows the same priority: E_time uses timeout_Mode_E (default
                // 3000), PE_Open_time uses timeout_PE_Open (100), Di_Short_time uses
                // timeout_diode_Short (3000), and anything else uses timeout_in_ms (5000).
                if (fehler.E_time)
                    timeout = (ushort)fehler.timeout_Mode_E;
                else
                    if (fehler.PE_Open_time)
                    timeout = (ushort)fehler.timeout_PE_Open;
                else
                    if (fehler.Di_Short_time)
                    timeout = (ushort)fehler.timeout_diode_Short;
                else
                    timeout = (ushort)fehler.timeout_in_ms;
                data[9] = (byte)((timeout >> 8) & 0xFF);
                data[8] = (byte)(timeout & 0xFF);
                // A single attempt. The reply must pass MAEV1.checkMessage, which is checked after
                // a one-second pause.
                byte[] recvBytes = SendProtocolToQueue(210, data, true, waitTimeForReconnect: true, answerLength: 6);
                Thread.Sleep(FT_WRITE_TIMEOUT);
                if (MAEV1.checkMessage(recvBytes))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Sends token 0x52 up to three times back to back. Returns true as soon as
        /// MAEV1.AddMWErrorEV accepts a reply; the parsed data is not returned here.
        /// </summary>
        public bool GetErrorEV()
        {
            bool success = false;
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    byte[] data = new byte[0];
                    byte[] recvBytes = SendProtocolToQueue(0x52, data, true, false, 19);
                    if (MAEV1.AddMWErrorEV(recvBytes))
                        return true;
                }
                Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
                return false;
            }
            return success;
        }

        /// <summary>
        /// Returns the payload of a frame without checking its checksum. Example: 02 00 02 AA BB 01
        /// 69 gives AA BB.
        /// </summary>
        public static byte[] extractBytesReceived(byte[] data)
        {
            byte[] retMessage = new byte[0];
            int ii = 0;
            int i = 0;
            int msglength = 0;
            byte token = 0;

            // Frames shorter than the header give an empty array.
            if (data.Length < HEADER_SIZE)
                return retMessage;

            token = data[ii++];
            // The length is big-endian: 00 02 gives 2, and 01 00 gives 256.
            msglength += ((UInt16)(data[ii++] << 8));
            msglength += data[ii++];

            retMessage = new byte[msglength];

            // A truncated frame still yields an array of the announced length, filled with zeros;
            // e.g. 02 00 05 AA gives five zero bytes.
            if (data.Length < (msglength + (OVERHEAD_SIZE)))
                return retMessage;

            for (i = 0; i < msglength; i++, ii++)
            {
                retMessage[i] = data[ii];
            }

            return retMessage;
        }

        /// <summary>
        /// Runs SerialPortFixer on the port name first, logging and ignoring its failures, then
        /// opens the port if it is closed. port must be non-null, and exceptions from Open reach
        /// the caller.
        /// </summary>
        private void portSecureOpen()
        {
            Logger.Debug("portSecureOpen: Start");
           
            try
            {
                Logger.Debug("SerialPortFixer at portSecureOpen: " + port.PortName);
                SerialPortFixer.Execute(port.PortName);
            }
            catch (Exception ex1)
            {
                Logger.LogException(ex1);
            }

            if (!port.IsOpen)
                port.Open();
          
            Logger.Debug("portSecureOpen: End");
        }

        /// <summary>
        /// Closes and disposes the shared port and sets it to null, with fixed pauses and forced
        /// garbage collection. One pass takes at least about 11.3 s (1810 + 2500 + 2500 + 2500 +
        /// 2000 ms). Close is repeated every 100 ms until IsOpen reports false. Afterwards
        /// sendDataReceiveAnswer returns null until CreateOpenComPort creates a new port.
        /// </summary>
        private void portSecureClose()
        {
            Logger.Debug("portSecureClose: Start");

            if (port != null)
            {
                Thread.Sleep(1810);
                port.Close();
                Thread.Sleep(2500);
                while (port.IsOpen)
                {
                    port.Close();
                    Thread.Sleep(100);
                }
                port.Dispose();
                port = null;
                Thread.Sleep(2500);
                GC.Collect();
                Thread.Sleep(2500);
                GC.WaitForPendingFinalizers();
                Thread.Sleep(2000);

                Logger.Debug("portSecureClose: End");
            }
        }

        /// <summary>
        /// Two independent steps, each with its own catch: drop bytes waiting in the driver's input
        /// buffer, then reset recvIndex and release recvBuffer. With recvBuffer null,
        /// port_DataReceived allocates a new buffer sized to the next batch of bytes. If port is
        /// null, the first step throws and is logged, and the second still runs.
        /// </summary>
        public void ClearRecvBuffer()
        {
            Logger.Debug("ClearRecvBuffer: Start");
            try
            {
                if (port.IsOpen && port.BytesToRead > 0)
                    port.DiscardInBuffer();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            try
            {
                recvIndex = 0;
                if (recvBuffer != null)
                    Array.Clear(recvBuffer, 0, recvBuffer.Length);
                recvBuffer = null;
            }
            catch (Exception ex)
            {
                try
                {
                    Logger.LogException(ex);
                    Logger.Warn("ClearRecvBuffer exception with message " + ex.Message + " and type " + ex.GetType().Name);
                }
                catch (Exception ex2)
                {
                    Logger.LogException(ex2);
                }
            }
            Logger.Debug("ClearRecvBuffer: End");
        }

        /// <summary>
        /// Frames a request and runs one exchange through Send. The checksum is the sum of the
        /// token, both length bytes and every payload byte, cut to 16 bits and stored high byte
        /// first; e.g. token 0x02 with payload 00 00 becomes 02 00 02 00 00 00 04. Returns the
        /// reply frame, an empty array when waitForAnswer is false, or null on failure.
        /// </summary>
        public byte[] SendProtocol(byte token, byte[] rawMessage = null, bool waitForAnswer = false, bool reconnectAllowed = true, bool reconnectWaitTimeActive = false)
        {
            byte[] returnBytes = new byte[0];
            try
            {
                if (rawMessage == null) rawMessage = new byte[0];

                int i = 0;
                int j = 0;
                int Bytes2Send = 0;
                byte[] message = new byte[rawMessage.Length + OVERHEAD_SIZE];
                message[i++] = token;
                // The length is written high byte first and only its low 16 bits fit; the payloads
                // built in this class are at most 84 bytes.
                message[i++] = (byte)((rawMessage.Length >> 8) & 0xFF);
                message[i++] = (byte)((rawMessage.Length) & 0xFF);
                // Despite its name, Bytes2Send holds the running checksum as an int, and only its
                // low 16 bits go into the trailer: a sum of 0x1234 gives 12 34, and 0x10005 gives
                // 00 05.
                Bytes2Send += message[0];
                Bytes2Send += message[1];
                Bytes2Send += message[2];

                for (j = 0; j < rawMessage.Length; j++, i++)
                {
                    Bytes2Send += rawMessage[j];
                    message[i] = rawMessage[j];
                }
                message[i++] = (byte)((Bytes2Send >> 8) & 0xFF);
                message[i++] = (byte)((Bytes2Send) & 0xFF);

                // Any non-null result resets the failure counter. With waitForAnswer false, Send
                // returns an empty array even when no reply came, so such sends never count as
                // failures.
                returnBytes = Send(message, waitForAnswer);
                if (returnBytes != null)
                    Maev1ComFailureCounter = 0;

                if (MAEV1COMDebug)
                {
                    StringBuilder hex = new StringBuilder();
                    for (i = 0; i < message.Length; i++)
                        hex.AppendFormat("{0:x2}", message[i]);
                    Logger.Debug("MA EV 1: Finished to send Message: " + hex.ToString() + "\r\n");
                    // neede for analyses
                    if (returnBytes != null)
                    {
                        hex = new System.Text.StringBuilder();
                        for (i = 0; i < returnBytes.Length; i++)
                            hex.AppendFormat("{0:x2}", returnBytes[i]);
                        Logger.Debug("MA EV 1: Finished to receive Message: " + hex.ToString() + "\r\n");
                    }
                }
            }
            catch (System.IO.IOException)
            {
                // The IOException leads to a reconnect, when allowed, and a null result, which the
                // finally block then counts as a failure.
                Logger.Debug("MA EV 1: SendProtocol: IOException in Sendprotocol");
                try
                {
                    if (reconnectAllowed) ReconnectUSB(reconnectWaitTimeActive);
                    returnBytes = null;
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex.ToString());
                    Logger.LogException(ex);
                }
            }
            catch (Exception ex2)
            {
                Logger.LogException(ex2);
                Logger.Debug("MA EV 1: SendProtocol: Exception in Sendprotocol");
                try
                {
                    returnBytes = null;
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex.ToString());
                    Logger.LogException(ex);
                }
            }
            finally
            {
                // Failure handling. A failure reconnects when the caller allows it, and from the
                // fifth consecutive failure on it reconnects regardless. From the seventh, the
                // open flag is cleared: the worker then stops retrying the current request and
                // reopens through ConnectUSB for its next one.
                if (returnBytes == null)
                {
                    try
                    {
                        Maev1ComFailureCounter++;
                        if (reconnectAllowed || (Maev1ComFailureCounter >= 5))
                            ReconnectUSB(reconnectWaitTimeActive);

                        // at this point we have no success to communicate with MA EV 1, so we do a application "reset" in MA EV 1 communication
                        if (Maev1ComFailureCounter > 6)
                        {
                            Logger.Debug("MA EV 1: Deactivating COM Port from SendProtocol....");
                            Maev1CommunicatorComPortOpen = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Debug(ex.ToString());
                        Logger.LogException(ex);
                    }
                }
            }

            return returnBytes;
        }

        /// <summary>
        /// Static receive buffer and fill count shared by all instances. ClearRecvBuffer resets
        /// both before each exchange, port_DataReceived fills recvBuffer from index 0 and sets
        /// recvIndex to its length, and sendDataReceiveAnswer copies the first recvIndex bytes to
        /// test for a complete frame.
        /// </summary>
        public static byte[] recvBuffer;
        static int recvIndex;

        private void OnSerialDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                int num = recvIndex;
                byte[] buffer = new byte[num];
                String str = "";
                for (int ix = 0; ix < num; ix++)
                {
                    buffer[ix] = recvBuffer[ix];
                    str += buffer[ix].ToString("X2") + " ";
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs one exchange and checks the reply token. With waitForAnswer, the reply must start
        /// with the request token or that token with bit 7 cleared: 0xD0 accepts 0xD0 or 0x50,
        /// while 0x10 accepts only 0x10. A missing or mismatched reply gives null. Without
        /// waitForAnswer an empty array comes back whatever happened, although the exchange still
        /// waits for a complete frame.
        /// </summary>
        public byte[] Send(byte[] message, bool waitForAnswer = false)
        {
            // Bytes left over from an earlier exchange are dropped before the request is written,
            // so they are not collected as this reply.
            ClearRecvBuffer();
            byte[] retMessage = null;
            
            retMessage = sendDataReceiveAnswer(message);

            if (waitForAnswer)
            {
                byte temp_message = message[0];
                byte mask = 0x7F;
                byte calculatedAnswerToken = (byte)(temp_message & mask);
                
                // last 0x0C needs id to recvBuffer.Length for MA EV V3 messages
                if (retMessage != null && retMessage.Length > 0)
                    recvIndex = retMessage.Length;

                // A non-null result from sendDataReceiveAnswer has passed CheckMessageComplete and
                // so holds at least 5 bytes, which keeps retMessage[0] in range.
                if (retMessage != null && (retMessage[0] == message[0] || retMessage[0] == calculatedAnswerToken))
                {
                    if (waitForAnswer)
                        return retMessage;
                }
                else
                    return null;
            }
            return new byte[0];
        }

        /// <summary>
        /// Writes a frame and polls for a complete reply while holding serialData, with up to three
        /// tries. Each try writes the frame and waits for the driver's output buffer to empty. It
        /// then reads through port_DataReceived, which sleeps 100 ms itself, checks the bytes with
        /// CheckMessageComplete, and pauses 10 ms between checks, for up to WAIT_MESSAGE_TIMEOUT
        /// ms. Returns the frame, or null on timeout, on exception, or when no port exists; that
        /// last case also clears the open flag.
        /// </summary>
        public byte[] sendDataReceiveAnswer(byte[] message)
        {
            int maxtries = 3;
            byte[] retMessage = new byte[0];
            if (port == null)
            {
                Logger.Info("MA EV 1: port == null");
                Maev1CommunicatorComPortOpen = false;
                return null;
            }
            lock (serialData)
            {
                if (!port.IsOpen)     // happens after timeout or cable replugging
                {
                    Logger.Debug("MA EV 1: Port is not open at SendDataReceiveAnswer");
                    portSecureOpen();
                }
                int tries = 0;
                Boolean received = false;
                Stopwatch stopwatch = new Stopwatch();

                try
                {
                    while (!received && tries < maxtries)
                    {

                        port.WriteTimeout = WriteTimeout;
                        port.ReadTimeout = ReadTimeout;

                        // The whole frame is written again on every try, so the device may receive
                        // the same request up to three times when its replies go missing.
                        port.Write(message, 0, message.Length); // ET-232

                        // Each try starts with nothing counted, although recvBuffer keeps the size
                        // it got on its first read.
                        recvIndex = 0;

                        // Wait until all bytes are transmitted                      
                        while (port.BytesToWrite > 0)
                        {
                            (new ManualResetEvent(false)).WaitOne(1);
                        }

                        stopwatch.Reset();
                        stopwatch.Start();

                        do
                        {
                            // Called directly as a polling read, not from a SerialPort event; the
                            // null arguments are never used by that method.
                            port_DataReceived(null, null); // ET-232

                            // check bytes in recvBuffer for complete message                               
                            int num = recvIndex;
                            retMessage = new byte[num];

                            for (int ix = 0; ix < num; ix++)
                            {
                                retMessage[ix] = recvBuffer[ix];
                            }
                            // Incomplete bytes, or bytes failing the checksum, keep the loop
                            // polling until the timeout. Extra bytes after a complete frame are
                            // accepted, because CheckMessageComplete only needs at least the
                            // announced length.
                            if (CheckMessageComplete(retMessage))
                            {
                                received = true;
                            }
                            else
                                (new ManualResetEvent(false)).WaitOne(10);

                        } while (!received && stopwatch.ElapsedMilliseconds < WAIT_MESSAGE_TIMEOUT);

                        tries++;
                        if (!received && tries < maxtries)
                            Logger.Debug("MA EV 1: Repeating");

                        stopwatch.Stop();
                    }

                    // Three tries without a complete frame end with null, which Send passes on as
                    // null to callers waiting for an answer.
                    if (!received)
                    {
                        // timeout occured
                        retMessage = null;
                    }
                }
                catch (System.IO.IOException)
                {
                    Logger.Debug("MA EV 1: IOexception occured");
                    retMessage = null;
                    try
                    {
                        Logger.Debug("SerialPortFixer at SendDataAndReceive 1: " + port.PortName);
                        SerialPortFixer.Execute(port.PortName);
                    }
                    catch (Exception)
                    {
                        Logger.Debug("MA EV 1: IOException: Flush not possible...");
                    }
                }
                catch (System.TimeoutException)
                {
                    Logger.Debug("MA EV 1: Timeoutexception occured");
                    retMessage = null;
                    try
                    {
                        port.BaseStream.Flush();
                        Logger.Debug("SerialPortFixer at SendDataAndReceive 2: " + port.PortName);
                        SerialPortFixer.Execute(port.PortName);
                    }
                    catch (Exception)
                    {
                        Logger.Debug("MA EV 1: TimeoutException: Flush not possible...");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug("MA EV 1: Exception occured");
                    Logger.LogException(ex);
                    retMessage = null;
                }
                finally
                {
                    stopwatch.Stop();
                }
            }
            return retMessage;
        }

        /// <summary>
        /// True when the bytes hold a frame whose announced length fits and whose checksum matches:
        /// the sum of the token, both length bytes and the payload, minus the big-endian trailer,
        /// must be 0. Example: 02 00 02 AA BB 01 69 sums to 0x169 and the trailer reads 0x0169, so
        /// it is complete; with trailer 01 68 it is rejected. Fewer than 5 bytes, or fewer than
        /// length + 5, give false.
        /// </summary>
        private static bool CheckMessageComplete(byte[] Bytes2Check)
        {
            bool ret = false;
            int i = 0;
            int j = 0;
            int msglength = 0;
            byte token = 0;
            try
            {
                if (Bytes2Check.Length >= (OVERHEAD_SIZE))
                {
                    token = Bytes2Check[i++];
                    msglength += ((UInt16)(Bytes2Check[i++] << 8));
                    msglength += Bytes2Check[i++];

                    if (Bytes2Check.Length >= (msglength + (OVERHEAD_SIZE)))
                    {
                        int calculated_checksum = 0;
                        calculated_checksum += Bytes2Check[0];
                        calculated_checksum += Bytes2Check[1];
                        calculated_checksum += Bytes2Check[2];

                        byte[] rawMessage = new byte[msglength];
                        for (j = 0; j < msglength; j++, i++)
                        {
                            rawMessage[j] = Bytes2Check[i];
                            calculated_checksum += Bytes2Check[i];
                        }

                        Int32 read_checksum = 0;
                        read_checksum = ((UInt16)(Bytes2Check[i++] << 8));
                        read_checksum += Bytes2Check[i++];

                        calculated_checksum -= read_checksum;

                        if (calculated_checksum == 0)
                        {
                            ret = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return ret;
        }

        /// <summary>
        /// Reads what the driver holds into recvBuffer under readLock, after a 100 ms pause. A null
        /// recvBuffer is allocated with exactly the byte count now available. Later calls write
        /// from index 0 again and read at most that many bytes, and recvIndex is set to the
        /// buffer's full length. Invalid-operation, timeout and null-reference exceptions are
        /// swallowed; other exceptions are logged.
        /// </summary>
        private void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            lock (readLock)
            {
                try
                {
                    Thread.Sleep(100);

                    int num = port.BytesToRead;
                    if (num <= 0) return;
                    int i = 0;

                    if (recvBuffer == null) recvBuffer = new byte[num];

                    // read min. of BytesTorRead and BufferLenth
                    for (i = 0; i < num; i++)
                    {
                        if (i >= recvBuffer.Length)
                        {
                            break;
                        }
                        byte recvByte = (byte)port.ReadByte();
                        recvBuffer[i] = recvByte;

                        if (recvIndex >= recvBuffer.Length)
                        {
                            recvIndex = 0;
                            port.DiscardInBuffer();
                        }
                    }

                    // recvIndex marks the whole buffer as filled, and sendDataReceiveAnswer copies
                    // and tests that many bytes.
                    recvIndex = recvBuffer.Length;

                    // for debugging
                    String str = "";
                    int num_cnt = recvIndex;
                    byte[] debugBuffer = new byte[num_cnt];

                    if (recvBuffer != null)
                    {
                        for (i = 0; i < recvBuffer.Length; i++)
                        {
                            debugBuffer[i] = recvBuffer[i];
                            str += debugBuffer[i].ToString("X2") + " ";
                        }

                        Logger.Debug("MA EV 1 port_DataRecevied Received Message: " + str);
                    }
                    else
                        Logger.Debug("MA EV 1 port_DataRecevied Received Message: null");
                }
                catch (InvalidOperationException)
                {
                }
                catch (System.TimeoutException)
                {
                }
                catch (System.NullReferenceException)
                {
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    Logger.Debug("port_DataReceived error....");
                }
            }
        }

        #endregion

        #region Connect and Reconnect USB

        /// <summary>
        /// Names of every serial port the operating system reports, without any filtering.
        /// </summary>
        public string[] GetAllComPorts()
        {
            string[] AllComPorts = System.IO.Ports.SerialPort.GetPortNames();

            return AllComPorts;
        }

        public string GetMaev1ComPort()
        {
            string MaEv1ComPort = null;
            string[] AllComPorts = GetAllComPorts();

            return MaEv1ComPort;
        }



        /// <summary>
        /// The name argument is adjusted and the port is created from it.
        /// </summary>
        public Boolean CreateOpenComPort(string name)
        {
            Boolean retVal = false;
            try
            {
                // Only COM5, COM6 and COM7 get a trailing colon, so "COM5" becomes "COM5:"; any
                // other name is used unchanged.
                if (name.Equals("COM5"))
                    name = "COM5:";

                if (name.Equals("COM6"))
                    name = "COM6:";

                if (name.Equals("COM7"))
                    name = "COM7:";

                // class SerialPort for PC
                port = new SerialPort(name, BaudRate, Parity.None, 8, StopBits.One);
                port.Handshake = Handshake.None;
                port.ReadTimeout = ReadTimeout;
                port.WriteTimeout = WriteTimeout;

                // Returns true once the port is open. The previous port object is not closed here;
                // ConnectUSB and ReconnectUSB call portSecureClose first. If opening fails, port
                // still points at the new unopened object, and a later sendDataReceiveAnswer tries
                // to open it again.
                Thread.Sleep(500);

                portSecureOpen();
                retVal = true;
            }
            catch (System.IO.IOException)
            {
                Logger.Debug("MA EV 1: Reconnect-USB Failure!\r\n");
                retVal = false;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Tries only ports named COM5 and COM6, in the order the system lists them. A port counts
        /// as the device when a direct version query (token 0x10) returns data, and the first such
        /// port wins and stays open. The next CreateOpenComPort call replaces the shared port
        /// object for a port that failed the query.
        /// </summary>
        private Boolean searchAndConnect()
        {
            string[] AllComPorts = System.IO.Ports.SerialPort.GetPortNames();
            foreach (var s in AllComPorts)
            {
                Logger.Info("MA EV 1 SearchAndConnect found at port: " + s);
                if (s.Equals("COM5") || s.Equals("COM6"))
                {
                    try
                    {
                        if (CreateOpenComPort(s))
                        {
                            // The query calls SendProtocol directly. ConnectUSB runs on the worker
                            // loop, where a queued request would wait for that same worker.
                            MAEV1Data.AllMaEV1Data.GerVersData maEvGerVersData = GetMaEv1Info_DirectSend();
                            if (maEvGerVersData == null)
                            {
                                continue;
                            }
                            Logger.Debug("MA EV 1: Connection Established!\r\n");
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Serialises calls to port_DataReceived.
        /// </summary>
        private object readLock = new object();

        /// <summary>
        /// Closes the shared port through portSecureClose, about 11 s, and recreates it under the
        /// same name. With no port it does nothing and returns false. The result only says whether
        /// the new port opened; the device is not queried. An IOException also clears the worker's
        /// open flag.
        /// </summary>
        public Boolean ReconnectUSB(Boolean waitTime = false)
        {
            Boolean retVal = false;

            try
            {
                ClearRecvBuffer();
                string portName = null;
                if (port != null)
                {
                    portName = port.PortName;
                    portSecureClose();
                }

                if (portName != null)
                {
                    retVal = CreateOpenComPort(portName);
                }
            }
            catch (System.IO.IOException)
            {
                Logger.Debug("MA EV 1: Reconnect-USB Failure! IOException\r\n");
                retVal = false;

                Maev1CommunicatorComPortOpen = false;
            }
            catch (Exception ex)
            {
                Logger.Debug("MA EV 1: Reconnection Failure!" + ex.ToString() + ex.Message + "\r\n");
                Logger.LogException(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Connects the SerialPort path. With an existing port it closes it, reopens the same name
        /// and checks the device with a version query. If that fails it closes again and searches
        /// COM5 and COM6. Without a port it searches straight away. Any false result leads to one
        /// more search, so a failing call can scan the ports twice.
        /// </summary>
        public Boolean ConnectUSB()
        {
            Boolean retVal = false;
            try
            {
                string portName = null;
                if (port != null)
                {
                    portName = port.PortName;

                    portSecureClose();
                }

                if (portName != null)
                {
                    if (CreateOpenComPort(portName))
                    {
                        MAEV1Data.AllMaEV1Data.GerVersData maEvGerVersData = GetMaEv1Info_DirectSend();
                        if (maEvGerVersData == null)
                        {
                            portSecureClose();
                            retVal = searchAndConnect();
                        }
                        else
                        {
                            retVal = true;
                        }
                    }
                }
                else
                {
                    retVal = searchAndConnect();
                }
            }
            catch (Exception ex)
            {
                Logger.Debug("MA EV 1: Connection Failure!" + ex.ToString() + ex.Message + "\r\n");
                Logger.LogException(ex);
            }

            if (retVal == false)
            {
                try
                {
                    retVal = searchAndConnect();
                }
                catch (Exception ex)
                {
                    Logger.Debug("MA EV 1: Connection Failure, last try in this run!" + ex.ToString() + ex.Message + "\r\n");
                    Logger.LogException(ex);
                }
            }
            return retVal;
        }

        private void pin_Changed(object sender, SerialPinChangedEventArgs e)
        {
            Logger.Debug("MA EV 1: Pin_Changed called");
        }

        /// <summary>
        /// Error handler for the SerialPort: drops the receive buffer and reconnects under the same
        /// port name, only logging a failure.
        /// </summary>
        private void port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            Logger.Debug("MA EV 1: ErrorReceived called");
            try
            {
                ClearRecvBuffer();
                ReconnectUSB();
            }
            catch (Exception)
            {
                Logger.Debug("MA EV 1: ErrorReceived: Error during ReconnectUSB");
            }
        }

        #endregion

        #region String to Byte

        /// <summary>
        /// Payload byte values for SendSteuerData: connection state, CP state and PP state. Each is
        /// a single-bit code except CP_STATE_N, which is 0 and so gives the same byte as an
        /// unrecognised string.
        /// </summary>
        const int CONNECTION_STATE_EIN = 0x01;
        const int CONNECTION_STATE_AUS = 0x02;
        const int CONNECTION_STATE_STATUS_E_AN = 0x04;
        const int CONNECTION_STATE_CP_RELAIS_AUS = 0x08;
        const int CONNECTION_STATE_PP_RELAIS_AUS = 0x10;

        const int CP_STATE_A = 0x01;
        const int CP_STATE_B = 0x02;
        const int CP_STATE_C = 0x04;
        const int CP_STATE_D = 0x08;
        const int CP_STATE_N = 0x00;

        const int PP_STATE_NC = 0x01;
        const int PP_STATE_13A = 0x02;
        const int PP_STATE_20A = 0x04;
        const int PP_STATE_32A = 0x08;
        const int PP_STATE_63A = 0x10;

        /// <summary>
        /// The same PP codes as the PP_STATE_ constants, as a byte enum.
        /// </summary>
        enum SteuerDataPP_State : byte
        {
            PP_State_NC = 0x01,
            PP_State_13A = 0x02,
            PP_State_20A = 0x04,
            PP_State_32A = 0x08,
            PP_State_63A = 0x10,
        }

        /// <summary>
        /// PP codes in bits 7–11 of a UInt16 (NC = 0x0080 up to 63 A = 0x0800).
        /// </summary>
        enum SystemData_PP_State : UInt16
        {
            PP_State_NC = 0x0080,
            PP_State_13A = 0x0100,
            PP_State_20A = 0x0200,
            PP_State_32A = 0x0400,
            PP_State_63A = 0x0800,
        }

        /// <summary>
        /// CP_State uses bits 0–3 and CP_Error uses bits 4–6, so the two can be combined in one
        /// UInt16 without overlap.
        /// </summary>
        enum CP_State : UInt16
        {
            CP_State_A = 0x0001,
            CP_State_B = 0x0002,
            CP_State_C = 0x0004,
            CP_State_D = 0x0008,
        }

        enum CP_Error : UInt16
        {
            CP_Error_E = 0x0010,
            CP_Error_DiSh = 0x0020,
            CP_Error_PeOp = 0x0040,
        }

        /// <summary>
        /// Exact, case-sensitive match: "EIN" gives 0x01, "Status E An" gives 0x04, and "ein" gives
        /// 0x00.
        /// </summary>
        public Byte connection_state_string(String index)
        {
            if (index == "EIN")
                return CONNECTION_STATE_EIN;
            else if (index == "AUS")
                return CONNECTION_STATE_AUS;
            else if (index == "Status E An")
                return CONNECTION_STATE_STATUS_E_AN;
            else if (index == "EV CP Relais Aus")
                return CONNECTION_STATE_CP_RELAIS_AUS;
            else if (index == "EV PP Relais Aus")
                return CONNECTION_STATE_PP_RELAIS_AUS;
            else
                return 0x00;
        }

        /// <summary>
        /// "C" gives 0x04; "N" and any unknown string both give 0x00.
        /// </summary>
        public Byte cp_state_string(String index)
        {
            if (index == "N")
                return CP_STATE_N;
            else if (index == "A")
                return CP_STATE_A;
            else if (index == "B")
                return CP_STATE_B;
            else if (index == "C")
                return CP_STATE_C;
            else if (index == "D")
                return CP_STATE_D;
            else
                return 0x00;
        }

        /// <summary>
        /// The rating must be bare digits: "32" gives 0x08, while "32A" is not recognised and gives
        /// 0x00.
        /// </summary>
        public Byte pp_state_string(String index)
        {
            if (index == "NC")
                return PP_STATE_NC;
            else if (index == "13")
                return PP_STATE_13A;
            else if (index == "20")
                return PP_STATE_20A;
            else if (index == "32")
                return PP_STATE_32A;
            else if (index == "63")
                return PP_STATE_63A;
            else
                return 0x00;
        }

        /// <summary>
        /// Returns the ErrorElectroVehicle bit for a UI label, e.g. "Fehler PEop Zeit" gives 16;
        /// unknown labels give 0.
        /// </summary>
        public UInt16 cp_error_string(String index)
        {
            if (index == "Fehler E")
                return (UInt16)ErrorElectroVehicle.error_E_discon;
            else if (index == "Fehler PEop")
                return (UInt16)ErrorElectroVehicle.error_PE_Open_discon;
            else if (index == "Fehler DiSh")
                return (UInt16)ErrorElectroVehicle.error_Di_Short_discon;
            else if (index == "Fehler E Zeit")
                return (UInt16)ErrorElectroVehicle.error_E_time;
            else if (index == "Fehler PEop Zeit")
                return (UInt16)ErrorElectroVehicle.error_PE_Open_time;
            else if (index == "Fehler DiSh Zeit")
                return (UInt16)ErrorElectroVehicle.error_Di_Short_time;
            else
                return 0x00;
        }
        #endregion

        #region Set and Get MA EV 1 Functions

        public class ResistCalibration
        {
            public float gain;
            public float offset;
        }

        /// <summary>
        /// Sends offset and gain as 8 bytes with token 0xF5: offset in bytes 0–3 and gain in bytes
        /// 4–7, each in BitConverter's byte order (little-endian on the usual x86 and x64 hosts). A
        /// single attempt; true when MAEV1.checkMessage accepts the reply after a one-second pause.
        /// </summary>
        public Boolean SetResistanceCalibration(float offset = 0.0f, float gain = 1.0f)
        {
            try
            {
                byte[] data = new byte[8];
                byte[] offset_ = BitConverter.GetBytes((Single)offset);
                byte[] gain_ = BitConverter.GetBytes((Single)gain);
                offset_.CopyTo(data, 0);
                gain_.CopyTo(data, 4);
                byte[] recvBytes = SendProtocolToQueue(0xF5, data, true, false, 0x06);
                Thread.Sleep(FT_WRITE_TIMEOUT);
                if (MAEV1.checkMessage(recvBytes))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Pure calculation with no device traffic: the offset is negated and the gain becomes 1500
        /// / (gain + offset). Example: offset 10 and gain 1490 give offset -10 and gain 1500 / 1500
        /// = 1.0. When gain + offset is 0, the float division gives infinity instead of throwing.
        /// </summary>
        public ResistCalibration ResistanceCalibrationCalculation(float offset = 0.0f, float gain = 1.0f)
        {
            ResistCalibration resistance = new ResistCalibration();
            resistance.offset = 0 - offset;
            resistance.gain = 1500 / (gain + offset);
            return resistance;
        }

        /// <summary>
        /// Sends token 0x75 and reads offset and gain as floats from reply bytes 3–6 and 7–10,
        /// which on the SerialPort path are the first 8 payload bytes after the 3-byte header. A
        /// null or too-short reply makes BitConverter throw; that is logged and null is returned.
        /// </summary>
        public ResistCalibration GetResistanceCalibration()
        {
            try
            {
                ResistCalibration resistance = new ResistCalibration();
                byte[] data = new byte[0];
                byte[] recvBytes = SendProtocolToQueue(0x75, data, true, false, 0x0D);
                resistance.offset = BitConverter.ToSingle(recvBytes, 3);
                resistance.gain = BitConverter.ToSingle(recvBytes, 7);

                return resistance;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Sends snr, tnr and bezeichnung as fields of 12, 8 and 64 bytes (84 in total) with token
        /// 0x90. Each field is ASCII-encoded, with characters outside ASCII becoming '?', and
        /// padded with zeros. A string longer than its field makes CopyTo throw, which is logged,
        /// and nothing is sent. The reply is not checked.
        /// </summary>
        public void SetMaEv1Info(String snr, String tnr, String bezeichnung)
        {
            try
            {
                byte[] snr_ = new byte[SNR_SIZE];
                ASCIIEncoding.ASCII.GetBytes(snr).CopyTo(snr_, 0);
                byte[] tnr_ = new byte[8];
                ASCIIEncoding.ASCII.GetBytes(tnr).CopyTo(tnr_, 0);
                byte[] bezeichnung_ = new byte[MAEV1communication.BEZ_SIZE];
                ASCIIEncoding.ASCII.GetBytes(bezeichnung).CopyTo(bezeichnung_, 0);
                byte[] data = new byte[(snr_.Length + tnr_.Length + bezeichnung_.Length)];
                snr_.CopyTo(data, 0);
                tnr_.CopyTo(data, snr_.Length);
                bezeichnung_.CopyTo(data, snr_.Length + tnr_.Length);
                byte[] recvBytes = SendProtocolToQueue(0x90, data, true, false, 0x05);
                Thread.Sleep(FT_WRITE_TIMEOUT);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
        }

        /// <summary>
        /// Version query (token 0x10) used by ConnectUSB and searchAndConnect. It bypasses the
        /// queue and calls SendProtocol with reconnect disabled, returning the data stored by
        /// MAEV1.AddGerVersDat or null. A failure still increments Maev1ComFailureCounter, and from
        /// the fifth consecutive failure SendProtocol reconnects even here.
        /// </summary>
        private MAEV1Data.AllMaEV1Data.GerVersData GetMaEv1Info_DirectSend()
        {
            try
            {
                byte[] data = new byte[0];
                byte[] recvBytes = SendProtocol(0x10, data, true, false, false);
                MAEV1Data.AllMaEV1Data.GerVersData MAGerVerDat = null;
                if (MAEV1.AddGerVersDat(recvBytes))
                    MAGerVerDat = MAEV1.MAEV1AllData.MAGerVerDat;
                return MAGerVerDat;
            }
            catch (System.IO.IOException ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: Direct Send: IOException in Sendprotocol");
                Thread.Sleep(500);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug(ex.ToString());
                if (ex.Message != null)
                    Logger.Debug(ex.Message);
            }
            return null;
        }

        // Wird in MAEV1 Home benutzt
        public MAEV1Data.AllMaEV1Data.GerVersData GetMaEv1Info(bool waitTimeForReconnect = false)
        {            
            try
            {
                byte[] data = new byte[0];

                byte[] recvBytes = SendProtocolToQueue(0x10, data, true, waitTimeForReconnect: waitTimeForReconnect , answerLength: 109);
                MAEV1Data.AllMaEV1Data.GerVersData MAGerVerDat = null;
                if (MAEV1.AddGerVersDat(recvBytes))
                    MAGerVerDat = MAEV1.MAEV1AllData.MAGerVerDat;
                return MAGerVerDat;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug(ex.ToString());
                if (ex.Message != null)
                    Logger.Debug(ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Token 0x0E, a single attempt; the reply is parsed by MAEV1.AddSystemData.
        /// </summary>
        public MAEV1Data.AllMaEV1Data.SystemStatusData GetSystemData()
        {
            try
            {
                byte[] data = new byte[0];
                byte[] recvBytes = SendProtocolToQueue(0x0E, data, true, false, 0x1D);
                MAEV1Data.AllMaEV1Data.SystemStatusData MAEVSystemStatusData = null;
                if (MAEV1.AddSystemData(recvBytes))
                    MAEVSystemStatusData = MAEV1.MAEV1AllData.MAEVSystemStatusData;
                return MAEVSystemStatusData;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Sends token 0xF9 once; true when checkMessage accepts the reply after a one-second
        /// pause.
        /// </summary>
        public Boolean SetPeakWertReset()            
        {
            try
            {
                byte[] data = new byte[0];
                byte[] recvBytes = SendProtocolToQueue(0xF9, data, true, false, 0x06);
                Thread.Sleep(FT_WRITE_TIMEOUT);
                if (MAEV1.checkMessage(recvBytes))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Sends token 0xF3 once, with no pause after the reply; true when checkMessage accepts it.
        /// </summary>
        public Boolean DeleteCalibration()
        {
            try
            {
                byte[] data = new byte[0];
                byte[] recvBytes = SendProtocolToQueue(0xF3, data, true, false, 0x06);
                if (MAEV1.checkMessage(recvBytes))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Logger.Debug("MA EV 1: " + ex.ToString());
                if (ex.Message != null)
                    Logger.Debug("MA EV 1: " + ex.Message);
            }
            return false;
        }

        #endregion
        #endregion

    }
}

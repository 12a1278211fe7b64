using System;
using System.Collections.Generic;
using System.IO.Ports;
using InTheHand.Net.Sockets;
using InTheHand.Net.Bluetooth;
using System.Runtime.InteropServices;
using Telveren;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.Linq;

namespace Briberen.Bluetooth
{
    /// <summary>
    /// Class that implements a printer driver for the ASL printer.
    /// </summary>
    public class AslPrinter : InTheHandSocket
    {

        #region PORTEMU

        /// <summary>
        /// Parameter block passed by reference to RegisterBluetoothCOMPort; Connect fills only
        /// device and channel, so every other field, including the MTU values and the port flags,
        /// reaches the native call as zero.
        /// </summary>
        internal struct PORTEMUPortParams
        {
            internal int channel;
            internal int flocal;
            internal long device;
            internal int imtu;      /* default to 1024 */
            internal int iminmtu;   /* default to 1024 */
            internal int imaxmtu;   /* default to 1024 */
            internal int isendquota;
            internal int irecvquota;
            internal Guid uuidService;
            internal RFCOMM_PORT_FLAGS uiportflags;
        };
        // EXPLORER_COMM_PORT_FLAGS, RFCOMM_PORT_FLAGS
        internal enum RFCOMM_PORT_FLAGS
        {
            REMOTE_DCB = 1, // remote control the DCB
            KEEP_DCD = 2,   // don't drop DCD when channel closes
            AUTHENTICATE = 4, // request authenticationation
            ENCRYPT = 8, // request encryption
        }
        /// <summary>
        /// P/Invoke into coredll.dll, the Windows CE core library; Connect treats a zero return as
        /// a failed registration and keeps any non-zero handle for later deregistration.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr RegisterBluetoothCOMPort([MarshalAs(UnmanagedType.LPWStr)] string lpszType,
            Int32 dwIndex, ref PORTEMUPortParams pep);

        /// <summary>
        /// Counterpart of RegisterBluetoothCOMPort; Connect and Close call it with the stored
        /// handle, ignore its return value and reset the handle to zero afterwards.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr DeregisterBluetoothCOMPort(IntPtr handle);
        
        private const byte RFCOMM_CHANNEL_ALL = 0;          // all channels
        private const byte RFCOMM_CHANNEL_MULTIPLE = 254;    // multiple connections
        private const byte RFCOMM_CHANNEL_CLIENT_ONLY = 255; // no server - client only
        #endregion

        /// <summary>
        /// Firmware config value
        /// </summary>
        public const int ASL_FW = 3;
        /// <summary>
        /// Serial number config value
        /// </summary>
        public const int ASL_Serial = 6;
        /// <summary>
        /// Internal configuration flags
        /// </summary>
        public const int ASL_INTERNAL = 9;
        /// <summary>
        /// Auxiliary configuration flags
        /// </summary>
        public const int ASL_AUX = 23;
        /// <summary>
        /// MT102 Printer configuration flags
        /// </summary>
        public const int ASL_MT102FLAGS = 19;
        /// <summary>
        /// Label configuration
        /// </summary>
        public const int ASL_LABEL_CONF = 76;
        /// <summary>
        /// Label-line to printer head offset in dots
        /// </summary>
        public const int ASL_LABEL_PRINT_OFFSET = 71;
        /// <summary>
        /// Label-line to label stream offset in dots
        /// </summary>
        public const int ASL_LABEL_LABEL_OFFSET = 72;
        /// <summary>
        /// Label length
        /// </summary>
        public const int ASL_LABEL_LABEL_LENGTH = 73;
        /// <summary>
        /// Label-offset to transmission line-sensor offset in dots
        /// </summary>
        public const int ASL_LABEL_PERFO_OFFSET = 74;
        /// <summary>
        /// Black mark width (for Perforation sensor)
        /// </summary>
        public const int ASL_LABEL_BLACKMARK_LEN = 75;

        /// <summary>
        /// Next Label after Printing
        /// </summary>
        public const int ASL_LABEL_Next_AFTER_PRIN = 77;

        static public string Prefix = "ASL";
        /// <summary>
        /// Passed to BluetoothSecurity.SetPin for the device address at the start of each Connect,
        /// before the COM port is registered.
        /// </summary>
        static public string Pin = "1234";

        /// <summary>
        /// System handle for the ASL COM port
        /// </summary>
        public static IntPtr Handle
        {
            get { return handle; }
            set { handle = value; }
        }
        /// <summary>
        /// Handle for the serial port
        /// </summary>
        public static SerialPort SerialPort
        {
            get { return serialPort; }
            set { serialPort = value; }
        }

        /// <summary>
        /// Currently active instance of this class
        /// </summary>
        public static AslPrinter Instance
        {
            get { return instance; }
            set { instance = value; }
        }

        /// <summary>
        /// Sync-Object für den Verbindungsaufbau
        /// </summary>
        public static object ASLConnectSyncObject = new object();

        /// <summary>
        /// Shared by all instances; zero means no port is registered, and Connect, Close and the
        /// settings entry "ASL-Printer-Handle" keep it in step with the native registration.
        /// </summary>
        static private IntPtr handle;
        /// <summary>
        /// The single port used by every instance's Send, Receive and query methods; Connect
        /// replaces it and Close sets it to null.
        /// </summary>
        static private SerialPort serialPort = null;

        /// <summary>
        /// Should i send something?
        /// </summary>
        public static bool ShouldSend
        {
            get
            {
                return shouldSend;
            }
            set {
                shouldSend = value;
            }
        }
        /// <summary>
        /// Set during Connect and cleared by Close; Connected and Close compare against it, so only
        /// the most recently connected instance reports itself connected or can close the port.
        /// </summary>
        static private AslPrinter instance = null;
        /// <summary>
        /// Flow flag written by SerialPort_DataReceived and Connect and read by WaitForSendSlot; it
        /// starts false, so writes block until Connect or a received byte sets it.
        /// </summary>
        static private bool shouldSend = false;
        /// <summary>
        /// Column count since the last PrintNewLine; WriteText adds each text's length and
        /// SetPosition pads with spaces up to a target column.
        /// </summary>
        private int position = 0;

        /// <summary>
        /// Received chunks, oldest first; query methods take their reply as the last element, and
        /// SerialPort_DataReceived trims the list to at most nine chunks after each event.
        /// </summary>
        private List<byte[]> buffer;
        /// <summary>
        /// Data which is send from the printer to the pc.
        /// </summary>
        public List<byte[]> Buffer
        {
            get
            {
                return buffer;
            }
            set
            {
                buffer = value;
            }
        }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="bluetoothDeviceInfo">information about the device</param>
        public AslPrinter(BluetoothDeviceInfo bluetoothDeviceInfo) : base(bluetoothDeviceInfo) {
            // The list must exist before Connect subscribes SerialPort_DataReceived, which appends
            // to it on every event.
            Buffer = new List<byte[]>();
        }

        /// <summary>
        /// Connect to a ASL printer.
        /// </summary>
        public override void Connect() {
            // The connected check happens before the lock is taken, and an already connected
            // instance gets an exception rather than a reconnect.
            if (!Connected)
            {
            // The shared lock is held for the whole setup so no other locked exchange interleaves
            // with teardown, registration and the configuration checks; the query methods called
            // inside take the same lock again, which Monitor allows on the same thread.
            lock (AslPrinter.ASLConnectSyncObject)
            {
                // The PIN is set for this device address before the port registration that opens
                // the connection.
                BluetoothSecurity.SetPin(BluetoothDeviceInfo.DeviceAddress, Pin);
                PORTEMUPortParams ps = new PORTEMUPortParams();
                // The Bluetooth address, as a 64-bit number, identifies the device to the native
                // registration.
                ps.device = BluetoothDeviceInfo.DeviceAddress.ToInt64();
                ps.channel = RFCOMM_CHANNEL_MULTIPLE;

                // The port name is split into a three-letter type and a single-digit index: "COM7"
                // gives type "COM" and index 7; a two-digit port number would pass only its first
                // digit.
                string comPort = "COM7";
                string type = comPort.Substring(0, 3);
                int index = int.Parse(comPort[3].ToString());

                // Closing the previous instance closes the shared port and deregisters the handle
                // only if that instance is still Instance; the next block covers a port that
                // remains set otherwise.
                if (instance != null)
                {
                    instance.Close();
                }
                // Covers a port still set after the previous instance was closed, for example one
                // assigned through the static SerialPort property; the port is closed before its
                // registration is removed.
                if (serialPort != null)
                {
                    serialPort.Close();
                    serialPort = null;
                    if (handle != IntPtr.Zero)
                    {
                        DeregisterBluetoothCOMPort(handle);
                        handle = IntPtr.Zero;
                    }
                }

                // Three-second pause after teardown before the registration is checked and
                // renewed.
                new ManualResetEvent(false).WaitOne(3000);

                #region Sanity Check
                // Ticket#: 583 - Gerät kann nicht erstellt werden. 
                if (handle != IntPtr.Zero)
                {
                    DeregisterBluetoothCOMPort(handle);
                    handle = IntPtr.Zero;
                    Globals.SetSetting("ASL-Printer-Handle", null);
                } else {
                    string HandleToClose = Globals.GetSettingsValue("ASL-Printer-Handle");
                    try {
                        // Parse or deregistration failures are only logged, and the finally clears
                        // the setting, so a saved handle is tried once and then forgotten.
                        if (!string.IsNullOrEmpty(HandleToClose)) {
                            try {
                                DeregisterBluetoothCOMPort(new IntPtr(long.Parse(HandleToClose)));
                            } catch (Exception _e) {
                                try {
                                    Globals.Logger.Debug("Deregister-ASL-Printer: " + _e.ToString());
                                } catch (Exception _e2) {
                                    Globals.Logger.LogException(_e2);
                                }
                            } finally {
                                Globals.SetSetting("ASL-Printer-Handle", null);
                            }
                        }
                    } catch (Exception _e) {
                        try {
                            Globals.Logger.Debug("ASL-Printer-NULL-Pointer: " + _e.ToString());
                        } catch (Exception _e2) {
                            Globals.Logger.LogException(_e2);
                        }
                    }
                }
                // Set before the first Write so the setup commands are not held back by
                // WaitForSendSlot waiting for a flow byte from the printer.
                ShouldSend = true;
                #endregion

                // A zero handle aborts Connect with an exception; the lock is released and the old
                // port is already closed, so the instance stays disconnected.
                handle = RegisterBluetoothCOMPort(type, index, ref ps);
                if (handle == IntPtr.Zero)
                {
                    throw new Exception("Register failed");
                }

                // Stored as a decimal string so that a Connect finding no in-memory handle can
                // still deregister it through the branch above.
                Globals.SetSetting("ASL-Printer-Handle", handle.ToString());

                // Three-second pause between registering the port and opening it.
                new ManualResetEvent(false).WaitOne(3000);

                // 9600 baud, no parity, 8 data bits, one stop bit, matching the settings string
                // sent to the printer below; reads and writes time out after 1.5 seconds.
                serialPort = new SerialPort(comPort, 9600, Parity.None, 8, StopBits.One);
                serialPort.ReadTimeout = 1500;
                serialPort.WriteTimeout = 1500;
                SerialPortFixer.Execute(comPort);
                serialPort.Open();

                // Subscribed before any command is sent, because each query method waits for a
                // DataReceived event and then reads the reply from Buffer, which only this handler
                // fills.
                serialPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);
                SerialReceiver.Start(serialPort);

                // Must be set before the writes below, because Connected and Close compare against
                // Instance and every write uses the shared static port.
                Instance = this;
                //Reset
                Write(Convert.ToChar(27) + "@");
                // Both setup commands go through Write, so they wait for a send slot and pass
                // through Sanitize like ordinary text.
                Write(Convert.ToChar(27) + "X" + Convert.ToChar(0x04) + "9600,N,8,1");
                //Set power timer to 10 minutes (will only take effect after the next flash or reset)
                SetSleepPeriod(600);
                //Reset positon and formatting
                position = 0;
                // The setter sends the underline-off command and waits 250 ms, so the printer and
                // _Underlined start in the same state.
                Underlined = false;
                
                // The configuration checks are best effort: any exception is logged and Connect
                // returns normally with the port open.
                try
                {
                    // The serial number, like the firmware version below, is only read for the
                    // log; a failed read logs an empty value.
                    string serial = GetSerial();
                    Globals.Logger.Debug("Drucker Seriennummer: " + serial);

                    int? aux = GetAuxConfiguration();
                    Globals.Logger.Debug("Drucker AUX-Config: " + aux);
                    // With a nullable int, a failed read (null) also counts as different from 0,
                    // so the write of 0 is attempted then as well.
                    if (aux != 0)
                    {
                        new ManualResetEvent(false).WaitOne(100);
                        SetAuxConfiguration((byte)0);
                        new ManualResetEvent(false).WaitOne(100);
                        aux = GetAuxConfiguration();
                        Globals.Logger.Debug("Drucker AUX-Config neu: " + aux);
                        // The condition reduces to aux == 0: the change is flashed only when the
                        // read-back confirms 0, and a null or other value leaves it unsaved.
                        if ( !((aux == null) || (aux != null && aux != 0)) )
                        {
                            new ManualResetEvent(false).WaitOne(100);
                            SafeToFlash();
                        }
                    }

                    // Retries inside GetFWVersion can add up to five exchanges here before a null
                    // result skips the log line.
                    float? fw = GetFWVersion();
                    if (fw != null)
                    {
                        Globals.Logger.Debug("Drucker-FW-Version: " + fw);
                    }

                    int?[] internalConfig = GetInternalConfiguration();
                    // Only a full three-byte reply is acted on, and only its first byte is
                    // compared with 24.
                    if (internalConfig != null && internalConfig.Length == 3)
                    {
                        Globals.Logger.Debug("Interne Konfiguration: " + internalConfig[0]
                            + " " + internalConfig[1] + " " + internalConfig[2]);
                        
                        if (internalConfig[0] != 24)
                        {
                            new ManualResetEvent(false).WaitOne(100);
                            SetInternalConfiguration(24);
                            new ManualResetEvent(false).WaitOne(100);
                            // If this re-read fails it returns null and the indexing below throws;
                            // the outer catch logs it and the sleep-period check is skipped.
                            internalConfig = GetInternalConfiguration();
                            Globals.Logger.Debug("Neue Interne Konfiguration: " + internalConfig[0]
                                + " " + internalConfig[1] + " " + internalConfig[2]);

                            // Flashed only after the read-back confirms the new value.
                            if (internalConfig[0] == 24)
                            {
                                new ManualResetEvent(false).WaitOne(100);
                                SafeToFlash();
                            }
                        }
                    }

                    int? sleep = GetSleepPeriod();
                    // A null read skips the block; only a period shorter than 600 seconds is
                    // raised, and a longer one is left as it is.
                    if (sleep != null && sleep < 600)
                    {
                        sleep = SetSleepPeriod(600);
                        // Up to five reads 100 ms apart, stopping at the first non-null value; the
                        // value returned by SetSleepPeriod is overwritten by these reads.
                        for (int i = 0; i < 5; i++)
                        {
                            new ManualResetEvent(false).WaitOne(100);
                            sleep = GetSleepPeriod();
                            if (sleep != null)
                            {
                                break;
                            }
                        }
                        // Flashed only when the read-back period is exactly 600.
                        if (sleep != null && sleep == 600)
                        {
                            new ManualResetEvent(false).WaitOne(100);
                            sleep = SafeToFlash();
                        }
                    }
                }
                catch (Exception exSettings)
                {
                    Globals.Logger.LogException(exSettings);
                }

                new ManualResetEvent(false).WaitOne(100);
            } //lock (AslPrinter.ASLConnectSyncObject)
            }
            else
            {
                throw new Exception("Already connected");
            }
        }

            /// <summary>
            /// Runs for each DataReceived event and takes every byte available at that moment as
            /// one chunk. All bytes are scanned in order, so the last flow byte in a chunk decides
            /// ShouldSend: a chunk holding 0x11 followed by 19 leaves it false.
            /// </summary>
            void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
            {
                try
                {
                    byte[] temp = new byte[serialPort.BytesToRead];
                    serialPort.Read(temp, 0, temp.Length);
                    // Appended before the flow scan, so a query method's temporary handler,
                    // subscribed later, releases its wait only after the chunk is already
                    // Buffer.Last().
                    Buffer.Add(temp);
                    foreach (byte value in temp)
                    {
                        if (value == 0x11)
                        {
                            ShouldSend = true;
                        }
                        if (value == ASL_MT102FLAGS)
                        {
                            ShouldSend = false;
                        }
                    }
                    // Keeps the memory usage of this cache low. In addition it should make it
                    // pretty safe to read the last elements of the cache without clipping.
                    if (Buffer.Count >= 10)
                    {
                        // One removal per added chunk keeps the list at nine chunks or fewer: the
                        // tenth chunk evicts the oldest.
                        Buffer.RemoveAt(0);
                    }
                }
                catch (Exception ex)
                {
                    // Read errors are logged and that chunk is lost; nothing propagates out of the
                    // event handler.
                    Globals.Logger.LogException(ex);
                }
            }

            /// <summary>
            /// Shows if the printer is still connected.
            /// </summary>
            public override bool Connected
            {
                get
                {
                    try
                    {
                        // True only for the instance that is Instance while the shared port is
                        // open; any other instance reports false even then.
                        return (Instance == this && serialPort != null && serialPort.IsOpen);
                    }
                    catch (Exception ex)
                    {
                        Globals.Logger.LogException(ex);
                    }
                    return false;
                }
            }
            /// <summary>
            /// Close the connection.
            /// </summary>
            public override void Close()
            {
                try
                {
                    // A call on an instance that is not Instance does nothing, so an older
                    // instance cannot close a newer connection.
                    if (Instance == this)
                    {
                        serialPort.Close();
                        serialPort = null;
                        // Same order as Connect's teardown: port closed, three-second pause, then
                        // deregistration.
                        new ManualResetEvent(false).WaitOne(3000);
                        DeregisterBluetoothCOMPort(handle);
                        handle = IntPtr.Zero;
                        Instance = null;
                    }
                }
                catch (Exception ex)
                {
                    // An exception, for example when serialPort is already null, is logged and
                    // stops the teardown at that step, leaving handle and Instance as they were.
                    Globals.Logger.LogException(ex);
                }
            }
            /// <summary>
            /// Send bytes to the printer.
            /// </summary>
            /// <param name="buffer">data</param>
            /// <param name="offset">offset</param>
            /// <param name="size">length</param>
            public override void Send(byte[] buffer, int offset, int size)
            {
                try
                {
                    // Writes straight to the shared port without waiting for a send slot; Write
                    // and the Underlined setter call WaitForSendSlot first.
                    serialPort.Write(buffer, offset, size);
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                    // Unlike Receive, failures are logged and rethrown, so callers such as
                    // WriteBarcode and WriteLine see them.
                    throw;
                }
            }
            /// <summary>
            /// receive data from the printer
            /// </summary>
            /// <param name="buffer">target buffer</param>
            /// <param name="offset">offset</param>
            /// <param name="size">length</param>
            /// <returns>number of bytes read, 0 on error</returns>
            public override int Receive(byte[] buffer, int offset, int size)
            {
                try
                {
                    // Reads directly from the shared port, independent of Buffer; on a read
                    // timeout after 1.5 seconds or any other error it logs and returns 0.
                    return serialPort.Read(buffer, offset, size);
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                }
                return 0;
            }

            /// <summary>
            /// Shows if data from the printer is available
            /// </summary>
            public bool DataAvailable
            {
                get
                {
                    try
                    {
                        // Also false when the port is null or closed, because the resulting
                        // exception is caught.
                        return serialPort.BytesToRead > 0;
                    }
                    catch (Exception ex)
                    {
                        Globals.Logger.LogException(ex);
                    }
                    return false;
                }
            }

            /// <summary>
            /// Gets the time which has to pass since the last action before turning off or entering sleeping mode
            /// </summary>
            /// <returns>Time in seconds or null if the printer is unexpectedly offline</returns>
            public int? GetSleepPeriod()
            {
            // The lock is held for the whole exchange so other locked exchanges cannot interleave
            // their commands and replies with this one.
            lock (AslPrinter.ASLConnectSyncObject)
            {
                int? result = null;
                byte[] buffer = new byte[0];
                try
                {
                    using (ManualResetEvent mre = new ManualResetEvent(false))
                    {
                        // The temporary handler only signals; it was subscribed after
                        // SerialPort_DataReceived, which has appended the chunk to Buffer by the
                        // time this one runs.
                        SerialDataReceivedEventHandler sh = delegate(object o, SerialDataReceivedEventArgs e)
                        {
                            try
                            {
                                mre.Set();
                            }
                            catch (Exception ex)
                            {
                                Globals.Logger.LogException(ex);
                            }
                        };
                        serialPort.DataReceived += sh;
                        // Same query shape that GetConfig builds, with type 0x0b; the period is
                        // taken from the last two bytes of the reply.
                        Write(Convert.ToChar(29) + "I" + Convert.ToChar(0x0b));
                        // After five seconds without an event, buffer stays empty and the result
                        // null; if Buffer is empty when the signal comes, Last throws and the
                        // catch also returns null.
                        if (mre.WaitOne(5000))
                        {
                            buffer = Buffer.Last();
                        }
                        // Unsubscribed before the event object is disposed at the end of the using
                        // block.
                        serialPort.DataReceived -= sh;
                    }
                    // Little-endian: trailing bytes [88, 2] give (2 << 8) | 88 = 600; fewer than
                    // two bytes leaves the result null.
                    if (buffer.Length >= 2)
                    {
                        result = 0;
                        result |= buffer[buffer.Length - 1];
                        result <<= 8;
                        result |= buffer[buffer.Length - 2];
                    }
                    // 100 ms pause after the exchange, as in the other request methods.
                    new ManualResetEvent(false).WaitOne(100);
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                }
                return result;
            } //lock (AslPrinter.ASLConnectSyncObject)
        }

            /// <summary>
            /// Gets the firmware version of the printer
            /// </summary>
            /// <returns>The version as a decimal with 3 valuable places after the decimal point</returns>
            public float? GetFWVersion()
            {
                float? result = null;
                result = null;
                byte[] buffer = new byte[0];
                try
                {
                    // Up to five GetConfig attempts 100 ms apart until the reply is exactly two
                    // bytes; a longer last reply is still used below.
                    for (int i = 0; i < 5; i++)
                    {
                        buffer = GetConfig(ASL_FW);
                        if (buffer.Length == 2)
                        {
                            break;
                        }
                        new ManualResetEvent(false).WaitOne(100);
                    }
                    // Whole part from the first byte and thousandths from the second: [3, 125]
                    // gives 3 + 125 / 1000 = 3.125.
                    if (buffer.Length >= 2)
                    {
                        float fw = 0;
                        result = 0.0F;
                        result += (float)buffer[0];
                        fw = ((float)buffer[1]) / 1000;
                        result += fw;
                    }
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                    result = null;
                }
                return result;
            }

            /// <summary>
            /// Gets the printer's serial number
            /// </summary>
            /// <returns>The serial number or null in case of an error</returns>
            public string GetSerial()
            {
                string result = null;
                int i = 0;
                byte[] buffer;
                try
                {
                    buffer = new byte[0];
                    buffer = GetConfig(ASL_Serial);
                    // The last two reply bytes are not part of the serial number; a reply of fewer
                    // than three bytes gives null.
                    if (buffer.Length >= 3)
                    {
                        // Each serial byte is inserted in front of a filler of ten 'x' characters,
                        // which is then removed pairwise: bytes 'A', 'B', 'C' plus two trailing
                        // bytes give "ABCxxxxxxxxxx", which becomes "ABC"; spaces are dropped as
                        // well.
                        string serial = new String('x', 10);
                        for (i = 0; i < (buffer.Length-2); i++)
                        {
                            String sternchen = Convert.ToChar(buffer[i]).ToString();
                            serial = serial.Insert(i,sternchen);
                        }
                        result = serial.Replace("xx","");
                        result = result.Replace(" ", "");
                    }
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                    result = null;
                }
                return result;
            }

            /// <summary>
            /// Gets the printer's internal configuration
            /// </summary>
            /// <returns>A null byte array if unsuccessfull or a 3-byte array containing the "flag bytes"</returns>
            public int?[] GetInternalConfiguration()
            {
                int?[] result = null;
                byte[] buffer = new byte[0];
                try
                {
                    buffer = GetConfig(ASL_INTERNAL);
                    // More than two bytes are required; only the first three are kept and anything
                    // after them is ignored.
                    if (buffer.Length > 2)
                    {
                        result = new int?[3];
                        result[0] = Convert.ToInt16(buffer[0]);
                        result[1] = Convert.ToInt16(buffer[1]);
                        result[2] = Convert.ToInt16(buffer[2]);
                    }
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                    result = null;
                }
                return result;
            }

            /// <summary>
            /// Sets the internal configuration flags
            /// </summary>
            /// <param name="intConfig">configuration byte</param>
            /// <returns>Unexpected error flags or null in case of an communication error</returns>
            public int? SetInternalConfiguration(int intConfig)
            {
            lock (AslPrinter.ASLConnectSyncObject)
            {
                int? result = null;
                byte[] buffer = new byte[0];
                try
                {
                    using (ManualResetEvent mre = new ManualResetEvent(false))
                    {
                        SerialDataReceivedEventHandler sh = delegate(object o, SerialDataReceivedEventArgs e)
                        {
                            try
                            {
                                mre.Set();
                            }
                            catch (Exception ex)
                            {
                                Globals.Logger.LogException(ex);
                            }
                        };
                        serialPort.DataReceived += sh;
                        // Character 27, 'X', the configuration type and the value form the set
                        // command, the shape shared by SetAuxConfiguration, SetSleepPeriod and
                        // SetLabelConfig.
                        Write(Convert.ToChar(27) + "X" + Convert.ToChar(ASL_INTERNAL)
                            + Convert.ToChar(intConfig));
                        if (mre.WaitOne(5000))
                        {
                            buffer = Buffer.Last();
                        }
                        serialPort.DataReceived -= sh;
                    }
                    // The first reply byte is the result; with no reply, buffer is the empty
                    // array, indexing it throws, and the catch leaves the result null without the
                    // 100 ms pause.
                    if (buffer != null)
                    {
                        if (buffer.Length >= 0)
                        {
                            result = (int)buffer[0];
                        }
                        else
                        {
                            result = 0;
                        }
                    }
                    new ManualResetEvent(false).WaitOne(100);
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                }
                return result;
            } // lock (AslPrinter.ASLConnectSyncObject)
        }

            /// <summary>
            /// Gets unused bits in the aux register
            /// </summary>
            /// <returns>A number with only 3 nonzero bytes or null in case of an communication error</returns>
            public int? GetAuxConfiguration()
            {
                int? result = null;
                byte[] buffer = new byte[0];
                try
                {
                    buffer = GetConfig(ASL_AUX);
                    if (buffer.Length >= 1)
                    {
                        result = 0;
                        // Only the last reply byte counts, so a reply [5, 0] gives 0; an empty
                        // reply gives null.
                        result |= buffer[buffer.Length - 1];
                    }
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                    result = null;
                }
                return result;
            }

            /// <summary>
            /// Sets the aux flags of the printer
            /// </summary>
            /// <param name="aux">New flags to be set</param>
            /// <returns>The error code or null in case of a communication error</returns>
            public int? SetAuxConfiguration(byte aux)
            {
            lock (AslPrinter.ASLConnectSyncObject)
            {
                int? result = null;
                byte[] buffer = new byte[0];
                try
                {
                    using (ManualResetEvent mre = new ManualResetEvent(false))
                    {
                        SerialDataReceivedEventHandler sh = delegate(object o, SerialDataReceivedEventArgs e)
                        {
                            try
                            {
                                mre.Set();
                            }
                            catch (Exception ex)
                            {
                                Globals.Logger.LogException(ex);
                            }
                        };
                        serialPort.DataReceived += sh;
                        // Writes the given byte as the aux value; Connect uses it with 0.
                        Write(Convert.ToChar(27) + "X" + Convert.ToChar(ASL_AUX) + Convert.ToChar(aux));
                        if (mre.WaitOne(5000))
                        {
                            buffer = Buffer.Last();
                        }
                        serialPort.DataReceived -= sh;
                    }
                    // Returns the first reply byte, 0 if nothing arrived within five seconds, and
                    // null only if an exception was logged.
                    if (buffer.Length > 0)
                        result = (int)buffer[0];
                    else
                        result = 0;
                    new ManualResetEvent(false).WaitOne(100);
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                }
                return result;
            } //lock (AslPrinter.ASLConnectSyncObject)
            }

            /// <summary>
            /// Gets arbitrary configuration from the printer
            /// </summary>
            /// <param name="type">Configuration type, printer flashes red LED if unrecognized</param>
            /// <returns>byte[0] if an error occurs </returns>
            private byte[] GetConfig(int type)
            {
            // Core query behind the getters: character 29, 'I' and the type byte are sent and the
            // newest chunk in Buffer is returned as the reply.
            lock (AslPrinter.ASLConnectSyncObject)
            {
                byte[] result = new byte[0];
                try
                {
                    using (ManualResetEvent mre = new ManualResetEvent(false))
                    {
                        SerialDataReceivedEventHandler sh = delegate(object o, SerialDataReceivedEventArgs e)
                        {
                            try
                            {
                                mre.Set();

                            }
                            catch (Exception ex)
                            {
                                Globals.Logger.LogException(ex);
                            }
                        };
                        serialPort.DataReceived += sh;
                        Write(Convert.ToChar(29) + "I" + Convert.ToChar(type));
                        // On timeout, or with Buffer empty when the signal comes, the empty array
                        // is returned; callers decide by its length.
                        if (mre.WaitOne(5000))
                        {
                            result = Buffer.Last();
                        }
                        serialPort.DataReceived -= sh;
                    }
                    new ManualResetEvent(false).WaitOne(100);
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                }
                return result;
            } //lock (AslPrinter.ASLConnectSyncObject)
        }

            /// <summary>
            /// Sets the sleep period
            /// </summary>
            /// <param name="period">Time in seconds that has to pass before shutting down or going to energy save mode</param>
            /// <returns>the error code</returns>
            public int? SetSleepPeriod(int period)
            {
            lock (AslPrinter.ASLConnectSyncObject)
            {
                int? result = null;
                byte[] buffer = new byte[0];
                try
                {
                    using (ManualResetEvent mre = new ManualResetEvent(false))
                    {
                        SerialDataReceivedEventHandler sh = delegate(object o, SerialDataReceivedEventArgs e)
                        {
                            try
                            {
                                mre.Set();
                            }
                            catch (Exception ex)
                            {
                                Globals.Logger.LogException(ex);
                            }
                        };
                        serialPort.DataReceived += sh;
                        int magnitude = 0;
                        // Splits the period into a low byte and a count of 256s: 600 becomes 600 -
                        // 256 - 256 = 88 with magnitude 2, sent as bytes 88 and 2. The period must
                        // stay below 65536 for the magnitude to fit one byte.
                        while (period >= 256)
                        {
                            period -= 256;
                            magnitude++;
                        }
                        // Type 11 here is the same number as the 0x0b that GetSleepPeriod queries,
                        // so a read-back returns the same two bytes.
                        Write(Convert.ToChar(27) + "X" + Convert.ToChar(11) + Convert.ToChar(period) + Convert.ToChar(magnitude));
                        if (mre.WaitOne(5000))
                        {
                            buffer = Buffer.Last();
                        }
                        serialPort.DataReceived -= sh;
                    }
                    if (buffer.Length > 0)
                        result = (int)buffer[0];
                    else
                        result = 0;
                    new ManualResetEvent(false).WaitOne(100);
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                }
                return result;
            } //lock (AslPrinter.ASLConnectSyncObject)
        }

            /// <summary>
            /// Saves config changes to nvram
            /// </summary>
            /// <returns>Undefined</returns>
            public int? SafeToFlash()
            {
            lock (AslPrinter.ASLConnectSyncObject)
            {
                int? result = null;
                byte[] buffer = new byte[0];
                try
                {
                    using (ManualResetEvent mre = new ManualResetEvent(false))
                    {
                        SerialDataReceivedEventHandler sh = delegate(object o, SerialDataReceivedEventArgs e)
                        {
                            try
                            {
                                mre.Set();
                            }
                            catch (Exception ex)
                            {
                                Globals.Logger.LogException(ex);
                            }
                        };
                        serialPort.DataReceived += sh;
                        // The set-command prefix with type 48 and no value; Connect calls it only
                        // after a read-back confirms the changed setting.
                        Write(Convert.ToChar(27) + "X" + Convert.ToChar(48));
                        if (mre.WaitOne(5000))
                        {
                            buffer = Buffer.Last();
                        }
                        serialPort.DataReceived -= sh;
                    }
                    // First reply byte, or 0 if nothing arrived within five seconds.
                    if (buffer.Length > 0)
                        result = (int)buffer[0];
                    else
                        result = 0;
                    new ManualResetEvent(false).WaitOne(100);
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                }
                return result;
            } //lock (AslPrinter.ASLConnectSyncObject)
        }

            /// <summary>
            /// After paper movement, return position of label's last print line
            /// </summary>
            /// <returns>The print line position of the label after making a "formfeed"</returns>
            public byte[] GetNextLabelPostionBeforePrinting()
            {
            lock (AslPrinter.ASLConnectSyncObject)
            {
                byte[] result = new byte[0];
                try
                {
                    using (ManualResetEvent mre = new ManualResetEvent(false))
                    {
                        SerialDataReceivedEventHandler sh = delegate(object o, SerialDataReceivedEventArgs e)
                        {
                            try
                            {
                                mre.Set();
                            }
                            catch (Exception ex)
                            {
                                Globals.Logger.LogException(ex);
                            }
                        };
                        serialPort.DataReceived += sh;
                        // Only character 29 and 12 are sent; the newest chunk is returned
                        // unparsed, or an empty array after five seconds.
                        Write(Convert.ToChar(29).ToString() + Convert.ToChar(12));
                        if (mre.WaitOne(5000))
                        {
                            result = Buffer.Last();
                        }
                        serialPort.DataReceived -= sh;
                    }
                    new ManualResetEvent(false).WaitOne(100);
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                }
                return result;
            } //lock (AslPrinter.ASLConnectSyncObject)
        }

        /// <summary>
        /// Gibt Nexte Label Posizion aus. Wird benutzt um den gedruckten Etikett zu entfernen.
        /// </summary>
        public int? GetRemovalPositionAfterPrinting() {
            lock (AslPrinter.ASLConnectSyncObject) {
                // The result starts at 0 and every path assigns an int, so 0 comes back both when
                // no reply arrives and when an exception is logged; null is never returned.
                int? result = 0;
                byte[] buffer = new byte[0];
                try {
                    using (ManualResetEvent mre = new ManualResetEvent(false)) {
                        SerialDataReceivedEventHandler sh = delegate(object o, SerialDataReceivedEventArgs e) {
                            try {
                                mre.Set();
                            } catch (Exception ex) {
                                Globals.Logger.LogException(ex);
                            }
                        };
                        serialPort.DataReceived += sh;
                        // Uses the set-command prefix with type 77 and no value byte; the first
                        // reply byte is the position.
                        Write(Convert.ToChar(27) + "X" + Convert.ToChar(ASL_LABEL_Next_AFTER_PRIN));
                        if (mre.WaitOne(5000)) {
                            buffer = Buffer.Last();
                        }
                        serialPort.DataReceived -= sh;
                    }
                    if (buffer.Length > 0)
                    {
                        result = (int)buffer[0];
                    }
                    else { 
                        result = 0; 
                    }
                    
                    new ManualResetEvent(false).WaitOne(100);
                } catch (Exception ex) {
                    Globals.Logger.LogException(ex);
                }
                return result;
            } //lock (AslPrinter.ASLConnectSyncObject)
        }

        /// <summary>
        /// Get configuration data of specific type and length
        /// </summary>
        /// <param name="type">Config type</param>
        /// <param name="length">Expected data length</param>
        /// <returns>the data, empty array if failed</returns>
        private byte[] GetConfig(int type, int length)
            {
                byte[] result;
                try
                {
                    result = new byte[0];
                    // Up to five attempts 100 ms apart; the first reply of exactly the expected
                    // length is returned, otherwise whatever the fifth attempt produced, which may
                    // be empty or of another length.
                    for (int i = 0; i < 5; i++)
                    {
                        result = GetConfig(type);
                        if (length == result.Length)
                        {
                            return result;
                        }
                        new ManualResetEvent(false).WaitOne(100);
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    // GetConfig(int) catches its own errors, so this catch only covers the loop
                    // and its pauses.
                    Globals.Logger.LogException(ex);
                }
                return new byte[0];
            }

            /// <summary>
            /// Gets the label configuration data from the printer
            /// </summary>
            /// <returns>
            /// Result array is as follows:
            /// [0] - Label-line to printer-head offset
            /// [1] - Label offset from label-line
            /// [2] - Label length
            /// [3] - Perforation sensor offset from label-line
            /// [4] - Black-mark length
            /// </returns>
            public int?[] GetLabelConfig()
            {
                int?[] result = null;
                // The array is always created, so a failed read shows as a null element rather
                // than a null array.
                result = new int?[5];
                byte[] buffer = new byte[0];
                buffer = GetConfig(ASL_LABEL_PRINT_OFFSET, 1);
                if (buffer.Length > 0)
                    result[0] = Convert.ToInt16(buffer[0]);
                // The 10 ms pause follows only the first read; each GetConfig exchange already
                // ends with a 100 ms pause.
                new ManualResetEvent(false).WaitOne(10);
                buffer = GetConfig(ASL_LABEL_LABEL_OFFSET, 2);
                // Two-byte values are little-endian: [44, 1] gives 44 + 1 * 256 = 300; a reply of
                // another length keeps only its first byte.
                if (buffer.Length == 2)
                    result[1] = Convert.ToInt16(buffer[0]) + Convert.ToInt16(buffer[1]) * 256;
                else if (buffer.Length > 0)
                    result[1] = Convert.ToInt16(buffer[0]);
                buffer = GetConfig(ASL_LABEL_LABEL_LENGTH, 2);
                if (buffer.Length == 2)
                    result[2] = Convert.ToInt16(buffer[0]) + Convert.ToInt16(buffer[1]) * 256;
                else if (buffer.Length > 0)
                    result[2] = Convert.ToInt16(buffer[0]);
                buffer = GetConfig(ASL_LABEL_PERFO_OFFSET, 2);
                if (buffer.Length == 2)
                    result[3] = Convert.ToInt16(buffer[0]) + Convert.ToInt16(buffer[1]) * 256;
                else if (buffer.Length > 0)
                    result[3] = Convert.ToInt16(buffer[0]);
                // The black-mark length is a single byte, read like the print offset.
                buffer = GetConfig(ASL_LABEL_BLACKMARK_LEN, 1);
                if (buffer.Length > 0)
                    result[4] = Convert.ToInt16(buffer[0]);
                return result;
            }

            /// <summary>
            /// Sets label configuration data
            /// </summary>
            /// <param name="printOffset">Label line to printer head offset in dots</param>
            /// <param name="labelOffset">Label line to label stream offset in dots</param>
            /// <param name="labelLength">Label stream length in dots</param>
            /// <param name="perforationsOffset">Label line to transmission line-sensor offset in dots</param>
            /// <param name="blackMarkLength">Black mark width in dots</param>
            /// <returns>Returns the error code or null if the command was not sent</returns>
            public int? SetLabelConfig(int printOffset, int labelOffset, int labelLength,
                int perforationsOffset, int blackMarkLength)
            {
            lock (AslPrinter.ASLConnectSyncObject)
            {
                int? result = null;
                try
                {
                    byte[] buffer = new byte[1];
                    char[] formattedValues = new char[8];
                    int magnitude = 0;

                    // Single-byte fields are sent as they are, so printOffset and blackMarkLength
                    // must lie between 0 and 255.
                    formattedValues[0] = Convert.ToChar(printOffset);

                    // Two-byte fields are split low byte first: a labelLength of 300 gives
                    // magnitude 1 and low byte 300 - 256 = 44, sent as 44 then 1, the order
                    // GetLabelConfig reads back.
                    magnitude = labelOffset / 256;
                    formattedValues[1] = Convert.ToChar(labelOffset - magnitude * 256);
                    formattedValues[2] = Convert.ToChar(magnitude);

                    magnitude = labelLength / 256;
                    formattedValues[3] = Convert.ToChar(labelLength - magnitude * 256);
                    formattedValues[4] = Convert.ToChar(magnitude);

                    magnitude = perforationsOffset / 256;
                    formattedValues[5] = Convert.ToChar(perforationsOffset - magnitude * 256);
                    formattedValues[6] = Convert.ToChar(magnitude);

                    formattedValues[7] = Convert.ToChar(blackMarkLength);

                    using (ManualResetEvent mre = new ManualResetEvent(false))
                    {
                        SerialDataReceivedEventHandler sh = delegate(object o, SerialDataReceivedEventArgs e)
                        {
                            try
                            {
                                mre.Set();
                            }
                            catch (Exception ex)
                            {
                                Globals.Logger.LogException(ex);
                            }
                        };
                        serialPort.DataReceived += sh;
                        // All eight values are appended as characters and pass through Write, so
                        // Sanitize turns each into one byte of the command.
                        Write(Convert.ToChar(27) + "X" + Convert.ToChar(ASL_LABEL_CONF) + formattedValues[0]
                            + formattedValues[1] + formattedValues[2] + formattedValues[3] + formattedValues[4]
                            + formattedValues[5] + formattedValues[6] + formattedValues[7]);
                        if (mre.WaitOne(5000))
                        {
                            buffer = Buffer.Last();
                        }
                        serialPort.DataReceived -= sh;
                    }
                    // With no reply, buffer is the empty array, indexing it throws, and the catch
                    // leaves the result null without the 100 ms pause.
                    if (buffer != null)
                    {
                        if (buffer.Length >= 0)
                        {
                            result = Convert.ToInt16(buffer[0]);
                        }
                        else
                        {
                            result = 0;
                        }
                    }
                    new ManualResetEvent(false).WaitOne(100);
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                }
                return result;
            } //lock (AslPrinter.ASLConnectSyncObject)
        }

            /// <summary>
            /// Tell if the driver is compatible with the printer.
            /// </summary>
            public override bool Compatible
            {
                // Always true; no check against the device is made.
                get { return true; }
            }

            /// <summary>
            /// Substitute some special characters to make more letters printable
            /// </summary>
            /// <param name="text">input</param>
            /// <returns>output</returns>
            public byte[] Sanitize(string text)
            {
                byte[] buffer;
                try
                {
                    // One output byte per input character, so WriteText can count the text length
                    // as printer columns.
                    buffer = new byte[text.Length];

                    for (int i = 0; i < text.Length; i++)
                    {
                        // Listed characters are mapped to fixed single-byte codes; every other
                        // character keeps only its low 8 bits, so plain ASCII text passes
                        // unchanged.
                        switch (Convert.ToChar(text[i]))
                        {
                            case 'Ä':
                                buffer[i] = 0x8e;
                                break;
                            case 'ä':
                                buffer[i] = 0x84;
                                break;
                            case 'Ö':
                                buffer[i] = 0x99;
                                break;
                            case 'ö':
                                buffer[i] = 0x94;
                                break;
                            case 'Ü':
                                buffer[i] = 0x9a;
                                break;
                            case 'ü':
                                buffer[i] = 0x81;
                                break;
                            case 'ß':
                                buffer[i] = 0xe1;
                                break;
                            case 'Ω':
                                buffer[i] = 0xea;
                                break;
                            case '°':
                                buffer[i] = 0xf8;
                                break;
                            default:
                                buffer[i] = (byte)text[i];
                                break;
                        }
                    }
                    return buffer;
                }
                catch (Exception ex)
                {
                    // A null text throws at text.Length and yields an empty array after logging.
                    Globals.Logger.LogException(ex);
                }
                return new byte[0];
            }

            /// <summary>
            /// Underlining text
            /// </summary>
            public bool Underlined
            {
                get { return _Underlined; }
                set
                {
                    try
                    {
                        // Waits for a send slot like Write, but sends raw bytes that bypass
                        // Sanitize.
                        WaitForSendSlot();
                        byte[] buffer = { 27, 0x2D, (byte)(value ? 1 : 0) };
                        Send(buffer, 0, buffer.Length);
                        // The field changes only after Send succeeds; on failure the error is
                        // logged, the old state is kept and nothing is thrown.
                        _Underlined = value;
                        // 250 ms pause after every change, so each toggle in WriteLine costs at
                        // least that long.
                        new ManualResetEvent(false).WaitOne(250);
                    }
                    catch (Exception ex)
                    {
                        Globals.Logger.LogException(ex);
                    }
                }
            }

            /// <summary>
            /// current underline state
            /// </summary>
            private bool _Underlined = false;

            /// <summary>
            /// Hold until the printer is ready to send more data again
            /// </summary>
            public void WaitForSendSlot()
            {
                int counter = 0;
                // Polls every 16 ms; after 101 polls without ShouldSend, roughly 1.6 seconds, it
                // throws "Timeout", which reaches the callers of Write.
                while (!ShouldSend)
                {
                    new ManualResetEvent(false).WaitOne(16);
                    counter++;
                    if (counter > 100)
                    {
                        throw new Exception("Timeout");
                    }
                }
            }

            private void Write(string text)
            {
                // Does not change position; WriteText, PrintNewLine and SetPosition keep the
                // column count.
                WaitForSendSlot();
                byte[] buffer = Sanitize(text);
                Send(buffer, 0, buffer.Length);
            }

            /// <summary>
            /// wait for space to write at a certain position
            /// </summary>
            /// <param name="position">position</param>
            public void SetPosition(int position)
            {
                // Pads with spaces from the current column: at column 5, SetPosition(12) sends
                // seven spaces and sets position to 12; at or past the target an empty string is
                // written and position stays as it is.
                string filler = "";
                while (this.position < position)
                {
                    filler += " ";
                    this.position++;
                }
                Write(filler);
            }

            /// <summary>
            /// print a barcode
            /// </summary>
            /// <param name="text">the text for the code</param>
            public void WriteBarcode(string text)
            {
                byte[] buffer;
                try
                {
                    // SetPosition never moves backwards, so this only writes an empty string here,
                    // which still waits for a send slot.
                    SetPosition(0);
                    lock (ASLConnectSyncObject)
                    {
                        buffer = new byte[0];
                        using (ManualResetEvent mre = new ManualResetEvent(false))
                        {
                            SerialDataReceivedEventHandler sh = delegate(object o, SerialDataReceivedEventArgs e)
                            {
                                try
                                {
                                    mre.Set();

                                }
                                catch (Exception ex)
                                {
                                    Globals.Logger.LogException(ex);
                                }
                            };
                            serialPort.DataReceived += sh;
                            // Both commands are sent inside the lock under one temporary handler;
                            // the reply, if any, is stored in a local buffer and not used further.
                            Write("\u001dh2");
                            Write("\u001dk" + "\u0007" + text + "\u00ff");
                            if (mre.WaitOne(5000))
                            {
                                buffer = Buffer.Last();
                            }
                            serialPort.DataReceived -= sh;
                        }
                        new ManualResetEvent(false).WaitOne(100);
                    }
                    // The barcode is followed by a line break, which resets position to 0; any
                    // error is wrapped in "Unable to send data to printer" and rethrown.
                    PrintNewLine();
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                    throw new Exception("Unable to send data to printer", ex);
                }
            }

            /// <summary>
            /// go to the next line
            /// </summary>
            public void PrintNewLine()
            {
                Write("\r\n");
                // position is reset only after the write succeeds; a failed Write throws and
                // leaves the column count unchanged.
                position = 0;
            }

            /// <summary>
            /// write text without newline
            /// </summary>
            /// <param name="text">the text</param>
            public void WriteText(string text)
            {
                Write(text);
                // The column grows by the character count, which equals the bytes sent because
                // Sanitize maps each character to one byte.
                position += text.Length;
            }

            /// <summary>
            /// print a text and go to next line
            /// </summary>
            /// <param name="text">the text</param>
            /// <param name="pos2">optional position</param>
            /// <param name="secondText">optional second text</param>
            /// <param name="underline">be underlined</param>
            public void WriteLine(string text, int? pos2 = null, string secondText = null, bool? underline = null) {
                try {
                    // Underlining is switched on only around the first text.
                    if (underline != null && (bool)underline) {
                        Underlined = true;
                    }
                    WriteText(text);
                    if (underline != null && (bool)underline) {
                        Underlined = false;
                    }
                    if (null
                        != pos2) {
                        SetPosition((int)pos2);
                    }
                    // Both checks around secondText set Underlined to false, so the second text
                    // prints without underline; each set waits for a send slot and pauses 250 ms.
                    if (secondText != null) {
                        if (underline != null && (bool)underline) {
                            Underlined = false;
                        }
                        WriteText(secondText);
                        if (underline != null && (bool)underline) {
                            Underlined = false;
                        }
                    }
                    PrintNewLine();
                } catch (Exception ex) {
                    Globals.Logger.LogException(ex);
                    // Failures are logged and rethrown wrapped, unlike the positional overload,
                    // which only logs them.
                    throw new Exception("Unable to send data to printer", ex);
                }
            }

            /// <summary>
            /// print a text similar to writeLine but with a position
            /// </summary>
            /// <param name="pos1">position</param>
            /// <param name="text">the text</param>
            /// <param name="pos2">optional second position</param>
            /// <param name="secondText">optional second text</param>
            public void WriteLine(int pos1, string text, int? pos2 = null, string secondText = null)
            {
                try
                {
                    // Pads to pos1 first, so the first text starts at that column; errors from
                    // either call are logged and swallowed here.
                    SetPosition(pos1);
                    WriteLine(text, pos2, secondText);
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                }
            }

            /// <summary>
            /// make the text fit the width
            /// </summary>
            /// <remarks>It is obviously for 32 characters restricted</remarks>
            /// <param name="left">text to the left</param>
            /// <param name="right">text to the right</param>
            public void SideAlign(string left, string right = "")
            {
                // With MaxWidth 32, left "Total" (5) and right "9,99" (4) fit, so left is printed,
                // padded to column 28 and right ends at column 32; otherwise left gets its own
                // line and right is printed on the next line starting at 32 minus its length.
                if (left.Length + right.Length < MaxWidth)
                {
                    WriteLine(left, MaxWidth - right.Length, right);
                }
                else
                {
                    WriteLine(left);
                    WriteLine(MaxWidth - right.Length, right);
                }
            }


            /// <summary>
            /// Line width used by SideAlign; it is static and public, so a change affects every
            /// instance.
            /// </summary>
            static public int MaxWidth = 32;
        }
    }

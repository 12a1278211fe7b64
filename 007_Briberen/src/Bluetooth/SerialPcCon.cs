/*
 * Opens a serial link to one Bluetooth device by registering a virtual COM port through coredll,
 * opening a `SerialPort` on it and writing text under XON/XOFF flow control. The port handle, the
 * open port, the current instance and the send flag are static, so only one connection exists at a
 * time, and `Connect` closes any earlier one. The data-received handler flips `ShouldSend`, and
 * `Write` waits on it before sending. The handle is also kept in the "PC-Handle" setting, so a
 * registration left over from an earlier run can be deregistered.
 */
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using Telveren;
using InTheHand.Net;

namespace Briberen.Bluetooth
{
    public class SerialPcCon : InTheHandSocket
    {
        [System.Runtime.InteropServices.DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr RegisterBluetoothCOMPort(
           string lpszType,
           int dwIndex,
           ref PORTEMUPortParams pep);

        [System.Runtime.InteropServices.DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr DeregisterBluetoothCOMPort(IntPtr handle);

        const byte RFCOMM_CHANNEL_ALL = 0;
        const byte RFCOMM_CHANNEL_MULTIPLE = 254;
        const byte RFCOMM_CHANNEL_CLIENT_ONLY = 255;
        /// <summary>
        /// Bit flags that can be combined; `Connect` leaves `uiportflags` at 0, so none is set.
        /// </summary>
        internal enum RFCOMM_PORT_FLAGS
        {
            REMOTE_DCB = 0x00000001,
            KEEP_DCD = 0x00000002,
            AUTHENTICATE = 0x00000004,
            ENCRYPT = 0x00000008,
        };

        /// <summary>
        /// Shared by all instances; zero means no COM port is registered.
        /// </summary>
        static IntPtr _Handle;
        public static IntPtr Handle
        {
            get => _Handle;
            set => _Handle = value;
        }
        static System.IO.Ports.SerialPort _SerialPort; 
        public static System.IO.Ports.SerialPort SerialPort
        {
            get => _SerialPort;
            set => _SerialPort = value;
        }
        static SerialPcCon _Instance;
        public static SerialPcCon Instance 
        {
            get => _Instance;
            set => _Instance = value;
        }
        /// <summary>
        /// Cleared by XOFF and set by XON in the data handler; `WaitForSendSlot` blocks while it is
        /// false.
        /// </summary>
        static bool _ShouldSend;
        public static bool ShouldSend 
        {
            get => _ShouldSend;
            set => _ShouldSend = value;
        }
        List<byte[]> _Buffer;
        public List<byte[]> Buffer
        {
            get => _Buffer;
            set => _Buffer = value;
        }

        /// <summary>
        /// Passed by reference to `RegisterBluetoothCOMPort`, so the field order and types must
        /// match the native layout; reordering or resizing a field changes what the native call
        /// reads.
        /// </summary>
        internal struct PORTEMUPortParams
        {
            internal int channel;
            internal int flocal;
            internal long device;
            internal int imtu;
            internal int iminmtu;
            internal int imaxmtu;
            internal int isendquota;
            internal int irecvquota;
            internal Guid uuidService;
            internal RFCOMM_PORT_FLAGS uiportflags;
        }

        public SerialPcCon(BluetoothDeviceInfo bluetoothDeviceInfo) : base(bluetoothDeviceInfo) 
        {
            Buffer = new List<byte[]>();
        }

        public unsafe override void Connect()
        {
            if (!Connected)
            {
                // The lock is on this object, so it serializes `Connect` calls on the same
                // instance only; the static state is shared across instances.
                lock (this)
                {
                    {
                        string pass = "";
                        var oldAuthenticated = BluetoothDeviceInfo.Authenticated;
                        var hashAuthenticated = oldAuthenticated.GetHashCode();

                        BluetoothAddress oldAddress = BluetoothSecurity.GetPinRequest();
                        BluetoothSecurity.PairRequest(BluetoothDeviceInfo.DeviceAddress, pass);
                        var args = new PORTEMUPortParams();
                        args.device = BluetoothDeviceInfo.DeviceAddress.ToInt64();
                        args.channel = RFCOMM_CHANNEL_MULTIPLE;
                        args.flocal = 1;

                        string PORTCOM = "COM7";
                        string portType = PORTCOM.Substring(0, 3);
                        // Takes only the fourth character, so "COM7" gives type "COM" and index 7;
                        // only single-digit port numbers parse this way.
                        int portIndex = int.Parse(PORTCOM[3].ToString());

                        if (Instance != null)
                        {
                            Instance.Close();
                        }
                        // Old Stuff
                        if (SerialPort != null)
                        {
                            SerialPort.Close();
                            SerialPort = null;
                            if (Handle != (IntPtr)0)
                            {
                                DeregisterBluetoothCOMPort(Handle);
                                Handle = (IntPtr)0;
                            }
                        }

                        // The event is never set, so `WaitOne` simply pauses 3 seconds before the
                        // port is registered again.
                        var waitEvt = new System.Threading.ManualResetEvent(false);
                        waitEvt.WaitOne(3000);

                        // Ensure no Handle is remembered / occupied in Application-Settings
                        if (Handle != (IntPtr)0)
                        {
                            DeregisterBluetoothCOMPort(Handle);
                            Handle = (IntPtr)0;
                            Globals.SetSetting("PC-Handle", null);
                        }
                        else
                        {
                            // With no handle in memory, a handle saved by an earlier run is parsed
                            // and deregistered. A parse or deregister failure is logged at debug
                            // level, and the `finally` clears the setting either way.
                            var strHppExHandle = Globals.GetSettingsValue("PC-Handle");
                            try
                            {
                                if (!string.IsNullOrEmpty(strHppExHandle))
                                {
                                    try
                                    {
                                        DeregisterBluetoothCOMPort(new IntPtr(long.Parse(strHppExHandle)));
                                    }
                                    catch (Exception exc)
                                    {
                                        try
                                        {
                                            Globals.Logger.Debug("Deregister-PC: " + exc.ToString());
                                        }
                                        catch (Exception exc2)
                                        {
                                            Globals.Logger.LogException(exc2);
                                        }
                                    }
                                    finally
                                    {
                                        Globals.SetSetting("PC-Handle", null);
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                try
                                {
                                    Globals.Logger.Debug("PC-NULL-Pointer: " + exc.ToString());
                                }
                                catch (Exception exc2)
                                {
                                    Globals.Logger.LogException(exc2);
                                }
                            }
                        }

                        // Set before registering so the first `Write` is not blocked until the
                        // device sends XON.
                        ShouldSend = true;
                        Handle = RegisterBluetoothCOMPort(portType, portIndex, ref args);
                        if (Handle == (IntPtr)0)
                        {
                            throw new Exception("Register failed");
                        }
                        // Stores the handle in decimal, e.g. 0x1234 becomes "4660", which
                        // `long.Parse` reads back on a later connect.
                        Globals.SetSetting("PC-Handle", "" + (Handle));

                        var evt = new System.Threading.ManualResetEvent(false);
                        evt.WaitOne(3000);

                        SerialPort = new System.IO.Ports.SerialPort(PORTCOM, 9600, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
                        SerialPort.ReadTimeout = 1500;
                        SerialPort.WriteTimeout = 1500;
                        // Runs on the port name before `Open`; the handler is attached only after
                        // the port is open.
                        SerialPortFixer.Execute(PORTCOM);
                        SerialPort.Open();
                        SerialPort.DataReceived += SerialPort_DataReceived;
                        SerialReceiver.Start(SerialPort);

                        // Assigning the instance is what makes `Connected` true for this object,
                        // and the greeting goes through the same flow-control wait as any other
                        // write.
                        Instance = this;
                        Write("Hello World");
                    }
                }
            }
        }
        /// <summary>
        /// Reads every pending byte as one chunk and scans it for XON (0x11) and XOFF (0x13). The
        /// last flow byte in a chunk decides the state, so a chunk { 0x13, 0x11 } ends with sending
        /// allowed.
        /// </summary>
        private void SerialPort_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            try
            {
                // Received data from P-300PC
                byte[] buffer = new byte[SerialPort.BytesToRead];
                SerialPort.Read(buffer, 0, buffer.Length);
                Buffer.Add(buffer);
                foreach (var b in buffer)
                {
                    if (b == 0x11)
                    {
                        ShouldSend = true;
                    }
                    if (b == 0x13) // XOFF -> meanwhile BUSY
                    {
                        ShouldSend = false; // For XOFF and XON on cts and dsr scenario
                    }
                }
                // Drops the oldest chunk once the count reaches 10, so at most 9 chunks remain
                // after each call.
                if (Buffer.Count >= 10)
                {
                    Buffer.RemoveAt(0);
                }
            }
            catch (Exception exc)
            {
                Globals.Logger.LogException(exc);
            }
        }

        public override bool Connected
        {
            get
            {
                // Only the current static instance with an open port counts as connected; a second
                // object is never connected, even while the port is open.
                return object.ReferenceEquals(Instance, this) && SerialPort != null && SerialPort.IsOpen;
            }
        }

        /// <summary>
        /// Does nothing unless this object is the current instance; it closes the port, waits 3
        /// seconds, then deregisters the handle and clears the instance.
        /// </summary>
        public unsafe override void Close()
        {
            if (object.ReferenceEquals(Instance, this))
            {
                SerialPort.Close();
                SerialPort = null;
                var evt = new System.Threading.ManualResetEvent(false);
                evt.WaitOne(3000);

                DeregisterBluetoothCOMPort(Handle);
                Handle = (IntPtr)0;

                Instance = null;
            }
        }

        /// <summary>
        /// Writes straight to the shared port, so it needs an open connection; after `Close` the
        /// port reference is null.
        /// </summary>
        public override void Send(byte[] buffer, int offset, int size)
        {
            SerialPort.Write(buffer, offset, size);
        }

        public override int Receive(byte[] buffer, int offset, int size)
        {
            return SerialPort.Read(buffer, offset, size);
        }

        public bool DataAvailable
        {
            get
            {
                return SerialPort.BytesToRead > 0;
            }
        }

        public override bool Compatible
        {
            get
            {
                return true;
            }
        }

        public byte[] Sanitize(string text)
        {
            // Produces one byte per character: the listed characters get their paired byte, e.g.
            // 228 becomes 132, and any other character is cast to its low byte, so a character
            // above 255 that is not listed loses its high bits.
            byte[] buffer = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                int c = Convert.ToChar(text[i]);
                switch (c)
                {
                    // ä, ö, ü, ß, Omega, degree sign
                    case 196: buffer[i] = 142; break;
                    case 228: buffer[i] = 132; break;
                    case 214: buffer[i] = 153; break;
                    case 246: buffer[i] = 148; break;
                    case 220: buffer[i] = 154; break;
                    case 252: buffer[i] = 129; break;
                    case 223: buffer[i] = 225; break;
                    case 937: buffer[i] = 234; break;
                    case 176: buffer[i] = 248; break;
                    default: buffer[i] = (byte)text[i]; break;
                }
            }
            return buffer;
        }

        /// <summary>
        /// Returns at once when sending is allowed. Otherwise it polls every 16 ms and throws
        /// "Timeout" on the 101st wait, about 1.6 seconds.
        /// </summary>
        public void WaitForSendSlot()
        {
            int sum = 0;
            while (!ShouldSend)
            {
                var evt = new System.Threading.ManualResetEvent(false);
                evt.WaitOne(16);
                sum++;
                if (sum > 100)
                {
                    throw new Exception("Timeout");
                }
            }
        }

        /// <summary>
        /// Waits for XON, converts the text to device bytes and sends the whole buffer from offset
        /// 0.
        /// </summary>
        private void Write(string text)
        {
            WaitForSendSlot();
            var buffer = Sanitize(text);
            Send(buffer, 0, buffer.Length);
        }
    }
}

/*
 * Sets up a Bluetooth serial link by registering a virtual COM port through coredll.dll and the
 * InTheHand Bluetooth stack. All state is static, so every caller shares the discovery results,
 * the registered port handle, and the port name, address and PIN of the last successful
 * registration. SearchDevices discovers nearby devices and pairs each one with a port name and
 * PIN. ConnectDevices or CreateVirtualPort then turns a 12-hex-digit address string into a device
 * address, sets the PIN and registers the port. Close deregisters that handle and clears it.
 */
namespace Briberen
{
    using InTheHand.Net;
    using InTheHand.Net.Bluetooth;
    using InTheHand.Net.Sockets;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Diagnostics;
    using Telveren.Bluetooth;

    public class BluetoothPort
    {
        /// <summary>
        /// Values for the channel field of PORTEMUPortParams; CreateVirtualPort passes
        /// RFCOMM_CHANNEL_MULTIPLE.
        /// </summary>
        const byte RFCOMM_CHANNEL_ALL = 0;
        const byte RFCOMM_CHANNEL_MULTIPLE = 254;
        const byte RFCOMM_CHANNEL_CLIENT_ONLY = 255;
        [DllImport("coredll.dll", EntryPoint = "GetLastError")]
        public static extern uint GetLastError();

        public const string PRINTER_PINCODE = "1234";
        public const string PRINTERNAME = "ASL";

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr RegisterBluetoothCOMPort(string lpszType, int dwIndex, ref PORTEMUPortParams pep);
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr DeregisterBluetoothCOMPort(IntPtr handle);

        /// <summary>
        /// Passed by reference to RegisterBluetoothCOMPort, so the field order and types set the
        /// native layout; reordering or retyping fields changes what the native call reads.
        /// </summary>
        internal struct PORTEMUPortParams {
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

        /// <summary>
        /// Bit values that can be combined with OR into uiportflags.
        /// </summary>
        internal enum RFCOMM_PORT_FLAGS {
            REMOTE_DCB = 1,
            KEEP_DCD = 2,
            AUTHENTICATE = 4,
            ENCRYPT = 8
        }

        /// <summary>
        /// A single client created when the type is first used; the constructor and SearchDevices
        /// both run discovery on it and overwrite DeviceName.
        /// </summary>
        private static BluetoothClient m_bthCl = new BluetoothClient();
        private static BluetoothDeviceInfo[] m_devices;
        private static BluetoothEndPoint m_connectedDeviceEndPoint;
        public static IntPtr m_bthVirtualPort;
        private static BluetoothAddress m_bthAddress;
        private static string m_bluetoothAddress;
        private static string m_BluetoothCOMPort;
        private static string m_pin_code;

        public static IntPtr VirtualPort
        {
            get
            {
                return m_bthVirtualPort;
            }
            set
            {
                m_bthVirtualPort = value;
            }
        }
        public static byte[] scannerBuffer = new byte[1024];

        public static BluetoothClient BTClient
        {
            get
            {
                return m_bthCl;
            }
        }

        public static BluetoothDeviceInfo[] DeviceName
        {
            get
            {
                return m_devices;
            }
            set
            {
                m_devices = value;
            }
        }

        private static string BluetoothCOMPort{
            get
            {
                return m_BluetoothCOMPort;
            }
            set
            {
                m_BluetoothCOMPort = value;
            }
        }
        private static string BluetoothAdresse{
            get
            {
                return m_bluetoothAddress;
            }
            set
            {
                m_bluetoothAddress = value;
                // The setter also rebuilds m_bthAddress from the string, so assigning "" in the
                // error path of CreateVirtualPort resets both fields together.
                m_bthAddress = new BluetoothAddress(ConvertBtAdresse(value));
            }
        }
        public static string PinCode
        {
            get
            {
                return m_pin_code;
            }
            set
            {
                m_pin_code = value;
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public BluetoothPort()
        {
            DeviceName = m_bthCl.DiscoverDevices();
        }

        public static void Close() 
        {
            // Deregisters whatever handle is stored and then clears it, so it belongs after a
            // successful CreateVirtualPort.
            DeregisterBluetoothCOMPort(VirtualPort);
            VirtualPort = IntPtr.Zero;
        }

        /// <summary>
        /// Liefert ein Array von Bytes, aus dem Bluetooth-Zeichenstring 
        /// Setzt voraus, dass der Bluetooth-String 6 Byte lang ist
        /// </summary>
        /// <param name="bt_adresse">Bluetoothstring</param>
        /// <returns>Bluetooth-Byte-Array</returns>
        public static byte[] ConvertBtAdresse(string bt_adresse) {
            byte[] bthAddr = {0x00,0x00,0x00,0x00,0x00,0x00};            
            try {
                // Null or empty input skips parsing and returns the array as initialised.
                if (bt_adresse != null && bt_adresse != "") {
                    // Pairs are read from the end of the string, so the byte order is reversed:
                    // "001122334455" gives {0x55, 0x44, 0x33, 0x22, 0x11, 0x00}.
                    bthAddr[0] = Convert.ToByte(bt_adresse.Substring(10, 2), 16);
                    bthAddr[1] = Convert.ToByte(bt_adresse.Substring(8, 2), 16);
                    bthAddr[2] = Convert.ToByte(bt_adresse.Substring(6, 2), 16);
                    bthAddr[3] = Convert.ToByte(bt_adresse.Substring(4, 2), 16);
                    bthAddr[4] = Convert.ToByte(bt_adresse.Substring(2, 2), 16);
                    bthAddr[5] = Convert.ToByte(bt_adresse.Substring(0, 2), 16);
                }
                return bthAddr;
            }
            catch (Exception) {
                // A string shorter than 12 characters or a non-hex pair throws here; bytes already
                // parsed before the failing pair keep their values.
                return bthAddr;
            }
        }

        // Callback für Gerätesuche
        public static void OnScan(IAsyncResult ar) { }
        /// <summary>
        /// Sucht alle Bluetooth Devices im Umkreis 
        /// </summary>
        /// <returns>Liste der gefundenen Geräte</returns>
        public static List<BluetoothDevice> SearchDevices()
        {

            List<BluetoothDevice> bthList = new List<BluetoothDevice>();
        
            DeviceName = m_bthCl.DiscoverDevices();

            // Each discovered device goes into the list; the name prefix picks its port name and
            // PIN.
            foreach(BluetoothDeviceInfo bth in DeviceName)
            {
                // Names beginning with "SL_" get "COM10" and "0000"; all other devices get "COM7"
                // and PRINTER_PINCODE.
                if (bth.DeviceName.StartsWith("SL_"))
                {
                    bthList.Add(new BluetoothDevice("COM10", bth.DeviceName, bth.DeviceAddress.ToString(), "0000"));
                }
                else 
                {
                    bthList.Add(new BluetoothDevice("COM7", bth.DeviceName, bth.DeviceAddress.ToString(), PRINTER_PINCODE));
                }   
            }                       
            return bthList;
        }

        /// <summary>
        /// Methode zum testen der Iniziallisierung der Bluetooth parameter und konfiguration der Property's
        /// </summary>
        /// <param name="device_name"> device Name</param>
        /// <param name="bt_adresse"> BT Adresse </param>
        public static void ConnectDevices(string port_name, string device_name, string bt_adresse, string pin_code)
        {
                // CreateVirtualPort sets m_bthAddress again from the same string, and the handle
                // it returns is not passed back, so callers read VirtualPort.
                if (bt_adresse != "")
                {
                    m_bthAddress = new BluetoothAddress(ConvertBtAdresse(bt_adresse));
                }
                CreateVirtualPort(port_name, bt_adresse, pin_code);
        }

        /// <summary>
        /// Erstellt einen Virtuellen Com-Port
        /// </summary>
        public static IntPtr CreateVirtualPort(string port, string bluetoothAddress, string pin_code)
        {
            try
            {
                m_bthAddress = new BluetoothAddress(ConvertBtAdresse(bluetoothAddress));
                // Targets the serial port service on the device, and pep.device below takes its
                // address from this endpoint.
                m_connectedDeviceEndPoint = new BluetoothEndPoint(m_bthAddress, BluetoothService.SerialPort);
                
                // An empty PIN leaves the stack's pairing settings as they are.
                if (pin_code != "")
                {
                    BluetoothSecurity.SetPin(m_bthAddress, pin_code);
                }
                
                PORTEMUPortParams pep = new PORTEMUPortParams();
                pep.device = m_connectedDeviceEndPoint.Address.ToInt64();
                pep.channel = RFCOMM_CHANNEL_MULTIPLE;
                // The port name is split into a three-letter prefix and the number from index 3 on, so
                // "COM7" becomes ("COM", 7). The name needs at least four characters.
                string s = port.Substring(0,3);
                int i = int.Parse(port.Substring(3));
                // A zero handle means registration failed; in that case the stored port name,
                // address and PIN keep their earlier values.
                VirtualPort = RegisterBluetoothCOMPort(s, i, ref pep);
                if (VirtualPort != IntPtr.Zero)
                {
                    BluetoothCOMPort = port;
                    BluetoothAdresse = bluetoothAddress;
                    PinCode = pin_code;
                }
                return VirtualPort;
            }
            catch (Exception ex)
            {
                // Any exception, for example from a port name shorter than four characters or
                // without a number, deregisters the current handle and resets the port name,
                // address, PIN and handle, so callers get IntPtr.Zero.
                DeregisterBluetoothCOMPort(VirtualPort);
                Debug.WriteLine("\nFehler beim anlegen des vituellen Com-Prts: "+ex.Message+"\n");
                BluetoothCOMPort = "";
                BluetoothAdresse = "";
                PinCode = "";
                VirtualPort = IntPtr.Zero;
                return VirtualPort;
            }
        }
    }
}

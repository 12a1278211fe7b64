/*
 * Wraps one Bluetooth HID device as a socket whose state lives in a list of known HID devices and
 * in the HKLM registry rather than in a data stream. A socket is built from a device info object
 * or a 64-bit address; the `BTHID` property looks up the matching known-device entry on every
 * access. `Remember` registers that entry from `Record`, `Connect` prepares the device's registry
 * status keys and activates the entry, and `Forget` removes the entry and its registry trees.
 * Connection state is read back from the registry, and `Send` and `Receive` carry no data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Briberen.Bluetooth
{
    public class HIDSocket : Telveren.Bluetooth.BluetoothSocket
    {
        public static string ElekeleScannerPrefix = "BarCode";
        public static string HID_CLIENT_REGKEY_SZ = @"Software\Microsoft\Bluetooth\Hid\Hid_Class";
        public static string HID_REGKEY_SZ = @"Software\Microsoft\Bluetooth\Hid\Instance";
        public static string HID_REGKEY_DEVICES = @"Software\Microsoft\Bluetooth\Device\";
        public static string HID_REGKEY_SUB_DEVICES = @"Software\Microsoft\Bluetooth\Device\HID\";
        public static string HID_REGKEY_INQUIRYRESULTS = @"Software\Microsoft\Bluetooth\InquiryResults\";
        public static string HID_REGKEY_HIDSECURITY = @"Comm\Security\Bluetooth\";

        /// <summary>
        /// Parses hex text two characters at a time, so "A1B2" gives { 0xA1, 0xB2 }; an odd-length
        /// string makes the last `Substring(x, 2)` run past the end and throw.
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                     .Where(x => x % 2 == 0)
                     .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                     .ToArray();
        }

        /// <summary>
        /// Builds one socket per non-empty hex address; an address that fails to parse or construct
        /// is logged and skipped, so the result can be shorter than the input.
        /// </summary>
        public static List<HIDSocket> CreateSockets(List<string> addresses)
        {
            List<HIDSocket> hidSockets = new List<HIDSocket>();
            foreach (string addr in addresses)
            {
                try
                {
                    if (addr.Length > 0)
                    {
                        var bytes = StringToByteArray(addr);
                        // The hex text puts the first pair first; reversing hands
                        // `BluetoothAddress` the last pair first, so "001122334455" becomes {
                        // 0x55, 0x44, 0x33, 0x22, 0x11, 0x00 }.
                        bytes = bytes.Reverse().ToArray();
                        HIDSocket hidSocket = new HIDSocket(new InTheHand.Net.Sockets.BluetoothDeviceInfo(new InTheHand.Net.BluetoothAddress(bytes)));
                        hidSockets.Add(hidSocket);
                    }
                }
                catch (Exception exc)
                {
                    Telveren.Globals.Logger.LogException(exc);
                }
            }

            return hidSockets;
        }

        InTheHand.Net.Sockets.BluetoothDeviceInfo _BluetoothDeviceInfo;
        public InTheHand.Net.Sockets.BluetoothDeviceInfo BluetoothDeviceInfo
        {
            get
            {
                return _BluetoothDeviceInfo;
            }
            // Setting the device info also refreshes the cached `_Address`, so `Address` never
            // keeps a value from an earlier device.
            set
            {
                _BluetoothDeviceInfo = value;
                if (value != null)
                {
                    // `Name` writes through to the device info's own `DeviceName`, so this
                    // assignment stores the name back where it came from.
                    Name = value.DeviceName;
                    _Address = value.DeviceAddress.ToString();
                }
                else
                {
                    Name = null;
                    _Address = null;
                }
            }
        }

        /// <summary>
        /// Has no storage of its own; reads and writes go to the current device info.
        /// </summary>
        public override string Name
        {
            get
            {
                return BluetoothDeviceInfo.DeviceName;
            }
            set
            {
                BluetoothDeviceInfo.DeviceName = value;
            }
        }

        public BluetoothHID HIDInstance
        {
            get
            {
                return __BluetoothHID;
            }

            set
            {
                __BluetoothHID = value;
            }
        }

        public byte[] Record
        {
            get
            {
                return _Record;
            }

            set
            {
                _Record = value;
            }
        }

        /// <summary>
        /// Blocks parameterless construction, so every socket is created with a device info.
        /// </summary>
        private HIDSocket()
        {
            throw new Exception("DeviceInfo is required");
        }

        public HIDSocket(InTheHand.Net.Sockets.BluetoothDeviceInfo bluetoothDeviceInfo)
        {
            BluetoothDeviceInfo = bluetoothDeviceInfo;
        }

        public HIDSocket(UInt64 address)
        {
            BluetoothDeviceInfo = new InTheHand.Net.Sockets.BluetoothDeviceInfo(new InTheHand.Net.BluetoothAddress(address));
        }

        /// <summary>
        /// Scans the known-device list on every access, comparing 64-bit addresses, and returns
        /// null when the device has not been remembered.
        /// </summary>
        public BTHID BTHID
        {
            get
            {
                BTHID bthid = null;
                foreach (BTHID bt in BTHID.KnownDevices)
                {
                    if (bt.Address == BluetoothDeviceInfo.DeviceAddress.ToUInt64())
                    {
                        bthid = bt;
                        break;
                    }
                }
                return bthid;
            }
        }

        public bool IsKnown
        {
            get
            {
                return BTHID != null;
            }
        }

        public bool IsActive
        {
            get
            {
                // Reads the property once into a local so the list is searched a single time.
                BTHID _BTHID = BTHID;
                return _BTHID != null && _BTHID.IsActive;
            }
        }

        /// <summary>
        /// Creates or replaces the known-device entry for this address; set `Record` first, because
        /// it is stored as the SDP record. The stored name has the form "Name (address in lower
        /// case)", and `Update` persists the entry.
        /// </summary>
        public void Remember()
        {
            BTHID bthid = BTHID.Create(BluetoothDeviceInfo.DeviceAddress.ToUInt64());
            bthid.SdpRecord = this.Record;
            bthid.DeviceName = BluetoothDeviceInfo.DeviceName + " (" + BluetoothDeviceInfo.DeviceAddress.ToString().ToLower() + ")";
            bthid.HIDSubClass = 0x40;
            bthid.Channel = 0;
            bthid.Update();
        }

        /// <summary>
        /// Removes the known-device entry and then deletes the device's subtrees under four
        /// registry roots, all keyed by the lower-case address. Each deletion has its own try, so
        /// one failure does not stop the rest; if the device is not known, the outer catch logs it
        /// and skips all the deletions. `RegHelper.Save` runs in every case.
        /// </summary>
        public void Forget()
        {
            try
            {
                BTHID.Remove();
                string rKey = Address.ToString().ToLower();
                try
                {
                    Microsoft.Win32.RegistryKey key;
                    // Opening first tests whether the key exists, and the key is closed before the
                    // tree is deleted, because `DeleteSubKeyTree` throws on a missing key.
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(HID_REGKEY_SUB_DEVICES + rKey);
                    if (key != null)
                    {
                        key.Close();
                        Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(HID_REGKEY_SUB_DEVICES + rKey);
                    }
                }
                catch (Exception exc)
                {
                    Telveren.Globals.Logger.LogException(exc);
                }

                try
                {
                    Microsoft.Win32.RegistryKey key;
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(HID_REGKEY_DEVICES + rKey);
                    if (key != null)
                    {
                        key.Close();
                        Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(HID_REGKEY_DEVICES + rKey);
                    }
                }
                catch (Exception exc)
                {
                    Telveren.Globals.Logger.LogException(exc);
                }

                try
                {
                    Microsoft.Win32.RegistryKey key;
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(HID_REGKEY_INQUIRYRESULTS + rKey);
                    if (key != null)
                    {
                        key.Close();
                        Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(HID_REGKEY_INQUIRYRESULTS + rKey);
                    }
                }
                catch (Exception exc)
                {
                    Telveren.Globals.Logger.LogException(exc);
                }

                try
                {
                    Microsoft.Win32.RegistryKey key;
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(HID_REGKEY_HIDSECURITY + rKey);
                    if (key != null)
                    {
                        key.Close();
                        Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(HID_REGKEY_HIDSECURITY + rKey);
                    }
                }
                catch (Exception exc)
                {
                    Telveren.Globals.Logger.LogException(exc);
                }
            }
            catch (Exception exc)
            {
                Telveren.Globals.Logger.LogException(exc);
            }
            Telveren.RegHelper.Save();
        }

        public string DeviceRegKey
        {
            get
            {
                string rKey = Address.ToString().ToLower();
                // Builds the path "...\Device\<address>\Services\<HID service GUID>\Status\", the
                // key that `HidConnected` reads.
                return BluetoothHID.HID_REGKEY_DEVICES + rKey + "\\Services\\" + InTheHand.Net.Bluetooth.BluetoothService.HumanInterfaceDevice + "\\Status\\";
            }
        }

        /// <summary>
        /// The device must be known (call `Remember` first); activation and `Update` run outside
        /// the try, so a registry failure is logged but the device is still activated.
        /// </summary>
        public override void Connect()
        {
            try
            {
                // Formats the 64-bit address as 12 hex digits in lower case, e.g. 0x0011223344AA
                // gives "0011223344aa".
                string bagBDAddress = BTHID.Address.ToString("X12").ToLower();

                Microsoft.Win32.RegistryKey key, subKey;
                // `CreateSubKey` opens keys that already exist, so repeated connects leave the
                // same Device\<address>\Services\<HID>\Status chain in place.
                key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(HID_REGKEY_DEVICES + bagBDAddress);
                subKey = key.CreateSubKey("Services");
                var subSubKey = subKey.CreateSubKey(InTheHand.Net.Bluetooth.BluetoothService.HumanInterfaceDevice.ToString());
                var subSubSubKey = subSubKey.CreateSubKey("Status");
                // Flushes and closes innermost first, then `RegHelper.Save` persists the change.
                subSubSubKey.Flush();
                subSubKey.Flush();
                subKey.Flush();
                key.Flush();
                subSubSubKey.Close();
                subSubKey.Close();
                subKey.Close();
                key.Close();
                Telveren.RegHelper.Save();
            }
            catch (Exception exc)
            {
                Telveren.Globals.Logger.LogException(exc);
            }

            BTHID.Activate(true);
            this.BTHID.IsActive = true;
            this.BTHID.Update();
        }

        /// <summary>
        /// True only when the Status key holds a "connected" value equal to 1. A missing key,
        /// missing value or unknown device gives false, and a value that is not an int throws in
        /// the cast, which is logged and also gives false.
        /// </summary>
        public bool HidConnected
        {
            get
            {
                bool b = false;
                try
                {
                    if (this.BTHID != null)
                    {
                        Microsoft.Win32.RegistryKey key;
                        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(DeviceRegKey);
                        if (key != null)
                        {
                            int? value = ((int?)key.GetValue("connected"));
                            b = value == 1 && value != null;
                            key.Close();
                        }
                    }
                }
                catch (Exception exc)
                {
                    Telveren.Globals.Logger.LogException(exc);
                }

                return b;
            }
        }



        /// <summary>
        /// Only deactivates the known-device entry; no registry keys are removed.
        /// </summary>
        public override void Close()
        {
            this.BTHID.Deactivate();
        }

        /// <summary>
        /// The HID path carries no data, so this always returns 0 bytes and only logs a warning.
        /// </summary>
        public override int Receive(byte[] buffer, int offset, int size)
        {
            Telveren.Globals.Logger.Warn("HIDSocket cannot receive");

            return 0;
        }

        public override void Send(byte[] buffer, int offset, int size)
        {
            Telveren.Globals.Logger.Warn("HIDSocket cannot send");
        }

        /// <summary>
        /// Reports the activation flag of the known-device entry, not the registry "connected"
        /// value that `HidConnected` reads.
        /// </summary>
        public override bool Connected
        {
            get
            {
                return IsActive;
            }
        }

        string _Address = null;
        public override string Address
        {
            get
            {
                // Filled lazily from the device address and reset whenever `BluetoothDeviceInfo`
                // is assigned.
                if (_Address == null)
                {
                    _Address = BluetoothDeviceInfo.DeviceAddress.ToString();
                }
                return _Address;
            }
        }

        public override bool Compatible
        {
            get
            {
                return true;
            }
        }

        byte[] _Record;

        BluetoothHID __BluetoothHID;

        public override string ToString()
        {
            string text = null;
            try
            {
                // Builds "Name (Address) status". An unknown device gets an empty status. A known
                // device gets " - Deaktiviert" when inactive, " - Bereit" when active but not
                // connected, and " - Verbunden" when connected, each passed through the
                // translator. Any exception yields null.
                text = Name
                + (string.IsNullOrEmpty(Address) ? "" : (" (" + Address + ")"))
                + " " + (IsKnown ? IsActive ? HidConnected ? Telveren.Globals.Translator._(" - Verbunden") : Telveren.Globals.Translator._(" - Bereit") : Telveren.Globals.Translator._(" - Deaktiviert") : "");
            }
            catch (Exception exc)
            {
                Telveren.Globals.Logger.LogException(exc);
                text = null;
            }
            return text;
        }
    }
}

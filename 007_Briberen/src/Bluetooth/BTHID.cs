using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Briberen.Bluetooth
{
    /// <summary>
    /// A Bluetooth HID device (keyboard, scanner) the device remembers. Each one is a registry key
    /// below HKLM\Software\Microsoft\Bluetooth\Device\HID\ named by its lower-case address,
    /// holding its name, SDP record, HID subclass, channel and active flag.
    /// </summary>
    public class BTHID
    {
        public ulong Address { get; set; }
        public string DeviceName { get; set; }
        public byte[] SdpRecord { get; set; }
        public int HIDSubClass { get; set; }
        public object Channel { get; set; }
        public bool IsActive { get; set; }

        string RegKey
        {
            get { return HIDSocket.HID_REGKEY_SUB_DEVICES + Address.ToString("X12").ToLower(); }
        }

        /// <summary>
        /// Read from the registry on every access.
        /// </summary>
        public static IEnumerable<BTHID> KnownDevices
        {
            get
            {
                List<BTHID> devices = new List<BTHID>();
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(HIDSocket.HID_REGKEY_SUB_DEVICES))
                {
                    if (key == null)
                        return devices;
                    foreach (string name in key.GetSubKeyNames())
                    {
                        ulong address;
                        if (!ulong.TryParse(name, System.Globalization.NumberStyles.HexNumber, null, out address))
                            continue;
                        using (RegistryKey sub = key.OpenSubKey(name))
                        {
                            BTHID hid = new BTHID();
                            hid.Address = address;
                            hid.DeviceName = sub.GetValue("name") as string;
                            hid.SdpRecord = sub.GetValue("sdp_record") as byte[];
                            hid.HIDSubClass = Convert.ToInt32(sub.GetValue("hid_subclass", 0));
                            hid.Channel = sub.GetValue("channel", 0);
                            hid.IsActive = Convert.ToInt32(sub.GetValue("active", 0)) == 1;
                            devices.Add(hid);
                        }
                    }
                }
                return devices;
            }
        }

        /// <summary>
        /// A new entry for the address; it is written by Update.
        /// </summary>
        public static BTHID Create(ulong address)
        {
            BTHID hid = new BTHID();
            hid.Address = address;
            return hid;
        }

        public void Update()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegKey))
            {
                key.SetValue("name", DeviceName ?? "");
                if (SdpRecord != null)
                    key.SetValue("sdp_record", SdpRecord, RegistryValueKind.Binary);
                key.SetValue("hid_subclass", HIDSubClass, RegistryValueKind.DWord);
                key.SetValue("channel", Convert.ToInt32(Channel ?? 0), RegistryValueKind.DWord);
                key.SetValue("active", IsActive ? 1 : 0, RegistryValueKind.DWord);
                key.Flush();
            }
            Telveren.RegHelper.Save();
        }

        public void Remove()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegKey))
            {
                if (key == null)
                    return;
            }
            Registry.LocalMachine.DeleteSubKeyTree(RegKey);
            Telveren.RegHelper.Save();
        }

        /// <summary>
        /// Hands the device to the HID service, which then takes its input.
        /// </summary>
        public void Activate(bool active)
        {
            IsActive = active;
            Update();
        }

        public void Deactivate()
        {
            IsActive = false;
            Update();
        }
    }
}

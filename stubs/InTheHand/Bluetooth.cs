// Stand-in for 32feet.NET's InTheHand.Net.Bluetooth types Briberen calls: the service class ids,
// pairing and PIN calls (answered from the stand-in device list, see DeviceList), the class of
// device and the SDP service record of a device.
using System;
using System.Collections.Generic;

namespace InTheHand.Net.Bluetooth
{
    /// <summary>Service class and protocol ids: the 16-bit Bluetooth ids on the Bluetooth base UUID.</summary>
    public static class BluetoothService
    {
        public static readonly Guid SerialPort = FromShort(0x1101);
        public static readonly Guid HumanInterfaceDevice = FromShort(0x1124);
        public static readonly Guid HidpProtocol = FromShort(0x0011);

        private static Guid FromShort(ushort id)
        {
            return new Guid(id, 0x0000, 0x1000, 0x80, 0x00, 0x00, 0x80, 0x5F, 0x9B, 0x34, 0xFB);
        }

        internal static ushort ToShort(Guid service)
        {
            byte[] bytes = service.ToByteArray();
            return (ushort)(bytes[0] | bytes[1] << 8);
        }
    }

    public static class BluetoothSecurity
    {
        private static readonly Dictionary<ulong, string> pins = new Dictionary<ulong, string>();
        private static readonly HashSet<ulong> paired = new HashSet<ulong>();

        /// <summary>Stores the PIN used when a connection to the device asks for one.</summary>
        public static bool SetPin(BluetoothAddress device, string pin)
        {
            lock (pins)
            {
                pins[device.ToUInt64()] = pin;
            }
            return true;
        }

        /// <summary>Pairs with a device in range whose PIN is the one given (or that needs none).</summary>
        public static bool PairRequest(BluetoothAddress device, string pin)
        {
            DeviceList.Entry entry = DeviceList.Find(device.ToUInt64());
            if (entry == null || (entry.Pin.Length > 0 && entry.Pin != pin)) return false;
            lock (pins)
            {
                paired.Add(device.ToUInt64());
            }
            return true;
        }

        /// <summary>The device that waits for a PIN from this side; none of the stand-in devices asks.</summary>
        public static BluetoothAddress GetPinRequest()
        {
            return null;
        }

        internal static bool IsPaired(ulong device)
        {
            lock (pins)
            {
                return paired.Contains(device);
            }
        }

        /// <summary>A connection is allowed when the device needs no PIN, is paired, or its PIN was set.</summary>
        internal static bool MayConnect(DeviceList.Entry entry)
        {
            string pin;
            lock (pins)
            {
                if (entry.Pin.Length == 0 || paired.Contains(entry.Address)) return true;
                return pins.TryGetValue(entry.Address, out pin) && pin == entry.Pin;
            }
        }
    }

    /// <summary>Major and minor device class bits of the class of device (Bluetooth assigned numbers).</summary>
    public enum DeviceClass
    {
        Miscellaneous = 0x0000,
        DesktopComputer = 0x0104,
        PeripheralKeyboard = 0x0540,
        PeripheralPointingDevice = 0x0580,
        ImagingPrinter = 0x0680,
        Uncategorized = 0x1F00
    }

    public class ClassOfDevice
    {
        private readonly uint cod;

        internal ClassOfDevice(uint cod)
        {
            this.cod = cod;
        }

        public DeviceClass Device
        {
            get { return (DeviceClass)(cod & 0x1FFC); }
        }
    }

    public class ServiceRecord
    {
        internal ServiceRecord(byte[] sourceBytes)
        {
            SourceBytes = sourceBytes;
        }

        /// <summary>The record as the device sends it (SDP data elements).</summary>
        public byte[] SourceBytes { get; private set; }
    }
}

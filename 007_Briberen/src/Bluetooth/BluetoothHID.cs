using System.Collections.Generic;
using System.Linq;
using InTheHand.Net;

namespace Briberen.Bluetooth
{
    /// <summary>
    /// The remembered Bluetooth HID devices (see BTHID).
    /// </summary>
    public class BluetoothHID
    {
        public static string HID_REGKEY_DEVICES = @"Software\Microsoft\Bluetooth\Device\";

        public static bool IsKnown(BluetoothAddress deviceAddress)
        {
            return BTHID.KnownDevices.Any(d => d.Address == deviceAddress.ToUInt64());
        }

        public static List<string> KnownAddresses()
        {
            return BTHID.KnownDevices.Select(d => d.Address.ToString("X12")).ToList();
        }
    }
}

// The Bluetooth devices "in range" of the stand-in device, for the 32feet.NET stand-in: the file
// /FFSDISK/stubs/bluetooth.txt, one device per line (fields separated by ';', '#' starts a comment):
//   address (12 hex digits) ; name ; class of device (hex) ; TCP port on 127.0.0.1 that plays the
//   device's serial/RFCOMM service (0 = none) ; PIN (empty = none) ; SDP service record (hex, may be empty)
// Discovery lists the file as it is at the time of the call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace InTheHand.Net.Bluetooth
{
    internal static class DeviceList
    {
        internal const string Path = "/FFSDISK/stubs/bluetooth.txt";

        internal class Entry
        {
            public ulong Address;
            public string Name;
            public uint ClassOfDevice;
            public int Port;
            public string Pin;
            public byte[] Record;
        }

        internal static List<Entry> Read()
        {
            List<Entry> list = new List<Entry>();
            if (!File.Exists(Path)) return list;
            foreach (string raw in File.ReadAllLines(Path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] f = line.Split(';');
                if (f.Length < 4) continue;
                Entry e = new Entry();
                e.Address = ulong.Parse(f[0].Trim(), NumberStyles.HexNumber);
                e.Name = f[1].Trim();
                e.ClassOfDevice = uint.Parse(f[2].Trim(), NumberStyles.HexNumber);
                e.Port = int.Parse(f[3].Trim(), CultureInfo.InvariantCulture);
                e.Pin = f.Length > 4 ? f[4].Trim() : "";
                string hex = f.Length > 5 ? f[5].Replace(" ", "").Trim() : "";
                e.Record = new byte[hex.Length / 2];
                for (int i = 0; i < e.Record.Length; i++) e.Record[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
                list.Add(e);
            }
            return list;
        }

        internal static Entry Find(ulong address)
        {
            foreach (Entry e in Read())
            {
                if (e.Address == address) return e;
            }
            return null;
        }

        /// <summary>True when the SDP record names the 16-bit service id (data element 0x19 hi lo).</summary>
        internal static bool RecordHas(byte[] record, ushort id)
        {
            for (int i = 0; i + 2 < record.Length; i++)
            {
                if (record[i] == 0x19 && record[i + 1] == (byte)(id >> 8) && record[i + 2] == (byte)id) return true;
            }
            return false;
        }
    }
}

// Stand-in for 32feet.NET's InTheHand.Net.BluetoothAddress and BluetoothEndPoint, with only the
// members Briberen calls. An address is 6 bytes, byte 0 the least significant; its text is the
// 12 hex digits with the most significant byte first, as Briberen's ConvertBtAdresse reads it back.
using System;
using System.Net;

namespace InTheHand.Net
{
    public class BluetoothAddress
    {
        private readonly ulong value;

        public BluetoothAddress(byte[] address)
        {
            if (address == null || address.Length < 6) throw new ArgumentException("A Bluetooth address has 6 bytes", "address");
            for (int i = 5; i >= 0; i--) value = value << 8 | address[i];
        }

        public BluetoothAddress(ulong address)
        {
            value = address & 0xFFFFFFFFFFFFUL;
        }

        public long ToInt64()
        {
            return (long)value;
        }

        public ulong ToUInt64()
        {
            return value;
        }

        public override string ToString()
        {
            return value.ToString("X12");
        }
    }

    public class BluetoothEndPoint : EndPoint
    {
        public BluetoothEndPoint(BluetoothAddress address, Guid service)
        {
            Address = address;
            Service = service;
        }

        public BluetoothAddress Address { get; private set; }

        public Guid Service { get; private set; }
    }
}

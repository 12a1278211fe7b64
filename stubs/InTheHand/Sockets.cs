// Stand-in for 32feet.NET's InTheHand.Net.Sockets.BluetoothClient and BluetoothDeviceInfo, with
// the members Briberen calls (discovery, device information, service records) and the connection
// its Bluetooth sockets need: Connect reaches the device's service as a TCP connection to the
// loopback port the device list gives for it, GetStream returns that connection's stream.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using InTheHand.Net.Bluetooth;

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        private readonly uint classOfDevice;
        private readonly byte[] record;

        public BluetoothDeviceInfo(BluetoothAddress address)
            : this(address, DeviceList.Find(address.ToUInt64()))
        {
        }

        internal BluetoothDeviceInfo(BluetoothAddress address, DeviceList.Entry entry)
        {
            DeviceAddress = address;
            // A device that is not in range is known by its address only.
            DeviceName = entry != null ? entry.Name : address.ToString();
            classOfDevice = entry != null ? entry.ClassOfDevice : 0;
            record = entry != null ? entry.Record : new byte[0];
        }

        public BluetoothAddress DeviceAddress { get; private set; }

        public string DeviceName { get; set; }

        public bool Authenticated
        {
            get { return BluetoothSecurity.IsPaired(DeviceAddress.ToUInt64()); }
        }

        public ClassOfDevice ClassOfDevice
        {
            get { return new ClassOfDevice(classOfDevice); }
        }

        /// <summary>The device's service records that name the service (the device has at most one).</summary>
        public ServiceRecord[] GetServiceRecords(Guid service)
        {
            if (DeviceList.RecordHas(record, BluetoothService.ToShort(service)))
                return new[] { new ServiceRecord((byte[])record.Clone()) };
            return new ServiceRecord[0];
        }
    }

    public class BluetoothClient : IDisposable
    {
        private TcpClient connection;

        /// <summary>Inquiry: every device of the stand-in device list.</summary>
        public BluetoothDeviceInfo[] DiscoverDevices()
        {
            List<BluetoothDeviceInfo> found = new List<BluetoothDeviceInfo>();
            foreach (DeviceList.Entry e in DeviceList.Read())
            {
                found.Add(new BluetoothDeviceInfo(new BluetoothAddress(e.Address), e));
            }
            return found.ToArray();
        }

        public void Connect(BluetoothEndPoint remoteEP)
        {
            DeviceList.Entry entry = DeviceList.Find(remoteEP.Address.ToUInt64());
            if (entry == null) throw new SocketException((int)SocketError.HostDown);
            if (entry.Port <= 0) throw new SocketException((int)SocketError.ConnectionRefused);
            if (!BluetoothSecurity.MayConnect(entry)) throw new SocketException((int)SocketError.AccessDenied);
            TcpClient client = new TcpClient();
            client.Connect(IPAddress.Loopback, entry.Port);
            connection = client;
        }

        public bool Connected
        {
            get { return connection != null && connection.Connected; }
        }

        public NetworkStream GetStream()
        {
            if (connection == null) throw new InvalidOperationException("Not connected");
            return connection.GetStream();
        }

        public void Close()
        {
            if (connection != null) connection.Close();
            connection = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}

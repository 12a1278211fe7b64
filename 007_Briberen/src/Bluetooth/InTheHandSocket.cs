using System.Net.Sockets;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;

namespace Briberen.Bluetooth
{
    /// <summary>
    /// A Bluetooth device reached through a serial-port (RFCOMM) stream of the InTheHand library.
    /// The device sockets (ASL printer, scanner, PC link) derive from it.
    /// </summary>
    public class InTheHandSocket : Telveren.Bluetooth.BluetoothSocket
    {
        BluetoothClient _Client;

        public InTheHandSocket(BluetoothDeviceInfo device)
        {
            BluetoothDeviceInfo = device;
        }

        public BluetoothDeviceInfo BluetoothDeviceInfo { get; set; }

        /// <summary>
        /// Stream of the open connection; null before Connect and after Close.
        /// </summary>
        public NetworkStream Stream { get; private set; }

        public override string Name
        {
            get { return BluetoothDeviceInfo.DeviceName; }
            set { BluetoothDeviceInfo.DeviceName = value; }
        }

        public override string Address
        {
            get { return BluetoothDeviceInfo.DeviceAddress.ToString(); }
        }

        public override bool Connected
        {
            get { return _Client != null && _Client.Connected; }
        }

        /// <summary>
        /// Only the known device types (printer, scanner, PC link) are usable by the program.
        /// </summary>
        public override bool Compatible
        {
            get { return false; }
        }

        public override void Connect()
        {
            _Client = new BluetoothClient();
            _Client.Connect(new BluetoothEndPoint(BluetoothDeviceInfo.DeviceAddress, BluetoothService.SerialPort));
            Stream = _Client.GetStream();
        }

        public override void Close()
        {
            if (Stream != null)
            {
                Stream.Close();
                Stream = null;
            }
            if (_Client != null)
            {
                _Client.Close();
                _Client = null;
            }
        }

        public override void Send(byte[] buffer, int offset, int size)
        {
            Stream.Write(buffer, offset, size);
        }

        public override int Receive(byte[] buffer, int offset, int size)
        {
            return Stream.Read(buffer, offset, size);
        }

        public override string ToString()
        {
            return Name + " (" + Address + ")";
        }
    }
}

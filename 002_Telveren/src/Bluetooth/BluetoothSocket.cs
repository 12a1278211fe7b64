namespace Telveren.Bluetooth
{
    /// <summary>
    /// A connection to one Bluetooth device found by SystemEnvironment.SearchBluetoothDevices; the
    /// platform library supplies the concrete sockets.
    /// </summary>
    public abstract class BluetoothSocket
    {
        public virtual string Name { get; set; }

        public virtual string Address { get; set; }

        public virtual bool Connected { get; set; }

        /// <summary>
        /// True when the program can work with the device behind this socket.
        /// </summary>
        public virtual bool Compatible { get; set; }

        /// <summary>
        /// True when the address is one the program has used before (printer, scanner).
        /// </summary>
        public bool KnownAddress { get; set; }

        public abstract void Connect();

        public abstract void Close();

        public abstract void Send(byte[] buffer, int offset, int size);

        public abstract int Receive(byte[] buffer, int offset, int size);
    }
}

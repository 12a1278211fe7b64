namespace RENRIDOR.Core.Application.Hardware.WLAN
{
    /// <summary>
    /// State of the device's WLAN connection (Windows CE connection manager): the network it is
    /// connected to, or trying to connect to, and how far that got.
    /// </summary>
    public class ConnectionManager
    {
        public enum CM_CONNECTION_STATE : uint
        {
            CMCS_DISCONNECTED = 0x00,
            CMCS_DISCONNECTED_DISABLED = 0x01,
            CMCS_DISCONNECTED_UNAVAILABLE = 0x02,
            CMCS_SUSPENDED = 0x03,
            CMCS_CONNECTING = 0x10,
            CMCS_CONNECTING_ASSOCIATING = 0x11,
            CMCS_CONNECTING_AUTHENTICATING = 0x12,
            CMCS_CONNECTING_WAITING_FOR_IP = 0x13,
            CMCS_CONNECTED = 0x20,
            CMCS_DISCONNECTING = 0x30,
        }

        public static ConnectionManager Instance { get; } = new ConnectionManager();

        /// <summary>
        /// SSID of the network of the current connection; null without one.
        /// </summary>
        public string CurrentSSID { get; set; }

        public CM_CONNECTION_STATE CurrentState { get; set; } = CM_CONNECTION_STATE.CMCS_DISCONNECTED;
    }
}

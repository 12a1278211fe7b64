namespace RENRIDOR.Core.Application.Hardware.WLAN
{
    /// <summary>
    /// A WLAN network in range, as the adapter's scan reports it.
    /// </summary>
    public class WLANNetwork
    {
        public string SSID { get; set; }

        /// <summary>
        /// Signal quality in percent.
        /// </summary>
        public int SignalQuality { get; set; }

        /// <summary>
        /// The network's authentication and encryption are ones the device can use.
        /// </summary>
        public bool IsSupported { get; set; }
    }
}

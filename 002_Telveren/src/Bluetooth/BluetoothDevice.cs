using System;
using System.Diagnostics;
using System.Threading;

namespace Telveren.Bluetooth
{
    /// <summary>
    /// Klasse für Bluetooth-Geräte.
    /// </summary>
    public class BluetoothDevice
    {
        /// <summary>
        /// Port
        /// </summary>
        private String m_port;
        /// <summary>
        /// Name
        /// </summary>
        private String m_name;
        /// <summary>
        /// MacAdresse
        /// </summary>
        private String m_address;
        /// <summary>
        /// PIN
        /// </summary>
        private String m_pin;
        /// <summary>
        /// LastAction für den BT-Timeout.
        /// </summary>
        private Stopwatch m_lastaction;

        /// <summary>
        /// COM-Port
        /// </summary>
        public String Port
        {
            get { return this.m_port; }
            set { this.m_port = value; }
        }
        
        /// <summary>
        /// Gerätename.
        /// </summary>
        public String Name
        {
            get { return this.m_name; }
            set { this.m_name = value; }
        }

        /// <summary>
        /// Mac-Adresse
        /// </summary>
        public String Address
        {
            get { return this.m_address; }
            set { this.m_address = value; }
        }

        /// <summary>
        /// PIN für die Verbindung.
        /// </summary>
        public String Pin
        {
            get { return this.m_pin; }
            set { this.m_pin = value; }
        }

        /// <summary>
        /// Zeitpunkt der letzten Aktion
        /// </summary>
        public Stopwatch LastAction
        {
            get { return this.m_lastaction; }
            set { this.m_lastaction = value; }
        }


        /// <summary>
        /// Initialisiert ein BluetoothDevice Objekt.
        /// </summary>
        /// <param name="name">Name des Geräts.</param>
        public BluetoothDevice(String name)
        {
            // Stopwatch is created but not started, so LastAction reads zero elapsed time until
            // Interact is first called.
            this.LastAction = new Stopwatch();

            this.Name = name;
        }

        /// <summary>
        /// Initialisiert ein BluetoothDevice Objekt.
        /// </summary>
        /// <param name="port">Port</param>
        /// <param name="name">Name</param>
        /// <param name="address">Mac-Adresse</param>
        /// <param name="pin">PIN</param>
        public BluetoothDevice(String port, String name, String address, String pin)
        {
            // Same as the single-name constructor: the timeout clock stays stopped at zero until
            // the first Interact.
            this.LastAction = new Stopwatch();

            this.Port = port;
            this.Name = name;
            this.Address = address;
            this.Pin = pin;
        }

        /// <summary>
        /// String-Repräsentation.
        /// </summary>
        /// <returns>Name des Geräts.</returns>
        public override string ToString()
        {
            // Returns Name, so lists that show the device display its name, or an empty entry when
            // Name is null.
            return this.Name;
        }

        /// <summary>
        /// Baut eine Verbindung zum Gerät auf.
        /// </summary>
        public void Connect()
        {
            // Port, Name, Address and Pin are passed as they are; on a device built with the
            // name-only constructor, Port, Address and Pin are still null here.
            Globals.SystemEnvironment.ConnectDevice(this.Port, this.Name, this.Address, this.Pin);
            // Blocks the calling thread for one second after the connect request returns; on a UI
            // thread this freezes the screen for that second.
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Beim Interagieren wird der Timer resettet.
        /// </summary>
        public void Interact()
        {
            // Stop then Reset sets elapsed time to zero, and Start restarts counting, so
            // LastAction always measures time since the most recent Interact.
            this.LastAction.Stop();
            this.LastAction.Reset();
            this.LastAction.Start();
        }
    }
}

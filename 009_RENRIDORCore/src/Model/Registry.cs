using System;
using Microsoft.Win32;

namespace RENRIDOR.Core.Model
{
    /// <summary>
    /// Settings of the device that Windows CE keeps in its registry: host name, the TCP/IP
    /// parameters of the LAN and WLAN adapters, the proxy and the input language. Every property
    /// reads the registry when it is asked.
    /// </summary>
    public static class Registry
    {
        static object Read(RegistryKey root, string path, string name)
        {
            using (RegistryKey key = root.OpenSubKey(path))
            {
                return key != null ? key.GetValue(name) : null;
            }
        }

        static void Write(RegistryKey root, string path, string name, object value)
        {
            using (RegistryKey key = root.CreateSubKey(path))
            {
                key.SetValue(name, value ?? "");
                key.Flush();
            }
        }

        /// <summary>
        /// A registry value as text; multi-string values (IP lists) are joined with ", ".
        /// </summary>
        static string Text(object value)
        {
            string[] list = value as string[];
            if (list != null)
                return string.Join(", ", list);
            return value != null ? value.ToString() : "";
        }

        public class Network
        {
            public static Network Instance { get; } = new Network();

            public string Hostname
            {
                get { return Text(Read(Microsoft.Win32.Registry.LocalMachine, @"Ident", "Name")); }
            }
        }

        /// <summary>
        /// TCP/IP parameters of a network adapter (HKLM\Comm\adapter\Parms\TcpIp).
        /// </summary>
        public class Adapter
        {
            protected Adapter(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }

            string Path
            {
                get { return @"Comm\" + Name + @"\Parms\TcpIp"; }
            }

            string Get(string value)
            {
                return Text(Read(Microsoft.Win32.Registry.LocalMachine, Path, value));
            }

            public bool EnableDHCP
            {
                get { return Convert.ToInt32(Read(Microsoft.Win32.Registry.LocalMachine, Path, "EnableDHCP") ?? 0) != 0; }
            }

            public string IPv4Address { get { return Get("IpAddress"); } }
            public string IPv4SubnetMask { get { return Get("Subnetmask"); } }
            public string IPv4DefaultGateway { get { return Get("DefaultGateway"); } }
            public string IPv4DNS { get { return Get("DNS"); } }
            public string IPv4DhcpAddress { get { return Get("DhcpIPAddress"); } }
            public string IPv4DhcpSubnetMask { get { return Get("DhcpSubnetMask"); } }
            public string IPv4DhcpDefaultGateway { get { return Get("DhcpDefaultGateway"); } }
            public string IPv4DhcpDNS { get { return Get("DhcpDNS"); } }
        }

        public class LAN : Adapter
        {
            public static LAN Instance { get; } = new LAN();

            LAN() : base("FEC1") { }

            public string IPv4MACAddress
            {
                get { return Text(Read(Microsoft.Win32.Registry.LocalMachine, @"Comm\" + Name + @"\Parms", "MACAddress")); }
            }
        }

        public class WLAN : Adapter
        {
            public static WLAN Instance { get; } = new WLAN();

            WLAN() : base("WLAN1") { }
        }

        /// <summary>
        /// The proxy of the internet settings (ProxyEnable, ProxyServer "host:port").
        /// </summary>
        public class PROXY
        {
            const string PATH = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";

            public static PROXY Instance { get; } = new PROXY();

            public bool EnableProxy
            {
                get { return Convert.ToInt32(Read(Microsoft.Win32.Registry.CurrentUser, PATH, "ProxyEnable") ?? 0) != 0; }
            }

            string Server
            {
                get { return Text(Read(Microsoft.Win32.Registry.CurrentUser, PATH, "ProxyServer")); }
            }

            public string ProxyAddress
            {
                get
                {
                    string server = Server;
                    int colon = server.LastIndexOf(':');
                    return colon < 0 ? server : server.Substring(0, colon);
                }
            }

            public int ProxyPort
            {
                get
                {
                    string server = Server;
                    int colon = server.LastIndexOf(':');
                    int port;
                    return colon >= 0 && int.TryParse(server.Substring(colon + 1), out port) ? port : 80;
                }
            }
        }

        /// <summary>
        /// Keyboard layout and user interface language of the system.
        /// </summary>
        public class Language
        {
            public static Language Instance { get; } = new Language();

            public string CurHKL
            {
                get { return Text(Read(Microsoft.Win32.Registry.CurrentUser, @"Keyboard Layout\Preload", "")); }
                set { Write(Microsoft.Win32.Registry.CurrentUser, @"Keyboard Layout\Preload", "", value); }
            }

            public string CurLang
            {
                get { return Text(Read(Microsoft.Win32.Registry.CurrentUser, @"MUI", "CurLang")); }
                set { Write(Microsoft.Win32.Registry.CurrentUser, @"MUI", "CurLang", value); }
            }
        }
    }
}

// Stand-in for the registry of the tester's Windows CE image: seeds the HKLM keys the program opens
// into Mono's registry, which stubs/device/setup.sh points at the stand-in device
// (MONO_REGISTRY_PATH=/FFSDISK/stubs/registry, see stubs/device/env.sh). Compiled and run by
// setup.sh. Values the program or a user may change are only written when missing; the DHCP
// values (what the network gave the adapters) are refreshed from this machine's interfaces:
//   HKLM\System, System\GWE, System\GDI        (Program: window animation, ClearType)
//   HKLM\Ident  Name                            (host name)
//   HKLM\Comm\FEC1\Parms[\TcpIp]                (LAN adapter: MACAddress; EnableDHCP, IpAddress,
//   HKLM\Comm\WLAN1\Parms\TcpIp                  Subnetmask, DefaultGateway, DNS, Dhcp* values)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Microsoft.Win32;

static class RegSeed
{
    static void Main()
    {
        RegistryKey hklm = Registry.LocalMachine;
        foreach (string path in new[] { "System", @"System\GWE", @"System\GDI" })
            hklm.CreateSubKey(path).Close();

        using (RegistryKey ident = hklm.CreateSubKey("Ident"))
            Missing(ident, "Name", Dns.GetHostName(), RegistryValueKind.String);

        NetworkInterface[] all = NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && IPv4(n) != null).ToArray();
        Adapter(hklm, "FEC1", all.FirstOrDefault(n => !Wireless(n)));
        Adapter(hklm, "WLAN1", all.FirstOrDefault(Wireless));
    }

    static void Adapter(RegistryKey hklm, string name, NetworkInterface nic)
    {
        UnicastIPAddressInformation ip = nic != null ? IPv4(nic) : null;
        IPInterfaceProperties props = nic != null ? nic.GetIPProperties() : null;
        string address = ip != null ? ip.Address.ToString() : "0.0.0.0";
        string mask = ip != null && ip.IPv4Mask != null ? ip.IPv4Mask.ToString() : "0.0.0.0";
        string[] gateway = props != null ? V4(props.GatewayAddresses.Select(g => g.Address)) : new string[0];
        string[] dns = props != null ? V4(props.DnsAddresses) : new string[0];

        using (RegistryKey parms = hklm.CreateSubKey(@"Comm\" + name + @"\Parms"))
        {
            if (nic != null)
                Missing(parms, "MACAddress", string.Join("-", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2"))), RegistryValueKind.String);
        }
        using (RegistryKey tcpip = hklm.CreateSubKey(@"Comm\" + name + @"\Parms\TcpIp"))
        {
            Missing(tcpip, "EnableDHCP", 1, RegistryValueKind.DWord);
            Missing(tcpip, "IpAddress", new[] { address }, RegistryValueKind.MultiString);
            Missing(tcpip, "Subnetmask", new[] { mask }, RegistryValueKind.MultiString);
            Missing(tcpip, "DefaultGateway", gateway, RegistryValueKind.MultiString);
            Missing(tcpip, "DNS", dns, RegistryValueKind.MultiString);
            tcpip.SetValue("DhcpIPAddress", address, RegistryValueKind.String);
            tcpip.SetValue("DhcpSubnetMask", mask, RegistryValueKind.String);
            tcpip.SetValue("DhcpDefaultGateway", gateway, RegistryValueKind.MultiString);
            tcpip.SetValue("DhcpDNS", dns, RegistryValueKind.MultiString);
        }
    }

    static void Missing(RegistryKey key, string name, object value, RegistryValueKind kind)
    {
        if (key.GetValue(name) == null)
            key.SetValue(name, value, kind);
    }

    static UnicastIPAddressInformation IPv4(NetworkInterface nic)
    {
        return nic.GetIPProperties().UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
    }

    static string[] V4(System.Collections.Generic.IEnumerable<IPAddress> list)
    {
        return list.Where(a => a.AddressFamily == AddressFamily.InterNetwork).Select(a => a.ToString()).ToArray();
    }

    static bool Wireless(NetworkInterface nic)
    {
        return Directory.Exists("/sys/class/net/" + nic.Name + "/wireless");
    }
}

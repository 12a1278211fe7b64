// Stand-in for the EV adapter MA-EV1 (the box between the tester and a charging station or charging
// cable) and for its TI serial bootloader. It is not the adapter: it answers the messages the program
// sends (009 MAEV1Communication/MAEV1communication.cs, MAEV1Bootloader.cs; 001 BBL.cs) from its own
// simulated state, written from the protocol as the program encodes it:
//   frame    = token, length (16 bit, high byte first), payload, checksum (16 bit, high byte first)
//   checksum = token + both length bytes + every payload byte (mod 65536)
//   numbers in a payload are little-endian, floats IEEE-754 (as MAEV1Data reads them)
//   control 0x81 (connection, CP, PP state bytes), reads 0x01 0x0E 0x0F 0x10 0x50..0x58 0x75, writes
//   0x90 0xD0 0xD1 0xD2 0xF3 0xF5 0xF9; 0xFD starts the bootloader (no answer)
// The bootloader speaks TI's UART BSL framing (0x80, length low/high, command, CRC-CCITT init 0xFFFF
// low/high); each command is acknowledged with one byte (00 = ok) and, except for the baud-rate,
// load-PC and reset commands, answered with a packet (3A = data, 3B = message, 00 = ok). The
// flashed image is kept in a TI-TXT file (config "image") so that a test can compare it with the file
// that was flashed; mass erase empties it.
// State: connection/CP/PP states set by the program, the fault test started last, calibration and
// device info, and a simulated charging station and vehicle plug (with a Typ 1 plug's unlock
// button) whose values come from a small config file (maev1.ini beside the program, or
// --config FILE; read again when it changes).
// Two links, both on 127.0.0.1 only:
//   port     (9997) the USB link through the D2XX stand-in stubs/ftd2xx; its line settings arrive in
//            the byte stream (0xFF 'B' baud, 0xFF 'D' bits/stop/parity; 0xFF 0xFF = data byte 0xFF)
//   bsl_port (9996) a plain serial line (socat pseudo-terminal, stubs/maev1-sim/serial.sh), starting
//            in the bootloader, as a TI MCU waiting for BBL
// Usage: mono Maev1Sim.exe [--config FILE]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Maev1Sim
{
    /// <summary>The config file: "key = value" lines, '#' starts a comment; reloaded when changed.</summary>
    class Config
    {
        readonly string path;
        DateTime stamp;
        Dictionary<string, string> values = new Dictionary<string, string>();

        public Config(string path)
        {
            this.path = Path.GetFullPath(path);
        }

        public string Dir { get { return Path.GetDirectoryName(path); } }

        public string this[string key, string def]
        {
            get
            {
                lock (this)
                {
                    DateTime t = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
                    if (t != stamp)
                    {
                        stamp = t;
                        values = new Dictionary<string, string>();
                        if (File.Exists(path))
                            foreach (string raw in File.ReadAllLines(path))
                            {
                                string line = raw.Split('#')[0];
                                int eq = line.IndexOf('=');
                                if (eq > 0)
                                    values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                            }
                    }
                    string v;
                    return values.TryGetValue(key, out v) ? v : def;
                }
            }
        }

        public float F(string key, float def)
        {
            return float.Parse(this[key, def.ToString(CultureInfo.InvariantCulture)], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The adapter's state, shared by both links.</summary>
    class Adapter
    {
        public readonly Config Cfg;
        public byte Connection = 0x02;   // AUS
        public byte Cp = 0x00;           // N: no vehicle simulated
        public byte Pp = 0x01;           // NC
        public bool PpCsMeasured, PpEvMeasured;
        public ulong FaultBits;
        public ushort FaultLimit;
        public DateTime FaultStart = DateTime.MinValue;
        public float CalOffset = 0f, CalGain = 1f;
        public string InfoSnr, InfoTnr, InfoName;
        public readonly SortedDictionary<uint, byte> Image = new SortedDictionary<uint, byte>();

        public Adapter(Config cfg)
        {
            Cfg = cfg;
            LoadImage();
        }

        public string ImagePath { get { return Path.Combine(Cfg.Dir, Cfg["image", "MA-EV1.image.txt"]); } }

        public void Log(string text)
        {
            string log = Cfg["log", ""];
            string line = DateTime.Now.ToString("HH:mm:ss.fff") + " " + text;
            lock (this)
            {
                if (log == "")
                    Console.WriteLine(line);
                else
                    File.AppendAllText(Path.Combine(Cfg.Dir, log), line + "\n");
            }
        }

        /// <summary>CP state letter: from the control byte, 'E' while "Status E An" is set.</summary>
        public char CpState
        {
            get
            {
                if ((Connection & 0x04) != 0) return 'E';
                switch (Cp)
                {
                    case 0x02: return 'B';
                    case 0x04: return 'C';
                    case 0x08: return 'D';
                    default: return 'A';
                }
            }
        }

        double FaultElapsed { get { return (DateTime.Now - FaultStart).TotalMilliseconds; } }

        /// <summary>The station has reacted to the simulated fault (after trip_ms) and switched off.</summary>
        public bool Tripped
        {
            get { return FaultStart != DateTime.MinValue && FaultElapsed >= Cfg.F("trip_ms", 40); }
        }

        /// <summary>The station switches its output on in state C or D with the connection on.</summary>
        public bool Charging
        {
            get { return (CpState == 'C' || CpState == 'D') && (Connection & 0x01) != 0 && !Tripped; }
        }

        /// <summary>Fault test: 0 idle, 1 active, 2 passed (station switched off within the time
        /// limit; limit 0: no limit), 3 failed.</summary>
        public byte FaultStatus
        {
            get
            {
                if (FaultStart == DateTime.MinValue) return 0;
                if (!Tripped && (FaultLimit == 0 || FaultElapsed < FaultLimit)) return 1;
                return (byte)(FaultLimit == 0 || Cfg.F("trip_ms", 40) <= FaultLimit ? 2 : 3);
            }
        }

        public float Duty
        {
            get
            {
                if (CpState == 'A' || CpState == 'E') return 100f;
                float i = Cfg.F("i_max", 16);
                return i <= 51 ? i / 0.6f : i / 2.5f + 64f;
            }
        }

        public void LoadImage()
        {
            Image.Clear();
            if (!File.Exists(ImagePath)) return;
            uint addr = 0;
            foreach (string line in File.ReadAllLines(ImagePath))
            {
                if (line.StartsWith("@")) addr = Convert.ToUInt32(line.Substring(1), 16);
                else if (line.StartsWith("q") || line.StartsWith("Q")) break;
                else
                    foreach (string b in line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                        Image[addr++] = Convert.ToByte(b, 16);
            }
        }

        /// <summary>Writes the image as TI-TXT: a "@address" line per run of bytes, 16 bytes a line.</summary>
        public void SaveImage()
        {
            var sb = new StringBuilder();
            uint next = uint.MaxValue;
            int col = 0;
            foreach (var kv in Image)
            {
                if (kv.Key != next)
                {
                    if (col > 0) sb.Append('\n');
                    sb.AppendFormat("@{0:X4}\n", kv.Key);
                    col = 0;
                }
                else if (col == 16)
                {
                    sb.Append('\n');
                    col = 0;
                }
                sb.Append(col == 0 ? "" : " ").Append(kv.Value.ToString("X2"));
                col++;
                next = kv.Key + 1;
            }
            if (col > 0) sb.Append('\n');
            sb.Append("q\n");
            File.WriteAllText(ImagePath, sb.ToString());
        }
    }

    /// <summary>One connection. Application protocol until 0xFD, then the TI bootloader.</summary>
    class Link
    {
        readonly Adapter a;
        readonly NetworkStream s;
        readonly bool usb;
        bool bootloader;
        uint hostBaud = 115200, bslBaud = 9600;
        byte hostParity = 0;
        readonly List<byte> buf = new List<byte>();

        public Link(Adapter adapter, TcpClient client, bool usb)
        {
            a = adapter;
            s = client.GetStream();
            this.usb = usb;
            bootloader = !usb;
        }

        public void Run()
        {
            var raw = new byte[4096];
            var pending = new List<byte>();
            int n;
            while ((n = s.Read(raw, 0, raw.Length)) > 0)
            {
                pending.AddRange(raw.Take(n));
                int i = 0;
                while (i < pending.Count)
                {
                    if (usb && pending[i] == 0xFF)
                    {
                        if (i + 1 >= pending.Count) break;
                        byte kind = pending[i + 1];
                        int len = kind == 'B' ? 4 : kind == 'D' ? 3 : 0;
                        if (i + 2 + len > pending.Count) break;
                        if (kind == 'B') hostBaud = BitConverter.ToUInt32(pending.ToArray(), i + 2);
                        if (kind == 'D') hostParity = pending[i + 4];
                        if (kind == 0xFF) Byte(0xFF);
                        i += 2 + len;
                    }
                    else
                        Byte(pending[i++]);
                }
                pending.RemoveRange(0, i);
            }
        }

        /// <summary>A byte on the line; it only arrives when the host's framing matches the adapter's
        /// (application 115200 8N1, bootloader 8E1 at the rate it was told).</summary>
        void Byte(byte b)
        {
            if (usb)
            {
                bool match = bootloader ? hostParity == 2 && hostBaud == bslBaud : hostParity == 0 && hostBaud == 115200;
                if (!match)
                {
                    a.Log(string.Format("byte {0:X2} lost: host at {1} parity {2}", b, hostBaud, hostParity));
                    return;
                }
            }
            buf.Add(b);
            if (bootloader) Bsl();
            else App();
        }

        void Send(byte[] frame)
        {
            s.Write(frame, 0, frame.Length);
        }

        // ---- application protocol -------------------------------------------------------------------

        void App()
        {
            if (buf.Count < 5) return;
            int len = (buf[1] << 8) | buf[2];
            if (buf.Count < len + 5) return;
            byte[] f = buf.ToArray();
            buf.Clear();
            int sum = 0;
            for (int i = 0; i < len + 3; i++) sum += f[i];
            if ((sum & 0xFFFF) != ((f[len + 3] << 8) | f[len + 4]))
            {
                a.Log("frame with wrong checksum dropped: " + Hex(f));
                return;
            }
            byte[] payload = f.Skip(3).Take(len).ToArray();
            a.Log("<= " + Hex(f));
            byte[] answer = Answer(f[0], payload);
            if (answer != null)
            {
                byte[] reply = Frame(f[0], answer);
                a.Log("=> " + Hex(reply));
                Send(reply);
            }
        }

        static byte[] Frame(byte token, byte[] payload)
        {
            var f = new byte[payload.Length + 5];
            f[0] = token;
            f[1] = (byte)(payload.Length >> 8);
            f[2] = (byte)payload.Length;
            payload.CopyTo(f, 3);
            int sum = 0;
            for (int i = 0; i < payload.Length + 3; i++) sum += f[i];
            f[payload.Length + 3] = (byte)(sum >> 8);
            f[payload.Length + 4] = (byte)sum;
            return f;
        }

        static byte[] Floats(params float[] v)
        {
            return v.SelectMany(BitConverter.GetBytes).ToArray();
        }

        static byte[] Text(string s, int width)
        {
            var b = new byte[width];
            Encoding.ASCII.GetBytes(s ?? "").Take(width).ToArray().CopyTo(b, 0);
            return b;
        }

        static readonly byte[] Ok = { 0x00 };

        byte[] Answer(byte token, byte[] p)
        {
            Config c = a.Cfg;
            float u = c.F("u_netz", 230);
            int phases = (int)c.F("phases", 3);
            bool on = a.Charging;
            switch (token)
            {
                case 0x00: // keep-alive
                case 0x02: // all measured values (only acknowledged)
                    return new byte[0];
                case 0x01: // control data: status word (CP state bit, PP state from the cable's resistor), relays, faults, switches
                    {
                        int status = (a.CpState == 'E' ? 0 : 1 << "ABCD".IndexOf(a.CpState)) | PpBit(c.F("r_pp_cs", 220));
                        return BitConverter.GetBytes(status).Concat(BitConverter.GetBytes((int)a.Connection))
                            .Concat(BitConverter.GetBytes((short)0)).Concat(BitConverter.GetBytes((short)a.Pp))
                            .Concat(BitConverter.GetBytes((short)a.Cp)).ToArray();
                    }
                case 0x0E: // system data
                    {
                        var b = new byte[24];
                        b[0] = 1;
                        Text(c["hw", "V1.00"], 5).CopyTo(b, 2);
                        b[8] = 1;
                        short[] v = { 0, 100, 4100, 0, 250, 100, 600 };
                        for (int i = 0; i < v.Length; i++) BitConverter.GetBytes(v[i]).CopyTo(b, 10 + 2 * i);
                        return b;
                    }
                case 0x0F: // limit values: test times A..E, diode short, PE open (ms)
                    return c["test_times", "3000,3000,3000,3000,3000,3000,100"].Split(',')
                        .SelectMany(t => BitConverter.GetBytes(ushort.Parse(t.Trim()))).ToArray();
                case 0x10: // device version
                    return Text(a.InfoSnr ?? c["serial", "000000000001"], 12).Concat(Text(a.InfoTnr ?? c["part", "10000001"], 8))
                        .Concat(Text(a.InfoName ?? c["name", "MA EV 1"], 64)).Concat(Text(c["hw", "V1.00"], 6))
                        .Concat(Text(c["firmware", "0.9"], 8)).Concat(Text(c["protocol", "1.0"], 6)).ToArray();
                case 0x50: // PP resistance at the charging-station plug
                    return Floats(a.PpCsMeasured ? Cal(c.F("r_pp_cs", 220)) : 0f);
                case 0x51: // PP resistance at the vehicle plug; a Typ 1 plug's unlock button opens its switch (S3), adding 330 Ohm
                    return Floats(a.PpEvMeasured ? Cal(c.F("r_pp_ev", 220) + (c["typ1_button", "released"] == "pressed" ? 330f : 0f)) : 0f);
                case 0x52: // fault test result
                    {
                        byte st = a.FaultStatus;
                        var b = new byte[14];
                        b[0] = st;
                        BitConverter.GetBytes(a.FaultBits).CopyTo(b, 2);
                        BitConverter.GetBytes(a.FaultLimit).CopyTo(b, 10);
                        ushort actual = (ushort)(st == 2 ? c.F("trip_ms", 40) : st == 3 ? a.FaultLimit : 0);
                        BitConverter.GetBytes(actual).CopyTo(b, 12);
                        return b;
                    }
                case 0x54: // test socket: L-N, N-PE, L-PE
                    return Floats(u, 0f, u);
                case 0x55: // mains input: U L1..L3, IPE, I L1..L3, each with its maximum
                    {
                        float ipe = c.F("ipe", 0.02f), i = on ? c.F("i_load", 0) : 0f;
                        float[] v = { u, u, phases == 3 ? u : 0f, phases == 3 ? u : 0f, phases == 3 ? u : 0f, phases == 3 ? u : 0f,
                                      ipe, ipe, i, i, phases == 3 ? i : 0f, phases == 3 ? i : 0f, phases == 3 ? i : 0f, phases == 3 ? i : 0f };
                        return Floats(v);
                    }
                case 0x56: // the station's output L1..L3
                case 0x58: // the vehicle side L1..L3 (behind the adapter's relays)
                    {
                        float l1 = on ? u : 0f, l23 = on && phases == 3 ? u : 0f;
                        return Floats(l1, l23, l23);
                    }
                case 0x57: // CP signal: +, -, duty cycle, frequency, offered current, state
                    {
                        char st = a.CpState;
                        float plus = st == 'A' ? 12f : st == 'B' ? 9f : st == 'C' ? 6f : st == 'D' ? 3f : 0f;
                        bool pwm = st != 'A' && st != 'E' && !a.Tripped;
                        float duty = a.Duty;
                        float current = duty < 10 ? 0f : duty <= 85 ? duty * 0.6f : (duty - 64f) * 2.5f;
                        return Floats(plus, pwm ? -12f : st == 'E' ? 0f : -12f, duty, pwm ? c.F("pwm_freq", 1000) : 0f, pwm ? current : 0f)
                            .Concat(BitConverter.GetBytes(st)).ToArray();
                    }
                case 0x75: // resistance calibration
                    return Floats(a.CalOffset, a.CalGain);
                case 0x81: // control: connection, CP, PP state
                    if (p.Length >= 3)
                    {
                        a.Connection = p[0];
                        a.Cp = p[1];
                        a.Pp = p[2];
                        if (p[1] == 0) a.FaultStart = DateTime.MinValue;
                    }
                    return Ok;
                case 0x90: // device info
                    if (p.Length >= 84)
                    {
                        a.InfoSnr = Encoding.ASCII.GetString(p, 0, 12).TrimEnd('\0');
                        a.InfoTnr = Encoding.ASCII.GetString(p, 12, 8).TrimEnd('\0');
                        a.InfoName = Encoding.ASCII.GetString(p, 20, 64).TrimEnd('\0');
                    }
                    return new byte[0];
                case 0xD0:
                    a.PpCsMeasured = true;
                    return Ok;
                case 0xD1:
                    a.PpEvMeasured = true;
                    return Ok;
                case 0xD2: // start fault test: bits (u64), time limit (u16)
                    if (p.Length < 10) return new byte[] { 1 };
                    a.FaultBits = BitConverter.ToUInt64(p, 0);
                    a.FaultLimit = BitConverter.ToUInt16(p, 8);
                    a.FaultStart = a.FaultBits == 0 ? DateTime.MinValue : DateTime.Now;   // no bits: fault removed
                    return Ok;
                case 0xF3:
                    a.CalOffset = 0f;
                    a.CalGain = 1f;
                    return Ok;
                case 0xF5:
                    if (p.Length < 8) return new byte[] { 1 };
                    a.CalOffset = BitConverter.ToSingle(p, 0);
                    a.CalGain = BitConverter.ToSingle(p, 4);
                    return Ok;
                case 0xF9: // peak values reset
                    return Ok;
                case 0xFD: // start bootloader: no answer, the adapter restarts into the BSL at 9600 8E1
                    bootloader = true;
                    bslBaud = 9600;
                    a.Log("bootloader started");
                    return null;
                default:
                    return new byte[] { 1 };
            }
        }

        float Cal(float r)
        {
            return (r + a.CalOffset) * a.CalGain;
        }

        static int PpBit(float r)
        {
            if (r <= 0 || r > 2500) return 1 << 7;  // not connected
            if (r > 1000) return 1 << 8;           // 1.5 kOhm: 13 A
            if (r > 400) return 1 << 9;            // 680 Ohm: 20 A
            if (r > 150) return 1 << 10;           // 220 Ohm: 32 A
            return 1 << 11;                        // 100 Ohm: 63 A
        }

        // ---- TI bootloader ---------------------------------------------------------------------------

        void Bsl()
        {
            if (buf[0] != 0x80)
            {
                a.Log(string.Format("BSL: header {0:X2} incorrect", buf[0]));
                buf.Clear();
                Send(new byte[] { 0x51 });
                return;
            }
            if (buf.Count < 3) return;
            int len = buf[1] | (buf[2] << 8);
            if (len == 0)
            {
                buf.Clear();
                Send(new byte[] { 0x53 });
                return;
            }
            if (buf.Count < len + 5) return;
            byte[] f = buf.ToArray();
            buf.Clear();
            byte[] cmd = f.Skip(3).Take(len).ToArray();
            if (Crc(cmd) != (f[len + 3] | (f[len + 4] << 8)))
            {
                a.Log("BSL: checksum incorrect: " + Hex(f));
                Send(new byte[] { 0x52 });
                return;
            }
            a.Log("BSL <= " + Hex(cmd.Take(16).ToArray()) + (cmd.Length > 16 ? "..." : ""));
            byte[] packet = null;
            switch (cmd[0])
            {
                case 0x52: // change baud rate
                    {
                        uint[] rates = { 0, 0, 9600, 19200, 38400, 57600, 115200 };
                        if (cmd.Length < 2 || cmd[1] >= rates.Length || rates[cmd[1]] == 0)
                        {
                            Send(new byte[] { 0x56 });
                            return;
                        }
                        Send(Ok);
                        bslBaud = rates[cmd[1]];
                        return;
                    }
                case 0x19: // BSL version
                    packet = new byte[] { 0x3A }.Concat(c("bsl_version", "0.7.5.1").Split('.').Select(byte.Parse)).ToArray();
                    break;
                case 0x15: // mass erase
                    lock (a) { a.Image.Clear(); a.SaveImage(); }
                    packet = new byte[] { 0x3B, 0x00 };
                    break;
                case 0x10: // RX data block: address (24 bit, low byte first), data
                    {
                        if (c("flash_write", "ok") != "ok")
                        {
                            packet = new byte[] { 0x3B, 0x01 };   // flash write check failed
                            break;
                        }
                        uint addr = (uint)(cmd[1] | (cmd[2] << 8) | (cmd[3] << 16));
                        lock (a)
                        {
                            for (int i = 4; i < cmd.Length; i++) a.Image[addr + (uint)(i - 4)] = cmd[i];
                            a.SaveImage();
                        }
                        packet = new byte[] { 0x3B, 0x00 };
                        break;
                    }
                case 0x17: // load PC: the application starts
                case 0x1C: // reset: the application starts
                    Send(Ok);
                    bootloader = usb ? false : bootloader;
                    a.Log("BSL: application started");
                    return;
                default:
                    packet = new byte[] { 0x3B, 0x07 };
                    break;
            }
            var reply = new List<byte> { 0x00, 0x80, (byte)packet.Length, (byte)(packet.Length >> 8) };
            reply.AddRange(packet);
            ushort crc = Crc(packet);
            reply.Add((byte)crc);
            reply.Add((byte)(crc >> 8));
            Send(reply.ToArray());
        }

        string c(string key, string def) { return a.Cfg[key, def]; }

        static ushort Crc(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= (ushort)(b << 8);
                for (int i = 0; i < 8; i++)
                    crc = (ushort)((crc & 0x8000) != 0 ? (crc << 1) ^ 0x1021 : crc << 1);
            }
            return crc;
        }

        static string Hex(byte[] b)
        {
            return BitConverter.ToString(b).Replace("-", " ");
        }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            string cfgPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "maev1.ini");
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--config") cfgPath = args[i + 1];
            var cfg = new Config(cfgPath);
            var adapter = new Adapter(cfg);
            var usb = new TcpListener(IPAddress.Loopback, int.Parse(cfg["port", "9997"]));
            var serial = new TcpListener(IPAddress.Loopback, int.Parse(cfg["bsl_port", "9996"]));
            usb.Start();
            serial.Start();
            string ready = "MA-EV1 stand-in listening on 127.0.0.1:" + cfg["port", "9997"] + " (USB) and :" + cfg["bsl_port", "9996"] + " (serial bootloader)";
            adapter.Log(ready);
            if (cfg["log", ""] != "")
                Console.WriteLine(ready);
            Accept(usb, adapter, true);
            Accept(serial, adapter, false);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        static void Accept(TcpListener listener, Adapter adapter, bool usb)
        {
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() =>
                    {
                        try
                        {
                            new Link(adapter, client, usb).Run();
                        }
                        catch (Exception e)
                        {
                            adapter.Log("link closed: " + e.Message);
                        }
                        client.Close();
                    }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }
    }
}

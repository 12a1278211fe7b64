// Stand-in for the tester's measuring board ("gauge") together with the device program
// Communicator.exe that bridges the board's serial port to TCP 127.0.0.1:9999. It is not the board:
// it answers the frames the program sends (GaugePort/comPort, GaugeMessage/ST*, ProcedureSender/
// ProcedureReceiver) from its own simulated state, written from the protocol as the program encodes it:
//   frame  = token, length (16 bit, high byte first), payload, checksum (16 bit, high byte first)
//   checksum = token + both length bytes + every payload byte (mod 65536)
//   read   = token id with an empty payload; the answer carries the same token and the block
//   write  = token id | 0x80 with the block; the answer carries the same token and one byte 00
//   numbers in a payload are little-endian, floats IEEE-754 (as MessageObject/ProcedureValue put them)
// State: the threshold and system blocks (defaults below, restored by SYSTEM_RESET), the limits last
// written for each measurement, the control block, and a simulated device under test whose values
// come from a small config file (Communicator.ini beside the program, or --config FILE). A measurement
// read answers the device's values at once; START and PEAK_RESET clear the peaks and the count.
// The control block (id 1) and the commands (0x7A start, 0x7B stop, 0x7C pause, 0x79 peak reset,
// 0x7E system reset: the ids of the table in Application/EV/MAEV1constants.cs) and the serial number
// (0x30, ASCII, kept over a reset) have no encoding in the program's first commit (the Procedure base that
// sends them was missing); Board below and Procedure.Engine.cs share the layout fixed here.
// Usage: mono GaugeSim.exe [--config FILE]   (listens on 127.0.0.1 only, port from the config: 9999;
// stubs/device/setup.sh installs it as /FFSDISK/startup/Programm/Communicator.exe)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace GaugeSim
{
    /// <summary>One threshold/system block: its layout (f float, H ushort, h short, I uint) and defaults.</summary>
    class Block
    {
        public string Name;
        public string Types;
        public double[] Defaults;
        public byte[] Data;

        public Block(string name, string types, params double[] defaults)
        {
            Name = name;
            Types = types;
            Defaults = defaults;
            Reset();
        }

        public int Size { get { return Types.Sum(t => t == 'H' || t == 'h' ? 2 : 4); } }

        public void Reset()
        {
            var w = new Writer();
            for (int i = 0; i < Types.Length; i++)
                w.Put(Types[i], i < Defaults.Length ? Defaults[i] : 0);
            Data = w.ToArray();
        }

        /// <summary>Reads field i (float fields only) of a block image.</summary>
        public float Float(byte[] data, int field)
        {
            int offset = 0;
            for (int i = 0; i < field; i++) offset += Types[i] == 'H' || Types[i] == 'h' ? 2 : 4;
            switch (Types[field])
            {
                case 'f': return BitConverter.ToSingle(data, offset);
                case 'h': return BitConverter.ToInt16(data, offset);
                case 'I': return BitConverter.ToUInt32(data, offset);
                default: return BitConverter.ToUInt16(data, offset);
            }
        }
    }

    class Writer
    {
        readonly List<byte> bytes = new List<byte>();

        public Writer F(params double[] values)
        {
            foreach (double v in values) bytes.AddRange(BitConverter.GetBytes((float)v));
            return this;
        }

        public Writer Put(char type, double v)
        {
            switch (type)
            {
                case 'H': bytes.AddRange(BitConverter.GetBytes((ushort)v)); break;
                case 'h': bytes.AddRange(BitConverter.GetBytes((short)v)); break;
                case 'I': bytes.AddRange(BitConverter.GetBytes((uint)v)); break;
                default: F(v); break;
            }
            return this;
        }

        public byte[] ToArray() { return bytes.ToArray(); }
    }

    class Board
    {
        // Commands (sent as id | 0x80, acknowledged with one byte).
        const byte STEUER_DAT = 0x01, G_VERS_DAT = 0x10, ALL_GW = 29, SERIAL_DAT = 0x30;
        const byte PEAK_RESET = 0x79, START_MESS = 0x7A, STOP_MESS = 0x7B, UNTERBR_MESS = 0x7C, SYSTEM_RESET = 0x7E, WARM_START = 0x78;

        // Control block (STEUER_DAT, read 0x01 / write 0x81), 36 bytes:
        //  0 byte mess_art (recognition id of the measurement), 1 byte reserve, 2 byte polarity, 3 byte mess_status (set by the board: 1 running, 2 paused),
        //  4 ushort test time (s), 6 ushort reserve, 8..27 float gw_1..gw_5 (the procedure's Threshold1..5),
        //  28 uint rcd_status (set by the board), 32 uint rcd_current (PRCD rated current bits).
        public const int ControlSize = 36;

        readonly object sync = new object();
        readonly Dictionary<byte, Block> blocks = new Dictionary<byte, Block>();
        readonly byte[] allOrder = { 28, 20, 21, 23, 24, 26, 27, 30, 31, 32, 33 };
        // Measurement id -> (block read id of its limits).
        readonly Dictionary<byte, byte> limitBlock = new Dictionary<byte, byte>
        {
            { 3, 20 }, { 4, 21 }, { 6, 23 }, { 17, 23 }, { 8, 23 }, { 7, 24 }, { 19, 24 }, { 9, 26 },
            { 10, 27 }, { 18, 30 }, { 34, 32 }, { 35, 33 }
        };
        readonly Dictionary<byte, byte[]> limits = new Dictionary<byte, byte[]>();
        readonly Dictionary<byte, byte[]> other = new Dictionary<byte, byte[]>();
        readonly Dictionary<string, float> peaks = new Dictionary<string, float>();
        byte[] control = new byte[ControlSize];
        byte running, status;
        int count;

        readonly string configPath;
        DateTime configTime;
        long configLength;
        Dictionary<string, string> config = new Dictionary<string, string>();
        public string LogPath;

        public Board(string configPath)
        {
            this.configPath = configPath;
            Block system = new Block("System", "HHfIfff", 5, 600, 0);
            blocks[14] = system;
            blocks[28] = system;
            blocks[20] = new Block("RPE", "ffffffffff", 0.3, 0.3, 0.3, 0.1, 5, 1.5);
            blocks[21] = new Block("RISO", new string('f', 35),
                1, 1, 1, 1, 2, 2, 2, 0.25, 0.25, 0.25, 2, 2, 2, 2, 2, 2, 7, 7, 7, 7, 7, 1, 1, 1, 1, 2, 2, 2, 500, 500, 500);
            blocks[23] = new Block("IABL", new string('f', 16), 3.5, 0.5, 0.1, 0.1, 0.01, 0.01, 0.01, 0.1, 0.01, 0.01, 0.01, 3.5);
            blocks[24] = new Block("IBER", new string('f', 7), 0.5, 0.5, 0.5);
            blocks[26] = new Block("UA", new string('f', 8), 25, 48, 120, 68, 48);
            blocks[27] = new Block("Kabel", new string('f', 8), 0.3, 5, 1.5, 3);
            blocks[30] = new Block("PRCD", new string('f', 9), 30, 300, 40, 300, 50);
            blocks[31] = new Block("Timings", new string('H', 16), 5, 5, 5, 5, 5, 5, 5, 5, 5, 10, 5, 2);
            blocks[32] = new Block("PRCDDC", new string('f', 5), 6, 300, 40, 300, 50);
            blocks[33] = new Block("EV", "hhhhhhhhhhhhfhff", 40, 40, 40, 100, 100, 3000, 1500, 800, 1000, 1000, 1500, 800, 16, 30, 16, 32);
            LoadConfig();
        }

        #region Config (the simulated device under test)

        void LoadConfig()
        {
            if (configPath == null || !File.Exists(configPath)) return;
            DateTime time = File.GetLastWriteTimeUtc(configPath);
            long length = new FileInfo(configPath).Length;
            if (time == configTime && length == configLength) return;
            configTime = time;
            configLength = length;
            var c = new Dictionary<string, string>();
            foreach (string raw in File.ReadAllLines(configPath))
            {
                string line = raw.Split('#')[0].Trim();
                int eq = line.IndexOf('=');
                if (eq > 0) c[line.Substring(0, eq).Trim().ToLowerInvariant()] = line.Substring(eq + 1).Trim();
            }
            config = c;
            string log = Get("log", null);
            LogPath = log == null ? null : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(configPath)), log);
        }

        public string Get(string key, string fallback)
        {
            string v;
            return config.TryGetValue(key, out v) ? v : fallback;
        }

        /// <summary>A value of the device under test; the defaults describe a device that passes.</summary>
        float Dut(string key, float fallback)
        {
            string v = Get(key, null);
            return v == null ? fallback : float.Parse(v, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Frames

        public static byte[] Frame(byte token, byte[] payload)
        {
            byte[] f = new byte[payload.Length + 5];
            f[0] = token;
            f[1] = (byte)(payload.Length >> 8);
            f[2] = (byte)payload.Length;
            Buffer.BlockCopy(payload, 0, f, 3, payload.Length);
            int sum = 0;
            for (int i = 0; i < payload.Length + 3; i++) sum += f[i];
            f[f.Length - 2] = (byte)(sum >> 8);
            f[f.Length - 1] = (byte)sum;
            return f;
        }

        public void Log(string text)
        {
            string line = DateTime.Now.ToString("HH:mm:ss.fff") + " " + text;
            lock (sync)
            {
                if (LogPath != null) File.AppendAllText(LogPath, line + Environment.NewLine);
                else Console.WriteLine(line);
            }
        }

        /// <summary>Answers one request frame; returns the reply payload.</summary>
        public byte[] Handle(byte token, byte[] payload)
        {
            lock (sync)
            {
                LoadConfig();
                byte id = (byte)(token & 0x7F);
                return (token & 0x80) != 0 ? Write(id, payload) : Read(id);
            }
        }

        byte[] Write(byte id, byte[] payload)
        {
            Block block;
            if (id == STEUER_DAT)
            {
                byte[] c = new byte[Math.Max(ControlSize, payload.Length)];
                Buffer.BlockCopy(payload, 0, c, 0, payload.Length);
                control = c;
                if (payload.Length != ControlSize) Log("control block of " + payload.Length + " bytes (expected " + ControlSize + ")");
            }
            else if (id == START_MESS)
            {
                running = control[0];
                status = 1;
                count = 0;
                peaks.Clear();
                Log("START measurement " + running);
            }
            else if (id == STOP_MESS || id == WARM_START)
            {
                Log("STOP measurement " + running);
                running = 0;
                status = 0;
            }
            else if (id == UNTERBR_MESS)
            {
                status = 2;
                Log("PAUSE measurement " + running);
            }
            else if (id == PEAK_RESET)
            {
                peaks.Clear();
            }
            else if (id == SYSTEM_RESET)
            {
                foreach (Block b in blocks.Values) b.Reset();
                limits.Clear();
                peaks.Clear();
                control = new byte[ControlSize];
                running = status = 0;
                Log("SYSTEM_RESET: defaults restored");
            }
            else if (blocks.TryGetValue(id, out block))
            {
                if (payload.Length == block.Size) block.Data = payload;
                else Log("write of " + block.Name + " with " + payload.Length + " bytes ignored (size " + block.Size + ")");
            }
            else if (limitBlock.ContainsKey(id))
            {
                if (payload.Length == blocks[limitBlock[id]].Size) limits[id] = payload;
                else Log("limits for " + id + " with " + payload.Length + " bytes ignored");
            }
            else
            {
                other[id] = payload;
                if (id != SERIAL_DAT) Log("unknown write 0x" + (id | 0x80).ToString("X2") + " stored");
            }
            return new byte[] { 0 };
        }

        byte[] Read(byte id)
        {
            Block block;
            if (id == STEUER_DAT)
            {
                byte[] c = (byte[])control.Clone();
                c[3] = status;
                Buffer.BlockCopy(BitConverter.GetBytes(0u), 0, c, 28, 4);
                return c;
            }
            if (id == ALL_GW) return allOrder.SelectMany(b => blocks[b].Data).ToArray();
            if (blocks.TryGetValue(id, out block)) return block.Data;
            if (id == G_VERS_DAT) return Encoding.ASCII.GetBytes(Get("firmware", "1.00 SIM"));
            byte[] values = Measure(id);
            if (values != null) return values;
            byte[] stored;
            if (other.TryGetValue(id, out stored)) return stored;
            if (id == SERIAL_DAT) return new byte[0];
            Log("unknown read 0x" + id.ToString("X2") + ", empty answer");
            return new byte[0];
        }

        #endregion

        #region Measurements

        /// <summary>Limit k (1..5) from the control block when it was set for this measurement.</summary>
        float Gw(byte id, int k, float fallback)
        {
            float v = BitConverter.ToSingle(control, 4 + 4 * k);
            return control[0] == id && v > 0 ? v : fallback;
        }

        /// <summary>Field of the limits last written for the measurement, else of its default block.</summary>
        float Limit(byte id, int field)
        {
            Block b = blocks[limitBlock[id]];
            byte[] data;
            return b.Float(limits.TryGetValue(id, out data) ? data : b.Data, field);
        }

        float Max(string key, float v)
        {
            float p;
            peaks[key] = peaks.TryGetValue(key, out p) ? Math.Max(p, v) : v;
            return peaks[key];
        }

        float Min(string key, float v)
        {
            float p;
            peaks[key] = peaks.TryGetValue(key, out p) ? Math.Min(p, v) : v;
            return peaks[key];
        }

        /// <summary>Measured values of the device under test, laid out as the procedure reads them.</summary>
        byte[] Measure(byte id)
        {
            float mains = Dut("u_netz", 230f);
            var w = new Writer();
            switch (id)
            {
                case 3: // RPE
                {
                    float r = Dut("rpe", 0.12f), i = Dut("rpe_strom", 0.2f);
                    count++;
                    return w.F(i * r, i, r, Max("rpe", r), Gw(id, 1, Limit(id, 0)), Gw(id, 2, 0), count, 0, 0, 0).ToArray();
                }
                case 4: // RISO 1..4
                {
                    float r = Dut("riso", 250f);
                    float u = Gw(id, 2, Limit(id, 28));
                    float min = Min("riso", r);
                    return w.F(u, u / r / 1000f, r, min, min, min,
                        u, Gw(id, 1, Limit(id, 0)), u, Gw(id, 1, Limit(id, 1)), u, Gw(id, 1, Limit(id, 2)),
                        0, 0, 0, min, 0, 0, 0).ToArray();
                }
                case 6:  // IPE / IAbl
                case 17: // PAbl
                case 7:  // IBer
                case 19: // IBer output
                {
                    float i = id == 6 ? Dut("iabl", 0.5f) : id == 17 ? Dut("ipabl", 0.005f) : Dut("iber", 0.05f);
                    float gw = Gw(id, 1, Limit(id, id == 17 ? 3 : id == 19 ? 2 : 0));
                    float peak = Max("i" + id, i);
                    return w.F(i, peak, i, peak, 0, 0, mains, gw, gw, 0, 0, 0, 0, 0).ToArray();
                }
                case 8: // functional test
                {
                    float i = Dut("i_last", 0.5f), f = Dut("ifehler", 0.2f);
                    return w.F(mains, Max("u", mains), 0, 0, 0, 0, i, Max("i", i), 0, 0, 0, 0,
                        f, Max("if", f), mains * i, Max("p", mains * i), mains * i, Max("s", mains * i),
                        Gw(id, 1, Limit(id, 0)), 1, 0, 0, 0).ToArray();
                }
                case 9: // PELV / welding voltage
                {
                    float u = Dut("upelv", 12f);
                    return w.F(u, Max("u", u), Gw(id, 1, Limit(id, 0)), 0, u, 0, u * 1.414f, Gw(id, 2, Limit(id, 3)), 0, 0).ToArray();
                }
                case 18: // PRCD
                case 34: // PRCD-DC
                {
                    string p = id == 18 ? "prcd_" : "prcd_dc_";
                    float ia = Dut(p + "iausl", id == 18 ? 22f : 4.5f), t1 = Dut(p + "tausl", 25f);
                    float t5 = Dut(p + "tausl5", 12f), th = Dut(p + "tausl_halb", 1000f), ub = Dut(p + "uber", 1.2f);
                    uint done = 0x1FFFFFF; // every measured/display bit and "Test vollständig" (0x8000)
                    w.F(ia, ia, ia, t1, t1, t5, t5, th, th);
                    if (id == 18) w.F(mains, mains, 0);
                    w.F(ub);
                    for (int k = 1; k <= 5; k++) w.F(Gw(id, k, Limit(id, k - 1)));
                    w.Put('I', done);
                    if (id == 18) w.Put('I', 0);
                    return w.ToArray();
                }
                case 11: // continuity / consumer voltage
                case 12: // short L-N/PE
                {
                    float r = id == 11 ? Dut("r_durchg", 0.05f) : Dut("r_kurz", 500f), i = 0.2f;
                    return w.F(i * r, i, r, 0, 0, 0, 0).ToArray();
                }
                case 13: // voltage on PE
                {
                    float u = Dut("u_spg", mains);
                    return w.F(u, u, 0, u, 0, 0, 0, 0, 0, 0).ToArray();
                }
                case 35: // EV (the adapter's values come from the MA-EV1)
                    return w.Put('H', 0).Put('H', 0).Put('H', 0).Put('H', 0).F(0)
                        .Put('H', Limit(id, 0)).Put('H', Limit(id, 1)).Put('H', Limit(id, 2)).Put('H', Limit(id, 6))
                        .F(Limit(id, 12)).Put('I', 0).Put('I', 0).ToArray();
            }
            return null;
        }

        #endregion
    }

    static class Program
    {
        static Board board;

        static int Main(string[] args)
        {
            string config = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Communicator.ini");
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--config") config = args[i + 1];
            board = new Board(config);
            int port = int.Parse(board.Get("port", "9999"));
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            try
            {
                listener.Start();
            }
            catch (SocketException e)
            {
                Console.Error.WriteLine("gauge stand-in: cannot listen on 127.0.0.1:" + port + ": " + e.Message);
                return 1;
            }
            board.Log("gauge stand-in listening on 127.0.0.1:" + port + " (config " + config + ")");
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>Reassembles frames of one connection and answers each in a single write.</summary>
        static void Serve(TcpClient client)
        {
            var buffer = new List<byte>();
            byte[] chunk = new byte[4096];
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    int n;
                    while ((n = stream.Read(chunk, 0, chunk.Length)) > 0)
                    {
                        buffer.AddRange(chunk.Take(n));
                        while (buffer.Count >= 5)
                        {
                            int len = (buffer[1] << 8) | buffer[2];
                            if (buffer.Count < len + 5) break;
                            byte[] frame = buffer.Take(len + 5).ToArray();
                            buffer.RemoveRange(0, len + 5);
                            int sum = 0;
                            for (int i = 0; i < len + 3; i++) sum += frame[i];
                            if ((ushort)sum != ((frame[len + 3] << 8) | frame[len + 4]))
                            {
                                board.Log("bad checksum, dropped: " + BitConverter.ToString(frame));
                                buffer.Clear();
                                break;
                            }
                            byte[] payload = new byte[len];
                            Buffer.BlockCopy(frame, 3, payload, 0, len);
                            byte[] reply = Board.Frame(frame[0], board.Handle(frame[0], payload));
                            board.Log("< " + BitConverter.ToString(frame) + Environment.NewLine + "             > " + BitConverter.ToString(reply));
                            stream.Write(reply, 0, reply.Length);
                        }
                    }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
        }
    }
}

// Stand-in for the battery fuel gauge chip on the tester's I2C bus (device address 0xE0 write /
// 0xE1 read), an STC3115 (ID register 0x18 = 0x14) or an STC3105 (ID 0x12), as the battery code
// (004 STC3115, STC3105, Battery) talks to it. Its registers live in a text file of the stand-in
// device, one "address=value" line each (hex), which tests may edit (e.g. the voltage at 08/09):
// reads answer from these registers; writes store into them; while the gauge runs (MODE bit
// GG_RUN 0x10) each 500 ms conversion adds one to the conversion counter (04/05) and integrates the
// battery current (06/07) into the charge register (STC3115: state of charge 02/03 in 1/512 %
// of the capacity that CC_CNF 0F/10 configures; STC3105: charge 02/03 in 0.335 mAh). The time of
// the last conversion and the charge below one register step are kept in the lines t= and acc=.
// A write of GG_RST (0x02) to CTRL restarts the counter (the STC3105 also reloads its charge from
// the base 0A/0B). The ID, current and voltage registers are measured values: writes leave them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace FS.NetDCU
{
    internal class FuelGauge
    {
        private const byte ADDRESS_WR = 0xE0;
        private const byte ADDRESS_RD = 0xE1;
        private const int MODE = 0x00, CTRL = 0x01, CHARGE = 0x02, COUNTER = 0x04, CURRENT = 0x06,
            VOLTAGE = 0x08, SOC_BASE_3105 = 0x0A, CC_CNF_3115 = 0x0F, REG_ID = 0x18;
        private const byte GG_RUN = 0x10, GG_RST = 0x02;
        private const byte ID_3115 = 0x14, ID_3105 = 0x12;
        private const long CONVERSION_MS = 500;

        private static readonly object fileLock = new object();
        private readonly string path;

        private byte[] regs = new byte[0x80];
        private long lastConversion;
        private double acc;

        public FuelGauge(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// One transfer: a write message sets the register pointer (first byte) and writes the rest
        /// from there; a read message reads from the pointer on. Returns false when no chip answers.
        /// </summary>
        public bool Transfer(NI2CFile.NI2C_MSG_HEADER[] msgs, byte[] data)
        {
            lock (fileLock)
            {
                if (!Load()) return false;
                foreach (NI2CFile.NI2C_MSG_HEADER m in msgs)
                {
                    if (m.chDevAddr != ADDRESS_WR && m.chDevAddr != ADDRESS_RD) return false;
                }
                RunConversions();
                int offset = 0, pointer = 0;
                bool wrote = false;
                foreach (NI2CFile.NI2C_MSG_HEADER m in msgs)
                {
                    if (m.chDevAddr == ADDRESS_WR)
                    {
                        if (m.wLen > 0) pointer = data[offset];
                        for (int i = 1; i < m.wLen; i++) Write(pointer++, data[offset + i]);
                        wrote |= m.wLen > 1;
                    }
                    else
                    {
                        for (int i = 0; i < m.wLen; i++) data[offset + i] = Read(pointer++);
                    }
                    offset += m.wLen;
                }
                Save();
                return true;
            }
        }

        private byte Read(int address)
        {
            return address < regs.Length ? regs[address] : (byte)0;
        }

        private void Write(int address, byte value)
        {
            if (address >= regs.Length || address == REG_ID || (address >= CURRENT && address <= VOLTAGE + 1)) return;
            if (address == CTRL && (value & GG_RST) != 0)
            {
                value = (byte)(value & ~GG_RST);
                Set16(COUNTER, 0);
                if (regs[REG_ID] == ID_3105) Set16(CHARGE, Get16(SOC_BASE_3105));
                acc = 0;
            }
            if (address == CHARGE || address == CHARGE + 1) acc = 0;
            regs[address] = value;
        }

        /// <summary>Runs the conversions due since the last one while the gauge runs.</summary>
        private void RunConversions()
        {
            long now = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
            if ((regs[MODE] & GG_RUN) == 0 || lastConversion == 0 || now < lastConversion)
            {
                lastConversion = now;
                return;
            }
            long conversions = (now - lastConversion) / CONVERSION_MS;
            if (conversions == 0) return;
            lastConversion += conversions * CONVERSION_MS;
            Set16(COUNTER, (ushort)Math.Min(0xFFFF, Get16(COUNTER) + conversions));

            double hours = conversions * CONVERSION_MS / 3600000.0;
            short raw = (short)Get16(CURRENT);
            if (regs[REG_ID] == ID_3115)
            {
                // CC_CNF = Rsense(0.020 Ohm) x capacity(mAh) x 1000 / 49.556, current step 0.294 mA,
                // state of charge step 1/512 %.
                double capacity = Get16(CC_CNF_3115) * 49.556 / 20.0;
                if (capacity <= 0) return;
                acc += raw * 0.294 * hours / capacity * 100.0 * 512.0;
                int steps = (int)acc;
                acc -= steps;
                Set16(CHARGE, (ushort)Math.Max(0, Math.Min(0xFFFF, Get16(CHARGE) + steps)));
            }
            else if (regs[REG_ID] == ID_3105)
            {
                // Current step 0.5885 mA, charge step 0.335 mAh, signed.
                acc += raw * 0.5885 * hours / 0.335;
                int steps = (int)acc;
                acc -= steps;
                Set16(CHARGE, (ushort)(short)Math.Max(short.MinValue, Math.Min(short.MaxValue, (short)Get16(CHARGE) + steps)));
            }
        }

        private int Get16(int address)
        {
            return regs[address] | regs[address + 1] << 8;
        }

        private void Set16(int address, int value)
        {
            regs[address] = (byte)(value & 0xFF);
            regs[address + 1] = (byte)((value >> 8) & 0xFF);
        }

        private bool Load()
        {
            if (!File.Exists(path)) return false;
            regs = new byte[0x80];
            lastConversion = 0;
            acc = 0;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("#") || eq < 0) continue;
                string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
                if (key == "t") lastConversion = long.Parse(value, CultureInfo.InvariantCulture);
                else if (key == "acc") acc = double.Parse(value, CultureInfo.InvariantCulture);
                else
                {
                    int address = int.Parse(key, NumberStyles.HexNumber);
                    if (address < regs.Length) regs[address] = byte.Parse(value, NumberStyles.HexNumber);
                }
            }
            return true;
        }

        private void Save()
        {
            List<string> comments = new List<string>();
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.TrimStart().StartsWith("#")) comments.Add(line);
            }
            StringBuilder text = new StringBuilder();
            foreach (string line in comments) text.Append(line).Append('\n');
            text.Append("t=").Append(lastConversion.ToString(CultureInfo.InvariantCulture)).Append('\n');
            text.Append("acc=").Append(acc.ToString("R", CultureInfo.InvariantCulture)).Append('\n');
            for (int a = 0; a < 0x20; a++) text.Append(a.ToString("X2")).Append('=').Append(regs[a].ToString("X2")).Append('\n');
            for (int a = 0x20; a < regs.Length; a++)
            {
                if (regs[a] != 0) text.Append(a.ToString("X2")).Append('=').Append(regs[a].ToString("X2")).Append('\n');
            }
            string temp = path + ".new";
            File.WriteAllText(temp, text.ToString());
            File.Replace(temp, path, null);
        }
    }
}

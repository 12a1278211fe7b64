// Stand-in for FS.NetDCU.NI2CFile, the board vendor's wrapper of the Windows CE I2C driver ("I2C2:"),
// with only the members the battery code (004 STC3105, STC3115) calls. The bus has one device: the
// battery fuel gauge simulated by FuelGauge over the register file /FFSDISK/stubs/I2C2.txt of the
// stand-in device (no file: nothing answers on the bus).
using System;
using System.Collections.Generic;

namespace FS.NetDCU
{
    public class NI2CFile
    {
        [Flags]
        public enum NI2CAccess
        {
            GENERIC_WRITE = 0x40000000,
            GENERIC_READ = unchecked((int)0x80000000),
            ReadWrite = GENERIC_READ | GENERIC_WRITE
        }

        /// <summary>
        /// One message of a transfer: the device address (even = write, odd = read), the result
        /// flags set by GetResult (0x08 = arbitration lost or timeout) and the number of bytes.
        /// </summary>
        public struct NI2C_MSG_HEADER
        {
            public byte chDevAddr;
            public byte chFlags;
            public ushort wLen;

            public NI2C_MSG_HEADER(byte chDevAddr, int chFlags, int wLen)
            {
                this.chDevAddr = chDevAddr;
                this.chFlags = (byte)chFlags;
                this.wLen = (ushort)wLen;
            }
        }

        private const int OK = 0;
        private const int NAK = 1;
        private const int NOT_SCHEDULED = 2;

        private readonly FuelGauge gauge;
        private readonly object sync = new object();
        private readonly Dictionary<byte[], int> results = new Dictionary<byte[], int>();
        private readonly Dictionary<byte[], byte[]> received = new Dictionary<byte[], byte[]>();

        public NI2CFile(string device, NI2CAccess access)
        {
            gauge = new FuelGauge("/FFSDISK/stubs/" + device.TrimEnd(':') + ".txt");
        }

        /// <summary>
        /// Runs the messages on the bus: data holds them back to back (the bytes written first,
        /// then room for the bytes read). The bytes read are handed over by GetResult.
        /// </summary>
        public int Schedule(NI2C_MSG_HEADER[] msg, byte[] data)
        {
            if (msg == null || data == null) return NOT_SCHEDULED;
            int total = 0;
            foreach (NI2C_MSG_HEADER header in msg) total += header.wLen;
            if (total > data.Length) return NOT_SCHEDULED;

            byte[] copy = (byte[])data.Clone();
            bool acked = gauge.Transfer(msg, copy);
            lock (sync)
            {
                results[data] = acked ? OK : NAK;
                received[data] = copy;
            }
            return OK;
        }

        /// <summary>Copies the bytes read into data and returns 0 if every message was acknowledged.</summary>
        public int GetResult(NI2C_MSG_HEADER[] msg, byte[] data)
        {
            int result;
            byte[] copy;
            lock (sync)
            {
                if (data == null || !results.TryGetValue(data, out result)) return NOT_SCHEDULED;
                copy = received[data];
                results.Remove(data);
                received.Remove(data);
            }
            if (result != OK) return result;
            int offset = 0;
            for (int i = 0; i < msg.Length; i++)
            {
                if ((msg[i].chDevAddr & 1) == 1)
                    Buffer.BlockCopy(copy, offset, data, offset, msg[i].wLen);
                msg[i].chFlags = 0;
                offset += msg[i].wLen;
            }
            return OK;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Threading;
using Telveren;

namespace MAEV1Communication
{
    public partial class MAEV1Bootloader
    {
        #region MAEV1 and BSL frames over D2XX
        /// <summary>
        /// Sends one frame of the adapter's application protocol (token, big-endian length, payload,
        /// big-endian byte sum), as MAEV1communication does. With waitForAnswer it reads up to
        /// answerLength bytes of the reply within the read timeout and returns what came; otherwise
        /// an empty array.
        /// </summary>
        private unsafe byte[] SendProtocol(byte token, byte[] rawMessage, bool waitForAnswer, int answerLength)
        {
            if (rawMessage == null) rawMessage = new byte[0];
            byte[] message = new byte[rawMessage.Length + OVERHEAD_SIZE];
            int sum = 0;
            message[0] = token;
            message[1] = (byte)((rawMessage.Length >> 8) & 0xFF);
            message[2] = (byte)(rawMessage.Length & 0xFF);
            Array.Copy(rawMessage, 0, message, HEADER_SIZE, rawMessage.Length);
            for (int j = 0; j < HEADER_SIZE + rawMessage.Length; j++)
                sum += message[j];
            message[HEADER_SIZE + rawMessage.Length] = (byte)((sum >> 8) & 0xFF);
            message[HEADER_SIZE + rawMessage.Length + 1] = (byte)(sum & 0xFF);

            if (!FTD_Write(message))
                return null;
            if (!waitForAnswer)
                return new byte[0];
            return FTD_Read(answerLength, 1);
        }

        /// <summary>
        /// Sends one TI BSL command: header bSL_ID, 16-bit length low byte first, the command, and
        /// the CRC16 of the command (CalculateChecksum) low byte first. The BSL handles one command at
        /// a time, so its reply is always read before the next command goes out: the acknowledgement
        /// byte and, except for the baud-rate, load-PC and exit commands, the response packet. The
        /// reply may take up to readTimeouts read timeouts. It returns the packet's payload, the bare
        /// acknowledgement for the commands without a packet, or null when no or a negative
        /// acknowledgement arrived or the BSL reports the command failed. With waitForAnswer the
        /// whole raw reply is returned instead.
        /// </summary>
        private unsafe byte[] SendBootloaderProtocol(byte bSL_ID, byte[] command, bool waitForAnswer, int readTimeouts)
        {
            byte[] frame = new byte[command.Length + 5];
            UInt16 crc = CalculateChecksum(command, (UInt16)command.Length);
            frame[0] = bSL_ID;
            frame[1] = (byte)(command.Length & 0xFF);
            frame[2] = (byte)((command.Length >> 8) & 0xFF);
            Array.Copy(command, 0, frame, 3, command.Length);
            frame[command.Length + 3] = (byte)(crc & 0xFF);
            frame[command.Length + 4] = (byte)((crc >> 8) & 0xFF);

            if (!FTD_Write(frame))
                return null;

            byte[] ack = FTD_Read(1, readTimeouts);
            if (ack == null || ack[0] != 0x00)
            {
                Globals.Logger.Debug("MA EV 1: BSL command " + command[0].ToString("X2") + " not acknowledged" + (ack == null ? "" : ": " + ack[0].ToString("X2")));
                return null;
            }
            if (command[0] == Bootloader.CHANGE_BAUDRATE || command[0] == 0x17 || command[0] == Bootloader.EXIT_BOOTLOADER)
                return ack;

            byte[] header = FTD_Read(3, readTimeouts);
            if (header == null || header[0] != bSL_ID)
                return null;
            int length = header[1] + (header[2] << 8);
            byte[] rest = FTD_Read(length + 2, readTimeouts);
            if (rest == null)
                return null;
            byte[] packet = new byte[length];
            Array.Copy(rest, 0, packet, 0, length);
            if (CalculateChecksum(packet, (UInt16)length) != (UInt16)(rest[length] + (rest[length + 1] << 8)))
            {
                Globals.Logger.Debug("MA EV 1: BSL response with wrong checksum");
                return null;
            }
            // A core message (0x3B) other than 00 reports a failed command.
            if (packet.Length > 1 && packet[0] == 0x3B && packet[1] != 0x00)
            {
                Globals.Logger.Debug("MA EV 1: BSL command " + command[0].ToString("X2") + " failed: " + packet[1].ToString("X2"));
                return null;
            }

            if (waitForAnswer)
            {
                List<byte> raw = new List<byte>(ack);
                raw.AddRange(header);
                raw.AddRange(rest);
                return raw.ToArray();
            }
            return packet;
        }

        private unsafe bool FTD_Write(byte[] data)
        {
            uint written = 0;
            FT_STATUS status;
            fixed (byte* pData = data)
            {
                status = FT_Write(m_hPort, pData, (uint)data.Length, ref written);
            }
            return status == FT_STATUS.FT_OK && written == data.Length;
        }

        /// <summary>
        /// Reads count bytes, calling FT_Read again (each bounded by the read timeout) up to
        /// readTimeouts times; null when they did not all arrive.
        /// </summary>
        private unsafe byte[] FTD_Read(int count, int readTimeouts)
        {
            byte[] buffer = new byte[count];
            int have = 0;
            for (int attempt = 0; attempt < readTimeouts && have < count; attempt++)
            {
                uint got = 0;
                FT_STATUS status;
                fixed (byte* pBuffer = &buffer[have])
                {
                    status = FT_Read(m_hPort, pBuffer, (uint)(count - have), ref got);
                }
                if (status != FT_STATUS.FT_OK)
                    return null;
                have += (int)got;
            }
            return have == count ? buffer : null;
        }
        #endregion
    }
}

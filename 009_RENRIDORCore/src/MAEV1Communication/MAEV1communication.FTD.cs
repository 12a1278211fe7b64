using static Telveren.Globals;
using System;
using System.Text;

namespace MAEV1Communication
{
    public partial class MAEV1communication
    {
        #region FTD SEND
        /// <summary>
        /// The D2XX counterpart of SendProtocol: builds the same frame (token, big-endian length,
        /// payload, big-endian sum), writes it with FT_Write and, when an answer is awaited, reads the
        /// reply header and then the rest of the frame its length names, each read bounded by the read
        /// timeout set in FTD_OpenComPort. A reply that is incomplete, fails the checksum or carries
        /// another token gives null, which the communicator counts as a failed attempt; a failed write
        /// throws IOException, which it catches. Without waiting an empty array is returned.
        /// </summary>
        unsafe private byte[] FTD_SendProtocol(byte token, byte[] rawMessage, bool waitForAnswer, uint answerLength)
        {
            if (rawMessage == null) rawMessage = new byte[0];

            int i = 0;
            int Bytes2Send = 0;
            byte[] message = new byte[rawMessage.Length + OVERHEAD_SIZE];
            message[i++] = token;
            message[i++] = (byte)((rawMessage.Length >> 8) & 0xFF);
            message[i++] = (byte)((rawMessage.Length) & 0xFF);
            for (int j = 0; j < rawMessage.Length; j++)
                message[i++] = rawMessage[j];
            for (int j = 0; j < i; j++)
                Bytes2Send += message[j];
            message[i++] = (byte)((Bytes2Send >> 8) & 0xFF);
            message[i++] = (byte)((Bytes2Send) & 0xFF);

            lock (serialData)
            {
                FT_Purge(m_hPort, FT_PURGE_RX | FT_PURGE_TX);
                uint written = 0;
                FT_STATUS status;
                fixed (byte* pMessage = message)
                {
                    status = FT_Write(m_hPort, (IntPtr)pMessage, (uint)message.Length, ref written);
                }
                if (status != FT_STATUS.FT_OK || written != message.Length)
                    throw new System.IO.IOException("MA EV 1: FT_Write " + status.ToString());

                if (!waitForAnswer)
                    return new byte[0];

                byte[] header = FTD_Read(HEADER_SIZE);
                if (header == null)
                {
                    Logger.Debug("MA EV 1: FTD_SendProtocol: no answer to token " + token.ToString("X2") + " (expected " + answerLength + " bytes)");
                    return null;
                }
                int msglength = (header[1] << 8) + header[2];
                byte[] rest = FTD_Read(msglength + TAIL_SIZE);
                if (rest == null)
                    return null;

                byte[] answer = new byte[HEADER_SIZE + rest.Length];
                header.CopyTo(answer, 0);
                rest.CopyTo(answer, HEADER_SIZE);

                if (MAEV1COMDebug)
                {
                    StringBuilder hex = new StringBuilder();
                    for (i = 0; i < answer.Length; i++)
                        hex.AppendFormat("{0:x2}", answer[i]);
                    Logger.Debug("MA EV 1: FTD_SendProtocol received: " + hex.ToString());
                }

                // Same acceptance as Send on the serial path: the request token or the token
                // with its top bit cleared, and a matching checksum.
                if (!CheckMessageComplete(answer))
                    return null;
                if (answer[0] != token && answer[0] != (byte)(token & 0x7F))
                    return null;
                return answer;
            }
        }

        /// <summary>
        /// Reads exactly count bytes, or returns null when FT_Read ends at its timeout with fewer.
        /// </summary>
        unsafe private byte[] FTD_Read(int count)
        {
            byte[] buffer = new byte[count];
            uint got = 0;
            if (count == 0)
                return buffer;
            FT_STATUS status;
            fixed (byte* pBuffer = buffer)
            {
                status = FT_Read(m_hPort, (IntPtr)pBuffer, (uint)count, ref got);
            }
            if (status != FT_STATUS.FT_OK)
                throw new System.IO.IOException("MA EV 1: FT_Read " + status.ToString());
            return got == count ? buffer : null;
        }
        #endregion
    }
}

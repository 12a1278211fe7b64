/*
 * Frames outgoing gauge messages and passes each reply to the registered protocol handlers.
 * SendProtocol wraps a token and payload in a frame with a length header and an additive checksum.
 * Send hands the frame to comPort, which talks over a local TCP connection and waits for a
 * complete reply frame. A non-empty reply is stored in this instance's receive buffer and copied
 * to the CheckProtocol handlers before Windows Forms messages are pumped. StartPort replaces the
 * process-wide Instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Diagnostics;
using System.Windows.Forms;
using Briberen;
using System.Net.Sockets;
using Telveren;

namespace RENRIDOR.Core.Application.Hardware
{
    public class GaugePort
    {

        #region Variables and constants

        public const string PORT_NAME = "COM4";

        public const int BAUD_RATE = 57600;

        // Constants and values used for serial communications.
        public const Parity PARITY_BIT = Parity.Even;
        public const byte DATA_BIT = 8; 	// Always 8 bits
        public const StopBits STOP_BIT = StopBits.One;	// Always one stop bit

        /// <summary>
        /// A frame is one token byte, a two-byte big-endian payload length, the payload and a
        /// two-byte big-endian checksum, so the fixed overhead is 5 bytes.
        /// </summary>
        public const int TOKEN_SIZE = 1;
        public const int LENGTH_SIZE = 2;
        public const int CHECKSUM_SIZE = 2;
        public const int HEADER_SIZE = TOKEN_SIZE + LENGTH_SIZE;
        public const int TAIL_SIZE = CHECKSUM_SIZE;
        public const int OVERHEAD_SIZE = HEADER_SIZE + TAIL_SIZE;


        public const long WAIT_TILL_NEXT_MS = 1000;
        /// <summary>
        /// comPort stops waiting for a reply after this many milliseconds.
        /// </summary>
        public const long WAIT_MESSAGE_TIMEOUT = 2000;

        public static readonly object WriteAndReadLock = new object();
        private object writeLock = new object();
        private object readLock = new object();

        /// <summary>
        /// Also sizes comPort's read buffer, so one TCP read takes at most this many bytes.
        /// </summary>
        public static int BUFFERSIZE = 2048;

        /// <summary>
        /// Replaced by the array returned from each exchange, so after a reply its length is the
        /// reply's length rather than BUFFERSIZE.
        /// </summary>
        private byte[] recvBuffer = new byte[BUFFERSIZE];
        private int recvIndex = 0;

        public static readonly object gaugePortSync = new object();
        public static GaugePort Instance = new GaugePort();

        #endregion

        public GaugePort()
        {
        }

        #region Public function

        /// <summary>
        /// The reply goes to the CheckProtocol handlers whether or not the caller waits for it;
        /// waitForAnswer only decides whether it is also returned. comPort returns an empty array
        /// when no complete frame arrived in time, and then no handler is called.
        /// </summary>
        public byte[] Send(byte[] message, Boolean waitForAnswer = false)
        {
            recvBuffer = comPort.sendDataReceiveAnswer(message);
            if(recvBuffer.Length > 0)
            {
                recvIndex = recvBuffer.Length;
                OnSerialDataReceived(null, null);
            }

            System.Windows.Forms.Application.DoEvents();

            if (waitForAnswer == true) return recvBuffer;
            else return new byte[0];
        }

        public byte[] SendProtocol(byte token, byte[] rawMessage = null, bool waitForAnswer = false)
        {
            byte[] returnValue = new byte[0];

            try
            {
                rawMessage = rawMessage == null ? new byte[0] : rawMessage;

                int writeIndex = 0, i, totalMsgLength = 0;

                byte[] sendBuffer = new byte[rawMessage.Length + OVERHEAD_SIZE];

                //set token
                sendBuffer[writeIndex++] = token;

                //set length
                sendBuffer[writeIndex++] = (byte)((rawMessage.Length >> 8) & 0xff);
                sendBuffer[writeIndex++] = (byte)((rawMessage.Length) & 0xff);

                // The checksum is the plain sum of every byte before it, kept to its low 16 bits.
                // For token 0x10 and payload 01 02 the frame so far is 10 00 02 01 02, the sum is
                // 0x15, and 00 15 is appended.
                totalMsgLength += sendBuffer[0];
                totalMsgLength += sendBuffer[1];
                totalMsgLength += sendBuffer[2];

                //set data
                i = 0;
                for (; i < rawMessage.Length; i++, writeIndex++)
                {
                    totalMsgLength += rawMessage[i];
                    sendBuffer[writeIndex] = rawMessage[i];
                }

                //set chacksum
                sendBuffer[writeIndex++] = (byte)((totalMsgLength >> 8) & 0xff);
                sendBuffer[writeIndex++] = (byte)(totalMsgLength & 0xff);

                returnValue = Send(sendBuffer, waitForAnswer);

                if (Globals.LOGGING_Communication_Enabled)
                {
                    StringBuilder sb = new StringBuilder();
                    for (int c = 0; c < sendBuffer.Length; c++)
                    {
                        sb.AppendFormat("{0:x2}", sendBuffer[c]);
                    }
                    Globals.Logger.Debug("HW: Finished to send Message: " + sb.ToString() );
                }
                



            }
            catch
            {
                // Any failure while building or sending is only logged, and the caller gets an
                // empty array.
                Globals.Logger.Debug("unhandled exception in Sendprotocol of gauge port");
            }

            return returnValue;

        }

        #endregion

        #region event SerialData Received

        /// <summary>
        /// Copies the received data from the buffer and passes it
        /// to the protocol check handlers
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSerialDataReceived(object sender, SerialDataReceivedEventArgs e)
        {

            // Send sets recvIndex to the whole reply length, so the handlers get the complete
            // frame, including its header and checksum.
            int i = recvIndex;
            byte[] data = new byte[i];
            String page = "";
            for (int x = 0; x < i; x++)
            {
                if (x < recvBuffer.Length) data[x] = recvBuffer[x];
                else
                {
                    break;
                }
                page = page + data[x].ToString("X2") + " ";
            }

            onCheckProtokoll(data);
        }

        private static readonly object onCheckProtokollSyncObject = new object();
        private CheckProtocolDelegate checkProtocol;

        public class CheckProtocolEventArgs : EventArgs
        {
            public byte[] Bytes;
        }

        public delegate Boolean CheckProtocolDelegate(object sender, CheckProtocolEventArgs e);

        /// <summary>
        /// method will be called when a checkProtocol event is fired
        /// </summary>
        public event CheckProtocolDelegate CheckProtocol
        {
            add
            {
                // The lock object is static, so adding and removing are serialized across all
                // instances, while the handler list itself belongs to this instance.
                lock (onCheckProtokollSyncObject)
                {
                    checkProtocol += value;
                }
            }
            remove
            {
                lock (onCheckProtokollSyncObject)
                {
                    checkProtocol -= value;
                }
            }
        }

        private void onCheckProtokoll(byte[] receivedBytes)
        {
            if (this.checkProtocol != null)
            {
                // The handler list is copied before the calls, and the bytes are copied into one
                // new args object that every handler shares. Each handler runs in list order,
                // whatever the earlier ones returned.
                CheckProtocolDelegate delegates = (CheckProtocolDelegate)checkProtocol.Clone();

                CheckProtocolEventArgs checkProtocolEvent = new CheckProtocolEventArgs();
                checkProtocolEvent.Bytes = new byte[receivedBytes.Length];
                receivedBytes.CopyTo(checkProtocolEvent.Bytes, 0);

                int z = 0;
                if (delegates != null)
                {
                    foreach (CheckProtocolDelegate d in delegates.GetInvocationList())
                    {
                        ++z;

                        if (d(this, checkProtocolEvent))
                        {

                        }
                    }
                }
            }
        }

        #endregion

        public static void RestartPortFast()
        {
        }

        /// <summary>
        /// The new instance starts with an empty handler list, so handlers attached to the previous
        /// Instance do not receive replies sent through the new one.
        /// </summary>
        public static void StartPort(CheckProtocolDelegate del)
        {
            lock (gaugePortSync)
            {
                GaugePort.Instance = new GaugePort();
            }
        }



    }
}

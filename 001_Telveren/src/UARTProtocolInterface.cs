/*
 * Frames outgoing commands and parses replies on a serial port. SendCommand wraps a payload as a
 * header byte, a little-endian length, the payload and a little-endian CRC-16, writes the frame
 * and rearms the receiver. Bytes from the port's DataReceived handler go one at a time through a
 * state machine held in instance fields. It first expects a one-byte response code, reported
 * through ResponseReceived. After an ACK it parses a frame of the same layout and raises
 * PacketReceived only when the CRC computed over the payload matches the received one.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Telveren
{
    class UARTProtocolInterface
    {
        public const byte HEADER = 0x80;
        public const byte ACK = 0x00;
        public const byte HEADER_INCORRECT = 0x51;
        public const byte CHECKSUM_INCORRECT = 0x52;
        public const byte PACKET_SIZE_ZERO = 0x53;
        public const byte PACKET_SIZE_EXCEEDS = 54;
        public const byte UNKNOWN_ERROR = 0x55;
        public const byte UNKNOWN_BAUDRATE = 0x56;

        /// <summary>
        /// States follow receive order; DONE has no case, so bytes after a complete packet are
        /// ignored until SendCommand resets the state to ACK.
        /// </summary>
        private enum ReceiverState { ACK = 0, HEADER, LEN_L, LEN_H, PAYLOAD, CRC_L, CRC_H, DONE }

        public delegate void ResponseReceivedEventHandler(object sender, ResponseReceivedArgs e);
        public event ResponseReceivedEventHandler ResponseReceived;

        public delegate void PacketReceivedEventHandler(object sender, PacketReceivedArgs e);
        public event PacketReceivedEventHandler PacketReceived;

        public const int RX_BUFFER_SIZE = 512;
        SerialPort _serial_port;

        /// <summary>
        /// Parse state is shared between SendCommand on the caller's thread and the DataReceived
        /// handler, which SerialPort raises on a secondary thread.
        /// </summary>
        ReceiverState rcv_status = ReceiverState.ACK;
        byte[] recv_buffer = new byte[RX_BUFFER_SIZE];
        int recv_buffer_index = 0;
        ushort payload_length = 0;
        List<byte> payload = new List<byte>();
        ushort crc_rcv = 0;
        /// <summary>
        /// One instance, seeded with 0xFFFF, checksums both sent and received payloads, so the peer
        /// must use the same seed.
        /// </summary>
        Crc16Ccitt crc_algo = new Crc16Ccitt(InitialCrcValue.NonZero1);

        public UARTProtocolInterface (SerialPort sp) {
            _serial_port = sp;
            _serial_port.DataReceived += new SerialDataReceivedEventHandler(Sp_DataReceived);
            SerialReceiver.Start(_serial_port);
        }

        public void SendCommand(byte[] command)
        {
            // Five extra bytes hold the header, two length bytes and two CRC bytes; a 3-byte
            // command gives an 8-byte frame.
            byte[] frame = new byte[command.Length + 5];
            int nextByte = 0;

            // The CRC covers only the payload, not the header or length bytes, matching the check
            // in HandleReceivedPacket.
            ushort crc = crc_algo.ComputeChecksum(command);

            frame[nextByte++] = HEADER;                      // header
            frame[nextByte++] = (byte)(command.Length & 0xff);       // Length of packet low byte
            // For a 300-byte command the low byte is 0x2C and the high byte 0x01.
            frame[nextByte++] = (byte)((command.Length >> 8) & 0xff); // Length of packet hight byte

            // copy the payload in output bytes
            Array.Copy(command, 0, frame, nextByte, command.Length);
            nextByte += command.Length;

            frame[nextByte++] = (byte)(crc & 0xff);
            frame[nextByte++] = (byte)((crc >> 8) & 0xff);

            // Reset before writing so the reply's leading response byte is read in the ACK state,
            // dropping any half-parsed frame.
            rcv_status = ReceiverState.ACK;

            // write bytes
            Console.WriteLine("=> TX ({0}) [ {1}]", frame.Length, Utilities.ByteArrayToHexString(frame));
            _serial_port.Write(frame, 0, frame.Length);
        }

        void Sp_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort sp = (SerialPort)sender;
            int bytes2read = 0;
            byte[] inBuffer;

            // BytesToRead is checked again after processing, so bytes that arrive meanwhile are
            // handled in the same event.
            do
            {
                bytes2read = sp.BytesToRead;
                if (0 < bytes2read)
                {
                    inBuffer = new byte[bytes2read];
                    sp.Read(inBuffer, 0, bytes2read);
                    Console.WriteLine("<= RX ({0}) [ {1}]", inBuffer.Length, Utilities.ByteArrayToHexString(inBuffer));
                    StoreReceivedData(inBuffer);
                }
            } while (0 < sp.BytesToRead);
        }

        /// <summary>
        /// Every byte is fed to the state machine, so frames may span several DataReceived calls.
        /// </summary>
        void StoreReceivedData(byte[] inData)
        {
            // Save all input data in raw receiver buffer (noy needed really)
            int length = (RX_BUFFER_SIZE - recv_buffer_index) < inData.Length ? (RX_BUFFER_SIZE - recv_buffer_index) : inData.Length;
            Array.Copy(inData, 0, recv_buffer, recv_buffer_index, length);
            recv_buffer_index += length;

            foreach (byte b in inData)
            {
                // State machine to store packet payload
                switch (rcv_status)
                {
                    case ReceiverState.ACK:
                        // Any code other than ACK leaves the state at ACK, so the next byte is
                        // again treated as a response code.
                        if (HandleReceivedResponse(b))
                        {
                            rcv_status = ReceiverState.HEADER;
                        }
                        break;
                    case ReceiverState.HEADER:
                        // Each stray byte before the header raises UNKNOWN_ERROR while the machine
                        // keeps waiting for the header.
                        if (b == HEADER)
                        {
                            rcv_status = ReceiverState.LEN_L;
                        }
                        else
                        {
                            // header is absent
                            if (ResponseReceived != null)
                            {
                                ResponseReceived(this, new ResponseReceivedArgs(UNKNOWN_ERROR));
                            }
                        }
                        break;
                    case ReceiverState.LEN_L:
                        // Packet length - lower byte
                        payload_length = b;
                        rcv_status = ReceiverState.LEN_H;
                        break;
                    case ReceiverState.LEN_H:
                        // Packet length - higher byte
                        payload_length = (ushort)(payload_length + (b << 8));
                        rcv_status = ReceiverState.PAYLOAD;
                        // The list is cleared here so it holds only this frame's payload bytes.
                        payload.Clear();
                        break;
                    case ReceiverState.PAYLOAD:
                        // Data payload byte received
                        payload.Add(b);
                        if (payload.Count == payload_length)
                        {
                            rcv_status = ReceiverState.CRC_L;
                        }
                        break;
                    case ReceiverState.CRC_L:
                        // Lower byte of received CRC
                        crc_rcv = b;
                        rcv_status = ReceiverState.CRC_H;
                        break;
                    case ReceiverState.CRC_H:
                        // Higher byte of received CRC
                        crc_rcv = (ushort)(crc_rcv + (b << 8));
                        // DONE is set before the packet is handled, so later bytes are ignored
                        // until SendCommand resets the state.
                        rcv_status = ReceiverState.DONE;
                        HandleReceivedPacket();
                        break;
                    default:
                        break;
                }
            }
        }

        bool HandleReceivedResponse(byte b)
        {
            bool retVal = false;
            // Only ACK makes the result true; the listed error codes and any other byte fall
            // through and return false.
            switch (b)
            {
                case ACK:
                    retVal = true;
                    break;
                case PACKET_SIZE_ZERO:
                case PACKET_SIZE_EXCEEDS:
                case HEADER_INCORRECT:
                case CHECKSUM_INCORRECT:
                case UNKNOWN_ERROR:
                case UNKNOWN_BAUDRATE:
                    break;
            }
            // Notify the subscribers about this(possibly errorneous) response
            if (null != ResponseReceived)
                ResponseReceived(this, new ResponseReceivedArgs(b));

            return retVal;
        }

        /// <summary>
        /// A CRC mismatch drops the packet without raising any event.
        /// </summary>
        void HandleReceivedPacket()
        {
            // ToArray copies the list, so subscribers get an array unaffected by the next frame's
            // Clear.
            byte[] packet = payload.ToArray();

            ushort crc = crc_algo.ComputeChecksum(packet);

            if (crc == crc_rcv)
            {
                if (null != PacketReceived)
                    PacketReceived(this, new PacketReceivedArgs(packet));
            }
        }

        public class ResponseReceivedArgs : EventArgs
        {
            public readonly byte Response;
            public ResponseReceivedArgs(byte response) { Response = response; }
        }

        public class PacketReceivedArgs : EventArgs
        {
            public readonly byte[] Packet;
            public PacketReceivedArgs(byte[] packet) { Packet = packet; }
        }
    }
}

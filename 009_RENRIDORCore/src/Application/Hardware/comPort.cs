/*
 * Exchanges gauge frames with a local helper program over TCP on port 9999, one request and reply
 * at a time under Globals.communicationSync. The static constructor records a start time and opens
 * the connection. If that connect or a later write fails, reinitializeTCPClient kills and restarts
 * Communicator.exe and connects again. sendDataReceiveAnswer writes the frame, then polls the
 * stream and collects data until CheckMessageComplete accepts it as a whole frame or the timeout
 * passes. actualTime gives a millisecond clock for log lines.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;
using Briberen;
using System.Net.Sockets;
using System.Diagnostics;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Terranova.API;


namespace RENRIDOR.Core.Application.Hardware
{
    public static class comPort
    {

        static DateTime _start;
        static int _startTick;

        static byte[] recvBuffer;
        static readonly object serialData;

        static comPort()
        {
            // Pairing the start time with the tick count lets actualTime add the elapsed ticks to
            // the start time. For example, 1500 ticks after a 10:00:00.000 start gives
            // 10:00:01:500.
            _start = DateTime.Now;
            _startTick = System.Environment.TickCount;

            recvBuffer = new byte[GaugePort.BUFFERSIZE];
            serialData = new object();

            client = new TcpClient();
            try
            {
                client.Connect("127.0.0.1", 9999);
            }
            catch (Exception)
            {
                reinitializeTCPClient();
            }
        }

        public static TcpClient client;
        public static NetworkStream stream;

        public static string actualTime()
        {
            return _start.AddMilliseconds(System.Environment.TickCount - _startTick).ToString("HH:mm:ss:fff");
        }


        #region COM functions
        /// <summary>
        /// Returns true once the bytes hold a full frame whose checksum matches. There must be at
        /// least 5 bytes, and then at least 5 plus the length read from bytes 1 and 2. The token,
        /// length and payload bytes are summed, and the two checksum bytes, read as a 16-bit value,
        /// are subtracted. For 10 00 02 01 02 00 15 the sum 0x15 minus 0x0015 is 0, so the frame is
        /// complete. Bytes after the frame are not examined, and any exception is logged and yields
        /// false.
        /// </summary>
        static private bool CheckMessageComplete(byte[] Bytes2Check)
        {
            bool rv = false;
            int readIndex = 0, i, totalMsgLength = 0;
            byte TypeByte = 0;

            try
            {
                if (Bytes2Check.Length >= GaugePort.OVERHEAD_SIZE)
                {
                    TypeByte = Bytes2Check[readIndex++];
                    totalMsgLength += (ushort)(Bytes2Check[readIndex++] << 8);
                    totalMsgLength += Bytes2Check[readIndex++];
                    if (Bytes2Check.Length >= GaugePort.OVERHEAD_SIZE + totalMsgLength)
                    {
                        int checkSum = 0;
                        checkSum += Bytes2Check[0];
                        checkSum += Bytes2Check[1];
                        checkSum += Bytes2Check[2];
                        byte[] d = new byte[totalMsgLength];
                        i = 0;
                        for (; i < totalMsgLength; i++, readIndex++)
                        {
                            d[i] = Bytes2Check[readIndex];
                            checkSum += Bytes2Check[readIndex];
                        }
                        checkSum -= (ushort)(Bytes2Check[readIndex++] << 8);
                        checkSum -= Bytes2Check[readIndex++];

                        if (checkSum == 0)
                        {
                            rv = true;
                        }
                    }
                }
            }
            catch (Exception srle) { Globals.Logger.LogException(srle); }

            return rv;
        }

        public static void Close()
        {
            if (client != null) client.Close();
        }

        #endregion

        /// <summary>
        /// Closing first releases the old socket; a failure there is ignored because the connection
        /// may already be gone.
        /// </summary>
        static void reinitializeTCPClient()
        {
            try
            {
                client.Close();
            }
            catch (Exception)
            {
                //Do nothing 
            }

            Globals.Logger.Debug("Reinitialize TCP Client (Gone ?)");
            // Every running process whose path ends in Communicator.exe is killed before a new
            // copy is started.
            ProcessInfo[] infos = ProcessCE.GetProcesses();
            foreach (ProcessInfo info in infos)
            {
                if (info.FullPath.EndsWith("Communicator.exe")) info.Kill();
            }

            try
            {
                // While an update is running no helper is started, and client remains the closed
                // one.
                if (!Globals.UpdateRunning)
                {
                    System.Diagnostics.Process p3 = System.Diagnostics.Process.Start("/FFSDISK/startup/Programm/Communicator.exe", "");
                    // The communicator listens only a moment after its start: retry the connect for up to 5 s.
                    for (int retry = 0; ; retry++)
                    {
                        client = new TcpClient();
                        try
                        {
                            client.Connect("127.0.0.1", 9999);
                            break;
                        }
                        catch (SocketException)
                        {
                            client.Close();
                            // After 51 failed attempts the exception is rethrown, then swallowed
                            // by the outer catch, which leaves client closed.
                            if (retry >= 50) throw;
                            Thread.Sleep(100);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Do nothing 
            }
        }

        public static Byte[] sendDataReceiveAnswer(byte[] message)
        {
            byte[] receiveData = new byte[0];
            byte[] temp = new byte[GaugePort.BUFFERSIZE];

            System.Text.Encoding ASCII = System.Text.Encoding.ASCII;

            // The shared lock keeps a write and its reply together, so one caller's reply is not
            // read by another caller.
            lock (Globals.communicationSync)
            {
                NetworkStream stream = client.GetStream();

                Stopwatch stopWatch = new Stopwatch();

                String page = "";
                for (int x = 0; x < message.Length; x++)
                {
                    page = page + message[x].ToString("X2") + " ";
                }

                stopWatch.Start();

                try
                {
                    stream.Write(message, 0, message.Length);
                }
                catch (Exception)
                {
                    // After a failed write the helper is restarted and the message is sent again
                    // on the stream of the new client.
                    reinitializeTCPClient();
                    stream = client.GetStream();
                    stream.Write(message, 0, message.Length);
                }
                stream.Flush();

                bool receivedResponse = false;
                // Polls every millisecond, pumping Windows Forms messages meanwhile. It stops when
                // a complete frame has arrived or when GaugePort.WAIT_MESSAGE_TIMEOUT (2000 ms)
                // has passed since just before the write.
                while (!receivedResponse && stopWatch.ElapsedMilliseconds < GaugePort.WAIT_MESSAGE_TIMEOUT)
                {

                    System.Windows.Forms.Application.DoEvents();

                    if (stream.DataAvailable && stream.CanRead)
                    {
                        // Each read is added to the data received so far, so a reply split
                        // across several reads is checked as a whole frame.
                        int receivedBytesCount = stream.Read(temp, 0, temp.Length);

                        if (receivedBytesCount == -1)
                        {
                            Globals.Logger.Debug("receivedBytesCount is -1 ");
                        }
                        else
                        {
                            if (temp.Length == 0) Globals.Logger.Debug("No data received at " + comPort.actualTime());

                            if (receivedBytesCount == GaugePort.BUFFERSIZE) Globals.Logger.Debug("What is going on");

                            byte[] joined = new byte[receiveData.Length + receivedBytesCount];
                            Array.Copy(receiveData, joined, receiveData.Length);
                            Array.Copy(temp, 0, joined, receiveData.Length, receivedBytesCount);
                            receiveData = joined;

                            receivedResponse = CheckMessageComplete(receiveData);
                        }
                    }
                    if (!receivedResponse) Thread.Sleep(1);
                }

                stopWatch.Stop();

                if (receivedResponse)
                {
                    if(Globals.LOGGING_Communication_Enabled) Globals.Logger.Debug("Success " + message[0].ToString("X2"));
                }
                else
                {
                    Globals.Logger.Debug("Error during message receiving at sendDataReceiveAnswer" + message[0].ToString("X2"));
                    // On timeout the partial data is discarded and an empty array is returned,
                    // which GaugePort.Send treats as no reply.
                    return new byte[0];
                }
            }

            // The returned array can hold bytes beyond the frame if they arrived in the same read.
            return receiveData;

        }


    }
}

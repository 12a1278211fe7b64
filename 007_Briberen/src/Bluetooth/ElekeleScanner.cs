/*
 * Reads bytes from a Bluetooth scanner connection on its own thread, groups them into messages by
 * silence and raises OnRecv with the decoded text. Connect opens the base connection and starts
 * Work. Work buffers incoming bytes and passes a burst to FireEvent once no data has arrived for
 * 150 ms, then clears the buffer. FireEvent turns bytes into characters through the Ignore,
 * AdvancedTable and Escape tables and a state machine driven by byte 255. Running is shared by
 * Connect, Work and Connected, so when Work ends, Connected reports false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using InTheHand.Net.Sockets;

using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;

namespace Briberen.Bluetooth
{
    public class ElekeleScanner : InTheHandSocket
    {
        public static string Prefix = "BarCode";
        public ElekeleScanner(BluetoothDeviceInfo bluetoothDeviceInfo)
            : base(bluetoothDeviceInfo)
        {
            // The worker is only created here; Connect starts it, so Connect must run before any
            // data is read.
            Thread = new Thread(Work);
            Thread.Name = "ScannerThread";
            ShouldRun = false; 
        }

        public override void Connect()
        {
            base.Connect();
            Running = true;
            Thread.Start();
        }

        public override void Close()
        {
            base.Close();
        }
        public override bool Compatible { get { return true; } }

        /// <summary>
        /// Used only after a 255 marker in FireEvent; bytes not listed fall back to Convert.ToChar.
        /// </summary>
        public Dictionary<byte, char> Escape = new Dictionary<byte, char> 
        { 
            { 100,'ä' },
            { 118,'ö' },
            { 124,'ü' },
            { 68,'Ä' },
            { 86,'Ö' },
            { 92,'Ü' },
            { 95,'ß' }              
        };
        /// <summary>
        /// Used for bytes outside escape mode; any other byte becomes the char with the same
        /// numeric value.
        /// </summary>
        public Dictionary<byte, char> AdvancedTable = new Dictionary<byte, char>
        {
            {228,'ä' },{246,'ö' },{252,'ü' },{196,'Ä' },{214,'Ö' },{220,'Ü' },{223,'ß' }
        };


        /* In dieser Datei kommen manchmal 13, dann 10. Ignoriert diese Zeichen ganz einfach */

        public Dictionary<byte, bool> Ignore = new Dictionary<byte, bool> 
        {
            { 13 ,false  },
            { 10, false },
        };

        /// <summary>
        /// Carries one decoded scan; ToString returns the text, so handlers can print the args
        /// directly.
        /// </summary>
        public class ScanEventArgs : EventArgs
        {
            public ScanEventArgs(String text)
            {
                Text = text;
            }
            public String Text { get; set; }

            public override string ToString()
            {
                return Text;
            }
        }
        private EventHandler _OnRecv;
        public event EventHandler OnRecv
        {
            add
            {
                _OnRecv += value;
            }
            remove
            {
                _OnRecv -= value;
            }
        }

        public bool ShouldRun { get; set; }
        public Thread Thread { get; set; }
        public bool Running { get; private set; }
        /// <summary>
        /// True only while the base link reports connected and the worker loop has not ended.
        /// </summary>
        public override bool Connected
        {
            get
            {
                return base.Connected && Running;
            }
        }


        /// <summary>
        /// Any exception from the stream or from Receive leaves the loop through the empty catch,
        /// and finally clears Running so Connected turns false; otherwise the loop never exits.
        /// </summary>
        public void Work()
        {
            Running = true;
            try
            {
                Stopwatch watch = new Stopwatch();
                List<byte> list = new List<byte>();
                int wait = 0;

                bool foundData = false;
                while (true)
                {
                    foundData = false;
                    if (Stream.DataAvailable)
                    {
                        byte[] buffer = new byte[128];
                        // Reads at most 128 bytes, and only the br bytes actually received are
                        // appended.
                        int br = Receive(buffer, 0, buffer.Length);
                        list.AddRange(buffer.Take(br));
                        // The stopwatch restarts on every chunk, so the 150 ms counts from the
                        // last chunk and a message split over several reads stays together.
                        watch.Reset();
                        watch.Start();
                        foundData = true;
                    }
                    else
                    {
                        /* Wir hatten dieses Problem, dass wir nur halbe Nachrichten bekommen haben */
                        if (list.Count > 0)
                        {
                            /* 150ms zurzeit. Keine Ahnung ob das zu wenig / zu viel ist. */
                            if (watch.ElapsedMilliseconds > 150)
                            {
                                watch.Stop();
                                FireEvent(list);
                                // FireEvent does not clear the list itself, so without this the
                                // same bytes would be decoded again.
                                list.Clear();
                            }
                        }
                    }
                    if (!foundData)
                    {
                        Thread.Sleep(10);
                        /* Alle 100/10s muss halt die Verbindung checken! */
                        if (wait >= 100)
                        {
                            // wait counts idle passes from 0 to 100, so a zero byte is written
                            // about every 101 idle passes of at least 10 ms each, roughly once per
                            // second of quiet; a failed write ends Work through the catch.
                            wait = 0;
                            Stream.WriteByte(0);
                        }
                        else
                        {
                            wait++;
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                Running = false;
            }
        }
        /// <summary>
        /// Decodes with a small state machine. Outside escape mode, a 255 arms escapeNeeded. If the
        /// next byte is not 255, it is mapped through Escape and the mode ends; a second 255 enters
        /// escaped mode instead, where bytes keep mapping through Escape until another 255.
        /// Example: 255,100 gives "ä", and 255,255,100,118,255 gives "äö". Ignore bytes are skipped
        /// in every state.
        /// </summary>
        public void FireEvent(List<byte> list)
        {
            String text = "";
            bool escapeNeeded = false;
            bool escaped = false;
            foreach (byte b in list)
            {
                if (Ignore.ContainsKey(b))
                {
                    continue;
                }

                if (escapeNeeded)
                {
                    if (escaped)
                    {
                        if (b == 255)
                        {
                            escapeNeeded = false;
                            escaped = false;
                            continue;
                        }
                        if (Escape.ContainsKey(b))
                        {
                            text += Escape[b];
                        }
                        else
                        {
                            text += Convert.ToChar(b);
                        }
                    }
                    else
                    {
                        if (b == 255)
                        {
                            escaped = true;
                        }
                        else
                        {
                            escapeNeeded = false;
                            if (Escape.ContainsKey(b))
                            {
                                text += Escape[b];
                            }
                            else
                            {
                                text += Convert.ToChar(b);
                            }
                        }
                    }
                }
                else
                {
                    if (b == 255)
                    {
                        escapeNeeded = true;
                    }
                    else
                    {
                        if (AdvancedTable.ContainsKey(b))
                        {
                            text += AdvancedTable[b];
                        }
                        else
                        {
                            text += Convert.ToChar(b);
                        }
                    }
                }
            }
            // Texts of 100 or more characters are dropped without raising OnRecv, while an empty
            // text, such as one made only of 13 and 10 bytes, is still raised.
            if (text.Length < 100)
            {
                if (_OnRecv != null)
                {
                    // When FireEvent is called from Work, handlers run on the scanner thread, not
                    // on the thread that subscribed.
                    _OnRecv(this, new ScanEventArgs(text));
                }
            }

        }

    }
}

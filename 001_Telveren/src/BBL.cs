/*
 * Drives a serial bootloader on a target device through a small state machine. Connect opens the
 * port at 9600 baud, optionally asks the target to switch rate, and then requests the loader
 * version. Flash reads address-tagged data chunks from a text file, mass-erases the target and
 * writes the chunks one at a time. Commands go out through a UARTProtocolInterface, whose
 * ResponseReceived (acknowledge byte) and PacketReceived (reply packet) events advance the private
 * _command step, while a one-shot timer resends connection commands or reports timeouts. Callers
 * learn results only through the StateChanged and Progress events, and Flash relies on the
 * interface that Connect creates.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Threading;
using Telveren.TI;

namespace Telveren
{
    public class BBL
    {
        /// <summary>
        /// Public state reported through StateChanged, with _state holding the last value fired.
        /// Connect proceeds only from DISCONNECTED, and SetProgramCounter and ForceTargetReset put
        /// the object back there so Connect can run again.
        /// </summary>
        public enum BootLoaderState
        {
            DISCONNECTED,
            BAUDRATE,
            CONNECTED,
            FLASHING,
            OK,
            ERROR
        };
        /// <summary>
        /// Drives two switches, GetBaudRate for the host port rate and ChangeBaudRateCmd for the
        /// code sent to the target, so a new member must be added to both.
        /// </summary>
        public enum BaudRates
        {
            BR9K6,
            BR19K2,
            BR38K4,
            BR57K6,
            BR115K2
        };
        /// <summary>
        /// First byte of a reply packet: CMD_RESP marks a data reply such as the version, MESSAGE
        /// marks a status message whose second byte is a core status code, with 0 meaning success.
        /// </summary>
        private const byte CMD_RESP = 0x3A;
        private const byte MESSAGE = 0x3B;
        private const byte RX_DATA_BLOCK_CMD = 0x10;
        private const byte LOAD_PC_CMD = 0x17;
        private const byte CHANGE_BAUD_RATE = 0x52;
        private const byte CHANGE_BAUD_RATE_VALUE_9k6 = 0x02;
        private const byte CHANGE_BAUD_RATE_VALUE_19k2 = 0x03;
        private const byte CHANGE_BAUD_RATE_VALUE_38k4 = 0x04;
        private const byte CHANGE_BAUD_RATE_VALUE_57k6 = 0x05;
        private const byte CHANGE_BAUD_RATE_VALUE_115k2 = 0x06;
        /// <summary>
        /// Equals int.MaxValue; passing it to SendCommand means no connection monitor is started
        /// for that command.
        /// </summary>
        public const int TIMESPAN_INFINITE = 2147483647;

        public delegate void ProgressEventHandler(object sender, ProgressArgs e);
        public delegate void StateChangedEventHandler(object sender, StateChangedArgs e);

        /// <summary>
        /// Explicit add/remove over a private delegate field, so FireStateChanged can test for
        /// subscribers before invoking.
        /// </summary>
        public event StateChangedEventHandler StateChanged
        {
            add { StateChangedEvent += value; }
            remove { StateChangedEvent -= value; }
        }
        private StateChangedEventHandler StateChangedEvent;
        /// <summary>
        /// Carries the new state and a readable message, such as the version string or an error
        /// description.
        /// </summary>
        public class StateChangedArgs : EventArgs
        {
            public readonly BootLoaderState state;
            public readonly string result;

            public StateChangedArgs(BootLoaderState State, string Result)
            {
                state = State;
                result = Result;
            }
        }
        /// <summary>
        /// Reports flashing progress as a whole percentage from 0 to 100.
        /// </summary>
        public event ProgressEventHandler Progress
        {
            add { ProgressEvent += value; }
            remove { ProgressEvent -= value; }
        }
        private ProgressEventHandler ProgressEvent;
        public class ProgressArgs : EventArgs
        {
            public readonly int progress;

            public ProgressArgs(int Progress)
            {
                progress = Progress;
            }
        }

        #region private members
        /// <summary>
        /// Written only by FireStateChanged, so State always matches the last event raised.
        /// </summary>
        private BootLoaderState _state = BootLoaderState.DISCONNECTED;
        /// <summary>
        /// The step whose reply is awaited; both interface handlers and the timer callback branch
        /// on it.
        /// </summary>
        private CommandState _command = CommandState.IDLE;
        /// <summary>
        /// Rate the target should run at after Connect; the port is reopened at it only once the
        /// target acknowledges the change.
        /// </summary>
        private BaudRates _desired_baud_rate = BaudRates.BR9K6;

        /// <summary>
        /// -1 means nothing reported yet; it is reset to -1 after the erase so the first chunk's
        /// percentage is always raised.
        /// </summary>
        private int _progress = -1;
        private readonly byte[] GetBslVersionCmd = new byte[] { 0x19 };
        private readonly byte[] BslMassEraseCmd = new byte[] { 0x15 };
        private readonly byte[] BslTargetResetCmd = new byte[] { 0x1C };

        /// <summary>
        /// uint.MaxValue marks "not set" for both. The reset vector must be set through
        /// ResetVectorAddr before Flash for a program counter to be found.
        /// </summary>
        private uint _resetVector = uint.MaxValue;
        private uint _programCounter = uint.MaxValue;

        private SerialPort _serialport;
        private UARTProtocolInterface _upi;

        /// <summary>
        /// One-shot timer, created disabled; StartConnectionMonitor arms it and
        /// StopConnectionMonitor disarms it.
        /// </summary>
        private Timer _timer;
        private enum CommandState
        {
            IDLE,
            CHANGE_BAUD_RATE,
            BSL_VERSION,
            DELETE_FLASH,
            FLASH_CHUNK,
            FLASH_DONE
        };
        /// <summary>
        /// _count is the index of the next chunk to send, which also equals the number of chunks
        /// already acknowledged.
        /// </summary>
        private DataChunk[] _flash_data;
        private uint _count;
        #endregion

        #region con/dtor
        /// <summary>
        /// The port is not opened here; Connect sets rate, data bits and parity and opens it, while
        /// other port settings stay as the caller configured them.
        /// </summary>
        public BBL(SerialPort serialport)
        {
            _serialport = serialport;
            _timer = new Timer(_timer_Elapsed, this, Timeout.Infinite, Timeout.Infinite);
        }
        #endregion

        #region public members
        public void Connect()
        {
            Connect(BaudRates.BR9K6);
        }
        /// <summary>
        /// Example: Connect(BR115K2) opens at 9600, sends 0x52 0x06 with a 2000 ms monitor, and
        /// after the acknowledge requests the version at 115200. A busy object fires ERROR "BBL
        /// busy" instead.
        /// </summary>
        public void Connect(BaudRates baudRate)
        {
            if (BootLoaderState.DISCONNECTED == _state)
            {
                // The port opens at the default rate, where the target loader starts after a
                // reset. A rate-change command is sent only when the argument differs from it.
                _desired_baud_rate = BaudRates.BR9K6;
                OpenSerialPort(GetBaudRate(_desired_baud_rate));
                // OpenSerialPort has already fired ERROR when opening failed, so Connect just
                // stops.
                if (!_serialport.IsOpen)
                {
                    return;
                }

                // A fresh interface is built on each connect so its handlers are bound to the
                // current port.
                CreateUartPrototcolInterface();

                if (_desired_baud_rate == baudRate)
                {
                    _command = CommandState.BSL_VERSION;
                    SendCommand(GetBslVersionCmd, 2000);
                }
                else
                {
                    _desired_baud_rate = baudRate;
                    _command = CommandState.CHANGE_BAUD_RATE;
                    SendCommand(ChangeBaudRateCmd(_desired_baud_rate), 2000);
                }
            }
            else
            {
                FireStateChanged(BootLoaderState.ERROR, "BBL busy");
            }
        }
        /// <summary>
        /// Returns false when the file yields no chunks or anything throws; success of the erase
        /// and writes arrives later through StateChanged. The erase gets a 20 s monitor because a
        /// mass erase answers slowly compared with chunk writes.
        /// </summary>
        public bool Flash(string fileName)
        {
            bool result = true;
            try
            {
                _flash_data = TITxtFileReader.ReadEnBloc(fileName, true);
                if (0 < _flash_data.Length)
                {
                    _count = 0;
                    // Runs before any write so ProgramCounter is known from the image itself, not
                    // read back from the target.
                    FindProgramCounter();
                }
                else
                {
                    result = false;
                }

                _command = CommandState.DELETE_FLASH;
                SendCommand(BslMassEraseCmd, 20000);
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Sends only when FindProgramCounter found a value in the flashed image, and returns
        /// whether it did.
        /// </summary>
        public bool SetProgramCounter()
        {
            bool result = false;
            if (_programCounter != uint.MaxValue)
            {
                SetProgramCounter(_programCounter);
                result = true;
            }
            return result;
        }
        /// <summary>
        /// The address goes out as three bytes, low first, with no monitor; the 100 ms sleep gives
        /// the command time to leave before the object reports DISCONNECTED.
        /// </summary>
        public void SetProgramCounter(uint address)
        {
            byte[] cmd = CreateLoadPCCommand(address);
            SendCommand(cmd, TIMESPAN_INFINITE);
            Thread.Sleep(100);
            FireStateChanged(BootLoaderState.DISCONNECTED, String.Format("set target program counter @ address: 0x{0:X06}", address));
        }
        /// <summary>
        /// Same pattern as SetProgramCounter: no reply is awaited, and the state returns to
        /// DISCONNECTED after 100 ms.
        /// </summary>
        public void ForceTargetReset()
        {
            SendCommand(BslTargetResetCmd, TIMESPAN_INFINITE);
            Thread.Sleep(100);
            FireStateChanged(BootLoaderState.DISCONNECTED, String.Format("force target reset ..."));
        }
        #endregion
        #region private Members
        /// <summary>
        /// Stops the timer first so no callback fires on a closed port, then closes the port.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _timer.Dispose();
            if (_serialport.IsOpen)
            {
                _serialport.Close();
            }

            if (disposing)
            {
            }
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Takes the chunk holding both bytes at the reset vector and reads them as a little-endian
        /// word. Example: chunk at 0xFF80 with 128 bytes, vector 0xFFFE; offsets 126 and 127
        /// holding 0x00 and 0xC4 give 0xC400. A later matching chunk overrides an earlier one.
        /// </summary>
        private void FindProgramCounter()
        {
            if (uint.MaxValue != _resetVector)
            {
                foreach (DataChunk chunk in _flash_data)
                {
                    if (chunk.Address <= _resetVector && (chunk.Address + chunk.Data.Length) > _resetVector + 1)
                    {
                        _programCounter = (uint)chunk.Data[_resetVector - chunk.Address] +
                            ((uint)chunk.Data[_resetVector - chunk.Address + 1] << 8);
                    }
                }
            }
        }
        /// <summary>
        /// Any value outside the enum falls back to 9600 baud.
        /// </summary>
        private int GetBaudRate(BaudRates baudRate)
        {
            int result = 9600;
            switch (baudRate)
            {
                case BaudRates.BR19K2:
                    result = 19200;
                    break;
                case BaudRates.BR38K4:
                    result = 38400;
                    break;
                case BaudRates.BR57K6:
                    result = 57600;
                    break;
                case BaudRates.BR115K2:
                    result = 115200;
                    break;
                case BaudRates.BR9K6:
                default:
                    result = 9600;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Byte 0 equals CHANGE_BAUD_RATE and byte 1 is the target's rate code; a value outside the
        /// enum leaves byte 1 at 0.
        /// </summary>
        private byte[] ChangeBaudRateCmd(BaudRates baudRate)
        {
            byte[] data = new byte[2];
            data[0] = 0x52;
            switch (baudRate)
            {
                case BaudRates.BR9K6:
                    data[1] = 0x02;
                    break;
                case BaudRates.BR19K2:
                    data[1] = 0x03;
                    break;
                case BaudRates.BR38K4:
                    data[1] = 0x04;
                    break;
                case BaudRates.BR57K6:
                    data[1] = 0x05;
                    break;
                case BaudRates.BR115K2:
                    data[1] = 0x06;
                    break;
            }
            return data;
        }
        /// <summary>
        /// A rate change is done by closing and reopening the port. Both buffers are emptied so
        /// bytes sent or received at the old rate are not parsed, and an open failure is reported
        /// as ERROR instead of thrown.
        /// </summary>
        private void OpenSerialPort(int BaudRate)
        {
            if (_serialport.IsOpen)
            {
                _serialport.Close();
            }
            _serialport.BaudRate = BaudRate;
            _serialport.DataBits = 8;
            // Even Parity
            _serialport.Parity = Parity.Even;
            try
            {
                _serialport.Open();
                _serialport.DiscardInBuffer();
                _serialport.DiscardOutBuffer();
            }
            catch (Exception e)
            {
                FireStateChanged(BootLoaderState.ERROR, e.Message);
            }
        }

        /// <summary>
        /// The monitor is armed after the send, so a reply is always awaited within timespan unless
        /// it is TIMESPAN_INFINITE.
        /// </summary>
        private void SendCommand(byte[] command, int timespan)
        {
            _upi.SendCommand(command);
            if (TIMESPAN_INFINITE != timespan)
            {
                StartConnectionMonitor(timespan);
            }
        }

        #region UART Protocol Interface methods
        /// <summary>
        /// Interprets reply packets according to _command; packets arriving in any other step are
        /// ignored.
        /// </summary>
        private void Upi_PacketReceived(object sender, UARTProtocolInterface.PacketReceivedArgs e)
        {
            switch (_command)
            {
                case CommandState.BSL_VERSION:
                    if (CMD_RESP == e.Packet[0])
                    {
                        FireStateChanged(BootLoaderState.CONNECTED, CreateVersionResponse(e.Packet));
                    }
                    else if (MESSAGE == e.Packet[0])
                    {
                        FireStateChanged(BootLoaderState.ERROR, CreateBSLCoreResponseMessage(e.Packet[1]));
                    }
                    break;
                case CommandState.DELETE_FLASH:
                    // The erase succeeded only for a MESSAGE packet with status 0; anything else
                    // reports the status text as ERROR.
                    if ((MESSAGE == e.Packet[0]) && (0 == e.Packet[1]))
                    {
                        Thread.Sleep(100);
                        _progress = -1;
                        // send next packet
                        if (TriggerFlashCmd())
                        {
                            _command = CommandState.FLASH_CHUNK;
                            FireStateChanged(BootLoaderState.FLASHING, "flashing device");
                        }
                        else
                        {
                            FireStateChanged(BootLoaderState.OK, "flash successfully erased");
                            _command = CommandState.IDLE;
                        }
                    }
                    else
                    {
                        FireStateChanged(BootLoaderState.ERROR, CreateBSLCoreResponseMessage(e.Packet[1]));
                    }
                    break;
                case CommandState.FLASH_CHUNK:
                    if ((MESSAGE == e.Packet[0]) && (0 == e.Packet[1]))
                    {
                        // Example: with 40 chunks, the tenth acknowledge makes _count 10 and
                        // raises 25 percent.
                        _count++;
                        TriggerProgressEvent();
                        // send next packet
                        if (TriggerFlashCmd())
                        {
                            // stay in FLASH_CHUNK
                        }
                        else
                        {
                            _command = CommandState.IDLE;
                            FireStateChanged(BootLoaderState.OK, "device successfully flashed");
                        }
                    }
                    else
                    {
                        FireStateChanged(BootLoaderState.ERROR, CreateBSLCoreResponseMessage(e.Packet[1]));
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Sends the chunk at _count with a 1000 ms monitor. Returns false at the end of the array
        /// or at a chunk with no data, which ends flashing even if more chunks follow.
        /// </summary>
        private bool TriggerFlashCmd()
        {
            bool result = true;
            if (_count < _flash_data.Length)
            {
                DataChunk current = _flash_data[_count];
                if (0 < current.Data.Length)
                {
                    SendCommand(CreateRXDatablockCmd(current), 1000);
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// creates a flash command using the following format:
        /// +------+----------------------+---... ...---+
        /// | 0x10 | 24bit Address        | data chunk  |
        /// +------+------+------+--------+---... ...---+
        ///        low    middle  high
        /// </summary>
        /// <param name="chunk"></param>
        /// <returns></returns>
        private byte[] CreateRXDatablockCmd(DataChunk chunk)
        {
            // Example: address 0x00C400 becomes bytes 0x00, 0xC4, 0x00 after the command byte;
            // bits above 23 are dropped.
            byte[] data = new byte[4 + chunk.Data.Length];
            data[0] = RX_DATA_BLOCK_CMD;
            data[1] = (byte)(chunk.Address & 0xFF);
            data[2] = (byte)((chunk.Address >> 8) & 0xFF);
            data[3] = (byte)((chunk.Address >> 16) & 0xFF);
            Array.Copy(chunk.Data, 0, data, 4, chunk.Data.Length);
            return data;
        }

        /// <summary>
        /// The four bytes after the header form the version, so the packet must hold at least five
        /// bytes.
        /// </summary>
        private string CreateVersionResponse(byte[] packet)
        {
            return String.Format("v{0}.{1}.{2}.{3}", packet[1], packet[2], packet[3], packet[4]);
        }
        /// <summary>
        /// Maps the status byte of a MESSAGE packet; codes above 8 give an empty string.
        /// </summary>
        private static string CreateBSLCoreResponseMessage(byte v)
        {
            StringBuilder sb = new StringBuilder();
            switch (v)
            {
                case 0:
                    sb.Append("Operation Successful");
                    break;
                case 1:
                    sb.Append("Flash Write Check Failed");
                    break;
                case 2:
                    sb.Append("Flash Fail Bit Set");
                    break;
                case 3:
                    sb.Append("Voltage Change During Program");
                    break;
                case 4:
                    sb.Append("BSL Locked");
                    break;
                case 5:
                    sb.Append("BSL Password Error");
                    break;
                case 6:
                    sb.Append("Byte Write Forbidden");
                    break;
                case 7:
                    sb.Append("Unknown Command");
                    break;
                case 8:
                    sb.Append("Packet Length Exceeds Buffer Size");
                    break;
                default:
                    break;
            }
            return sb.ToString();
        }
        /// <summary>
        /// Maps the acknowledge byte from ResponseReceived; unlisted values are shown with their
        /// number.
        /// </summary>
        private static string CreateResponseDescription(byte ack)
        {
            StringBuilder result = new StringBuilder();
            switch (ack)
            {
                case 0x00:
                    result.Append("no error");
                    break;
                case 0x51:
                    result.Append("incorrect header");
                    break;
                case 0x52:
                    result.Append("incorrect checksum");
                    break;
                case 0x53:
                    result.Append("packet size zero");
                    break;
                case 0x54:
                    result.Append("packet size exceeds buffer");
                    break;
                case 0x55:
                    result.Append("unknown error");
                    break;
                case 0x56:
                    result.Append("unknown baud rate");
                    break;
                default:
                    result.AppendFormat("unhandeld error({0})", ack);
                    break;
            }
            return result.ToString();
        }
        /// <summary>
        /// Any acknowledge stops the monitor. After an acknowledged rate change, the step moves to
        /// BSL_VERSION with a 2000 ms monitor and the port is reopened at the new rate, so timer
        /// resends of the version request go out at that rate.
        /// </summary>
        private void Upi_ResponseReceived(object sender, UARTProtocolInterface.ResponseReceivedArgs e)
        {
            StopConnectionMonitor();
            if (0 == e.Response)
            {
                switch (_command)
                {
                    case CommandState.CHANGE_BAUD_RATE:
                        _command = CommandState.BSL_VERSION;
                        SendCommand(GetBslVersionCmd, 2000);
                        FireStateChanged(BootLoaderState.BAUDRATE, String.Format("Baudrate changed to {0} Baud", _desired_baud_rate));
                        OpenSerialPort(GetBaudRate(_desired_baud_rate));
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // A nonzero acknowledge leaves _command unchanged, and the monitor stays stopped.
                FireStateChanged(BootLoaderState.ERROR, CreateResponseDescription(e.Response));
            }
        }
        #endregion
        #region timer stuff
        /// <summary>
        /// The timer fires once after timespan unless StopConnectionMonitor runs first. A
        /// BSL_VERSION or CHANGE_BAUD_RATE command is resent every 2000 ms because each resend
        /// restarts the monitor, and a timeout ERROR is reported once.
        /// </summary>
        private void StartConnectionMonitor(int timespan)
        {
            _timer.Change(timespan, Timeout.Infinite);
        }
        private void StopConnectionMonitor()
        {
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }
        private void CreateUartPrototcolInterface()
        {
            _upi = new UARTProtocolInterface(_serialport);
            _upi.ResponseReceived += new UARTProtocolInterface.ResponseReceivedEventHandler(Upi_ResponseReceived);
            _upi.PacketReceived += new UARTProtocolInterface.PacketReceivedEventHandler(Upi_PacketReceived);
        }
        /// <summary>
        /// Runs on a thread-pool thread. Connection steps are resent, which rearms the timer; erase
        /// and write timeouts report ERROR but keep _command, so a late reply can still advance the
        /// sequence.
        /// </summary>
        private void _timer_Elapsed(object sender)
        {
            switch (_command)
            {
                case CommandState.CHANGE_BAUD_RATE:
                    SendCommand(ChangeBaudRateCmd(_desired_baud_rate), 2000);
                    break;
                case CommandState.BSL_VERSION:
                    SendCommand(GetBslVersionCmd, 2000);
                    break;
                case CommandState.DELETE_FLASH:
                    FireStateChanged(BootLoaderState.ERROR, "Flash mass erase timeout ...");
                    break;
                case CommandState.FLASH_CHUNK:
                    FireStateChanged(BootLoaderState.ERROR, "Flash writing chunk timeout ...");
                    break;
                case CommandState.IDLE:
                    FireStateChanged(BootLoaderState.ERROR, "UART protocol interface already idle ...");
                    break;
                default:
                    FireStateChanged(BootLoaderState.ERROR, "UART protocol interface unknown error ...");
                    _command = CommandState.IDLE;
                    break;
            }
        }
        #endregion
        /// <summary>
        /// _state is updated before handlers run so that State read inside a handler already shows
        /// the new value.
        /// </summary>
        private void FireStateChanged(BootLoaderState NewState, string message)
        {
            _state = NewState;
            if (null != StateChangedEvent)
            {
                StateChangedEvent(this, new StateChangedArgs(_state, message));
            }
        }
        private void FireProgressChanged()
        {
            if (null != ProgressEvent)
            {
                ProgressEvent(this, new ProgressArgs(_progress));
            }
        }
        private byte[] CreateLoadPCCommand(uint address)
        {
            byte[] data = new byte[4];
            data[0] = LOAD_PC_CMD;
            data[1] = (byte)(address & 0xFF);
            data[2] = (byte)((address >> 8) & 0xFF);
            data[3] = (byte)((address >> 16) & 0xFF);
            return data;
        }
        /// <summary>
        /// Multiplies in ulong so _count * 100 cannot overflow, and raises Progress only when the
        /// integer percentage changes. Example: 3 chunks give 33, 66, 100.
        /// </summary>
        private void TriggerProgressEvent()
        {
            int newProgress = (int)((_count * 100UL) / (ulong)_flash_data.Length);
            if (_progress != newProgress)
            {
                _progress = newProgress;
                FireProgressChanged();
            }
        }
        #endregion

        #region getter
        public BootLoaderState State
        {
            get { return _state; }
        }
        public int ProgressValue
        {
            get
            {
                return _progress;
            }
        }
        /// <summary>
        /// Must be set before Flash, because FindProgramCounter reads it during Flash.
        /// </summary>
        public uint ResetVectorAddr
        {
            get
            {
                return _resetVector;
            }
            set
            {
                _resetVector = value;
            }
        }
        /// <summary>
        /// Stays uint.MaxValue until a flashed image contains both bytes at the reset vector.
        /// </summary>
        public uint ProgramCounter
        {
            get
            {
                return _programCounter;
            }
        }
        #endregion

    }
}

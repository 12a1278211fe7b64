/*
 * Updates the device firmware over an FTDI USB serial link, driven through the D2XX driver DLL and
 * the device's serial bootstrap loader. runBootloader creates a fresh instance and runs the steps
 * in order: FTD_OpenComPort sets the normal line (115200 baud, no parity), BootloaderStart sends
 * the start-loader command and drops the host to 9600 baud with even parity,
 * BootloaderStartFlashing raises both ends to 115200, reads the image file, mass-erases and sends
 * each chunk as a data block, BootloaderFinished leaves the loader and restores the normal line,
 * and FTD_ClosePort releases the handle. The steps share the handle in m_hPort, the
 * bootloader_loaded flag that gates the later steps, and the chunk list with its position _count,
 * while the static flashProgress reports progress.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Telveren.TI;
using RENRIDOR.Core.Application.EV;
using System.IO.Ports;
using Telveren;
using System.Windows.Forms;

namespace MAEV1Communication
{
    public partial class MAEV1Bootloader 
    {
        #region TI bootloader defining constants
        /// <summary>
        /// First byte of every data block command built by CreateRXDatablockCmd; the loader command
        /// bytes in the Bootloader class take the same first position in their tokens.
        /// </summary>
        private const byte RX_DATA_BLOCK_CMD = 0x10;
        #endregion

        #region Exposed class methods prototyping
        /// <summary>
        /// Entry points of the FTDI D2XX driver DLL; each returns an FT_STATUS where only FT_OK (0)
        /// means success, and the device handle is carried as the uint stored in m_hPort.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        private unsafe static extern FT_STATUS FT_ListDevices(void* pvArg1, void* pvArg2, uint dwFlags);

        /// <summary>
        /// Overload that passes the first argument as a plain number instead of a pointer, for the
        /// list modes where that argument is an index.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        private unsafe static extern FT_STATUS FT_ListDevices(uint pvArg1, void* pvArg2, uint dwFlags);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Open(uint uiPort, ref uint ftHandle);

        [DllImport("FTD2XX.dll")]
        unsafe private static extern FT_STATUS FT_OpenEx(void* pvArg1, uint dwFlags, ref uint ftHandle);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Close(uint ftHandle);

        [DllImport("FTD2XX.dll")]
        unsafe private static extern FT_STATUS FT_Read(uint ftHandle, void* lpBuffer, uint dwBytesToRead, ref uint lpdwBytesReturned);

        [DllImport("FTD2XX.dll")]
        unsafe private static extern FT_STATUS FT_Write(uint ftHandle, void* lpBuffer, uint dwBytesToWrite, ref uint lpdwBytesWritten);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetBaudRate(uint ftHandle, uint dwBaudRate);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetDataCharacteristics(uint ftHandle, byte uWordLength, byte uStopBits, byte uParity);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetFlowControl(uint ftHandle, char usFlowControl, byte uXon, byte uXoff);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetDtr(uint ftHandle);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_ClrDtr(uint ftHandle);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetRts(uint ftHandle);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_ClrRts(uint ftHandle);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_GetModemStatus(uint ftHandle, ref uint lpdwModemStatus);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetChars(uint ftHandle, byte uEventCh, byte uEventChEn, byte uErrorCh, byte uErrorChEn);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_Purge(uint ftHandle, uint dwMask);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetTimeouts(uint ftHandle, uint dwReadTimeout, uint dwWriteTimeout);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_GetQueueStatus(uint ftHandle, ref uint lpdwAmountInRxQueue);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetBreakOn(uint ftHandle);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetBreakOff(uint ftHandle);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_GetStatus(uint ftHandle, ref uint lpdwAmountInRxQueue, ref uint lpdwAmountInTxQueue, ref uint lpdwEventStatus);

        [DllImport("FTD2XX.dll")]
        unsafe private static extern FT_STATUS FT_SetEventNotification(uint ftHandle, uint dwEventMask, void* pvArg);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_ResetDevice(uint ftHandle);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetDivisor(uint ftHandle, char usDivisor);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_GetLatencyTimer(uint ftHandle, ref byte pucTimer);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetLatencyTimer(uint ftHandle, byte ucTimer);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_GetBitMode(uint ftHandle, ref byte pucMode);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetBitMode(uint ftHandle, byte ucMask, byte ucEnable);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_SetUSBParameters(uint ftHandle, uint dwInTransferSize, uint dwOutTransferSize);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_ResetPort(uint ftHandle);

        [DllImport("FTD2XX.dll")]
        private static extern FT_STATUS FT_CyclePort(uint ftHandle);
        #endregion

        #region FTDI device parameters declarations
        public const uint FT_BAUD_300 = 300;
        public const uint FT_BAUD_600 = 600;
        public const uint FT_BAUD_1200 = 1200;
        public const uint FT_BAUD_2400 = 2400;
        public const uint FT_BAUD_4800 = 4800;
        public const uint FT_BAUD_9600 = 9600;
        public const uint FT_BAUD_14400 = 14400;
        public const uint FT_BAUD_19200 = 19200;
        public const uint FT_BAUD_38400 = 38400;
        public const uint FT_BAUD_57600 = 57600;
        public const uint FT_BAUD_115200 = 115200;
        public const uint FT_BAUD_230400 = 230400;
        public const uint FT_BAUD_460800 = 460800;
        public const uint FT_BAUD_921600 = 921600;

        /// <summary>
        /// Flag bits for FT_ListDevices; FTD_OpenComPort masks FT_LIST_ALL out of dwListDescFlags
        /// and opens by index 0 when nothing else is left, otherwise by description.
        /// </summary>
        public const uint FT_LIST_NUMBER_ONLY = 0x80000000;
        public const uint FT_LIST_BY_INDEX = 0x40000000;
        public const uint FT_LIST_ALL = 0x20000000;

        public const uint FT_OPEN_BY_SERIAL_NUMBER = 0x00000001;
        public const uint FT_OPEN_BY_DESCRIPTION = 0x00000002;

        public const byte FT_BITS_8 = (byte)8;
        public const byte FT_BITS_7 = (byte)7;
        public const byte FT_BITS_6 = (byte)6;
        public const byte FT_BITS_5 = (byte)5;

        public const byte FT_STOP_BITS_1 = (byte)0;
        public const byte FT_STOP_BITS_1_5 = (byte)1;
        public const byte FT_STOP_BITS_2 = (byte)2;

        public const byte FT_PARITY_NONE = (byte)0;
        public const byte FT_PARITY_ODD = (byte)1;
        public const byte FT_PARITY_EVEN = (byte)2;
        public const byte FT_PARITY_MARK = (byte)3;
        public const byte FT_PARITY_SPACE = (byte)4;

        public const UInt16 FT_FLOW_NONE = (UInt16)(0x0000);
        public const UInt16 FT_FLOW_RTS_CTS = (UInt16)(0x0100);
        public const UInt16 FT_FLOW_DTR_DSR = (UInt16)(0x0200);
        public const UInt16 FT_FLOW_XON_XOFF = (UInt16)(0x0400);

        /// <summary>
        /// Separate bits, so FT_PURGE_RX | FT_PURGE_TX (3) clears both buffers in one call.
        /// </summary>
        public const byte FT_PURGE_RX = 1;
        public const byte FT_PURGE_TX = 2;

        public const uint FT_EVENT_RXCHAR = 1;
        public const uint FT_EVENT_MODEM_STATUS = 2;
        #endregion

        #region MAEV1 protocol additional constants
        public const int TOKEN_SIZE = 1;
        public const int LENGTH_SIZE = 2;
        public const int CHECKSUM_SIZE = 2;
        public const int SNR_SIZE = 12;
        public const int TNR_SIZE = 8;
        public const int BEZ_SIZE = 64;
        public const int HW_SIZE = 6;
        public const int SW_SIZE = 8;
        public const int PRC_SIZE = 6;
        /// <summary>
        /// HEADER_SIZE is TOKEN_SIZE plus LENGTH_SIZE (1 + 2), TAIL_SIZE equals CHECKSUM_SIZE, and
        /// OVERHEAD_SIZE is their sum, 3 + 2 = 5 bytes around each payload.
        /// </summary>
        public const int HEADER_SIZE = 3;
        public const int TAIL_SIZE = 2;
        public const int OVERHEAD_SIZE = 5;

        /// <summary>
        /// Milliseconds, passed to FT_SetTimeouts by FTD_OpenComPort; FTD_ClosePort also sleeps for
        /// FT_WRITE_TIMEOUT before closing.
        /// </summary>
        public const int FT_WRITE_TIMEOUT = 2000;
        public const int FT_READ_TIMEOUT = 10000;
        #endregion

        #region Internal bootloader methods declarations
        /// <summary>
        /// Only the bits other than FT_LIST_ALL are looked at when opening; zero selects FT_Open on
        /// device index 0.
        /// </summary>
        protected uint dwListDescFlags;			// Defines the behavior of the port opening
        /// <summary>
        /// Zero means no open handle: FTD_OpenComPort opens only when it is zero, and FTD_ClosePort
        /// sets it back to zero.
        /// </summary>
        protected uint m_hPort;
        // Serial port handles

        protected Thread pThreadRead;			// Pointer to read thread
        protected Thread pThreadWrite;			// Pointer to write thread
        protected bool fContinue;					// Set by us to indicate to thread that it can continue or should stop

        /// <summary>
        /// UInt32.MaxValue marks the reset vector as unknown, in which case FindProgramCounter
        /// returns at once and _programCounter keeps its own MaxValue marker.
        /// </summary>
        private UInt32 _resetVector = UInt32.MaxValue;
        private UInt32 _programCounter = UInt32.MaxValue;
        /// <summary>
        /// Index of the next chunk in _flash_data that TriggerFlashCmd will send; it advances only
        /// after a block gets a reply.
        /// </summary>
        private uint _count;
        /// <summary>
        /// Set by TriggerFlashCmd when a block gets no reply; BootloaderStartFlashing returns its
        /// negation.
        /// </summary>
        private bool _flashFailed;
        private DataChunk[] _flash_data;
        private float calculatedFlashProgress = 0f;
        /// <summary>
        /// Percentage for the running update, -1 before any block; public and static, so it can be
        /// read without the instance that runBootloader creates. TriggerFlashCmd moves it toward
        /// the share of chunks sent.
        /// </summary>
        public static long flashProgress = -1;
        /// <summary>
        /// Set by BootloaderStart and cleared by BootloaderFinished; BootloaderStartFlashing and
        /// BootloaderFinished only log and return false unless it is set.
        /// </summary>
        private bool bootloader_loaded = false;
        //// COMM SETTINGS
        public class Bootloader
        {
            // PARAMETERS
            public const byte BSL_ID = 0x80;

            // COMMANDS
            public const byte BSL_MASS_ERASE_CMD = 0x15;
            /// <summary>
            /// Command bytes go first in the token passed to SendBootloaderProtocol together with
            /// BSL_ID; a BAUDRATE_ value is the argument byte that follows CHANGE_BAUDRATE.
            /// </summary>
            public const byte BSL_VERSION = 0x19;
            public const byte EXIT_BOOTLOADER = 0x1C;
            public const byte CHANGE_BAUDRATE = 0x52;
            public const byte BAUDRATE_9K6 = 0x02;
            public const byte BAUDRATE_115K2 = 0x06;
            public const byte START_BOOTLOADER = 0x7D;
            public const byte WRITE = 0x80;
        };
        private SerialPort port;
        static System.Threading.Timer timer;
        private StringComparer stringComparer = StringComparer.OrdinalIgnoreCase;
        private object readLock = new object();
        private Boolean running;
        private int i = 0;
        private bool usb_removed;

        private bool hex_data = false;
        private bool only_commands = false;
        private String message;
        private String data;
        private byte[] buffer = new byte[1024];
        /// <summary>
        /// The CP_State, CP_Error and PP_State flags use separate bits (0 to 3, 4 to 6 and 7 to
        /// 11), so one of each can be OR-ed into a single 16-bit word without collisions.
        /// </summary>
        enum PP_State : UInt16 { PP_State_NC = (1 << 7), PP_State_13A = (1 << 8), PP_State_20A = (1 << 9), PP_State_32A = (1 << 10), PP_State_63A = (1 << 11) }; // Statemachine Error
        enum CP_State : UInt16 { CP_State_A = (1 << 0), CP_State_B = (1 << 1), CP_State_C = (1 << 2), CP_State_D = (1 << 3) }; // Statemachine Error
        enum CP_Error : UInt16 { CP_Error_E = (1 << 4), CP_Error_DiSh = (1 << 5), CP_Error_PeOp = (1 << 6) }; // Statemachine Error

        /// <summary>
        /// Plain sequential values 0 to 4, one state at a time, unlike the bit-flag type below.
        /// </summary>
        enum Error_Simulation_State : UInt64 // Errors Simulation
        {
            TEST_STATE_IDLE = 0,
            TEST_STATE_ACTIVE,
            TEST_STATE_PASSED,
            TEST_STATE_FAILED,
            TEST_STATE_ERROR
        };

        /// <summary>
        /// Bit flags 0 to 14, so several simulated errors can be combined in one value; EV_NO_ERROR
        /// is the empty set.
        /// </summary>
        enum Error_Simulation_Type : UInt64 // Errors Simulation
        {
            EV_NO_ERROR = 0,
            EV_Error_MODE_E_disconnect = (1 << 0),
            EV_Error_PE_OPEN_disconnect = (1 << 1),
            EV_Error_DI_Sh_disconnect = (1 << 2),
            EV_Error_MODE_E_time = (1 << 3),
            EV_Error_PE_OPEN_time = (1 << 4),
            EV_Error_DI_Sh_time = (1 << 5),
            EV_ERROR_L1_disconnect = (1 << 6),
            EV_ERROR_L2_disconnect = (1 << 7),
            EV_ERROR_L3_disconnect = (1 << 8),
            EV_ERROR_N_disconnect = (1 << 9),
            EV_ERROR_PE_disconnect = (1 << 10),
            EV_ERROR_L_Schuko_disconnect = (1 << 11),
            EV_ERROR_N_Schuko_disconnect = (1 << 12),
            EV_ERROR_L_PE_PRIM_SHORT = (1 << 13),
            EV_ERROR_L_PE_PRIM_SHORT_IN_OP = (1 << 14)
        };

        /// <summary>
        /// Values follow the D2XX return codes in order from FT_OK = 0, so the declaration order
        /// must not change.
        /// </summary>
        enum FT_STATUS
        {
            FT_OK = 0,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            FT_DEVICE_NOT_OPENED_FOR_ERASE,
            FT_DEVICE_NOT_OPENED_FOR_WRITE,
            FT_FAILED_TO_WRITE_DEVICE,
            FT_EEPROM_READ_FAILED,
            FT_EEPROM_WRITE_FAILED,
            FT_EEPROM_ERASE_FAILED,
            FT_EEPROM_NOT_PRESENT,
            FT_EEPROM_NOT_PROGRAMMED,
            FT_INVALID_ARGS,
            FT_OTHER_ERROR
        };

        private static string _selectFile = "Please select a file";
        #endregion

        public MAEV1Bootloader()
        {
        
        }

        #region MAEV1 low-level communication methods
        // COMMUNICATION METHODS

        private unsafe bool FTD_OpenComPort(string portname = "FTD0")
        {
            // Opens the device only when m_hPort is zero; status starts as FT_OTHER_ERROR, so a
            // call while a handle is already open returns false without touching the port. On
            // success the line gets 115200 baud, 8 data bits, one stop bit, no parity and no flow
            // control, both buffers are purged and the timeouts become 10 s read and 2 s write;
            // any exception also yields false.
            bool bRetVal = false;

            try
            {
                Thread.Sleep(500);
                UInt32 temp, temp2;
                System.Text.ASCIIEncoding AChars = new System.Text.ASCIIEncoding();
                FT_STATUS status = FT_STATUS.FT_OTHER_ERROR;

                if (m_hPort == 0)
                {
                    // open port based on current list mode setting
                    temp = dwListDescFlags & (~FT_LIST_ALL);
                    // With no list mode bits left it opens the first device by index; otherwise it
                    // opens by description through FT_OpenEx, using the ASCII bytes held in
                    // byteName.
                    if (temp == 0)
                    {
                        temp2 = 0;
                        status = FT_Open(temp2, ref m_hPort);
                    }
                    else
                    {
                        temp2 = FT_OPEN_BY_DESCRIPTION;

                        byte[] byteName = AChars.GetBytes(portname);
                        byteName = AChars.GetBytes("MA EV 1");

                        // fixed pins the managed array so the driver gets a stable pointer for the
                        // duration of the call.
                        fixed (byte* BufferPtr = byteName)
                        {
                            status = FT_OpenEx(BufferPtr, temp2, ref m_hPort);
                        }
                    }
                }

                if (status == FT_STATUS.FT_OK)
                {
                    // set baud rate
                    status = FT_SetBaudRate(m_hPort, FT_BAUD_115200);

                    // set bits, stopbits, parity, breaktype
                    status = FT_SetDataCharacteristics(m_hPort, FT_BITS_8, FT_STOP_BITS_1, FT_PARITY_NONE);

                    // set flow control    
                    status = FT_SetFlowControl(m_hPort, (char)FT_FLOW_NONE, 0, 0);

                    // purge rx and tx buffers   
                    status = FT_Purge(m_hPort, FT_PURGE_RX | FT_PURGE_TX);

                    // set read timeout to 10 sec, write timeout to 2 sec   
                    status = FT_SetTimeouts(m_hPort, FT_READ_TIMEOUT, FT_WRITE_TIMEOUT);

                    // fContinue is set true once the line is configured, and FTD_ClosePort clears
                    // it before closing.
                    fContinue = true;

                    bRetVal = true;
                    Globals.Logger.Debug("FTD_OpenComPort: Successfully Open");
                    Thread.Sleep(500);
                }
                else
                {

                    bRetVal = false;
                }
            }
            catch
            {
                if (port != null)
                    port = null;
                bRetVal = false;
            }	// end of TRY Block

            return (bRetVal);

        }

        /// <summary>
        /// Clears fContinue, then waits FT_WRITE_TIMEOUT (2000 ms) before FT_Close, giving anything
        /// that watches fContinue time to stop; resetting m_hPort to 0 lets FTD_OpenComPort open
        /// again later. Exceptions are logged, not rethrown.
        /// </summary>
        private void FTD_ClosePort()
        {
            try
            {
                Globals.Logger.Debug("FTP_ClosePort: Start");

                fContinue = false;
                Thread.Sleep(FT_WRITE_TIMEOUT);
                FT_Close(m_hPort);
                m_hPort = 0;
                Thread.Sleep(500);
                Globals.Logger.Debug("FTP_ClosePort: End");
            }
            catch (Exception e)
            {
                Globals.Logger.LogException(e);
            }	// end of TRY block

            return;
        }

        #endregion

        #region MAEV1 protocol commands, MAEV1-specific

        // MAEV1 public methods
        public static bool runBootloader(string filename)
        {
            // Raises the stop flag of MAEV1communication and waits 4 s before this class opens the
            // device itself; flashProgress is reset so a reader sees -1 until the first block.
            MAEV1communication.Maev1StopCommunicator = true;
            flashProgress = -1;

            Thread.Sleep(4000);

            bool bStartReturn = false;
            MAEV1Bootloader ap_bootloader = new MAEV1Bootloader();
            // Steps run strictly in order: open, enter bootloader, flash, exit, close. Any step
            // that fails after the port opens closes it and returns at once.
            bStartReturn = ap_bootloader.FTD_OpenComPort();

            if (!bStartReturn)
            {
                return bStartReturn;
            }
            bStartReturn = ap_bootloader.BootloaderStart();

            if (!bStartReturn)
            {
                ap_bootloader.FTD_ClosePort();
                return bStartReturn;
            }
            
            bStartReturn = ap_bootloader.BootloaderStartFlashing(filename);
            if (!bStartReturn)
            {
                ap_bootloader.FTD_ClosePort();
                return bStartReturn;
            }

            bStartReturn = ap_bootloader.BootloaderFinished();
            if (!bStartReturn)
            {
                ap_bootloader.FTD_ClosePort();
                return bStartReturn;
            }

            ap_bootloader.FTD_ClosePort();
            if (!bStartReturn)
            {
                return bStartReturn;
            }

            return bStartReturn;
        }
        
        public bool BootloaderStart()
        {
            bool bStartReturn = false;

            #region Calculate Bootloader Command and Send 
            byte[] Token = new byte[0];

            // The command byte is WRITE | START_BOOTLOADER = 0xFD with an empty token; the reply
            // is not examined, so this method returns true unless something throws.
            byte[] bootloader_data = SendProtocol((byte)(Bootloader.WRITE | Bootloader.START_BOOTLOADER), Token, false, 5);
            bStartReturn = true;
            #endregion

            Globals.Logger.Debug("MA EV 1: Finished Sending Bootloader Command");
            bootloader_loaded = true;

            // After a 100 ms pause the host side moves to 9600 baud with even parity and short 50
            // ms read timeouts, the settings with which the next loader command is sent.
            Thread.Sleep(100);

            FT_SetBaudRate(m_hPort, FT_BAUD_9600);
            FT_SetDataCharacteristics(m_hPort, FT_BITS_8, FT_STOP_BITS_1, FT_PARITY_EVEN);

            // set read timeout to 50 ms, write timeout to 1 sec   
            FT_SetTimeouts(m_hPort, 50, 1000);

            return bStartReturn;
        }

        public bool BootloaderStartFlashing(string filename)
        {
            bool bStartReturn = false;

            if (bootloader_loaded)
            {
                Globals.Logger.Debug("MA EV 1: Start Flashing");
                #region Send Baudrate Command
                // The device is told to change to 115200 while both ends still run at 9600; only
                // after 100 ms does the host switch its own baud rate, so both ends match for the
                // next command.
                byte[] Token1 = new byte[2];
                Token1[0] = Bootloader.CHANGE_BAUDRATE;
                Token1[1] = Bootloader.BAUDRATE_115K2;
                byte[] bootloader_data = SendBootloaderProtocol(Bootloader.BSL_ID, Token1, false, 20);            
                #endregion

                Thread.Sleep(100);

                FT_SetBaudRate(m_hPort, FT_BAUD_115200);
                FT_SetDataCharacteristics(m_hPort, FT_BITS_8, FT_STOP_BITS_1, FT_PARITY_EVEN);

                // set read timeout to 50 ms, write timeout to 1 sec   
                FT_SetTimeouts(m_hPort, 50, 1000);

                #region Request BSL Version
                byte[] Token2 = new byte[1];
                Token2[0] = Bootloader.BSL_VERSION;
                bootloader_data = SendBootloaderProtocol(Bootloader.BSL_ID, Token2, false, 20);            

                Thread.Sleep(1);
                #endregion

                #region Trigger flash
                flashProgress = -1;

                // A null result or an empty array ends this method with false before the mass
                // erase command is sent.
                _flash_data = TITxtFileReader.ReadEnBloc(filename ,true);

                if (_flash_data == null)
                {
                    Globals.Logger.Debug("MA EV 1: No valid file for the update");
                    return false;
                }

                if (0 < _flash_data.Length)
                {
                    // _count restarts at the first chunk, and FindProgramCounter runs here because
                    // it needs _flash_data loaded.
                    _count = 0;
                    FindProgramCounter();
                }
                else
                {
                    Globals.Logger.Debug("MA EV 1: No software inside the update file");
                    return false;
                }
                #endregion

                #region Mass erase command
                byte[] Token3 = new byte[1];
                Token3[0] = Bootloader.BSL_MASS_ERASE_CMD;
                bootloader_data = SendBootloaderProtocol(Bootloader.BSL_ID, Token3, false, 20);            
                Thread.Sleep(1);
                #endregion

                #region Flashing

                while (TriggerFlashCmd());
                #endregion

                // The loop above calls TriggerFlashCmd until it returns false. A zero-length chunk
                // ends the loop without setting _flashFailed, so the result is then true even if
                // chunks after it were not sent.
                bStartReturn = !_flashFailed;
            }
            
            else
            {
                Globals.Logger.Debug("MA EV 1: Flashing - Not in Booloader Mode");
                bStartReturn = false;
            }
            Globals.Logger.Debug("MA EV 1: Flashing - Finished");

            return bStartReturn;
        }

        /// <summary>
        /// Sends EXIT_BOOTLOADER without examining the reply, then restores the normal line
        /// settings of FTD_OpenComPort (115200, no parity), purges both buffers, uses a 10 ms read
        /// timeout and waits 1 s. bootloader_loaded is cleared first, so a second call only logs
        /// and returns false.
        /// </summary>
        public bool BootloaderFinished()
        {
            bool bStartReturn = false;

            if (bootloader_loaded)
            {   // Perform reset command for ending Bootloader mode
                #region Trigger BSL reset
                byte[] Token3 = new byte[1];
                Token3[0] = Bootloader.EXIT_BOOTLOADER;
                byte[] bootloader_data = SendBootloaderProtocol(Bootloader.BSL_ID, Token3, false, 20);            

                bootloader_loaded = false;

                FT_SetBaudRate(m_hPort, FT_BAUD_115200);
                FT_SetDataCharacteristics(m_hPort, FT_BITS_8, FT_STOP_BITS_1, FT_PARITY_NONE);
                FT_Purge(m_hPort, FT_PURGE_RX | FT_PURGE_TX);
                FT_SetTimeouts(m_hPort, 10, 1000);
                #endregion
                Globals.Logger.Debug("MA EV 1: Finished with Updating MA EV 1");
                Thread.Sleep(1000);

                bStartReturn = true;
            }
            else
            {
                Globals.Logger.Debug("MA EV 1: Finished - Not in Booloader Mode");
            }
            return bStartReturn;
        }
        #endregion

        #region TI bootloader helper functions
        /// <summary>
        /// Finds the chunk whose address range holds _resetVector and reads the 16-bit word there,
        /// low byte first. Example: a chunk at 0x1000 with _resetVector 0x1004, Data[4] = 0x34 and
        /// Data[5] = 0x12 gives (0x12 &lt;&lt; 8) + 0x34 = 0x1234. Every matching chunk is read, so
        /// the last match wins.
        /// </summary>
        private void FindProgramCounter()
        {
            if (UInt32.MaxValue == _resetVector)
            {
                return;
            }

            foreach (DataChunk chunk in _flash_data)
            {

                if ((chunk.Address <= _resetVector) &&
                   ((chunk.Address + (UInt32)chunk.Data.Length) >= (_resetVector + 1)))
                {
                    _programCounter = (UInt32)(chunk.Data[_resetVector - chunk.Address] +
                                     (chunk.Data[_resetVector - chunk.Address + 1] << 8));
                }
            }
        }

        /// <summary>
        /// Byte-wise CRC-16 with polynomial 0x1021 (the x &lt;&lt; 12, x &lt;&lt; 5 and x terms)
        /// and start value 0xFFFF, over the first length bytes of data. Example for the single byte
        /// 0x00: x = 0xFF ^ 0x00 = 0xFF, x ^= 0x0F gives 0xF0, and crc = 0xFF00 ^ 0x0000 ^ 0x1E00 ^
        /// 0x00F0 = 0xE1F0. For length 0 it returns 0xFFFF.
        /// </summary>
        public static UInt16 CalculateChecksum(byte[] data, UInt16 length)
        {
            UInt16 crc = 0xFFFF;		// Start value for CRC16

            for (UInt16 i = 0; i < length; ++i)
            {
                byte x = (byte)(((crc >> 8) ^ data[i]) & 0xFF);
                x ^= (byte)(x >> 4);
                // crc << 8 is computed as int, so the cast to UInt16 drops the bits shifted past
                // bit 15.
                crc = (UInt16)((crc << 8) ^ ((UInt16)(x << 12)) ^ ((UInt16)(x << 5)) ^ ((UInt16)x));
            }
            return crc;
        }

        /// <summary>
        /// Sends one chunk per call and returns true while the loop should go on; it returns false
        /// after the last chunk, at a zero-length chunk, or when the block gets no reply.
        /// </summary>
        private bool TriggerFlashCmd()
        {
            bool RetFlashing = true;
            if (_count < _flash_data.Length)
            {
                DataChunk chunk = _flash_data[_count];

                if (0 < chunk.Data.Length)
                {
                    // Progress uses _count before the send, so it stays below 100. flashProgress
                    // climbs by at most one per block while below it: with 50 chunks (2 % each) it
                    // reads 0, 1, 2 and so on and ends at 49, while with 200 chunks it keeps pace.
                    calculatedFlashProgress = ((float)_count / _flash_data.Length)*100;
                    if (calculatedFlashProgress > flashProgress)
                    {
                        flashProgress++;
                    }
                    #region Using old implementation of protocol
                    byte[] data = SendBootloaderProtocol(Bootloader.BSL_ID, CreateRXDatablockCmd(chunk), false, 20);            
                    // A block that is not acknowledged or that the BSL reports as failed (no reply
                    // from SendBootloaderProtocol) ends flashing, and the flash counts as failed.
                    if (data == null)
                    {
                        _flashFailed = true;
                        RetFlashing = false;
                    }
                    else
                    {
                        _count++;
                    }
                    #endregion

                }
                else  // Empty chunk, stop flashing
                {
                    RetFlashing = false;
                }
            }
            else
            {
                RetFlashing = false;
            }
            return (RetFlashing);
        }

        /// <summary>
        /// Builds the block command: byte 0 is RX_DATA_BLOCK_CMD, bytes 1 to 3 hold the low 24 bits
        /// of the address, low byte first, and the data follows. Example: address 0x012345 with 3
        /// data bytes gives 0x10, 0x45, 0x23, 0x01 and then the three bytes, 7 bytes in all;
        /// address bits above bit 23 are dropped.
        /// </summary>
        private byte[] CreateRXDatablockCmd(DataChunk chunk)
        {
            byte[] cmd = new byte[(4 + chunk.Data.Length)];
            cmd[0] = RX_DATA_BLOCK_CMD;
            cmd[1] = (byte)(chunk.Address & 0xFF);
            cmd[2] = (byte)((chunk.Address >> 8) & 0xFF);
            cmd[3] = (byte)((chunk.Address >> 16) & 0xFF);

            Array.Copy(chunk.Data, 0, cmd, 4, chunk.Data.Length);

            return (cmd);
        }


        #endregion
    }
}

using System;
using System.Collections.Generic;
#if NETCF
using Briberen.Win32;
#endif

using System.Text;
using System.Runtime.Serialization.Formatters;
using System.Linq;

using InTheHand.Net;
using InTheHand.Net.Sockets;
using InTheHand.Net.Bluetooth;


using Telveren.Bluetooth;
using Telveren;

using System.Runtime.InteropServices;
using Briberen.Bluetooth;

namespace Briberen
{
    /// <summary>
    /// Platform specific implementations for a windows CE device
    /// </summary>
    public class CeEnvironment : SystemEnvironment
    {
        #region KeyEvents

        const int CONTRASTCOMMAND = 6149;

        private const byte VK_RETURN    = 0x0D;
        private const uint KEYEVENTF_KEYUP = 0x0002;
       
        #endregion

        const string CRLF = "\r\n";


        #region P/Invoked functions
        #region WinCE 
        [DllImport("coredll.dll", SetLastError = false)]
        extern static void GetSystemTime(ref SYSTEMTIME lpSystemTime);
        [DllImport("coredll.dll", SetLastError = false)]
        extern static void GetLocalTime(ref SYSTEMTIME lpSystemTime);


        [DllImport("coredll.dll", EntryPoint = "SetSystemPowerState", SetLastError = true)]
        extern static int SetSystemPowerState(string psState, int StateFlags, int Options);



        [DllImport("coredll.dll", SetLastError = false)]
        extern static uint SetSystemTime(ref SYSTEMTIME lpSystemTime);
        [DllImport("coredll.dll", SetLastError = false)]
        extern static uint SetLocalTime(ref SYSTEMTIME lpSystemTime);
    	[DllImport("coredll.dll", EntryPoint = "GetTimeZoneInformation", CharSet = CharSet.Auto, SetLastError = false)]
		extern static int GetTimeZoneInformation(out TimeZoneInformation lpTimeZoneInformation);

		[DllImport("coredll.dll", EntryPoint = "SetTimeZoneInformation", CharSet = CharSet.Auto, SetLastError = false)]
		extern static bool SetTimeZoneInformation(ref TimeZoneInformation lpTimeZoneInformation);

        [DllImport("coredll.dll", EntryPoint = "SetWindowsHookEx")]
        extern static IntPtr SetWindowsHookEx(int idHook, SystemEnvironment.KeyboardHookProc callback, IntPtr hInstance, uint threadId);

        [DllImport("coredll.dll", EntryPoint = "UnhookWindowsHookEx")]
        extern static bool UnhookWindowsHookEx(IntPtr hInstance);

        [DllImport("coredll.dll", EntryPoint = "CallNextHookEx")]
        extern static int CallNextHookEx(IntPtr idHook, int nCode, int wParam, ref KeyboardHookStruct lParam);

        [DllImport("coredll.dll", EntryPoint = "LoadLibrary")]
        extern static IntPtr LoadLibrary(string lpFileName);


        [DllImport("coredll.dll", EntryPoint = "LoadKeyboardLayout", CharSet = CharSet.Auto, SetLastError = true)]
        extern static long LoadKeyboardLayout(
            string pwszKLID,
             uint Flags);


        [DllImport("coredll.dll", EntryPoint = "GetDC", SetLastError = true)]
        extern static IntPtr GetDC(IntPtr ptr);

        [DllImport("coredll.dll", EntryPoint = "ExtEscape", SetLastError = true)]
        extern static int ExtEscape(
          IntPtr hdc,
           int    nEscape,
           int    cbInput,
           byte[]  plszInData,
           int    cbOutput,
           IntPtr  lpszOutData
        );

        [DllImport("coredll.dll", EntryPoint = "mouse_event")]
        extern static void mouse_event(uint dwFlags, uint dx, uint dy, uint cButtons, uint dwExtraInfo);

        



        [StructLayout(LayoutKind.Sequential)]
        public struct MEMORYSTATUS
        {
            public int dwLength;
            public int dwMemoryLoad;
            public int dwTotalPhys;
            public int dwAvailPhys;
            public int dwTotalPageFile;
            public int dwAvailPageFile;
            public int dwTotalVirtual;
            public int dwAvailVirtual;
        }

        #region GPIO Driver Access
        [DllImport("coredll.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        public extern static int CloseHandleWinCE(IntPtr hObject);

        [DllImport("coredll.dll", EntryPoint = "CreateFile", SetLastError = true)]
        public static extern IntPtr DigitalIOCreateFile(
            string lpFileName,
            int dwDesiredAccess,
            int dwShareMode,
            IntPtr lpSecurityAttributes,
            int dwCreationDispostion,
            int dwFlagsAndAttributes,
            IntPtr hTemplateFile);

        [DllImport("coredll.dll", EntryPoint = "ReadFile", SetLastError = true)]
        public static extern int DigitalIOReadFile(
            IntPtr hFile,
            sbyte[] lpBuffer,
            int nNumberOfBytesToRead,
            ref int lpNumberOfBytesRead,
            IntPtr lpOverlapped);

        [DllImport("coredll.dll", EntryPoint = "SetFilePointer", SetLastError = true)]
        public static extern Int32 DigitalIOSetFilePointer(
            IntPtr hFile,
            Int32 portnr,
            IntPtr lpDistanceToMoveHigh,
            Int32 dwMoveMethod);

        [DllImport("coredll.dll", EntryPoint = "WriteFile", SetLastError = true)]
        public static extern int DigitalIOWriteFile(
            IntPtr hFile,
            sbyte[] lpBuffer,
            int nNumberOfBytesToWrite,
            ref int lpNumberOfBytesWritten,
            IntPtr lpOverlapped);
        #endregion

        #region Keyboard Simulation
        [DllImport("coredll.dll")]
        private extern static void keybd_event(
            byte bVk,
            byte bScan,
            uint dwFlags,
            int dwExtraInfo);
        #endregion

        #region Windows Messagining
        [DllImport("coredll.dll")]
        private extern static int SendMessage(
           IntPtr hWnd,
           int wMsg,
           bool wParam,
           int lParam);
        #endregion

        #region Bluetooth
        [DllImport("btdrt.dll", SetLastError = true)]
        internal extern static int BthTerminateIdleConnections();
        #endregion

        #region Memory
        [DllImport("coredll.dll")]
        public extern static void GlobalMemoryStatus(ref MEMORYSTATUS lpBuffer);
        #endregion

        #region UI Handles
        [DllImport("coredll.dll", EntryPoint = "FindWindow")]
        extern static IntPtr FindWindow(string className, string windowName);
        [DllImport("coredll.dll", EntryPoint = "SetForegroundWindow")]
        extern static bool SetForegroundWindow(IntPtr handle);
        #endregion
        #endregion
        #endregion

        int _brightness;
        enum ContrastCommand : byte
        {
            ContrastGet = 0,
            ContrastSet = 1,
            ContrastInc = 2,
            ContrastDec = 3,
            ContrastDefault = 4,
            ContrastMax = 5,
        }

        public override long LoadKeyboard(string pwszKLID, uint flags)
        {
            return LoadKeyboardLayout(pwszKLID, flags);
        }



        public override void SetSysDateTime(DateTime dateNew)
        {
            SYSTEMTIME systemTime = new SYSTEMTIME();

            GetSystemTime(ref systemTime);

            DateTime myDateTime = dateNew - TimeZone.CurrentTimeZone.GetUtcOffset(dateNew);

            systemTime.wSecond = ushort.Parse(myDateTime.Second.ToString());
            systemTime.wMinute = ushort.Parse(myDateTime.Minute.ToString());
            systemTime.wHour = ushort.Parse(myDateTime.Hour.ToString());
            systemTime.wDay = ushort.Parse(myDateTime.Day.ToString());
            systemTime.wMonth = ushort.Parse(myDateTime.Month.ToString());
            systemTime.wYear = ushort.Parse(myDateTime.Year.ToString());

            lock (TimeChangeLock)
            {
                //On CE this has to be called twice because it returns before
                //the time has actually been set and if called again before set
                //will fail..
                SetSystemTime(ref systemTime);
                SetSystemTime(ref systemTime);
            }
        }

        public override DateTime GetSysDateTime()
        {
            SYSTEMTIME lpSystemTime = new SYSTEMTIME();
            GetLocalTime(ref lpSystemTime);
            
            return new DateTime(lpSystemTime.wYear, lpSystemTime.wMonth, lpSystemTime.wDay
                   , lpSystemTime.wHour, lpSystemTime.wMinute, lpSystemTime.wSecond);
        }

        public override void SetTimeZone(int minutes)
        {
        }

        public override int GetTimeZone()
        {
            return 0;
        }


        public override int SetPowerState(string psState, int stateFlags, int options)
        {
            return SetSystemPowerState(psState, stateFlags, options);
        }



        public override void MouseEvent(uint dwFlags, uint dx, uint dy, uint cButtons, uint dwExtraInfo)
        {
            try
            {
                mouse_event(dwFlags, dx, dy, cButtons, dwExtraInfo);
            }
            catch (Exception e)
            {
                Telveren.Globals.Logger.LogException(e);
            }
        }

       
        public override int DisplayBrightnessPercent
        {
            get
            {
                return _brightness;
            }
            set
            {
                Int16 li = 0;

                _brightness = value;
                if (_brightness > 100)
                {
                    _brightness = 100;
                }
                if (_brightness < 0)
                {
                    _brightness = 0;
                }

                //min = 4095 & 0=max
                //brightness percent mapped to preferred range of (5-90) with zero mapped to 5
                float preferredBrightness = (((float)_brightness) * .85F) + 5F;

                //scale value to 0-4095 with 4095 being the darkest
                //and 0 being the brightest - inverts as well
                preferredBrightness = (4095F * (1F - (preferredBrightness / 100F)));

                li = (short)preferredBrightness;

                IntPtr hDC = CeEnvironment.GetDC(IntPtr.Zero);

                byte[] LPInBuffer;

                byte[] parameters = new byte[8];

                LPInBuffer = parameters;
                LPInBuffer[0] = (byte)ContrastCommand.ContrastSet;
                LPInBuffer[4] = (byte)(li & 0xFF);
                LPInBuffer[5] = (byte)((li>> 8) & 0xFF);

                
                ExtEscape(hDC, CeEnvironment.CONTRASTCOMMAND, 8, LPInBuffer, 0, IntPtr.Zero);
            }
        }

        public override List<BluetoothSocket> SearchBluetoothDevices()
        {
            List<BluetoothSocket> foundDevices = new List<BluetoothSocket>();
            
            try
            {
                BluetoothClient socket = new BluetoothClient();

                List<BluetoothDeviceInfo> bluetoothDeviceInfo = socket.DiscoverDevices().ToList();

                //Find Socket for each device
                foreach (BluetoothDeviceInfo device in bluetoothDeviceInfo)
                {
                    
                    if (device.DeviceName.StartsWith(AslPrinter.Prefix))
                    {
                        foundDevices.Add(new AslPrinter(device));
                    }
                    else
                    {
                        //if Keyboard or Mouse... Create HIDSocket
                        if (device.ClassOfDevice.Device.ToString().CompareTo("PeripheralKeyboard") == 0 ||
                            0 == device.ClassOfDevice.Device.ToString().CompareTo("PeripheralPointingDevice"))
                        {
                            HIDSocket hid = new HIDSocket(device);
                            
                            try
                            {
                                // The service record is retrieved of the *target* device
                                ServiceRecord[] records
                                    = device.GetServiceRecords(BluetoothService.HumanInterfaceDevice);

                                byte[] bytes = records[0].SourceBytes;
                                hid.Record = new byte[bytes.Length + 3];
                                hid.Record[0] = bytes[0];
                                hid.Record[1] = bytes[1];
                                hid.Record[2] = Convert.ToByte(Convert.ToInt32(bytes[2]) + 3);

                                Buffer.BlockCopy(bytes, 0, hid.Record, 3, bytes.Length);

                                foundDevices.Add(hid);
                                Telveren.Globals.Logger.Debug("Got Record");
                            }
                            catch (Exception x)
                            {
                                Telveren.Globals.Logger.LogException(x);
                                Telveren.Globals.Logger.Debug("Exception on get Record");

                                try
                                {
                                    // The service record is retrieved of the *target* device
                                    ServiceRecord[] records
                                        = device.GetServiceRecords(BluetoothService.HidpProtocol);

                                    byte[] bytes = records[0].SourceBytes;
                                    hid.Record = new byte[bytes.Length + 3];
                                    hid.Record[0] = bytes[0];
                                    hid.Record[1] = bytes[1];
                                    hid.Record[2] = Convert.ToByte(Convert.ToInt32(bytes[2]) + 3);

                                    Buffer.BlockCopy(bytes, 0, hid.Record, 3, bytes.Length);

                                    foundDevices.Add(hid);
                                    Telveren.Globals.Logger.Debug("Got Record");
                                }
                                catch (Exception y)
                                {
                                    Telveren.Globals.Logger.LogException(y);
                                    Telveren.Globals.Logger.Debug("Exception on get Record");
                                }
                             }
                        }
                        else
                        {
                            foundDevices.Add(new InTheHandSocket(device));
                        }
                    }
                }

                //return List so ui can populate
            }
            //return blank list so at least ui can popup
            catch (Exception x)
            {
                try
                {
                    Telveren.Globals.Logger.LogException(x);

                    foundDevices = new List<BluetoothSocket>();
                }
                catch (Exception y)
                {
                    Telveren.Globals.Logger.LogException(y);
                    //try/catch to account for potential stack overflow of
                    //Log component
                }
            }

            return foundDevices;
        }

        public override int CloseIdleBthConnections()
        {
            return CeEnvironment.BthTerminateIdleConnections();
        }



        #region GPIO
        public override IntPtr IOCreateFile(
            string lpFileName,
            int dwDesiredAccess,
            int dwShareMode,
            IntPtr lpSecurityAttributes,
            int dwCreationDispostion,
            int dwFlagsAndAttributes,
            IntPtr hTemplateFile)
        {
            return CeEnvironment.DigitalIOCreateFile(lpFileName, dwDesiredAccess, dwShareMode,
           lpSecurityAttributes, dwCreationDispostion, dwFlagsAndAttributes, hTemplateFile);
        }

        public override int IOReadFile(
            IntPtr hFile,
            sbyte[] lpBuffer,
            int nNumberOfBytesToRead,
            ref int lpNumberOfBytesRead,
            IntPtr lpOverlapped)
        {
            return CeEnvironment.DigitalIOReadFile(hFile, lpBuffer,
            nNumberOfBytesToRead, ref lpNumberOfBytesRead, lpOverlapped);
        }

        public override int IOSetFilePointer(
            IntPtr hFile,
            int portnr,
            IntPtr lpDistanceToMoveHigh,
            int dwMoveMethod)
        {
            return CeEnvironment.DigitalIOSetFilePointer(
               hFile,
               portnr,
               lpDistanceToMoveHigh,
               dwMoveMethod);
        }

        public override int IOWriteFile(
            IntPtr hFile,
            sbyte[] lpBuffer,
            int nNumberOfBytesToWrite,
            ref int lpNumberOfBytesWritten,
            IntPtr lpOverlapped)
        {
            return CeEnvironment.DigitalIOWriteFile(hFile, lpBuffer,
            nNumberOfBytesToWrite, ref lpNumberOfBytesWritten, lpOverlapped);
        }

        public override int IOCloseHandle(IntPtr hObject)
        {
            return CeEnvironment.CloseHandleWinCE(hObject);
        }
        #endregion

        public override int SendMsg(IntPtr hWnd, int wMsg, bool wParam, int lParam)
        {
            return CeEnvironment.SendMessage(hWnd, wMsg, wParam, lParam);
        }

        public override IntPtr SetWindowsHook(int idHook, SystemEnvironment.KeyboardHookProc callback, IntPtr hInstance, uint threadId)
        {
            return CeEnvironment.SetWindowsHookEx(idHook, callback, hInstance, threadId);
        }

        public override bool UnhookWindowsHook(IntPtr hInstance)
        {
            return CeEnvironment.UnhookWindowsHookEx(hInstance);
        }

        public override int CallNextHook(IntPtr idHook, int nCode, int wParam, ref KeyboardHookStruct lParam)
        {
            return CeEnvironment.CallNextHookEx(idHook, nCode, wParam, ref lParam);
        }

        public override IntPtr LoadLib(string lpFileName)
        {
            return CeEnvironment.LoadLibrary(lpFileName);
        }

        public override void InvokeEnterKey()
        {
            keybd_event(VK_RETURN, 0, 0, 0);
            keybd_event(VK_RETURN, 0, KEYEVENTF_KEYUP, 0);
        }

        

        static public CeEnvironment.MEMORYSTATUS GetMemoryStatus()
        {
            CeEnvironment.MEMORYSTATUS status = new CeEnvironment.MEMORYSTATUS();
            status.dwLength = Marshal.SizeOf(status);

            GlobalMemoryStatus(ref status);
            return status;
        }
        public override void ReportMemoryUsage()
        {
            try
            {
                CeEnvironment.MEMORYSTATUS status = new CeEnvironment.MEMORYSTATUS();
                status.dwLength = Marshal.SizeOf(status);

                GlobalMemoryStatus(ref status);

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Memory Report");
                sb.Append(@"	Memory Load = ");
                sb.Append("\t" + status.dwMemoryLoad.ToString() + "%");
                sb.Append(CRLF);
                sb.Append(@"	Total RAM = ");
                sb.Append("\t" + status.dwTotalPhys.ToString("#,##0"));
                sb.Append(CRLF);
                sb.Append(@"	Avail RAM = ");
                sb.Append("\t" + status.dwAvailPhys.ToString("#,##0"));
                sb.Append(CRLF);
                sb.Append(@"	Total Page = ");
                sb.Append("\t" + status.dwTotalPageFile.ToString("#,##0"));
                sb.Append(CRLF);
                sb.Append(@"	Avail Page = ");
                sb.Append("\t" + status.dwAvailPageFile.ToString("#,##0"));
                sb.Append(CRLF);
                sb.Append(@"	Total Virt = ");
                sb.Append("\t" + status.dwTotalVirtual.ToString("#,##0"));
                sb.Append(CRLF);
                sb.Append(@"	Avail Virt = ");
                sb.Append("\t" + status.dwAvailVirtual.ToString("#,##0"));
                sb.AppendLine();

                Telveren.Globals.Logger.Info(sb.ToString());
            }
            catch (Exception e)
            {
                Telveren.Globals.Logger.LogException(e);
            }
        }

        /// <summary>
        /// Attempts to find a window handle based on the title bar text of running app
        /// And attempt to bring the app to the front by calling SetForegroundWin
        /// </summary>
        public override bool BringWindowToFront(string name)
        {
            IntPtr ptr = CeEnvironment.FindWindow(null, name);
           return CeEnvironment.SetForegroundWindow(ptr);
        }

        public override bool BringWindowToFront(IntPtr ptr)
        {
           return CeEnvironment.SetForegroundWindow(ptr);
        }



    }
}

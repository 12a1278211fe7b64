/*
 * Binds Windows CE system functions from coredll.dll, plus one from btdrt.dll, through P/Invoke
 * and exposes some of them through public methods. DigitalIO goes through the shared
 * SystemEnvironment instance and its IOCreateFile, IOSetFilePointer, IOReadFile, IOWriteFile and
 * IOCloseHandle wrappers. These pass their arguments unchanged to CreateFile, SetFilePointer,
 * ReadFile, WriteFile and CloseHandle and return the native result. GetMemoryStatus fills a
 * MEMORYSTATUS structure from GlobalMemoryStatus.
 */
using System;
using System.Runtime.InteropServices;

namespace Telveren
{
    /// <summary>
    /// Windows CE - Umgebungsvariablen
    /// </summary>
    public class CeEnvironment
    {
        #region attributes

        /// <summary>
        /// Eight 32-bit fields in declaration order; C# structs default to sequential layout, so
        /// the native call fills them in this order, and Marshal.SizeOf gives 32 bytes.
        /// </summary>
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

        #endregion

        #region NativeMethods

        [DllImport("coredll.dll", EntryPoint = "SetSystemPowerState", SetLastError = true)]
        private static extern int SetSystemPowerState(
            string psState,
            int StateFlags,
            int Options);

        [DllImport("coredll.dll", EntryPoint = "UnhookWindowsHookEx")]
        private static extern bool UnhookWindowsHookEx(IntPtr hInstance);

        [DllImport("coredll.dll", EntryPoint = "LoadLibrary")]
        private static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("coredll", EntryPoint = "LoadKeyboardLayout", CharSet = CharSet.Auto, SetLastError = true)]
        static extern long LoadKeyboardLayout(string pwszKLID, uint Flags);

        [DllImport("coredll.dll", EntryPoint = "GetDC", SetLastError = true)]
        static extern IntPtr GetDC(IntPtr hwnd);

        [DllImport("coredll.dll", EntryPoint = "ExtEscape", SetLastError = true)]
        static extern int ExtEscape(IntPtr hdc, int nEscape,
          int cbInput, byte[] plszInData, int cbOutput,
          IntPtr lpszOutData);
        private enum ContrastCommand : byte
        {
            ContrastGet = 0,
            ContrastSet = 1,
            ContrastInc = 2,
            ContrastDec = 3,
            ContrastDefault = 4,
            ContrastMax = 5,
        }
        private const int CONTRASTCOMMAND = 0x00001805;
        private const byte VK_RETURN = 13;
        private const uint KEYEVENTF_KEYUP = 0x02;

        //Hardware / Schnittstellen
        [DllImport("coredll.dll",
            EntryPoint = "mouse_event")]
        static extern void mouse_event(
              uint dwFlags,
              uint dx,
              uint dy,
              uint cButtons,
              uint dwExtraInfo);

        /// <summary>
        /// SetLastError = true on the device imports lets DigitalIO read the native error with
        /// Marshal.GetLastWin32Error after a failed call. The device name is marshalled as a UTF-16
        /// string.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "CreateFile", SetLastError = true)]
        public static extern IntPtr DigitalIOCreateFile(
        [MarshalAs(UnmanagedType.LPWStr)] string lpFileName,
        Int32 dwDesiredAccess,
        Int32 dwShareMode,
        IntPtr lpSecurityAttributes,
        Int32 dwCreationDispostion,
        Int32 dwFlagsAndAttributes,
        IntPtr hTemplateFile);

        /// <summary>
        /// The Out attribute makes the marshaller copy the native buffer back into lpBuffer; the
        /// result is nonzero on success and 0 on failure, which DigitalIO.Read checks.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "ReadFile", SetLastError = true)]
        public static extern int DigitalIOReadFile(
        IntPtr hFile,
        [MarshalAs(UnmanagedType.LPArray)][System.Runtime.InteropServices.Out]sbyte[] lpBuffer,
        Int32 nNumberOfBytesToRead,
        ref Int32 lpNumberOfBytesRead,
        IntPtr lpOverlapped);

        /// <summary>
        /// The second parameter is the low 32 bits of the distance to move; DigitalIO passes the
        /// port number here, with lpDistanceToMoveHigh set to zero.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "SetFilePointer", SetLastError = true)]
        public static extern int DigitalIOSetFilePointer(
            IntPtr hFile,
            Int32 portnr,
            IntPtr lpDistanceToMoveHigh,
            Int32 dwMoveMethod);

        /// <summary>
        /// Sends bytes from a managed sbyte array and returns 0 on failure, which DigitalIO.Write
        /// turns into a Win32Exception.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "WriteFile", SetLastError = true)]
        public static extern int DigitalIOWriteFile(
        IntPtr hFile,
         [MarshalAs(UnmanagedType.LPArray)]sbyte[] lpBuffer,
        Int32 nNumberOfBytesToWrite,
        ref Int32 lpNumberOfBytesWritten,
        IntPtr lpOverlapped);

        /// <summary>
        /// Returns 0 on failure; DigitalIO.CloseFile throws in that case before clearing its
        /// handle.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        public static extern int CloseHandleWinCE(IntPtr hObject);







        [DllImport("coredll.dll", EntryPoint = "keybd_event")]
        static extern void keybd_event(
              byte bVk,
              byte bScan,
              uint dwFlags,
              Int32 dwExtraInfo);

        [DllImport("coredll.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);


        [DllImport("btdrt.dll", SetLastError = true)]
        internal static extern int BthTerminateIdleConnections();

        /// <summary>
        /// The caller must set dwLength before the call, which GetMemoryStatus does.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern void GlobalMemoryStatus(ref MEMORYSTATUS lpBuffer);

        [DllImport("coredll.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("coredll.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr handle);

        #endregion

        #region Properties
        /// <summary>
        /// Created once when the type is initialised, and every DigitalIO device call goes through
        /// it. As a public static field it can be replaced, and the replacement then serves all
        /// ports.
        /// </summary>
        public static CeEnvironment SystemEnvironment = new CeEnvironment();
        #endregion

        #region Execution variables (constants...)


        const string CRLF = "\r\n";

        #endregion

        #region Methods

        /// <summary>
        /// DigitalIO IO-Pin
        /// </summary>
        /// <param name="lpFileName">Device Name</param>
        /// <param name="dwDesiredAccess">Flags</param>
        public IntPtr IOCreateFile(
            string lpFileName,
            Int32 dwDesiredAccess,
            Int32 dwShareMode,
            IntPtr lpSecurityAttributes,
            Int32 dwCreationDispostion,
            Int32 dwFlagsAndAttributes,
            IntPtr hTemplateFile)
        {
            // CreateFile returns INVALID_HANDLE_VALUE, -1, on failure; DigitalIO.CreateFile
            // compares the result against that value.
            return DigitalIOCreateFile(
                lpFileName,
                dwDesiredAccess,
                dwShareMode,
                lpSecurityAttributes,
                dwCreationDispostion,
                dwFlagsAndAttributes,
                hTemplateFile);
        }


        public int IOReadFile(
         IntPtr hFile,
         [MarshalAs(UnmanagedType.LPArray)][System.Runtime.InteropServices.Out]sbyte[] lpBuffer,
         Int32 nNumberOfBytesToRead,
         ref Int32 lpNumberOfBytesRead,
         IntPtr lpOverlapped)
        {
            // The buffer is filled in place, and the byte count comes back through the ref
            // parameter.
            return DigitalIOReadFile(
                hFile,
                 lpBuffer,
                  nNumberOfBytesToRead,
                 ref lpNumberOfBytesRead,
                  lpOverlapped);
        }

        public int IOSetFilePointer(
           IntPtr hFile,
           Int32 portnr,
           IntPtr lpDistanceToMoveHigh,
           Int32 dwMoveMethod)
        {
            // Returns the native result unchanged; DigitalIO.CreateFile does not look at it.
            return DigitalIOSetFilePointer(
                hFile,
                portnr,
                lpDistanceToMoveHigh,
              dwMoveMethod);
        }

        public int IOWriteFile(
        IntPtr hFile,
          sbyte[] lpBuffer,
         Int32 nNumberOfBytesToWrite,
         ref Int32 lpNumberOfBytesWritten,
         IntPtr lpOverlapped)
        {
            return DigitalIOWriteFile(
                        hFile,
                         lpBuffer,
                        nNumberOfBytesToWrite,
                        ref lpNumberOfBytesWritten,
                         lpOverlapped);
        }

        public int IOCloseHandle(
        IntPtr hObject)
        {
            return CloseHandleWinCE(hObject);
        }

        /// <summary>
        /// Sets dwLength to 32 from Marshal.SizeOf before the call, then returns the filled struct;
        /// as a value type, the caller gets its own copy.
        /// </summary>
        public static CeEnvironment.MEMORYSTATUS GetMemoryStatus()
        {
            CeEnvironment.MEMORYSTATUS memStatus = new CeEnvironment.MEMORYSTATUS();
            memStatus.dwLength = Marshal.SizeOf(memStatus);
            CeEnvironment.GlobalMemoryStatus(ref memStatus);
            return memStatus;
        }
        #endregion
    }
}

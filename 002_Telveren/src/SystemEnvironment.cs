using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Telveren.Bluetooth;

namespace Telveren
{
    /// <summary>
    /// Platform services the framework calls through Globals.SystemEnvironment. This base class
    /// does what a desktop system can do itself; a device environment (Briberen.CeEnvironment)
    /// overrides the members with its platform calls.
    /// </summary>
    public class SystemEnvironment
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct KeyboardHookStruct
        {
            public int vkCode;
            public int scanCode;
            public int flags;
            public int time;
            public int dwExtraInfo;
        }

        public delegate int KeyboardHookProc(int code, int wParam, ref KeyboardHookStruct lParam);

        private int _displayBrightnessPercent = 100;

        public SystemEnvironment()
        {
            TimeChangeLock = new object();
        }

        /// <summary>
        /// Held while the system time is changed.
        /// </summary>
        public object TimeChangeLock { get; set; }

        public virtual int DisplayBrightnessPercent
        {
            get { return _displayBrightnessPercent; }
            set { _displayBrightnessPercent = Math.Max(0, Math.Min(100, value)); }
        }

        public virtual bool BringWindowToFront(string name)
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.Text == name)
                {
                    return BringWindowToFront(form.Handle);
                }
            }
            return false;
        }

        public virtual bool BringWindowToFront(IntPtr ptr)
        {
            Control control = Control.FromHandle(ptr);
            if (control == null)
                return false;
            control.BringToFront();
            return true;
        }

        /// <summary>
        /// A desktop system does not inject input.
        /// </summary>
        public virtual void MouseEvent(uint dwFlags, uint dx, uint dy, uint cButtons, uint dwExtraInfo)
        {
        }

        public virtual void InvokeEnterKey()
        {
            SendKeys.SendWait("{ENTER}");
        }

        public virtual void ReportMemoryUsage()
        {
            Globals.Logger.Info("Memory Report: managed heap = " + GC.GetTotalMemory(false).ToString("#,##0"));
        }

        public virtual DateTime GetSysDateTime()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// The clock of a desktop system is not set by the program.
        /// </summary>
        public virtual void SetSysDateTime(DateTime dateNew)
        {
            lock (TimeChangeLock)
            {
                Globals.Logger.Warn("SetSysDateTime not supported here: " + dateNew);
            }
        }

        /// <summary>
        /// Offset of the local time zone to UTC in minutes.
        /// </summary>
        public virtual int GetTimeZone()
        {
            return (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes;
        }

        public virtual void SetTimeZone(int minutes)
        {
        }

        public virtual int SetPowerState(string psState, int stateFlags, int options)
        {
            return 0;
        }

        public virtual long LoadKeyboard(string pwszKLID, uint flags)
        {
            return 0;
        }

        public virtual IntPtr LoadLib(string lpFileName)
        {
            return IntPtr.Zero;
        }

        public virtual List<BluetoothSocket> SearchBluetoothDevices()
        {
            return new List<BluetoothSocket>();
        }

        public virtual int CloseIdleBthConnections()
        {
            return 0;
        }

        /// <summary>
        /// Bluetooth serial ports are set up by the device environment only.
        /// </summary>
        public void ConnectDevice(string port, string name, string address, string pin)
        {
            Globals.Logger.Info("ConnectDevice " + name + " (" + address + ") on " + port);
        }

        public virtual IntPtr IOCreateFile(string lpFileName, int dwDesiredAccess, int dwShareMode, IntPtr lpSecurityAttributes, int dwCreationDispostion, int dwFlagsAndAttributes, IntPtr hTemplateFile)
        {
            return new IntPtr(-1);
        }

        public virtual int IOReadFile(IntPtr hFile, sbyte[] lpBuffer, int nNumberOfBytesToRead, ref int lpNumberOfBytesRead, IntPtr lpOverlapped)
        {
            lpNumberOfBytesRead = 0;
            return 0;
        }

        public virtual int IOWriteFile(IntPtr hFile, sbyte[] lpBuffer, int nNumberOfBytesToWrite, ref int lpNumberOfBytesWritten, IntPtr lpOverlapped)
        {
            lpNumberOfBytesWritten = 0;
            return 0;
        }

        public virtual int IOSetFilePointer(IntPtr hFile, int portnr, IntPtr lpDistanceToMoveHigh, int dwMoveMethod)
        {
            return -1;
        }

        public virtual int IOCloseHandle(IntPtr hObject)
        {
            return 0;
        }

        public virtual int SendMsg(IntPtr hWnd, int wMsg, bool wParam, int lParam)
        {
            return 0;
        }

        public virtual IntPtr SetWindowsHook(int idHook, KeyboardHookProc callback, IntPtr hInstance, uint threadId)
        {
            return IntPtr.Zero;
        }

        public virtual bool UnhookWindowsHook(IntPtr hInstance)
        {
            return false;
        }

        public virtual int CallNextHook(IntPtr idHook, int nCode, int wParam, ref KeyboardHookStruct lParam)
        {
            return 0;
        }
    }
}

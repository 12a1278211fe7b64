/*
 * Wraps a Windows CE digital I/O device opened as a file. The constructor opens "DIOn:" through
 * CeEnvironment.SystemEnvironment and moves the file pointer by the chosen port number, after
 * which each read or write moves one byte holding eight line states. DigitalIOLines reads or
 * writes that byte, and DigitalIOLine0 through DigitalIOLine7 each map one bit onto it, so every
 * line access goes back to the device. Failed native calls become a Win32Exception, the handle is
 * IntPtr.Zero whenever nothing is open, and Dispose or the finalizer closes it.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Telveren
{
    /// <summary>
    /// Windows CE - DigitalIO
    /// </summary>
    public class DigitalIO : IDisposable
    {
        #region Enumerations
        /// <summary>
        /// Port Device Name
        /// </summary>
        public enum DigitalIOPort
        {
            /// <summary>
            /// DIO1:
            /// </summary>
            DIO1 = 1,
            /// <summary>
            /// DIO2:
            /// </summary>
            DIO2 = 2,
            /// <summary>
            /// DIO3:
            /// </summary>
            DIO3 = 3,
            /// <summary>
            /// DIO4:
            /// </summary>
            DIO4 = 4,
            /// <summary>
            /// DIO5:
            /// </summary>
            DIO5 = 5,
            /// <summary>
            /// DIO6:
            /// </summary>
            DIO6 = 6,
            /// <summary>
            /// DIO7:
            /// </summary>
            DIO7 = 7
        }

        /// <summary>
        /// Access Mode
        /// </summary>
        public enum DigitalIOAccessMode
        {
            /// <summary>
            /// ZERO requests no access bits. The two flags can be combined with |, as Port6 does,
            /// to give 0xC0000000; unchecked is needed because 0x80000000 does not fit in a signed
            /// int.
            /// </summary>
            ZERO = 0,
            /// <summary>
            /// Schreiben
            /// </summary>
            GENERIC_WRITE = (unchecked((int)0x40000000)),
            /// <summary>
            /// Lesen
            /// </summary>
            GENERIC_READ = (unchecked((int)0x80000000))
        }

        /// <summary>
        /// Port Adressierung
        /// </summary>
        public enum DigitalIOPortA
        {
            /// <summary>
            /// Port 0
            /// </summary>
            PORTA0 = 0,
            /// <summary>
            /// Port 1
            /// </summary>
            PORTA1 = 1,
            /// <summary>
            /// Port 2
            /// </summary>
            PORTA2 = 2,
            /// <summary>
            /// Port 3
            /// </summary>
            PORTA3 = 3,
            /// <summary>
            /// Port 4
            /// </summary>
            PORTA4 = 4,
            /// <summary>
            /// Port 5
            /// </summary>
            PORTA5 = 5,
            /// <summary>
            /// Port 6
            /// </summary>
            PORTA6 = 6,
            /// <summary>
            /// Port 7
            /// </summary>
            PORTA7 = 7,

        }

        #endregion

        #region Properties
        /// <summary>
        /// DigitalIO - Pin
        /// </summary>
        public IntPtr DigitalIOFileHandle
        {
            get
            {
                return m_iptrDigitalIOFileHandle;
            }
        }
        /// <summary>
        /// Port/Pin (IO-State)
        /// </summary>
        public byte DigitalIOLines
        {
            // Each get does one device read. A set reads first and writes only when the byte
            // differs, so writing the current value costs one read and no write.
            get
            {
                return Read();
            }
            set
            {
                if (DigitalIOLines != value)
                {
                    Write(value);
                }
            }
        }
        /// <summary>
        /// Pin 0
        /// </summary>
        public bool DigitalIOLine0
        {
            get
            {
                return (((DigitalIOLines & 0x01) != 0x00) ? true : false);
            }
            set
            {
                if (DigitalIOLine0 != value)
                {
                    if (value)
                    {
                        DigitalIOLines = (byte)(DigitalIOLines | 0x01);
                    }
                    else
                    {
                        DigitalIOLines = (byte)(DigitalIOLines & 0xFE);
                    }
                }
            }
        }
        /// <summary>
        /// Pin 1
        /// </summary>
        public bool DigitalIOLine1
        {
            get
            {
                return (((DigitalIOLines & 0x02) != 0x00) ? true : false);
            }
            set
            {
                if (DigitalIOLine1 != value)
                {
                    if (value)
                    {
                        DigitalIOLines = (byte)(DigitalIOLines | 0x02);
                    }
                    else
                    {
                        DigitalIOLines = (byte)(DigitalIOLines & 0xFD);
                    }
                }
            }
        }
        /// <summary>
        /// Pin 2
        /// </summary>
        public bool DigitalIOLine2
        {
            get
            {
                return (((DigitalIOLines & 0x04) != 0x00) ? true : false);
            }
            set
            {
                if (DigitalIOLine2 != value)
                {
                    if (value)
                    {
                        DigitalIOLines = (byte)(DigitalIOLines | 0x04);
                    }
                    else
                    {
                        DigitalIOLines = (byte)(DigitalIOLines & 0xFB);
                    }
                }
            }
        }
        /// <summary>
        /// Pin 3
        /// </summary>
        public bool DigitalIOLine3
        {
            get
            {
                return (((DigitalIOLines & 0x08) != 0x00) ? true : false);
            }
            set
            {
                if (DigitalIOLine3 != value)
                {
                    if (value)
                    {
                        DigitalIOLines = (byte)(DigitalIOLines | 0x08);
                    }
                    else
                    {
                        DigitalIOLines = (byte)(DigitalIOLines & 0xF7);
                    }
                }
            }
        }
        /// <summary>
        /// Pin 4
        /// </summary>
        public bool DigitalIOLine4
        {
            get
            {
                return (((DigitalIOLines & 0x10) != 0x00) ? true : false);
            }
            set
            {
                if (DigitalIOLine4 != value)
                {
                    if (value)
                    {
                        DigitalIOLines = (byte)(DigitalIOLines | 0x10);
                    }
                    else
                    {
                        DigitalIOLines = (byte)(DigitalIOLines & 0xEF);
                    }
                }
            }
        }


        /// <summary>
        /// Pin 5
        /// </summary>
        public bool DigitalIOLine5
        {
            get
            {
                return (((DigitalIOLines & 0x20) != 0x00) ? true : false);
            }
            set
            {
                if (DigitalIOLine5 != value)
                {
                    if (value)
                    {
                        DigitalIOLines = (byte)(DigitalIOLines | 0x20);
                    }
                    else
                    {
                        DigitalIOLines = (byte)(DigitalIOLines & 0xDF);
                    }
                }
            }
        }

        /// <summary>
        /// Pin 6
        /// </summary>
        public bool DigitalIOLine6
        {
            // Battery.OnBattteryState reads this bit on Port6 and inverts it.
            get
            {
                return (((DigitalIOLines & 0x40) != 0x00) ? true : false);
            }
            set
            {
                if (DigitalIOLine6 != value)
                {
                    if (value)
                    {
                        DigitalIOLines = (byte)(DigitalIOLines | 0x40);
                    }
                    else
                    {
                        DigitalIOLines = (byte)(DigitalIOLines & 0xBF);
                    }
                }
            }
        }

        /// <summary>
        /// Pin 7
        /// </summary>
        public bool DigitalIOLine7
        {
            get
            {
                return (((DigitalIOLines & 0x80) != 0x00) ? true : false);
            }
            set
            {
                if (DigitalIOLine7 != value)
                {
                    if (value)
                    {
                       DigitalIOLines = (byte)(DigitalIOLines | 0x80);
                    }
                    else
                    {
                        DigitalIOLines = (byte)(DigitalIOLines & 0x7F);

                    }

                }
            }
        }
        #endregion

        /// <summary>
        /// CreateFile compares the returned handle against this -1 value to detect a failed open.
        /// </summary>
        public static IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        /// <summary>
        /// IntPtr.Zero means no open handle; CreateFile and CloseFile keep to this, which lets
        /// CloseFile run more than once.
        /// </summary>
        private IntPtr m_iptrDigitalIOFileHandle;


        /// <summary>
        /// Starts with no handle, so CreateFile does not try to close one, then opens the device; a
        /// failed open throws a Win32Exception out of the constructor.
        /// </summary>
        public DigitalIO(
        DigitalIOPort deviceName,

        DigitalIOAccessMode desiredAccess,

        DigitalIOPortA portnr)
        {
            m_iptrDigitalIOFileHandle = IntPtr.Zero;
            CreateFile(deviceName, desiredAccess, portnr);
        }

        /// <summary>
        /// Runs only if Dispose() was not called, since Dispose suppresses finalisation.
        /// </summary>
        ~DigitalIO()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both paths close the handle; disposing only tells the two callers apart and adds no
        /// work. A second call finds IntPtr.Zero and does nothing.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Das ist ein guter Indikator dass jemand dieses bleuchte Objekt mit Dispose() raeumen moechte
            }
            CloseFile();
        }

        /// <summary>
        /// Pin schreiben
        /// </summary>
        protected void Write(byte digitalIOLines)
        {
            int ret;
            int lpNumberOfBytesWritten = 0;

            // The byte-to-sbyte cast keeps the bit pattern: 0xC1 becomes -63 and goes to the
            // device unchanged.
            sbyte[] lpBuffer = new sbyte[] { (sbyte)digitalIOLines };

            // Writes one byte at the file position that CreateFile set from the port number.
            ret = CeEnvironment.SystemEnvironment.IOWriteFile(
              this.DigitalIOFileHandle,
              lpBuffer,
              1,
              ref lpNumberOfBytesWritten,
              System.IntPtr.Zero);

            // A failed device write is passed on to the caller as a Win32Exception.
            if (ret == 0)
            {
                try
                {
                    int errCode = Marshal.GetLastWin32Error();

                    throw new Win32Exception(errCode);
                }
                catch (Exception ex)
                {
                    // throw; rethrows the same exception with its stack trace intact.
                    throw;
                }
            }

        }


        /// <summary>
        /// Pin lesen
        /// </summary>
        protected byte Read()
        {
            int ret;
            int lpNumberOfBytesRead = 0;

            sbyte[] lpBuffer = new sbyte[] { 0 };

            // Reads one byte into the buffer; the cast back to byte on return turns -63 into 0xC1
            // again.
            ret = CeEnvironment.SystemEnvironment.IOReadFile(
            this.DigitalIOFileHandle, lpBuffer,
            1,
            ref lpNumberOfBytesRead,
            IntPtr.Zero);

            if (ret == 0)
            {
                try
                {
                    int errCode = Marshal.GetLastWin32Error();
                    throw new Win32Exception(errCode);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            // A failed read throws above instead of returning the buffer's initial 0.
            return (byte)lpBuffer[0];
        }

        /// <summary>
        /// Closes any handle already open before opening again, so the object never holds two.
        /// </summary>
        private void CreateFile(
        DigitalIOPort deviceName,
        DigitalIOAccessMode desiredAccess,
        DigitalIOPortA portnr)
        {
            string devicename;


            if (DigitalIOFileHandle != IntPtr.Zero)
            {
                CloseFile();
            }


            // DIO1 and DIO2 are named explicitly; every other DigitalIOPort value opens the device
            // of its own number.
            if (deviceName == DigitalIOPort.DIO1)
            {
                devicename = "DIO1:";
            }
            else if (deviceName == DigitalIOPort.DIO2)
            {
                devicename = "DIO2:";
            }
            else
            {
                // A value outside the named members, such as (DigitalIOPort)9, gives "DIO9:".
                devicename = "DIO" + (int)deviceName + ":";
            }



            // Uses share mode 0 and no security attributes or template; the access value is the
            // DigitalIOAccessMode bits passed through as an int.
            m_iptrDigitalIOFileHandle = CeEnvironment.SystemEnvironment.IOCreateFile(
                          devicename,
                          (int)desiredAccess, 0,
                          IntPtr.Zero,
                          3,
                          128,
                          IntPtr.Zero);

            // Moves the file pointer by the port number, so later one-byte reads and writes use
            // that position.
            CeEnvironment.SystemEnvironment.IOSetFilePointer(m_iptrDigitalIOFileHandle, (int)portnr, IntPtr.Zero, 0);

            if (DigitalIOFileHandle == INVALID_HANDLE_VALUE)
            {
                try
                {
                    // The error code is fetched first, before anything can overwrite it. The
                    // handle is reset to zero and the exception is passed on to the caller.
                    int errCode = Marshal.GetLastWin32Error();
                    m_iptrDigitalIOFileHandle = IntPtr.Zero;
                    throw new Win32Exception(errCode);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// A failed CloseHandle throws before the handle is reset, so the object still holds the
        /// old value; a successful close resets it to IntPtr.Zero.
        /// </summary>
        private void CloseFile()
        {
            int ret;

            if (DigitalIOFileHandle != IntPtr.Zero)
            {
                ret = CeEnvironment.SystemEnvironment.IOCloseHandle(DigitalIOFileHandle);
                if (ret == 0)
                {
                    int errCode = Marshal.GetLastWin32Error();

                    throw new Win32Exception(errCode);
                }

                m_iptrDigitalIOFileHandle = IntPtr.Zero;
            }

        }
    }
}

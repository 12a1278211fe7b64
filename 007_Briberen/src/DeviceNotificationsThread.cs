/*
 * Turns Windows CE device attach and detach notifications into static per-device events. The
 * static constructor creates a readable message queue, and StartThread registers that queue for
 * device notifications, empties it once on the calling thread, then starts a background worker.
 * The worker waits on the queue handle and calls EnumerateDevices whenever it is signaled.
 * EnumerateDevices reads each message, takes the device name and a state byte from it, and raises
 * the matching event. All state is static, so one queue, one registration and one worker serve the
 * whole process.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Telveren;

namespace Briberen
{
    public class DeviceNotificationsThread
    {
        /// <summary>
        /// Queue options passed by reference to CreateMsgQueue; the field order and sequential
        /// layout set the unmanaged layout, and readAccess is marshaled as a four-byte Win32 BOOL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct msgQOptions
        {
            public uint size;
            public uint flags;
            public uint maxMessages;
            public uint maxMessage;
            [MarshalAs(UnmanagedType.Bool)]
            public bool readAccess;
        }
        /// <summary>
        /// Largest message size, in bytes, requested for the queue; EnumerateDevices reads with a
        /// 1000-byte buffer, which is larger.
        /// </summary>
        const UInt16 MAX_MESSAGE_SIZE = 96;

        // Com
        public delegate void Com2StateChangeEventHandler(bool state);
        public static event Com2StateChangeEventHandler Com2StateChanged;
        public delegate void Com5StateChangeEventHandler(bool state);
        public static event Com5StateChangeEventHandler Com5StateChanged;
        public delegate void Com6StateChangeEventHandler(bool state);
        public static event Com6StateChangeEventHandler Com6StateChanged;
        public delegate void Com7StateChangeEventHandler(bool state);
        public static event Com7StateChangeEventHandler Com7StateChanged;
        public delegate void Com8StateChangeEventHandler(bool state);
        public static event Com8StateChangeEventHandler Com8StateChanged;
        public delegate void Com9StateChangeEventHandler(bool state);
        public static event Com9StateChangeEventHandler Com9StateChanged;

        // Bluetooth
        public delegate void BTStateChangeEventHandler(bool state);
        public static event BTStateChangeEventHandler BTStateChanged;

        // FileStore
        public delegate void MemStick1StateChangeEventHandler(bool state);
        public static event MemStick1StateChangeEventHandler MemStick1StateChanged;
        public delegate void MemStick2StateChangeEventHandler(bool state);
        public static event MemStick2StateChangeEventHandler MemStick2StateChanged;
        public delegate void MemStick3StateChangeEventHandler(bool state);
        public static event MemStick3StateChangeEventHandler MemStick3StateChanged;
        // SC-Card/Media
        public delegate void SDCardStateChangeEventHandler(bool state);
        public static event SDCardStateChangeEventHandler SDCardStateChanged;
        /// <summary>
        /// Subscriptions go straight into the public fields below; nothing in this class raises
        /// these two events.
        /// </summary>
        public static event EventHandler USBStickFullRead { add { _USBStickFullRead += value; } remove { _USBStickFullRead -= value; } }
        public static event EventHandler SDCardFullRead { add { _SDCardFullRead += value; } remove { _SDCardFullRead -= value; } }
        public static EventHandler _USBStickFullRead = null;
        public static EventHandler _SDCardFullRead = null;

        // Keyboard - mostly HID (HumanInterfaceDevice)
        public delegate void KeyBoardStatechangeEventHandler(bool state);
        public static event KeyBoardStatechangeEventHandler KeyBoardStatechanged;

        // Mouse
        public delegate void MouseStateChangeEventHandler(bool state);
        public static event MouseStateChangeEventHandler MouseStateChanged;

        // Native Win32 - P/Invoke
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr RequestDeviceNotifications(byte[] devclass, IntPtr hMsgQ, bool fAll);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool StopDeviceNotifications(IntPtr msgQ);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern uint WaitForSingleObject(IntPtr handle, Int32 wait);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr CreateMsgQueue(string name, ref msgQOptions options);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern Boolean CloseMsgQueue(IntPtr handle);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool ReadMsgQueue(IntPtr msgQ, byte[] buffer, uint bufSize, ref uint numRead, Int32 timeout, ref uint flags);

        // Win32 API Constants
        const UInt32 WAIT_ABANDONED = 0x00000080;
        const UInt32 WAIT_FAILED = 0x0000FFFF;
        const UInt32 WAIT_TIMEOUT = 0x00000102;
        const UInt32 WAIT_OBJECT_0 = 0x00000000;
        const UInt32 INFINITE = 0xFFFFFFFF;
        const UInt32 MSGQUEUE_ALLOW_BROKEN = 0x00000002;

        // Thread members
        private static Thread m_thDeviceNotificationsThread = null;

        /// <summary>
        /// Handle from CreateMsgQueue; it stays IntPtr.Zero if the desktop flag skips creation or
        /// creation throws.
        /// </summary>
        private static IntPtr m_iptrDeviceNotificationsMessageQueue = IntPtr.Zero;
        /// <summary>
        /// Handle from RequestDeviceNotifications, later passed to StopDeviceNotifications.
        /// </summary>
        private static IntPtr m_iptrRequestDeviceNotificationsHandle = IntPtr.Zero;
        /// <summary>
        /// Loop flag for DoWork, set by StopThread before the worker is aborted.
        /// </summary>
        private static bool m_bDone = false;

        /// <summary>
        /// create USB monitoring message queue
        /// </summary>
        static DeviceNotificationsThread()
        {
            // if we are running on desktop, skip driver event handling
            if (Globals.SimulateCeNotWorkingAtPC)
            {
                // Returning here leaves the queue handle at IntPtr.Zero, so later calls receive a
                // null handle.
                Globals.Logger.Debug("DeviceNotifications are disabled on desktop.");
                return;
            }

            try
            {
                // Resets the shared fields before the queue is created; the static constructor
                // runs once, before the class is first used.
                m_thDeviceNotificationsThread = null;
                m_iptrDeviceNotificationsMessageQueue = IntPtr.Zero;
                m_iptrRequestDeviceNotificationsHandle = IntPtr.Zero;
                m_bDone = false;

                msgQOptions options = new msgQOptions();
                options.flags = MSGQUEUE_ALLOW_BROKEN;
                options.maxMessages = 0;
                options.maxMessage = MAX_MESSAGE_SIZE;
                options.readAccess = true;
                // The size is measured after the other fields are set; Marshal.SizeOf gives the
                // unmanaged size, including the four-byte BOOL.
                options.size = (uint)Marshal.SizeOf(options);

                m_iptrDeviceNotificationsMessageQueue = CreateMsgQueue(null, ref options);
            }
            catch (Exception ex)
            {
                // Logging sits in its own try so a failing Error call is passed to LogException
                // and does not escape the static constructor.
                try
                {
                    Globals.Logger.Error("DeviceThread error: " + (ex.ToString()));
                }
                catch (Exception exxx)
                {
                    Globals.Logger.LogException(exxx);
                }
            }
        }

        /// <summary>
        /// Instances hold no state; every member works on the static fields.
        /// </summary>
        public DeviceNotificationsThread()
        {
        }

        ~DeviceNotificationsThread()
        {
            // Because the thread and handles are static, finalizing any instance stops the shared
            // worker.
            StopThread();
        }

        /// <summary>
        /// starts monitoring with local Listener
        /// </summary>
        public static void StartThread()
        {
            byte[] devClassIFaceGuidBytes = new byte[16];

            // The queue is registered before the first read. With fAll set to true, the queue
            // receives notifications for all devices the call covers.
            m_iptrRequestDeviceNotificationsHandle = RequestDeviceNotifications(devClassIFaceGuidBytes, m_iptrDeviceNotificationsMessageQueue, true);
            // Empties the queue on the caller's thread, so handlers for this first pass run on the
            // caller's thread. Later notifications are raised on the worker.
            EnumerateDevices();

            m_thDeviceNotificationsThread = new Thread(new ThreadStart(DoWork));
            m_thDeviceNotificationsThread.Name = "DeviceNotification";
            // As a background thread the worker does not keep the process alive at exit.
            m_thDeviceNotificationsThread.IsBackground = true;
            m_thDeviceNotificationsThread.Start();
        }

        /// <summary>
        /// Stop monitoring thread
        /// </summary>
        public static void StopThread()
        {
            try
            {
                // Acts only after StartThread has created the worker; otherwise nothing is stopped
                // or closed.
                if (m_thDeviceNotificationsThread != null)
                {
                    // The flag is set first so the loop exits even if the abort does not take
                    // effect, and notifications are stopped before their queue is closed.
                    m_bDone = true;
                    StopDeviceNotifications(m_iptrRequestDeviceNotificationsHandle);
                    CloseMsgQueue(m_iptrDeviceNotificationsMessageQueue);
                    m_thDeviceNotificationsThread.Abort();
                    // Waits at most 5000 ms for the worker to end, then returns either way.
                    m_thDeviceNotificationsThread.Join(5000);
                }
            }
            catch (Exception ex)
            {
                try { Globals.Logger.Error("DeviceThread on stop error: " + (ex.ToString())); }
                catch (Exception exxx) { Globals.Logger.LogException(exxx); }
            }
        }

        /// <summary>
        /// the thread main function
        /// </summary>
        private static void DoWork()
        {
            long waitResult = 0;
            // One counter for both WAIT_ABANDONED and WAIT_FAILED, so only the first ten of these
            // errors combined are logged and later ones are silent.
            long errorCounter = 0;

            try
            {
                while (!m_bDone)
                {
                    // Returns WAIT_OBJECT_0 when the queue holds messages; otherwise it times out
                    // after 60 * 1000 = 60000 ms, and the loop rechecks m_bDone.
                    waitResult = WaitForSingleObject(m_iptrDeviceNotificationsMessageQueue, 60 * 1000);

                    if (waitResult == WAIT_OBJECT_0)
                    {
                        // Reads every queued message, so the handle is no longer signaled on the
                        // next wait.
                        EnumerateDevices();
                    }
                    else if (waitResult == WAIT_ABANDONED)
                    {
                        if (errorCounter < 10)
                        {
                            errorCounter++;
                            Globals.Logger.Error("DeviceNotifications WAIT_ABANDONED " + errorCounter);
                        }

                        ManualResetEvent mre = new ManualResetEvent(false);
                        // WaitOne on an event that is never set just pauses for 100 ms before the
                        // next wait.
                        mre.WaitOne(100);
                    }
                    else if (waitResult == WAIT_TIMEOUT)
                    {
                        // After a 60-second timeout with no messages, the loop pauses 100 ms and
                        // waits again.
                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(100);
                    }
                    else //WAIT_FAILED
                    {
                        // Any result other than the three values above lands here, not only
                        // WAIT_FAILED.
                        if (errorCounter < 10)
                        {
                            errorCounter++;
                            Globals.Logger.Error("DeviceNotifications WAIT_FAILED " + errorCounter);
                        }

                        ManualResetEvent mre = new ManualResetEvent(false);
                        mre.WaitOne(100);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop and the thread, including the ThreadAbortException
                // raised by StopThread's Abort.
                try { Globals.Logger.Error("DeviceThread on work error: " + (ex.ToString())); }
                catch (Exception exxx) { Globals.Logger.LogException(exxx); }
            }
            catch
            {
                // This parameterless catch is reached only for thrown objects that do not derive
                // from Exception.
                System.Diagnostics.Debug.WriteLine("DeviceNotificationThread: Irgendwas ist total schief gelaufen...");
            }
        }

        /// <summary>
        /// enumerate devices on COM1, COM2, etc.
        /// </summary>
        private static void EnumerateDevices()
        {
            try
            {
                // The buffer is reused for every message; only the first puBytesRead bytes are
                // scanned for the name.
                byte[] lpvBuffer = new byte[1000];
                uint puBytesRead = 0;
                uint pdwFlags = new uint();

                // The 1 ms timeout makes the loop drain the messages already queued and end as
                // soon as a read fails or the queue stays empty.
                while (ReadMsgQueue(m_iptrDeviceNotificationsMessageQueue, lpvBuffer, (uint)lpvBuffer.Length, ref puBytesRead, 1, ref pdwFlags) == true)
                {
                    string pdeviceName = "";
                    // The name starts at byte 28 and is read as two-byte characters, taking only
                    // the low byte of each. For example, bytes 'C',0,'O',0,'M',0,'2',0,':',0,0,0
                    // give "COM2:". The loop stops at the first zero low byte or at puBytesRead.
                    for (int ii = 28; ii < puBytesRead; ii += 2)
                    {
                        if (lpvBuffer[ii] == 0)
                            break;

                        pdeviceName += (char)lpvBuffer[ii];
                    }

                    // The match is exact and case-sensitive. COM1, COM3 and any unlisted name,
                    // such as COM4, raise nothing.
                    switch (pdeviceName)
                    {
                        // Com
                        case "COM1:":
                            break;
                        case "COM2:":
                            // Each handler is checked for null before it is invoked. A nonzero
                            // byte at offset 20 is passed as true, and zero as false.
                            if (Com2StateChanged != null)
                                Com2StateChanged(lpvBuffer[20] > 0);
                            break;
                        case "COM3:":
                            break;
                        case "COM5:":
                            if (Com5StateChanged != null)
                                Com5StateChanged(lpvBuffer[20] > 0);
                            break;
                        case "COM6:":
                            if (Com6StateChanged != null)
                                Com6StateChanged(lpvBuffer[20] > 0);
                            break;
                        case "COM7:":
                            if (Com7StateChanged != null)
                                Com7StateChanged(lpvBuffer[20] > 0);
                            break;
                        case "COM8:":
                            if (Com8StateChanged != null)
                                Com8StateChanged(lpvBuffer[20] > 0);
                            break;
                        case "COM9:":
                            if (Com9StateChanged != null)
                                Com9StateChanged(lpvBuffer[20] > 0);
                            break;

                        // Bluetooth
                        case "bthusb":
                            if (BTStateChanged != null)
                                BTStateChanged(lpvBuffer[20] > 0);
                            break;

                        // FileStore
                        case "DSK1:":
                            if (MemStick1StateChanged != null)
                                MemStick1StateChanged(lpvBuffer[20] > 0);
                            break;
                        case "DSK2:":
                            if (MemStick2StateChanged != null)
                                MemStick2StateChanged(lpvBuffer[20] > 0);
                            break;
                        case "DSK3:":
                            if (MemStick3StateChanged != null)
                                MemStick3StateChanged(lpvBuffer[20] > 0);
                            break;
                        // SD-Card/Media
                        case "SDCard":
                            if (SDCardStateChanged != null)
                                SDCardStateChanged(lpvBuffer[20] > 0);
                            break;

                        // Keyboard is mostly HID (Human Interface Device)
                        case "HID1:":
                            if (KeyBoardStatechanged != null)
                                KeyBoardStatechanged(lpvBuffer[20] > 0);
                            break;

                        // Mouse activity
                        case "KBD1:":
                            // The "KBD1:" name raises MouseStateChanged, as written here.
                            if (MouseStateChanged != null)
                                MouseStateChanged(lpvBuffer[20] > 0);
                            break;


                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logging an error ends the current drain; any messages still queued are read on
                // the next signaled wait.
                try { Globals.Logger.Error("DeviceThread on enumerate devices error: " + (ex.ToString())); }
                catch (Exception exxx) { Globals.Logger.LogException(exxx); }
            }
        }
    }
}

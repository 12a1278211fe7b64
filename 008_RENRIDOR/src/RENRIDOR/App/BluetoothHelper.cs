/*
 * Runs one background worker that keeps Bluetooth devices in step with the ActiveBluetooth
 * setting. When that setting flips, it activates or deactivates the known HID devices. While
 * AutoBluetooth is on, it scans for nearby devices at most every 20 seconds, marks which sockets
 * are known, connects the saved printer, and drops the printer after a failed or long-silent
 * serial check. The printer and PC-connection addresses are kept in the settings store under fixed
 * keys and are written whenever Printer or PcConn receives a non-null device. Callers reach the
 * shared object through Instance, call Init once to start the loop, and subscribe to OnChange,
 * which fires after each scan and whenever Printer or PcConn changes reference.
 */
using Telveren.Gui.Forms;
using System;
using Briberen.Bluetooth;
using System.Collections.Generic;
using Telveren.Bluetooth;
using System.Linq;
using RENRIDOR.Core.Model.UserDB;
using static Telveren.Globals;
using InTheHand.Net.Bluetooth;
using System.Threading;
using RENRIDOR.Core;
using Telveren.Variables;

namespace RENRIDOR.App
{
    public class BluetoothHelper
    {
        /// <summary>
        /// Backing field for Instance, filled on the first read of that property.
        /// </summary>
        public static BluetoothHelper _Instance;
        /// <summary>
        /// Cache for KnownPrinter. KnownPrinterSaved holds the last value read, KnownPrinterLoaded
        /// says whether that value may be returned without reading the settings, and the setter
        /// clears the flag so the next read goes back to the store.
        /// </summary>
        static string KnownPrinterSaved = null;
        static bool KnownPrinterChanged = true;
        static bool KnownPrinterLoaded = false;

        public AslPrinter _Printer;
        public SerialPcCon _PcConn;

        /// <summary>
        /// Latest scan result, published for other readers. The worker replaces the whole list
        /// under a lock instead of editing it, so a reader holding the old reference keeps a stable
        /// list.
        /// </summary>
        public static List<BluetoothSocket> Sockets { get; set; }

        static BluetoothHelper()
        {
            // Starts empty so readers get an empty list, not null, before the first scan.
            Sockets = new List<BluetoothSocket>();
        }

        public static string KnownPrinter
        {
            get
            {
                try
                {
                    // After the first read, the cached value is returned, and it may be null when
                    // no address is stored.
                    if (KnownPrinterLoaded)
                        return KnownPrinterSaved;

                    if (KnownPrinterChanged)
                    {
                        string ret = Core.Config.GetSettingsValue("KnownBTHPrinter");
                        // An empty setting and a missing one both become null, so callers only
                        // need a null check.
                        KnownPrinterSaved = String.IsNullOrEmpty(ret) ? null : ret;
                        KnownPrinterLoaded = true;
                        if (String.IsNullOrEmpty(ret))
                        {
                            ret = null;                            
                        }
                        return ret;
                    }

                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
                // Reached when reading the settings throws: the error is logged and the caller
                // sees no known printer.
                return null;
            }
            set
            {
                try
                {
                    // Writes the value through to the settings, then invalidates the cache so the
                    // next get rereads the stored value instead of the old one.
                    Core.Config.SetSetting("KnownBTHPrinter", value);
                    KnownPrinterChanged = true;
                    KnownPrinterLoaded = false;
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
        }

        public static string KnownPcCon
        {
            get
            {
                // Unlike KnownPrinter, this property has no cache and reads the settings on every
                // get; an empty or missing value comes back as null.
                string ret = Core.Config.GetSettingsValue("KnownBTHPcCon");
                if (String.IsNullOrEmpty(ret))
                {
                    ret = null;
                }
                return ret;
            }
            set
            {
                Core.Config.SetSetting("KnownBTHPcCon",value);
            }
        }

        public static List<String> KnownScanner
        {
            get
            {
                // Addresses come straight from BluetoothHID on each read; nothing is cached here.
                return BluetoothHID.KnownAddresses();
            }
        }

        public static BluetoothHelper Instance
        {
            get
            {
                // Created on first read. Creating the object also builds the worker thread but
                // does not start it.
                if (_Instance == null)
                {
                    _Instance = new BluetoothHelper();
                }
                return _Instance;
            }
        }

        public void UpdateBluetoothState()
        {
            // HasBluetooth is true only when Bluetooth is enabled and either a printer is held or
            // at least one known HID device reports a connected socket. A new HIDSocket is built
            // for each device just to query it.
            if (SystemData.Active.ActiveBluetooth == false)
                TelverenForm.HasBluetooth = false;
            else
                TelverenForm.HasBluetooth = Printer != null || BTHID.KnownDevices.Select(d => new HIDSocket(d.Address)).Any(s => s.HidConnected);
        }

        private bool isRunning;
        private Thread thread;
        /// <summary>
        /// Counts consecutive scans in which the printer returned no serial; it is reset on any
        /// serial and after a forced close.
        /// </summary>
        Int32 printerAttempts = 0;
        /// <summary>
        /// Time of the last scan. MinValue makes the first pass with auto-scan on scan immediately.
        /// </summary>
        public DateTime LastScan = DateTime.MinValue;
        public Thread Thread
        {
            get { return thread; }
            set { thread = value; }
        }

        public AslPrinter Printer
        {
            get
            {
                return _Printer;
            }
            set
            {
                // Tracks whether the reference changes, so assigning the same printer again raises
                // no OnChange.
                bool oldState = false;
                if (_Printer != value)
                {
                    oldState = true;
                }
                _Printer = value;
                // Only a non-null printer updates the saved address, so clearing Printer keeps the
                // last address and lets a later scan reconnect it.
                if (value != null)
                {
                    KnownPrinter = value.Address;
                }
                if(oldState)
                {
                    if (_OnChange != null)
                        _OnChange(this, EventArgs.Empty);
                }
            }
        }
        public SerialPcCon PcConn
        {
            get
            {
                return _PcConn;
            }
            set
            {
                // Same change rule as Printer, with debug lines for the old connection being
                // dropped and the new one being set; swapping one connection for another logs
                // both.
                bool oldState = false;
                if (_PcConn != value)
                {
                    if (_PcConn != null)
                    {
                        Logger.Debug("Disconnect SerialPcCon");
                    }
                    if (value != null)
                    {
                        Logger.Debug("Connect SerialPcCon");
                    }
                    oldState = true;
                }
                _PcConn = value;
                if (value != null)
                {
                    // A null value leaves the stored address untouched.
                    KnownPcCon = value.Address;
                }
                if (oldState)
                {
                    if (_OnChange != null)
                        _OnChange(this, EventArgs.Empty);
                }
            }
        }

        public bool IsRunning
        {
            get { return isRunning; }
            set { isRunning = value; }
        }

        public BluetoothHelper()
        {            
                isRunning = false;
                // The thread is a background thread, so it does not keep the process alive on
                // exit; Init must run for the loop to start.
                thread = new Thread(Work);
                thread.IsBackground = true;
                thread.Name = "BluetoothHelper";
        }

        public void Init()
        {
            // isRunning is set before Start so the loop's first check sees true. A second Init
            // call makes Thread.Start throw, because the thread has already been started.
            isRunning = true;
            thread.Start();
        }

        public void Work()
        {
            // With SimulateCeNotWorkingAtPC set, the thread ends at once and no device handling
            // happens.
            if (SimulateCeNotWorkingAtPC)
                return;

            // activeConfig remembers the ActiveBluetooth value last acted on; the loop compares
            // against it to spot the setting being switched on or off.
            bool activeConfig = SystemData.Active.ActiveBluetooth;
            if (SystemData.Active.ActiveBluetooth)
            {
                try
                {
                    // Activates every known HID device at startup when Bluetooth is already on.
                    // Failures are logged and the loop still starts.
                    foreach (BTHID hid in BTHID.KnownDevices)
                    {
                        hid.Activate(true);
                        hid.IsActive = true;
                        hid.Update();
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }        
            }
            // Setting IsRunning to false ends the loop, but only after the current pass and its
            // 15-second wait.
            while (isRunning)
            {
                // A pass also runs right after Bluetooth is switched off, so the off branch below
                // can deactivate the devices and close the printer once.
                if (SystemData.Active.ActiveBluetooth || activeConfig != SystemData.Active.ActiveBluetooth)
                {
                    try
                    {
                        try
                        {
                            if (activeConfig != SystemData.Active.ActiveBluetooth)
                            {

                                if (SystemData.Active.ActiveBluetooth)
                                {
                                    foreach (BTHID hid in BTHID.KnownDevices)
                                    {
                                        hid.Activate(true);
                                        hid.IsActive = true;
                                        hid.Update();
                                    }
                                }
                                else
                                {
                                    // Switching off deactivates every known HID device, then
                                    // closes and clears the printer. The finally block sets
                                    // Printer to null even when Close throws, which also raises
                                    // OnChange.
                                    foreach (BTHID hid in BTHID.KnownDevices)
                                    {
                                        hid.Deactivate();
                                        hid.IsActive = false;
                                        hid.Update();
                                    }
                                    if (Printer != null)
                                    {
                                        try
                                        {
                                            Printer.Close();
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.LogException(ex);
                                        }
                                        finally
                                        {
                                            Printer = null;
                                        }
                                    }
                                }
                                // Recorded only after the transition work, so if that work throws
                                // first, the next pass tries the transition again.
                                activeConfig = SystemData.Active.ActiveBluetooth;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                        }

                        // Scans only when both AutoBluetooth and ActiveBluetooth are set and more
                        // than 20 seconds have passed since LastScan. With the 15-second wait, a
                        // pass that scans is often followed by one that does not.
                        if (SystemData.Active.AutoBluetooth && SystemData.Active.ActiveBluetooth && LastScan.AddSeconds(20) < DateTime.Now)
                        {
                            try
                            {
                                // LastScan is set before searching, so a failing search still
                                // waits the full 20 seconds before it is tried again.
                                LastScan = DateTime.Now;
                                List<BluetoothSocket> Sockets = SystemEnvironment.SearchBluetoothDevices();

                                // continue jumps straight to the loop check, skipping
                                // UpdateBluetoothState and the wait for this pass. The next pass
                                // does not scan, because LastScan was just set.
                                if (Sockets == null)
                                    continue;

                                foreach (BluetoothSocket sock in Sockets)
                                {
                                    // HID sockets are matched against the HID known list by device
                                    // address; any other socket counts as known only when its
                                    // address exactly equals the saved printer address.
                                    if (sock is HIDSocket)
                                    {
                                        sock.KnownAddress = BluetoothHID.IsKnown(((HIDSocket)sock).BluetoothDeviceInfo.DeviceAddress);
                                    }
                                    else
                                    {
                                        string tmpKnownPrinter = KnownPrinter;
                                        sock.KnownAddress = tmpKnownPrinter != null ? tmpKnownPrinter == sock.Address : false;
                                    }
                                }
                                // The local Sockets shadows the static property. A copy of the
                                // scan is published, so the filtering of the local list below does
                                // not change what readers see.
                                lock (BluetoothHelper.Sockets)
                                {
                                    BluetoothHelper.Sockets = new List<BluetoothSocket>(Sockets);
                                }
                                if (_OnChange != null)
                                {
                                    _OnChange(this, EventArgs.Empty);
                                }

                                string knownPrinter = KnownPrinter;
                                if (knownPrinter != null)
                                {
                                    // Keeps only the sockets whose address appears inside the
                                    // saved printer string, then takes the first AslPrinter among
                                    // them.
                                    Sockets = Sockets.Where(s => knownPrinter.IndexOf(s.Address) != -1).ToList();
                                    try
                                    {
                                        AslPrinter knownPrinterDevice = (AslPrinter)Sockets.FirstOrDefault(s => s is AslPrinter);
                                        // A connection is made only when no printer is held.
                                        // Printer is assigned after Connect returns, so a throwing
                                        // Connect leaves Printer null and the connection is
                                        // retried at the next scan.
                                        if (Printer == null && knownPrinterDevice != null)
                                        {
                                            knownPrinterDevice.Connect();
                                            Printer = knownPrinterDevice;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.LogException(ex);
                                    }
                                }

                                // The held printer is probed once per scan. For example, with the
                                // counter at 50, one more null serial gives 51, which exceeds 50,
                                // forces a close and resets the counter to 0. An exception or a
                                // dropped connection closes the printer at once.
                                if (Printer != null)
                                {
                                    bool closeSocket = false;
                                    try
                                    {
                                        String serial = Printer.GetSerial();
                                        if (serial == null)
                                        {
                                            printerAttempts++;
                                            if (printerAttempts > 50)
                                            {
                                                closeSocket = true;
                                                printerAttempts = 0;
                                            }
                                        }
                                        else
                                        {
                                            printerAttempts = 0;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.LogException(ex);
                                        closeSocket = true;
                                    }
                                    if (closeSocket || Printer.Connected == false)
                                    {

                                        try
                                        {
                                            Printer.Close();
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.LogException(ex);
                                        }
                                        finally
                                        {
                                            // Clearing Printer raises OnChange and lets a later
                                            // scan reconnect the saved printer.
                                            Printer = null;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.LogException(ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                }
                try
                {
                    UpdateBluetoothState();
                }
                catch (Exception ex)
                {
                    // Any failure here is logged and the loop still waits before the next pass.
                    Logger.Info("BluetoothHelper error 1: " + DateTime.Now.ToString());
                    Logger.LogException(ex);
                }
                // Waits on a fresh event that is never signalled, so this is a plain pause before
                // the next pass.
                new System.Threading.ManualResetEvent(false).WaitOne(15000); //15 sec
            }
        }

        /// <summary>
        /// Handlers run on the thread that raises the change: the worker thread for scans and
        /// transitions, or the caller's thread when Printer or PcConn is set from outside.
        /// </summary>
        public event EventHandler OnChange
        {
            add
            {
                _OnChange += value;
            }
            remove
            {
                _OnChange -= value;
            }
        }
        private EventHandler _OnChange;
    }
}

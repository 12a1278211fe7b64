/*
 * Tracks a battery's charge, voltage and current by polling one of two devices, STC3115 or
 * STC3105, through their register calls, and turns the readings into clamped, percentage and
 * formatted values. DoCalibration runs from the constructor and can be called again. It first
 * reads the supply line through Port6, then picks the device whose probe answers true and runs
 * that device's routine. The routine reads the registers into lock-guarded properties and drives
 * full and empty detection, which needs a condition to hold on calls more than 30 seconds apart,
 * timed with static timestamps shared by every instance. The display properties derive everything
 * from BatteryCharge, BatteryVoltage and Nennkapazitaet.
 */
using System;
using Telveren;
using System.Threading;

namespace RENRIDOR.Core.Application.Hardware
{
    public class Battery
    {
        /// <summary>
        /// Charge as last read from the device; unlike voltage and current it has a public setter.
        /// Each reading has its own lock object, so reading charge, voltage and current one after
        /// another can mix values from two different DoCalibration runs.
        /// </summary>
        public float BatteryCharge
        {
            get
            {
                float fTemp = 0;
                lock (batteryChargeSyncObject)
                {
                    fTemp = batteryCharge;
                }
                return fTemp;
            }
            set
            {
                lock (batteryChargeSyncObject)
                {
                    batteryCharge = value;
                }

            }
            
        }


		/// <summary>
		/// Set only by the calibration routines; the 3.2 V and 4.1 V detection thresholds and the
		/// display fallbacks all test this value.
		/// </summary>
		public float BatteryVoltage
		{
            get
            {
                float fTemp = 0;
                lock (batteryVoltageSyncObject)
                {
                    fTemp = batteryVoltage;
                }
                return fTemp;
            }
			private set
			{
                lock (batteryVoltageSyncObject)
                {
                    batteryVoltage = value;
                }

			}
		}

        /// <summary>
        /// Holds the device reading, except on the STC3115 path, where bit 4 of the control
        /// register forces it to 0; full detection accepts only values from -10 up to but not
        /// including 50.
        /// </summary>
        public float BatteryCurrent
        {
            get
            {
                float fTemp = 0;
                lock (batteryCurrentSyncObject)
                {
                    fTemp = batteryCurrent;
                }
                return fTemp;
            }
            private set
            {
                lock (batteryCurrentSyncObject)
                {
                    batteryCurrent = value;
                }



            }
        }

        /// <summary>
        /// größer 0  wird geladen
        /// kleiner 0  wird entladen
        /// </summary>
        public bool charging
        {
            get;
            private set;
        }

        /// <summary>
        /// Raised only by full detection and cleared by the last step of each routine whenever
        /// OnBattery is true, so it can read true only while OnBattery is false.
        /// </summary>
        public bool IsFull
        {
            get;
            private set;
        }

        /// <summary>
        /// Raised only by empty detection and cleared on any later run in which OnBattery is false;
        /// once cleared it stays false until detection fires again.
        /// </summary>
        public bool IsEmpty
        {
            get;
            private set;
        }

        /// <summary>
        /// Filled from the count register on each run where bit 0x10 of the mode register is set;
        /// the constructor zeroes it.
        /// </summary>
        public int BatteryCount
        {
            get;
            set;
        }

        private Action batteryCalibration;
        private TimeSpan timeSpan;

        private float batteryCharge = 0;
        private float batteryVoltage = 0;
        private float batteryCurrent = 0;

        private readonly object batteryChargeSyncObject = new object();

        private readonly object batteryVoltageSyncObject = new object();

        private readonly object batteryCurrentSyncObject = new object();

        /// <summary>
        /// Upper bound for NormalizedBatteryCharge and divisor for BatteryChargePercent, in the
        /// unit shown as mAh. The STC3105 full path scales it into the coc base register, and the
        /// STC3115 path passes it to the config and charge helpers.
        /// </summary>
        public float Nennkapazitaet = 2250;
        
        /// <summary>
        /// Latches when full detection fires and keeps it from firing again; it drops after more
        /// than 24 hours, counted across calls, or when empty detection fires.
        /// </summary>
        public bool akku_full = false;

        /// <summary>
        /// Static, so these three timers are shared by every Battery instance, including one
        /// swapped in through Instance; DateTime.MinValue means the timer is not running.
        /// </summary>
        private static DateTime date_time_save_akku_full = DateTime.MinValue;

        private static DateTime date_time_save_akku_empty = DateTime.MinValue;

        private static DateTime date_time_save_akku_full_is_set = DateTime.MinValue;

        /// <summary>
        /// Refreshed at the start of every DoCalibration call from OnBattteryState, and used by the
        /// last step of each routine to clear IsFull or IsEmpty.
        /// </summary>
        public bool OnBattery = false;


        /// <summary>
        /// Created lazily on first read, so the first access runs the constructor and with it a
        /// DoCalibration pass against the hardware. The setter replaces the shared object; setting
        /// null makes the next read build a new one.
        /// </summary>
        public static Battery Instance
        {
            get
            {
                if (sm_Instance == null)
                {
                    sm_Instance = new Battery();
                }
                return sm_Instance;

            }
            set
            {
                sm_Instance = value;

            }

        }
        private static Battery sm_Instance = null;

        

        /// <summary>
        /// Zeroes the readings and then calibrates at once, so constructing a Battery does device
        /// I/O and, on the STC3115 initialisation path, blocks for at least eight seconds.
        /// </summary>
        public Battery()
        {
            BatteryVoltage = 0;
            BatteryCurrent = 0;
            BatteryCharge = 0;
            BatteryCount = 0;

            DoCalibration();
        }


        /// <summary>
        /// Returns the inverse of pin 6 on Port6, so a low line gives true. Each call reads the
        /// port device, and a failed read raises a Win32Exception from DigitalIO.
        /// </summary>
        public bool OnBattteryState()
        {
            bool bErgebniss = false;

            bErgebniss = ! Port6.Instance.DigitalIOLine6;


            return bErgebniss;
        }

        /// <summary>
        /// Any exception from the port read, the probes or a register call is caught and discarded
        /// here, so a failed run keeps whatever values were set before the failure. If neither
        /// probe answers true, only OnBattery changes.
        /// </summary>
        public void DoCalibration()
        {
            try
            {


                this.OnBattery = OnBattteryState();


                // STC3115 is probed first, so if both probes answered true only the STC3115
                // routine would run.
                if (STC3115.IsST3115())
                {
                    this.DoCalibrationST3115();
                }
                else if (STC3105.IsST3105())
                {
                    this.DoCalibrationST3105();
                }

            }
            catch (Exception exc)
            {

            }
        }




        /// <summary>
        /// Reads the registers only while bit 0x10 of the mode register is set; otherwise it writes
        /// 0x10 to that register, and readings appear from a later run. Each detection branch
        /// writes mode 0x00, the new coc base, control 0x02 and mode 0x10, in that order.
        /// </summary>
        private void DoCalibrationST3105()
        {
            try
            {

                byte ModeReg = STC3105.GetModeRegSTC3105();

                if ((ModeReg & 0x10) == 0x10)
                {
                    BatteryCount = STC3105.GetCountRegSTC3105();
                    BatteryVoltage = STC3105.GetVoltageRegSTC3105();
                    BatteryCurrent = STC3105.GetCurrentRegSTC3105();
                    BatteryCharge = STC3105.GetChargeRegSTC3105();
                    float cocBase = STC3105.GetCocBaseRegSTC3105();

                    /// OK volle Ladung Erkennung
                    if (BatteryVoltage > 4.1f && BatteryCurrent < 50 && BatteryCurrent >= -10 && !akku_full)
                    {
                        // The first qualifying run starts the timer, and a later run more than 30
                        // seconds on fires. Any run that misses the condition resets the timer, so
                        // a single 4.05 V reading between two good ones restarts the wait.
                        if (date_time_save_akku_full == DateTime.MinValue)
                        {
                            date_time_save_akku_full = System.DateTime.Now;
                        }
                        else
                        {
                            TimeSpan TS = System.DateTime.Now - date_time_save_akku_full;
                            if (TS.TotalSeconds > 30)
                            {



                                STC3105.SetModeRegSTC3105(0x00);
                                // With Nennkapazitaet 2250: 2250 / 0.335 = 6716.4, plus 0.5 gives
                                // 6716.9, and the UInt16 cast truncates this to 6716.
                                STC3105.SetCocBaseRegSTC3105((UInt16)(((Nennkapazitaet) / 0.335f) + 0.5));
                                STC3105.SetCtrlRegSTC3105(0x02);
                                STC3105.SetModeRegSTC3105(0x10);
                                date_time_save_akku_full = DateTime.MinValue;
                                akku_full = true;
                                IsFull = true;
                            }

                        }
                    }
                    else
                    {
                        date_time_save_akku_full = DateTime.MinValue;
                    }

                    ///EntladeErkennung
                    if (BatteryVoltage < 3.2f)
                    {
                        // Empty detection ignores the current and akku_full, so while the voltage
                        // stays below 3.2 V it fires again each time a later run comes more than
                        // 30 seconds after the timer restarts.
                        if (date_time_save_akku_empty == DateTime.MinValue)
                        {
                            date_time_save_akku_empty = System.DateTime.Now;
                        }
                        else
                        {
                            TimeSpan TS = System.DateTime.Now - date_time_save_akku_empty;
                            if (TS.TotalSeconds > 30)
                            {

                                STC3105.SetModeRegSTC3105(0x00);
                                // Writes a coc base of 0 and also drops akku_full, so full
                                // detection can fire on the next charge.
                                STC3105.SetCocBaseRegSTC3105(0);
                                STC3105.SetCtrlRegSTC3105(0x02);
                                STC3105.SetModeRegSTC3105(0x10);
                                date_time_save_akku_empty = DateTime.MinValue;
                                akku_full = false;
                                IsEmpty = true;
                            }

                        }
                    }
                    else
                    {
                        date_time_save_akku_empty = DateTime.MinValue;
                    }

                    if (akku_full)
                    {
                        // The 24-hour timer starts on the same run that latches akku_full, because
                        // this block follows full detection.
                        if (date_time_save_akku_full_is_set == DateTime.MinValue)
                        {
                            date_time_save_akku_full_is_set = System.DateTime.Now;
                        }
                        else
                        {
                            TimeSpan TS = System.DateTime.Now - date_time_save_akku_full_is_set;
                            // After more than 24 hours akku_full drops, letting full detection run
                            // again if the readings still meet it; IsFull is not touched here.
                            if (TS.TotalHours > 24)
                            {
                                akku_full = false;
                                date_time_save_akku_full_is_set = DateTime.MinValue;
                            }
                        }
                    }
                    else
                    {
                        date_time_save_akku_full_is_set = DateTime.MinValue;
                    }
                    



                }
                else
                {
                    STC3105.SetModeRegSTC3105(0x10);
                }

                // IsFull survives only while OnBattery is false and IsEmpty only while it is true.
                // For example, a run with OnBattery true clears IsFull even if full detection set
                // it moments earlier.
                IsFull = IsFull && !OnBattery;
                IsEmpty = IsEmpty && OnBattery;

            }
            catch (Exception ex)
            {
                
 
            }
        }


   

        
        /// <summary>
        /// Runs an initialisation block when bit 0x10 of the control register is set or
        /// STC3115.initST3115 is still false, then runs the same read and detection cycle as the
        /// STC3105 routine with its own register writes. Each ManualResetEvent here is never
        /// signalled, so WaitOne is a plain 4-second pause; the init block costs at least 8 seconds
        /// and full detection another 4. Exceptions are discarded, as in DoCalibration.
        /// </summary>
        private void DoCalibrationST3115()
        {
            try
            {
                UInt16 CalibReg = 0;

                UInt16 CtrlReg = STC3115.GetCtrlRegSTC3115();

                if ((CtrlReg & 0x10) == 0x10 || !STC3115.initST3115)
                {

                    // init stays true only if both config registers already hold the values
                    // derived from Nennkapazitaet; a rewrite of either one makes the block seed
                    // the state of charge from the voltage.
                    bool init = true;

                    UInt16 setsoc = 0;

                    STC3115.SetCtrlRegSTC3115(0x02);


                    new ManualResetEvent(false).WaitOne(4000, false);

                    //configure akku current
                    CalibReg = STC3115.GetCurrentConfigSTC3115();
                    if (CalibReg != STC3115.CURRENTMODECONFIG(Nennkapazitaet))
                    {
                        STC3115.SetCurrentConfigSTC3115(STC3115.CURRENTMODECONFIG(Nennkapazitaet));
                        init = false;
                    }

                    //configure akku voltage
                    CalibReg = STC3115.GetVoltageConfigSTC3115();
                    if (CalibReg != STC3115.VOLTAGEMODECONFIG(Nennkapazitaet))
                    {
                        STC3115.SetVoltageConfigSTC3115(STC3115.VOLTAGEMODECONFIG(Nennkapazitaet));
                        init = false;
                    }

                    //Sleep
                    new ManualResetEvent(false).WaitOne(4000, false);

                    // Set Initial StateOfCharge 

                    if (!init)
                    {
                      
                        BatteryVoltage = STC3115.GetVoltageRegSTC3115();

                        if( BatteryVoltage > 3.2f)
                        {
                            try
                            {

                                // Maps 3.2 V to 0 and 4.1 V to 100, clamped at 100 and truncated
                                // by the cast. For example, 3.65 V gives 0.45 * 100 / 0.9 + 0.5 =
                                // 50.5, stored as 50, and 4.2 V gives about 111.6, clamped to 100.
                                setsoc = (UInt16)Math.Min((((BatteryVoltage - 3.2f) * (100.0f)) / (0.9)) + 0.5, (100.0f));

                                STC3115.SetSocBaseRegSTC3115(setsoc);
                            }
                            catch (Exception ex3)
                            {

                            }
                        }
                        else
                        {
                            setsoc = 0;

                            STC3115.SetSocBaseRegSTC3115(setsoc);
                        }

                        init = true;

                    }


                    // Writes mode 0x30 and then 0x10, clears the control register and marks the
                    // device initialised, so later runs skip this block until control bit 0x10 is
                    // set again.
                    STC3115.SetModeRegSTC3115(0x30);
                    STC3115.SetModeRegSTC3115(0x10);
                    STC3115.SetCtrlRegSTC3115(0x00);
                    STC3115.initST3115 = true;
                }

                byte ModeReg = STC3115.GetModeRegSTC3115();

                if ((ModeReg & 0x10) == 0x10)
                {
                    BatteryCount = STC3115.GetCountRegSTC3115();
                    BatteryVoltage = STC3115.GetVoltageRegSTC3115();
                    BatteryCurrent = STC3115.GetCurrentRegSTC3115();
                    // Unlike the STC3105 routine, the helper computes the charge from
                    // Nennkapazitaet.
                    BatteryCharge = STC3115.GetChargeRegSTC3115(Nennkapazitaet);
                    UInt16 ctrl = STC3115.GetCtrlRegSTC3115();
                    if ((ctrl & 4) == 4)
                        BatteryCurrent = 0;
                    float Soc = STC3115.GetSocBaseRegSTC3115();


                    // The mode register gets 0x30 on every run above 4.1 V and 0x10 otherwise,
                    // before detection runs.
                    if (BatteryVoltage > 4.1f)
                        STC3115.SetModeRegSTC3115(0x30);
                    else
                        STC3115.SetModeRegSTC3115(0x10);


                    /// OK volle Ladung Erkennung
                    if (BatteryVoltage > 4.1f && BatteryCurrent < 50 && BatteryCurrent >= -10 && !akku_full)
                    {
                        if (date_time_save_akku_full == DateTime.MinValue)
                        {
                            date_time_save_akku_full = System.DateTime.Now;
                        }
                        else
                        {
                            TimeSpan TS = System.DateTime.Now - date_time_save_akku_full;
                            if (TS.TotalSeconds > 30)
                            {
                                //Stop das Sleep Register
                                STC3115.SetCtrlRegSTC3115(0x02);

                                //Sleep
                                new ManualResetEvent(false).WaitOne(4000, false);

                                // Full detection sets the state-of-charge base to 100 after
                                // stopping with control 0x02 and a 4-second pause, then restarts
                                // with mode 0x30 and control 0x00.
                                STC3115.SetSocBaseRegSTC3115(100);

                                STC3115.SetModeRegSTC3115(0x30);
                                STC3115.SetCtrlRegSTC3115(0x00);
                                date_time_save_akku_full = DateTime.MinValue;
                                akku_full = true;
                                IsFull = true;
                            }
                        }
                    }
                    else
                    {
                        date_time_save_akku_full = DateTime.MinValue;
                    }

                    ///EntladeErkennung
                    if (BatteryVoltage < 3.2f)
                    {
                        if (date_time_save_akku_empty == DateTime.MinValue)
                        {
                            date_time_save_akku_empty = System.DateTime.Now;
                        }
                        else
                        {
                            TimeSpan TS = System.DateTime.Now - date_time_save_akku_empty;
                            if (TS.TotalSeconds > 30)
                            {

                                // Empty detection here only writes a base of 0, without the stop
                                // and restart used on full.
                                STC3115.SetSocBaseRegSTC3115(0);
                                
                                date_time_save_akku_empty = DateTime.MinValue;
                                akku_full = false;
                                IsEmpty = true;
                            }
                        }
                    }
                    else
                    {
                        date_time_save_akku_empty = DateTime.MinValue;
                    }

                    if (akku_full)
                    {
                        if (date_time_save_akku_full_is_set == DateTime.MinValue)
                        {
                            date_time_save_akku_full_is_set = System.DateTime.Now;
                        }
                        else
                        {
                            TimeSpan TS = System.DateTime.Now - date_time_save_akku_full_is_set;
                            if (TS.TotalHours > 24)
                            {
                                akku_full = false;
                                date_time_save_akku_full_is_set = DateTime.MinValue;
                            }
                        }
                    }
                    else
                    {
                        date_time_save_akku_full_is_set = DateTime.MinValue;
                    }
                }
                else
                {
                    STC3115.SetModeRegSTC3115(0x10);
                }
                IsFull = IsFull && !OnBattery;
                IsEmpty = IsEmpty && OnBattery;
            }
            catch (Exception ex)
            {
                try
                {
                }
                catch (Exception ex2)
                {


                }
            }
        }




        /// <summary>
        /// Normalisierte Batterieladung
        /// </summary>
        public float NormalizedBatteryCharge
        {
            // Clamps BatteryCharge to the range 0 to Nennkapazitaet; with a capacity of 2250, a
            // reading of 2400 gives 2250 and -30 gives 0.
            get
            {
                float ret = 0f;
                try
                {
                    ret = Math.Min(Math.Max(0, BatteryCharge), Nennkapazitaet);
                }
                catch (Exception)
                {
                }
                return ret;
            }
        }

        /// <summary>
        /// Batterieladung in Prozent
        /// </summary>
        public float BatteryChargePercent
        {
            // With a capacity of 2250 and a clamped charge of 1125, this yields 50. A capacity of
            // 0 gives 0/0, which for floats is NaN rather than an exception.
            get
            {
                float ret = 0f;
                try
                {
                    ret = NormalizedBatteryCharge / Nennkapazitaet * 100f;
                }
                catch (Exception)
                {
                }
                return ret;
            }
        }

        /// <summary>
        /// Formatierte Batterieladung
        /// </summary>
        public string FormattedBatteryCharge
        {
            // n0 formats with no decimals and the current culture's group separator, so 1125.6
            // shows as "1,126 mAh" under en-US.
            get
            {
                return NormalizedBatteryCharge.ToString("n0") + " mAh";
            }
        }
        public string FormattedBatteryCurrent
        {
            get
            {
                return BatteryCurrent.ToString("n0") + " mA";

            }
        }
        public string FormattedBatteryVoltage
        {
            get
            {
                return BatteryVoltage.ToString("n2") + "V";

            }
        }
        /// <summary>
        /// Formatierte Batterieladung in Prozent
        /// </summary>
        public string FormattedBatteryChargePercent
        {
            get
            {
                // A positive percentage is shown as is. At 0 the voltage picks the text: below 3.3
                // V the computed 0%, above 4 V 80%, above 3.5 V 50%, otherwise 15%. For example,
                // 3.7 V shows "50%" and 3.4 V shows "15%".
                if (this.BatteryChargePercent > 0)                
                    return BatteryChargePercent.ToString("n0") + "%";                
                else if (this.BatteryVoltage < 3.3)            
                    return BatteryChargePercent.ToString("n0") + "%";                
                else if (this.BatteryVoltage > 4)            
                    return Convert.ToString(80) + "%";                
                else if (this.BatteryVoltage > 3.5)
                    return Convert.ToString(50) + "%";
                else
                    return Convert.ToString(15) + "%";
            }
        }

        /// <summary>
        /// Formatierte Batterieladung in Prozent
        /// </summary>
        public string FormattedBatteryChargePercentShort
        {
            get
            {
                // Uses the same ladder as FormattedBatteryChargePercent, except that below 3.3 V
                // the percentage uses default float formatting rather than n0.
                if (this.BatteryChargePercent > 0)
                    return BatteryChargePercent.ToString("n0") + "%";
                else if (this.BatteryVoltage < 3.3)
                    return BatteryChargePercent.ToString() + "%";
                else if (this.BatteryVoltage > 4)
                    return Convert.ToString(80) + "%";
                else if (this.BatteryVoltage > 3.5)
                    return Convert.ToString(50) + "%";
                else
                    return Convert.ToString(15) + "%";
            }
        }

        public override string ToString()
        {
            // For example, a clamped charge of 1125 with a capacity of 2250 gives "1,125 mAh(50%)"
            // under en-US formatting.
            return FormattedBatteryCharge + "(" + FormattedBatteryChargePercentShort + ")";
        }
    }





}

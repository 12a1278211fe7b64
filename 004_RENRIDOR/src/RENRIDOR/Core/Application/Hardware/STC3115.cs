using System;
using FS.NetDCU;
using static FS.NetDCU.NI2CFile;
using System.Threading;

namespace RENRIDOR.Core.Application.Hardware
{
    /// <summary>
    /// STC31151 is an accurate and generic micro-power gas gauge intended to compute in real-time 
    /// the battery state of charge (%), without the need of temperature measurement.
    /// </summary>
    internal class STC3115
    {
        #region Command Address

        #region Public commands to EEPROM and RAM registers

        /// <summary>
        /// 8-bit device address
        /// </summary>
        public const byte STC_3115_ADDRESS_WR = 0xE0;
        /// <summary>
        /// These are 8-bit address forms. Bit 0 selects read (0xE1) versus write (0xE0).
        /// </summary>
        public const byte STC_3115_ADDRESS_RD = 0xE1;

        /// <summary>
        /// Device mode and operating condition (saved in EEPROM)
        /// </summary>
        public const byte STC_3115_MODE_address = 0x00;

        /// <summary>
        /// CTRL register - for IO and ALM pins state
        /// </summary>
        public const byte STC_3115_CTRL_address = 0x01;

        /// <summary>
        /// The battery current state of charge (% SOC) with 1/512% accuracy,
        /// Low
        /// </summary>
        public const byte STC_3115_Soc_L_address = 0x02;

        /// <summary>
        /// The battery current state of charge (% SOC) with 1/512% accuracy,
        /// High
        /// </summary>
        public const byte STC_3115_Soc_H_address = 0x03;

        /// <summary>
        /// The integrator of the current measurements. It can be reset or preset to any value
        /// Low
        /// </summary>
        public const byte STC_3115_Counter_L_address = 0x04;

        /// <summary>
        /// The integrator of the current measurements. It can be reset or preset to any value
        /// High
        /// </summary>
        public const byte STC_3115_Counter_H_address = 0x05;

        /// <summary>
        /// Serial image of the current being measured across
        /// the battery sense resistor. It is mainly used to correct
        /// the gas gauge current gauging during standby phases.
        /// Low
        /// </summary>
        public const byte STC_3115_Current_L_address = 0x06;

        /// <summary>
        /// Serial image of the current being measured across
        /// the battery sense resistor. It is mainly used to correct
        /// the gas gauge current gauging during standby phases.
        /// High
        /// </summary>
        public const byte STC_3115_Current_H_address = 0x07;

        /// <summary>
        /// Serial image of the battery voltage
        /// Low
        /// </summary>
        public const byte STC_3115_Voltage_L_address = 0x08;

        /// <summary>
        /// Serial image of the battery voltage
        /// High
        /// </summary>
        public const byte STC_3115_Voltage_H_address = 0x09;

        /// <summary>
        /// Approximate temperature of the battery.
        /// This value does not need to be accurate because it is
        /// only used to compensate the RSMALL value. This value
        /// may be inaccurate even to several tenths of degrees, but
        /// it must be stable around the operating temperature.
        /// </summary>
        public const byte STC_3115_Temperature_adress = 0x0A;

        /// <summary>
        /// Initialization value of the current integrator
        /// </summary>
        public const byte STC_3115_CC_ADJ_Factor_adress = 0x0B;

        /// <summary>
        /// Initialization value of the voltage estimator
        /// </summary>
        public const byte STC_3115_VM_ADJ_Factor_adress = 0x0C;

        /// <summary>
        /// The open circuit voltage estimator. The stored voltage
        /// corresponds to the last voltage when no current has
        /// flowed for at least 10 mn
        /// Low
        /// </summary>
        public const byte STC_3115_OCV_L_adress = 0x0D;

        /// <summary>
        /// The open circuit voltage estimator. The stored voltage
        /// corresponds to the last voltage when no current has
        /// flowed for at least 10 mn
        /// High
        /// </summary>
        public const byte STC_3115_OCV_H_adress = 0x0E;

        /// <summary>
        /// Value that depends of the sense resistor
        /// (rSENSE) and of the overall capacity of the battery
        /// in mAH.
        /// Low
        /// </summary>
        public const byte STC_3115_CC_CNF_L_adress = 0x0F;

        /// <summary>
        /// Value that depends of the sense resistor
        /// (rSENSE) and of the overall capacity of the battery
        /// in mAH.
        /// High
        /// </summary>
        public const byte STC_3115_CC_CNF_H_adress = 0x10;

        /// <summary>
        /// Value representative of the voltage measurement
        /// accuracy.
        /// Low
        /// </summary>
        public const byte STC_3115_VM_CNF_L_adress = 0x11;

        /// <summary>
        /// Value representative of the voltage measurement
        /// accuracy.
        /// High
        /// </summary>
        public const byte STC_3115_VM_CNF_H_adress = 0x12;

        /// <summary>
        /// Alarm threshold on state of charge
        /// </summary>
        public const byte STC_3115_Alarm_SOC_address = 0x13;

        /// <summary>
        /// Alarm threshold on battery voltage
        /// </summary>
        public const byte STC_3115_Alarm_Volt_address = 0x14;

        /// <summary>
        /// Relaxation current threshold
        /// </summary>
        public const byte STC_3115_Current_Thres_address = 0x15;

        /// <summary>
        /// Low current counter if current is lower than 3.3% of the
        /// battery capacity per hour
        /// </summary>
        public const byte STC_3115_Relax_count_address = 0x16;

        /// <summary>
        /// Parameter to adjust the time to detect relax mode
        /// </summary>
        public const byte STC_3115_Relax_max_address = 0x17;

        /// <summary>
        /// Parameter to modify temporarily the CC_factor value.
        /// If no value is set, the deafult factor is 0xFFFF,
        /// the CC_factor to account for the capacity is used by the
        /// gas gauge algorithms. If you wish, for instance, to set the
        /// temporary factor to 1.1, write 0x2800 in this location.
        /// Low
        /// </summary>
        public const byte STC_3115_CC_ADJ_Low_Factor_adress = 0x19;

        /// <summary>
        /// Parameter to modify temporarily the VM_factor value
        /// If no value is set, the deafult factor is 0xFFFF,
        /// the VM_factor to account for the capacity is used by the
        /// gas gauge algorithms. If you wish, for instance, to set the
        /// temporary factor to 1.1, write 0x2800 in this location.
        /// Low
        /// </summary>
        public const byte STC_3115_VM_ADJ_Low_Factor_adress = 0x1A;

        /// <summary>
        /// User register to store a specific value, providing an external method to accelerate 
        /// the convergence of the gas gauge. To do so, the ACC_CC_ADJ register must be written
        /// each time the application microcontroller is resumed, with : ACC_CC_ADJ = OCV vs SOC table (first value )
        /// Low
        /// </summary>
        public const byte STC_3115_ACC_CC_ADJ_L_adress = 0x1B;

        /// <summary>
        /// User register to store a specific value, providing an external method to accelerate 
        /// the convergence of the gas gauge. To do so, the ACC_CC_ADJ register must be written
        /// each time the application microcontroller is resumed, with : ACC_CC_ADJ = OCV vs SOC table (first value )
        /// High
        /// </summary>
        public const byte STC_3115_ACC_CC_ADJ_H_adress = 0x1C;

        /// <summary>
        /// User register to store a specific value, providing an external method to accelerate 
        /// the convergence of the gas gauge. To do so, the ACC_VM_ADJ register must be written
        /// each time the application microcontroller is resumed, with : 
        /// ACC_VM_ADJ = OCV vs SOC table (last value – OCV vs SOC table (first value )
        /// Low
        /// </summary>
        public const byte STC_3115_ACC_VM_ADJ_L_adress = 0x1D;

        /// <summary>
        /// User register to store a specific value, providing an external method to accelerate 
        /// the convergence of the gas gauge. To do so, the ACC_VM_ADJ register must be written
        /// each time the application microcontroller is resumed, with : 
        /// ACC_VM_ADJ = OCV vs SOC table (last value – OCV vs SOC table (first value )
        /// High
        /// </summary>
        public const byte STC_3115_ACC_VM_ADJ_H_adress = 0x1E;

        #endregion

        #region Public commands to RAM only

        /// <summary>
        /// Module ID
        /// </summary>
        public const byte STC_3115_REG_ID_address = 0x18;

        #endregion

        #endregion

        #region Flags
        /// <summary>
        /// These flag are detected during the I2C initialization 
        /// </summary>
        public const byte STC_3115_ID = 0x14;

        /// <summary>
        /// Mode register, lower power mode (10uA) when set, Reset to 0 at init time
        /// </summary>
        public const byte STC_3115_PWR_SAVE = 0x01;

        /// <summary>
        /// Mode register, set the VM_ADJ register to its initial value contained in VM_ADJ_ini0x0C
        /// </summary>
        public const byte STC_3115_CLR_VM_ADJ = 0x02;

        /// <summary>
        /// Mode register, set the CC_ADJ register to its initial value contained in CC_ADJ_ini0x0B
        /// </summary>
        public const byte STC_3115_CLR_CC_ADJ = 0x04;

        /// <summary>
        /// Mode register, Enable the ALM pin
        /// </summary>
        public const byte STC_3115_ALM_ENA = 0x08;

        /// <summary>
        /// Mode register, When written to 1, the fuel gauge algorithm runs. To stop it, then set back GG_RUN_BIT to 0 (do not write 0 to the whole MODE registers since it contains factory calibration values)
        /// </summary>
        public const byte STC_3115_GG_RUN = 0x10;

        /// <summary>
        /// Mode register, Forces the CC_adj to its initial value by the end of the current conversion, and keep it until FORCE_CC bit is reset to 0. This bit has priority over CLR_CC_ADJ.
        /// </summary>
        public const byte STC_3115_FORCE_CC = 0x20;

        /// <summary>
        /// Mode register, Force the VM_adj to its initial value by the end of the current conversion and keep it until FORCE_VM bit is set to 0. This bit has priority over CLR_VM_ADJ.
        /// </summary>
        public const byte STC_3115_FORCE_VM = 0x40;

        /// <summary>
        /// CTRL register,  IO pin sets to 1 when written.
        /// </summary>
        public const byte STC_3115_PWR_IO0DATA = 0x01;

        /// <summary>
        /// CTRL register, Software reset (after battery management)
        /// </summary>
        public const byte STC_3115_GG_RST = 0x02;

        /// <summary>
        /// CTRL register, Set by STC3115 when the voltage measurement is the Max set in the configuration VM_CNF set by user.
        /// </summary>
        public const byte STC_3115_GG_VM = 0x04;

        /// <summary>
        /// CTRL register, Set when the Battery remove is detected in mixed mode.
        /// </summary>
        public const byte STC_3115_BATFAIL = 0x08;

        /// <summary>
        /// CTRL register,  A POR condition has occured since the last clear.
        /// </summary>
        public const byte STC_3115_PORDET = 0x10;

        /// <summary>
        /// CTRL register, alarm indicator. Set to 1 if SOC<ALRM_LEVEL when a new computation of the SOC is made. Necessary to require an ALARM
        /// </summary>
        public const byte STC_3115_ALM_SOC = 0x20;

        /// <summary>
        /// CTRL register, alarm indicator: set to 1 if measured voltage<ALM_LEVEL when a new voltage measurement has been achieved. Necessary to require an ALARM
        /// </summary>
        public const byte STC_3115_ALM_VOLT = 0x40;
        #endregion

        #region Battery parameters 

        public const float NENN_KAPA = 2250.0f; // [mAh] Nenn-Kapazität des verwendeten Akkus 
        public const float BATT_Ri = 35.0f; // [Müü] - nur um Berechnung des Proz.energieverbrauchs im BatteryMonitor zu § 
        public const float U_AKKU_VOLL = 4.1F; // [V] 
        public const float U_AKKU_LEER = 3.2F; // [V] 
        public const float Ri_AKKU = 35.0F; // [mu] 
        public const float I_AKKU_VOLL = 50F;
        public const float I_AKKU_MIN_ENTL = -10F; // [mA] -1/5 der STC3115-Abtastfreq. Wird der Strom negativ (um einen best. Wert)
        // wird die Energiebilanz des Akkus wieder an die Istwerte herangeführt.
        public const Int32 DELAY_AKKU_LEER = 30; //min
        public const float DELAY_AKKU_FULL_IS_SET = 24F; // [h], solange istKap=100% bleibt, wird die ganze Energiebilanz exakt rechnerisch zurückgesetzt (siehe gung-Akkuenergie)
        public const float SHUNT_WERT = 0.020F; // [mU] - Meßwiderstand für den Ladestrom

        /// <summary>
        /// Represents the voltage scale for the STC3115. 
        /// </summary>
        /// <remarks>
        /// <para>Voltage scale range: VMAX = 4.431 V</para>
        /// <para>Recolution: VMAX/2^13 = 540.172 uV</para>
        /// <para>Working Range: VMAX/4 = 1.107 V</para>
        /// <para>LSB Weight: VMAX/2^13 = 540.172 uV</para>
        /// </remarks>
        public const float VOLTAGE_UNIT = 0.0022F;

        /// <summary>
        /// Represents the current scale for the STC3115.
        /// </summary>
        /// <remarks>
        /// <para>Current scale range: VMAX/rSense</para>
        /// <para>Bit 0 to 11: Accumulated Charge</para>
        /// <para>Bit 12 to 14 : Error-Counter</para>
        /// <para>Bit 15 : Overflow</para>
        /// </remarks>
        public const float CURRENT_UNIT = 0.294f;

        /// <summary>
        /// 1LSB = 1mAh
        /// </summary>
        public const float CHARGE_UNIT = 0.001953125f;

        /// <summary>
        /// Signifies a successful read or write.
        /// </summary>
        public const int OK = 0x0;
        /// <summary>
        /// This is the number of Schedule attempts in Transmit before it gives up.
        /// </summary>
        public const int MaxAttempts = 10;

        #endregion

        /// <summary>
        /// Convert.ToInt16 rounds to the nearest integer, so these fields hold 1 and 81.
        /// </summary>
        public short REG_CC_CNF = Convert.ToInt16(1.408063584513916);
        public short REG_VM_CNF = Convert.ToInt16(81.03958968275073);//81

        /// <summary>
        /// Initialization of STC3115 module
        /// true - bus alredy initialized
        /// </summary>
        public bool init_ST3115 = false;

        private static bool _initST3115;

        public static bool Error = false;

        /// <summary>
        /// Represents the scale value  for the current shunt preference.
        /// </summary>
        /// <remarks>
        /// <para>ShuntPreferences.NominalBatteryCapacity(2250mA) x ShuntPreferences.SenseResistor(0.02fOhm)</para>
        /// <para>x 1000 -> AmpereToMiliAmpere</para>
        /// <para>ShuntPreferences.Offset(49.556)</para>
        /// </remarks>
        /// <returns>STC3115 formatted current value</returns>
        public static ushort CURRENTMODECONFIG(float batteryCapacity = NENN_KAPA)
        {
            ushort result = 0x0;
            try
            {
                // With the defaults, 0.020 × 2250 × 1000 = 45000, and 45000 / 49.556 ≈ 908.06. The
                // + 0.5 rounds this to 908 on truncation.
                result = (ushort)((SHUNT_WERT * batteryCapacity * 1000) / 49.556 + 0.5);
            }
            catch (Exception)
            {
                result = 0x0;
            }

            return result;
        }

        /// <summary>
        /// Represents the scale value  for the voltage shunt preference.
        /// </summary>
        /// <remarks>
        /// <para>ShuntPreferences.DarlingtonTransistorSaturationVoltage(35mOhm)xShuntPreferences.NominalBatteryCapacity(2250mA)</para>
        /// <para>ShuntPreferences.offset(977.78)</para>
        /// </remarks>
        /// <returns>STC3115 formatted voltage value</returns>
        public static ushort VOLTAGEMODECONFIG(float batteryCapacity = NENN_KAPA)
        {
            ushort result = 0x0;

            try
            {
                //81
                result = (ushort)(BATT_Ri * batteryCapacity / 977.78 + 0.5);
            }
            catch (Exception)
            {
                result = 0x0;
            }
            return result;
        }

        /// <summary>
        /// This property wraps the static flag, so it is shared across all instances.
        /// </summary>
        public static bool initST3115
        {
            get { return STC3115._initST3115; }
            set { STC3115._initST3115 = value; }
        }

        public STC3115()
        {
        }

        #region Power Management


        private static bool? _IsST3115 = null;

        /// <summary>
        /// IsST3115() value function
        /// </summary>
        /// <returns>true when the module is present on I2C bus</returns>
        public static bool IsST3115()
        {
            bool result = false;
            try
            {
                if (_IsST3115 == null)
                {
                    ushort id = GetREGIDSTC3115();
                    // 0x14 is the value of STC_3115_ID, the fixed content of the ID register.
                    _IsST3115 = id == 0x14;
                    result = id == 0x14;
                }
                else
                    result = (bool)_IsST3115;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        #endregion

        #region I2C Connection

        /// <summary>
        /// A single handle to I2C2 is opened when the class is first used and shared by every
        /// static accessor.
        /// </summary>
        public static NI2CFile NI2C2 = new NI2CFile("I2C2:", NI2CFile.NI2CAccess.GENERIC_READ | NI2CFile.NI2CAccess.GENERIC_WRITE);

        /// <summary>
        /// Sends one I2C transaction and throws on any failure, so every caller's catch block
        /// decides the fallback value. The data buffer is shared by all messages in order: the
        /// write message consumes the leading bytes (the register address, then any payload), and
        /// read messages fill the bytes after them. The header lengths must therefore add up to
        /// data.Length.
        /// </summary>
        private static void Transmit(NI2C_MSG_HEADER[] msg, byte[] data)
        {
            int attempt = 0;
            int result = 0;

            // Scheduling is retried up to MaxAttempts (10) times with a 20 ms pause after each
            // failure, so a dead bus blocks the caller for roughly 200 ms before the exception.
            for (attempt = 0; attempt < MaxAttempts; attempt++)
            {
                result = NI2C2.Schedule(msg, data);
                if (result == OK) break;

                // The wait is used only as a sleep. The event is never signalled, so WaitOne
                // always returns after the 20 ms timeout.
                new ManualResetEvent(false).WaitOne(20);
            }

            // The loop leaves attempt equal to MaxAttempts only when no Schedule call returned OK,
            // because a success breaks out early.
            if (attempt >= MaxAttempts)
                throw new Exception("Colud not sent data to I2C, result: " + result + ", data: " + BitConverter.ToString(data));


            // GetResult is what copies the read bytes back into data. Callers read data[1..] only
            // after this succeeds.
            result = NI2C2.GetResult(msg, data);

            if (result != OK)
                throw new Exception("Colud not recv result from I2C, result: " + result + ", data: " + BitConverter.ToString(data));

            // The completion flags are checked per message after the transfer, so a flagged header
            // fails the whole call even when GetResult reported OK.
            foreach (NI2C_MSG_HEADER header in msg)
            {
                if ((header.chFlags & 0x08) != 0)
                    throw new Exception("ARBITRATION LOST on I2C, header.chDevAddr: " + header.chDevAddr + ", data: " + BitConverter.ToString(data));

                if ((header.chFlags & 0x08) != 0)
                    throw new Exception("TIMEOUT on I2C, header.chDevAddr: " + header.chDevAddr + ", data: " + BitConverter.ToString(data));
            }
        }

        #endregion

        #region ID

        /// <summary>
        /// Read ID command from STC3115
        /// </summary>
        /// <returns>Fixed data input, always 0x14</returns>
        public static byte GetIdRegSTC3115()
        {
            byte result = 0x00;
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 0x01),
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 0x01)
                };
                byte[] data = { STC_3115_REG_ID_address, 0x00 };

                Transmit(msgs, data);

                result = data[1];
            }
            catch (Exception)
            {
                result = 0x00;
            }
            return result;
        }

        /// <summary>
        /// Read ID register from STC3115
        /// </summary>
        /// <returns>The module ID, or 1 when the read failed</returns>
        public static ushort GetREGIDSTC3115()
        {
            ushort result = 0x01;
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 0x01),
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 0x01)
                };
                byte[] data = { STC_3115_REG_ID_address, 0x00 };

                Transmit(msgs, data);

                result = data[1];
            }
            catch (Exception)
            {
                result = 0x01;
            }
            return result;
        }

        #endregion

        #region Mode

        public static byte GetModeRegSTC3115()
        {
            byte result = 0x00;
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 0x01),
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 0x01)
                };
                // Address 0x00 is STC_3115_MODE_address.
                byte[] data = { 0x00, 0x00 };

                Transmit(msgs, data);

                result = data[1];
            }
            catch (Exception)
            {
                // Error is only ever set here and in SetModeRegSTC3115, never cleared, so once
                // true it stays true for the process.
                if (!Error)
                    Error = true;

                result = 0x00;
            }
            return result;
        }

        /// <summary>
        /// The MODE register also holds calibration bits (see the GG_RUN note), so value should be
        /// built from GetModeRegSTC3115 with only the wanted flags changed, not written from
        /// scratch.
        /// </summary>
        public static void SetModeRegSTC3115(byte value)
        {
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 0x02)
                };
                byte[] data = { STC_3115_MODE_address, value };

                // This is a single 2-byte write: the register address followed by the new value.
                Transmit(msgs, data);
            }
            catch (Exception)
            {
                if (!Error)
                    Error = true;
            }
        }

        /// <summary>
        /// Read CTRL command from STC3115
        /// </summary>
        /// <returns></returns>
        public static byte GetCtrlRegSTC3115()
        {
            byte result = 0x00;
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x1),
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD,0,0x1)
                };
                byte[] data = { STC_3115_CTRL_address, 0x00 };

                Transmit(msgs, data);

                result = data[1];
            }
            catch (Exception)
            {
                result = 0x00;
            }
            return result;
        }

        /// <summary>
        /// Send argument command from STC3115
        /// </summary>
        /// <param name="value">The argument to send</param>
        public static void SetCtrlRegSTC3115(byte value)
        {
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x2)
                };
                byte[] data = { STC_3115_CTRL_address, value };

                Transmit(msgs, data);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region State of Charge (computed in real time)

        /// <summary>
        /// Read SOC_BASE command from STC3115
        /// </summary>
        /// <returns>soc - State of battery charge</returns>
        public static float GetSocBaseRegSTC3115()
        {
            // 0 is also what callers see when the read fails.
            float soc = 00.0f;
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x1),
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD,0,0x02)
                };
                byte[] data = { STC_3115_Soc_L_address, 0, 0 };

                Transmit(msgs, data);

                // The raw register is unsigned, little-endian, in 1/512 % steps (CHARGE_UNIT =
                // 1/512). For example, raw 25600 gives 50.0 % and raw 51200 gives 100.0 %.
                soc = BitConverter.ToUInt16(data, 1) * CHARGE_UNIT;
                // A reading above 100.5 % is reported as 100 %, and the chip's SOC register is
                // rewritten to 100 % so later reads agree. A read therefore has a write side
                // effect.
                if (soc > 100.5f)
                {
                    soc = 100.0f;
                    SetSocBaseRegSTC3115((ushort)soc);
                }
                else if (soc < 0.0f)
                {
                    soc = 0.0f;
                    SetSocBaseRegSTC3115((ushort)soc);
                }
            }
            catch (Exception)
            {
                soc = 00.0f;
            }

            return soc;
        }

        /// <summary>
        /// Send STC31151's SOC community order 
        /// </summary>
        /// <param name="value">State of charge to send [0-100%]</param>
        public static void SetSocBaseRegSTC3115(ushort value)
        {
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x3)
                };

                // The multiplication wraps in 16 bits, so value must stay at or below 127. 100
                // gives 51200 (0xC800), but 128 would wrap to 0.
                value *= 512; // Resolution 1/512%

                // The payload is sent low byte first, matching the SOC_L/SOC_H register order. The
                // address byte auto-increments across the two data bytes of the single 3-byte
                // write.
                byte[] data = { STC_3115_Soc_L_address, (byte)(value & 0xFF), (byte)(value >> 8) };

                Transmit(msgs, data);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Accumulated Charge and accumulated conversion counter

        /// <summary>
        /// Read CUP_BASE command from STC3115 function
        /// </summary>
        /// <returns>CUP_BASE - Accumulated Charge and accumulated conversion counter</returns>
        public static int GetCountRegSTC3115()
        {
            int result = 0;
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x1),
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD,0,0x2)
                };

                byte[] data = { STC_3115_Counter_L_address, 0x00, 0x00 };

                Transmit(msgs, data);

                // Low byte at 0x04 and high byte at 0x05 combine to an unsigned 0–65535 value.
                result = data[1];
                result += data[2] << 8;
            }
            catch (Exception)
            {
                result = 0;
            }

            return result;
        }

        #endregion

        #region Counter (Battery Charge)

        /// <summary>
        /// Read BAT_CHARGE_BASE command from STC3115
        /// </summary>
        /// <returns>Battery Charge </returns>
        public static float GetChargeRegSTC3115(float batteryCapacity = NENN_KAPA)
        {
            float result = 0.0f;
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x1),
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD,0,0x02)
                };
                byte[] data = { STC_3115_Soc_L_address, 0x00, 0x00 };

                Transmit(msgs, data);

                // This uses the same SOC decoding as GetSocBaseRegSTC3115, scaled to capacity. For
                // example, 50 % of 2250 mAh gives 1125 mAh.
                float soc = BitConverter.ToUInt16(data, 1) * CHARGE_UNIT;
                result = (soc * batteryCapacity) / 100F;

                // The clamp runs after result is computed, so above 100.5 % the capacity itself is
                // returned and the chip is reset to 100 %.
                if (soc > 100.5f)
                {
                    result = batteryCapacity;
                    SetSocBaseRegSTC3115(100);
                }
                else if (soc < 0.0f)
                {
                    result = 0.0f;
                    SetSocBaseRegSTC3115(0);
                }
            }
            catch (Exception)
            {
                result = 0.0f;
            }

            return result;
        }
        #endregion

        #region Serial Image Of Battery Current

        /// <summary>
        /// Read CURRENT_REG command from STC3115. 
        /// This Read current serial image of the current beign measured across the battery sense resistor. 
        /// When is send "Force_CC" imeadeately will stop to following the current, not mentioned into manual
        /// </summary>
        /// <returns>current - The current battery value</returns>
        public static float GetCurrentRegSTC3115()
        {
            // 0 is returned on failure, which is indistinguishable from a true zero current.
            float result = 0.0f;
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x1),
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD,0,0x02)
                };
                byte[] data = { STC_3115_Current_L_address, 0x00, 0x00 };

                Transmit(msgs, data);

                // Current is read as a signed 16-bit value, so negative readings survive. For
                // example, raw -100 gives -29.4 with CURRENT_UNIT 0.294.
                result = BitConverter.ToInt16(data, 1) * CURRENT_UNIT;
            }
            catch (Exception)
            {
                result = 0.0f;
            }

            return result;
        }

        #endregion

        #region Serial Image of Battery Voltage

        /// <summary>
        /// Read VOLTAGE_REG command from STC3115. 
        /// This Read voltage serial image of the battery. 
        /// When is send "Force_VM" the voltage gas gauge stop running.
        /// </summary>
        /// <returns>voltage - The voltage battery value</returns>
        public static float GetVoltageRegSTC3115()
        {
            float result = 0.0f;
            int conversion = 0;
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x1),
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD,0,0x2)
                };
                byte[] data = { STC_3115_Voltage_L_address, 0x00, 0x00 };

                Transmit(msgs, data);

                // Voltage is assembled unsigned, low byte first. For example, raw 1800 × 0.0022
                // gives 3.96 V.
                conversion = data[1];
                conversion += data[2] << 8;

                result = conversion * VOLTAGE_UNIT;
            }
            catch (Exception)
            {
                result = 0.0F;
            }

            return result;
        }
        #endregion

        #region Data (For translation table process)

        /// <summary>
        /// Read DATA_BASE command from STC3115
        /// </summary>
        /// <returns>data - Use for the translation tables process</returns>
        public static int GetDataRegSTC3115()
        {
            int result = 0;
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x1),
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD,0,0x8)
                };
                // One transfer reads the 8 consecutive registers from SOC_L through Voltage_H,
                // relying on address auto-increment. Only the first two bytes, the raw SOC, are
                // returned.
                byte[] data = { STC_3115_Soc_L_address, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

                Transmit(msgs, data);

                result = data[1];
                result += data[2] << 8;
            }
            catch (Exception)
            {
                result = 0;
            }
            return result;
        }


        #endregion

        #region Nominal Capacity
        /// <summary>
        /// Read CC_CNF command from STC3115
        /// </summary>
        /// <returns>value ti adjust the Nominal battery capacity</returns>
        public static ushort GetCurrentConfigSTC3115()
        {
            ushort result = 0;
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x1),
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD,0,0x2)
                };
                byte[] data = { STC_3115_CC_CNF_L_adress, 0x00, 0x00 };

                Transmit(msgs, data);

                // The register is read as signed and cast to ushort, which keeps the bit pattern.
                // Raw 0xFFFF stays 65535.
                result = (ushort)BitConverter.ToInt16(data, 1);
            }
            catch (Exception)
            {
                result = 0x00;
            }
            return result;
        }
        #endregion

        #region Parameter of resistor shunt
        /// <summary>
        /// Read VM_CNF command from STC3115
        /// </summary>
        /// <returns>This register is not readable</returns>
        public static ushort GetVoltageConfigSTC3115()
        {
            ushort result = 0;
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x1),
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD,0,0x2)
                };   
                byte[] data = { STC_3115_VM_CNF_L_adress, 0x00, 0x00 };

                Transmit(msgs, data);

                result = (ushort)BitConverter.ToInt16(data, 1);
            }
            catch (Exception)
            {
                result = 0x00;
            }
            return result;
        }

        /// <summary>
        /// Send CC_CNF command to STC3115
        /// </summary>
        /// <param name="value">Nominal battery capacity communication value </param>
        public static void SetCurrentConfigSTC3115(ushort value)
        {
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x3)
                };
                // The low byte is sent first, to CC_CNF_L, and the high byte follows into
                // CC_CNF_H.
                byte[] data = { STC_3115_CC_CNF_L_adress, (byte)(value & 0xFF), (byte)(value >> 8) };

                Transmit(msgs, data);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Send Write VM_CNF command from STC3115
        /// </summary>
        /// <param name="value">VM_CNF parameter to send to STC3115 (reserved for the resistor shunt)</param>
        public static void SetVoltageConfigSTC3115(ushort value)
        {
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x3)
                };
                // The low byte is sent first, to VM_CNF_L, and the high byte follows into
                // VM_CNF_H.
                byte[] data = { STC_3115_VM_CNF_L_adress, (byte)(value & 0xFF), (byte)(value >> 8) };

                Transmit(msgs, data);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region CC - Adjusment 

        /// <summary>
        /// Send Write CC_ADJ command from STC3115 function
        /// </summary>
        /// <returns>CC_ADJ - Lower or higher the convergence rate</returns>
        /// <remarks>
        /// <para>RAM initialized at the factor value register</para>
        /// <para>Masking read characteristics of the high and low current</para>
        /// <para>Signal in the SOC register by default 0xFFFF, accurate to 4096 (1mAh/mV), the server to</para>
        /// <para>increase the convergence rate, it is smaller,on the contrary large Note: We should deal with the error adduced</para>
        /// </remarks>
        public static ushort Get_CC_ADJ_STC3115()
        {
            ushort result = 0x0;
            NI2C_MSG_HEADER[] msgs =
            {
                new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x1),
                new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD,0,0x1)
            };
            // Only the single byte at the low-factor address is read, so the result is in the
            // range 0–255.
            byte[] data = { STC_3115_CC_ADJ_Low_Factor_adress, 0x00 };
            try
            {
                Transmit(msgs, data);

                result = data[1];
            }
            catch (Exception)
            {
                result = 0x0;
            }
            return result;
        }

        #endregion

        #region VM - Adjusment

        public static ushort Get_VM_ADJ_STC3115()
        {
            ushort result = 0x0;
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x1),
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD,0,0x1)
                };
                 // Only the single byte at the low-factor address is read, so the result is in the
                 // range 0–255.
                 byte[] data = { STC_3115_VM_ADJ_Low_Factor_adress, 0x00 };
                
                 Transmit(msgs, data);

                result = data[1];
            }
            catch (Exception)
            {
                result = 0x0;
            }
            return result;
        }

        #endregion

        #region Accelerating the convergence

        public static ushort Get_ACC_CC_STC3115()
        {
            ushort result = 0x0;
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x1),
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD,0,0x2)
                };
                byte[] data = { STC_3115_ACC_CC_ADJ_L_adress, 0x00, 0x00 };

                Transmit(msgs, data);

                // The signed read is cast to ushort, which keeps the raw 16-bit pattern.
                result = (ushort)BitConverter.ToInt16(data, 1);//return int16
            }
            catch (Exception)
            {
                result = 0x0;
            }
            return result;
        }

        /// <summary>
        /// Read ACC_VM_ADJ command from STC3115
        /// </summary>
        /// <returns>VM_CNF - Accelerating the convergence</returns>
        public static ushort Get_ACC_VM_STC3115()
        {
            ushort result = 0x0;
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x1),
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD,0,0x2)
                };
                byte[] data = { STC_3115_ACC_VM_ADJ_L_adress, 0x00, 0x00 };

                Transmit(msgs, data);

                // The signed read is cast to ushort, which keeps the raw 16-bit pattern.
                result = (ushort)BitConverter.ToInt16(data, 1);
            }
            catch (Exception)
            {
                result = 0x0;
            }
            return result;
        }

        #endregion

        #region Relax Counter  & Relax Thresold

        /// <summary>
        /// Read RELAX_COUNT command from STC3115
        /// </summary>
        /// <returns>RELAX_COUNT</returns>
        public static ushort GetRelaxCounterSTC3115()
        {
            ushort result = 0x0;
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x1),
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD,0,0x1)
                };
                // This is a one-byte read, so the value is in the range 0–255.
                byte[] data = { STC_3115_Relax_count_address, 0x00 };

                Transmit(msgs, data);

                result = data[1];
            }
            catch (Exception)
            {
                result = 0x0;
            }
            return result;
        }

        /// <summary>
        /// Read RELAX_MAX command from STC3115
        /// </summary>
        /// <returns>RELAX MAX command</returns>
        public static ushort GetRelaxMaxSTC3115()
        {
            ushort result = 0x0;
            try
            {
                NI2C_MSG_HEADER[] msgs =
                {
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_WR,0,0x1),
                    new NI2C_MSG_HEADER(STC_3115_ADDRESS_RD,0,0x1)
                };
                // This is a one-byte read, so the value is in the range 0–255.
                byte[] data = { STC_3115_Relax_max_address, 0x00 };

                Transmit(msgs, data);

                result = data[1];
            }
            catch (Exception)
            {
                result = 0x0;
            }
            return result;
        }
        #endregion
    }
}

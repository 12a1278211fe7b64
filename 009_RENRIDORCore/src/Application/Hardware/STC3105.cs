/*
 * Reads and writes registers of a battery gas-gauge chip over the I2C2 bus through one shared
 * NI2CFile handle. Each accessor builds an array of message headers and one data buffer. A read
 * sends a one-byte write of the register address followed by a read, whose bytes appear in the
 * buffer from index 1 onward; a write sends the address and its values in a single write header.
 * Transmit retries scheduling, fetches the result and throws on any failure, and each accessor
 * catches that, logs it and falls back to 0. Raw register counts are scaled by the unit constants
 * into charge, current and voltage figures, and IsST3105 caches the chip-ID check.
 */
using System;
using System.Linq;
using System.Threading;
using Telveren;
using FS.NetDCU;

namespace RENRIDOR.Core.Application.Hardware
{
    /// <summary>
    /// defines and methods for BMS Chip STC3105
    /// </summary>
    public class STC3105
    {
        // COMMAND BYTES
        //
        public const byte STC_3105_ADDRESS_WR = 0xE0;
        /// <summary>
        /// Device byte of the read headers; the register-address phase and every write use
        /// STC_3105_ADDRESS_WR.
        /// </summary>
        public const byte STC_3105_ADDRESS_RD = 0xE1;

        #region addresses
        public const byte STC_3105_MODE_address = 0;
        public const byte STC_3105_CTRL_address = 1;
        public const byte STC_3105_Charge_L_address = 2;
        public const byte STC_3105_Charge_H_address = 3;
        public const byte STC_3105_Counter_L_address = 4;
        public const byte STC_3105_Counter_H_address = 5;
        public const byte STC_3105_Current_L_address = 6;
        public const byte STC_3105_Current_H_address = 7;
        public const byte STC_3105_Voltage_L_address = 8;
        public const byte STC_3105_Voltage_H_address = 9;
        public const byte STC_3105_SOC_Base_L_address = 10;
        public const byte STC_3105_SOC_Base_H_address = 11;
        public const byte STC_3105_Alarm_SOC_L_address = 12;
        public const byte STC_3105_Alarm_SOC_H_address = 13;
        public const byte STC_3105_Alarm_Volt_address = 14;
        public const byte STC_3105_Current_Thres_address = 15;
        public const byte STC_3105_Relax_count_address = 16;
        /// <summary>
        /// 16-bit values occupy an L/H register pair, low byte first, and the getters rely on this
        /// by reading two bytes starting at the L address.
        /// </summary>
        public const byte STC_3105_REG_ID_address = 24;
        #endregion

        /// <summary>
        /// id of st3105
        /// </summary>
        public const byte STC_3105_ID = 0x12;

        // MODE BITS 
        //
        public const byte STC_3105_PWR_SAVE = 0x04;
        public const byte STC_3105_ALM_ENA = 0x08;
        public const byte STC_3105_GG_RUN = 0x10;

        ///<summary>
        ///CTRL bits
        /// </summary>
        public const byte STC_3105_PWR_IO0DATA = 0x01;
        public const byte STC_3105_GG_RST = 0x02;

        // SERIAL BITS    
        //
        public const byte STC_3105_GG_EOC = 0x04;
        public const byte STC_3105_VM_EOC = 0x08;
        public const byte STC_3105_PORDET = 0x10;
        public const byte STC_3105_ALM_SOC = 0x20;
        public const byte STC_3105_ALM_VOLT = 0x40;

        public const float NENN_KAPA = 2250.0f; // KAPA = I * T 
        public const float U_AKKU_VOLL = 4.1f;
        public const float U_AKKU_LEER = 3.2f;
        public const float I_AKKU_VOLL = 50f;
        public const float I_AKKU_MIN_ENTL = -10f;
        public const int DELAY_AKKU_LEER = 30;
        public const float DELAY_AKKU_FULL_IS_SET = 24.0f;
        public const float SHUNT_WERT = 0.020f;
        /// <summary>
        /// Scale factors applied to raw register counts by the getters: voltage uses VOLTAGE_UNIT,
        /// current uses CURRENT_UNIT, and both charge and SOC base use CHARGE_UNIT.
        /// </summary>
        public const float VOLTAGE_UNIT = 0.00244f;
        public const float CURRENT_UNIT = 0.5885f; // shuntvolt  voltage_unit / shunt
        public const float CHARGE_UNIT = 0.335f;
        public const int OK = 0;
        /// <summary>
        /// Number of scheduling tries in Transmit; since a 20 ms pause follows each failed try, a
        /// bus that never accepts costs about 200 ms before the exception.
        /// </summary>
        public const int MaxAttempts = 10;



        /// <summary>
        /// For increased robustness or later switch to STC3115, hardwarebased.
        /// </summary>
        private static bool? _IsST3105;
        /// <summary>
        /// Single static bus handle opened for read and write when the class is first used, and
        /// shared by every accessor below.
        /// </summary>
        public static NI2CFile NI2C2 = new NI2CFile("I2C2:", NI2CFile.NI2CAccess.NI2C_OPT_WRITE | NI2CFile.NI2CAccess.NI2C_OPT_READ);

        /// <summary>
        /// Only the first call touches the bus and the result is cached in _IsST3105; a failed read
        /// yields 0 from GetREGIDSTC3105, which is not 0x12, so false is then cached as well.
        /// </summary>
        public static bool IsST3105()
        {
            if (!_IsST3105.HasValue)
            {
                var reg = GetREGIDSTC3105();
                _IsST3105 = reg == STC_3105_ID;

                return reg == STC_3105_ID;
            }

            return _IsST3105.Value;
        }

        /// <summary>
        /// Set by the mode getter and setter after their first failure so later failures of those
        /// calls are not logged again; nothing in this class resets it.
        /// </summary>
        public static bool Error = false;

        /// <summary>
        /// transmit
        /// </summary>
        /// <param name="msg"></param>
        private static void Transmit(NI2CFile.NI2C_MSG_HEADER[] msg, byte[] data)
        {
            int retries = 0;
            int ret = OK;
            // After the loop, retries equals MaxAttempts only if every try failed, which is what
            // the following check tests.
            for (retries = 0; retries < MaxAttempts; retries++)
            {
                ret = NI2C2.Schedule(msg, data);
                if (ret == OK)
                {
                    break;
                }

                new ManualResetEvent(false).WaitOne(20);
            }

			if(!(retries < MaxAttempts))
	        {
	            throw new Exception("Colud not sent data to I2C, result: " + ret + ", data: " + BitConverter.ToString(data));
	        }
			
			// Runs only after scheduling succeeded, with the same headers and buffer; the getters
			// read their values from data only after Transmit returns.
			ret = NI2C2.GetResult(msg, data);

			if(ret != OK)
            {
                throw new Exception("Colud not recv result from I2C, result: " + ret + ", data: " + BitConverter.ToString(data));
	        }

			#region go through all transitions and check for error
            // Bit 0x08 in chFlags is treated as lost arbitration, as the exception says; any
            // header carrying it fails the whole transfer even when GetResult returned OK.
            foreach (var transitionHeader in msg)
            {
                if((transitionHeader.chFlags & 0x08) != 0)
                    throw new Exception("ARBITRATION LOST on I2C, header.chDevAddr: " + transitionHeader.chDevAddr + ", data: "  + BitConverter.ToString(data));
            }
            #endregion
        }

        /// <summary>
        /// Reads Id from STC3105
        /// </summary>
        /// <returns>3105 ID is 18 (0x12)</returns>
        public static byte GetIdRegSTC3105()
        {
            // Stays 0 when the transfer fails, which a caller cannot tell apart from a register
            // that really reads 0.
            byte bluh = 0;

            try
            {
                var msg = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR, 0, 1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD, 0, 1)
                };
                var data = new byte[] { STC_3105_REG_ID_address, 0 };

                // Same two-header read as GetREGIDSTC3105; the ID byte lands in data[1].
                Transmit(msg, data);
                bluh = data[1];
            }
            catch (Exception e)
            {
                Globals.Logger.LogException(e);
            }

            return bluh;
        }

        public static byte GetModeRegSTC3105()
        {
            byte bluh = 0;
            try
            {
                var msg = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR, 0, 1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD, 0, 1),
                };

                var data = new byte[] { STC_3105_MODE_address, 0 };

                Transmit(msg, data);
                bluh = data[1];
            }
            catch (Exception e)
            {
                // Unlike the other getters, failures here are logged only once through the shared
                // Error flag; the method still returns 0.
                if (!Error)
                {
                    Globals.Logger.LogException(e);
                    Error = true;
                }
            }

            return bluh;
        }

        /// <summary>
        /// Sets the mode register self written Batconv will restart after power loss/ low-power to resume learning
        /// Normally this also resets the coulomb-counter but as we are saving learned state and saving power are crucial we accept this
        /// Also low power impacts high power
        /// Equals to default Sleep mode
        /// </summary>
        public static void SetModeRegSTC3105(byte value)
        {
            try
            {
                // One write header of length 2 carries the register address and the value in a
                // single transfer, matching the two-byte data buffer.
                NI2CFile.NI2C_MSG_HEADER[] msg = new[] {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR, 0, 2) };

                byte[] data = new byte[] { STC_3105_MODE_address, value };

                Transmit(msg, data);
            }
            catch (Exception e)
            {
                if (!Error)
                {
                    Globals.Logger.LogException(e);
                    Error = true;
                }
            }
        }

        /// <summary>
        /// Gets the ctrl reg STC3105.
        /// </summary>
        /// <returns>Ctrl</returns>
        public static byte GetCtrlRegSTC3105()
        {
            byte bluh = 0;

            try
            {
                var msg = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR, 0, 1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD, 0, 1)
                };
                var data = new byte[] { STC_3105_CTRL_address, 0 };

                Transmit(msg, data);
                bluh = data[1];

            }
            catch (Exception e)
            {
                Globals.Logger.LogException(e);
            }
            return bluh;
        }

        /// <summary>
        /// Sets the ctrl reg STC3105.
        /// Lower three bits are emty and unassigned.
        /// </summary>
        public static void SetCtrlRegSTC3105(byte value)
        {
            try
            {
                var msg = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR, 0, 2)
                };

                var data = new byte[]
                    {
                        STC_3105_CTRL_address,
						value
                    };

                Transmit(msg,data);

            }
            catch (Exception e)
            {
                // Failures are logged on every call, unlike SetModeRegSTC3105, which logs only the
                // first one.
                Globals.Logger.LogException(e);
            }
        }

        /// <summary>
        /// Gets the coc base reg STC3105.
        /// </summary>
        /// <returns>Coulomb-counter value</returns>
        public static float GetCocBaseRegSTC3105()
        {
            float bluh = 0;

            try
            {
                var msg = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR, 0, 1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD, 0, 2)
                };
                var data = new byte[]
                {
                    STC_3105_SOC_Base_L_address, 0, 0
                };

                Transmit(msg, data);
                // On a little-endian host BitConverter takes data[1] as the low byte; the unsigned
                // value times CHARGE_UNIT gives the result, for example bytes 0x10, 0x00 give 16 *
                // 0.335 = 5.36.
                bluh = BitConverter.ToUInt16(data, 1) * CHARGE_UNIT;

            }
            catch (Exception e)
            {
                Globals.Logger.LogException(e);
            }
            return bluh;
        }

        /// <summary>
        /// Sets the coc base reg STC3105.
        /// </summary>
        public static void SetCocBaseRegSTC3105(ushort value)
        {
            try
            {
                var msg = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR, 0, 3)
                };

                // Splits value into its low and then its high byte to match the L/H register
                // order, so 0x1234 is written as 0x34, 0x12 starting at SOC_Base_L.
                var data = new[]
                {
                    STC_3105_SOC_Base_L_address,
                    (byte)(value & 0xFF),
                    (byte)(value >> 8)
                };

                Transmit(msg, data);

            }
            catch (Exception e)
            {
                Globals.Logger.LogException(e);
            }
        }

        /// <summary>
        /// Gets the coc counter reg STC3105.
        /// </summary>
        /// <returns>Coulombcount</returns>
        public static int GetCountRegSTC3105()
        {
            int bluh = 0;

            try
            {
                var msg = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR, 0, 1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD, 0, 2)
                };

                byte[] data ={STC_3105_Counter_L_address , 0, 0};

                Transmit(msg, data);
                // Combined by hand as unsigned, so the result ranges from 0 to 65535 and is never
                // negative.
                bluh = data[1];
                bluh += data[2] << 8;
            }
            catch (Exception e)
            {
                Globals.Logger.LogException(e);
            }
            return bluh;
        }

        /// <summary>
        /// Gets the charge reg STC3105.
        /// </summary>
        /// <returns>charge value</returns>
        public static float GetChargeRegSTC3105()
        {
            float bluh = 0;

            try
            {
                var msg = new[] {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR, 0, 1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD, 0, 2)
                };

                byte[] data ={STC_3105_Charge_L_address , 0, 0};

                Transmit(msg, data);
                // Read as a signed 16-bit value, so raw bytes 0xFF, 0xFF become -1 and give
                // -0.335.
                bluh = BitConverter.ToInt16(data, 1) * CHARGE_UNIT;

            }
            catch (Exception e)
            {
                Globals.Logger.LogException(e);
            }
            return bluh;
        }

        /// <summary>
        /// Gets the current reg STC3105.
        /// </summary>
        /// <returns>Discharge-current in mA (bipolar)</returns>
        public static float GetCurrentRegSTC3105()
        {
            float bluh = 0;

            try
            {
                var msg = new[]{
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR, 0, 1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD, 0, 2),
                };
                var data = new byte[] {STC_3105_Current_L_address, 0, 0};

                Transmit(msg, data);
                // Signed, so the sign carries the direction of the current; a raw value of 100
                // gives 100 * 0.5885 = 58.85.
                bluh = BitConverter.ToInt16(data, 1) * CURRENT_UNIT;

            }
            catch (Exception e)
            {
                Globals.Logger.LogException(e);
            }

            return bluh;
        }

        /// <summary>
        /// Gets the voltage reg STC3105.
        /// </summary>
        /// <returns>voltage in V</returns>
        public static float GetVoltageRegSTC3105()
        {
            int bluh = 0;
            float auch = 0;

            try
            {
                var msg = new[] {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR, 0, 1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD, 0, 2)
                };

                byte[] data ={STC_3105_Voltage_L_address , 0, 0};

                Transmit(msg, data);
                bluh = data[1];
                bluh += data[2] << 8;
                // The raw count is unsigned; for example, 1640 counts give 1640 * 0.00244 = 4.0016
                // V, between U_AKKU_LEER and U_AKKU_VOLL.
                auch = bluh * VOLTAGE_UNIT;
            }
            catch (Exception e)
            {
                Globals.Logger.LogException(e);
            }
            return auch;

        }

        /// <summary>
        /// Gets the data register of the STC3105.
        /// </summary>
        public static int GetDataRegSTC3105()
        {
            int bluh = 0;

            try
            {
                var msg = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR, 0, 1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD, 0, 8)
                };

                // Reads 8 consecutive bytes from Charge_L, covering registers 2 to 9 (charge,
                // counter, current and voltage) in one transfer, but only the first two are
                // combined and returned, unscaled.
                byte[] data ={
                        STC_3105_Charge_L_address, 0, 0, 0, 0, 0, 0, 0, 0
                    };

                Transmit(msg, data);

                bluh = data[1];
                bluh += data[2] << 8;
            }
            catch (Exception e)
            {
                Globals.Logger.LogException(e);
            }
            return bluh;
        }

        /// <summary>
        /// Reads REG_ID
        /// </summary>
        /// <returns>  16bit register now 8bit</returns>
        public static UInt16 GetREGIDSTC3105()
        {
            UInt16 bluh = 0;
            try
            {
                var msg = new[] {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR, 0, 1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD, 0, 1)};

                byte[] data ={
                        STC_3105_REG_ID_address, 0
                    };

                Transmit(msg, data);
                // Only one byte is read and widened, so although the return type is 16 bit the
                // value never exceeds 255.
                bluh = data[1];

            }
            catch (Exception e)
            {
                Globals.Logger.LogException(e);
            }
            return bluh;
        }
    }

}

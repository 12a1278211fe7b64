/*
 * Drives an STC3115 gauge chip over the I2C bus "I2C2:" through one shared NI2CFile handle. Each
 * getter builds a write header that sends a register index, then a read header. It passes a data
 * array whose first byte is that index and whose remaining bytes receive the register contents,
 * calls Transmit, and scales the raw bytes with the unit constants. Each setter sends a single
 * write of the index followed by the value bytes. Transmit retries the send, checks the result and
 * the header flags, and throws on any failure. Every public method catches, logs and returns a
 * default instead. The register-config calculations read the nominal capacity from
 * SetupObject.Instance.
 */
using System;
using FS.NetDCU;
using System.Threading;
using static Telveren.Globals;

namespace RENRIDOR.Core.Application.Hardware
{
    /// <summary>
    /// Every member except the last three fields is static or const, so callers use the class
    /// without an instance.
    /// </summary>
    class STC3115
    {
        /* STC3115 addresses and argument*/
        public const byte STC_3115_ADDRESS_WR = 0xE0;
        public const byte STC_3115_ADDRESS_RD = 0xE1;

        /// <summary>
        /// Register indexes are sent as the first data byte of each transfer. A 16-bit value sits
        /// in an _L/_H pair with the low byte at the lower index, which is why two-byte reads start
        /// at the _L index.
        /// </summary>
        public const byte STC_3115_MODE_address				 = 0;
        public const byte STC_3115_CTRL_address				 = 1;
        public const byte STC_3115_Soc_L_address             = 2;
        public const byte STC_3115_Soc_H_address             = 3;
        public const byte STC_3115_Counter_L_address         = 4;
        public const byte STC_3115_Counter_H_address         = 5;
        public const byte STC_3115_Current_L_address         = 6;
        public const byte STC_3115_Current_H_address         = 7;
        public const byte STC_3115_Voltage_L_address         = 8;
        public const byte STC_3115_Voltage_H_address         = 9;
        public const byte STC_3115_Temperature_adress	     = 10;

        public const byte STC_3115_CC_ADJ_Factor_adress    = 11;
        public const byte STC_3115_VM_ADJ_Factor_adress    = 12;

        public const byte STC_3115_OCV_L_adress              = 13;
        public const byte STC_3115_OCV_H_adress              = 14;

        public const byte STC_3115_CC_CNF_L_adress            = 15;
        public const byte STC_3115_CC_CNF_H_adress            = 16;
        public const byte STC_3115_VM_CNF_L_adress            = 17;
        public const byte STC_3115_VM_CNF_H_adress            = 18;
        public const byte STC_3115_Alarm_SOC_address		 = 19;
        public const byte STC_3115_Alarm_Volt_address		 = 20;
        public const byte STC_3115_Current_Thres_address		 = 21;
        public const byte STC_3115_Relax_count_address		 = 22;
        public const byte STC_3115_Relax_max_address			 = 23;

        public const byte STC_3115_CC_ADJ_Low_Factor_adress    = 25;
        public const byte STC_3115_VM_ADJ_Low_Factor_adress    = 26;

        public const byte STC_3115_ACC_CC_ADJ_L_adress      = 27;
        public const byte STC_3115_ACC_CC_ADJ_H_adress      = 28;
        public const byte STC_3115_ACC_VM_ADJ_L_adress      = 29;
        public const byte STC_3115_ACC_VM_ADJ_H_adress      = 30;

        /// <summary>
        /// IsST3115 compares the byte read from this index against 0x14, which equals STC_3115_ID.
        /// </summary>
        public const byte STC_3115_REG_ID_address			 = 24;
        public const byte STC_3115_ID 						 = 20;

        /* STC_3115_MODE_address Register masks */
        public const byte STC_3115_PWR_SAVE  = 0x01;
        public const byte STC_3115_CLR_VM_ADJ= 0x02;
        public const byte STC_3115_CLR_CC_ADJ= 0x04;
        public const byte STC_3115_ALM_ENA= 0x08;
        public const byte STC_3115_GG_RUN= 0x10;
        public const byte STC_3115_FORCE_CC= 0x20;
        public const byte STC_3115_FORCE_VM= 0x40;

        /* STC_3115_CTRL_address Register masks */
        public const byte STC_3115_PWR_IO0DATA = 0x01;
        public const byte STC_3115_GG_RST      = 0x02;
        public const byte STC_3115_GG_VM       = 0x04;
        public const byte STC_3115_BATFAIL     = 0x08;
        public const byte STC_3115_PORDET      = 0x10;
        public const byte STC_3115_ALM_SOC     = 0x20;
        public const byte STC_3115_ALM_VOLT    = 0x40;

        public const float NENN_KAPA = 2600;
        public const float BATT_Ri = 35;
        public const float U_AKKU_VOLL = 4.1f;
        public const float U_AKKU_LEER = 3.2f;
        public const float Ri_AKKU = 35;
        public const float I_AKKU_VOLL = 50;
        public const float I_AKKU_MIN_ENTL = -10;
        public const int DELAY_AKKU_LEER = 30;
        public const float DELAY_AKKU_FULL_IS_SET = 24;
        /// <summary>
        /// The shunt resistance in ohms feeds CURRENTMODECONFIG, as BATT_Ri feeds
        /// VOLTAGEMODECONFIG.
        /// </summary>
        public const float SHUNT_WERT = 0.020f;
        /// <summary>
        /// Volts per LSB of the voltage register: 2.2 mV / 1000 = 0.0022, so a raw reading of 1864
        /// gives about 4.10 V.
        /// </summary>
        public const float VOLTAGE_UNIT = 2.2f /*mv*/ / 1000.0f;
        /// <summary>
        /// Multiplies the signed raw current word in GetCurrentRegSTC3115.
        /// </summary>
        public const float CURRENT_UNIT = 0.294f;
        /// <summary>
        /// Equals 1/512 and turns the raw state-of-charge word into percent; SetSocBaseRegSTC3115
        /// applies the inverse factor of 512.
        /// </summary>
        public const float CHARGE_UNIT = 0.001953125f;

        /// <summary>
        /// The success code compared against the results of NI2C2.Schedule and GetResult;
        /// MaxAttempts caps the send retries in Transmit.
        /// </summary>
        public const int OK = 0;
        public const int MaxAttempts = 10;

        /// <summary>
        /// Backing field for initST3115; no logic in this class reads it.
        /// </summary>
        static bool _init_STC_3115 = false;

        /// <summary>
        /// Shared latch for the two mode-register methods: once it is set, their later failures go
        /// unlogged. This class sets it but never clears it.
        /// </summary>
        public static bool Error = false;

        /// <summary>
        /// Computes the CC_CNF register value from the shunt resistance and the configured nominal
        /// capacity. With capacity 2600, 0.020 * 2600 * 1000 / 49.556 = 1049.32, and adding 0.5
        /// before the truncating cast gives 1049, which rounds to nearest. Any exception, such as
        /// one caused by a missing SetupObject instance, is logged and yields 0.
        /// </summary>
        public static ushort CURRENTMODECONFIG()
        {
            ushort returnConfig = 0;
            try
            {
                returnConfig = (ushort)(((SHUNT_WERT) /*Ohm*/ * (SetupObject.Instance.Nennkapazität) /*mAh*/ * 1000) / (49.556) /*µVh/C*/+0.5);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnConfig = 0;
            }
            return returnConfig;
        }

        /// <summary>
        /// Computes VM_CNF the same way from BATT_Ri: 35 * 2600 / 977.78 = 93.07, and adding 0.5
        /// before truncating gives 93. Exceptions are logged and yield 0.
        /// </summary>
        public static ushort VOLTAGEMODECONFIG()
        {
            ushort returnConfig = 0;
            try
            {
                returnConfig = (ushort)(((BATT_Ri) /*Ohm*/ * (SetupObject.Instance.Nennkapazität) /*mAh*/) / (977.78) /*uVh/LSB*/+0.5);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnConfig = 0;
            }
            return returnConfig;
        }

        public static bool initST3115 { get { return _init_STC_3115; } set { _init_STC_3115 = value; } }
        /// <summary>
        /// Cache for IsST3115: null until the first check, then fixed for the rest of the process.
        /// </summary>
        private static bool? _IsST3115 = null;
        /// <summary>
        /// Reads the ID register once and caches whether it equals 0x14. GetREGIDSTC3115 returns 1
        /// after a bus failure instead of throwing, so a failed first read caches false and later
        /// calls never retry.
        /// </summary>
        public static bool IsST3115()
        {
            bool returnST = false;
            try
            {
                if (_IsST3115 == null)
                {
                    ushort readValue = GetREGIDSTC3115();
                    _IsST3115 = (readValue == 0x14);
                    returnST = (readValue == 0x14);
                }
                else
                    returnST = _IsST3115.Value;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnST = false;
            }
            return returnST;
        }

        /// <summary>
        /// The single bus handle used by every transfer, opened read-write when the class is
        /// initialized. If this constructor throws, the failure surfaces as a
        /// TypeInitializationException on first use of the class.
        /// </summary>
        public static FS.NetDCU.NI2CFile NI2C2 = new NI2CFile("I2C2:",
                                           NI2CFile.NI2CAccess.NI2C_READWRITE);

        /// <summary>
        /// Runs one bus transaction. msg lists the headers in order, and data holds the bytes for
        /// all of them, written payload first. Callers read their results from data just after the
        /// bytes they wrote. Every failure throws, so callers can log it and return a default.
        /// </summary>
        private static void Transmit(NI2CFile.NI2C_MSG_HEADER[] msg, byte[] data)
        {
            int i = 0;
            int result = OK;

            /* retry to send the data several times if it fails because of
             * I2C bus busy (arbitration lost) or no ackknowledge
             */
            for (i = 0; i < MaxAttempts; i++, new ManualResetEvent(false).WaitOne(20))
            {
                // After each failed Schedule, the loop's iterator waits 20 ms on an event that is
                // never signalled. Ten failures therefore take about 200 ms before the throw
                // below; a success breaks out without waiting.
                result = NI2C2.Schedule(msg, data);

                /* if write succeeded, exit retry loop */
                if (result == OK)
                {
                    break;
                }
            }
            // i only reaches MaxAttempts when no attempt returned OK, because break skips the
            // loop's increment.
            if (i >= MaxAttempts)
            {
                throw new Exception("Colud not sent data to I2C, result: " + result + ", data: " + BitConverter.ToString(data));
            }

            /* get the source for the data we're interested in */
            result = NI2C2.GetResult(msg, data);
            // A non-OK result from GetResult throws before any caller reads data.
            if (result != OK)
            {
                throw new Exception("Colud not recv result from I2C, result: " + result + ", data: " + BitConverter.ToString(data));
            }

            foreach (var message in msg)
            {
                // The flags of every header are checked after the transfer, and the bit with value
                // 8 set on any header throws.
                if ((message.chFlags & 8) != 0)
                {
                    throw new Exception("ARBITRATION LOST on I2C, header.chDevAddr: " + message.chDevAddr + ", data: " + BitConverter.ToString(data));
                }

                if ((message.chFlags & 8) != 0)
                {
                    throw new Exception("TIMEOUT on I2C, header.chDevAddr: " + message.chDevAddr + ", data: " + BitConverter.ToString(data));
                }
            }
        }

        /// <summary>
        /// Reads the one-byte ID register: the write header sends index 24 from readData[0], and
        /// the read header receives one byte into readData[1]. A failure returns 0, while
        /// GetREGIDSTC3115 returns 1 for the same case.
        /// </summary>
        public static byte GetIdRegSTC3115()
        {
            byte value = 0;
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 1)
                };

                /* Data array used with read requests */
                byte[] readData = new byte[] { STC_3115_REG_ID_address, 0 };
                Transmit(msg, readData);
                value = readData[1];
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                value = 0;
            }
            return value;
        }

        /// <summary>
        /// Reads the mode register at index 0 into readData[1]. Failures return 0 and are logged
        /// only while Error is still false.
        /// </summary>
        public static byte GetModeRegSTC3115()
        {
            byte value = 0;
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 1)
                };

                /* Data array used with read requests */
                byte[] readData = new byte[] { 0x0, 0x0 };
                Transmit(msg, readData);
                value = readData[1];
            }
            catch (Exception ex)
            {
                if (!Error)
                {
                    Logger.LogException(ex);
                    Error = true;
                }
                value = 0;
            }
            return value;
        }

        /// <summary>
        /// Writes value to the mode register as one two-byte write, index 0 followed by the value.
        /// Failures are swallowed and logged only the first time.
        /// </summary>
        public static void SetModeRegSTC3115(byte value)
        {
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
                    /* write command byte and new config */
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 2)
                };
                /* Array for the command and the new register value */
                byte[] writeData = new byte[] { 0x0, value };
                Transmit(msg, writeData);
            }
            catch (Exception ex)
            {
                if (!Error)
                {
                    Logger.LogException(ex);
                    Error = true;
                }
            }
        }

        /// <summary>
        /// Reads the control register at index 1. Failures are logged and return 0, so a returned 0
        /// may mean either a real register value or a failed read.
        /// </summary>
        public static byte GetCtrlRegSTC3115()
        {
            byte value = 0;
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 1)
                };

                /* Data array used with read requests */
                byte[] readData = new byte[] { 1, 0 };
                Transmit(msg, readData);
                value = readData[1];
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                value = 0;
            }
            return value;
        }

        /// <summary>
        /// Writes the control register as index 1 followed by value in a single two-byte write;
        /// errors are logged and not rethrown.
        /// </summary>
        public static void SetCtrlRegSTC3115(byte value)
        {
            try
            {
               
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
                    /* write command byte and new config */
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 2)
                };
                /* Array for the command and the new register value */
                byte[] writeData = new byte[] { STC_3115_CTRL_address, value};
                Transmit(msg, writeData);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Reads the two-byte state-of-charge word and scales it by 1/512 to percent, so raw 25600
        /// gives 50. A result above 100.5 is returned as 100 and also written back to the chip as
        /// 100, which corrects the register as a side effect.
        /// </summary>
        public static float GetSocBaseRegSTC3115()
        {
            float returnValue = 0;
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 2)
                };

                /* Data array used with read requests */
                byte[] readData = new byte[] { STC_3115_Soc_L_address, 0, 0 };
                Transmit(msg, readData);
                // BitConverter uses the platform byte order, so readData[1] becomes the low half
                // of the word only on a little-endian system.
                returnValue = BitConverter.ToUInt16(readData, 1) * CHARGE_UNIT;

                if (returnValue > 100.5)
                {
                    returnValue = 100;
                    SetSocBaseRegSTC3115((ushort)returnValue);
                }
                else if (returnValue < 0)
                {
                    returnValue = 0;
                    SetSocBaseRegSTC3115((ushort)returnValue);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnValue = 0;
            }
            return returnValue;
        }

        /// <summary>
        /// Takes a percentage and writes it to the state-of-charge registers as percent * 512, low
        /// byte first, in one three-byte write. Errors are logged and not rethrown.
        /// </summary>
        public static void SetSocBaseRegSTC3115(ushort value)
        {
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 3)
                };

                // The product is truncated to 16 bits, so 100 becomes 51200, sent as 0x00 then
                // 0xC8, while any input above 127 wraps.
                value = (UInt16)(value * 512);
                /* Data array used with read requests */
                byte[] writeData = new[] { STC_3115_Soc_L_address, (byte)(value & 0xFF), (byte)(value >> 8)};
                Transmit(msg, writeData);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Assembles the unsigned 16-bit counter from registers 4 (low) and 5 (high); for example,
        /// bytes 0x10 and 0x02 give 0x0210 = 528. A failure returns 0.
        /// </summary>
        public static int GetCountRegSTC3115()
        {
            int returnValue = 0;
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 2)
                };

                /* Data array used with read requests */
                byte[] readData = new byte[] { STC_3115_Counter_L_address, 0, 0 };
                Transmit(msg, readData);
                returnValue = readData[1];
                returnValue += readData[2] << 8;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnValue = 0;
            }
            return returnValue;
        }


        /// <summary>
        /// Converts the state-of-charge percent into charge in the unit of the configured capacity:
        /// raw 25600 is 50 %, so with capacity 2600 the method returns 1300. Above 100.5 % it
        /// returns the full capacity and rewrites the register to 100 %.
        /// </summary>
        public static float GetChargeRegSTC3115()
        {
            float returnValue = 0;
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 2)
                };

                /* Data array used with read requests */
                byte[] readData = new byte[] { STC_3115_Soc_L_address, 0, 0 };
                Transmit(msg, readData);
                Single chargePercent = BitConverter.ToUInt16(readData, 1) * CHARGE_UNIT;
                returnValue = chargePercent * SetupObject.Instance.Nennkapazität / 100f;
                if (chargePercent > 100.5)
                {
                    returnValue = SetupObject.Instance.Nennkapazität;
                    SetSocBaseRegSTC3115(100);
                }
                else if (chargePercent < 0)
                {
                    returnValue = 0;
                    SetSocBaseRegSTC3115(0);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnValue = 0;
            }
            return returnValue;
        }

        /// <summary>
        /// Reads the current word as signed, so readings in the opposite direction come out
        /// negative: raw 0xFFF6 is -10, and times 0.294 gives -2.94.
        /// </summary>
        public static float GetCurrentRegSTC3115()
        {
            float returnValue = 0;
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 2)
                };

                /* Data array used with read requests */
                byte[] readData = new byte[] { STC_3115_Current_L_address, 0, 0 };
                Transmit(msg, readData);
                returnValue = BitConverter.ToInt16(readData, 1) * CURRENT_UNIT; 
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnValue = 0;
            }
            return returnValue;
        }

        /// <summary>
        /// Builds the voltage word by hand, adding the low byte to the high byte shifted by 8, so
        /// the result does not depend on platform byte order. It then scales by VOLTAGE_UNIT: raw
        /// 1864 gives 4.1008 V.
        /// </summary>
        public static float GetVoltageRegSTC3115()
        {
            float returnValue = 0;
            int lValue = 0;
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 2)
                };

                /* Data array used with read requests */
                byte[] readData = new byte[] { STC_3115_Voltage_L_address, 0, 0 };
                Transmit(msg, readData);
                lValue = readData[1];
                lValue += readData[2] << 8;
                returnValue = lValue * VOLTAGE_UNIT;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnValue = 0;
            }
            return returnValue;
        }

        /// <summary>
        /// Reads the eight consecutive registers at indexes 2 through 9 in one transfer, so
        /// readData needs 9 bytes: the index plus eight results. Only the first two result bytes,
        /// the raw state-of-charge word, are returned; the other six are not used.
        /// </summary>
        public static int GetDataRegSTC3115()
        {
            int returnValue = 0;
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 8)
                };

                /* Data array used with read requests */
                byte[] readData = new byte[9];
                readData[0] = STC_3115_Soc_L_address;
                Transmit(msg, readData);
                returnValue = readData[1];
                returnValue += readData[2] << 8;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnValue = 0;
            }
            return returnValue;
        }

        /// <summary>
        /// Reads the 16-bit CC_CNF value at indexes 15 and 16. The signed conversion followed by
        /// the cast back to ushort keeps the bit pattern, so 0x0419 returns 1049.
        /// </summary>
        public static ushort GetCurrentConfigSTC3115()
        {
            ushort returnValue = 0;
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 2)
                };

                /* Data array used with read requests */
                byte[] readData = new byte[] { STC_3115_CC_CNF_L_adress, 0, 0 };
                Transmit(msg, readData);
                returnValue = (ushort)BitConverter.ToInt16(readData, 1);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnValue = 0;
            }
            return returnValue;
        }

        /// <summary>
        /// Works like GetCurrentConfigSTC3115, but for VM_CNF at indexes 17 and 18.
        /// </summary>
        public static ushort GetVoltageConfigSTC3115()
        {
            ushort returnValue = 0;
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 2)
                };

                /* Data array used with read requests */
                byte[] readData = new byte[] { STC_3115_VM_CNF_L_adress, 0, 0 };
                Transmit(msg, readData);
                returnValue = (ushort)BitConverter.ToInt16(readData, 1);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnValue = 0;
            }
            return returnValue;
        }

        /// <summary>
        /// Writes CC_CNF in one three-byte write of index 15, low byte and high byte, so 1049 goes
        /// out as 15, 0x19, 0x04. Errors are logged and not rethrown, so callers get no failure
        /// signal.
        /// </summary>
        public static void SetCurrentConfigSTC3115(ushort value)
        {
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
                    /* write command byte and new config */
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 3)
                };

                /* Array for the command and the new register value */
                byte[] writeData = new[] { STC_3115_CC_CNF_L_adress, (byte)(value & 0xff), (byte)(value >> 8) };
                Transmit(msg, writeData);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Writes VM_CNF the same way, starting at index 17.
        /// </summary>
        public static void SetVoltageConfigSTC3115(ushort value)
        {
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
                    /* write command byte and new config */
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 3)
                };

                /* Array for the command and the new register value */
                byte[] writeData = new[] { STC_3115_VM_CNF_L_adress, (byte)(value & 0xff), (byte)(value >> 8) };
                Transmit(msg, writeData);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Reads the ID register, starting from and falling back to 1 rather than 0. That value
        /// never equals 0x14, so IsST3115 treats a failed read as false.
        /// </summary>
        public static ushort GetREGIDSTC3115()
        {
            ushort returnValue = 1;
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 1)
                };

                /* Data array used with read requests */
                byte[] readData = new byte[] { STC_3115_REG_ID_address, 0 };
                Transmit(msg, readData);
                returnValue =  readData[1];
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnValue = 1;
            }
            return returnValue;
        }

        /// <summary>
        /// Reads one byte from register 25 and widens it to ushort; failures return 0.
        /// </summary>
        public static ushort Get_CC_ADJ_STC3115()
        {
            ushort returnValue = 0;
            /* Array for I2C messages */
            NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 1)
                };

            /* Data array used with read requests */
            byte[] readData = new byte[] { STC_3115_CC_ADJ_Low_Factor_adress, 0 };
            try
            {
                Transmit(msg, readData);
                returnValue = readData[1];
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnValue = 0;
            }
            return returnValue;
        }

        /// <summary>
        /// Does the same single-byte read, from register 26.
        /// </summary>
        public static ushort Get_VM_ADJ_STC3115()
        {
            ushort returnValue = 0;
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 1)
                };

                /* Data array used with read requests */
                byte[] readData = new byte[] { STC_3115_VM_ADJ_Low_Factor_adress, 0 };
                Transmit(msg, readData);
                returnValue = readData[1];
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnValue = 0;
            }
            return returnValue;
        }

        /// <summary>
        /// Reads the 16-bit word at indexes 27 and 28, keeping its bit pattern through the signed
        /// conversion.
        /// </summary>
        public static ushort Get_ACC_CC_STC3115()
        {
            ushort returnValue = 0;
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 2)
                };

                /* Data array used with read requests */
                byte[] readData = new byte[] { STC_3115_ACC_CC_ADJ_L_adress, 0, 0 };
                Transmit(msg, readData);
                returnValue = (ushort)BitConverter.ToInt16(readData, 1);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnValue = 0;
            }
            return returnValue;
        }

        /// <summary>
        /// Does the same 16-bit read at indexes 29 and 30.
        /// </summary>
        public static ushort Get_ACC_VM_STC3115()
        {
            ushort returnValue = 0;
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 2)
                };

                /* Data array used with read requests */
                byte[] readData = new byte[] { STC_3115_ACC_VM_ADJ_L_adress, 0, 0 };
                Transmit(msg, readData);
                returnValue = (ushort)BitConverter.ToInt16(readData, 1);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnValue = 0;
            }
            return returnValue;
        }

        /// <summary>
        /// Reads the single-byte register at index 22; failures return 0.
        /// </summary>
        public static ushort GetRelaxCounterSTC3115()
        {
            ushort returnValue = 0;
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 1)
                };

                /* Data array used with read requests */
                byte[] readData = new byte[] { STC_3115_Relax_count_address, 0 };
                Transmit(msg, readData);
                returnValue = readData[1];
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnValue = 0;
            }
            return returnValue;
        }

        /// <summary>
        /// Reads the single-byte register at index 23. It returns 0 on failure, which may also be a
        /// real reading.
        /// </summary>
        public static ushort GetRelaxMaxSTC3115()
        {
            ushort returnValue = 0;
            try
            {
                /* Array for I2C messages */
                NI2CFile.NI2C_MSG_HEADER[] msg = new NI2CFile.NI2C_MSG_HEADER[]
                {
				    new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_WR, 0, 1), new NI2CFile.NI2C_MSG_HEADER(STC_3115_ADDRESS_RD, 0, 1)
                };

                /* Data array used with read requests */
                byte[] readData = new byte[] { STC_3115_Relax_max_address, 0 };
                Transmit(msg, readData);
                returnValue = readData[1];
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                returnValue = 0;
            }
            return returnValue;
        }


        /// <summary>
        /// Convert.ToInt16 rounds to nearest, so these instance fields hold 2 and 94. The second
        /// literal matches the value VOLTAGEMODECONFIG computes before its cast when the capacity
        /// is 2600.
        /// </summary>
        public short REG_CC_CNF = System.Convert.ToInt16(1.5493179198827474);
        public short REG_VM_CNF = System.Convert.ToInt16(93.5679703000675);
        /// <summary>
        /// An instance flag, separate from the static initST3115 property and its backing field.
        /// </summary>
        public bool init_ST3115 = false;
    }
}

using System;
using FS.NetDCU;

namespace RENRIDOR.Core.Application.Hardware
{
    /// <summary>
    /// represents the fuel gauge chip STC3105
    /// </summary>
    public class STC3105
    {
        #region Constants

        /// <summary>
        /// address of stc3105 in write mode
        /// </summary>
        public const byte STC_3105_ADDRESS_WR = 0xe0;
        /// <summary>
        /// address of stc3105 in read mode
        /// </summary>
        public const byte STC_3105_ADDRESS_RD = 0xe1;

        /// <summary>
        /// The numbered register addresses below are sent as the first byte of each transfer to
        /// select where the chip reads or writes.
        /// </summary>
        public const byte STC_3105_MODE_address = 0;      // MODE register address, mode default=0x10 GG_RUN=1
        public const byte STC_3105_CTRL_address = 1;      // control & status register address, ctrl default=0x03
        public const byte STC_3105_Charge_L_address = 2;  // Coulomb counter (accumulator) low-byte address
        public const byte STC_3105_Charge_H_address = 3;  // Coulomb counter (accumulator) high-byte address
        public const byte STC_3105_Counter_L_address = 4; 	// Sigma conversion counter low-byte address
        public const byte STC_3105_Counter_H_address = 5; 	// Sigma conversion counter high-byte address
        public const byte STC_3105_Current_L_address = 6; 	// Battery current low-value register low-byte address, voltage read by STC3105, default=0x1000 (4.096V), range=2.000-4.096V
        public const byte STC_3105_Current_H_address = 7; 	// Battery current low-value register high-byte address, voltage read by STC3105, default=0x1000 (4.096V), range=2.000-4.096V
        public const byte STC_3105_Voltage_L_address = 8; 	// Battery voltage register low-byte address
        public const byte STC_3105_Voltage_H_address = 9; 	// Battery voltage register high-byte address, battery voltage read by STC3105, range=2.000-4.096V
        public const byte STC_3105_SOC_Base_L_address = 10;	// Coulomb counter (accumulator) at the beginning of the current conversion low-byte address
        public const byte STC_3105_SOC_Base_H_address = 11;	// Coulomb counter (accumulator) at the beginning of the current conversion high-byte address
        public const byte STC_3105_Alarm_SOC_L_address = 12; 	// Alarm SOC level low-byte address
        public const byte STC_3105_Alarm_SOC_H_address = 13; 	// Alarm SOC level high-byte address
        public const byte STC_3105_Alarm_Volt_address = 14; 	// Alarm voltage level address
        public const byte STC_3105_Current_Thres_address = 15; // Relax current threshold address, must be set by software before starting GasGauge fonctionality
        public const byte STC_3105_Relax_count_address = 16; 	// Relax counter limit address, can be set to 0 and auto-adjusted by the STC3105 according to the Relaxation time
        public const byte STC_3105_REG_ID_address = 0x18; 	// Software version number (ID Version) address
        public const byte STC_3105_ID = 18;                    // ID Version of the software = 18

        /// <summary>
        /// Bit masks for the MODE register (address 0).
        /// </summary>
        public const byte STC_3105_PWR_SAVE = 0x04;
        public const byte STC_3105_ALM_ENA = 0x08;
        public const byte STC_3105_GG_RUN = 0x10;

        /// <summary>
        /// Bit masks for the CTRL register (address 1).
        /// </summary>
        public const byte STC_3105_PWR_IO0DATA = 0x01;
        public const byte STC_3105_GG_RST = 0x02;
        public const byte STC_3105_GG_EOC = 0x04;
        public const byte STC_3105_VM_EOC = 0x08;
        public const byte STC_3105_PORDET = 0x10;
        public const byte STC_3105_ALM_SOC = 0x20;
        public const byte STC_3105_ALM_VOLT = 0x40;

        // Nominal battery Nennkapazitaet in mAh(change according to the application;
        // use full battery value after complete charge, in the considered conditions; must be > 10mAh in all case)
        public const float NENN_KAPA = 2250f;	// 2.25 Ah 2250mAh

        // Useful full battery voltage (change according to the application;
        // use voltage when leaving constant-voltage mode, in the considered conditions)
        public const float U_AKKU_VOLL = 4.1f;	// 4.1 Volts

        // Useful empty battery voltage (change according to the application)
        public const float U_AKKU_LEER = 3.2f;	// 3.2 Volts

        // Current evaluated when leaving constant-voltage mode (change according to the application;
        // use current when leaving constant-voltage mode, in the considered conditions);
        // set to about C/5 for Li-ion, set a negative value to disable EOC detection
        public const float I_AKKU_VOLL = 50;		// 50 mA

        // Current corresponding to no discharge (flat line on the battery for instance);
        // set to about 10% of C/5 rate for Li-ion (change according to the application)
        public const float I_AKKU_MIN_ENTL = -10;	// -10 mA

        // Delay before resetting empty state Coulomb counter (SOC=0%) after the end of empty
        // state detection when SOC still reads out as 0 (change according to the
        // application, in minutes).
        // - set to 60 minutes for most Li-ion batteries
        // - set to the longest battery charge time (charger off) which can be detected and ignored
        // by software as a wrong empty indication, otherwise; e.g. 30 minutes if for example Li-ion
        // battery was initially empty but is detected at 0% [<5%] SOC after 30 minutes of charge decreasing to 0
        public const int DELAY_AKKU_LEER = 30; //in minuten

        /// <summary>
        /// DELAY_AKKU_FULL_IS_SET, like several constants here, is not referenced in this class.
        /// </summary>
        public const float DELAY_AKKU_FULL_IS_SET = 24f;


        public const float SHUNT_WERT = 0.02f;     //Reisistor 0.02 Ohm

        //internal constants  //Needed from Libarary stc3105.c (dedicaded to hardware)
        public const float VOLTAGE_UNIT = 0.00244f;  //2.44 mV
        public const float CURRENT_UNIT = 0.5885f;   // 0.5885 mA
        public const float CHARGE_UNIT = 0.335f; // About 0.335 mAh

        public const int OK = 0;
        public const int MaxAttempts = 10;

        /// <summary>
        /// This is one shared handle on the I2C2 bus, opened when the class is first used. Every
        /// register access below goes through it.
        /// </summary>
        public static FS.NetDCU.NI2CFile NI2C2 = new FS.NetDCU.NI2CFile("I2C2:",FS.NetDCU.NI2CFile.NI2CAccess.ReadWrite);
        
        #endregion

        #region Properties
        /// <summary>
        /// Set only by the MODE getter and setter when a transfer fails, and never cleared here.
        /// The other accessors swallow errors without touching it.
        /// </summary>
        static public bool Error = false;

        private static bool? _IsST3105 = null;

        #endregion

        #region Methods

        /// <summary>
        /// Reads the ID register once and caches the result. A failed first read returns 0, which
        /// never matches STC_3105_ID, so a bus failure at that moment is cached as "not an STC3105"
        /// for the rest of the process.
        /// </summary>
        public static bool IsST3105()
        {
            if (_IsST3105 == null)
            {
                ushort regId = GetREGIDSTC3105();
                _IsST3105 = (regId == STC_3105_ID);
                return (regId == STC_3105_ID);
            }
            else
                return _IsST3105.Value;
        }

        /// <summary>
        /// Sends the messages in msg, using data as the shared buffer, then collects the result.
        /// Throws if scheduling or the result fails. Callers catch the exception and fall back to
        /// 0.
        /// </summary>
        private static void Transmit(NI2CFile.NI2C_MSG_HEADER[] msg, byte[] data)
        {
            int MaxCounter = 0;
            int result = 0;
            // Scheduling is retried up to MaxAttempts (10) times with a 20 ms wait between tries,
            // about 200 ms in the worst case. MaxCounter only reaches MaxAttempts when every try
            // failed.
            for(MaxCounter = 0; MaxCounter < MaxAttempts; MaxCounter ++)
            {
                result = NI2C2.Schedule(msg, data);
                if(result == OK) break;
                System.Threading.ManualResetEvent Dely = new System.Threading.ManualResetEvent(false);
                Dely.WaitOne(20);
            }
            if(MaxCounter >= MaxAttempts) throw new Exception("Colud not sent data to I2C, result: " + result + ", data: " + BitConverter.ToString(data));
            // The result is fetched once only, after scheduling succeeded. It is not retried.
            result = NI2C2.GetResult(msg, data);
            if(result != OK) throw new Exception("Colud not recv result from I2C, result: " + result + ", data: " + BitConverter.ToString(data));
            foreach(var header in msg)
            {
                if((header.chFlags & 8) != 0)
                    throw new Exception("ARBITRATION LOST on I2C, header.chDevAddr: " + header.chDevAddr + ", data: " + BitConverter.ToString(data));
                if((header.chFlags & 8) != 0)
                    throw new Exception("TIMEOUT on I2C, header.chDevAddr: " + header.chDevAddr + ", data: " + BitConverter.ToString(data));
            }
        }
        
        public static byte GetIdRegSTC3105()
        {
            byte ret = 0;
            try
            {
                // Register read pattern: a 1-byte write of the register address (data[0]), then a
                // read whose bytes land in data[1..]. The buffer is sized as 1 + read length.
                NI2CFile.NI2C_MSG_HEADER[] header = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR,0,1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD,0,1)
                };

                byte[] data = new byte[]
                {
                    STC_3105_REG_ID_address, 0
                };
                Transmit(header,data);
                ret = data[1];
            }
            catch(Exception)
            {}
            // Returns 0 on any failure, so a failed read cannot be told apart from a register
            // holding 0.
            return ret;
        }

        public static byte GetModeRegSTC3105()
        {
            byte ret = 0;
            try
            {
                NI2CFile.NI2C_MSG_HEADER[] header = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR,0,1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD,0,1),
                };
                // data[0] = 0 selects the MODE register (STC_3105_MODE_address).
                byte[] data = new byte[]
                {
                    0, 0
                };
                Transmit(header,data);
                ret = data[1];
            }
            catch(Exception)
            {
                if(Error == false)
                {
                    Error = true;
                }
            }
            return ret;
        }

        public static void SetModeRegSTC3105(byte value)
        {
            try
            {
                // A single 2-byte write: register address, then the value.
                NI2CFile.NI2C_MSG_HEADER[] header = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR,0,2)
                };

                // data[0] stays 0, which is the MODE register address.
                byte[] data = new byte[2];
                data[1] = value;
                Transmit(header,data);
            }
            catch(Exception)
            {
                if(Error == false)
                {
                    Error = true;
                }
            }
        }

        public static byte GetCtrlRegSTC3105()
        {
            byte ret = 0;
            try
            {
                NI2CFile.NI2C_MSG_HEADER[] header = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR,0,1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD,0,1)
                };
                byte[] data = new byte[]
                {
                    STC_3105_CTRL_address, 0
                };
                Transmit(header,data);
                ret = data[1];
            }
            catch(Exception)
            {}
            return ret;
        }
        public static void SetCtrlRegSTC3105(byte value)
        {
            try
            {
                NI2CFile.NI2C_MSG_HEADER[] header = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR,0,2)
                };
                byte[] data = new byte[]
                {
                    STC_3105_CTRL_address,value
                };
                Transmit(header,data);
            }
            catch(Exception)
            {}
        }
        public static float GetCocBaseRegSTC3105()
        {
            float coc = 0;
            try
            {
                NI2CFile.NI2C_MSG_HEADER[] header = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR,0,1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD,0,2)
                };
                byte[] data = new byte[]
                {
                    STC_3105_SOC_Base_L_address, 0, 0
                };
                Transmit(header,data);
                // Read as unsigned, unlike the signed charge register. A raw 0x0BB8 (3000) gives
                // 3000 * 0.335 = 1005 mAh.
                coc = BitConverter.ToUInt16(data,1) * CHARGE_UNIT;
            }
            catch(Exception)
            { }
            return coc;
        }
        /// <summary>
        /// Value is in raw counter units, not mAh. It is written low byte first. For example,
        /// 0x1234 is sent as 0x34, 0x12.
        /// </summary>
        public static void SetCocBaseRegSTC3105(ushort value)
        {
            try
            {
                NI2CFile.NI2C_MSG_HEADER[] header = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR,0,3)
                };
                byte[] data = new byte[]
                {
                    STC_3105_SOC_Base_L_address,
                    (byte)(value & 0xff), (byte)(value >> 8)
                };
                Transmit(header,data);
            }
            catch(Exception)
            {
            }
        }
        public static int GetCountRegSTC3105()
        {
            int counter = 0;
            try
            {
                NI2CFile.NI2C_MSG_HEADER[] header = new[]
                    {
                        new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR,0,1),
                        new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD,0,2)
                    };
                byte[] data = new byte[]
                    {
                        STC_3105_Counter_L_address, 0, 0
                    };
                Transmit(header,data);
                // Combines low and high bytes into a value from 0 to 65535.
                counter = data[1];
                counter += data[2] << 8;
            }
            catch(Exception)
            { }
            return counter;
        }
        public static float GetChargeRegSTC3105()
        {
            float capacity = 0;
            try
            {
                NI2CFile.NI2C_MSG_HEADER[] header = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR,0,1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD,0,2)
                };
                byte[] data = new byte[]
                {
                    STC_3105_Charge_L_address, 0, 0
                };
                Transmit(header,data);
                // Signed 16-bit, so negative charge is kept. BitConverter uses host byte order,
                // which matches the low-byte-first layout only on little-endian hosts. A raw -300
                // gives -300 * 0.335 = -100.5 mAh.
                capacity = BitConverter.ToInt16(data,1) * (CHARGE_UNIT);
            }
            catch(Exception)
            { }
            return capacity;
        }
        public static float GetCurrentRegSTC3105()
        {
            float current = 0;
            try
            {
                NI2CFile.NI2C_MSG_HEADER[] header = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR,0,1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD,0,2)
                };
                byte[] data = new byte[]
                {
                    STC_3105_Current_L_address, 0, 0
                };
                Transmit(header,data);
                // Signed, so the sign gives the current direction. A raw -100 gives -100 * 0.5885
                // = -58.85 mA.
                current = (BitConverter.ToInt16(data,1) * CURRENT_UNIT);
            }
            catch(Exception)
            { }
            return current;
        }
        public static float GetVoltageRegSTC3105()
        {
            int voltCounter = 0;
            float Voltage = 0f;
            try
            {
                NI2CFile.NI2C_MSG_HEADER[] header = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR,0,1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD,0,2)
                };
                byte[] data = new byte[]
                {
                    STC_3105_Voltage_L_address, 0, 0
                };
                Transmit(header,data);
                // Assembled by hand, so it does not depend on host byte order. A raw 1640 gives
                // 1640 * 0.00244 = 4.0016 V.
                voltCounter = data[1];
                voltCounter += data[2] << 8;
                Voltage = (voltCounter * VOLTAGE_UNIT);
            }
            catch(Exception)
            { }
            return Voltage;
        }
        
        /// <summary>
        /// Reads the 8 registers from Charge_L through Voltage_H in one transfer. Only the first
        /// two bytes are returned, as the raw unscaled charge count (0 to 65535).
        /// </summary>
        public static int GetDataRegSTC3105()
        {
            int counter = 0;
            try
            {
                NI2CFile.NI2C_MSG_HEADER[] header = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR,0,1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD,0,8)
                };

                byte[] data = new byte[9];
                data[0] = STC_3105_Charge_L_address;
                Transmit(header,data);
                counter = data[1];
                counter += data[2] << 8;
            }
            catch(Exception)
            { }
            return counter;
        }

        /// <summary>
        /// Same transfer as GetIdRegSTC3105, widened to ushort. Returns 0 on failure.
        /// </summary>
        public static ushort GetREGIDSTC3105()
        {
            ushort reg_id = 0;
            try
            {
                NI2CFile.NI2C_MSG_HEADER[] header = new[]
                {
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_WR, 0, 1),
                    new NI2CFile.NI2C_MSG_HEADER(STC_3105_ADDRESS_RD, 0, 1)
                };
                byte[] data = new byte[]
                {
                    STC_3105_REG_ID_address, 0
                };
                Transmit(header,data);
                reg_id = data[1];
            }
            catch(Exception)
            { }
            return reg_id;
        }
        #endregion
    }
}

/*
 * Decodes fixed-length binary frames from the device into typed fields and keeps the latest values
 * in one in-memory tree. Each Add method accepts one kind of frame and returns false when the
 * frame is null or its length differs from that kind's exact byte count. Otherwise it reads values
 * at fixed offsets starting at index 3 and overwrites the matching sub-object of MAEV1AllData.
 * Bytes 0 to 2 and any bytes after the last field are never read. Multi-byte numbers are decoded
 * with BitConverter, so they are read in the host's byte order. The methods share no state besides
 * MAEV1AllData and do not depend on each other's call order.
 */
using System;
using System.Linq;
using System.Text;
using RENRIDOR.Core.Application.Remote;

namespace RENRIDOR.Core.Application.EV {
    public class MAEV1Data {

        public class ResistCalibration {
            public float gain;
            public float offset;
        }

        /// <summary>
        /// Every sub-object is allocated when the container is constructed, so each Add method can
        /// write its fields without a null check; a parse overwrites values in place instead of
        /// replacing the object.
        /// </summary>
        public class AllMaEV1Data {
            /// <summary>
            /// Groups the measurement blocks; each nested instance is filled by the Add method with
            /// the matching name, e.g. PruefMwDat by AddMWDataPruefEingang.
            /// </summary>
            public class MwData {
                public class MWDataPruefEingang {
                  
                    /// <summary>
                    /// Filled by AddMWDataPruefEingang from the 4-byte floats at offsets 3, 7 and
                    /// 11, in this field order.
                    /// </summary>
                    public float mw_u_l_n;
                    public float mw_u_n_pe;
                    public float mw_u_l_pe;
                }

                /// <summary>
                /// Filled by AddMWData3PhaseMainsEingang with fourteen floats in declaration order,
                /// 4 bytes apart from offset 3, so mw_i_mains_l3_max comes from offsets 55 to 58;
                /// each reading is directly followed by its _max counterpart.
                /// </summary>
                public class MWData3PhaseMainsEingang {
                    public float mw_u_mains_l1;
                    public float mw_u_mains_l1_max;
                    public float mw_u_mains_l2;
                    public float mw_u_mains_l2_max;
                    public float mw_u_mains_l3;
                    public float mw_u_mains_l3_max;
                    public float mw_ipe_mains;
                    public float mw_ipe_mains_max;
                    public float mw_i_mains_l1;
                    public float mw_i_mains_l1_max;
                    public float mw_i_mains_l2;
                    public float mw_i_mains_l2_max;
                    public float mw_i_mains_l3;
                    public float mw_i_mains_l3_max;
                }

              

                // Prüfeingang als direkt gemessene Spannung, aufgesplittet pro Phase

                public class MWData3PhaseEV {
                    /// <summary>
                    /// Filled by AddMWData3PhaseEV from the floats at offsets 3, 7 and 11.
                    /// </summary>
                    public float mw_u_ev_l1;
                    public float mw_u_ev_l2;
                    public float mw_u_ev_l3;
                }

                // Prüfeingang als direkt gemessene Spannung, aufgesplittet pro Phase

                public class MWData3PhaseDUT {
                    /// <summary>
                    /// Filled by AddMWData3PhaseDUT from the floats at offsets 3, 7 and 11.
                    /// </summary>
                    public float mw_u_dut_l1;
                    public float mw_u_dut_l2;
                    public float mw_u_dut_l3;
                }

                /// <summary>
                /// Filled by AddMWDataCP; mw_chrg_state is a 2-byte UTF-16 char from offsets 23 to
                /// 24, unlike the 4-byte floats before it.
                /// </summary>
                public class MWDataCP {
                    public float mw_pwm_positive;
                    public float mw_pwm_negative;
                    public float mw_pwm_duty_cycle;
                    public float mw_pwm_freq;
                    public float mw_charger_current;
                    public char mw_chrg_state;
                }

                public class MWDataPP {
                    public float mw_u_pp_cs;
                    public float mw_u_pp_ev;
                    public float mw_r_pp_cs;
                    public float mw_r_pp_ev;
                    public float mw_i_const;
                    public char mw_pp_cs_state;
                    public char mw_pp_ev_state;
                }

                /// <summary>
                /// Filled by AddMWDataPPCS from the single float at offset 3.
                /// </summary>
                public class MWDataPPCS {
                    public float mw_r_pp_cs;
                }

                /// <summary>
                /// Filled by AddMWDataPPEV from the single float at offset 3.
                /// </summary>
                public class MWDataPPEV {
                    public float mw_r_pp_ev;
                }

                /// <summary>
                /// Filled by AddMWErrorEV; measure_type is a 64-bit value from offsets 5 to 12, and
                /// byte 4 between it and measure_status is skipped.
                /// </summary>
                public class MWDataErrorEV {
              
                    public byte measure_status;
                    public UInt64 measure_type;
                    public ushort test_time_limit;
                    public ushort test_time_actual;
                    
                }


                public MWData3PhaseMainsEingang MainsMwDat = new MWData3PhaseMainsEingang();
                public MWDataPruefEingang PruefMwDat = new MWDataPruefEingang();
                public MWData3PhaseDUT DUT3phMwDat = new MWData3PhaseDUT();
                public MWData3PhaseEV EV3phMwDat = new MWData3PhaseEV();
                public MWDataCP DUTCPMwDat = new MWDataCP();
                public MWDataPP DUTPPMwDat = new MWDataPP();
                public MWDataPPCS DUTPPCSMwDat = new MWDataPPCS();
                public MWDataPPEV DUTPPEVMwDat = new MWDataPPEV();
                public MWDataErrorEV DUTErrorEVMwDat = new MWDataErrorEV();


            }


            /// <summary>
            /// Filled by AddSteuerData: two 32-bit values from offsets 3 and 7, then three 16-bit
            /// values from 11, 13 and 15.
            /// </summary>
            public class SteuerData {
               
                public int sys_status;
                public int relays_status;
                public short err_faults;
                public short switch_status;
                public short hw_switch_status_in;

            } // end SteuerData

            /// <summary>
            /// Filled by AddExpanderData from the single bytes at offsets 3 to 6, in declaration
            /// order.
            /// </summary>
            public class ExpanderData {
                public byte port_d1000;
                public byte port_d1002;
                public byte port_d1004;
                public byte port_d100;

            }// end Expander

            /// <summary>
            /// Filled by AddGWData from 16-bit unsigned values, so although the fields are UInt32
            /// they only ever hold 0 to 65535.
            /// </summary>
            public class GwData {

                public UInt32 test_zeit_A;
                public UInt32 test_zeit_B;
                public UInt32 test_zeit_C;
                public UInt32 test_zeit_D;
                public UInt32 test_zeit_E;
                public UInt32 test_zeit_DiSh;
                public UInt32 test_zeit_PeOp;
            } // end GWData

            /* 
         *  System Data
         *  
         *  power_status               (byte)      0 = battery 1 = external DC Power
         *  hw_version[5]              (ASCII)
         *  usb_connected              (byte)      0 = not connected
         *  bluetooth_connected        (byte)      
         *  reset_cause                (int16_t)     
         *  battery_soc                (int16_t)   %
         *  battery_voltage            (int16_t)    mV
         *  battery_current            (int16_t)    mA
         *  battery_temp               (int16_t)   0.1 ° C
         *  battery_chargevalue        (int16_t)   %
         *  battery_remtime            (int16_t)   min
         */
            public class SystemStatusData {

                public byte power_status;
                public string hw_version;
                public byte usb_connected;
                public byte bluetooth_connected;
                public Int16 reset_cause;
                public Int16 battery_soc;
                public Int16 battery_voltage;
                public Int16 battery_current;
                public Int16 battery_temp;
                public Int16 battery_chargevalue;
                public Int16 battery_remtime;

            }// end System Status


            /// <summary>
            /// Each sub-object is allocated once here and parsers mutate it in place, so a
            /// reference a caller keeps to one of them keeps showing the latest values.
            /// </summary>
            public SteuerData MAEvSteuerData = new SteuerData();
            public ExpanderData MAEvExpanderData = new ExpanderData();
            public GwData MAEvGwData = new GwData();
            public SystemStatusData MAEVSystemStatusData = new SystemStatusData();
            public MwData MaEvMwData = new MwData();
            public GerVersData MAGerVerDat = new GerVersData();

            /// <summary>
            /// Filled by AddGerVersDat; each string is decoded from a fixed-width byte slice, so a
            /// shorter text keeps whatever padding bytes the frame carries.
            /// </summary>
            public class GerVersData {

                public string s_nr;
                public string t_nr;
                public string bezeichnung;
                public string hw_vers;
                public string s_vers;
                public string protokoll_vers;
            }// end GerVers Data
        } // end AllMaEV1Data

      

       

        /// <summary>
        /// Single store written by every Add method; no method here replaces it.
        /// </summary>
        public MAEV1Data.AllMaEV1Data MAEV1AllData = new AllMaEV1Data();

        /// <summary>
        /// Accepts only 29-byte frames; offsets 4 and 10 and the bytes after offset 26 are not
        /// read.
        /// </summary>
        public bool AddSystemData(byte[] input) {

            if (input == null || input.Length != 29) {
                input = null;
                return false;
            }
            
            MAEV1AllData.MAEVSystemStatusData.power_status = input[3];
            // ASCII decoding turns each byte above 0x7F into '?', and padding bytes in the
            // five-byte slice stay in the string.
            MAEV1AllData.MAEVSystemStatusData.hw_version = Encoding.ASCII.GetString(input, 5, 5);
            MAEV1AllData.MAEVSystemStatusData.usb_connected = input[11];
            MAEV1AllData.MAEVSystemStatusData.bluetooth_connected = input[12];
            // The seven 16-bit values sit back to back from offset 13 to 26, two bytes each.
            MAEV1AllData.MAEVSystemStatusData.reset_cause = BitConverter.ToInt16(input, 13);
            MAEV1AllData.MAEVSystemStatusData.battery_soc = BitConverter.ToInt16(input, 15);
            MAEV1AllData.MAEVSystemStatusData.battery_voltage = BitConverter.ToInt16(input, 17);
            MAEV1AllData.MAEVSystemStatusData.battery_current = BitConverter.ToInt16(input, 19);
            // The raw count is stored without scaling; with the 0.1 °C unit from the table above,
            // a raw 235 means 23.5 °C.
            MAEV1AllData.MAEVSystemStatusData.battery_temp = BitConverter.ToInt16(input, 21);
            MAEV1AllData.MAEVSystemStatusData.battery_chargevalue = BitConverter.ToInt16(input, 23);
            MAEV1AllData.MAEVSystemStatusData.battery_remtime = BitConverter.ToInt16(input, 25);

            input = null;

            return true;
        } // end AddSystemData

        /// <summary>
        /// Only checks that the frame is 6 bytes long; nothing is stored, so the result reports
        /// just whether the length matched.
        /// </summary>
        public bool AddSendedSteuerData(byte[] input) {

                     if (input == null || input.Length != 6) {
                input = null;
                return false;
            }
            input = null;
            return true;
        } // end AddSendedSteuerData


        /// <summary>
        /// Accepts only 19-byte frames; bytes 17 and 18 are not read.
        /// </summary>
        public bool AddSteuerData(byte[] input) {

            if (input == null || input.Length != 19) {
                input = null;
                return false;
            }
            
                // Offsets 3 to 6 and 7 to 10 are 32-bit; the three following values are 16-bit and
                // end at offset 16.
                MAEV1AllData.MAEvSteuerData.sys_status = BitConverter.ToInt32(input, 3);
                MAEV1AllData.MAEvSteuerData.relays_status = BitConverter.ToInt32(input, 7);
                MAEV1AllData.MAEvSteuerData.err_faults = BitConverter.ToInt16(input, 11);
                MAEV1AllData.MAEvSteuerData.switch_status = BitConverter.ToInt16(input, 13);
                MAEV1AllData.MAEvSteuerData.hw_switch_status_in = BitConverter.ToInt16(input, 15);

                input = null;
                return true;
        } // end AddSteuerData


        /// <summary>
        /// Accepts only 8-byte frames and copies bytes 3 to 6 unchanged; byte 7 is not read.
        /// </summary>
        public bool AddExpanderData(byte[] input) {

                   if (input == null || input.Length != 8) {
                input = null;
                return false;
            }
            
                MAEV1AllData.MAEvExpanderData.port_d1000 = input[3];
                MAEV1AllData.MAEvExpanderData.port_d1002 = input[4];
                MAEV1AllData.MAEvExpanderData.port_d1004 = input[5];
                MAEV1AllData.MAEvExpanderData.port_d100 = input[6];

                input = null;
                return true;
               
        } // end AddExpanderData

        /// <summary>
        /// Accepts only 19-byte frames; seven 16-bit values span offsets 3 to 16.
        /// </summary>
        public bool AddGWData(byte[] input) {

                    if (input == null || input.Length != 19) {
                input = null;
                return false;
            }
           
                // Each ToUInt16 result is widened to UInt32; e.g. bytes 0xE8 0x03 at offsets 3 and
                // 4 give 1000 on a little-endian host.
                MAEV1AllData.MAEvGwData.test_zeit_A = BitConverter.ToUInt16(input, 3);
                MAEV1AllData.MAEvGwData.test_zeit_B = BitConverter.ToUInt16(input, 5);
                MAEV1AllData.MAEvGwData.test_zeit_C = BitConverter.ToUInt16(input, 7);
                MAEV1AllData.MAEvGwData.test_zeit_D = BitConverter.ToUInt16(input, 9);
                MAEV1AllData.MAEvGwData.test_zeit_E = BitConverter.ToUInt16(input, 11);
                MAEV1AllData.MAEvGwData.test_zeit_DiSh = BitConverter.ToUInt16(input, 13);
                MAEV1AllData.MAEvGwData.test_zeit_PeOp = BitConverter.ToUInt16(input, 15);

                input = null;
                return true;
              
        } // end AddGWData


        /// <summary>
        /// Accepts only 17-byte frames holding three floats at offsets 3, 7 and 11;
        /// AddMWData3PhaseEV and AddMWData3PhaseDUT use the same layout.
        /// </summary>
        public bool AddMWDataPruefEingang(byte[] input) {

                   if (input == null || input.Length != 17) {
                input = null;
                return false;
            }
           
                MAEV1AllData.MaEvMwData.PruefMwDat.mw_u_l_n = BitConverter.ToSingle(input, 3);
                MAEV1AllData.MaEvMwData.PruefMwDat.mw_u_n_pe = BitConverter.ToSingle(input, 7);
                MAEV1AllData.MaEvMwData.PruefMwDat.mw_u_l_pe = BitConverter.ToSingle(input, 11);

                input = null;
                return true;

        }

        /// <summary>
        /// Accepts only 61-byte frames: 3 leading bytes, 14 floats of 4 bytes (56 bytes, offsets 3
        /// to 58) and 2 trailing bytes.
        /// </summary>
        public bool AddMWData3PhaseMainsEingang(byte[] input) {
            if (input == null || input.Length != 61)
            {
                input = null;
                return false;
            }
            
                MAEV1AllData.MaEvMwData.MainsMwDat.mw_u_mains_l1 = BitConverter.ToSingle(input, 3);
                MAEV1AllData.MaEvMwData.MainsMwDat.mw_u_mains_l1_max = BitConverter.ToSingle(input, 7);
                MAEV1AllData.MaEvMwData.MainsMwDat.mw_u_mains_l2 = BitConverter.ToSingle(input, 11);
                MAEV1AllData.MaEvMwData.MainsMwDat.mw_u_mains_l2_max = BitConverter.ToSingle(input, 15);
                MAEV1AllData.MaEvMwData.MainsMwDat.mw_u_mains_l3 = BitConverter.ToSingle(input, 19);
                MAEV1AllData.MaEvMwData.MainsMwDat.mw_u_mains_l3_max = BitConverter.ToSingle(input, 23);
                MAEV1AllData.MaEvMwData.MainsMwDat.mw_ipe_mains = BitConverter.ToSingle(input, 27);
                MAEV1AllData.MaEvMwData.MainsMwDat.mw_ipe_mains_max = BitConverter.ToSingle(input, 31);
                MAEV1AllData.MaEvMwData.MainsMwDat.mw_i_mains_l1 = BitConverter.ToSingle(input, 35);
                MAEV1AllData.MaEvMwData.MainsMwDat.mw_i_mains_l1_max = BitConverter.ToSingle(input, 39);
                MAEV1AllData.MaEvMwData.MainsMwDat.mw_i_mains_l2 = BitConverter.ToSingle(input, 43);
                MAEV1AllData.MaEvMwData.MainsMwDat.mw_i_mains_l2_max = BitConverter.ToSingle(input, 47);
                MAEV1AllData.MaEvMwData.MainsMwDat.mw_i_mains_l3 = BitConverter.ToSingle(input, 51);
                MAEV1AllData.MaEvMwData.MainsMwDat.mw_i_mains_l3_max = BitConverter.ToSingle(input, 55);

                input = null;
                return true;
            
        } // end AddMWData3PhaseMainsEingang

        /// <summary>
        /// Same 17-byte layout as AddMWDataPruefEingang, written into EV3phMwDat.
        /// </summary>
        public bool AddMWData3PhaseEV(byte[] input) {
            if (input == null || input.Length != 17) {
                input = null;
                return false;
            }
            
                MAEV1AllData.MaEvMwData.EV3phMwDat.mw_u_ev_l1 = BitConverter.ToSingle(input, 3);
                MAEV1AllData.MaEvMwData.EV3phMwDat.mw_u_ev_l2 = BitConverter.ToSingle(input, 7);
                MAEV1AllData.MaEvMwData.EV3phMwDat.mw_u_ev_l3 = BitConverter.ToSingle(input, 11);

                input = null;
                return true;

        }

        /// <summary>
        /// Same 17-byte layout as AddMWDataPruefEingang, written into DUT3phMwDat.
        /// </summary>
        public bool AddMWData3PhaseDUT(byte[] input) {

            if (input == null || input.Length != 17) {
                input = null;
                return false;
            }
            
                MAEV1AllData.MaEvMwData.DUT3phMwDat.mw_u_dut_l1 = BitConverter.ToSingle(input, 3);
                MAEV1AllData.MaEvMwData.DUT3phMwDat.mw_u_dut_l2 = BitConverter.ToSingle(input, 7);
                MAEV1AllData.MaEvMwData.DUT3phMwDat.mw_u_dut_l3 = BitConverter.ToSingle(input, 11);

                input = null;
                return true;
            
        } // end AddMWData3PhaseDUT

        /// <summary>
        /// Accepts only 27-byte frames: five floats at offsets 3 to 22, then a char.
        /// </summary>
        public bool AddMWDataCP(byte[] input) {

                     if (input == null || input.Length != 27) {
                input = null;
                return false;
            }
           
                MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_pwm_positive = BitConverter.ToSingle(input, 3);
                MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_pwm_negative = BitConverter.ToSingle(input, 7);
                MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_pwm_duty_cycle = BitConverter.ToSingle(input, 11);
                MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_pwm_freq = BitConverter.ToSingle(input, 15);
                MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_charger_current = BitConverter.ToSingle(input, 19);
                // ToChar consumes two bytes, 23 and 24; e.g. 0x41 0x00 on a little-endian host
                // yields 'A'.
                MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_chrg_state = BitConverter.ToChar(input, 23);

                input = null;
                return true;
            

        } // end AddMWDataCP

        /// <summary>
        /// Reports success only for a 6-byte frame whose byte 3 is zero; any other value, any other
        /// length or null yields false, and nothing is stored.
        /// </summary>
        public bool checkMessage(byte[] input)
        {

            if (input == null || input.Length != 6)
            {
                input = null;
                return false;
            }
            if (input[3] == 0)
            {
                input = null;
                return true;
            }
            else
            {
                input = null;
                return false;
            }
        }



        /// <summary>
        /// Accepts only 9-byte frames; the single float spans offsets 3 to 6.
        /// </summary>
        public bool AddMWDataPPCS(byte[] input) {

                      if (input == null || input.Length != 9) {
                input = null;
                return false;
            }
            
                MAEV1AllData.MaEvMwData.DUTPPCSMwDat.mw_r_pp_cs = BitConverter.ToSingle(input, 3);
                input = null;
                return true;
           

        } // end AddMWDataPPCS

        /// <summary>
        /// Accepts only 9-byte frames; the single float spans offsets 3 to 6.
        /// </summary>
        public bool AddMWDataPPEV(byte[] input) {

            if (input == null || input.Length != 9) {
                input = null;
                return false;
            }
           
                MAEV1AllData.MaEvMwData.DUTPPEVMwDat.mw_r_pp_ev = BitConverter.ToSingle(input, 3);
                input = null;
                return true;
           

        } // end AddMWDataPPEV

        /// <summary>
        /// Accepts only 19-byte frames; offset 4 and bytes 17 to 18 are not read.
        /// </summary>
        public bool AddMWErrorEV(byte[] input) {

            if (input == null || input.Length != 19) {
                input = null;
                return false;
            }
          
                MAEV1AllData.MaEvMwData.DUTErrorEVMwDat.measure_status = input[3];
                MAEV1AllData.MaEvMwData.DUTErrorEVMwDat.measure_type = BitConverter.ToUInt64(input, 5);
                MAEV1AllData.MaEvMwData.DUTErrorEVMwDat.test_time_limit = BitConverter.ToUInt16(input, 13);
                MAEV1AllData.MaEvMwData.DUTErrorEVMwDat.test_time_actual = BitConverter.ToUInt16(input, 15);

                input = null;
                return true;
            
        } // end AddMWErrorEV

        /// <summary>
        /// Accepts only 109-byte frames and cuts six fixed-width text fields back to back from
        /// offset 3: 12, 8, 64, 6, 8 and 6 bytes, ending at offset 106.
        /// </summary>
        public bool AddGerVersDat(byte[] input) {

            if (input == null || input.Length != 109) {
                input = null;
                return false;
            }

            // Skip/Take copies each slice into a new array; e.g. val3 covers offsets 23 to 86.
            byte[] val1 = input.Skip(3).Take(12).ToArray();
            byte[] val2 = input.Skip(15).Take(8).ToArray();
            byte[] val3 = input.Skip(23).Take(64).ToArray();
            byte[] val4 = input.Skip(87).Take(6).ToArray();
            byte[] val5 = input.Skip(93).Take(8).ToArray();
            byte[] val6 = input.Skip(101).Take(6).ToArray();

            // UTF-8 decoding keeps zero bytes as '\0' characters, so fixed-width padding is not
            // trimmed from these strings.
            MAEV1AllData.MAGerVerDat.s_nr = Encoding.UTF8.GetString(val1, 0, val1.Length);
            MAEV1AllData.MAGerVerDat.t_nr = Encoding.UTF8.GetString(val2, 0, val2.Length);
            MAEV1AllData.MAGerVerDat.bezeichnung = Encoding.UTF8.GetString(val3, 0, val3.Length);
            MAEV1AllData.MAGerVerDat.hw_vers = Encoding.UTF8.GetString(val4, 0, val4.Length);
            MAEV1AllData.MAGerVerDat.s_vers = Encoding.UTF8.GetString(val5, 0, val5.Length);
            MAEV1AllData.MAGerVerDat.protokoll_vers = Encoding.UTF8.GetString(val6, 0, val6.Length);

            input = null;
            return true;
        }
    }
}

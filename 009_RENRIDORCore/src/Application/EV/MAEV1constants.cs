/*
 * Holds the one-byte identifiers of the device protocol as constants, grouped in nested classes by
 * kind: general data, measured data, thresholds, default thresholds and control commands; there is
 * no behavior, only values that callers combine with the WRITE or READ flag.
 */
using System;

namespace RENRIDOR.Core.Application.EV
{
    internal class MAEV1constants
    {
        #region Old NativeI2S Classes
        public class RecognitionIds
        {
            /// <summary>
            /// WRITE sets only the top bit, so OR-ing it onto an identifier gives its write form,
            /// while READ, being zero, leaves the identifier unchanged; for example WRITE |
            /// Control.START_BOOTLOADER is 0x80 | 0x7D = 0xFD.
            /// </summary>
            public const byte WRITE = 0x80;
            public const byte READ = 0x00;
            #region General
            public class General
            {
                public const byte ANTWORT = 0x00;
                public const byte SYSTEM_DAT = 0x0E;
                public const byte G_VERS_DAT = 0x10; // Maev1 Version Number
                public const byte ALL_GW_DAT = 0x0F;
                public const byte STEUER_DAT = 0x01;
                public const byte ALL_MW_DAT = 0x02;
                public const byte PP_PE_CS = 0x50;
                public const byte PP_PE_EV = 0x51;
                public const byte ERR_EV = 0x52;
                public const byte ERR_CS = 0x53;
                public const byte PRUEF_DATA = 0x54;
                public const byte MAINS_DAT = 0x55;
                public const byte DUT3PH_DAT = 0x56;
                public const byte DUTCP_DAT = 0x57;
                public const byte EV3_DAT = 0x58;
            }
            #endregion
            #region Measure
            public class Measure
            {
                public const byte RSL_DAT = 0x03;
                public const byte RISO_DAT = 0x04;
                public const byte IABL_DAT = 0x06;
                public const byte IB_DAT = 0x07;
                public const byte FUNKT_DAT = 0x08;
                public const byte PELV_DAT = 0x09;
                public const byte KABEL_DAT = 0x0A;
                public const byte DURCHG_DAT = 0x0B;
                public const byte SHORT_LN_PE_DAT = 0x0C;
                public const byte CTR_MESS_DAT = 0x0D;
                public const byte PABL_DAT = 0x11;
                public const byte PRCD_DAT = 0x12;
                public const byte IB_AUSG_DAT = 0x13;
            }
            #endregion

            #region Threshold
            /// <summary>
            /// These reuse the bytes of Measure.RSL_DAT and Measure.RISO_DAT, so a value alone does
            /// not tell which group it belongs to; the calling context has to.
            /// </summary>
            public class Threshold
            {
                public const byte RSL_DAT = 0x03;
                public const byte RISO_DAT = 0x04;
            }
            #endregion

            #region Default Threshold
            public class DefaultThreshold
            {
                /// <summary>
                /// Same byte as General.SYSTEM_DAT, 0x0E.
                /// </summary>
                public const byte ALL_EEP_GW_DAT = 0x0E;
            }
            #endregion

            #region Control
            public class Control
            {
                public const byte SYSTEM_CAL = 0x75;
                public const byte SYSTEM_CAL_DELETE = 0x73;
                public const byte WARM_START = 0x78;
                public const byte PEAK_WERT_RESET = 0x79;
                public const byte START_MESS = 0x7A;
                public const byte STOP_MESS = 0x7B;
                public const byte UNTERBR_MESS = 0x7C;
                public const byte START_BOOTLOADER = 0x7D;
                public const byte SYSTEM_RESET = 0x7E;
                public const byte KALIBR_RESET = 0x7F;
                /// <summary>
                /// 0xFF already has the top bit set, so OR-ing WRITE onto it yields 0xFF again.
                /// </summary>
                public const byte STOP_COMMUNICATION = 0xFF;
                /// <summary>
                /// Lies outside the 0x73 to 0x7F span of the other control identifiers above.
                /// </summary>
                public const byte KALIBR_RPE = 0x40;
            }
            #endregion
        }
        #endregion       
    }
}

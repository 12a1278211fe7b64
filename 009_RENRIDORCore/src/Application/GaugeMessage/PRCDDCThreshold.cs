/*
 * Keeps five float limit values, each marked with a MsgPart name for pairing with a message field.
 * Constructing one registers it as the static Instance and creates sockets numbered 34 and 32 that
 * receive this object. SaveTo copies all five values into a ThresholdList, and LoadFrom copies
 * them back, keeping the current value wherever the list entry is null.
 */
using System.Xml.Serialization;
using RENRIDOR.Core.Application.Message;
using RENRIDOR.Core.Model.Admin;

namespace RENRIDOR.Core.Application.GaugeMessage
{
    public class PRCDDCThreshold : MessageObject
    {
        private STWriteSocket _prcddc;

        private STSocket _defaultThreshold;

        /// <summary>
        /// Points to the most recently constructed object, or null before any exists.
        /// </summary>
        private static PRCDDCThreshold _instance;

        /// <summary>
        /// Backing fields start at 0 until set directly or through LoadFrom.
        /// </summary>
        private float _RCD_gw_iausl_DC;

        private float _RCD_gw_tausl_1I_DC;

        private float _RCD_gw_tausl_5I_DC;

        private float _RCD_gw_tausl_1_2I_DC;

        private float _RCD_gw_u_ber_DC;

        public STWriteSocket PRCDDC
        {
            get { return _prcddc; }
            set { _prcddc = value; }
        }

        public STSocket DefaultThreshold
        {
            get { return _defaultThreshold; }
            set { _defaultThreshold = value; }
        }

        /// <summary>
        ///     Singleton Instance
        /// </summary>
        public static PRCDDCThreshold Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }

        [MsgPart(Name = "RCD_gw_iausl_DC")]
        public float RCD_gw_iausl_DC
        {
            get { return _RCD_gw_iausl_DC; }
            set { _RCD_gw_iausl_DC = value; }
        }

        [MsgPart(Name = "RCD_gw_tausl_1I_DC")]
        public float RCD_gw_tausl_1I_DC
        {
            get { return _RCD_gw_tausl_1I_DC; }
            set { _RCD_gw_tausl_1I_DC = value; }
        }

        [MsgPart(Name = "RCD_gw_tausl_5I_DC")]
        public float RCD_gw_tausl_5I_DC
        {
            get { return _RCD_gw_tausl_5I_DC; }
            set { _RCD_gw_tausl_5I_DC = value; }
        }

        [MsgPart(Name = "RCD_gw_tausl_1_2I_DC")]
        public float RCD_gw_tausl_1_2I_DC
        {
            get { return _RCD_gw_tausl_1_2I_DC; }
            set { _RCD_gw_tausl_1_2I_DC = value; }
        }

        /// <summary>
        /// In ThresholdList this value is named RCD_gw_uber_DC, without the second underscore, in
        /// both SaveTo and LoadFrom.
        /// </summary>
        [MsgPart(Name = "RCD_gw_u_ber_DC")]
        public float RCD_gw_u_ber_DC
        {
            get { return _RCD_gw_u_ber_DC; }
            set { _RCD_gw_u_ber_DC = value; }
        }

        /// <summary>
        /// Instance is set before the sockets are built, so it already refers to this object while
        /// they are constructed.
        /// </summary>
        public PRCDDCThreshold()
        {
            Instance = this;
            PRCDDC = new STWriteSocket(34, this);
            DefaultThreshold = new STSocket(32, this);
        }

        /// <summary>
        /// Overwrites the five list entries with the current values; a null list throws on the
        /// first assignment.
        /// </summary>
        public void SaveTo(ThresholdList list)
        {
            list.RCD_gw_iausl_DC = RCD_gw_iausl_DC;
            list.RCD_gw_tausl_1I_DC = RCD_gw_tausl_1I_DC;
            list.RCD_gw_tausl_5I_DC = RCD_gw_tausl_5I_DC;
            list.RCD_gw_tausl_1_2I_DC = RCD_gw_tausl_1_2I_DC;
            list.RCD_gw_uber_DC = RCD_gw_u_ber_DC;
        }

        /// <summary>
        /// A null entry leaves the matching property as it is; otherwise the entry, cast to float,
        /// replaces it. For example, with RCD_gw_iausl_DC at 30 and a null list entry, it stays 30.
        /// </summary>
        public void LoadFrom(ThresholdList list)
        {
            RCD_gw_iausl_DC = (float)(list.RCD_gw_iausl_DC ?? RCD_gw_iausl_DC);
            RCD_gw_tausl_1I_DC = (float)(list.RCD_gw_tausl_1I_DC ?? RCD_gw_tausl_1I_DC);
            RCD_gw_tausl_5I_DC = (float)(list.RCD_gw_tausl_5I_DC ?? RCD_gw_tausl_5I_DC);
            RCD_gw_tausl_1_2I_DC = (float)(list.RCD_gw_tausl_1_2I_DC ?? RCD_gw_tausl_1_2I_DC);
            RCD_gw_u_ber_DC = (float)(list.RCD_gw_uber_DC ?? RCD_gw_u_ber_DC);
        }
    }
}

/*
 * Holds cable threshold values as a MessageObject whose float properties are bound to message
 * parts by their MsgPart names, and copies only the KABEL_gw_r_leit value to and from a
 * ThresholdList. Constructing it makes the new object the static Instance and creates its write
 * socket and its plain socket, each given this object.
 */
using RENRIDOR.Core.Application.Message;
using RENRIDOR.Core.Model.Admin;
using System;
using System.Xml.Serialization;

namespace RENRIDOR.Core.Application.GaugeMessage
{
    public class KabelThreshold : MessageObject
    {
        /// <summary>
        /// Points at the most recently constructed object; each new KabelThreshold replaces it.
        /// </summary>
        static KabelThreshold mInstance;
        STWriteSocket mKabel;
        STSocket mDefaultThreshold;
        float mgw_kabel_R_leit;
        float mgw_kabel_leit_laenge;
        float mgw_kabel_leit_quersch;
        float mgw_kabel_anz_leiter;
        float mgw_reserve1;
        float mgw_reserve2;
        float mgw_reserve3;
        float mgw_reserve4;
        public static KabelThreshold Instance { get { return mInstance; } set { mInstance = value; } }
        public STWriteSocket Kabel { get { return mKabel; } set { mKabel = value; } }
        public STSocket DefaultThreshold { get { return mDefaultThreshold; } set { mDefaultThreshold = value; } }


        [MsgPart(Name = "gw_kabel_rleitung")] 
        public float KABEL_gw_r_leit { get { return mgw_kabel_R_leit; } set { mgw_kabel_R_leit = value; } }
        /// <summary>
        /// This property and the next two are marked obsolete, yet they still carry MsgPart names
        /// like the others; SaveTo and LoadFrom leave them untouched.
        /// </summary>
        [MsgPart(Name = "gw_kabel_leit_laenge"), Obsolete()] 
        public float KABEL_gw_leit_laenge { get { return mgw_kabel_leit_laenge; } set { mgw_kabel_leit_laenge = value; } }
        [MsgPart(Name = "gw_kabel_leit_quersch"), Obsolete()] 
        public float KABEL_gw_leit_quersch { get { return mgw_kabel_leit_quersch; } set { mgw_kabel_leit_quersch = value; } }
        [MsgPart(Name = "gw_kabel_anz_leiter"), Obsolete()] 
        public float KABEL_gw_anz_leiter { get { return mgw_kabel_anz_leiter; } set { mgw_kabel_anz_leiter = value; } }
        [MsgPart(Name = "gw_reserve1")] 
        public float KABEL_gw_reserve1 { get { return mgw_reserve1; } set { mgw_reserve1 = value; } }
        [MsgPart(Name = "gw_reserve2")] 
        public float KABEL_gw_reserve2 { get { return mgw_reserve2; } set { mgw_reserve2 = value; } }
        [MsgPart(Name = "gw_reserve3")] 
        public float KABEL_gw_reserve3 { get { return mgw_reserve3; } set { mgw_reserve3 = value; } }
        [MsgPart(Name = "gw_reserve4")] 
        public float KABEL_gw_reserve4 { get { return mgw_reserve4; } set { mgw_reserve4 = value; } }

        public KabelThreshold()
        {
            Instance = this;
            Kabel = new STWriteSocket(10, this);
            DefaultThreshold = new STSocket(27, this);
        }
        /// <summary>
        /// Writes only the KABEL_gw_r_leit value into list; the reserve and obsolete values are not
        /// copied.
        /// </summary>
        public void SaveTo(ThresholdList list)
        {
            list.KABEL_gw_r_leit = KABEL_gw_r_leit;
        }

        public void LoadFrom(ThresholdList list)
        {
            // Takes the list's value, keeping the current one only when the list value converts to
            // null.
            KABEL_gw_r_leit = (float?)list.KABEL_gw_r_leit ?? KABEL_gw_r_leit;
        }
    }
}

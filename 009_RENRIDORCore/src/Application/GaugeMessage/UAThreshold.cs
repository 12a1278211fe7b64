/*
 * Holds float limit values that travel as named message parts through MessageObject and can be
 * copied to and from a ThresholdList. The constructor registers the object as the static Instance
 * and builds its PELV, Schweiss and DefaultThreshold sockets, passing this object to each. SaveTo
 * and LoadFrom handle only the five non-reserve values.
 */
using RENRIDOR.Core.Application.Message;
using RENRIDOR.Core.Model.Admin;

namespace RENRIDOR.Core.Application.GaugeMessage
{
    public class UAThreshold : MessageObject
    {

        /// <summary>
        /// Null until a UAThreshold is constructed; each later construction replaces it.
        /// </summary>
        static UAThreshold _instance;
        STWriteSocket _PELV;
        STWriteSocket _Schweiss;
        STSocket _DefaultThreshold;
        
        public static UAThreshold Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }

        public STWriteSocket PELV
        {
            get { return _PELV; }
            set { _PELV = value; }
        }

        public STWriteSocket Schweiss
        {
            get { return _Schweiss; }
            set { _Schweiss = value; }
        }

        public STSocket DefaultThreshold 
        { 
            get { return _DefaultThreshold; } 
            set { _DefaultThreshold = value; } 
        }

        [MsgPart(Name = "gw_ua_701_peak")]
        public float UA_gw_701 { get; set; }

        [MsgPart(Name = "gw_ua_544_ac")]
        public float UA_gw_544_ac { get; set; }

        [MsgPart(Name = "gw_ua_544_dc")]
        public float UA_gw_544_dc { get; set; }

        [MsgPart(Name = "gw_ua_544_peak")]
        public float UA_gw_544_upeak { get; set; }

        [MsgPart(Name = "gw_ua_544_u0_ac")]
        public float UA_gw_544_u0_ac { get; set; }

        /// <summary>
        /// The three reserve values are not touched by SaveTo or LoadFrom, so they exist only in
        /// the message.
        /// </summary>
        [MsgPart(Name = "gw_reserve1")]
        public float UA_gw_reserve1 { get; set; }

        [MsgPart(Name = "gw_reserve2")]
        public float UA_gw_reserve2 { get; set; }

        [MsgPart(Name = "gw_reserve3")]
        public float UA_gw_reserve3 { get; set; }

        /// <summary>
        /// Instance is set first, so it already refers to this object when the three sockets are
        /// constructed.
        /// </summary>
        public UAThreshold()
        {
            Instance = this;
            PELV = new STWriteSocket(9, this);
            Schweiss = new STWriteSocket(9, this); 
            DefaultThreshold = new STSocket(26, this);
        }

        /// <summary>
        /// Writes the five limits into the list in place. The list must be non-null.
        /// </summary>
        public void SaveTo(ThresholdList list)
        {
            list.UA_gw_701 = UA_gw_701;
            list.UA_gw_544_ac = UA_gw_544_ac;
            list.UA_gw_544_dc = UA_gw_544_dc;
            list.UA_gw_544_u0_ac = UA_gw_544_u0_ac;
            list.UA_gw_544_upeak = UA_gw_544_upeak;
        }

        /// <summary>
        /// A missing list value keeps the current one. For example, with UA_gw_701 at 1.5 and the
        /// list entry null it stays 1.5, while an entry of 2 makes it 2.0f. The float cast can lose
        /// precision if the list holds a wider numeric type.
        /// </summary>
        public void LoadFrom(ThresholdList list)
        {
            UA_gw_701 = list.UA_gw_701.HasValue ? (float)list.UA_gw_701.Value : UA_gw_701;
            UA_gw_544_ac = list.UA_gw_544_ac.HasValue ? (float)list.UA_gw_544_ac.Value : UA_gw_544_ac;
            UA_gw_544_dc = list.UA_gw_544_dc.HasValue ? (float)list.UA_gw_544_dc.Value : UA_gw_544_dc;
            UA_gw_544_u0_ac = list.UA_gw_544_u0_ac.HasValue ? (float)list.UA_gw_544_u0_ac.Value : UA_gw_544_u0_ac;
            UA_gw_544_upeak = list.UA_gw_544_upeak.HasValue ? (float)list.UA_gw_544_upeak.Value : UA_gw_544_upeak;
        }

    }
}

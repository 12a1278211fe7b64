/*
 * Holds the IBER threshold values as a message object of seven float fields and copies three of
 * them to and from a ThresholdList. The constructor registers the instance and creates two write
 * sockets and the DefaultThreshold read socket. AllThresholds uses that read socket when it
 * gathers the defaults of all parts.
 */
using RENRIDOR.Core.Application.Message;
using RENRIDOR.Core.Model.Admin;

namespace RENRIDOR.Core.Application.GaugeMessage
{
    public class IBERThreshold : MessageObject
    {
        /// <summary>
        /// Overwritten by each constructor call. AllThresholds copies it when AllThresholds is
        /// constructed.
        /// </summary>
        static IBERThreshold _Instance;
        public static IBERThreshold Instance
        {
            get { return _Instance; }
            set { _Instance = value; }
        }

        /// <summary>
        /// Write sockets built in the constructor with their own numeric arguments and this object
        /// as owner.
        /// </summary>
        STWriteSocket _IBer;
        public STWriteSocket IBer
        {
            get { return _IBer; }
            set { _IBer = value; }
        }

        STWriteSocket _IBerAusg;
        public STWriteSocket IBerAusg
        {
            get { return _IBerAusg; }
            set { _IBerAusg = value; }
        }

        /// <summary>
        /// AllThresholds.InitialThresholds sends this socket's ReadRequest before the combined byte
        /// comparison.
        /// </summary>
        STSocket _DefaultThreshold;
        public STSocket DefaultThreshold
        {
            get { return _DefaultThreshold; }
            set { _DefaultThreshold = value; }
        }



        float _Value1;

        [MsgPart(Name = "gw_ib_701")]
        public float IBER_gw_ib_701
        {
            get { return _Value1; }
            set { _Value1 = value; }
        }

        float _Value2;

        [MsgPart(Name = "gw_ib_544")]
        public float IBER_gw_ib_544
        {
            get { return _Value2; }
            set { _Value2 = value; }
        }

        float _Value3;

        [MsgPart(Name = "gw_ib_544_ausg")]
        public float IBER_gw_ib_544_ausg
        {
            get { return _Value3; }
            set { _Value3 = value; }
        }

        /// <summary>
        /// The four reserve fields are part of the message, but SaveTo and LoadFrom do not handle
        /// them.
        /// </summary>
        float _Value4;

        [MsgPart(Name = "gw_reserve1")]
        public float IBER_gw_reserve1
        {
            get { return _Value4; }
            set { _Value4 = value; }
        }

        float _Value5;
        [MsgPart(Name = "gw_reserve2")]
        public float IBER_gw_reserve2
        {
            get { return _Value5; }
            set { _Value5 = value; }
        }

        float _Value6;
        [MsgPart(Name = "gw_reserve3")]
        public float IBER_gw_reserve3
        {
            get { return _Value6; }
            set { _Value6 = value; }
        }

        float _Value7;
        [MsgPart(Name = "gw_reserve4")]
        public float IBER_gw_reserve4
        {
            get { return _Value7; }
            set { _Value7 = value; }
        }

        /// <summary>
        /// Replaces Instance, which AllThresholds reads. This constructor must therefore run before
        /// AllThresholds is constructed.
        /// </summary>
        public IBERThreshold()
        {
            Instance = this;

            this.IBer = new STWriteSocket(7, this);
            this.IBerAusg = new STWriteSocket(19, this);
            DefaultThreshold = new STSocket(24, this); 
        }

        /// <summary>
        /// Float to double is exact, so values saved here reload unchanged through LoadFrom.
        /// </summary>
        public void SaveTo(ThresholdList list)
        {
            list.IBER_gw_ib_701 = (double)IBER_gw_ib_701;
            list.IBER_gw_ib_544 = (double)IBER_gw_ib_544;
            list.IBER_gw_ib_544_ausg = (double)IBER_gw_ib_544_ausg;
        }

        public void LoadFrom(ThresholdList list)
        {
            // A null entry keeps the current value. A present value is cast to float and may
            // round: 0.1 becomes 0.1f.
            IBER_gw_ib_701 = list.IBER_gw_ib_701.HasValue ? (float)list.IBER_gw_ib_701 : IBER_gw_ib_701; 
            IBER_gw_ib_544 = list.IBER_gw_ib_544.HasValue ? (float)list.IBER_gw_ib_544 : IBER_gw_ib_544; 
            IBER_gw_ib_544_ausg = list.IBER_gw_ib_544_ausg.HasValue ? (float)list.IBER_gw_ib_544_ausg : IBER_gw_ib_544_ausg; 
        }
    }
}

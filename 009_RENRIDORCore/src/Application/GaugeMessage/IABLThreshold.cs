/*
 * Holds the IABL threshold values as a message object of sixteen float fields and copies them to
 * and from a ThresholdList. The constructor registers the instance and creates four write sockets
 * and a DefaultThreshold read socket, all owned by this object. AllThresholds sends the
 * DefaultThreshold read request and includes this object's byte stream in its combined comparison.
 * SaveTo and LoadFrom cover twelve of the fields. The four reserve fields belong to the message
 * but are never copied in either direction.
 */
using RENRIDOR.Core.Application.Message;
using RENRIDOR.Core.Model.Admin;

namespace RENRIDOR.Core.Application.GaugeMessage
{
    public class IABLThreshold : MessageObject
    {
        /// <summary>
        /// Set by each constructor call, so it always refers to the latest IABLThreshold.
        /// AllThresholds reads it in its own constructor, which therefore has to run after this
        /// one.
        /// </summary>
        static IABLThreshold _Instance;
        public static IABLThreshold Instance
        {
            get { return _Instance; }
            set { _Instance = value; }
        }

        /// <summary>
        /// Write sockets for this object. Each is built in the constructor with its own numeric
        /// argument and this object as owner.
        /// </summary>
        STWriteSocket _IABL;

        public STWriteSocket IABL
        {
            get { return _IABL; }
            set { _IABL = value; }
        }

        STWriteSocket _IPE;
        public STWriteSocket IPE
        {
            get { return _IPE; }
            set { _IPE = value; }
        }

        STWriteSocket _PABL;
        public STWriteSocket PABL
        {
            get { return _PABL; }
            set { _PABL = value; }
        }

        STWriteSocket _Functional;
        public STWriteSocket Functional
        {
            get { return _Functional; }
            set { _Functional = value; }
        }

        /// <summary>
        /// Read socket whose ReadRequest AllThresholds.InitialThresholds sends to fetch this
        /// object's default values.
        /// </summary>
        STSocket _DefaultThreshold;
        public STSocket DefaultThreshold
        {
            get { return _DefaultThreshold; }
            set { _DefaultThreshold = value; }
        }


        /// <summary>
        /// The Name given to MsgPart is the field name in the message and differs from the property
        /// name: gw_iabl_sk1_701 here versus IABL_gw_sk1_701. Searches for a message field must
        /// therefore use the Name.
        /// </summary>
        float _Value1;
        [MsgPart(Name="gw_iabl_sk1_701")]
        public float IABL_gw_sk1_701
        {
            get { return _Value1; }
            set { _Value1 = value; }
        }

        float _Value2;
        [MsgPart(Name = "gw_iabl_sk1_751")]
        public float IABL_gw_sk1_751
        {
            get { return _Value2; }
            set { _Value2 = value; }
        }


        float _Value3;
        [MsgPart(Name = "gw_iabl_sk2_751")]
        public float IABL_gw_sk2_751
        {
            get { return _Value3; }
            set { _Value3 = value; }
        }

        /// <summary>
        /// These eight properties use the IPABL prefix, while their message Names start with
        /// gw_pabl.
        /// </summary>
        float _Value4;
        [MsgPart(Name = "gw_pabl_sk1_bf_ac_751")]
        public float IPABL_gw_sk1_bf_ac_751
        {
            get { return _Value4; }
            set { _Value4= value; }
        }

        float _Value5;
        [MsgPart(Name = "gw_pabl_sk1_cf_ac_751")]
        public float IPABL_gw_sk1_cf_ac_751
        {
            get { return _Value5; }
            set { _Value5 = value; }
        }

        float _Value6;
        [MsgPart(Name = "gw_pabl_sk1_bf_dc_751")]
        public float IPABL_gw_sk1_bf_dc_751
        {
            get { return _Value6; }
            set { _Value6 = value; }
        }

        float _Value7;
        [MsgPart(Name = "gw_pabl_sk1_cf_dc_751")]
        public float IPABL_gw_sk1_cf_dc_751
        {
            get { return _Value7; }
            set { _Value7 = value; }
        }

        float _Value8;
        [MsgPart(Name = "gw_pabl_sk2_bf_ac_751")]
        public float IPABL_gw_sk2_bf_ac_751
        {
            get { return _Value8; }
            set { _Value8 = value; }
        }

        float _Value9;
        [MsgPart(Name = "gw_pabl_sk2_cf_ac_751")]
        public float IPABL_gw_sk2_cf_ac_751
        {
            get { return _Value9; }
            set { _Value9 = value; }
        }

        float _Value10;
        [MsgPart(Name = "gw_pabl_sk2_bf_dc_751")]
        public float IPABL_gw_sk2_bf_dc_751
        {
            get { return _Value10; }
            set { _Value10 = value; }
        }

        float _Value11;
        [MsgPart(Name = "gw_pabl_sk2_cf_dc_751")]
        public float IPABL_gw_sk2_cf_dc_751
        {
            get { return _Value11; }
            set { _Value11 = value; }
        }

        float _Value12;
        [MsgPart(Name = "gw_iabl_sk1_544")]
        public float IABL_gw_sk1_544
        {
            get { return _Value12; }
            set { _Value12 = value; }
        }

        /// <summary>
        /// The four reserve fields occupy message slots but are left out of SaveTo and LoadFrom.
        /// They keep whatever value was last set or received.
        /// </summary>
        float _Value13;
        [MsgPart(Name = "gw_reserve1")]
        public float IABL_gw_reserve1
        {
            get { return _Value13; }
            set { _Value13 = value; }
        }

        float _Value14;
        [MsgPart(Name = "gw_reserve2")]
        public float IABL_gw_reserve2
        {
            get { return _Value14; }
            set { _Value14 = value; }
        }

        float _Value15;
        [MsgPart(Name = "gw_reserve3")]
        public float IABL_gw_reserve3
        {
            get { return _Value15; }
            set { _Value15 = value; }
        }
        float _Value16;
        [MsgPart(Name = "gw_reserve4")]
        public float IABL_gw_reserve4
        {
            get { return _Value16; }
            set { _Value16 = value; }
        }



        /// <summary>
        /// Replaces Instance before creating the sockets. Every socket is built with a reference to
        /// this new object.
        /// </summary>
        public IABLThreshold()
        {
            Instance = this;
            this.IABL = new STWriteSocket(6, this);
            this.IPE = new STWriteSocket(6, this);
            this.PABL = new STWriteSocket(17, this);
            this.Functional = new STWriteSocket(8, this);
            this.DefaultThreshold = new STSocket(23, this); 
        }

        /// <summary>
        /// Widens each float to double, which is exact: a stored 0.1f arrives in the list as
        /// 0.100000001490116. Members of the list other than these twelve are left as they were.
        /// </summary>
        public void SaveTo(ThresholdList list)
        {
            list.IABL_gw_sk1_701 = (double)IABL_gw_sk1_701;
            list.IABL_gw_sk1_544 = (double)IABL_gw_sk1_544;
            list.IABL_gw_sk1_751 = (double)IABL_gw_sk1_751;
            list.IABL_gw_sk2_751 = (double)IABL_gw_sk2_751;

            list.IPABL_gw_sk1_bf_ac_751 = (double)IPABL_gw_sk1_bf_ac_751;
            list.IPABL_gw_sk1_cf_ac_751 = (double)IPABL_gw_sk1_cf_ac_751;
            list.IPABL_gw_sk1_bf_dc_751 = (double)IPABL_gw_sk1_bf_dc_751;
            list.IPABL_gw_sk1_cf_dc_751 = (double)IPABL_gw_sk1_cf_dc_751;
            list.IPABL_gw_sk2_bf_ac_751 = (double)IPABL_gw_sk2_bf_ac_751;
            list.IPABL_gw_sk2_cf_ac_751 = (double)IPABL_gw_sk2_cf_ac_751;
            list.IPABL_gw_sk2_bf_dc_751 = (double)IPABL_gw_sk2_bf_dc_751;
            list.IPABL_gw_sk2_cf_dc_751 = (double)IPABL_gw_sk2_cf_dc_751;
        }

        /// <summary>
        /// Reads each nullable list value. A null keeps the current property value, so a partly
        /// filled list updates only the fields it actually holds.
        /// </summary>
        public void LoadFrom(ThresholdList list)
        {
            // Casting double to float rounds to the nearest float. For example, 0.1 becomes 0.1f,
            // and a value beyond float range becomes infinity. A later SaveTo therefore may not
            // return the exact double that was loaded.
            IABL_gw_sk1_701 = list.IABL_gw_sk1_701.HasValue ? (float)list.IABL_gw_sk1_701 : IABL_gw_sk1_701; 
            IABL_gw_sk1_544 = list.IABL_gw_sk1_544.HasValue ? (float)list.IABL_gw_sk1_544 : IABL_gw_sk1_544; 
            IABL_gw_sk1_751 = list.IABL_gw_sk1_751.HasValue ? (float)list.IABL_gw_sk1_751 : IABL_gw_sk1_751; 
            IABL_gw_sk2_751 = list.IABL_gw_sk2_751.HasValue ? (float)list.IABL_gw_sk2_751 : IABL_gw_sk2_751; 
            IPABL_gw_sk1_bf_ac_751 = list.IPABL_gw_sk1_bf_ac_751.HasValue ? (float)list.IPABL_gw_sk1_bf_ac_751 : IPABL_gw_sk1_bf_ac_751; 
            IPABL_gw_sk1_cf_ac_751 = list.IPABL_gw_sk1_cf_ac_751.HasValue ? (float)list.IPABL_gw_sk1_cf_ac_751 : IPABL_gw_sk1_cf_ac_751; 
            IPABL_gw_sk1_bf_dc_751 = list.IPABL_gw_sk1_bf_dc_751.HasValue ? (float)list.IPABL_gw_sk1_bf_dc_751 : IPABL_gw_sk1_bf_dc_751; 
            IPABL_gw_sk1_cf_dc_751 = list.IPABL_gw_sk1_cf_dc_751.HasValue ? (float)list.IPABL_gw_sk1_cf_dc_751 : IPABL_gw_sk1_cf_dc_751; 
            IPABL_gw_sk2_bf_ac_751 = list.IPABL_gw_sk2_bf_ac_751.HasValue ? (float)list.IPABL_gw_sk2_bf_ac_751 : IPABL_gw_sk2_bf_ac_751; 
            IPABL_gw_sk2_cf_ac_751 = list.IPABL_gw_sk2_cf_ac_751.HasValue ? (float)list.IPABL_gw_sk2_cf_ac_751 : IPABL_gw_sk2_cf_ac_751; 
            IPABL_gw_sk2_bf_dc_751 = list.IPABL_gw_sk2_bf_dc_751.HasValue ? (float)list.IPABL_gw_sk2_bf_dc_751 : IPABL_gw_sk2_bf_dc_751; 
            IPABL_gw_sk2_cf_dc_751 = list.IPABL_gw_sk2_cf_dc_751.HasValue ? (float)list.IPABL_gw_sk2_cf_dc_751 : IPABL_gw_sk2_cf_dc_751; 
        }
    }
}

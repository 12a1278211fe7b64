/*
 * Holds ten float threshold values, each bound by a MsgPart name to a field of a gauge message.
 * The constructor publishes the new object as the static Instance. It then builds two sockets that
 * both use this same object as message content: a write-only socket for recognition id 3 and a
 * read/write socket for id 20. SaveTo and LoadFrom exchange only the first four values with a
 * ThresholdList. LoadFrom leaves a value unchanged when the list holds no entry for it.
 */
namespace RENRIDOR.Core.Application.GaugeMessage
{
    using System;
    using Message;
    using Model.Admin;

    public class RPEThreshold : MessageObject
    {
        /// <summary>
        /// Replaced by every constructor call, so it points at the most recently created
        /// RPEThreshold.
        /// </summary>
        private static RPEThreshold _Instance;

        private STWriteSocket _RPE;
        private STSocket _DefaultThreshold;

        private float _gw_rsl_701;
        private float _gw_rsl_751;
        private float _gw_rsl_544;
        private float _gw_rslx;
        private float _gw_leit_laenge;
        private float _gw_leit_quersch;
        private float _gw_reserve1;
        private float _gw_reserve2;
        private float _gw_reserve3;
        private float _gw_reserve4;

        public static RPEThreshold Instance
        {
            get { return _Instance; }
            set { _Instance = value; }
        }

        public STWriteSocket RPE
        {
            get { return _RPE; }
            set { _RPE = value; }
        }

        public STSocket DefaultThreshold
        {
            get { return _DefaultThreshold; }
            set { _DefaultThreshold = value; }
        }

        [MsgPart(Name = "gw_rsl_701")]
        public float RSL_gw_rsl_701
        {
            get { return _gw_rsl_701; }
            set { _gw_rsl_701 = value; }
        }

        [MsgPart(Name = "gw_rsl_751")]
        public float RSL_gw_rsl_751
        {
            get { return _gw_rsl_751; }
            set { _gw_rsl_751 = value; }
        }

        [MsgPart(Name = "gw_rsl_544")]
        public float RSL_gw_rsl_544
        {
            get { return _gw_rsl_544; }
            set { _gw_rsl_544 = value; }
        }

        [MsgPart(Name = "gw_rslx")]
        public float RSL_gw_rslx
        {
            get { return _gw_rslx; }
            set { _gw_rslx = value; }
        }

        /// <summary>
        /// Still carries MsgPart, so the Obsolete mark does not take the field out of the declared
        /// message parts.
        /// </summary>
        [MsgPart(Name = "gw_leit_laenge")]
        [Obsolete]
        public float RSL_gw_leit_laenge
        {
            get { return _gw_leit_laenge; }
            set { _gw_leit_laenge = value; }
        }

        [MsgPart(Name = "gw_leit_quersch")]
        [Obsolete]
        public float RSL_gw_leit_quersch
        {
            get { return _gw_leit_quersch; }
            set { _gw_leit_quersch = value; }
        }

        [MsgPart(Name = "gw_reserve1")]
        public float RSL_gw_reserve1
        {
            get { return _gw_reserve1; }
            set { _gw_reserve1 = value; }
        }

        [MsgPart(Name = "gw_reserve2")]
        public float RSL_gw_reserve2
        {
            get { return _gw_reserve2; }
            set { _gw_reserve2 = value; }
        }

        [MsgPart(Name = "gw_reserve3")]
        public float RSL_gw_reserve3
        {
            get { return _gw_reserve3; }
            set { _gw_reserve3 = value; }
        }

        [MsgPart(Name = "gw_reserve4")]
        public float RSL_gw_reserve4
        {
            get { return _gw_reserve4; }
            set { _gw_reserve4 = value; }
        }

        public RPEThreshold()
            : base()
        {
            Instance = this;

            // Write frames use 3 | 0x80 = 0x83 for both the request and the expected
            // acknowledgement; this socket has no read pair.
            RPE = new STWriteSocket(3, this);
            // Read frames use 20 (0x14), and write frames use 20 | 0x80 = 0x94.
            DefaultThreshold = new STSocket(20, this);
        }

        /// <summary>
        /// Only the four RSL limits are copied; the two obsolete fields and the four reserve fields
        /// are not stored in the list.
        /// </summary>
        public void SaveTo(ThresholdList list)
        {
            list.RSL_gw_rsl_701 = RSL_gw_rsl_701;
            list.RSL_gw_rsl_751 = RSL_gw_rsl_751;
            list.RSL_gw_rsl_544 = RSL_gw_rsl_544;
            list.RSL_gw_rslx = RSL_gw_rslx;
        }

        public void LoadFrom(ThresholdList list)
        {
            // The ?? keeps the current value when the list entry is null. For example, with
            // RSL_gw_rsl_701 at 5.0 and a null entry, the value stays 5.0.
            RSL_gw_rsl_701 = (float)(list.RSL_gw_rsl_701 ?? RSL_gw_rsl_701);
            RSL_gw_rsl_751 = (float)(list.RSL_gw_rsl_751 ?? RSL_gw_rsl_751);
            RSL_gw_rsl_544 = (float)(list.RSL_gw_rsl_544 ?? RSL_gw_rsl_544);
            RSL_gw_rslx = (float)(list.RSL_gw_rslx ?? RSL_gw_rslx);
        }
    }

}

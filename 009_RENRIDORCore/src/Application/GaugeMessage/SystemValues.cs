/*
 * Holds system settings for the gauge: two 16-bit times, a plug-resistance float, a 32-bit
 * settings word and three reserve floats, each bound by a MsgPart name to a message field. The
 * constructor publishes the object as the static Instance and builds two read/write sockets, for
 * ids 14 and 28. Both sockets use this same object as content, so their read responses and write
 * requests all share these fields.
 */
namespace RENRIDOR.Core.Application.GaugeMessage
{
    using System;
    using Message;
    using Model.Admin;

    public class SystemValues : MessageObject
    {
        /// <summary>
        /// Replaced by every constructor call; the most recently created object is the one
        /// returned.
        /// </summary>
        private static SystemValues _Instance;

        private STSocket _Values;
        private STSocket _DefaultThreshold;
        private ushort _gw_test_zeit;
        private ushort _gw_sabsch_zeit;
        private float _gw_r_stecker_konst;
        private UInt32 _sys_einstellung;
        private float _reserve_1;
        private float _reserve_2;
        private float _reserve_3;

        public static SystemValues Instance
        {
            get { return _Instance; }
            set { _Instance = value; }
        }

        public STSocket Values
        {
            get { return _Values; }
            set { _Values = value; }
        }

        public STSocket DefaultThreshold
        {
            get { return _DefaultThreshold; }
            set { _DefaultThreshold = value; }
        }

        [MsgPart(Name = "gw_test_zeit")]
        public ushort GrenzwertTestzeit
        {
            get { return _gw_test_zeit; }
            set { _gw_test_zeit = value; }
        }

        [MsgPart(Name = "gw_sabsch_zeit")]
        public ushort Sicherheitsabschaltzeit
        {
            get { return _gw_sabsch_zeit; }
            set { _gw_sabsch_zeit = value; }
        }

        [MsgPart(Name = "gw_r_stecker_konst")]
        public float Steckerwiderstand
        {
            get { return _gw_r_stecker_konst; }
            set { _gw_r_stecker_konst = value; }
        }

        [MsgPart(Name = "sys_einstellung")]
        public UInt32 Systemeinstellungen
        {
            get { return _sys_einstellung; }
            set { _sys_einstellung = value; }
        }

        [MsgPart(Name = "reserve_1")]
        public float Reserve1
        {
            get { return _reserve_1; }
            set { _reserve_1 = value; }
        }

        [MsgPart(Name = "reserve_2")]
        public float Reserve2
        {
            get { return _reserve_2; }
            set { _reserve_2 = value; }
        }

        [MsgPart(Name = "reserve_3")]
        public float Reserve3
        {
            get { return _reserve_3; }
            set { _reserve_3 = value; }
        }

        public SystemValues()
            : base()
        {
            Instance = this;

            // Reads use id 14 (0x0E), and writes use 0x8E.
            Values = new STSocket(14, this);
            // Reads use id 28 (0x1C), and writes use 0x9C.
            DefaultThreshold = new STSocket(28, this);
        }
    }
}

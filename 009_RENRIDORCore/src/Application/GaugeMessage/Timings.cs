/*
 * Holds a set of ushort timing values that are exchanged as named message parts through
 * MessageObject and can be copied to and from a ThresholdList. The constructor registers the new
 * object as the static Instance and creates its DefaultThreshold socket, so code that reads
 * Instance sees the most recently constructed object. SaveTo and LoadFrom move the twelve
 * non-reserve values between this object and the list. LoadFrom keeps the current value wherever
 * the list has none.
 */
using RENRIDOR.Core.Application.Message;
using RENRIDOR.Core.Model.Admin;

namespace RENRIDOR.Core.Application.GaugeMessage
{
    public class Timings : MessageObject
    {

        /// <summary>
        /// Shared across the process, and null until a Timings is constructed or Instance is set
        /// directly.
        /// </summary>
        static Timings _instance;
        STSocket _DefaultThreshold;

        /// <summary>
        /// Each constructor call overwrites this, so with several Timings objects it refers to the
        /// last one built. The public setter lets other code replace it.
        /// </summary>
        public static Timings Instance
        {
            get
            {
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public STSocket DefaultThreshold
        {
            get
            {
                return _DefaultThreshold;
            }
            set
            {
                _DefaultThreshold = value;
            }
        }

        /// <summary>
        /// Each value is identified in the message by the name given in MsgPart, which differs from
        /// the property name.
        /// </summary>
        [MsgPart(Name = "gw_testzeit_rsl")]
        public ushort GW_Testzeit_rsl { get; set; }

        [MsgPart(Name = "gw_testzeit_riso")]
        public ushort GW_Testzeit_riso { get; set; }

        [MsgPart(Name = "gw_testzeit_iabl")]
        public ushort GW_Testzeit_iabl { get; set; }

        [MsgPart(Name = "gw_testzeit_pabl")]
        public ushort GW_Testzeit_pabl { get; set; }

        [MsgPart(Name = "gw_testzeit_iber")]
        public ushort GW_Testzeit_iber { get; set; }

        [MsgPart(Name = "gw_testzeit_iber_ausg")]
        public ushort GW_Testzeit_iber_ausg { get; set; }

        [MsgPart(Name = "gw_testzeit_funkt")]
        public ushort GW_Testzeit_funkt { get; set; }

        [MsgPart(Name = "gw_testzeit_pelv")]
        public ushort GW_Testzeit_pelv { get; set; }

        [MsgPart(Name = "gw_testzeit_u_schw")]
        public ushort GW_Testzeit_u_schw { get; set; }

        [MsgPart(Name = "gw_testzeit_prcd")]
        public ushort GW_Testzeit_prcd { get; set; }

        [MsgPart(Name = "gw_testzeit_kabel")]
        public ushort GW_Testzeit_kabel { get; set; }

        [MsgPart(Name = "gw_testzeit_umpolung")]
        public ushort GW_Testzeit_umpolung { get; set; }

        /// <summary>
        /// The four reserve values are message parts only. SaveTo and LoadFrom skip them, so they
        /// are never stored in or read from a ThresholdList.
        /// </summary>
        [MsgPart(Name = "gw_reserve1")]
        public ushort GW_Testzeit_reserve1 { get; set; }

        [MsgPart(Name = "gw_reserve2")]
        public ushort GW_Testzeit_reserve2 { get; set; }

        [MsgPart(Name = "gw_reserve3")]
        public ushort GW_Testzeit_reserve3 { get; set; }

        [MsgPart(Name = "gw_reserve4")]
        public ushort GW_Testzeit_reserve4 { get; set; }

        /// <summary>
        /// Instance is assigned before DefaultThreshold is created, so Instance already refers to
        /// this object when the socket is built with this object as its second argument.
        /// </summary>
        public Timings()
        {
            Instance = this;
            DefaultThreshold = new STSocket(31, this);
        }

        /// <summary>
        /// A fixed string, the same for every instance.
        /// </summary>
        public string Name
        {
            get { return "Testzeiten"; }
        }

        /// <summary>
        /// Copies the twelve test-time values into the list and overwrites whatever it held. The
        /// list must not be null, because the first assignment would throw.
        /// </summary>
        public void SaveTo(ThresholdList list)
        {
            list.GW_Testzeit_rsl = GW_Testzeit_rsl;
            list.GW_Testzeit_riso = GW_Testzeit_riso;
            list.GW_Testzeit_iabl = GW_Testzeit_iabl;
            list.GW_Testzeit_pabl = GW_Testzeit_pabl;
            list.GW_Testzeit_iber = GW_Testzeit_iber;
            list.GW_Testzeit_iber_ausg = GW_Testzeit_iber_ausg;
            list.GW_Testzeit_funkt = GW_Testzeit_funkt;
            list.GW_Testzeit_pelv = GW_Testzeit_pelv;
            list.GW_Testzeit_u_schw = GW_Testzeit_u_schw;
            list.GW_Testzeit_prcd = GW_Testzeit_prcd;
            list.GW_Testzeit_kabel = GW_Testzeit_kabel;
            list.GW_Testzeit_umpolung = GW_Testzeit_umpolung;
        }

        /// <summary>
        /// Each property takes the list value only when the list has one, and otherwise keeps its
        /// current value. For example, with GW_Testzeit_rsl at 5 and the list entry null it stays
        /// 5, while an entry of 7 makes it 7. No range check is done before the ushort cast.
        /// </summary>
        public void LoadFrom(ThresholdList list)
        {
            GW_Testzeit_rsl = list.GW_Testzeit_rsl.HasValue ? (ushort)list.GW_Testzeit_rsl.Value : GW_Testzeit_rsl; 
            GW_Testzeit_riso = list.GW_Testzeit_riso.HasValue ? (ushort)list.GW_Testzeit_riso.Value : GW_Testzeit_riso; 
            GW_Testzeit_iabl = list.GW_Testzeit_iabl.HasValue ? (ushort)list.GW_Testzeit_iabl.Value : GW_Testzeit_iabl; 
            GW_Testzeit_pabl = list.GW_Testzeit_pabl.HasValue ? (ushort)list.GW_Testzeit_pabl.Value : GW_Testzeit_pabl; 
            GW_Testzeit_iber = list.GW_Testzeit_iber.HasValue ? (ushort)list.GW_Testzeit_iber.Value : GW_Testzeit_iber; 
            GW_Testzeit_iber_ausg = list.GW_Testzeit_iber_ausg.HasValue ? (ushort)list.GW_Testzeit_iber_ausg.Value : GW_Testzeit_iber_ausg; 
            GW_Testzeit_funkt = list.GW_Testzeit_funkt.HasValue ? (ushort)list.GW_Testzeit_funkt.Value : GW_Testzeit_funkt; 
            GW_Testzeit_pelv = list.GW_Testzeit_pelv.HasValue ? (ushort)list.GW_Testzeit_pelv.Value : GW_Testzeit_pelv; 
            GW_Testzeit_u_schw = list.GW_Testzeit_u_schw.HasValue ? (ushort)list.GW_Testzeit_u_schw.Value : GW_Testzeit_u_schw; 
            GW_Testzeit_prcd = list.GW_Testzeit_prcd.HasValue ? (ushort)list.GW_Testzeit_prcd.Value : GW_Testzeit_prcd; 
            GW_Testzeit_kabel = list.GW_Testzeit_kabel.HasValue ? (ushort)list.GW_Testzeit_kabel.Value : GW_Testzeit_kabel; 
            GW_Testzeit_umpolung = list.GW_Testzeit_umpolung.HasValue ? (ushort)list.GW_Testzeit_umpolung.Value : GW_Testzeit_umpolung;
        }

    }
}

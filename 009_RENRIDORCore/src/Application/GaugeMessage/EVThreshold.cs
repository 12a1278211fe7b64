/*
 * Keeps one set of EV limit values, timings and resistances as short and currents as float, each
 * property marked with a MsgPart name under which it is paired with a message field. The
 * constructor registers the new object as the static Instance and creates two sockets, numbered 35
 * and 33, both handed this object. SaveTo and LoadFrom move values between this object and a
 * ThresholdList. SaveTo overwrites the list entries, while LoadFrom takes only list entries that
 * are not null and keeps the current value for the rest. Both methods cover the same thirteen
 * values.
 */
using System.Xml.Serialization;
using RENRIDOR.Core.Application.Message;
using RENRIDOR.Core.Model.Admin;

namespace RENRIDOR.Core.Application.GaugeMessage
{
    public class EVThreshold : MessageObject
    {
        /// <summary>
        /// Write socket created with number 35 in the constructor; the public setter can replace it
        /// later, and nothing here keeps the old one.
        /// </summary>
        private STWriteSocket _ev;

        /// <summary>
        /// Created with number 33 in the constructor; like EV, it holds a reference back to this
        /// object.
        /// </summary>
        private STSocket _defaultThreshold;

        /// <summary>
        /// Holds whichever EVThreshold was constructed last, or null before the first one is built;
        /// every reader of Instance sees the same object.
        /// </summary>
        private static EVThreshold _instance;

        /// <summary>
        /// Backing fields for the MsgPart properties; they start at 0 until a setter or LoadFrom
        /// assigns them.
        /// </summary>
        private short _Ev_gw_ErrorModeEDisconTime;

        private short _Ev_gw_ErrorPeOpenDisconTime;

        private short _Ev_gw_ErrorDiShDisconTime;

        private short _Ev_gw_MinTimeModeA;

        private short _Ev_gw_MinTimeModeB;

        private short _Ev_gw_MinTimeAfterFailure;

        private short _Ev_gw_PpPeResistMax;

        private short _Ev_gw_PpPeResistMin;

        private short _Ev_gw_Connection_CP_Resist;

        /// <summary>
        /// This value and the two charger-station limits below are reachable only through their
        /// properties; SaveTo and LoadFrom never copy them.
        /// </summary>
        private short _Ev_gw_PpPeResistTyp1Button;

        private short _Ev_gw_PpPeResistMaxChargerStation;

        private short _Ev_gw_PpPeResistMinChargerStation;

        /// <summary>
        /// The three current limits are float, while every other value here is short.
        /// </summary>
        private float _Ev_gw_Imax_AC;

        private short _GW_Testzeit_EV;

        private float _Ev_gw_Imax_AC_Mains_Plug;

        private float _Ev_gw_Imax_AC_Car_Plug;

        public STWriteSocket EV
        {
            get { return _ev; }
            set { _ev = value; }
        }

        public STSocket DefaultThreshold
        {
            get { return _defaultThreshold; }
            set { _defaultThreshold = value; }
        }

        /// <summary>
        ///     Singleton Instance
        /// </summary>
        public static EVThreshold Instance
        {
            get { return _instance; }
            // Assigning from outside replaces the registered object for all code that reads
            // Instance, without touching the sockets of either object.
            set { _instance = value; }
        }

        /// <summary>
        /// The Name string is set apart from the property name; renaming one does not change the
        /// other.
        /// </summary>
        [MsgPart(Name = "Ev_gw_ErrorModeEDisconTime")]
        public short Ev_gw_ErrorModeEDisconTime
        {
            get { return _Ev_gw_ErrorModeEDisconTime; }
            set { _Ev_gw_ErrorModeEDisconTime = value; }
        }

        [MsgPart(Name = "Ev_gw_ErrorPeOpenDisconTime")]
        public short Ev_gw_ErrorPeOpenDisconTime
        {
            get { return _Ev_gw_ErrorPeOpenDisconTime; }
            set { _Ev_gw_ErrorPeOpenDisconTime = value; }
        }

        [MsgPart(Name = "Ev_gw_ErrorDiShDisonTime")]
        public short Ev_gw_ErrorDiShDisconTime
        {
            get { return _Ev_gw_ErrorDiShDisconTime; }
            set { _Ev_gw_ErrorDiShDisconTime = value; }
        }

        [MsgPart(Name = "Ev_gw_MinTimeModeA")]
        public short Ev_gw_MinTimeModeA
        {
            get { return _Ev_gw_MinTimeModeA; }
            set { _Ev_gw_MinTimeModeA = value; }
        }

        [MsgPart(Name = "Ev_gw_MinTimeModeB")]
        public short Ev_gw_MinTimeModeB
        {
            get { return _Ev_gw_MinTimeModeB; }
            set { _Ev_gw_MinTimeModeB = value; }
        }

        [MsgPart(Name = "Ev_gw_MinTimeAfterFailure")]
        public short Ev_gw_MinTimeAfterFailure
        {
            get { return _Ev_gw_MinTimeAfterFailure; }
            set { _Ev_gw_MinTimeAfterFailure = value; }
        }

        [MsgPart(Name = "Ev_gw_PpPeResistMax")]
        public short Ev_gw_PpPeResistMax
        {
            get { return _Ev_gw_PpPeResistMax; }
            set { _Ev_gw_PpPeResistMax = value; }
        }

        [MsgPart(Name = "Ev_gw_PpPeResistMin")]
        public short Ev_gw_PpPeResistMin
        {
            get { return _Ev_gw_PpPeResistMin; }
            set { _Ev_gw_PpPeResistMin = value; }
        }

        [MsgPart(Name = "Ev_gw_Connection_CP_Resist")]
        public short Ev_gw_Connection_CP_Resist
        {
            get { return _Ev_gw_Connection_CP_Resist; }
            set { _Ev_gw_Connection_CP_Resist = value; }
        }

        [MsgPart(Name = "Ev_gw_PpPeResistTyp1Button")]
        public short Ev_gw_PpPeResistTyp1Button
        {
            get { return _Ev_gw_PpPeResistTyp1Button; }
            set { _Ev_gw_PpPeResistTyp1Button = value; }
        }

        [MsgPart(Name = "Ev_gw_PpPeResistMaxChargerStation")]
        public short Ev_gw_PpPeResistMaxChargerStation
        {
            get { return _Ev_gw_PpPeResistMaxChargerStation; }
            set { _Ev_gw_PpPeResistMaxChargerStation = value; }
        }

        [MsgPart(Name = "Ev_gw_PpPeResistMinChargerStation")]
        public short Ev_gw_PpPeResistMinChargerStation
        {
            get { return _Ev_gw_PpPeResistMinChargerStation; }
            set { _Ev_gw_PpPeResistMinChargerStation = value; }
        }

        [MsgPart(Name = "Ev_gw_Imax_AC")]
        public float Ev_gw_Imax_AC
        {
            get { return _Ev_gw_Imax_AC; }
            set { _Ev_gw_Imax_AC = value; }
        }

        [MsgPart(Name = "GW_Testzeit_EV")]
        public short GW_Testzeit_EV
        {
            get { return _GW_Testzeit_EV; }
            set { _GW_Testzeit_EV = value; }
        }

        [MsgPart(Name = "Ev_gw_Imax_AC_Mains_Plug")]
        public float Ev_gw_Imax_AC_Mains_Plug
        {
            get { return _Ev_gw_Imax_AC_Mains_Plug; }
            set { _Ev_gw_Imax_AC_Mains_Plug = value; }
        }

        [MsgPart(Name = "Ev_gw_Imax_AC_Car_Plug")]
        public float Ev_gw_Imax_AC_Car_Plug
        {
            get { return _Ev_gw_Imax_AC_Car_Plug; }
            set { _Ev_gw_Imax_AC_Car_Plug = value; }
        }

        /// <summary>
        /// Instance is assigned before the sockets are created, so it already points to this object
        /// while the socket constructors run. Building a second EVThreshold moves Instance to the
        /// new object, which gets its own pair of sockets.
        /// </summary>
        public EVThreshold()
        {
            Instance = this;
            EV = new STWriteSocket(35, this);
            DefaultThreshold = new STSocket(33, this);
        }

        /// <summary>
        /// Writes thirteen values into list and overwrites whatever it held; Typ1Button and the two
        /// charger-station limits are not written. list is not checked, so a null argument throws a
        /// NullReferenceException on the first assignment.
        /// </summary>
        public void SaveTo(ThresholdList list)
        {
            list.Ev_gw_ErrorModeEDisconTime = Ev_gw_ErrorModeEDisconTime;
            list.Ev_gw_ErrorPeOpenDisconTime = Ev_gw_ErrorPeOpenDisconTime;
            list.Ev_gw_ErrorDiShDisconTime = Ev_gw_ErrorDiShDisconTime;
            list.Ev_gw_MinTimeModeA = Ev_gw_MinTimeModeA;
            list.Ev_gw_MinTimeModeB = Ev_gw_MinTimeModeB;
            list.Ev_gw_MinTimeAfterFailure = Ev_gw_MinTimeAfterFailure;
            list.Ev_gw_PpPeResistMax = Ev_gw_PpPeResistMax;
            list.Ev_gw_PpPeResistMin = Ev_gw_PpPeResistMin;
            list.Ev_gw_Imax_AC = Ev_gw_Imax_AC;
            list.GW_Testzeit_EV = GW_Testzeit_EV;
            list.Ev_gw_Imax_AC_Mains_Plug = Ev_gw_Imax_AC_Mains_Plug;
            list.Ev_gw_Imax_AC_Car_Plug = Ev_gw_Imax_AC_Car_Plug;
            list.Ev_gw_Connection_CP_Resist = Ev_gw_Connection_CP_Resist;
        }

        /// <summary>
        /// For each of the thirteen values, a null list entry keeps the current value and any other
        /// entry replaces it. For example, if the property is 20 and list.Ev_gw_MinTimeModeA is
        /// null, it stays 20; if the entry holds 30, it becomes 30. The outer cast turns the result
        /// back into the property's short or float type.
        /// </summary>
        public void LoadFrom(ThresholdList list)
        {
            Ev_gw_ErrorModeEDisconTime = (short)(list.Ev_gw_ErrorModeEDisconTime ?? Ev_gw_ErrorModeEDisconTime);
            Ev_gw_ErrorPeOpenDisconTime = (short)(list.Ev_gw_ErrorPeOpenDisconTime ?? Ev_gw_ErrorPeOpenDisconTime);
            Ev_gw_ErrorDiShDisconTime = (short)(list.Ev_gw_ErrorDiShDisconTime ?? Ev_gw_ErrorDiShDisconTime);
            Ev_gw_MinTimeModeA = (short)(list.Ev_gw_MinTimeModeA ?? Ev_gw_MinTimeModeA);
            Ev_gw_MinTimeModeB = (short)(list.Ev_gw_MinTimeModeB ?? Ev_gw_MinTimeModeB);
            Ev_gw_MinTimeAfterFailure = (short)(list.Ev_gw_MinTimeAfterFailure ?? Ev_gw_MinTimeAfterFailure);
            Ev_gw_PpPeResistMax = (short)(list.Ev_gw_PpPeResistMax ?? Ev_gw_PpPeResistMax);
            Ev_gw_PpPeResistMin = (short)(list.Ev_gw_PpPeResistMin ?? Ev_gw_PpPeResistMin);
            Ev_gw_Imax_AC = (float)(list.Ev_gw_Imax_AC ?? Ev_gw_Imax_AC);
            GW_Testzeit_EV = (short)(list.GW_Testzeit_EV ?? GW_Testzeit_EV);
            Ev_gw_Imax_AC_Mains_Plug = (float)(list.Ev_gw_Imax_AC_Mains_Plug ?? Ev_gw_Imax_AC_Mains_Plug);
            Ev_gw_Imax_AC_Car_Plug = (float)(list.Ev_gw_Imax_AC_Car_Plug ?? Ev_gw_Imax_AC_Car_Plug);
            Ev_gw_Connection_CP_Resist = (short)(list.Ev_gw_Connection_CP_Resist ?? Ev_gw_Connection_CP_Resist);
        }
    }
}

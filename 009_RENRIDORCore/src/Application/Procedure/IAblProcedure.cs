/*
 * Defines a measurement procedure for differential and leakage current that reports RMS, AC and DC
 * current plus an input voltage. The constructor registers named float values with the base
 * procedure, then builds display objects that read from those values and groups them into two item
 * lists. Before control values are sent, OnPreSetControlValues sets limits, visibility and the
 * active list from the current measurement method flags and writes the threshold. When control
 * values arrive, OnControlValuesReceive checks the PRCD state and may start an EV sequencer thread
 * or set an info message. The constructor stores the newest instance in a static field.
 */
using System;
using System.Collections.Generic;
using RENRIDOR.Core.Application.Drivers;

namespace RENRIDOR.Core.Application.Procedure
{
    public class IAblProcedure : Procedure
    {
        /// <summary>
        /// Holds the most recently constructed instance because the constructor overwrites it; it
        /// stays null until the first construction, and ThresholdCategory reads it.
        /// </summary>
        static IAblProcedure instance = null;

        RENRIDOR.Core.Model.MeasuredValue electricityRMS = null;
        RENRIDOR.Core.Model.MeasuredValue electricityAC = null;
        RENRIDOR.Core.Model.MeasuredValue electricityDC = null;

        RENRIDOR.Core.Model.MeasuredValue voltage = null;

        /// <summary>
        /// The constructor fills both lists with the same MeasuredValue objects, so a change to
        /// electricityRMS or voltage shows in whichever list OnPreSetControlValues assigns to
        /// Items.
        /// </summary>
        List<RENRIDOR.Core.Model.MeasuredValue> testNormal = null;
        List<RENRIDOR.Core.Model.MeasuredValue> testPRCD = null;

        public static IAblProcedure Instance
        {
            get { return instance; }
            set { instance = value; }
        }

        public RENRIDOR.Core.Model.MeasuredValue ElectricityRMS
        {
            get { return electricityRMS; }
            set { electricityRMS = value; }
        }

        public RENRIDOR.Core.Model.MeasuredValue ElectricityAC
        {
            get { return electricityAC; }
            set { electricityAC = value; }
        }

        public RENRIDOR.Core.Model.MeasuredValue ElectricityDC
        {
            get { return electricityDC; }
            set { electricityDC = value; }
        }

        public RENRIDOR.Core.Model.MeasuredValue Voltage
        {
            get { return voltage; }
            set { voltage = value; }
        }

        public List<RENRIDOR.Core.Model.MeasuredValue> TestNormal
        {
            get { return testNormal; }
            set { testNormal = value; }
        }

        public List<RENRIDOR.Core.Model.MeasuredValue> TestPRCD
        {
            get { return testPRCD; }
            set { testPRCD = value; }
        }
      
        /// <summary>
        /// Max diff. current 
        /// </summary>
        public static float GW_IABL_MAX = 25.0f;

        /// <summary>
        /// Max leakage current for safety class 1
        /// </summary>
        public static float GW_IGA_SK1 = 3.5f;

        /// <summary>
        /// Max leakage current for safety class 2
        /// </summary>
        public static float GW_IGA_SK2 = 0.5f;

        /// <summary>
        /// Max leakage current for safety class 1 for VDE 751
        /// </summary>
        public static float GW_IGA_SK1_751 = 0.5f;

        /// <summary>
        /// Max leakage current for safety class 2 for VDE 751
        /// </summary>
        public static float GW_IGA_SK2_751 = 0.1f;

        /// <summary>
        /// Max leakage current for safety class 1 for VDE 751 for ST121
        /// </summary>
        public static float GW_IGA_751_ANM_1_3 = 2.5f;

        /// <summary>
        /// Max leakage current for safety class 2 for VDE 751 for ST121
        /// </summary>
        public static float GW_IGA_751_ANM_2 = 5.0f;


        /// <summary>
        /// PABL to be calculated
        /// </summary>
        public static float GW_PABL_B_BF_AC = 0.1f;

        /// <summary>
        /// PABL to be calculated
        /// </summary>
        public static float GW_PABL_CF_AC = 0.01f;

        /// <summary>
        /// PABL to be calculated
        /// </summary>
        public static float GW_PABL_B_BF_DC = 0.01f;

        /// <summary>
        /// PABL to be calculated
        /// </summary>
        public static float GW_PABL_CF_DC = 0.01f;

        /// <summary>
        /// Max leakage current for claw current measurements
        /// </summary>
        public static float GW_IABL_SCHW = 5.0f;

     
        /// <summary>
        /// Reserve1
        /// </summary>
        public static float GW_IABL_RESERVE1 = 0f;

        /// <summary>
        /// Reserve2
        /// </summary>
        public static float GW_IABL_RESERVE2 = 0f;

        /// <summary>
        /// Reserve3
        /// </summary>
        public static float GW_IABL_RESERVE3 = 0f;
      

        /// <summary>
        /// Each name passed to GetMeasureValue further down is registered in the values list here,
        /// and the lookups come after MeasuredValues is assigned.
        /// </summary>
        public IAblProcedure()
            : base()
        {
            // Replaces any earlier instance, so static consumers such as ThresholdCategory see
            // this object from now on.
            Instance = this;

            // values
            List<IProcedureValue> values = new List<IProcedureValue>();

            values.Add(new ProcedureValue<float>(0f, "mw_iabl_rms"));
            values.Add(new ProcedureValue<float>(0f, "mw_iabl_rms_peak"));

            values.Add(new ProcedureValue<float>(0f, "mw_iabl_ac"));
            values.Add(new ProcedureValue<float>(0f, "mw_iabl_ac_peak"));


            values.Add(new ProcedureValue<float>(0f, "mw_iabl_dc"));
            values.Add(new ProcedureValue<float>(0f, "mw_iabl_dc_peak"));

            values.Add(new ProcedureValue<float>(0f, "mw_uvers"));
           
            // The RMS threshold value starts at GW_IGA_SK1_751, which is 0.5, while the AC and DC
            // thresholds start at zero; gw_iabl_rms becomes the first threshold of electricityRMS.
            values.Add(new ProcedureValue<float>(GW_IGA_SK1_751, "gw_iabl_rms"));
            values.Add(new ProcedureValue<float>(0, "gw_iabl_ac"));
            values.Add(new ProcedureValue<float>(0, "gw_iabl_dc"));
            values.Add(new ProcedureValue<float>(0f, "mw_iabl_reserve1"));
            values.Add(new ProcedureValue<float>(0f, "mw_iabl_reserve2"));
            values.Add(new ProcedureValue<float>(0f, "mw_iabl_reserve3"));
            values.Add(new ProcedureValue<float>(0f, "mw_iabl_reserve4"));

            this.MeasuredValues = values;

            // informations
            this.InfoValues.Add(new InfoValue(this, "Grenzwert IAbl.", "GrenzwertIABL", "0.00# mA"));
            // The third argument matches the names of the GrenzwertIABL and MeasureStr properties
            // of this class; the last argument is a display format, given for the mA threshold and
            // null for the text.
            this.InfoValues.Add(new InfoValue(this, "Messverfahren", "MeasureStr", null));

            #region Primary Values.

            electricityRMS = new RENRIDOR.Core.Model.MeasuredValue("IAbl. RMS", RENRIDOR.Core.Model.MeasuredValue.MilliAmpere) 
            { 
                FormatString = "#0.000",
                CurrentMeasurePV = this.GetMeasureValue<float>("mw_iabl_rms")
            };
            // RMS carries two thresholds: the adjustable gw_iabl_rms value, and the fixed
            // GW_IABL_MAX of 25 combined with a bit-state check on the mess_status control value.
            electricityRMS.Thresholds.Add(new ProcedureThreshold(this.GetMeasureValue<float>("gw_iabl_rms")));
            electricityRMS.Thresholds.Add(new ProcedureThreshold(new ProcedureValue<float>(GW_IABL_MAX), 
                                                                 new ProcedureBitState(Procedure.GetControlValue<byte>("mess_status"),new ProcedureValue<byte>(8), false, true), 
                                                                 true));
            electricityRMS.PeakMeasurePV = this.GetMeasureValue<float>("mw_iabl_rms_peak");
            electricityRMS.IsPrimary = true;

            // Runs only during an auto test. A two-pole setup gets ChangePolarity(null); otherwise
            // polarity is forced to false and the procedure is restarted. MayEdit is set true only
            // for claw measurement, where IsTwoPole is false, so edits in that mode take the
            // restart branch. Exceptions are logged and not rethrown.
            electricityRMS.OnEdit += delegate(Object o, EventArgs ea)
            {
                try
                {
                    if (Sequence.IsAutoTest)
                        if (IsTwoPole)
                            ChangePolarity(null);
                        else
                        {
                            ChangePolarity(false);
                            Start(0, false, true, false, true);
                        }
                }
                catch (Exception e)
                {
                    Telveren.Globals.Logger.LogException(e);
                }
            };

            // AC and DC get no thresholds of their own, so only the RMS value is checked against
            // limits.
            electricityAC = new RENRIDOR.Core.Model.MeasuredValue("IAbl. AC", RENRIDOR.Core.Model.MeasuredValue.MilliAmpere)
            {
                FormatString = "#0.000",
                CurrentMeasurePV = this.GetMeasureValue<float>("mw_iabl_ac"),
                PeakMeasurePV = this.GetMeasureValue<float>("mw_iabl_ac_peak"),
                IsPrimary = true
            };

            electricityDC = new RENRIDOR.Core.Model.MeasuredValue("IAbl. DC", RENRIDOR.Core.Model.MeasuredValue.MilliAmpere)
            {
                FormatString = "#0.000",
                CurrentMeasurePV = this.GetMeasureValue<float>("mw_iabl_dc"),
                PeakMeasurePV = this.GetMeasureValue<float>("mw_iabl_dc_peak"),
                IsPrimary = true
            };

            // Starts as non-primary; OnPreSetControlValues decides visibility and primary status
            // per measurement method.
            voltage = new RENRIDOR.Core.Model.MeasuredValue("Eingangsspg.", RENRIDOR.Core.Model.MeasuredValue.Volt)
            {
                FormatString = "#0.00",
                CurrentMeasurePV = this.GetMeasureValue<float>("mw_uvers"),
            };

            // testNormal shows all four values, and testPRCD shows only RMS current and voltage.
            testNormal = new List<RENRIDOR.Core.Model.MeasuredValue>() { electricityRMS, electricityAC, electricityDC, voltage };
            testPRCD = new List<RENRIDOR.Core.Model.MeasuredValue>() { electricityRMS, voltage };
            #endregion
        }

        public override RENRIDOR.Core.Application.GaugeMessage.STWriteSocket Threshold
        {
            // Both the writable and the default threshold come from the shared IABLThreshold
            // singleton, not from this instance.
            get { return RENRIDOR.Core.Application.GaugeMessage.IABLThreshold.Instance.IABL; }
        }

        public override RENRIDOR.Core.Application.GaugeMessage.STSocket DefaultThreshold
        {
            get { return RENRIDOR.Core.Application.GaugeMessage.IABLThreshold.Instance.DefaultThreshold; }
        }

        /// <summary>
        /// Recognition byte for local GUI
        /// </summary>
        public override byte RecognitionId
        {
            get { return 6; }
        }

        /// <summary>
        /// IAbl. threshold.
        /// </summary>
        public float GrenzwertIABL
        {
            // Returns the shared Threshold1 that OnPreSetControlValues writes, so it is zero until
            // that has run for a 751 rule set with protection class 1 or 2.
            get { return Procedure.Threshold1; }
        }

        public string MeasureStr
        {
            get
            {
                return Procedure.MeasureString;
            }
        }

        public override string Name
        {
            get { return "IAbl."; }
        }

        public override string RecognitionName
        {
            get { return "IABL"; }
        }

        public override string ThresholdCategory
        {
            // Reads the static Instance instead of this; because Name is a constant, the result is
            // "IAbl." for any instance once one has been constructed.
            get { return Instance.Name; }
        }

        public override string HelpCategory
        {
            get { return "zeile_3_7"; }
        }

        /// <summary>
        /// Bit-mask for messungen in remote-protocol.
        /// </summary>
        public override ulong BitMask
        {
            get
            {
                // The flags are tested in a fixed order and the first true one wins, so
                // DirectMeasure together with ClawMeasure yields 0x4000. If no flag is set, an
                // exception is thrown, so the getter must only be read after a method has been
                // chosen.
                if (Procedure.DifferenceMeasure) 
                    return 0x2000ul;                    // Differenzstrom nach EN 50678
                else if (Procedure.DirectMeasure) 
                    return 0x4000ul;                    // Direkter Messwert
                else if (Procedure.ClawMeasure) 
                    return 0x10000ul;                   // ClawCurrent
                else if (Procedure.LeakageCurrentMeasure) 
                    return 0x8000ul;                    // Leakage current measurement
                else if (Procedure.ThreePhasesMeasure) 
                    return 0x80000000000000ul;          // 3-phases measurement
                else if (Procedure.MA3LeakageCurrentMeasure)
                    return 0x1000000000000000ul;        // MultiWire 3 - Leakage current measurement
                else 
                    throw new Exception("Messverfahren nicht gesetzt!");
            }
        }

        /// <summary>
        /// This procedure sets no bits in the secondary, EV or fault-test masks.
        /// </summary>
        public override ulong BitMask_2
        {
            get { return 0; }
        }

        public override ulong BitMask_EV
        {
            get { return 0; }
        }

        public override ulong BitMask_Fehlertest
        {
            get { return 0; }
        }

        public override ushort AutotestTime
        {
            get 
            {
                // Uses the active threshold list's test time when it has a value and otherwise 5;
                // for example, a null GW_Testzeit_iabl gives 5.
                return (ushort)(Sequence.Device.ActiveThresholdList.GW_Testzeit_iabl.HasValue ? Sequence.Device.ActiveThresholdList.GW_Testzeit_iabl : 5);
            }
        }

        public override bool IsGridActivated
        {
            // The grid stays active except in the two leakage current methods.
            get { return !Procedure.LeakageCurrentMeasure && !Procedure.MA3LeakageCurrentMeasure; }
        }

        public override bool IsTwoPole
        {
            // True only if none of the leakage, MA3 leakage, three-phase or claw methods is
            // active, the system setting allows polarity changes, and either no EV type is set or
            // the EV is single-phase. For example, EvType 2 with isEV1phase false gives false.
            // Uses the same conditions as AllowPolarityChanges.
            get { return !Procedure.LeakageCurrentMeasure && !Procedure.MA3LeakageCurrentMeasure && !Procedure.ThreePhasesMeasure && !Procedure.ClawMeasure  && RENRIDOR.Core.Model.UserDB.SystemData.Active.AllowPolarityChanges && ((Procedure.EvType != 0 && Procedure.isEV1phase) || Procedure.EvType == 0); }
        }

        public override bool AllowPolarityChanges
        {
            get { return !Procedure.LeakageCurrentMeasure && !Procedure.ThreePhasesMeasure && !Procedure.ClawMeasure && !Procedure.MA3LeakageCurrentMeasure && RENRIDOR.Core.Model.UserDB.SystemData.Active.AllowPolarityChanges && ((Procedure.EvType != 0 && Procedure.isEV1phase) || Procedure.EvType == 0); }
        }

        public override bool RequirePolarityChange
        {
            // Whenever a polarity change is allowed, it is also required.
            get { return AllowPolarityChanges; }
        }

        public override bool AllowTestReRun
        {
            // A test re-run needs both the system re-run setting and the IsVDE_0751 rule set.
            get { return RENRIDOR.Core.Model.UserDB.SystemData.Active.ReRunTest && Sequence.RuleSet.IsVDE_0751; }
        }

        public override bool? OnStartPolarity
        {
            // Every start begins with polarity false.
            get { return false; }
        }

        /// <summary>
        /// Sets the limits from the method flags. For difference measurement without claw, the RMS,
        /// AC and DC limits become Min 0.03 and Max 25. Claw measurement drops Max, and without the
        /// difference or leakage flags it drops Min as well. RMS can only be edited by hand in claw
        /// measurement.
        /// </summary>
        protected override void OnPreSetControlValues()
        {
            electricityRMS.Max = !Procedure.ClawMeasure ? (float?)GW_IABL_MAX : null;
            electricityRMS.Min = (Procedure.DifferenceMeasure || Procedure.LeakageCurrentMeasure ? 0.03f : (float?)null);
            electricityRMS.MayEdit = Procedure.ClawMeasure;

            electricityAC.Max = !Procedure.ClawMeasure ? (float?)GW_IABL_MAX : null;
            electricityAC.Min = (Procedure.DifferenceMeasure || Procedure.LeakageCurrentMeasure ? 0.03f : (float?)null);

            electricityDC.Max = !Procedure.ClawMeasure ? (float?)GW_IABL_MAX : null;
            electricityDC.Min = (Procedure.DifferenceMeasure || Procedure.LeakageCurrentMeasure ? 0.03f : (float?)null);

            voltage.Name = Procedure.LeakageCurrentMeasure ? "Prüfspannung" : "Eingangsspg.";
            // Only direct measurement without a PRCD test uses the four-value list; every other
            // case shows RMS current and voltage.
            if (Procedure.DirectMeasure)
                Items = Procedure.PRCDTest ? testPRCD : testNormal;
            else
                Items = testPRCD;

            // Three-phase and claw measurement hide the voltage and make it non-primary; all other
            // methods show it as primary.
            if (Procedure.ThreePhasesMeasure || Procedure.ClawMeasure)
            {
                voltage.Show = false;
                voltage.IsPrimary = false;
            }
            else
            {
                voltage.Show = true;
                voltage.IsPrimary = true;
            }
              
            // Reset additional ev-stuff
            if (Procedure.current != null && (Procedure.current.isMaev1Mode2() || Procedure.current.isMaev1Mode3() || Procedure.current.Name.Equals("EV")))
                Procedure.Maev1Reset = true;
                    
            // Apply thresholds
            float newThreshold = 0f;
            // The threshold stays 0 unless the 751 rule set is active with protection class 1 or
            // 2, which take their limits from IABLThreshold. The result goes to Threshold1, which
            // GrenzwertIABL reads.
            if (Procedure.RuleSet751)
            {
                if (Procedure.ProtectionClass1)
                    newThreshold = GaugeMessage.IABLThreshold.Instance.IABL_gw_sk1_751;
                else if (Procedure.ProtectionClass2)
                    newThreshold = GaugeMessage.IABLThreshold.Instance.IABL_gw_sk2_751;
            }
            

            Procedure.Threshold1 = newThreshold;
        }

        /// <summary>
        /// A message is built only while the procedure is active in a PRCD test or EV mode 2 cable
        /// test and the PRCD is off. In Maev1 mode 2, the EV sequencer thread is started instead
        /// unless it is already running, followed by a 20 ms pause.
        /// </summary>
        public override void OnControlValuesReceive(ProcedureReceiver.ValuesReceivedEventArgs e)
        {
            try
            {
                string message = null;
                if (Procedure.ProcedureActive && (Procedure.PRCDTest || Procedure.EVMode2_Cable))
                {
                    if (Procedure.PRCDIsOff)
                    {
                        if (Procedure.current != null && Procedure.current.isMaev1Mode2())
                        {
                            if (!Procedure.Maev1TestPlanSeqRunning)
                            {
                                System.Threading.Thread evThread = new System.Threading.Thread(new System.Threading.ThreadStart(Maev1TestPlanSequencer));
                                evThread.Name = "EV-Thread";
                                evThread.Start();
                                System.Threading.Thread.Sleep(20);
                            }
                        }
                        else
                        {
                            // The event is created unsignalled and never set here, so WaitOne
                            // blocks for the full 1000 ms before the message is set.
                            System.Threading.WaitHandle wh = new System.Threading.ManualResetEvent(false);
                            wh.WaitOne(1000);                            
                            message = Telveren.Globals.Translator._("PRCD bitte einschalten!");
                        }
                    }
                }
                // InfoMessage is set even when message is null, that is, when no PRCD condition
                // applied. A non-null message is also sent as a remote error to a remote super
                // user.
                if (AllowOwnMessages)
                {
                    InfoMessage = message;
                    if(RENRIDOR.Core.Application.Remote.RemoteController.Instance.IsRemoteSuperUser())
                        if(message != null)
                            RENRIDOR.Core.Application.Remote.RemoteProtocol.Error.Send("Look at screen:" + message);
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged and not rethrown, so a failure here does not stop the
                // receiving of control values.
                Telveren.Globals.Logger.LogException(exc);
            }
        }
    }
}

/*
 * Defines the IPE measuring procedure: it registers its named measure and limit values, exposes a
 * current reading (Electricity) and a voltage reading (Voltage) built on them, and tells the
 * shared procedure machinery which hardware bitmask, polarity rules, autotest time and limits
 * apply. Before control values are sent, OnPreSetControlValues rebuilds the info lines, adapts
 * both readings to the active measuring method and derives Threshold1 from the rule set. Incoming
 * control values may start the MAEV1 sequencer thread or ask the user to switch a PRCD on. In EV
 * mode 2 three-phase type 2 mode, incoming measure values are overwritten with mains data from the
 * MAEV1 interface.
 */
using UserDB = RENRIDOR.Core.Model.UserDB;
using System;
using System.Collections.Generic;
using System.Threading;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Application.GaugeMessage;
namespace RENRIDOR.Core.Application.Procedure
{
	public class IPEProcedure : Procedure
    {
        /// <summary>
        /// Used as the Electricity display maximum (except in claw measurement) and as the second
        /// threshold below, which is gated by a bit in "mess_status".
        /// </summary>
        public static float GW_IABL_MAX = 25f;
        public static float GW_IGA_SK1 = 3.5f;
        public static float GW_IGA_SK2 = 0.5f;

        public static float GW_IGA_SK1_751 = 0.5f;
        public static float GW_IGA_SK2_751 = 0.1f;

        public static float GW_IGA_751_ANM_1_3 = 2.5f;
        public static float GW_IGA_751_ANM_2   = 5f;

        public static float GW_PABL_B_BF_AC  = 0.1f;
        public static float GW_PABL_CF_AC    = 0.01f;
        public static float GW_PABL_B_BF_DC  = 0.01f;
        public static float GW_PABL_CF_DC    = 0.01f;

        public static float GW_IABL_SCHW     = 5f;
        public static float GW_IABL_RESERVE1 = 0f;
        public static float GW_IABL_RESERVE2 = 0f;
        public static float GW_IABL_RESERVE3 = 0f;

        /// <summary>
        /// Reassigned by every constructor call, so the most recently constructed IPEProcedure is
        /// the one that Instance returns.
        /// </summary>
        private static IPEProcedure _instance;
		public static IPEProcedure Instance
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

        private MeasuredValue _IPE;
		public MeasuredValue Electricity
		{
			get
			{
				return _IPE;
			}
			set
			{
				_IPE = value;
			}
		}

		private MeasuredValue _Uv;
		public MeasuredValue Voltage
		{
			get
			{
				return _Uv;
			}
			set
			{
				_Uv = value;
			}
		}

		public IPEProcedure() : base()
		{
			Instance = this;

            // The names registered here are the keys that the GetMeasureValue calls below look up,
            // so MeasuredValues must be assigned before those calls.
            List<IProcedureValue> measurevalues = new List<IProcedureValue>();
            measurevalues.Add(new ProcedureValue<float>(0, "mw_iabl_rms"));             //iabl_dmm_0
            measurevalues.Add(new ProcedureValue<float>(0, "mw_iabl_rms_peak"));        //iabl_dmm_1
            measurevalues.Add(new ProcedureValue<float>(0, "mw_iabl_ac"));              //iabl_dmm_2
            measurevalues.Add(new ProcedureValue<float>(0, "mw_iabl_ac_peak"));         //iabl_dmm_3
            measurevalues.Add(new ProcedureValue<float>(0, "mw_iabl_dc"));              //iabl_dmm_4
            measurevalues.Add(new ProcedureValue<float>(0, "mw_iabl_dc_peak"));         //iabl_dmm_5
            measurevalues.Add(new ProcedureValue<float>(0, "mw_uvers"));                //Uv_rms_int
            // This limit starts at GW_IGA_SK1_751 (0.5) and feeds the first threshold of
            // Electricity.
            measurevalues.Add(new ProcedureValue<float>(GW_IGA_SK1_751, "gw_iabl_rms"));        //Error limit IPE active
                        
            measurevalues.Add(new ProcedureValue<float>(0, "gw_iabl_ac"));
            measurevalues.Add(new ProcedureValue<float>(0, "gw_iabl_dc"));
            measurevalues.Add(new ProcedureValue<float>(0, "mw_iabl_reserve1"));
            measurevalues.Add(new ProcedureValue<float>(0, "mw_iabl_reserve2"));
            measurevalues.Add(new ProcedureValue<float>(0, "mw_iabl_reserve3"));
            measurevalues.Add(new ProcedureValue<float>(0, "mw_iabl_reserve4"));

            MeasuredValues = measurevalues;

            Electricity = new MeasuredValue("IPE", MeasuredValue.MilliAmpere);
            Electricity.FormatString = "#0.000";
            Electricity.CurrentMeasurePV = GetMeasureValue<float>("mw_iabl_rms");
            Electricity.Thresholds.Add(new ProcedureThreshold(GetMeasureValue<float>("gw_iabl_rms")));
            // This threshold uses the fixed GW_IABL_MAX (25) together with a bit state that reads
            // the control value "mess_status" against the byte 8.
            Electricity.Thresholds.Add(new ProcedureThreshold(new ProcedureValue<float>(GW_IABL_MAX), new ProcedureBitState(GetControlValue<byte>("mess_status"), new ProcedureValue<byte>(8))));
            Electricity.PeakMeasurePV = GetMeasureValue<float>("mw_iabl_rms_peak");
            Electricity.IsPrimary = true;
            // Runs only when the user edits the value. MayEdit is set to true only in claw
            // measurement. Outside an autotest the handler does nothing, and exceptions are logged
            // rather than passed on to the editor.
            Electricity.OnEdit += delegate(object o, EventArgs ea)
                                        {
                                            try
                                            {
                                                if (Sequence.IsAutoTest)
                                                {
                                                   // A two-pole test only switches polarity. Otherwise
                                                   // polarity is forced with false and the procedure is
                                                   // restarted.
                                                   if(IsTwoPole)
                                                    ChangePolarity();
                                                   else
                                                   {
                                                       ChangePolarity(false);
                                                       Start(0, false, true, false);
                                                   }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                Telveren.Globals.Logger.LogException(ex);
                                            }
                                        };

            this.Voltage = new MeasuredValue("Eingangsspg.", MeasuredValue.Volt);
            this.Voltage.FormatString = "##0.0";
            this.Voltage.CurrentMeasurePV = GetMeasureValue<float>("mw_uvers");

            this.Items = new List<MeasuredValue>()
            {
                Electricity,
                Voltage
            };
        }

        public override STWriteSocket Threshold
        {
            get 
            {
                // Both thresholds come from the shared IABLThreshold singleton, not from values
                // held by this class.
                return IABLThreshold.Instance.IPE;
            }
        }

        public override STSocket DefaultThreshold
        {
            get 
            {
                return IABLThreshold.Instance.DefaultThreshold;
            }
        }

        #region Recognition

        public override byte RecognitionId
        {
            get
            {
                return 6;
            }
        }

        public override string Name
        {
            get
            {
                return "IPE";
            }
        }

        #endregion

        public override string HelpCategory
        {
            get
            {
                return "zeile_3_5";
            }
        }

        #region Anzeigen
        public float GrenzwertIPE
        {
            get
            {
                return Threshold1;
            }
        }

        public string MeasureStr
        {
            get
            {
                return MeasureString;
            }
        }
        #endregion

        public override string ThresholdCategory
        {
            get
            {
                // IPE reuses the threshold category and list of IAblProcedure, so the limits of
                // both procedures are edited in the same place.
                return IAblProcedure.Instance.Name;
            }
        }

        public override string ThresholdListName
        {
            get
            {
                return IAblProcedure.Instance.ThresholdListName;
            }
        }

        public override bool IsTwoPole 
        {
            get
            {
                // The last clause reduces to "EvType is No_EV or isEV1phase". For example, an EV
                // that is not single-phase makes IsTwoPole false.
                return Sequence.IsAutoTest && !LeakageCurrentMeasure && !MA3LeakageCurrentMeasure && !ThreePhasesMeasure && !ClawMeasure 
                    && UserDB.SystemData.Active.AllowPolarityChanges &&
                    (!(EvType == EVSELecType.No_EV || !isEV1phase) || EvType == EVSELecType.No_EV);
            }
        }

        public override ulong BitMask
        {
            get
            {
                // The flags are tested in this order and the first true one wins. If
                // DifferenceMeasure and ClawMeasure are both set, the result is 32. If no flag is
                // set, the getter throws.
                if(DifferenceMeasure) //AbIF
                {
                    return 32ul;
                }
                if(DirectMeasure) //AbIS und AbIV
                {
                    return 64ul;
                }
                if (ClawMeasure)
                {
                    //AbIAK
                    return 256ul;
                }
                if(LeakageCurrentMeasure)
                {
                    //AbBG
                    return 128ul;
                }
                if (ThreePhasesMeasure)
                {
                    return 9007199254740992ul;
                }
				if (MA3LeakageCurrentMeasure)
				{
					return 288230376151711744ul;
				}

                throw new Exception("Messverfahren nicht gesetzt!");
            }
        }

        public override ulong BitMask_2
        {
            get
            {
                //Different procedures don't need a second bitmask (at least currently)
                return 0;
            }
        }

        public override ulong BitMask_EV
        {
            get
            {
                return 0;
            }
        }

        public override ulong BitMask_Fehlertest
        {
            get
            {
                return 0;
            }
        }

        public override ushort AutotestTime
        {
            get
            {
                // Testzeit aus den Schwellwerten, sonst 5
                return (ushort)(Sequence.Device.ActiveThresholdList.GW_Testzeit_iabl ?? 5L);
            }
        }

        public override string RecognitionName
        {
            get
            {
                return "IPE";
            }
        }

        public override bool IsGridActivated
        {
            get
            {
                return !LeakageCurrentMeasure && !MA3LeakageCurrentMeasure;
            }
        }

        public override bool AllowPolarityChanges
        {
            get
            {
                // Uses the same EV clause as IsTwoPole, but without the autotest condition.
                return !LeakageCurrentMeasure && !ThreePhasesMeasure && !ClawMeasure && !MA3LeakageCurrentMeasure &&
                    UserDB.SystemData.Active.AllowPolarityChanges &&
                    (!(EvType == EVSELecType.No_EV || !isEV1phase) || EvType == EVSELecType.No_EV);
            }
        }

        public override bool RequirePolarityChange
        {
            get
            {
                return AllowPolarityChanges;
            }
        }

        public override bool AllowFinish
        {
            get
            {
                // With the default time of 5, finishing is allowed only in claw-specific claw
                // measurement. A time of 0 or more than 6 also allows it.
                return Sequence.IsAutoTest && (AutotestTime == 0 || AutotestTime > 5 || (TestProcedure.ClawSpecific && ClawMeasure));
            }
        }

        public string TestType
        {
            get
            {
                return "IPE";
            }
        }

        public override bool? OnStartPolarity
        {
            get
            {
                return false;
            }
        }
        protected override void OnPreSetControlValues()
        {
            // The list is cleared first so that repeated calls do not duplicate the info lines.
            // The property names given refer to TestType, GrenzwertIPE and MeasureStr of this
            // class.
            InfoValues.Clear();

            if (PRCDTest)
            {
                InfoValues.Add(new InfoValue(this, "Prüfung", "TestType", null));
            }
            InfoValues.Add(new InfoValue(this, "Grenzwert IPE", "GrenzwertIPE", "0.00# mA"));
            InfoValues.Add(new InfoValue(this, "Messverfahren", "MeasureStr", null));
            
            Electricity.Name = ProtectionClass1 ? "IPE" : "IBer.";
            Electricity.Max = ClawMeasure ? null : (float?)GW_IABL_MAX;
            // The minimum of 0.03 applies only to three-phase, difference and leakage-current
            // measurement. All other methods have no minimum.
            Electricity.Min = !ThreePhasesMeasure && !DifferenceMeasure && !LeakageCurrentMeasure ? null : (float?)0.03f;
            Electricity.MayEdit = ClawMeasure;

            // UValue Anzeige
            Voltage.Name = LeakageCurrentMeasure ? "Prüfspannung" : "Eingangsspg.";
            if (ThreePhasesMeasure || ClawMeasure)
            {
                Voltage.Show = false;
                Voltage.IsPrimary = false;
            }
            else
            {
                Voltage.Show = true;
                Voltage.IsPrimary = true;
            }

            // Grenzwert Einfachmessung
            float grenzwert = 0.0f;
            // Only sets Maev1Reset. Nothing in this method clears it.
            if (current != null && (current.isMaev1Mode2() || current.isMaev1Mode3() || current.Name.Equals("EV")))
                Maev1Reset = true;

            // RuleSet701_702 is checked before RuleSet544. Without protection class 1 or a
            // matching rule set, Threshold1 becomes 0, and GrenzwertIPE shows that 0.
            if (RuleSet701_702)
            {
                if (ProtectionClass1)
                {
                    // Isolationsüberwachungsgeräte
                    grenzwert = IABLThreshold.Instance.IABL_gw_sk1_701;
                }
            }
            else if (RuleSet544)
            {
                if (ProtectionClass1)
                {
                    // Schutzklasse I
                    grenzwert = IABLThreshold.Instance.IABL_gw_sk1_544;
                }
            }
            Threshold1 = grenzwert;
        }

        public override bool AllowPassThrough
        {
            get
            {
                return LeakageCurrentMeasure &&
                    (TestProcedure == null || TestProcedure.Step != 0);
            }
        }

        public override void OnControlValuesReceive(ProcedureReceiver.ValuesReceivedEventArgs e)
        {
            //If PRCD is activated and if PRCD is off it should be switched on 
            //Shows information to user 
            try
            {
                String InfoMessage = null;

                // Acts only while the procedure runs a PRCD or EV mode 2 cable test and the PRCD
                // is reported off.
                if (ProcedureActive && (PRCDTest || EVMode2_Cable))
                {
                    if (PRCDIsOff)
                    {
                        if (current != null && current.isMaev1Mode2())
                        {
                            // The sequencer is started on its own thread only if it is not already
                            // running. The 20 ms sleep gives the new thread a short head start.
                            if (!Maev1TestPlanSeqRunning)
                            {
                                Thread Maev1TestPlanSequencerThread = new Thread(Maev1TestPlanSequencer) { Name = "EV-Thread" };
                                Maev1TestPlanSequencerThread.Start();
                                Thread.Sleep(20);
                            }
                        }
                        else
                        {
                            // Blocks this receive handler for one second before the prompt text is
                            // set.
                            new ManualResetEvent(false).WaitOne(1 * 1000);
                            InfoMessage = Telveren.Globals.Translator._("PRCD bitte einschalten!");
                        }
                    }
                }

                if (AllowOwnMessages)
                {
                    // InfoMessage stays null unless the PRCD prompt was produced above, so this
                    // assignment also clears an earlier prompt once the PRCD is on.
                    this.InfoMessage = InfoMessage;
                    // A remote super user gets the same text with a "Look at screen:" prefix, and
                    // only when there is a message.
                    if (Remote.RemoteController.Instance.IsRemoteSuperUser())
                        if (InfoMessage != null)
                            Remote.RemoteProtocol.Error.Send("Look at screen:" + InfoMessage);
                }
            }
            catch (Exception ex)
            {
                Telveren.Globals.Logger.LogException(ex);
            }
        }

        public override void OnStop()
        {
            //Not needed to implement here
        }

        public override void OnMeasureValuesReceive(ProcedureReceiver.ValuesReceivedEventArgs e)
        {
            try 
            {
                #region 3-Phase Values
                // Only in this mode are the current and peak readings replaced by the MAEV1 mains
                // data. In every other mode this handler changes nothing.
                if(EVMode2_3PH_Typ2)
                {
                    Electricity.CurrentMeasurePV.Value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.MainsMwDat.mw_ipe_mains;
                    Electricity.PeakMeasurePV.Value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.MainsMwDat.mw_ipe_mains_max;
                    // Called after both values are written, so that the refresh uses the new
                    // current value and peak together.
                    Electricity.RefreshData();
                }
                #endregion
            }
            catch(Exception ex)
            {
                Telveren.Globals.Logger.LogException(ex);
            }
        }
    }
}

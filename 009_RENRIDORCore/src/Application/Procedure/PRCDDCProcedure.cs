using System;
using System.Collections.Generic;
using System.Linq;

using RENRIDOR.Core.Model;
using RENRIDOR.Core.Application.Remote;

namespace RENRIDOR.Core.Application.Procedure
{
    public class PRCDDCProcedure : Procedure
    {
        public const float GW_RCD_IAUSL_DC = 6f;
        public const float GW_RCD_TAUSL_1I_DC = 10000f;
        public const float GW_RCD_TAUSL_5I_DC = 40f;
        public const float GW_RCD_TAUSL_2I_DC = 300f;
        public const float GW_RCD_U_BER_DC = 50f;
        private static PRCDDCProcedure instance = null;
        public static PRCDDCProcedure Instance
        {
            get
            {
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        #region Measure Values

        private MeasuredValue time1Pos;
        private MeasuredValue Time1Pos
        {
            get
            {
                return time1Pos;
            }
            set
            {
                time1Pos = value;
            }
        }
        private MeasuredValue completed;
        private MeasuredValue Completed
        {
            get
            {
                return completed;
            }
            set
            {
                completed = value;
            }
        }
        private MeasuredValue executions;
        private MeasuredValue Executions
        {
            get
            {
                return executions;
            }
            set
            {
                executions = value;
            }
        }
        private List<MeasuredValue> measureList;
        private List<MeasuredValue> MeasureList
        {
            get
            {
                return measureList;
            }
            set
            {
                measureList = value;
            }
        }
        #endregion
        #region Intern Values
        
        public float mw_irms_DC = 0f;
        public float mw_tausl_1I_pos_DC = 0f;

        #endregion
        public PRCDDCProcedure()
        {
            Instance = this;

            //Control/Measure Values
            List<IProcedureValue> measureValues = new List<IProcedureValue>();
            measureValues.Add(new ProcedureValue<float>(0f, "mw_irms_DC"));
            measureValues.Add(new ProcedureValue<float>(0f, "mw_iausl_1I_pos_DC"));
            measureValues.Add(new ProcedureValue<float>(0f, "mw_iausl_1I_neg_DC"));
            measureValues.Add(new ProcedureValue<float>(0f, "mw_tausl_1I_pos_DC"));
            measureValues.Add(new ProcedureValue<float>(0f, "mw_tausl_1I_neg_DC"));
            measureValues.Add(new ProcedureValue<float>(0f, "mw_tausl_5I_pos_DC"));
            measureValues.Add(new ProcedureValue<float>(0f, "mw_tausl_5I_neg_DC"));
            measureValues.Add(new ProcedureValue<float>(0f, "mw_tausl_1_2I_pos_DC"));
            measureValues.Add(new ProcedureValue<float>(0f, "mw_tausl_1_2I_neg_DC"));
            measureValues.Add(new ProcedureValue<float>(0f, "mw_uber_DC"));
            measureValues.Add(new ProcedureValue<float>(0f, "gw_iausl_DC"));
            measureValues.Add(new ProcedureValue<float>(0f, "gw_tausl_1I_DC"));
            measureValues.Add(new ProcedureValue<float>(0f, "gw_tausl_5I_DC"));
            measureValues.Add(new ProcedureValue<float>(0f, "gw_tausl_1_2I_DC"));
            measureValues.Add(new ProcedureValue<float>(0f, "gw_uber_DC"));
            measureValues.Add(new ProcedureValue<uint>(0, "mw_prcd_dc_status"));
            measureValues.Add(new ProcedureValue<float>(0f, "count_DC", true));//Not to be overwritten
            MeasuredValues = measureValues;

            Time1Pos = new MeasuredValue("Ausl.-Zeit Ix1 DC", MeasuredValue.MilliSecond);
            Time1Pos.FormatString = "###0";
            Time1Pos.CurrentMeasurePV = GetMeasureValue<float>("mw_tausl_1I_pos_DC");
            Time1Pos.Thresholds.Add(new ProcedureThreshold(GetMeasureValue<float>("gw_tausl_1I_DC")));
            Time1Pos.IsPrimary = true;
            Time1Pos.MeasureState = new ProcedureBitState(GetMeasureValue<uint>("mw_prcd_dc_status"), new ProcedureValue<uint>(0x10000));
            Time1Pos.DisplayState = new ProcedureBitState(GetMeasureValue<uint>("mw_prcd_dc_status"), new ProcedureValue<uint>(0x04));
            Time1Pos.IsFloat = true;

            Completed = new MeasuredValue("Test vollständig", MeasuredValue.None);
            Completed.MeasureState = new ProcedureBitState(GetMeasureValue<uint>("mw_prcd_dc_status"), new ProcedureValue<uint>(0x200));
            Completed.Show = false; // Hidden measure value

            Executions = new MeasuredValue("Durchführung", MeasuredValue.None);
            Executions.CurrentMeasurePV = GetMeasureValue<float>("count_DC");
            Executions.IsPrimary = true;

            List<MeasuredValue> measureList = new List<MeasuredValue>();
            measureList.Add(Time1Pos);
            measureList.Add(Completed);
            measureList.Add(Executions);
            MeasureList = measureList;

            InfoValues.Add(new InfoValue(this, "Prüfung", "TestType", null));
            InfoValues.Add(new InfoValue(this, "Grenzwert Auslösezeit Ix1 DC", "GrenzwertAusloesezeit1_DC", "0 ms"));

            Items = new List<MeasuredValue>();
        }

        public override RENRIDOR.Core.Application.GaugeMessage.STWriteSocket Threshold
        {
            get { return GaugeMessage.PRCDDCThreshold.Instance.PRCDDC; }
        }

        public override RENRIDOR.Core.Application.GaugeMessage.STSocket DefaultThreshold
        {
            get { return GaugeMessage.PRCDDCThreshold.Instance.DefaultThreshold; }
        }

        public override byte RecognitionId
        {
            get { return 34; }
        }

        public override string Name
        {
            get { return "PRCD-DC"; }
        }

        public string TestType
        {
            get { return "PRCD-DC"; }
        }

        public float GrenzwertAusloeseStrom_DC
        {
            get { return Procedure.Threshold1; }
        }

        public float GrenzwertAusloesezeit1_DC
        {
            get { return GaugeMessage.PRCDDCThreshold.Instance.RCD_gw_tausl_1I_DC; }
        }

        public override string RecognitionName { get { return "PRCDDC"; } }

        public override string ThresholdCategory { get { return PRCDDCProcedure.Instance.Name; } }

        public override string HelpCategory { get { return "zeile_3_16"; } }

        public override ulong BitMask
        {
            get
            {
                ulong bitMask = 0;
                bitMask |= 4611686018427387904;
                return bitMask;
            }
        }

        public override ulong BitMask_2
        {
            get
            {
                return 0;
            }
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
                return (ushort)(Sequence.Device.ActiveThresholdList.GW_Testzeit_prcd != null ? Sequence.Device.ActiveThresholdList.GW_Testzeit_prcd : 5);
            }
        }

        public override ProcViewMode ViewMode
        {
            get { return ProcViewMode.ThreeCols; }
        }

        public override bool IsGridActivated
        {
            get { return true; }
        }

        public override bool AllowTestReRun
        {
            get { return true; }
        }

        public override bool IsPRCD
        {
            get { return true; }
        }

        public override void MixMax()
        {
            try
            {
                if (GetMeasureValue<float>("count_DC").Value > 1)
                {
                    GetMeasureValue<float>("mw_irms_DC").Value = Math.Max(mw_irms_DC, GetMeasureValue<float>("mw_irms_DC").Value);
                    GetMeasureValue<float>("mw_tausl_1I_pos_DC").Value = Math.Max(mw_tausl_1I_pos_DC, GetMeasureValue<float>("mw_tausl_1I_pos_DC").Value);

                    foreach (MeasuredValue item in Items)
                    {
                        item.RefreshData();
                    }
                }
            }
            catch (Exception e)
            {
                Telveren.Globals.Logger.LogException(e);
            }
        }

        public override void Start(ushort targetTime = 0, bool skipGridWarning = false, bool superSoftReset = false, bool forceStart = false, bool clawInput = false)
        {
            try
            {
                float count = 0;
                if (superSoftReset)
                {
                    count = GetMeasureValue<float>("count_DC").Value;
                    mw_irms_DC = GetMeasureValue<float>("mw_irms_DC").Value;
                    mw_tausl_1I_pos_DC = GetMeasureValue<float>("mw_tausl_1I_pos_DC").Value;
                }
                else
                {
                    mw_irms_DC = 0f;
                    mw_tausl_1I_pos_DC = 0f;
                }

                if (superSoftReset)
                {
                    GetMeasureValue<uint>("mw_prcd_dc_status").Value = 0;
                }

                base.Start(targetTime, skipGridWarning, superSoftReset, forceStart);

                if (State.CurrentState != ProcedureState.State.PAUSED)
                {
                    GetMeasureValue<float>("count_DC").Value = count + 1;
                }
                
            }
            catch (Exception e)
            {
                Telveren.Globals.Logger.LogException(e);
            }
        }

        /// <summary>
        /// Before start procedure
        /// </summary>
        protected override void OnPreSetControlValues()
        {
            try
            {
                Items = MeasureList;

                float gw_iausl_DC = GaugeMessage.PRCDDCThreshold.Instance.RCD_gw_iausl_DC;
                float gw_uber = GaugeMessage.PRCDDCThreshold.Instance.RCD_gw_u_ber_DC;

                Procedure.PRCDDCCurrent = 16;
                // TAUSL 1I
                Procedure.Threshold2 = GaugeMessage.PRCDDCThreshold.Instance.RCD_gw_tausl_1I_DC;
                // TAUSL 5I
                Procedure.Threshold3 = GaugeMessage.PRCDDCThreshold.Instance.RCD_gw_tausl_5I_DC;
                // TAUSL 12I
                Procedure.Threshold4 = GaugeMessage.PRCDDCThreshold.Instance.RCD_gw_tausl_1_2I_DC;
                // UBER
                Procedure.Threshold5 = GaugeMessage.PRCDDCThreshold.Instance.RCD_gw_u_ber_DC;

                Procedure.Threshold1 = gw_iausl_DC;

                if (Procedure.current != null && (Procedure.current.isMaev1Mode2() || Procedure.current.isMaev1Mode3() || Procedure.current.Name.Equals("EV"))) Procedure.Maev1Reset = true;
            }
            catch (Exception e)
            {
                Telveren.Globals.Logger.LogException(e);
            }
        }

        public override void OnControlValuesReceive(ProcedureReceiver.ValuesReceivedEventArgs e)
        {
            try
            {
                string currentMessage = null;

                string oldMessage = this.InfoMessage;

                if (Procedure.ProcedureActive && Procedure.PRCDTest)
                {
                    if (Procedure.PRCDIsOff)
                    {
                        if (Procedure.current != null && Procedure.current.isMaev1Mode2())
                        {
                            if (Procedure.EV_STHW_GOTO_STATE_A)
                            {
                                if (!Procedure.Maev1CPDisconnectRunning)
                                {
                                    Procedure.Maev1CPDisconnectRunning = true; //Thread could be started, but most likely it starts to slow and it is started twice, so we activated this boolean here.
                                    new System.Threading.Thread(MAEV1CpDisconnect) { Name = "EV-Disconnection-Thread" }.Start();
                                    System.Threading.Thread.Sleep(20);
                                }
                            }
                            else
                            {
                                if (!Procedure.Maev1TestPlanSeqRunning)
                                {
                                    new System.Threading.Thread(Maev1TestPlanSequencer) { Name = "EV-Thread" }.Start();
                                    System.Threading.Thread.Sleep(20);
                                }
                            }
                        }
                        else
                        {
                            new System.Threading.ManualResetEvent(false).WaitOne(1000);
                            currentMessage = Telveren.Globals.Translator._("PRCD bitte einschalten!");
                        }
                    }
                    else if (Procedure.PRCDShouldTriggerButton)
                    {
                        currentMessage = Telveren.Globals.Translator._("Bitte Prüftaste betätigen!");
                    }
                    else if (Procedure.PRCDShouldTouchWithProbe)
                    {
                        currentMessage = Telveren.Globals.Translator._("Bitte Taste \"On\" mit der Sonde berühren! Achtung! Prüfsonde trägt gefährliche Spannung.");
                    }
                    else if (Procedure.PRCDILoadHigh)
                    {
                        currentMessage = Telveren.Globals.Translator._("PRCD-Prüfung ist nur ohne Last möglich, bitte die Last abschalten!");
                    }
                }

                if (currentMessage != oldMessage && oldMessage != null)
                {
                    if (AllowOwnMessages)
                    {
                        this.InfoMessage = null;
                    }
                }
                else
                {
                    if (AllowOwnMessages)
                    {
                        this.InfoMessage = currentMessage;
                    }
                }

#if !T370_SIMULATOR_APP
                if (RemoteController.Instance.IsRemoteSuperUser() || RemoteController.Instance.IsRemote())
                    if (currentMessage != null)
                        RemoteProtocol.Error.Send("Look at screen:" + currentMessage);
#endif

                OnMeasureValuesReceive(this, new ProcedureReceiver.ValuesReceivedEventArgs());
            }
            catch (Exception ex)
            {
                Telveren.Globals.Logger.LogException(ex);
            }
        }

        public override bool AllowPassThrough
        {
            get { return (TestProcedure == null || TestProcedure.Step != 0 || (Procedure.current != null && Procedure.current.isMaev1Mode2())) && !Telveren.Gui.Forms.TelverenForm.DEBUG_AUTOMATIC_TEST_MODE; }
        }

        private uint lastStateRCDStatus;
        public uint LastStateRCDStatus
        {
            get { return lastStateRCDStatus; }
            set { lastStateRCDStatus = value; }
        }

        public override void OnStop()
        {
            try
            {
                LastStateRCDStatus = Procedure.GetControlValue<uint>("rcd_status").Value;
            }
            catch (Exception e)
            {
                Telveren.Globals.Logger.LogException(e);
            }
        }
    }
}

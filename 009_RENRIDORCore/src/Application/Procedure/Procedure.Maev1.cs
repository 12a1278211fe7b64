using System;
using System.Diagnostics;
using System.Threading;
using MAEV1Communication;
using RENRIDOR.Core.Application.EV;
using RENRIDOR.Core.Model;
using Telveren;

namespace RENRIDOR.Core.Application.Procedure
{
    /// <summary>
    /// The procedures' side of the EV adapter MA-EV1: the link every procedure shares, the flags the
    /// EV test plan (Maev1TestPlanSequencer) and the measuring procedures exchange, the CP state
    /// sequencers and checks, the fault sequences and the firmware update used by MAEV1Updater.
    /// (The EV mode, cable and board-result flags are in Procedure.Settings.cs.)
    /// </summary>
    public abstract partial class Procedure
    {
        #region MA EV 1 link and flags

        private static MAEV1communication maev1CommInterface = new MAEV1communication();
        private static bool maev1FlashDone = false;

        /// <summary>
        /// One adapter link for all procedures, so values read by the test plan of one procedure
        /// are seen by the others (RPEProcedure reads them through Procedure.current).
        /// </summary>
        public MAEV1communication Maev1CommInterface
        {
            get { return maev1CommInterface; }
            set { maev1CommInterface = value; }
        }

        public bool Maev1Active { get; set; }
        public bool Maev1StopAllSequences { get; set; }
        /// <summary>
        /// True while the measurement runs (started, not paused): the test plan waits for it.
        /// </summary>
        public bool Maev1WaitForMeasureRunning
        {
            get { return State.CurrentState == ProcedureState.State.STARTED; }
        }
        public static bool Maev1Reset { get; set; }
        public static bool Maev1TestPlanSeqRunning { get; set; }
        public static bool Maev1TestPlanSeqDone { get; set; }
        public static bool Maev1CPDisconnectRunning { get; set; }
        public static bool Maev1StopMeasureThread { get; set; }

        /// <summary>
        /// True when the adapter answers its version request.
        /// </summary>
        public bool Maev1StartCommunication()
        {
            return Maev1CommInterface.GetMaEv1Info(true) != null;
        }

        #endregion

        #region CP sequences

        /// <summary>
        /// Switches the adapter's vehicle simulation to the CP state ("A" to "D"), with the
        /// connection on and the plug coded for the cable current; with statusE the connection
        /// shorts CP to PE (state E). True when the adapter acknowledged the control data.
        /// </summary>
        public bool MAEV1CpSequencer(string cpState, bool statusE)
        {
            string pp = (EVCableCurrent == 13 || EVCableCurrent == 20 || EVCableCurrent == 32 || EVCableCurrent == 63) ? EVCableCurrent.ToString() : "NC";
            Globals.Logger.Debug("MA EV 1: CP state " + cpState + (statusE ? " with state E" : ""));
            return Maev1CommInterface.SendSteuerData(statusE ? "Status E An" : "EIN", cpState, pp) != null;
        }

        /// <summary>
        /// Sends the CP state up to 3 times, 1 s apart, until the adapter acknowledges it.
        /// </summary>
        public bool MAEV1CpSeqSendRepeater(string cpState)
        {
            for (int i = 0; i < 3; i++)
            {
                if (MAEV1CpSequencer(cpState, false))
                    return true;
                Thread.Sleep(1000);
            }
            return false;
        }

        /// <summary>
        /// Sets the CP state and then keeps reading the mains input, whose protective conductor
        /// current the IPE and functional procedures show, until the procedure ends.
        /// </summary>
        public void MAEV1CpSeqAndIPE(string cpState)
        {
            Maev1StopMeasureThread = false;
            MAEV1CpSeqSendRepeater(cpState);
            while (ProcedureActive && !Maev1StopAllSequences && !Maev1StopMeasureThread)
            {
                Maev1CommInterface.GetMains3PhaseData();
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Disconnects the vehicle simulation (connection off, no CP state, plug not coded).
        /// Runs on its own thread; the caller sets Maev1CPDisconnectRunning, cleared here at the end.
        /// </summary>
        public void MAEV1CpDisconnect()
        {
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    if (Maev1CommInterface.SendSteuerData("AUS", "N", "NC") != null)
                        break;
                    Thread.Sleep(1000);
                }
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
            finally
            {
                Maev1CPDisconnectRunning = false;
            }
        }

        /// <summary>
        /// CP connection: with the vehicle asking to charge (state C) the station must answer with
        /// its PWM. The vehicle stays in C: in the mode 3 plans this item stands where mode 2 has
        /// its states, and the phase voltages read next need the station switched on.
        /// </summary>
        public bool MAEV1CheckCPContinuity()
        {
            if (!MAEV1CpSeqSendRepeater("C"))
                return false;
            MAEV1Data.AllMaEV1Data.MwData.MWDataCP cp = Maev1CommInterface.GetDUTCPData();
            return cp != null && cp.mw_chrg_state == 'C' && cp.mw_pwm_freq > 0.0F;
        }

        // CP states by the positive CP voltage (IEC 61851-1): A 12 V, B 9 V, C 6 V, D 3 V, each +-1 V.
        private static bool MAEV1CheckMode(MAEV1Data.AllMaEV1Data.MwData.MWDataCP cp, char state, float volts)
        {
            return cp != null && cp.mw_chrg_state == state && Math.Abs(cp.mw_pwm_positive - volts) <= 1.0F;
        }

        public bool MAEV1CheckModeA(MAEV1Data.AllMaEV1Data.MwData.MWDataCP cpData)
        {
            return MAEV1CheckMode(cpData, 'A', 12.0F);
        }

        public bool MAEV1CheckModeB(MAEV1Data.AllMaEV1Data.MwData.MWDataCP cpData)
        {
            return MAEV1CheckMode(cpData, 'B', 9.0F);
        }

        public bool MAEV1CheckModeC(MAEV1Data.AllMaEV1Data.MwData.MWDataCP cpData)
        {
            return MAEV1CheckMode(cpData, 'C', 6.0F);
        }

        public bool MAEV1CheckModeD(MAEV1Data.AllMaEV1Data.MwData.MWDataCP cpData)
        {
            return MAEV1CheckMode(cpData, 'D', 3.0F);
        }

        #endregion

        #region Fault sequences

        /// <summary>
        /// One fault test by the adapter while the station charges (state C): the fault in m_status
        /// is started, then its result is read until the adapter reports it passed (2) or failed
        /// (3), at most its time limit plus 3 s. The result stays in DUTErrorEVMwDat (cleared first,
        /// so a fault that could not be started does not show an earlier pass); the time the
        /// station took goes to the item's current value.
        /// </summary>
        public void MAEV1FehlerSequence(MAEV1communication.Fehlertest m_status, MeasuredValue measureValue)
        {
            MAEV1Data.AllMaEV1Data.MwData.MWDataErrorEV result = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTErrorEVMwDat;
            result.measure_status = 0;
            result.test_time_actual = 0;

            MAEV1CpSeqSendRepeater("C");
            bool started = false;
            for (int i = 0; i < 3 && !started; i++)
            {
                started = Maev1CommInterface.StartErrorEV(m_status);
                if (!started)
                    Thread.Sleep(1000);
            }
            if (!started)
            {
                Globals.Logger.Debug("MA EV 1: fault test could not be started");
                return;
            }

            int limit = Math.Max(Math.Max(m_status.timeout_in_ms, m_status.timeout_Mode_E), Math.Max(m_status.timeout_PE_Open, m_status.timeout_diode_Short)) + 3000;
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < limit && ProcedureActive && !Maev1StopAllSequences)
            {
                Thread.Sleep(500);
                if (Maev1CommInterface.GetErrorEV() && result.measure_status >= 2)
                    break;
            }
            if (measureValue != null && measureValue.CurrentMeasurePV != null)
                measureValue.CurrentMeasurePV.Value = (Single)result.test_time_actual;
        }

        /// <summary>
        /// The Schuko L or N interruption is done by the measuring board, not the adapter: with the
        /// station charging (state C) the result is requested from the board and awaited until
        /// EVProcedure.OnMeasureValuesReceive answers it (at most the time limit plus 5 s).
        /// True when the station switched off.
        /// </summary>
        public bool MAEV1_ST_HW_FehlerSequence(MAEV1communication.Fehlertest m_status, MeasuredValue measureValue)
        {
            MAEV1CpSeqSendRepeater("C");
            if (m_status.Schuko_L_open)
            {
                EV_Fehler_Schuko_L_Result = false;
                EV_Get_Fehler_Schuko_L_Result = true;
            }
            if (m_status.Schuko_N_open)
            {
                EV_Fehler_Schuko_N_Result = false;
                EV_Get_Fehler_Schuko_N_Result = true;
            }

            Stopwatch watch = Stopwatch.StartNew();
            while ((EV_Get_Fehler_Schuko_L_Result || EV_Get_Fehler_Schuko_N_Result) &&
                   watch.ElapsedMilliseconds < m_status.timeout_in_ms + 5000 && ProcedureActive && !Maev1StopAllSequences)
            {
                Thread.Sleep(200);
            }
            EV_Get_Fehler_Schuko_L_Result = false;
            EV_Get_Fehler_Schuko_N_Result = false;

            return m_status.Schuko_L_open ? EV_Fehler_Schuko_L_Result : m_status.Schuko_N_open && EV_Fehler_Schuko_N_Result;
        }

        #endregion

        #region Firmware update (MAEV1Updater)

        /// <summary>
        /// The adapter's product name, null when it does not answer.
        /// </summary>
        public string MAEV1Name()
        {
            MAEV1Data.AllMaEV1Data.GerVersData info = Maev1CommInterface.GetMaEv1Info(true);
            return info == null ? null : info.bezeichnung.TrimEnd('\0', ' ');
        }

        /// <summary>
        /// The adapter's software version, null when it does not answer.
        /// </summary>
        public string MAEV1FirmwareVersion()
        {
            MAEV1Data.AllMaEV1Data.GerVersData info = Maev1CommInterface.GetMaEv1Info(true);
            return info == null ? null : info.s_vers.TrimEnd('\0', ' ');
        }

        /// <summary>
        /// Flashes the TI-TXT file through the adapter's bootloader.
        /// </summary>
        public bool MAEV1FlashNewFirmware(string filePath)
        {
            maev1FlashDone = false;
            try
            {
                return MAEV1Bootloader.runBootloader(filePath);
            }
            finally
            {
                maev1FlashDone = true;
            }
        }

        /// <summary>
        /// Progress of the update in percent: the bootloader's count while it flashes, 100 once
        /// the flash has ended.
        /// </summary>
        public int UpdateProgressState()
        {
            if (maev1FlashDone)
                return 100;
            return (int)Math.Max(0, MAEV1Bootloader.flashProgress);
        }

        #endregion
    }
}

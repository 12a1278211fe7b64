/*
 * Runs an automated test plan against an electric-vehicle charging setup through the MA EV 1
 * adapter held in Maev1CommInterface. It first opens communication and waits for the measurement
 * to be marked as running, then walks the Items list in order and performs one hardware step per
 * item name. Each step writes its reading into the item's CurrentMeasurePV and ORs a bit into a
 * pair of words looked up by Ident in MeasuredValuesEV. The flags Maev1TestPlanSeqRunning,
 * Maev1StopAllSequences and ProcedureActive are shared with the rest of the class; they are
 * checked at item boundaries and inside the longer steps, so clearing ProcedureActive or setting
 * Maev1StopAllSequences ends the run early. Several steps only read values that an earlier step
 * fetched, so the order of Items matters.
 */
using System;
using System.Linq;
using Telveren.Core.Remote;
using Telveren.Core.Services.QCal.Server;
using RENRIDOR.Core.Application.Remote;
using static RENRIDOR.Core.Application.Remote.RemoteProtocol;
using RENRIDOR.Core.Hardware.MAEV1.MAEV1Communication;
using RENRIDOR.Core.Model;
/*using Error = RENRIDOR.Core.Application.Remote.RemoteProtocol.Error;*/
using Telveren.Core.Data;
using Telveren;

namespace RENRIDOR.Core.Application.Procedure
{
    public abstract partial class Procedure
    {
        /// <summary>
        /// Works in two blocks. The first block starts the adapter and may leave early. The second
        /// block runs the items and always resets the shared flags in its finally. The whole method
        /// blocks the calling thread with Thread.Sleep calls. A single fault step can take many
        /// seconds, and a State C step always takes about ten, so a full plan runs for minutes.
        /// </summary>
        public void Maev1TestPlanSequencer()
        {
            // One shared retry and poll counter, reset before each loop that uses it. No loop here
            // counts past 50, so Int16 is large enough.
            Int16 iCounter;
            try
            {
                // Re-entry guard. A call made while a run is active returns at once. A pending
                // stop request also blocks a new start, and this path does not clear
                // Maev1StopAllSequences, so that flag stays set for the next call.
                if (Maev1TestPlanSeqRunning || Maev1StopAllSequences)
                    return;

                // Set before any hardware call, so a later call made during this run returns at
                // the guard above.
                Maev1TestPlanSeqRunning = true;
                iCounter = 0;
                Maev1Active = true;
                // Switches on keep-alive messages and the procedure-active state on the adapter
                // interface. Nothing in this method switches either of them off again.
                Maev1CommInterface.SetMaev1KeepAliveMsgActive(true);
                Maev1CommInterface.SetMaev1ProcedureActive(true);
                // Clears the wait state and any prompt left over from an earlier run before
                // anything is shown to the operator.
                Globals.CloseWait();
                InfoMessage = null;

                // Short pause before communication is opened.
                System.Threading.Thread.Sleep(100);
                Globals.Logger.Debug("MA EV 1 Testplan Sequencer started");

                // If communication cannot be started, the running and stop flags are reset and the
                // method returns. The finally below still runs. ProcedureActive and
                // Maev1StopMeasureThread are left unchanged, because the second block and its
                // finally are never reached.
                if (!Maev1StartCommunication())
                {
                    Globals.Logger.Debug("MA EV 1: TestPlanSequencer: No USB-Connection again!!");
                    Globals.CloseWait();
                    InfoMessage = null;
                    Maev1TestPlanSeqRunning = false;
                    Maev1StopAllSequences = false;
                    return;
                }
                // The peak-value reset gets at most three attempts and stops at the first one that
                // returns true. Maev1Reset is cleared even if all three attempts fail, so the
                // reset is not retried on the next run.
                if (Maev1Reset == true)
                {
                    for (Int32 i = 0; i < 3; i++)
                    {
                        if (Maev1CommInterface.SetPeakWertReset() == true)
                            break;
                    }
                    Maev1Reset = false;
                }

                //ProcedureActive is false at the start of the test plan sequence (like is should be)
                //So wait at maximum 50 x 200ms for the start of the measurement

                iCounter = 0;
                // Waits up to 50 × 200 ms, about 10 s, for both conditions to hold. If the time
                // runs out, the loop simply ends and the method goes on to the branch below with
                // no error.
                while (iCounter < 50)
                {
                    // Both conditions must be true in the same pass. Maev1WaitForMeasureRunning
                    // alone is not enough while ProcedureActive is still false.
                    if (Maev1WaitForMeasureRunning == true && (Boolean)ProcedureActive == true)
                        break;
                    System.Threading.Thread.Sleep(200);
                    
                    // A stop request during the wait ends the run. The stop flag is cleared so
                    // that the guard at the top does not block the next start.
                    if (Maev1StopAllSequences == true)
                    {
                        InfoMessage = null;
                        Globals.CloseWait();
                        Maev1TestPlanSeqRunning = false;
                        Maev1StopAllSequences = false;
                        Globals.Logger.Debug("MA EV 1 Testplan Sequencer finished at preparing");
                        return;
                    }



                    iCounter += 1;
                }
                //MA EV 1 skip for PP-CS 
                //Sends only repeatly state C for testing the EVs
                if (current.Name.Equals("EV") == false)
                {
                    // For any current procedure whose Name is not exactly "EV", the only action is
                    // to drive control-pilot state C, and Items is not processed. MAEV1CpSeqAndIPE
                    // is chosen only when the recognition name is "Funkt" or "IPE" and
                    // EVMode2_3PH_Typ2 is set. In every other case MAEV1CpSequencer is used.
                    if ((current.RecognitionName.Equals("Funkt") || current.RecognitionName.Equals("IPE")) &&  EVMode2_3PH_Typ2)
                        MAEV1CpSeqAndIPE("C");
                    else
                        MAEV1CpSequencer("C", false);
                    // This return is inside the first try, so the item loop and its finally are
                    // skipped. ProcedureActive is not cleared on this path.
                    InfoMessage = null;
                    Globals.CloseWait();
                    Maev1TestPlanSeqRunning = false;
                    Maev1StopAllSequences = false;
                    Globals.Logger.Debug("MA EV 1 Testplan Sequencer finished");
                    return;
                }
            }
            catch (Exception ex)
            {
                // A failure in the start-up block is logged, the flags are reset and the method
                // returns. If this cleanup itself throws, the inner catch logs that exception and
                // execution falls through into the item loop below.
                try
                {
                    Globals.Logger.LogException(ex);
                    InfoMessage = null;
                    Globals.CloseWait();
                    Maev1TestPlanSeqRunning = false;
                    Maev1StopAllSequences = false;
                    Globals.Logger.Debug("MA EV 1 Testplan Sequencer finished with failure at the beginning");
                    return;
                }
                catch (Exception e)
                {
                    Globals.Logger.LogException(e);
                }
            }
            finally
            {
                // Runs on every exit from the first block, including the early returns. On those
                // paths InfoMessage is cleared and CloseWait is called a second time.
                InfoMessage = null;
                Globals.CloseWait();
            }

            try
            {
                // These locals are reused for every item and reset at the top of each pass. That
                // stops a step from acting on the words or reading left by the previous item.
                Single value = 0.0F;
                IProcedureValue meassurementValue = null, sucessValue = null;
                iCounter = 0;
                // A single Fehlertest instance is shared by all fault steps. Each fault case sets
                // its own flag, runs the sequence, clears the flag and sends the state again. Any
                // flag left true would be sent with every later StartErrorEV. The timeout fields
                // keep the last value assigned to them.
                MAEV1Communication.MAEV1communication.Fehlertest M_status = new MAEV1Communication.MAEV1communication.Fehlertest();

                // Items are processed in list order. "PP-PE Fahrzeug Min." reads the resistance
                // fetched by "Max.". "Spannung L2/L3" read the data fetched by "Spannung L1", and
                // "Strom L2/L3" read the data fetched by "Strom L1". The State C CP items read the
                // most recently stored CP data.
                foreach (var measureValue in Items)
                {
                    // This is a break, not a continue. The first null item or null Name ends the
                    // whole loop, the remaining items are skipped, and the finally below still
                    // runs.
                    if (measureValue == null ||
                         measureValue.Name == null) break;

                    // Checked once before each item. A long step is interrupted only where its own
                    // case checks again. This return passes through the final finally, which
                    // clears ProcedureActive and sets Maev1StopMeasureThread.
                    if (ProcedureActive == false || Maev1StopAllSequences)
                    {
                        Maev1TestPlanSeqRunning = false;
                        Maev1StopAllSequences = false;
                        return;
                    }
                    Globals.Logger.Debug("MA EV 1 Testplan Sequencer: " + measureValue.Name);
                    value = 0.0F;

                    meassurementValue = null;
                    sucessValue = null;

                    iCounter = 0;


                    // Names are matched exactly and case-sensitively. Most cases OR a bit into the
                    // "MeasValue" word only when their check holds, and OR the same bit into the
                    // paired result word in every case. This method never clears a bit. Example:
                    // the result word starts at 0, one step ORs in 0x2 giving 2, and a later step
                    // ORs in 0x1 giving 3. Single throws InvalidOperationException if an Ident is
                    // missing or appears twice. The outer catch then ends the run.
                    switch (measureValue.Name)
                    {
                        case "PP-PE Fahrzeug Max.":
                            iCounter = 0;
                            // Up to three start attempts, 1 s apart. A successful start waits 500
                            // ms before the result is read.
                            while (iCounter < 3)
                            {
                                if (Maev1CommInterface.StartPPEVMeas() == true)
                                {
                                    System.Threading.Thread.Sleep(500);
                                    break;
                                }

                                System.Threading.Thread.Sleep(1000);
                                iCounter += 1;
                            }

                            
                            // Called even if all three starts failed. The reading then comes from
                            // whatever the interface last stored.
                            Maev1CommInterface.GetPPEVMeas();
                            // The cable-type check receives the raw resistance before it is stored
                            // on the item.
                            EVProcedure.Instance.CheckPPCableTypeCar(Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTPPEVMwDat.mw_r_pp_ev);
                            measureValue.CurrentMeasurePV.Value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTPPEVMwDat.mw_r_pp_ev;
                            meassurementValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_MeasValue_PP"));
                            // No limit is applied here. Bit 0x2 is set in both the measurement
                            // word and the result word unconditionally.
                            meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000002;

                            sucessValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_ResultFlag_PP"));


                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000002);
                            break;

                        case "PP-PE Fahrzeug Min.":
                            // Takes no new measurement. It reuses mw_r_pp_ev from the last read,
                            // so it shows a fresh value only when "PP-PE Fahrzeug Max." ran before
                            // it.
                            measureValue.CurrentMeasurePV.Value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTPPEVMwDat.mw_r_pp_ev;

                            meassurementValue =
                                              MeasuredValuesEV.Single(
                                                  v => v.Ident.Equals("gw_EV_MeasValue_PP_Min"));
                            // Same bit 0x2 as the Max step, but written into the separate _Min
                            // words, so the two results do not overwrite each other.
                            meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000002;

                            sucessValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_ResultFlag_PP_Min"));


                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000002);
                            break;

                        case "PP-PE Ladestation Max.":
                            iCounter = 0;
                            // Same retry pattern as the vehicle side, using the charging-station
                            // measurement. After a successful start it waits only 200 ms.
                            while (iCounter < 3)
                            {
                                if (Maev1CommInterface.StartPPCSMeas() == true)
                                {
                                    System.Threading.Thread.Sleep(200);
                                    break;
                                }

                                System.Threading.Thread.Sleep(1000);
                                iCounter += 1;
                            }

                            // The result is fetched even after three failed starts. The
                            // charger-side cable check then receives the resistance before it is
                            // stored.
                            Maev1CommInterface.GetPPCSMeas();
                            EVProcedure.Instance.CheckPPCableTypeCharger(Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTPPCSMwDat.mw_r_pp_cs);
                            measureValue.CurrentMeasurePV.Value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTPPCSMwDat.mw_r_pp_cs;
                            meassurementValue =
                                                                   MeasuredValuesEV.Single(
                                                                       v => v.Ident.Equals("gw_EV_MeasValue_PP_AC"));
                            // The charging-station steps use bit 0x1 in their own _AC words, so
                            // they never collide with the vehicle-side bit 0x2.
                            meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000001;

                            sucessValue =
                                                    MeasuredValuesEV.Single(
                                                        v => v.Ident.Equals("gw_EV_ResultFlag_PP_AC"));


                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000001);
                            break;

                        case "PP-PE Ladestation Min.":
                            // Like the vehicle Min step, this reuses the last mw_r_pp_cs without
                            // measuring again.
                            measureValue.CurrentMeasurePV.Value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTPPCSMwDat.mw_r_pp_cs;
                            meassurementValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_MeasValue_PP_AC_Min"));
                            meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000001;

                            sucessValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_ResultFlag_PP_AC_Min"));


                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000001);
                            break;

                        //Unterprozedur CP
                        case "CP Verbindung":

                            // Bit 0x4 goes into the measurement word only when
                            // MAEV1CheckCPContinuity returns true. The result word gets 0x4 in
                            // every case.
                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_CP_Connection"));

                            ///Verbindung mit der PWM fuer Funktionstest soll gretestet werden
                            if (MAEV1CheckCPContinuity())
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000004;

                            sucessValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_ResultFlag_CP_Connection"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000004);
                            break;

                        //End Unterprozedur CP

                        //Unterprozedur Typ 1
                        case "Typ 1 Verriegelung":
                            //PP-PE Fahrzeug
                              

                            try
                            {
                                // Takes a first vehicle PP measurement with up to three attempts
                                // and a 200 ms settle time, before the operator prompt appears.
                                iCounter = 0;
                                while (iCounter < 3)
                                {
                                    if (Maev1CommInterface.StartPPEVMeas() == true)
                                    {
                                        System.Threading.Thread.Sleep(200);
                                        break;
                                    }


                                    System.Threading.Thread.Sleep(1000);
                                    iCounter += 1;
                                }

                                //Wartet auf das Ergebnis der zuletz gestarteten messung von PP-PE Fahrzeug Max
                                Maev1CommInterface.GetPPEVMeas();
                                value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTPPEVMwDat.mw_r_pp_ev;
                                // The translated prompt stays in InfoMessage until it is cleared
                                // after the loop, on a stop, or in the final finally.
                                InfoMessage = Globals.Translator._("Bitte Entriegelungstaste betätigen!");
                                iCounter = 0;

                                
                                // Polls up to 30 times, about 1 s apart, for the resistance to
                                // rise above 300. Example: the readings 150, 150, 450 end the loop
                                // on the third pass. If no reading ever exceeds 300, the loop ends
                                // after 30 passes without any error.
                                for (iCounter = 0; iCounter < 30; iCounter++)
                                {

                                    // A stop request during the prompt clears the message and
                                    // returns. The result bit for this step is not set on this
                                    // path.
                                    if (ProcedureActive == false || Maev1StopAllSequences)
                                    {
                                        Maev1TestPlanSeqRunning = false;
                                        Maev1StopAllSequences = false;
                                        InfoMessage = null; ;
                                        return;
                                    }

                                    // One start and one read per pass, with no retries. The return
                                    // values are ignored, so a failed call leaves the previous
                                    // reading in value.
                                    Maev1CommInterface.StartPPEVMeas();
                                    Maev1CommInterface.GetPPEVMeas();
                                    value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTPPEVMwDat.mw_r_pp_ev;
                                    measureValue.CurrentMeasurePV.Value = value;


                                    meassurementValue = MeasuredValuesEV.Single(v => v.Ident.Equals("gw_EV_MeasValue_PP_Typ_1_1"));

                                    // Bit 0x400 is set on every pass whatever the reading is, so
                                    // it does not show whether 300 was exceeded. RefreshData makes
                                    // each new reading visible while the operator acts.
                                    meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000400;
                                    measureValue.RefreshData();
                                    

                                   // Leaves the loop before the remote message and the sleep, so
                                   // no further prompt is sent once the threshold is reached.
                                   if (value > 300.0F)
                                       break;

                                   // In a remote session the prompt, prefixed with "Look at
                                   // screen:", is passed to Error.Send on every pass while the
                                   // loop waits.
                                   if (RemoteController.Instance.IsRemoteSuperUser() || RemoteController.Instance.IsRemote())
                                       if (InfoMessage != null)
                                           Error.Send("Look at screen:" + InfoMessage);
                                    System.Threading.Thread.Sleep(1000);
                                }

                                InfoMessage = null;
                                System.Threading.Thread.Sleep(500);

                                // The result bit is set only after the loop ends normally. It is
                                // not set on a stop or when an exception is thrown.
                                sucessValue = MeasuredValuesEV.Single(v => v.Ident.Equals("gw_EV_ResultFlag_PP_Typ_1_1"));

                                sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000400);

                            }

                            catch (Exception e)
                            {
                                // Exceptions in this case are logged and swallowed here, so the
                                // sequencer moves on to the next item instead of ending the run.
                                Globals.Logger.LogException(e);
                            }
                            break;
      
                        //End Unterprozedur Typ 1
                        //Unterprozedur 3-Phasen

                        case "Spannung L1":

                            iCounter = 0;

                            // Up to three attempts, 200 ms apart, to get three-phase data. A
                            // non-null return ends the retries. After three nulls the step reads
                            // whatever data is already stored.
                            while (iCounter < 3)
                            {
                                if (Maev1CommInterface.GetEv3PhData() != null)
                                    break;
                                
                                System.Threading.Thread.Sleep(200);
                                iCounter += 1;
                            }

                                                   
                            value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.EV3phMwDat.mw_u_ev_l1;
                            measureValue.CurrentMeasurePV.Value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.EV3phMwDat.mw_u_ev_l1;

                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_3_Phase_Connection"));
                            // Bit 0x800 is always set. Bit 0x20000 is added only when the voltage
                            // lies strictly between 195 and 265. Example: 230 gives 0x20800, while
                            // exactly 265 gives only 0x800, because both bounds are exclusive.
                            meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000800;
                            if (value < 265.0F && value > 195.0F)
                            {
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00020000;
                            }


                            sucessValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_ResultFlag_3_Phase_Connection"));

                            // The result word gets both bits whatever the voltage, which marks
                            // that the L1 step ran.
                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000800);
                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00020000);
                            break;

                        case "Spannung L2":
                            // Fetches no data. It reads L2 from the data fetched by the "Spannung
                            // L1" step.
                            measureValue.CurrentMeasurePV.Value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.EV3phMwDat.mw_u_ev_l2;
                            value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.EV3phMwDat.mw_u_ev_l2;
                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_3_Phase_Connection_2"));
                            meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00001000;
                            // Uses the same exclusive 195 to 265 window as L1. Bit 0x40000 marks a
                            // voltage inside the window, alongside 0x1000 for the step.
                            if (value < 265.0F && value > 195.0F)
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00040000;

                            sucessValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_ResultFlag_3_Phase_Connection_2"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00001000);
                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00040000);

                            break;

                        case "Spannung L3":
                            // L3 also relies on the data fetched by the L1 step.
                            measureValue.CurrentMeasurePV.Value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.EV3phMwDat.mw_u_ev_l3;
                            value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.EV3phMwDat.mw_u_ev_l3;
                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_3_Phase_Connection_3"));
                            meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00002000;
                            // The in-window bit for L3 is 0x80000. The step bit is 0x2000.
                            if (value < 265.0F && value > 195.0F)
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00080000;

                            sucessValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_ResultFlag_3_Phase_Connection_3"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00002000);
                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00080000);

                            break;


                        case "Strom L1":
                            // Mains data is fetched once here, and the return value is ignored.
                            // The L2 and L3 current steps read what this call stored.
                            Maev1CommInterface.GetMains3PhaseData();
                            measureValue.CurrentMeasurePV.Value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.MainsMwDat.mw_i_mains_l1;
                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_Stream_Value"));
                            // The current steps apply no limit. Bits 0x4000, 0x8000 and 0x10000
                            // are set unconditionally in both words.
                            meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00004000;

                            sucessValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_ResultFlag_Stream_Value"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00004000);

                            break;

                        case "Strom L2":
                            // Reads the L2 current without a new fetch.
                            measureValue.CurrentMeasurePV.Value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.MainsMwDat.mw_i_mains_l2;
                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_Stream_Value_2"));
                            meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00008000;

                            sucessValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_ResultFlag_Stream_Value_2"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00008000);
                            break;

                        case "Strom L3":
                            // Reads the L3 current without a new fetch, through value.
                            value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.MainsMwDat.mw_i_mains_l3;
                            measureValue.CurrentMeasurePV.Value = value;
                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_Stream_Value_3"));
                            meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00010000;

                            sucessValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_ResultFlag_Stream_Value_3"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00010000);
                            break;

                        //End Unterprozedur 3-Phasen

                        case "L1":
                        // These names do nothing inside the switch. They still get the RefreshData
                        // call and the 50 ms pause after it.
                        case "L2":
                        case "L3":
                        
                            break;

                        case "State A":
                            iCounter = 0;
                            // Requests control-pilot state A with up to three attempts, 1 s apart.
                            // After three failures it goes on to polling anyway.
                            while (iCounter < 3)
                            {
                                if (MAEV1CpSequencer("A", false) == true)
                                    break;

                                System.Threading.Thread.Sleep(1000);
                                iCounter += 1;
                            }

                            iCounter = 0;
                            // Up to 10 polls, each after a 1 s sleep. The step takes at least 1 s
                            // even if state A is already present, and about 10 s at most. Each
                            // poll fetches fresh CP data for MAEV1CheckModeA.
                            while (iCounter < 10)
                            {
                                System.Threading.Thread.Sleep(1000);
                                // The lookup is repeated on each poll and returns the same entry
                                // every time.
                                meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_StateA"));

                                if (MAEV1CheckModeA(Maev1CommInterface.GetDUTCPData()) == true)
                                {
                                 
                                    // Bit 0x8 is set on the first poll that confirms state A, and
                                    // the loop stops there.
                                    meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000008;
                                    break;
                                }
                                iCounter += 1;
                            }

                            sucessValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_ResultFlag_StateA"));

                            // The result bit is set whether or not state A was confirmed.
                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000008);
                            break;

                        case "State B":

                            iCounter = 0;
                            // State B uses the same three request attempts, 1 s apart.
                            while (iCounter < 3)
                            {
                                if (MAEV1CpSequencer("B", false) == true)
                                    break;

                                System.Threading.Thread.Sleep(1000);
                                iCounter += 1;
                            }

                            iCounter = 0;
                            while (iCounter < 10)
                            {
                                System.Threading.Thread.Sleep(1000);
                                meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_StateB"));

                                // Each poll checks fresh CP data. A match sets 0x10 and ends
                                // polling.
                                if (MAEV1CheckModeB(Maev1CommInterface.GetDUTCPData()) == true)
                                {
                                    meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000010;
                                    break;
                                }
                                iCounter += 1;
                            }

                            sucessValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_ResultFlag_StateB"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000010);
                            break;

                        case "State C":
                            iCounter = 0;
                            // State C is requested with the same three-attempt pattern.
                            while (iCounter < 3)
                            {
                                if (MAEV1CpSequencer("C", false) == true)
                                    break;

                                System.Threading.Thread.Sleep(1000);
                                iCounter += 1;
                            }

                            iCounter = 0;
                            // Unlike states A, B and D, this loop has no break. It always runs all
                            // 10 polls, about 10 s. One passing poll is enough, because OR keeps
                            // the 0x20 bit once it is set.
                            while (iCounter < 10)
                            {
                                System.Threading.Thread.Sleep(1000);

                                meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_StateC"));

                                if (MAEV1CheckModeC(Maev1CommInterface.GetDUTCPData()) == true)
                                {
                                    meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000020;
                                }
                                else
                                {
                                    // When the fresh check fails, the failure is logged and state
                                    // C is checked again against the stored DUTCPMwDat instead of
                                    // the value returned by GetDUTCPData.
                                    Globals.Logger.Debug("State C: Something went wrong, check again....");
                                    if (MAEV1CheckModeC(Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat))
                                    {
                                        meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000020;
                                    }
                                }

                                iCounter += 1;
                            }

                            sucessValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_ResultFlag_StateC"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000020);
                            break;

                        case "State D":
                            // Same request retries as the other states, written as a for loop. On
                            // success it waits 200 ms, and after three failures it goes on to
                            // polling.
                            for (iCounter = 0; iCounter < 3; iCounter++)
                            {
                                if (MAEV1CpSequencer("D", false) == true)
                                {
                                    System.Threading.Thread.Sleep(200);
                                    break;
                                }


                                System.Threading.Thread.Sleep(1000);
                            }


                            iCounter = 0;
                            while (iCounter < 10)
                            {
                                System.Threading.Thread.Sleep(1000);
                                meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_StateD"));

                                // Bit 0x80 marks a confirmed state D. Bit 0x40 is used by the
                                // charge-current step in a different word.
                                if (MAEV1CheckModeD(Maev1CommInterface.GetDUTCPData()) == true)
                                {
                                    meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000080;
                                    break;
                                }
                                iCounter += 1;
                            }

                            sucessValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_ResultFlag_StateD"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000080);
                            break;

                        case "State C: CP Frequenz":
                            // Fetches nothing. It reads the frequency from the CP data the
                            // interface last stored, for example from the preceding State C polls.
                            value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_pwm_freq;
                            measureValue.CurrentMeasurePV.Value = value;
                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_StateC_Frequency"));
                            // Bit 0x100000 depends on MAEV1CheckModeC passing on the same stored
                            // data the frequency came from.
                            if (MAEV1CheckModeC(Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat) == true)
                                          meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00100000;
 
                            sucessValue =
                                                    MeasuredValuesEV.Single(
                                                        v => v.Ident.Equals("gw_EV_ResultFlag_StateC_Frequency"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00100000);
                            break;
                        
                        case "State C: CP PWM":
                            // Duty cycle, positive voltage and negative voltage are only shown on
                            // the item. These three steps set no flags in MeasuredValuesEV.
                            value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_pwm_duty_cycle;
                            measureValue.CurrentMeasurePV.Value = value;
                            break;


                        case "State C: CP pos. Spg.":
                            value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_pwm_positive;
                            measureValue.CurrentMeasurePV.Value = value;
                                
                            break;

                        case "State C: CP neg. Spg.":
                            value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_pwm_negative;
                            measureValue.CurrentMeasurePV.Value = value;
                                
                            break;

                        case "CP max. Ladestrom":
                            // Reads the stored charger current and compares it with
                            // gw_EV_Imax_AC_limit.
                            value = Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_charger_current;
                            measureValue.CurrentMeasurePV.Value = value;

                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_Meas_Value_Max_Charge_Current"));


                            // Bit 0x40 is set when the current does not exceed the limit. Example:
                            // with a limit of 16, a reading of 13 sets the bit and a reading of 20
                            // does not.
                            if (value <= EVProcedure.Instance.gw_EV_Imax_AC_limit &&
                                value <= EVProcedure.Instance.gw_EV_Imax_AC_limit)
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000040;


                            sucessValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_Result_Max_Charge_Current"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000040);
                                
                            break;

                        case "Fehler CP Short":

                            // Fault pattern: set one flag on M_status, then let
                            // MAEV1FehlerSequence apply the fault and measure. A measure_status of
                            // 2 afterwards sets that fault's bit, here 0x1.
                            M_status.E_discon = true;
                            MAEV1FehlerSequence(M_status, measureValue);


                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_Error_Charge_Current"));

                            if (Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTErrorEVMwDat.measure_status == 2)
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000001;


                            sucessValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_Result_Error_Charge_Current"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000001);
                            // Clears the flag and sends the state again so the fault is removed
                            // from the adapter. The return value of StartErrorEV is ignored.
                            M_status.E_discon = false;
                            Maev1CommInterface.StartErrorEV(M_status);


                            break;

                        case "Fehler PE Open":

                            // Same pattern with PE_Open_discon. A measure_status of 2 sets bit
                            // 0x2.
                            M_status.PE_Open_discon = true;
                            MAEV1FehlerSequence(M_status, measureValue);

                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_Error_Disable_Current"));
                            if (Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTErrorEVMwDat.measure_status == 2)
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000002;


                            sucessValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_Result_Error_Disable_Current"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000002);
                            M_status.PE_Open_discon = false;
                            Maev1CommInterface.StartErrorEV(M_status);


                            break;

                        case "Fehler Diode Short":

                            // Same pattern with Di_Short_discon. A measure_status of 2 sets bit
                            // 0x4.
                            M_status.Di_Short_discon = true;
                            MAEV1FehlerSequence(M_status, measureValue);

                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_Error_Diode_Current"));

                            if (Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTErrorEVMwDat.measure_status == 2)
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000004;


                            sucessValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_Result_Error_Diode_Current"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000004);
                            M_status.Di_Short_discon = false;
                            Maev1CommInterface.StartErrorEV(M_status);

                            break;

                        case "CP Short Abschaltzeit":

                            M_status.E_time = true;
                            // The disconnect timeout comes from gw_EV_ErrorModeEDisconTime.
                            // Convert.ToUInt16 rounds to the nearest whole number, with ties going
                            // to the even one, so 100.5 becomes 100 and 101.5 becomes 102. A value
                            // outside 0 to 65535 throws OverflowException, which ends the run in
                            // the outer catch.
                            M_status.timeout_Mode_E = System.Convert.ToUInt16(
                                GetMeasureValueEv<Single>("gw_EV_ErrorModeEDisconTime").Value);
                            MAEV1FehlerSequence(M_status, measureValue);

                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_Error_Charge_Current_Time"));

                            if (Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTErrorEVMwDat.measure_status == 2)
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000008;


                            sucessValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_Result_Error_Charge_Current_Time"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000008);
                            // Only the boolean is cleared. timeout_Mode_E keeps the converted
                            // value for any later StartErrorEV.
                            M_status.E_time = false;
                            Maev1CommInterface.StartErrorEV(M_status);

                            break;

                        case "PE Open Abschaltzeit":

                            M_status.PE_Open_time = true;
                            // Same timed pattern, with the timeout taken from
                            // gw_EV_ErrorPeOpenDisconTime and bit 0x10 on success.
                            M_status.timeout_PE_Open = System.Convert.ToUInt16(
                                GetMeasureValueEv<Single>("gw_EV_ErrorPeOpenDisconTime").Value);
                            MAEV1FehlerSequence(M_status, measureValue);

                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_Error_Disable_Current_Time"));

                            if (Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTErrorEVMwDat.measure_status == 2)
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000010;


                            sucessValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_Result_Error_Disable_Current_Time"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000010);

                            M_status.PE_Open_time = false;
                            Maev1CommInterface.StartErrorEV(M_status);
                            break;

                        case "Diode Short Abschaltzeit":

                            M_status.Di_Short_time = true;
                            // Same timed pattern, with the timeout taken from
                            // gw_EV_ErrorDiShDisconTime and bit 0x20 on success.
                            M_status.timeout_diode_Short = System.Convert.ToUInt16(
                                GetMeasureValueEv<Single>("gw_EV_ErrorDiShDisconTime").Value);
                            MAEV1FehlerSequence(M_status, measureValue);

                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_MeasValue_Error_Diode_Current_Time"));

                            if (Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTErrorEVMwDat.measure_status == 2)
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000020;


                            sucessValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_Result_Error_Diode_Current_Time"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000020);
                            M_status.Di_Short_time = false;
                            Maev1CommInterface.StartErrorEV(M_status);
                            break;

                        case "L1 getrennt":

                            // The mains disconnect steps share one pattern and use bits 0x40,
                            // 0x80, 0x100, 0x200 and 0x400 for L1, L2, L3, N and PE, each pair in
                            // its own words.
                            M_status.L1_open = true;
                            MAEV1FehlerSequence(M_status, measureValue);

                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_Error_Disconnect_Mains_Voltage_L1"));

                            if (Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTErrorEVMwDat.measure_status == 2)
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000040;


                            sucessValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_Error_Disconnect_Mains_Voltage_Result_L1"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000040);

                            M_status.L1_open = false;
                            Maev1CommInterface.StartErrorEV(M_status);
                            break;

                        case "L2 getrennt":

                            M_status.L2_open = true;
                            MAEV1FehlerSequence(M_status, measureValue);

                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_Error_Disconnect_Mains_Voltage_L2"));

                            if (Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTErrorEVMwDat.measure_status == 2)
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000080;


                            sucessValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_Error_Disconnect_Mains_Voltage_Result_L2"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000080);

                            M_status.L2_open = false;
                            Maev1CommInterface.StartErrorEV(M_status);
                            break;

                        case "L3 getrennt":

                            M_status.L3_open = true;
                            MAEV1FehlerSequence(M_status, measureValue);

                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_Error_Disconnect_Mains_Voltage_L3"));

                            if (Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTErrorEVMwDat.measure_status == 2)
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000100;


                            sucessValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_Error_Disconnect_Mains_Voltage_Result_L3"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000100);

                            M_status.L3_open = false;
                            Maev1CommInterface.StartErrorEV(M_status);
                            break;

                        case "N getrennt":

                            M_status.N_open = true;
                            MAEV1FehlerSequence(M_status, measureValue);

                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_Error_Disconnect_Mains_Voltage_N"));

                            if (Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTErrorEVMwDat.measure_status == 2)
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000200;


                            sucessValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_Error_Disconnect_Mains_Voltage_Result_N"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000200);

                            M_status.N_open = false;
                            Maev1CommInterface.StartErrorEV(M_status);
                            break;

                        case "PE getrennt":

                            M_status.PE_open = true;
                            // The PE disconnect runs with a 5000 ms timeout. Afterwards the
                            // timeout is set to a fixed 1000, not restored to whatever it was
                            // before.
                            M_status.timeout_in_ms = 5000;
                            MAEV1FehlerSequence(M_status, measureValue);

                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_Error_Disconnect_Mains_Voltage_PE"));

                            if (Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTErrorEVMwDat.measure_status == 2)
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000400;


                            sucessValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_Error_Disconnect_Mains_Voltage_Result_PE"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000400);

                            M_status.PE_open = false;
                             M_status.timeout_in_ms = 1000;
                            Maev1CommInterface.StartErrorEV(M_status);
                            break;
                            
                        case "Schuko L getrennt":

                            // For the Schuko steps, the boolean returned by
                            // MAEV1_ST_HW_FehlerSequence decides the measurement bit, not
                            // measure_status. The lookup happens before the sequence runs.
                            M_status.Schuko_L_open = true;
                            meassurementValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_Error_Disconnect_Mains_Voltage_Schuko_L"));
                             if (MAEV1_ST_HW_FehlerSequence(M_status, measureValue) == true)
                                 meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00000800;

                             sucessValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_Error_Disconnect_Mains_Voltage_Result_Schuko_L"));

                             sucessValue.Val = ((UInt32)sucessValue.Val | 0x00000800);

                            M_status.Schuko_L_open = false;
                             Maev1CommInterface.StartErrorEV(M_status);
                            break;

                         case "Schuko N getrennt":

                            M_status.Schuko_N_open = true;
                            meassurementValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_Error_Disconnect_Mains_Voltage_Schuko_N"));
                             // Schuko N follows the same pattern, with bit 0x1000.
                             if (MAEV1_ST_HW_FehlerSequence(M_status, measureValue) == true)
                                 meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00001000;

                             sucessValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_Error_Disconnect_Mains_Voltage_Result_Schuko_N"));

                             sucessValue.Val = ((UInt32)sucessValue.Val | 0x00001000);

                            M_status.Schuko_N_open = false;
                             Maev1CommInterface.StartErrorEV(M_status);
                            break;

                        case "Spg. auf PE":
                             //Nur im mode C messbar
                            
                             M_status.L_PE_1MOhm = true;
                             // Becomes true as soon as any of the stages below sees an accepted
                             // control-pilot reaction.
                             Boolean check_one_m_ohm = false;
                             // The timeout is saved and set to 0 while the fault is applied. It is
                             // restored on both stop returns and at the normal end of the case.
                             UInt16 timeout = M_status.timeout_in_ms;
                             M_status.timeout_in_ms = 0;
                             // Drives control-pilot state A before the fault is applied. The
                             // return value is ignored.
                             MAEV1CpSeqSendRepeater("A");

                            ///////////////////////////////////
                            /// Test 3.11-Spg an PE  
                            ///////////////////////////////////
                            /// Stelle DUT in Nummer 16 on 

                            iCounter = 0;
                            // Applies the fault with up to three attempts, 1 s apart, then waits a
                            // fixed 5 s before checking the stop flags.
                            while (iCounter < 3)
                            {
                                if (Maev1CommInterface.StartErrorEV(M_status) == true)
                                    break;

                                System.Threading.Thread.Sleep(1000);
                                iCounter += 1;
                            }
                            System.Threading.Thread.Sleep(5000);

                            // On a stop, the timeout is restored and L_PE_1MOhm is cleared and
                            // sent before returning, so the adapter removes the fault.
                            if (ProcedureActive == false || Maev1StopAllSequences)
                            {
                                M_status.timeout_in_ms = timeout;
                                M_status.L_PE_1MOhm = false;
                                Maev1CommInterface.StartErrorEV(M_status);
                                Maev1TestPlanSeqRunning = false;
                                Maev1StopAllSequences = false;
                                return;
                            }

                            // First stage: up to five polls, 1 s apart, for the charge state to
                            // read "E". The comparison uses the string form of mw_chrg_state.
                            for (iCounter = 0; iCounter < 5; iCounter++)
                            {
                                if (Maev1CommInterface.GetDUTCPData() != null)
                                {
                                    if (Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_chrg_state.ToString().Equals("E") == true)
                                    {
                                        check_one_m_ohm = true;
                                        break;
                                    }
                                }
                                System.Threading.Thread.Sleep(1000);
                            }


                            if (check_one_m_ohm == false)
                            {
                                // Second stage, reached only if state E was not seen: request
                                // state B. If that send succeeds, read up to three times back to
                                // back with no sleep. B with a frequency of 0, or E, is accepted.
                                if (MAEV1CpSeqSendRepeater("B") == true)
                                {
                                    for (iCounter = 0; iCounter < 3; iCounter++)
                                    {
                                        if (Maev1CommInterface.GetDUTCPData() != null)
                                        {
                                            if ((Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_chrg_state.ToString().Equals("B") == true &&
                                                Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_pwm_freq == 0.0F)
                                                || Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_chrg_state.ToString().Equals("E") == true)
                                            {
                                                check_one_m_ohm = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (check_one_m_ohm == false)
                            {
                                // Third stage: request state C. B or C with a frequency of 0, or
                                // E, is accepted. So is B or C with all three EV phase voltages
                                // below 25. Example: 10, 12 and 30 is rejected, because L3 is not
                                // below 25.
                                if (MAEV1CpSeqSendRepeater("C") == true)
                                {
                                    for (iCounter = 0; iCounter < 3; iCounter++)
                                    {
                                        if (Maev1CommInterface.GetDUTCPData() != null)
                                        {
                                            if ((Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_chrg_state.ToString().Equals("B") == true &&
                                                 Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_pwm_freq == 0.0F)
                                                 || Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_chrg_state.ToString().Equals("E") == true ||
                                                 (Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_chrg_state.ToString().Equals("C") == true &&
                                                 Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_pwm_freq == 0.0F))
                                            {
                                                check_one_m_ohm = true;
                                                break;
                                            }
                                        }

                                        // This runs even when the CP read in the same pass
                                        // returned null. The charge state tested here is then the
                                        // last stored one.
                                        if (Maev1CommInterface.GetEv3PhData() != null)
                                        {
                                            if ((Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_chrg_state.ToString().Equals("B") == true
                                                || Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_chrg_state.ToString().Equals("C") == true) &&
                                                (Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.EV3phMwDat.mw_u_ev_l1 < 25.0F &&
                                                Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.EV3phMwDat.mw_u_ev_l2 < 25.0F &&
                                                Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.EV3phMwDat.mw_u_ev_l3 < 25.0F))
                                            {
                                                check_one_m_ohm = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            // A second stop check after the state changes, with the same restore
                            // and resend as the first.
                            if (ProcedureActive == false || Maev1StopAllSequences)
                            {
                                M_status.timeout_in_ms = timeout;
                                M_status.L_PE_1MOhm = false;
                                Maev1CommInterface.StartErrorEV(M_status);
                                Maev1TestPlanSeqRunning = false;
                                Maev1StopAllSequences = false;
                                return;
                            }

                            if (check_one_m_ohm == false)
                            {
                                // Last stage: up to three more reads without requesting a new
                                // state. Since && binds tighter than ||, the test is ((B or C)
                                // with a frequency of 0) or E.
                                for (iCounter = 0; iCounter < 3; iCounter++)
                                {
                                    if (Maev1CommInterface.GetDUTCPData() != null)
                                    {
                                        if ((Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_chrg_state.ToString().Equals("B") == true ||
                                             Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_chrg_state.ToString().Equals("C") == true) &&
                                             Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_pwm_freq == 0.0F
                                             || Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTCPMwDat.mw_chrg_state.ToString().Equals("E") == true)
                                        {
                                            check_one_m_ohm = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_Error_Disconnect_Fault"));
 

                            // Bit 0x2000 is set only if one of the stages accepted a reaction.
                            if (check_one_m_ohm == true)
                            {
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00002000;
                            }

                            sucessValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_Error_Disconnect_Result_Fault"));

                            // The result bit is always set. Then the saved timeout is restored and
                            // the fault flag is cleared and sent, so the adapter drops the fault.
                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00002000);
                             M_status.timeout_in_ms = timeout;
                             M_status.L_PE_1MOhm = false;
                             Maev1CommInterface.StartErrorEV(M_status);
                            break;

                         case "Spg. auf PE im Betrieb":
                             // The operating variant uses the standard fault sequence with a 5000
                             // ms timeout. A measure_status of 2 sets bit 0x4000.
                             M_status.L_PE_1MOhm = true;
                             M_status.timeout_in_ms = 5000;
                             MAEV1FehlerSequence(M_status, measureValue);

                             meassurementValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_Error_Disconnect_Voltage_PE_Operating"));

                             if (Maev1CommInterface.MAEV1.MAEV1AllData.MaEvMwData.DUTErrorEVMwDat.measure_status == 2)
                                meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00004000;


                            sucessValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_Error_Disconnect_Voltage_Result_PE_Operating"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00004000);

                            M_status.L_PE_1MOhm = false;
                             // As in the PE disconnect step, the timeout is set to a fixed 1000
                             // afterwards.
                             M_status.timeout_in_ms = 1000;
                            Maev1CommInterface.StartErrorEV(M_status);
                            break;

                        case "Test vollständig":
                            meassurementValue =
                                               MeasuredValuesEV.Single(
                                                   v => v.Ident.Equals("gw_EV_Meas_Value_Complete_Measure"));
                            // Bit 0x200000 marks the plan as complete in both words.
                            meassurementValue.Val = ((UInt32)meassurementValue.Val) | 0x00200000;


                            sucessValue =
                                                MeasuredValuesEV.Single(
                                                    v => v.Ident.Equals("gw_EV_Measure_Complete"));

                            sucessValue.Val = ((UInt32)sucessValue.Val | 0x00200000);
                            // This is the only place in this method where Maev1TestPlanSeqDone is
                            // set. Runs that stop early or fail leave it unchanged.
                            Maev1TestPlanSeqDone = true;
                            Globals.Logger.Debug("MA EV 1 Testplan Sequencer: Test step complete");
                            break;

                        // Names that match no case are ignored. They still get the refresh and
                        // pause below.
                        default:

                            break;
                    }
                    
                    // Every item, matched or not, pushes its current value with RefreshData and is
                    // followed by a 50 ms pause before the next item.
                    measureValue.RefreshData();
                    System.Threading.Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {


                // Any exception that escapes a case ends the remaining items. Examples are a
                // failed Single lookup and a conversion overflow. The exception is only logged.
                Globals.Logger.Debug("MA EV Testplan Sequncer had a failure...");

                Globals.Logger.LogException(ex);
            }
            finally
            {
                // Runs after a normal end, after stop returns inside the loop and after
                // exceptions. Only the early exits of the first block bypass it.
                try
                {
                    InfoMessage = null;
                    Globals.Logger.Debug("MA EV 1 Testplan Sequencer: Finished now...");

                    // Clears ProcedureActive and both sequencer flags, so a new run can start, and
                    // sets Maev1StopMeasureThread.
                    ProcedureActive = false;
                    Maev1TestPlanSeqRunning = false;
                    Maev1StopAllSequences = false;
                    Maev1StopMeasureThread = true;

                    Globals.Logger.Debug("MA EV 1 Testplan Sequencer: Finished now... Complete");
                }
                catch (Exception ex_e)
                {
                    // A failure during this final reset is only logged, so the method never throws
                    // to its caller from here.
                    Globals.Logger.LogException(ex_e);
                }
            }
        }
    }
}

using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using RENRIDOR.Core.Exceptions;
using RENRIDOR.Core.Model;

namespace RENRIDOR.Core.Application.Procedure
{
    /// <summary>
    /// Base class for procedures.
    /// </summary>
    /// <remarks>
    /// Every element of a procedure must be inherited from this base class. This ensures that each
    /// element of the procedure is treated the same general way.
    /// </remarks>
    /// <seealso cref="IProcedureValue" />
    /// <seealso cref="IProcedure" />
    public abstract partial class Procedure : IProcedureValue, IProcedure
    {
        #region Private

        /// <summary>
        /// Raises the <see cref="E:ValuesReceived" /> event.
        /// </summary>
        /// <param name="e">The <see cref="ProcedureReceiver.ValuesReceivedEventArgs" /> instance containing the event data.</param>
        private void RaiseValuesReceivedEvent(ProcedureReceiver.ValuesReceivedEventArgs e)
        {
            try
            {
                // Nothing happens unless a procedure is active and this instance has items;
                // otherwise Executed stays unchanged and no event is raised.
                if (ProcedureActive && Items != null)
                {
                    // Values are refreshed only while this instance is the current, valid, started
                    // procedure, and never for the step named "RPE".
                    if ((current != null && current.isValid == true) && (current == this) &&
                        (current.Name != "RPE") &&
                        (current.State != null && current.State.CurrentState == ProcedureState.State.STARTED))
                    {
                        // The foreach casts every item to MeasuredValue. An item of another type
                        // throws, which skips the event below and is only logged.
                        foreach (MeasuredValue c in Items)
                        {
                            c.RefreshData();

                            if (Telveren.Globals.DisplayMeasureValues)
                            {
                                Telveren.Globals.Logger.Debug(c.Name + @" " + c.CurrentMeasureStr);
                            }
                        }
                    }

                    // This runs even when the refresh above was skipped, so subscribers are
                    // notified for non-current or non-started procedures too.
                    Executed = true;
                    OnMeasureValuesReceive(e);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so that a failing refresh or handler never
                // reaches the receiver that raised the data.
                Telveren.Globals.Logger.LogException(ex);
            }
        }
        #endregion

        #region IProcedureValue implementation


        #region Static

        /// <summary>
        /// Gets the value with the specified ident.
        /// </summary>
        /// <remarks>
        /// Searches all values of the current procedure.
        /// </remarks>
        /// <param name="ident">The ident of the value to search.</param>
        /// <returns>
        /// If a value with the given ident is available, the <see cref="ProcedureValue" /> instance representing the value is returned.
        /// If no value is available, <c>null</c> will be returned.
        /// </returns>
        /// <exception cref="Exceptions.ProcedureException"></exception>
        public static RENRIDOR.Core.Model.ProcedureValue GetValue(string ident)
        {
            // Every failure is logged and turned into a null return. This covers no running
            // procedure, no match or more than one match (Single throws), and a match that is not
            // a ProcedureValue. The ProcedureException is therefore never seen by callers.
            try
            {
                if (current == null)
                {
                    throw new ProcedureException("There is no procedure running at the moment.");
                }

                return current.Values.Single<IProcedureValue>(s => s.Ident == ident) as RENRIDOR.Core.Model.ProcedureValue;
            }
            catch (Exception ex)
            {
                Telveren.Globals.Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Gets the measured value with the specified ident.
        /// </summary>
        /// <remarks>
        /// Searches all values of the current procedure.
        /// </remarks>
        /// <param name="ident">The ident of the value to search.</param>
        /// <returns>
        /// If a measured value with the given ident is available, the <see cref="MeasuredValue" /> instance representing the value is returned.
        /// If no value is available, <c>null</c> will be returned.
        /// </returns>
        /// <exception cref="Exceptions.ProcedureException"></exception>
        public static MeasuredValue GetMeasuredValue(string ident)
        {
            // Searches Items rather than Values. As in GetValue, every failure (including
            // duplicate idents) is logged and ends in null.
            try
            {
                if (current == null)
                {
                    throw new ProcedureException("There is no procedure running at the moment.");
                }

                return current.Items.Single(s => s.Name == ident);
            }
            catch (Exception ex)
            {
                Telveren.Globals.Logger.LogException(ex);
            }

            return null;
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the polarity should be regsitered.
        /// </summary>
        /// <remarks>
        /// This setting is just of information value for the calculation of the correct polarity
        /// afterwards.</remarks>
        /// <value>
        ///   <c>true</c> if polarity should be regsitered, otherwise <c>false</c>.
        /// </value>
        public static bool MeasurePolarity { get; set; }
        /// <summary>
        /// Gets a value indicating whether a procedure is active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if a procedure active, otherwise <c>false</c>.
        /// </value>
        [JsonIgnore]
        public static bool ProcedureActive { get; private set; }

        #endregion

        #region Static

        /// <summary>
        /// Sets measurement polarity sender.
        /// </summary>
        /// <param name="value">The polarity to set; if <c>null</c>, the current polarity is toggled.</param>
        public static void SetMeasurePolarityOnSender(bool? value)
        {
            try
            {
                var t = Thread.CurrentThread;
                Telveren.Globals.Logger.Debug(
                    string.Format("{0} Procedure4 thread information ", t.Name)
                    + string.Format("   Background: {0} ", t.IsBackground)
                    + string.Format("   Thread ID: {0} ", t.ManagedThreadId)
                 );

                //set flank
                MeasurePolarity = value.HasValue ? value.Value : !MeasurePolarity;

                // The flag above is changed before sending and stays changed even if every send
                // fails.
                int i = 0;
                //retry up to 10 times if failed
                while (!ControlSender.SyncSend(1000, true))
                {
                    // The event is never set, so WaitOne simply pauses 100 ms between attempts.
                    ManualResetEvent wait = new ManualResetEvent(false);
                    wait.WaitOne(100);
                    // From the fourth failed send on, this error is logged on every further
                    // failure.
                    if (i > 2)
                        Telveren.Globals.Logger.Error("Could not set Polarity");

                    // The break comes when i reaches 11, after twelve failed sends, or about 1.2 s
                    // of waits plus send timeouts. The method then returns without signalling the
                    // failure to the caller.
                    if (i > 10)
                    {
                        Telveren.Globals.Logger.Error("Could not set Polarity and more than 10 retries..");
                        break;
                    }
                    i++;
                }
            }
            catch (Exception ex)
            {
                Telveren.Globals.Logger.LogException(ex);
            }
        }
        #endregion
    }
}

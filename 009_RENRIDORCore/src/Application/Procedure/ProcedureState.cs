/*
 * Holds a procedure's run state (started, paused or stopped) behind a lock and raises Started,
 * Paused or Stopped when a set changes it. Setting CurrentState to the value it already has only
 * writes a debug log line. A real change stores the value, then calls the matching event's
 * handlers after the state lock is released. Handler exceptions are logged and do not leave the
 * setter. Event subscription and event raising lock on static objects, which every instance
 * shares.
 */
namespace RENRIDOR.Core.Application.Procedure
{
    using System;
    using System.Threading;
    using Telveren;

    public class ProcedureState
    {
        #region [ enum state ]
        public enum State
        {
            STARTED,
            PAUSED,
            STOPPED
        };
        #endregion [ enum state ]

        #region [ private fields ]
        private State _currentState = State.STOPPED;

        /// <summary>
        /// Public, so outside code can also lock it. It guards only _currentState, not the event
        /// delegates.
        /// </summary>
        public readonly object syncState = new object();
        #endregion [ private fields ]

        public ProcedureState()
        {
            // The field already holds STOPPED, so this set finds no difference: it logs a debug
            // line and raises no Stopped event.
            CurrentState = State.STOPPED;
        }

        /// <summary>
        /// Gets or sets the state of the procedure.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public State CurrentState
        {
            get
            {
                lock (syncState)
                {
                    return _currentState;
                }
            }
            set
            {
                bool isDifferent;
                // Comparing and writing use two separate lock sections, so the log call below runs
                // without holding syncState.
                lock (syncState)
                {
                    isDifferent = _currentState != value;
                }

                // Logged on every set, including sets that leave the state unchanged.
                Globals.Logger.Debug("State.CurrentState Set: " + value.ToString() + " Thread Name " + Thread.CurrentThread.Name);
                if (isDifferent)
                {
                    // The events below are raised after this lock is released, so syncState is not
                    // held while subscriber code runs.
                    lock (syncState)
                    { 
                      _currentState = value;
                    }
                    if (value == State.STARTED)
                    {
                        lock (startedSyncObject2)
                        {
                            try
                            {
                                // The delegate is copied so the null check and the call use the
                                // same snapshot. A handler added or removed during the call does
                                // not change this raise.
                                EventHandler<EventArgs> temp = started;
                                if (temp != null)
                                {
                                    temp(this, EventArgs.Empty);
                                }
                            }
                            catch (Exception ex)
                            {
                                // The exception is only logged. Any handlers after the throwing
                                // one in the same multicast list are not called for this change.
                                Globals.Logger.LogException(ex);
                            }
                        }                        
                    }
                    if (value == State.PAUSED)
                    {
                        lock (pausedSyncObject2)
                        {
                        try
                        {
                            EventHandler<EventArgs> temp = paused;
                            if (temp != null)
                            {
                                temp(this, EventArgs.Empty);
                            }
                        }
                        catch (Exception ex)
                        {
                            Globals.Logger.LogException(ex);
                        }
                        }
                    }
                    if (value == State.STOPPED)
                    {
                        lock (stoppedSyncObject2)
                        {
                        try
                        {
                            EventHandler<EventArgs> temp = stopped;
                            if (temp != null)
                            {
                                temp(this, EventArgs.Empty);
                            }
                        }
                        catch (Exception ex)
                        {
                            Globals.Logger.LogException(ex);
                        }
                        }
                    }
                }
            }
        }

        #region [ events ]
        private EventHandler<EventArgs> started;
        /// <summary>
        /// These static objects serialize raising of each event across all ProcedureState
        /// instances. Two instances entering STARTED at once call their Started handlers one after
        /// the other.
        /// </summary>
        private static readonly object startedSyncObject2 = new object();
        private static readonly object pausedSyncObject2 = new object();
        private static readonly object stoppedSyncObject2 = new object();
        public event EventHandler<EventArgs> Started
        {
            add
            {
                // Subscription locks a different static object than the raise does, so adding or
                // removing a handler does not wait for a raise in progress.
                lock(startedSyncObject)
                {
                    started += value;
                }
            }
            remove
            {
                lock(startedSyncObject)
                {
                    started -= value;
                }
            }
        }
        private EventHandler<EventArgs> paused;
        private static readonly object startedSyncObject = new object();
        private static readonly object pausedSyncObject = new object();
        private static readonly object stoppedSyncObject = new object();
        public event EventHandler<EventArgs> Paused
        {
            add
            {
                lock (pausedSyncObject)
                {
                    paused += value;
                }
            }
            remove
            {
                lock (pausedSyncObject)
                {
                    paused -= value;
                }
            }
        }
       private EventHandler<EventArgs> stopped;
        public event EventHandler<EventArgs> Stopped
        {
            add
            {
                lock (stoppedSyncObject)
                {
                    stopped += value;
                }
            }
            remove
            {
                lock (stoppedSyncObject)
                {
                    stopped -= value;
                }
            }
        }
        #endregion [ events ]
    }
}

/*
 * Runs queued actions one at a time on a single background worker thread. Callers enqueue with
 * Add, which also restarts the worker if it has stopped. Schedule dequeues under syncThread, runs
 * each job outside the lock through Work, and sleeps 50 ms per pass. The Run setter starts or
 * stops the worker; stopping joins it for up to 10 s and then drops any jobs still queued. The
 * queue, the thread reference and shouldRun are shared between callers and the worker, and they
 * change only under syncThread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Telveren;
using RENRIDOR.Core.Application.Remote;
using static RENRIDOR.Core.Application.Remote.RemoteProtocol;

namespace RENRIDOR.Core.Application
{
    public class Tasker
    {
        // Singleton logic
        public static Tasker Instance { get; private set; }
        /// <summary>
        /// Creates the single instance, whose constructor starts the worker thread.
        /// </summary>
        static Tasker()
        {
            Instance = new Tasker();
        }


        /// <summary>
        /// Null while no worker exists; the Run setter sets it, and the worker clears it in
        /// KeepRunning.
        /// </summary>
        Thread thread = null;
        private readonly object syncThread = new object();
        private volatile bool shouldRun = true;

        /// <summary>
        /// First-in, first-out list of pending jobs, guarded by syncThread.
        /// </summary>
        private Queue<TaskerJob> jobs = new Queue<TaskerJob>();

        public class TaskerJob
        {
            public string Name { get; set; }
            public Action Task { get; set; }
            public DateTime? StartExecution { get; set; }
            public DateTime? EndExecution { get; set; }

            public TaskerJob(Action task, string name)
            {
                Task = task;
                Name = name;
                StartExecution = null;
                EndExecution = null;

            }

            public override string ToString()
            {
                // A job whose task threw keeps EndExecution null, so it goes on reporting "and is
                // running".
                return String.Format("{0}{1}",
                    Name,
                    StartExecution.HasValue
                        ? (" started @ " + StartExecution.Value.ToString() +
                           (EndExecution.HasValue
                                ? (" and was executed in " + (EndExecution.Value - StartExecution.Value)).ToString()
                                : " and is running"))
                        : " not started yet"
                    );
            }
        }

        public bool Run
        {
            get
            {
                // Reports whether the thread exists, not shouldRun; it is cleared when the worker
                // exits.
                return !(thread == null);
            }
            set
            {
                lock (syncThread)
                {
                    shouldRun = value;
                    if (shouldRun && thread == null)
                    {
                        thread = new Thread(Schedule);
                        thread.Name = "Tasker";
                        thread.IsBackground = true;
                        thread.Start();
                    }
                    if (!shouldRun && thread != null)
                    {
                        // Waits at most 10 s for the current job, outside the lock; the worker
                        // clears the thread reference itself when it exits.
                        Thread stopping = thread;
                        // The lock is released during the join because the worker's KeepRunning
                        // needs syncThread to see the stop; holding it would stall the join until
                        // the 10 s timeout. The Exit/Enter pair leaves the count balanced for the
                        // surrounding lock block.
                        Monitor.Exit(syncThread);
                        try
                        {
                            stopping.Join(10000);
                        }
                        finally
                        {
                            Monitor.Enter(syncThread);
                        }
                        // Jobs are dropped only if nobody set Run back to true while the lock was
                        // released.
                        if (!shouldRun)
                            jobs.Clear();
                    }
                }
            }
        }

        private Tasker()
        {
            Run = true;
        }

        public void Add(Action job, string name = "#unnamed#")
        {
            lock (syncThread)
            {
                // Monitor locks are reentrant, so setting Run while holding syncThread is allowed,
                // and it restarts a stopped worker.
                Run = true;
                jobs.Enqueue(new TaskerJob(job, name));
                // Warns on every Add while more than 10 jobs are waiting.
                if (jobs.Count > 10)
                {
                    Globals.Logger.Warn("Tasker queue is growing (" + jobs.Count + ")");
                }
            }
        }

        private void Schedule()
        {
            TaskerJob job = null;

            try
            {
                do
                {
                    try
                    {
                        job = null;
                        lock (syncThread)
                        {
                            if (jobs.Count > 0)
                            {
                                // Only one job is taken per pass, and it runs after the lock is
                                // released so that Add is not blocked.
                                job = jobs.Dequeue();
                            }
                        }
                        if (job != null)
                        {
                            Work(job);
                            job = null;
                        }
                        // The 50 ms pause follows every pass, including passes that ran a job, so
                        // at most about 20 jobs run per second.
                        Idle();
                    }
                    catch (Exception e)
                    {
                        // A failure in one pass is logged, and the loop goes on.
                        Globals.Logger.LogException(e);
                    }
                } while (KeepRunning());
            }
            catch (Exception ex)
            {
                Globals.Logger.Debug("Schedule error" + ex.Message );
                if (RemoteController.Instance.IsRemote())
                {
                    Error.Send("Look at screen:" + ex.Message);
                    Globals.Logger.LogException(ex);
                }
                else
                    Globals.HandleException(ex, false);
            } 
        }

        private bool KeepRunning()
        {
            lock (syncThread)
            {
                if (shouldRun)
                    return true;
                // Clears the reference only if it still names this thread, so a newer worker's
                // reference is left alone.
                if (thread == Thread.CurrentThread)
                    thread = null;
                return false;
            }
        }

        private void Idle()
        {
            try
            {
                Thread.Sleep(50);
            }
            catch (Exception e)
            {
                Globals.Logger.LogException(e);
            }
        }

        private void Work(TaskerJob job)
        {
            if (job != null)
            {
                try
                {
                    job.StartExecution = DateTime.Now;
                    job.Task();
                    // Not reached when the task throws, which leaves EndExecution null.
                    job.EndExecution = DateTime.Now;
                }
                catch (Exception e)
                {
                    try
                    {
                        Globals.Logger.LogException(e);
                        // The error popup is marshalled to the current form's UI thread with
                        // BeginInvoke; a failure while doing so is only logged.
                        Telveren.Gui.Forms.TelverenForm.Current.BeginInvoke(new Action(() =>
                        {
                            Telveren.Gui.Forms.Popup.InformationPopup.ShowError(Globals.Translator._("Task-Fehler"));
                        }));
                    }
                    catch (Exception ex)
                    {
                        // Ignore - Closing
                        Globals.Logger.LogException(ex);
                    }
                }
            }
        }

    }
}

/*
 * Runs a work callback once: on a new thread at once, on a new thread started by a one-shot timer
 * after a delay, or synchronously through RunNow. Execute calls the work callback and then the
 * finished callback, passing RerunPending. StopRequested and RerunPending are shared between the
 * caller, the timer thread and the worker thread: Start and RunNow clear both, timer_Elapsed sets
 * RerunPending when a stop was requested, and Stop joins the worker thread.
 */
using System;
using System.Threading;
using System.Timers;

namespace App.Ui
{
    internal class DelayedWorker
    {
        public WorkCallback WorkHandler;

        public ProgressCallback ProgressHandler;

        public CanceledCallback FinishedHandler;

        private Thread thread;

        private object state;

        private int delay;

        private System.Timers.Timer timer;

        public bool StopRequested;

        public bool RerunPending;

        public DelayedWorker()
        {
        }

        /// <summary>
        /// A pending timer is stopped; when a thread has started (in this or an earlier run), this
        /// also blocks until it ends. Join exceptions are ignored.
        /// </summary>
        public void Stop()
        {
            System.Timers.Timer currentTimer = this.timer;
            if (currentTimer != null)
            {
                currentTimer.Stop();
                if (this.thread != null)
                {
                    this.StopRequested = true;
                    try
                    {
                        this.thread.Join();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else if (this.thread != null)
            {
                this.StopRequested = true;
                try
                {
                    this.thread.Join();
                }
                catch (Exception)
                {
                }
            }
        }

        // Passes the progress to the progress callback, on the GUI thread
        // when called from another thread.
        public void ReportProgress(float progress)
        {
            if (!(this.ProgressHandler == null))
            {
                if (!ApplicationBase.IsMainFormInvokeRequired())
                {
                    this.ProgressHandler(progress);
                }
                else
                {
                    ApplicationBase.GetMainForm().BeginInvoke(this.ProgressHandler, new object[] { progress });
                }
            }
        }

        public void Start(object workState, int delayMilliseconds)
        {
            if (!(this.WorkHandler == null))
            {
                // Both flags are cleared so a stop or skipped run from an earlier start does not
                // affect this one.
                this.StopRequested = false;
                this.RerunPending = false;
                this.delay = delayMilliseconds;
                this.state = workState;
                // A delay of zero or less skips the timer; otherwise AutoReset false makes the
                // timer fire only once.
                if (delayMilliseconds <= 0)
                {
                    this.thread = new Thread(new ParameterizedThreadStart(this.RunThread));
                    this.thread.Start(this);
                }
                else
                {
                    this.timer = new System.Timers.Timer()
                    {
                        AutoReset = false,
                        Interval = this.delay
                    };
                    this.timer.Elapsed += new ElapsedEventHandler(this.timer_Elapsed);
                    this.timer.Enabled = true;
                }
            }
        }

        public void RunNow(object workState)
        {
            if (!(this.WorkHandler == null))
            {
                this.StopRequested = false;
                this.RerunPending = false;
                this.state = workState;
                // Runs on the calling thread, so exceptions from the callbacks reach the caller
                // instead of ApplicationBase.ReportException.
                this.Execute(this);
            }
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread; if a stop was requested before the delay ran out, no
            // thread is started and RerunPending records that the work was skipped.
            if (!this.StopRequested)
            {
                this.thread = new Thread(new ParameterizedThreadStart(this.RunThread));
                this.thread.Start(this);
            }
            else
            {
                this.RerunPending = true;
            }
        }

        private void RunThread(object worker)
        {
            try
            {
                this.Execute(worker);
            }
            catch (Exception exception)
            {
                // Exceptions from the work or finished callbacks end here, so they do not escape
                // the worker thread.
                ApplicationBase.ReportException(exception);
            }
        }

        private void Execute(object worker)
        {
            DelayedWorker delayedWorker = worker as DelayedWorker;
            // When RerunPending is set the work callback is skipped, but the finished callback
            // still runs and receives true.
            if (!delayedWorker.RerunPending)
            {
                this.WorkHandler(delayedWorker, delayedWorker.state);
            }
            if (delayedWorker.FinishedHandler != null)
            {
                delayedWorker.FinishedHandler(this.RerunPending);
            }
            // StopRequested is cleared after the callbacks, so a request made while they ran does
            // not outlast this run.
            this.StopRequested = false;
        }
    }
}

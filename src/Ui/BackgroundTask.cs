/*
 * Runs a work callback on a BackgroundWorker and adds float-valued progress reporting and
 * cancellation polling on top of it. RunAsync starts the worker, and worker_DoWork passes control
 * to OnDoWork, which publishes the progressHandler and cancelQuery delegates and then calls
 * doWork. ReportProgress wraps each report in a ProgressData, which OnProgressChanged unpacks
 * before raising progressChanged. Completion is forwarded to runWorkerCompleted. The message set
 * through SetMessage is shared state: it is attached to every later progress report until the next
 * RunAsync clears it.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace App.Ui
{
	internal class BackgroundTask
	{
		/// <summary>
		/// Signature of the progressHandler callback that OnDoWork exposes; the float is forwarded
		/// unchanged as ProgressData.Progress.
		/// </summary>
		public delegate void ProgressHandler(float pPercent);

		/// <summary>
		/// Signature of the cancelQuery callback, which OnDoWork binds to IsCancellationPending;
		/// the U1 attribute marshals the bool as one byte.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public delegate bool CancelQuery();

		/// <summary>
		/// Subclasses assign these three handlers; each one is invoked from its On* method only
		/// when it is non-null.
		/// </summary>
		protected RunWorkerCompletedEventHandler runWorkerCompleted;

		protected DoWorkEventHandler doWork;

		protected ProgressEventHandler progressChanged;

		private BackgroundWorker worker;

		private string message;

		/// <summary>
		/// These two flags gate ReportProgress and CancelWork and are separate from the worker's
		/// own flags, which the constructor always sets to true. Both default to false, so
		/// ReportProgress and CancelWork throw until a subclass sets them.
		/// </summary>
		protected bool reportsProgress;

		protected bool supportsCancellation;

		/// <summary>
		/// This callback and cancelQuery are assigned at the start of OnDoWork and are meant for
		/// use by the work callback while it runs.
		/// </summary>
		public BackgroundTask.ProgressHandler progressHandler;

		public BackgroundTask.CancelQuery cancelQuery;

		public BackgroundTask()
		{
			// The worker's events are routed through private handlers into the virtual On*
			// methods, so subclasses can override them.
			this.worker = new BackgroundWorker();
			this.worker.WorkerReportsProgress = true;
			this.worker.WorkerSupportsCancellation = true;
			this.worker.DoWork += new DoWorkEventHandler(this.worker_DoWork);
			this.worker.ProgressChanged += new ProgressChangedEventHandler(this.worker_ProgressChanged);
			this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
			this.progressHandler = null;
			this.cancelQuery = null;
			this.message = null;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetSupportsCancellation()
		{
			return this.supportsCancellation;
		}

		public void SetSupportsCancellation(bool value)
		{
			this.supportsCancellation = value;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsBusy()
		{
			return this.worker.IsBusy;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsCancellationPending()
		{
			return this.worker.CancellationPending;
		}

		public DoWorkEventHandler GetDoWorkHandler()
		{
			return this.doWork;
		}

		public void SetDoWorkHandler(DoWorkEventHandler handler)
		{
			this.doWork = handler;
		}

		/// <summary>
		/// Runs on the worker thread. Before doWork runs, it binds progressHandler to
		/// ReportProgressValue and cancelQuery to IsCancellationPending, so the work code can
		/// report progress and poll for cancellation through plain delegates.
		/// </summary>
		protected virtual void OnDoWork(DoWorkEventArgs e)
		{
			GCHandle progressHandle = default(GCHandle);
			if (this.worker.WorkerReportsProgress)
			{
				BackgroundTask.ProgressHandler progress = new BackgroundTask.ProgressHandler(this.ReportProgressValue);
				this.progressHandler = progress;
				// A GCHandle keeps the delegate from being collected until the finally block frees
				// it after doWork returns.
				progressHandle = GCHandle.Alloc(progress);
			}
			else
			{
				this.progressHandler = null;
			}
			GCHandle cancelHandle = default(GCHandle);
			if (this.worker.WorkerSupportsCancellation)
			{
				BackgroundTask.CancelQuery cancel = this.IsCancellationPending;
				this.cancelQuery = cancel;
				cancelHandle = GCHandle.Alloc(cancel);
			}
			else
			{
				this.cancelQuery = null;
			}
			try
			{
				// With no doWork set, the run completes at once without doing anything.
				if (this.doWork != null)
				{
					this.doWork(this, e);
				}
			}
			finally
			{
				progressHandle.Free();
				cancelHandle.Free();
			}
		}

		protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
		{
			// UserState is always a ProgressData, because ReportProgress is the only caller of
			// worker.ReportProgress.
			ProgressData eventArgs = (ProgressData)e.UserState;
			if (this.progressChanged != null)
			{
				this.progressChanged(this, eventArgs);
			}
		}

		protected virtual void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
		{
			if (this.runWorkerCompleted != null)
			{
				this.runWorkerCompleted(this, e);
			}
		}

		/// <summary>
		/// Only requests cancellation. The work callback must poll IsCancellationPending or
		/// cancelQuery and stop on its own.
		/// </summary>
		public virtual void CancelWork()
		{
			if (!this.supportsCancellation)
			{
				throw new InvalidOperationException("This cBackgroundWorker states that it doesn't support cancellation. Modify f_WorkerSupportsCancellation to state that it does support cancellation.");
			}
			this.worker.CancelAsync();
		}

		public virtual void ReportProgress(float pPercent, object pUserData)
		{
			if (!this.reportsProgress)
			{
				throw new InvalidOperationException("This cBackgroundWorker states that it doesn't report progress. Modify f_WorkerReportsProgress to state that it does report progress.");
			}
			// Carries the float percent, the most recent SetMessage text and the caller's data in
			// a single object.
			ProgressData userState = new ProgressData(pPercent, this.message, pUserData);
			// The integer percentage is always 0, so listeners must read ProgressData.Progress for
			// the real value.
			this.worker.ReportProgress(0, userState);
		}

		public virtual void ReportProgressValue(float pPercent)
		{
			this.ReportProgress(pPercent, null);
		}

		public virtual void SetMessage(string pMessage)
		{
			this.message = pMessage;
		}

		/// <summary>
		/// Only one run at a time is allowed. The status message is cleared so that text from a
		/// previous run is not attached to the new run's reports.
		/// </summary>
		public virtual void RunAsync(object pArg)
		{
			if (this.worker.IsBusy)
			{
				throw new InvalidOperationException("This cBackgroundWorker is currently busy and cannot run multiple tasks concurrently.");
			}
			this.message = null;
			this.worker.RunWorkerAsync(pArg);
		}

		private void worker_DoWork(object sender, DoWorkEventArgs e)
		{
			this.OnDoWork(e);
		}

		private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			this.OnProgressChanged(e);
		}

		private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			this.OnRunWorkerCompleted(e);
		}
	}
}

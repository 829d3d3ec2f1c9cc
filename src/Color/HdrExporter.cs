/*
 * Writes an HdrImage to a Radiance file on a DialogTask worker thread behind a progress dialog.
 * The flow matches the OpenEXR exporter: Export creates the task and blocks in RunWithDialog, and
 * ExportWork runs on the worker, calls RadianceFile.Write with a native copy of the path and
 * stores the mapped result in status. Export then reads status to pick between returning true and
 * showing an error message. ExportWork depends on the worker field, which only Export sets.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using OloLocalize;
using App.Ui;
using App.ErrorHandling;

namespace App.Color
{
	/// <summary>
	/// Use one instance per output file. status keeps the result of the most recent Export.
	/// </summary>
	internal class HdrExporter
	{
		protected DialogTask worker;

		private string applicationName;

		private string path;

		private HdrImage image;

		/// <summary>
		/// West means success. Any other value makes Export show the error message and return
		/// false.
		/// </summary>
		private ExportStatus status;

		[SpecialName]
		public static string GetFileExtension()
		{
			return ".hdr";
		}

		[SpecialName]
		public static string GetFileFilter()
		{
			return "Radiance (*.hdr)|*.hdr";
		}

		public HdrExporter(string applicationName, string path, HdrImage image)
		{
			// The three null checks run before any field is assigned, so a failed construction
			// leaves nothing half set.
			if (applicationName == null)
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "Argument pApplicationName is null.", 28, "XXXOLOygkzCsYgkBYCKxxSrCGOoOZOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOrTNIZIWAMXkMQvqypzIjszLdzTIjMOezWSXJkhusJFkLIRadyHZIQROxVeoAHhcaXdSNbukBtiFcCqMMsTcvXuuKjRUkFPfxiYpUDJbYfcSJIaWCgvZusBLArsmLClYFvsqEwMsCCAQeOLOXXX");
			}
			if (path == null)
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "Argument pPath is null.", 33, "XXXOLOygkzCsYgkBYCKxxSrCGOoOZOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOrTNIZIWAMXkMQvqypzIjszLdzTIjMOezWSXJkhusJFkLIRadyHZIQROxVeoAHhcaXdSNbukBtiFcCqMMsTcvXuuKjRUkFPfxiYpUDJbYfcSJIaWCgvZusBLArsmLClYFvsqEwMsCCAQeOLOXXX");
			}
			if (image == null)
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "Argument pXYZ is null.", 38, "XXXOLOygkzCsYgkBYCKxxSrCGOoOZOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOrTNIZIWAMXkMQvqypzIjszLdzTIjMOezWSXJkhusJFkLIRadyHZIQROxVeoAHhcaXdSNbukBtiFcCqMMsTcvXuuKjRUkFPfxiYpUDJbYfcSJIaWCgvZusBLArsmLClYFvsqEwMsCCAQeOLOXXX");
			}
			this.applicationName = applicationName;
			this.path = path;
			this.image = image;
			status = ExportStatus.West;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Export()
		{
			DialogTask task;
			worker = (task = new DialogTask());
			task.SetSupportsCancellation(false);
			// ExportWork is combined after any handler the new task already holds, so it runs on
			// the worker thread rather than the caller's.
			task.SetDoWorkHandler((System.ComponentModel.DoWorkEventHandler)Delegate.Combine(worker.GetDoWorkHandler(), new System.ComponentModel.DoWorkEventHandler(ExportWork)));
			System.ComponentModel.RunWorkerCompletedEventArgs completed = worker.RunWithDialog(OloLocalize.Translations._("Saving Radiance file:"));
			// An OutOfMemoryError (it can only come from the writer or the callback) is shown as a
			// dialog instead of being thrown.
			if (completed.Error != null)
			{
				if (completed.Error is OutOfMemoryError)
				{
					new OutOfMemoryDialog().ShowDialog();
					return false;
				}
				// Any worker exception other than OutOfMemoryError is wrapped, with the original
				// kept as the inner error.
				throw new WorkerThreadError(OloLocalize.Translations.InternalError, "An error occurred in Radiance thread.", completed.Error);
			}
			if (status == ExportStatus.West)
			{
				return true;
			}
			ApplicationBase.ShowIconMessage(SystemIcons.Exclamation, OloLocalize.Translations._("Radiance Export Error:"), OloLocalize.Translations._("Error while saving Radiance file."), OloLocalize.Translations._p("Dialog button", "OK"));
			return false;
		}

		protected virtual unsafe void ExportWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			worker.SetMessage(OloLocalize.Translations._("Saving..."));
			worker.ReportProgressValue(0f);
			// The native path buffer is freed when the using block ends, which is after the write
			// and the error query.
			using (NativeStringHolder nativePath = new NativeStringHolder(path))
			{
				RadianceFile writer = new RadianceFile();
				writer.Write(nativePath.NativeBuffer, image, worker.progressHandler);
				RadianceWriteResult result = (RadianceWriteResult)writer.GetError();
				// Stage1 maps to West, Stage2 maps to East, and any other result maps to South.
				if (result == RadianceWriteResult.Stage1)
				{
					status = ExportStatus.West;
				}
				else
				{
					if (result == RadianceWriteResult.Stage2)
					{
						status = ExportStatus.East;
					}
					else
					{
						status = ExportStatus.South;
					}
				}
			}
			// When no cancellation is pending, progress is reported as 100 after the 0 reported at
			// the start.
			if (worker.IsCancellationPending())
			{
				e.Cancel = true;
			}
			else
			{
				worker.ReportProgressValue(100f);
			}
		}
	}
}

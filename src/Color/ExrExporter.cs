/*
 * Writes an HdrImage to an OpenEXR file on a DialogTask worker thread while a progress dialog is
 * shown, then reports the outcome back on the calling thread. Export builds the task, attaches
 * ExportWork to it and blocks in RunWithDialog. ExportWork runs on the worker, passes a native
 * copy of the path to the ExrFile writer and stores the mapped writer result in status. Export
 * reads status once the task has completed. Both methods share the worker field, and only Export
 * assigns it, so Export has to run before ExportWork can report anything.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using OloLocalize;
using App.Ui;

namespace App.Color
{
	/// <summary>
	/// Runs one export of the image to an OpenEXR file on a worker thread behind a progress
	/// dialog. Create one instance per file; the result of the last run is kept in status.
	/// </summary>
	internal class ExrExporter
	{
		/// <summary>
		/// Each Export call assigns a new task here. ExportWork uses it for the message, for
		/// progress and for the progress callback it passes to the writer.
		/// </summary>
		protected DialogTask worker;

		private string applicationName;

		private string path;

		private HdrImage image;

		/// <summary>
		/// West is the only value Export treats as success. The constructor starts status there,
		/// and ExportWork overwrites it after each write.
		/// </summary>
		private ExportStatus status;

		[SpecialName]
		public static string GetFileExtension()
		{
			return ".exr";
		}

		[SpecialName]
		public static string GetFileFilter()
		{
			// The text before the bar is the label and the text after it is the pattern, in the
			// form used by file dialog filters.
			return "OpenEXR (*.exr)|*.exr";
		}

		public ExrExporter(string applicationName, string path, HdrImage image)
		{
			// A null argument throws ArgumentError before any field is assigned, so a constructed
			// instance never holds a null path or image.
			if (applicationName == null)
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "Argument pApplicationName is null.", 19, "XXXOLOuJhohHRGgHFVqSLoDGRifqOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOzTkAEaHpxlsVCphKzOaIzHiRRkKwBpqCNXzZsRnxulrxsxYZrSTRxBUiKVThUwrGNZkAsiRNDqfKfnaNcVRzZcWbGIaVDsuLHFhUIdGbilUJSyRsyPNFIIFsaETCzEiHZvgQiksVfXOLOXXX");
			}
			if (path == null)
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "Argument pPath is null.", 24, "XXXOLOuJhohHRGgHFVqSLoDGRifqOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOzTkAEaHpxlsVCphKzOaIzHiRRkKwBpqCNXzZsRnxulrxsxYZrSTRxBUiKVThUwrGNZkAsiRNDqfKfnaNcVRzZcWbGIaVDsuLHFhUIdGbilUJSyRsyPNFIIFsaETCzEiHZvgQiksVfXOLOXXX");
			}
			if (image == null)
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "Argument pXYZ is null.", 29, "XXXOLOuJhohHRGgHFVqSLoDGRifqOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOzTkAEaHpxlsVCphKzOaIzHiRRkKwBpqCNXzZsRnxulrxsxYZrSTRxBUiKVThUwrGNZkAsiRNDqfKfnaNcVRzZcWbGIaVDsuLHFhUIdGbilUJSyRsyPNFIIFsaETCzEiHZvgQiksVfXOLOXXX");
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
			// The task is stored in the field as well as in the local because ExportWork can reach
			// it only through the field.
			worker = (task = new DialogTask());
			task.SetSupportsCancellation(false);
			// Delegate.Combine appends ExportWork after any handler the task already has, and the
			// combined delegate then runs on the worker.
			task.SetDoWorkHandler((System.ComponentModel.DoWorkEventHandler)Delegate.Combine(worker.GetDoWorkHandler(), new System.ComponentModel.DoWorkEventHandler(ExportWork)));
			System.ComponentModel.RunWorkerCompletedEventArgs completed = worker.RunWithDialog(OloLocalize.Translations._("Saving OpenEXR file:"));
			// Only an OutOfMemoryError is handled quietly. Any other worker exception is
			// wrapped and thrown again on the calling thread.
			if (completed.Error != null)
			{
				if (completed.Error is OutOfMemoryError)
				{
					new OutOfMemoryDialog().ShowDialog();
					return false;
				}
				throw new WorkerThreadError(OloLocalize.Translations.InternalError, "An error occurred in OpenEXR thread.", completed.Error);
			}
			// This point is reached only when the worker finished without an exception, so status
			// holds the mapped writer result.
			if (status == ExportStatus.West)
			{
				return true;
			}
			ApplicationBase.ShowIconMessage(SystemIcons.Exclamation, OloLocalize.Translations._("OpenEXR Export Error:"), OloLocalize.Translations._("Error while saving OpenEXR file."), OloLocalize.Translations._p("Dialog button", "OK"));
			return false;
		}

		protected virtual unsafe void ExportWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			worker.SetMessage(OloLocalize.Translations._("Saving..."));
			worker.ReportProgressValue(0f);
			using (NativeStringHolder nativePath = new NativeStringHolder(path))
			{
				ExrFile writer = new ExrFile();
				writer.Write(nativePath.NativeBuffer, image, worker.progressHandler);
				// Fourth maps to West, which makes Export return true. Third maps to East and
				// every other code maps to South, and both of those lead to the error message and
				// a false return.
				ExrWriteResult result = (ExrWriteResult)writer.GetError();
				if (result == ExrWriteResult.Fourth)
				{
					status = ExportStatus.West;
				}
				else
				{
					if (result == ExrWriteResult.Third)
					{
						status = ExportStatus.East;
					}
					else
					{
						status = ExportStatus.South;
					}
				}
			}
			// If a cancellation is pending, the event is marked as cancelled. Otherwise progress
			// is pushed to 100 so the dialog finishes full.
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

/*
 * Exports a rendered image as a JPEG file. ExportWithDialog shows a settings dialog loaded from
 * the current settings and artist info, writes the user's choices back only on OK, and then calls
 * Export. Export checks its inputs, stores the path and render callback in fields, and runs
 * DoExportWork on a background task with a progress dialog. It then turns the outcome into true,
 * false, an out-of-memory dialog or a thrown error. The settings, artist info and metadata reader
 * must be set through their setters beforehand.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.ComponentModel;
using App.Ui;


namespace App.Color
{
	internal partial class JpegExporter : ImageExporterBase
	{
		
		private JpegExporterSettings settings;
		
		private ArtistInfo artistInfo;
		
		/// <summary>
		/// Must be set before exporting, because DoExportWork calls ReadMetaData on it without
		/// checking for null.
		/// </summary>
		private MetaDataReader metaDataReader;
		
		/// <summary>
		/// The task, file path and render callback are stored in fields by Export so that
		/// DoExportWork, running as the task's work handler, can reach them.
		/// </summary>
		protected DialogTask backgroundTask;
		
		protected string filePath;
		
		protected ImageExporterBase.RenderCallback renderCallback;
		
		protected string applicationName;
		
		/// <summary>
		/// Written by DoExportWork and read by Export once the task has ended. North means the
		/// writer returned 0.
		/// </summary>
		private ExportStatus exportStatus;
		
		/// <summary>
		/// The application name is written into the file as the software that made it.
		/// </summary>
		public JpegExporter(string applicationName)
		{
			this.applicationName = applicationName;
		}
		
		public static string GetFileExtension()
		{
			return ".jpg";
		}
		
		public static string GetFileFilter()
		{
			// Uses the description|pattern form of a Windows file dialog filter.
			return "JPEG (*.jpg)|*.jpg";
		}
		
		public void SetExportSettings(JpegExporterSettings value)
		{
			this.settings = value;
		}
		
		public void SetArtistInfo(ArtistInfo value)
		{
			this.artistInfo = value;
		}
		
		public void SetMetaDataReader(MetaDataReader value)
		{
			this.metaDataReader = value;
		}
		
		public virtual bool ExportWithDialog(string path, ImageExporterBase.RenderCallback callback, Bitmap bitmap)
		{
			if (path == null)
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "Argument pPath is null.", 18, "XXXOLOyLcwvujgUhKcbXrApEjOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOFqLRUwVslxtErGTkhVGToluBgCbWQkoDvREdWrLfcgtIHtveiihaElxcdWQiRqcwawGHUFiqalZsdqqAfeWWiryrOHjDhnubiqIgznZtCJTkaASTKccJzNwjJrEwRZRnggUZXkODszkTPsxhsKcvLURfSMUcaUZGAdaOLOXXX");
			}
			if (callback == null)
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "Argument pRendererDelegate is null.", 23, "XXXOLOyLcwvujgUhKcbXrApEjOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOFqLRUwVslxtErGTkhVGToluBgCbWQkoDvREdWrLfcgtIHtveiihaElxcdWQiRqcwawGHUFiqalZsdqqAfeWWiryrOHjDhnubiqIgznZtCJTkaASTKccJzNwjJrEwRZRnggUZXkODszkTPsxhsKcvLURfSMUcaUZGAdaOLOXXX");
			}
			if (this.settings == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "Property fSettings cannot be null.", 28, "XXXOLOyLcwvujgUhKcbXrApEjOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOFqLRUwVslxtErGTkhVGToluBgCbWQkoDvREdWrLfcgtIHtveiihaElxcdWQiRqcwawGHUFiqalZsdqqAfeWWiryrOHjDhnubiqIgznZtCJTkaASTKccJzNwjJrEwRZRnggUZXkODszkTPsxhsKcvLURfSMUcaUZGAdaOLOXXX");
			}
			if (this.artistInfo == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "Property fArtistInfo cannot be null.", 33, "XXXOLOyLcwvujgUhKcbXrApEjOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOFqLRUwVslxtErGTkhVGToluBgCbWQkoDvREdWrLfcgtIHtveiihaElxcdWQiRqcwawGHUFiqalZsdqqAfeWWiryrOHjDhnubiqIgznZtCJTkaASTKccJzNwjJrEwRZRnggUZXkODszkTPsxhsKcvLURfSMUcaUZGAdaOLOXXX");
			}
			// The control is loaded from the settings and artist info, and its values are saved
			// back into them only after OK.
			cJpegExportControl exportControl = new cJpegExportControl();
			exportControl.LoadSettings(this.settings);
			exportControl.LoadArtistInfo(this.artistInfo);
			cOloDialog dialog = new cOloDialog();
			dialog.SetButtons(DialogButtons.Value2);
			dialog.SetContent(exportControl);
			dialog.SetIcon(DialogIcon.Value5);
			dialog.SetMessage(OloLocalize.Translations.@_("Jpeg export settings:"));
			dialog.SetTitle(OloLocalize.Translations.@_("Jpeg export"));
			dialog.SetResizable(true);
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				exportControl.SaveSettings(this.settings);
				exportControl.SaveArtistInfo(this.artistInfo);
				// The saved choices are the ones Export reads, so a later call to Export without
				// the dialog reuses them.
				return this.Export(path, callback, bitmap);
			}
			// Any dialog result other than OK returns false without exporting.
			return false;
		}
		
		public bool Export(string path, ImageExporterBase.RenderCallback callback, Bitmap bitmap)
		{
			if (path == null)
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "Argument pPath is null.", 77, "XXXOLOyLcwvujgUhKcbXrApEjOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOKnXsQynbQjvCRqTDtzrdGNhPbhyliTMWDBilqGElppjACebQlqvfLZVDmCRqGobOqyXTGmjdPTaNSBktSGbjBSmBDoxkslZyfQQXwyXggyhdkfBbqyZEWBEqLvUjmBLltCVxeKnFuHVCuEPeGlgAOLOXXX");
			}
			if (callback == null)
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "Argument pRendererDelegate is null.", 82, "XXXOLOyLcwvujgUhKcbXrApEjOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOKnXsQynbQjvCRqTDtzrdGNhPbhyliTMWDBilqGElppjACebQlqvfLZVDmCRqGobOqyXTGmjdPTaNSBktSGbjBSmBDoxkslZyfQQXwyXggyhdkfBbqyZEWBEqLvUjmBLltCVxeKnFuHVCuEPeGlgAOLOXXX");
			}
			if (this.settings == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "Property fSettings cannot be null.", 87, "XXXOLOyLcwvujgUhKcbXrApEjOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOKnXsQynbQjvCRqTDtzrdGNhPbhyliTMWDBilqGElppjACebQlqvfLZVDmCRqGobOqyXTGmjdPTaNSBktSGbjBSmBDoxkslZyfQQXwyXggyhdkfBbqyZEWBEqLvUjmBLltCVxeKnFuHVCuEPeGlgAOLOXXX");
			}
			if (this.artistInfo == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "Property fArtistInfo cannot be null.", 92, "XXXOLOyLcwvujgUhKcbXrApEjOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOKnXsQynbQjvCRqTDtzrdGNhPbhyliTMWDBilqGElppjACebQlqvfLZVDmCRqGobOqyXTGmjdPTaNSBktSGbjBSmBDoxkslZyfQQXwyXggyhdkfBbqyZEWBEqLvUjmBLltCVxeKnFuHVCuEPeGlgAOLOXXX");
			}
			this.filePath = path;
			this.renderCallback = callback;
			DialogTask task = new DialogTask();
			this.backgroundTask = task;
			task.SetSupportsCancellation(true);
			// Delegate.Combine adds DoExportWork to whatever work handler the new task already
			// holds, and the result is cast back to DoWorkEventHandler.
			this.backgroundTask.SetDoWorkHandler(Delegate.Combine(this.backgroundTask.GetDoWorkHandler(), new DoWorkEventHandler(this.DoExportWork)) as DoWorkEventHandler);
			// Returns the completed event's arguments once the work has ended, so the error and
			// exportStatus checks below see the final result.
			RunWorkerCompletedEventArgs completed = this.backgroundTask.RunWithDialog(OloLocalize.Translations.@_("Saving Jpeg file:"));
			if (completed.Error != null)
			{
				// Running out of memory is reported as an error of this type. The user sees a
				// dialog, and the method returns false without throwing.
				if (completed.Error is OutOfMemoryError)
				{
					new OutOfMemoryDialog().ShowDialog();
					return false;
				}
				// Any other worker error is passed into a WorkerThreadError, which is thrown to
				// the caller.
				throw new WorkerThreadError(OloLocalize.Translations.InternalError, "An error occurred in JpegExporter thread.", completed.Error);
			}
			else if (this.exportStatus != ExportStatus.North)
			{
				// No error, but the status isn't North, so a writer result other than 0 or 1 shows
				// a message and returns false.
				ApplicationBase.ShowIconMessage(SystemIcons.Exclamation, OloLocalize.Translations.@_("Jpeg Export Error:"), OloLocalize.Translations.@_("Error while saving Jpeg file."), OloLocalize.Translations._p("Dialog button", "OK"));
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Renders the image at 8 bits (first half of the progress), then writes it with its tags
		/// (second half). North marks a written file; out of memory is raised as such.
		/// </summary>
		private void DoExportWork(object sender, DoWorkEventArgs e)
		{
			this.backgroundTask.SetMessage(OloLocalize.Translations.@_("Saving..."));
			this.backgroundTask.ReportProgressValue(0f);
			// Starts as null and is filled by the callback through the ref argument, so the
			// finally block disposes whatever the callback produced, even if writing fails.
			ImageBuffer buffer = null;
			try
			{
				this.renderCallback(8, (RenderColorSpace)this.settings.GetColorSpace(), ref buffer);
				this.backgroundTask.ReportProgressValue(50f);
				// The quality is the float from the settings, 90 for a new settings object.
				using (JpegWriter writer = new JpegWriter(this.filePath, buffer, this.settings.GetJpegQuality()))
				{
					writer.SetColorSpace((int)this.settings.GetColorSpace());
					writer.SetResolution(this.settings.GetResolution(), (int)this.settings.GetResolutionUnit());
					WriteTags(this.applicationName, this.artistInfo, this.metaDataReader.ReadMetaData(), writer.SetSoftware, writer.SetDateTime, writer.SetArtist, writer.SetCopyright, writer.SetCamera, writer.SetExposureTime, writer.SetFNumber, writer.SetIso, writer.SetExposureBias, writer.SetDateTimeOriginal);
					// A result of 1 means out of memory, 0 means success, and any other value is
					// recorded as South.
					int result = writer.Save(this.backgroundTask.cancelQuery, this.backgroundTask.progressHandler, 50f, 100f);
					if (result == 1)
					{
						// Thrown on the worker, this error reaches Export as completed.Error,
						// which shows the out-of-memory dialog there.
						throw new OutOfMemoryError(OloLocalize.Translations.@_("Not enough memory to complete operation."), "Out of memory while writing the Jpeg file.", 0, null, null, null);
					}
					this.exportStatus = (result == 0) ? ExportStatus.North : ExportStatus.South;
				}
			}
			finally
			{
				if (buffer != null)
				{
					buffer.Dispose();
				}
			}
			// A cancelled task sets e.Cancel and skips the final 100 report. Export still decides
			// its return value from exportStatus.
			if (this.backgroundTask.IsCancellationPending())
			{
				e.Cancel = true;
			}
			else
			{
				this.backgroundTask.ReportProgressValue(100f);
			}
		}
	}
}

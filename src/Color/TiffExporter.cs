using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Ui;

namespace App.Color
{
	/// <summary>
	/// The TIFF exporter, the counterpart of JpegExporter: the settings dialog, then the render at
	/// 8 or 16 bits and the write with thumbnail and tags on a background task behind a progress
	/// dialog.
	/// </summary>
	internal class TiffExporter : ImageExporterBase
	{
		private TiffExportSettings settings;

		private ArtistInfo artistInfo;

		private MetaDataReader metaDataReader;

		private DialogTask backgroundTask;

		private string filePath;

		private ImageExporterBase.RenderCallback renderCallback;

		private Bitmap thumbnail;

		private string applicationName;

		private ExportStatus exportStatus;

		public TiffExporter(string applicationName)
		{
			this.applicationName = applicationName;
		}

		public static string GetFileExtension()
		{
			return ".tif";
		}

		public static string GetFileFilter()
		{
			return "TIFF (*.tif)|*.tif";
		}

		public void SetExportSettings(TiffExportSettings value)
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

		/// <summary>
		/// Settings are written back only when the dialog returns OK; Cancel returns false.
		/// </summary>
		public bool ExportWithDialog(string path, ImageExporterBase.RenderCallback callback, Bitmap bitmap)
		{
			CheckArguments(path, callback);
			cTiffExportControl exportControl = new cTiffExportControl();
			exportControl.LoadSettings(this.settings);
			exportControl.LoadArtistInfo(this.artistInfo);
			cOloDialog dialog = new cOloDialog();
			dialog.SetButtons(DialogButtons.Value2);
			dialog.SetContent(exportControl);
			dialog.SetIcon(DialogIcon.Value5);
			dialog.SetMessage(OloLocalize.Translations.@_("Tiff export settings:"));
			dialog.SetTitle(OloLocalize.Translations.@_("Tiff export"));
			dialog.SetResizable(true);
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				exportControl.SaveSettings(this.settings);
				exportControl.SaveArtistInfo(this.artistInfo);
				return this.Export(path, callback, bitmap);
			}
			return false;
		}

		/// <summary>
		/// Returns false on a reported failure (after telling the user) and throws on any other
		/// worker exception.
		/// </summary>
		public bool Export(string path, ImageExporterBase.RenderCallback callback, Bitmap bitmap)
		{
			CheckArguments(path, callback);
			this.filePath = path;
			this.renderCallback = callback;
			this.thumbnail = bitmap;
			this.backgroundTask = new DialogTask();
			this.backgroundTask.SetSupportsCancellation(true);
			this.backgroundTask.SetDoWorkHandler(Delegate.Combine(this.backgroundTask.GetDoWorkHandler(), new DoWorkEventHandler(this.DoExportWork)) as DoWorkEventHandler);
			RunWorkerCompletedEventArgs completed = this.backgroundTask.RunWithDialog(OloLocalize.Translations.@_("Saving Tiff file:"));
			if (completed.Error != null)
			{
				if (completed.Error is OutOfMemoryError)
				{
					new OutOfMemoryDialog().ShowDialog();
					return false;
				}
				throw new WorkerThreadError(OloLocalize.Translations.InternalError, "An error occurred in TiffExporter thread.", completed.Error);
			}
			if (this.exportStatus != ExportStatus.North)
			{
				ApplicationBase.ShowIconMessage(SystemIcons.Exclamation, OloLocalize.Translations.@_("Tiff Export Error:"), OloLocalize.Translations.@_("Error while saving Tiff file."), OloLocalize.Translations._p("Dialog button", "OK"));
				return false;
			}
			return true;
		}

		private void CheckArguments(string path, ImageExporterBase.RenderCallback callback)
		{
			if (path == null || callback == null)
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "Argument pPath or pRendererDelegate is null.", 0, null, null, null);
			}
			if (this.settings == null || this.artistInfo == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "Property fSettings or fArtistInfo cannot be null.", 0, null, null, null);
			}
		}

		/// <summary>
		/// Renders at the chosen bit depth (first half of the progress), then writes the file with
		/// its thumbnail and tags (second half). North marks a written file.
		/// </summary>
		private void DoExportWork(object sender, DoWorkEventArgs e)
		{
			this.backgroundTask.SetMessage(OloLocalize.Translations.@_("Saving..."));
			this.backgroundTask.ReportProgressValue(0f);
			ImageBuffer buffer = null;
			try
			{
				this.renderCallback(this.settings.GetBitDepth(), (RenderColorSpace)this.settings.GetColorSpace(), ref buffer);
				this.backgroundTask.ReportProgressValue(50f);
				using (TiffWriter writer = new TiffWriter(this.filePath, buffer, (int)this.settings.GetCompression()))
				{
					if (this.thumbnail != null)
					{
						writer.SetThumbnail(this.thumbnail);
					}
					writer.SetColorSpace((int)this.settings.GetColorSpace());
					writer.SetResolution(this.settings.GetResolution(), (int)this.settings.GetResolutionUnit());
					WriteTags(this.applicationName, this.artistInfo, this.metaDataReader.ReadMetaData(), writer.SetSoftware, writer.SetDateTime, writer.SetArtist, writer.SetCopyright, writer.SetCamera, writer.SetExposureTime, writer.SetFNumber, writer.SetIso, writer.SetExposureBias, writer.SetDateTimeOriginal);
					int result = writer.Save(this.backgroundTask.cancelQuery, this.backgroundTask.progressHandler, 50f, 100f);
					if (result == 1)
					{
						throw new OutOfMemoryError(OloLocalize.Translations.@_("Not enough memory to complete operation."), "Out of memory while writing the Tiff file.", 0, null, null, null);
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

/*
 * Runs a batch HDR job. StartBatch shows a settings dialog prefilled from preferences, checks the
 * chosen options and calls LoadImageSets, which filters and sorts the source files and groups them
 * into equal-size sets. ProcessNextSet builds a project for one set and binds it to the edit room.
 * OnProjectProcessed reacts to the project's level 0 change and either saves through
 * SaveCurrentProject or, in pause mode, waits for the Continue, Skip or Cancel buttons. Every
 * path, including Fail and cancel, returns to ProcessNextSet, which tears down the previous
 * project and, when finished, disposes the files and reports the outcome.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;
using OloLocalize;
using App.Ui;
using App.Color;

namespace App.Presets
{
	/// <summary>
	/// Holds the batch options between runs, so a later StartBatch shows the previous choices,
	/// except the two directories, which are reread from preferences.
	/// </summary>
	internal class BatchRunner
	{
		private JpegExporterSettings jpegSettings;

		private TiffExportSettings tiffSettings;

		private ArtistInfo jpegArtistInfo;

		private ArtistInfo tiffArtistInfo;

		private string sourceDirectory;

		private SourceFileType sourceFileType;

		private int imagesPerSet;

		private bool autoAlign;

		/// <summary>
		/// Accepted values are 0, 1 and 2; StartBatch throws on anything else.
		/// </summary>
		private int deghostMode;

		private bool usePreset;

		private string destinationDirectory;

		/// <summary>
		/// 0 writes JPEG and 1 writes TIFF, both in SaveCurrentProject; StartBatch throws on other
		/// values.
		/// </summary>
		private int saveFormat;

		private bool pauseAfterEach;

		private ProjectPreset selectedPreset;

		/// <summary>
		/// Each inner list holds exactly imagesPerSet files in natural sort order; set to null once
		/// the batch ends and every file is disposed.
		/// </summary>
		private List<List<ImageFile>> imageSets;

		/// <summary>
		/// Counts the sets already started, so it is one past the index of the set in progress;
		/// SaveCurrentProject and the progress formulas rely on that.
		/// </summary>
		private int currentSetIndex;

		private HdrProject currentProject;

		/// <summary>
		/// Either this flag or hasError makes the next ProcessNextSet call stop starting sets and
		/// finish the batch.
		/// </summary>
		private bool cancelRequested;

		private bool hasError;

		private string errorMessage;

		private MainApplication app;

		private MainForm mainForm;

		private cBatchProgressControl progressControl;

		private cBatchControl batchControl;

		/// <summary>
		/// The numeric values are exchanged with the batch dialog as ints through SetSourceFileType
		/// and GetSourceFileType.
		/// </summary>
		private enum SourceFileType : int
		{
			Unspecified = 0,
			OpenExr = 5,
			Radiance = 4,
			Raw = 3,
			Tiff = 2,
			Jpeg = 1
		}

		/// <summary>
		/// Starts every option from defaults, except export settings, artist info and the two
		/// directories, which come from preferences; the two ArtistInfo copies start equal but are
		/// edited separately for JPEG and TIFF.
		/// </summary>
		public BatchRunner(MainForm mainForm, cBatchProgressControl progressControl)
		{
			this.mainForm = mainForm;
			this.progressControl = progressControl;
			batchControl = new cBatchControl();
			jpegSettings = new JpegExporterSettings();
			jpegArtistInfo = new ArtistInfo();
			tiffSettings = new TiffExportSettings();
			tiffArtistInfo = new ArtistInfo();
			UserPreferences settings = MainApplication.GetInstance().GetPreferences();
			this.jpegSettings.UpdateFrom(settings.JpegSettings);
			this.jpegArtistInfo.UpdateFrom(settings.Artist);
			this.tiffSettings.UpdateFrom(settings.TiffSettings);
			this.tiffArtistInfo.UpdateFrom(settings.Artist);
			sourceDirectory = settings.Batch.GetSourceDirectory();
			destinationDirectory = settings.Batch.GetDestinationDirectory();
			sourceFileType = SourceFileType.Unspecified;
			imagesPerSet = 1;
			autoAlign = false;
			deghostMode = 0;
			usePreset = false;
			saveFormat = 0;
			pauseAfterEach = false;
			selectedPreset = null;
		}

		/// <summary>
		/// In pause mode, saving the shown result also advances the batch, because
		/// SaveCurrentProject ends by calling ProcessNextSet.
		/// </summary>
		private void OnContinueClick(object sender, EventArgs e)
		{
			if (this.pauseAfterEach)
			{
				this.SaveCurrentProject();
			}
		}

		/// <summary>
		/// Leaves the current result unsaved; ProcessNextSet closes it and starts the next set.
		/// </summary>
		private void OnSkipClick(object sender, EventArgs e)
		{
			if (this.pauseAfterEach)
			{
				this.ProcessNextSet();
			}
		}

		/// <summary>
		/// All three buttons are disabled at once so that no further click arrives while stopping.
		/// In pause mode the batch ends here directly; otherwise OnProjectProcessed sees the flag
		/// after the current render.
		/// </summary>
		private void OnCancelClick(object sender, EventArgs e)
		{
			this.progressControl.Continue_Button.Enabled = false;
			this.progressControl.Skip_Button.Enabled = false;
			this.progressControl.Cancel_Button.Enabled = false;
			this.progressControl.Cancel_Button.Text = Translations.@_("Canceling");
			this.cancelRequested = true;
			if (this.pauseAfterEach)
			{
				this.ProcessNextSet();
			}
		}

		/// <summary>
		/// Does nothing when AreCommandsEnabled returns true, or when the dialog is closed without
		/// OK.
		/// </summary>
		public void StartBatch()
		{
			MainApplication application = MainApplication.GetInstance();
			this.app = application;
			if (!application.AreCommandsEnabled())
			{
				// A document with unsaved changes must be closed first; if it stays open, the
				// batch does not start.
				if (application.editRoomView.HasUnsavedChanges())
				{
					application.ActiveRoom = Room.Value2;
					if (!this.app.editRoomView.TryCloseModule())
					{
						BatchRunner.ShowBatchError(Translations.@_("Current document must be closed before creating a new batch."));
						return;
					}
				}
				UserPreferences settings = app.GetPreferences();
				this.sourceDirectory = settings.Batch.GetSourceDirectory();
				this.destinationDirectory = settings.Batch.GetDestinationDirectory();
				cOloDialog dialog = new cOloDialog();
				dialog.SetButtons(DialogButtons.Value2);
				dialog.SetContent(this.batchControl);
				dialog.SetIcon(DialogIcon.Value5);
				dialog.SetMessage(Translations.@_("Batch settings:"));
				dialog.SetTitle(Translations.@_("Batch"));
				dialog.SetResizable(true);
				// Loads the current options into the dialog; on OK they are read back below in the
				// same groups.
				batchControl.jpegExportControl.LoadSettings(this.jpegSettings);
				batchControl.jpegExportControl.LoadArtistInfo(this.jpegArtistInfo);
				this.batchControl.tiffExportControl.LoadSettings(this.tiffSettings);
				this.batchControl.tiffExportControl.LoadArtistInfo(this.tiffArtistInfo);
				this.batchControl.SetSourceDirectory(this.sourceDirectory);
				this.batchControl.SetSourceFileType((int)this.sourceFileType);
				this.batchControl.SetImagesPerSet(this.imagesPerSet);
				this.batchControl.SetAutoAlign(this.autoAlign);
				this.batchControl.SetDeghostMode(this.deghostMode);
				this.batchControl.SetUsePreset(this.usePreset);
				this.batchControl.SetDestinationDirectory(this.destinationDirectory);
				this.batchControl.SetSaveFormat(this.saveFormat);
				this.batchControl.SetPauseAfterEach(this.pauseAfterEach);
				this.batchControl.RefreshControls();
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					this.batchControl.jpegExportControl.SaveSettings(this.jpegSettings);
					this.batchControl.jpegExportControl.SaveArtistInfo(this.jpegArtistInfo);
					this.batchControl.tiffExportControl.SaveSettings(this.tiffSettings);
					this.batchControl.tiffExportControl.SaveArtistInfo(this.tiffArtistInfo);
					cBatchControl control = this.batchControl;
					this.sourceDirectory = control.GetSourceDirectory();
					this.sourceFileType = (SourceFileType)control.GetSourceFileType();
					this.imagesPerSet = control.GetImagesPerSet();
					this.autoAlign = control.GetAutoAlign();
					this.deghostMode = control.GetDeghostMode();
					this.usePreset = control.GetUsePreset();
					this.destinationDirectory = control.GetDestinationDirectory();
					this.saveFormat = control.GetSaveFormat();
					this.pauseAfterEach = control.GetPauseAfterEach();
					ProjectPreset preset = control.GetSelectedPreset();
					this.selectedPreset = preset;
					SourceFileType fileType = this.sourceFileType;
					// Checks run in this order: file type, deghost mode, save format, then preset.
					// The first bad value throws, and nothing is saved or started.
					if (fileType == SourceFileType.Unspecified || fileType == SourceFileType.OpenExr || fileType == SourceFileType.Radiance || fileType == SourceFileType.Raw || fileType == SourceFileType.Tiff || fileType == SourceFileType.Jpeg)
					{
						int mode = deghostMode;
						if (mode == 0 || mode == 1 || mode == 2)
						{
							int format = saveFormat;
							if (format == 0 || format == 1)
							{
								if (this.usePreset && preset == null)
								{
									throw new InvalidOperationError(Translations.InternalError, "fSelectedPreset cannot be null when fUsePreset is true.", 206, "XXXOLOZUknkcjDidXrOLOXXX", "Wed Oct 23 15:23:54 2019", "XXXOLOSCoTuLIuBEWjQQqcZYAGIrjokaeNPYLcsillCPzHfKHoCdMdBkpVeHyRxccSOOLOXXX");
								}
								// Only the two directories are written to preferences; the other
								// options live on in this object.
								settings.Batch.SetSourceDirectory(this.sourceDirectory);
								settings.Batch.SetDestinationDirectory(this.destinationDirectory);
								app.SavePreferences();
								this.LoadImageSets();
								MainApplication.LogEntry("Batch", "Run");
								return;
							}
							throw new InvalidOperationError(Translations.InternalError, "fSaveFormat has an invalid value.", 201, "XXXOLOZUknkcjDidXrOLOXXX", "Wed Oct 23 15:23:54 2019", "XXXOLOSCoTuLIuBEWjQQqcZYAGIrjokaeNPYLcsillCPzHfKHoCdMdBkpVeHyRxccSOOLOXXX");
						}
						else
						{
							throw new InvalidOperationError(Translations.InternalError, "fDeGhostMode has an invalid value.", 196, "XXXOLOZUknkcjDidXrOLOXXX", "Wed Oct 23 15:23:54 2019", "XXXOLOSCoTuLIuBEWjQQqcZYAGIrjokaeNPYLcsillCPzHfKHoCdMdBkpVeHyRxccSOOLOXXX");
						}
					}
					else
					{
						throw new InvalidOperationError(Translations.InternalError, "fSrcFileTypeFilter has an invalid value.", 191, "XXXOLOZUknkcjDidXrOLOXXX", "Wed Oct 23 15:23:54 2019", "XXXOLOSCoTuLIuBEWjQQqcZYAGIrjokaeNPYLcsillCPzHfKHoCdMdBkpVeHyRxccSOOLOXXX");
					}
				}
			}
		}

		private void LoadImageSets()
		{
			List<string> list = new List<string>();
			try
			{
				// Any exception while listing the directory is reported as a single error, and the
				// batch does not start.
				foreach (FileInfo fileInfo in new DirectoryInfo(this.sourceDirectory).GetFiles())
				{
					list.Add(FileHelper.GetFullPath(Path.Combine(fileInfo.DirectoryName, fileInfo.Name)));
				}
			}
			catch (Exception)
			{
				BatchRunner.ShowBatchError(Translations.@_("Cannot read source directory contents."));
				return;
			}
			if (!this.app.AreCommandsEnabled())
			{
				// Natural order keeps numbered names in sequence, e.g. IMG2 before IMG10, so sets
				// are formed from neighbouring names.
				NaturalStringComparer.SortNaturally(list);
				List<ImageFile> files = new List<ImageFile>();
				foreach (string current in list)
				{
					ImageFile imageFile = this.app.CreateImageFile(current);
					// Unspecified accepts JPEG, TIFF and low dynamic raw files, but Radiance and
					// OpenEXR only when that type is chosen. A file that matches no case is
					// disposed at once.
					if (imageFile != null && imageFile is JpegImageFile && (this.sourceFileType == SourceFileType.Unspecified || this.sourceFileType == SourceFileType.Jpeg))
					{
						files.Add(imageFile);
						continue;
					}
					if (imageFile != null && imageFile is TiffImageFile && (this.sourceFileType == SourceFileType.Unspecified || this.sourceFileType == SourceFileType.Tiff))
					{
						files.Add(imageFile);
						continue;
					}
					if (imageFile != null && imageFile is LowDynamicRawFile && (this.sourceFileType == SourceFileType.Unspecified || this.sourceFileType == SourceFileType.Raw))
					{
						files.Add(imageFile);
						continue;
					}
					if (imageFile != null && imageFile is RadianceImageFile && this.sourceFileType == SourceFileType.Radiance)
					{
						files.Add(imageFile);
						continue;
					}
					if (imageFile != null && imageFile is OpenExrImageFile && this.sourceFileType == SourceFileType.OpenExr)
					{
						files.Add(imageFile);
						continue;
					}
					imageFile?.Dispose();
				}
				// Names the type that was searched for; Unspecified uses the generic word.
				if (files.Count == 0)
				{
					string typeName;
					switch (this.sourceFileType)
					{
					case SourceFileType.OpenExr:
						typeName = "OpenEXR";
						break;
					case SourceFileType.Radiance:
						typeName = "Radiance";
						break;
					case SourceFileType.Raw:
						typeName = Translations.@_("RAW");
						break;
					case SourceFileType.Tiff:
						typeName = "TIFF";
						break;
					case SourceFileType.Jpeg:
						typeName = "JPEG";
						break;
					default:
						typeName = Translations.@_("image");
						break;
					}
					BatchRunner.ShowBatchError(string.Format(Translations.@_("Source directory does not contain any {0} files."), typeName));
					return;
				}
				SourceFileType fileType = this.sourceFileType;
				// Radiance and OpenEXR sources are processed one file per set, whatever count the
				// dialog gave.
				if (fileType == SourceFileType.Radiance || fileType == SourceFileType.OpenExr)
				{
					this.imagesPerSet = 1;
				}
				int minimumCount = this.imagesPerSet;
				if (files.Count < minimumCount)
				{
					BatchRunner.ShowBatchError(string.Format(Translations.@_("Source directory must contain at least {0} image files."), minimumCount));
					files.ForEach(file => file.Dispose());
					return;
				}
				int setSize = this.imagesPerSet;
				// Example: 9 files at 3 per set pass and give 3 sets, while 10 files fail here.
				// The files are disposed on failure because no set will own them.
				if (files.Count % setSize != 0)
				{
					BatchRunner.ShowBatchError(string.Format(Translations.@_("The number of image files in source directory is not a multiple of {0}."), setSize));
					files.ForEach(file => file.Dispose());
					return;
				}
				this.imageSets = new List<List<ImageFile>>();
				// Sets take consecutive files: with 3 per set, set 1 gets files 3, 4 and 5
				// (zero-based).
				int setCount = files.Count / this.imagesPerSet;
				for (int j = 0; j < setCount; j++)
				{
					List<ImageFile> imageSet = new List<ImageFile>();
					for (int k = 0; k < this.imagesPerSet; k++)
					{
						imageSet.Add(files[this.imagesPerSet * j + k]);
					}
					this.imageSets.Add(imageSet);
				}
				this.progressControl.Batch_ProgressBar.Value = 0;
				this.progressControl.Continue_Button.Enabled = false;
				this.progressControl.Skip_Button.Enabled = false;
				this.progressControl.Cancel_Button.Enabled = true;
				this.progressControl.Cancel_Button.Text = Translations._p("Dialog button", "Cancel");
				// Handlers are added for each run and removed when ProcessNextSet ends the batch,
				// so they never stack up across runs.
				this.progressControl.Continue_Button.Click += this.OnContinueClick;
				this.progressControl.Skip_Button.Click += this.OnSkipClick;
				this.progressControl.Cancel_Button.Click += this.OnCancelClick;
				this.mainForm.SetBatchProgressVisible(true);
				// Resets the run state before the first set; a null currentProject makes
				// ProcessNextSet skip teardown.
				this.currentSetIndex = 0;
				this.cancelRequested = false;
				this.hasError = false;
				this.errorMessage = null;
				this.currentProject = null;
				this.ProcessNextSet();
			}
		}

		/// <summary>
		/// Called after every set ends, whether by save, skip, failure or cancel, and also to start
		/// the first set.
		/// </summary>
		private void ProcessNextSet()
		{
			FileErrorInfo errorInfo = null;
			if (this.currentProject != null)
			{
				// Unhooks the handler before closing, so a late change from the old project cannot
				// reach OnProjectProcessed.
				this.currentProject.Engine.GetLevel(0).RemoveChanged(this.OnProjectProcessed);
				this.app.editRoomView.CloseModule(true);
				this.currentProject = null;
				GC.Collect();
			}
			this.progressControl.Continue_Button.Enabled = false;
			this.progressControl.Skip_Button.Enabled = false;
			// An error or cancel skips the remaining sets and falls through to the cleanup below.
			if (!this.hasError && !this.cancelRequested)
			{
				int index = this.currentSetIndex;
				if (index < this.imageSets.Count)
				{
					// The index advances before the project is built, so currentSetIndex is 1
					// while set 0 is processed.
					int next = index + 1;
					this.currentSetIndex = next;
					List<ImageFile> imageSet = this.imageSets[next - 1];
					this.currentProject = null;
					// A single file becomes a project directly; low and high dynamic range files
					// use different factory calls.
					if (imageSet.Count == 1)
					{
						try
						{
							if (imageSet[0] is LowDynamicImageFile)
							{
								this.currentProject = HdrProject.CreateFromBatch(true, true, 100, (LowDynamicImageFile)imageSet[0]);
							}
							else if (imageSet[0] is HighDynamicImageFile)
							{
								this.currentProject = HdrProject.CreateFromHdriFile(true, true, 100, (HighDynamicImageFile)imageSet[0]);
							}
							else
							{
								throw new InvalidOperationError(Translations.InternalError, "Cannot create module from unsupported file type.", 470, "XXXOLOZUknkcjDidXrOLOXXX", "Wed Oct 23 15:23:54 2019", "XXXOLODAueVXxTgqzlVtjvCSziAlHIxPKwgSkFGMnLClgTBYEugLkrcOLOXXX");
							}
						}
						catch (OutOfMemoryError)
						{
							this.Fail(Translations.@_("Cannot create project. Not enough memory to complete operation."));
							return;
						}
					}
					else
					{
						List<ImageItem> items = new List<ImageItem>();
						foreach (ImageFile current in imageSet)
						{
							errorInfo = null;
							// Each file of a multi-image set is opened and checked before any
							// project is built; the first unreadable file fails the batch.
							current.OpenFile(true, ErrorHandlingMode.Value1, ref errorInfo);
							if (errorInfo.Category != FileErrorCategory.Value0)
							{
								this.Fail(string.Format(Translations.@_("Error reading file: '{0}'."), current.GetSourcePath()) + " " + errorInfo.Details);
								return;
							}
							if (current.IsCorrupted() || current.IsInaccessible())
							{
								this.Fail(string.Format(Translations.@_("Error reading file: '{0}'."), current.GetSourcePath()));
								return;
							}
							ImageItem item = new ImageItem(current);
							items.Add(item);
						}
						ImageSelection selection = new ImageSelection(new ChangeNotifier());
						selection.AddImages(items);
						selection.SetAutoAlign(this.autoAlign);
						// The deghost mode was checked earlier to be 0 to 2.
						selection.SetDeghostMode(this.deghostMode);
						// The selection's own description says why it is not ready.
						if (!selection.IsReady())
						{
							this.Fail(Translations.@_("Cannot create project.") + " " + selection.GetDescription());
							return;
						}
						this.currentProject = null;
						try
						{
							this.currentProject = HdrProject.CreateFromLightroom(true, true, 100, selection);
						}
						catch (OutOfMemoryError)
						{
							this.Fail(Translations.@_("Cannot create project. Not enough memory to complete operation."));
							return;
						}
					}
					if (this.currentProject != null)
					{
						// The level 0 change event drives OnProjectProcessed, which continues the
						// batch after processing.
						this.currentProject.Engine.GetLevel(0).AddChanged(this.OnProjectProcessed);
						this.app.ActiveRoom = Room.Value2;
						// If binding fails, the handler is removed and the project disposed before
						// failing, so nothing still refers to it.
						if (!this.app.editRoomView.BindModule(this.currentProject))
						{
							this.currentProject.Engine.GetLevel(0).RemoveChanged(this.OnProjectProcessed);
							IDisposable project = this.currentProject;
							if (project != null)
							{
								project.Dispose();
							}
							this.currentProject = null;
							GC.Collect();
							this.Fail(Translations.@_("Cannot create project."));
						}
					}
					else
					{
						// The project file could not be created: the batch ends with this set.
						this.Fail(Translations.@_("Cannot create project."));
					}
					return;
				}
			}
			// End of batch: the handlers are removed, the progress panel is hidden, and every file
			// of every set is disposed, including sets never started.
			this.progressControl.Continue_Button.Click -= this.OnContinueClick;
			this.progressControl.Skip_Button.Click -= this.OnSkipClick;
			this.progressControl.Cancel_Button.Click -= this.OnCancelClick;
			this.mainForm.SetBatchProgressVisible(false);
			foreach (List<ImageFile> imageSet in this.imageSets)
			{
				for (int i = 0; i < imageSet.Count; i++)
				{
					object file = imageSet[i];
					if (file != null)
					{
						IDisposable disposable = (IDisposable)file;
						disposable.Dispose();
					}
					imageSet[i] = null;
				}
			}
			this.imageSets = null;
			// A cancelled run ends without a message; only an error or a success is reported.
			if (this.hasError)
			{
				BatchRunner.ShowBatchError(this.errorMessage);
			}
			else if (!this.cancelRequested)
			{
				MessageDialog.ShowInformation(Translations.@_("The batch completed successfully."), Translations.@_("Batch completed"));
			}
		}

		private void OnProjectProcessed(object sender, EventArgs e)
		{
			// The handler may be raised off the UI thread; it then reposts itself to the edit
			// room's thread with the same arguments before it touches any control.
			EditRoom editRoom = this.app.editRoomView;
			if (editRoom.InvokeRequired)
			{
				object[] args = new object[]
				{
					sender,
					e
				};
				editRoom.BeginInvoke(new EventHandler(this.OnProjectProcessed), args);
				return;
			}
			// Marks the midpoint of the current set's share. Example with 4 sets, on the second:
			// (2*2000-1000)/8 = 375; SaveCurrentProject then sets 500, and the last set ends at
			// 1000.
			this.progressControl.Batch_ProgressBar.Value = (this.currentSetIndex * 2000 - 1000) / (this.imageSets.Count * 2);
			// State Value3 on level 0 is treated as failure; the renderer's label, if any, is
			// added to the message.
			if (this.currentProject.GetRenderer().GetState(0) == LevelState.Value3)
			{
				string text = Translations.@_("Cannot create project.") + " ";
				if (!string.IsNullOrEmpty(this.currentProject.GetRenderer().GetLabel(0)))
				{
					text += this.currentProject.GetRenderer().GetLabel(0);
				}
				this.hasError = true;
				this.errorMessage = text;
				this.ProcessNextSet();
				return;
			}
			if (this.cancelRequested)
			{
				this.ProcessNextSet();
				return;
			}
			// The preset is applied only after a successful render, never after a cancel.
			if (this.usePreset)
			{
				this.currentProject.ApplyPreset(this.selectedPreset);
			}
			if (!this.pauseAfterEach)
			{
				editRoom.photoView.Refresh();
			}
			if (!this.pauseAfterEach)
			{
				// Without pausing, the result stays shown for up to 15 waits of 100 ms, 1.5 s in
				// all; the wait ends early on cancel.
				int waitCount = 0;
				while (!this.cancelRequested)
				{
					Thread.Sleep(100);
					waitCount++;
					if (waitCount >= 15)
					{
						break;
					}
				}
			}
			if (this.cancelRequested)
			{
				this.ProcessNextSet();
				return;
			}
			if (!this.pauseAfterEach)
			{
				this.SaveCurrentProject();
				return;
			}
			// In pause mode the result stays on screen, and the batch resumes only through
			// Continue, Skip or Cancel.
			this.progressControl.Continue_Button.Enabled = true;
			this.progressControl.Skip_Button.Enabled = true;
		}

		private void SaveCurrentProject()
		{
			FileErrorInfo errorInfo = null;
			// The output is named after the first file of the current set; currentSetIndex - 1 is
			// that set's position.
			string fileTitle = this.imageSets[this.currentSetIndex - 1][0].GetSourceBaseName();
			// Adds a separator unless the destination already ends with one, so both forms of the
			// directory give the same base path.
			string basePath = this.destinationDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()) ? (this.destinationDirectory + fileTitle) : (this.destinationDirectory + Path.DirectorySeparatorChar + fileTitle);
			FileFormat format = null;
			switch (this.saveFormat)
			{
			case 0:
				format = new JpegFileFormat();
				break;
			case 1:
				format = new TiffSaveFormat();
				break;
			}
			string savedPath;
			string extension = format.GetExtensions()[0];
			string suffix = this.currentProject.GetFileSuffix();
			savedPath = null;
			// ChooseSavePath combines the base path, the project suffix and the format's first
			// extension into savedPath; a non-zero error category fails the batch instead of
			// saving.
			errorInfo = FileHelper.ChooseSavePath(basePath, suffix, extension, ErrorHandlingMode.Value1, format, ref savedPath);
			if (errorInfo.Category != FileErrorCategory.Value0)
			{
				string text = Translations.@_("Error saving file.") + " " + errorInfo.Details;
				this.hasError = true;
				this.errorMessage = text;
				this.ProcessNextSet();
				return;
			}
			// JPEG goes through ExportProject with the JPEG settings and TIFF through ExportImage
			// with the TIFF settings; each uses its own artist info copy.
			switch (this.saveFormat)
			{
			case 0:
				this.currentProject.ExportProject(savedPath, this.jpegSettings, this.jpegArtistInfo, false);
				break;
			case 1:
				this.currentProject.ExportImage(savedPath, this.tiffSettings, this.tiffArtistInfo, false);
				break;
			}
			// Marks the finished set's full share, e.g. 2 of 4 sets gives 4000/8 = 500.
			this.progressControl.Batch_ProgressBar.Value = this.currentSetIndex * 2000 / (this.imageSets.Count * 2);
			this.ProcessNextSet();
		}

		/// <summary>
		/// Records the message and lets ProcessNextSet end the batch, which shows the message after
		/// cleanup.
		/// </summary>
		private void Fail(string message)
		{
			this.hasError = true;
			this.errorMessage = message;
			this.ProcessNextSet();
		}

		/// <summary>
		/// The details block is added only for a non-empty message, so a null or empty message
		/// shows just the generic line.
		/// </summary>
		private static void ShowBatchError(string message)
		{
			string text = Translations.@_("Error during batch processing.");
			if (!string.IsNullOrEmpty(message))
			{
				text += Environment.NewLine;
				text += Environment.NewLine;
				text += Translations.@_("More info:") + Environment.NewLine;
				text += message + Environment.NewLine;
			}
			MessageDialog.ShowWarning(text, Translations.@_("Batch error"));
		}
	}
}

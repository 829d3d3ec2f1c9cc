/*
 * Builds a tone-mapping project document from a renderer engine, a stack of source images and
 * three integer settings, all attached as child nodes and tracked by the history owner. The
 * factories either fill the stack from a Lightroom selection, a batch image or an HDRI file and
 * then save a new project file, or load a saved one. On a failed save or load they dispose the
 * project and return null; on success they record whether stack image 0 is raw. While a saved file
 * loads, SuppressRefresh keeps history changes from marking the document dirty, and version 1 raw
 * projects get a brightness and contrast shift. Presets are applied to a clone of the engine that
 * keeps the current white point, and the rendered output can be exported in two formats through a
 * save dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Ui;
using App.Color;
using OloLocalize;

namespace App.Presets
{
	/// <summary>
	/// Subclasses change the saved file name and the kind passed to the loader by overriding
	/// GetFileSuffix and GetDocumentKind. The factories here always construct the base type.
	/// </summary>
	internal class HdrProject : ImageDocument
	{
		/// <summary>
		/// Holds the source image stack. Item 0 supplies the base path for new project files and
		/// the path checked for a raw source.
		/// </summary>
		public HdrStackDocument HdrParams;

		/// <summary>
		/// Stores an ExifOrientation value as an int.
		/// </summary>
		public IntProperty Orientation;

		/// <summary>
		/// Compared in IsEquivalentTo and logged by the factories. 0 means off.
		/// </summary>
		public IntProperty AutoAlign;

		public IntProperty DeGhost;

		/// <summary>
		/// Null after ReleaseEngine, and GetRenderer then returns null.
		/// </summary>
		public HdrRenderer Engine;

		/// <summary>
		/// While true, OnHistoryChanged neither dirties the document nor autosaves.
		/// </summary>
		protected bool SuppressRefresh;

		/// <summary>
		/// Set by UpdateRawSourceFlag and read by ApplyAutoAdjust and IsRawSource.
		/// </summary>
		private bool isRawSource;

		protected HdrProject([MarshalAs(UnmanagedType.U1)] bool pHistorySupport, [MarshalAs(UnmanagedType.U1)] bool pUndoSupport, int pMaxUndoLevel)
		: base("HDRModule", pHistorySupport, pUndoSupport, pMaxUndoLevel)
		{
			// If any step throws, constructed stays false, the finally block disposes the partly
			// built base, and the exception still propagates.
			bool constructed = false;
			try
			{
				SuppressRefresh = false;
				// The engine is created and registered before owner.Start, which is handed the
				// engine as the node it tracks.
				Engine = new HdrRenderer(owner, 2, this);
				Append(Engine);
				HdrParams = new HdrStackDocument("HDRParams", null);
				Append(HdrParams);
				// Orientation starts at 1.
				Orientation = new IntProperty("Orientation", 1, null);
				Append(Orientation);
				AutoAlign = new IntProperty("AutoAlignMode", 0, null);
				Append(AutoAlign);
				DeGhost = new IntProperty("DeGhostMode", 0, null);
				Append(DeGhost);
				Append(owner);
				owner.Start(Engine);
				// From here on, every history change reaches OnHistoryChanged.
				owner.AddChangedListener(OnHistoryChanged);
				isRawSource = false;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Detaches the engine before disposing it and then clears the field, so a second call does
		/// nothing.
		/// </summary>
		private void ReleaseEngine()
		{
			HdrRenderer engine = Engine;
			if (engine != null)
			{
				RemoveChild(engine);
				((IDisposable)Engine)?.Dispose();
				Engine = null;
			}
		}

		/// <summary>
		/// CreateProjectFile adds this to the base path when it chooses the save name.
		/// </summary>
		public virtual string GetFileSuffix()
		{
			return "-HDR";
		}

		public static string GetHdrProjectName()
		{
			return "HDRProject";
		}

		protected override string GetDocumentKind()
		{
			return GetHdrProjectName();
		}

		public override ImagePyramid GetRenderer()
		{
			return Engine;
		}

		/// <summary>
		/// Collects the path of every stack image in stack order. An empty stack gives an empty
		/// list.
		/// </summary>
		protected override List<string> GetTempFiles()
		{
			List<string> list = new List<string>();
			int count = HdrParams.Stack.GetChildCount();
			for (int i = 0; i < count; i++)
			{
				string item = HdrParams.Stack.GetItem(i).ImageProperty.GetPathValue();
				list.Add(item);
			}
			return list;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsEquivalentTo(ImageDocument document)
		{
			if (!(document is HdrProject other))
			{
				return false;
			}
			if (DocumentFile != null)
			{
				ProjectFile otherFile = other.DocumentFile;
				if (otherFile != null)
				{
					if (DocumentFile.GetSourcePath() != otherFile.GetSourcePath())
					{
						return false;
					}
					if (!HdrParams.IsSameAs(other.HdrParams))
					{
						return false;
					}
					if (AutoAlign.GetIntValue() != other.AutoAlign.GetIntValue())
					{
						return false;
					}
					if (DeGhost.GetIntValue() != other.DeGhost.GetIntValue())
					{
						return false;
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Saves the project file beside basePath with this type's suffix and the first extension
		/// of the project file type. Status Value0 and Value7 both count as success. Only then does the
		/// document take the saved path and raise the loaded event.
		/// </summary>
		protected FileErrorInfo CreateProjectFile(string basePath, ErrorHandlingMode errorMode)
		{
			ProjectFileType fileType = new ProjectFileType(MainApplication.GetInstance());
			string extension = fileType.GetExtensions()[0];
			string suffix = GetFileSuffix();
			string savedPath = null;
			FileErrorInfo result = FileHelper.ChooseSavePath(basePath, suffix, extension, errorMode, fileType, ref savedPath);
			FileErrorCategory status = result.Category;
			if (status == FileErrorCategory.Value0 || status == FileErrorCategory.Value7)
			{
				// The as cast leaves DocumentFile null if CreateFile returns some other file type.
				DocumentFile = fileType.CreateFile(savedPath) as ProjectFile;
				RaiseFileLoaded();
			}
			return result;
		}

		/// <summary>
		/// Reads image 0 of the selection for the camera name and orientation, so the selection
		/// needs an image at that index.
		/// </summary>
		public static HdrProject CreateFromLightroom([MarshalAs(UnmanagedType.U1)] bool historySupport, [MarshalAs(UnmanagedType.U1)] bool undoSupport, int maxUndoLevel, ImageSelection selection)
		{
			bool dirty = true;
			HdrProject project = new HdrProject(historySupport, undoSupport, maxUndoLevel);
			project.HdrParams.AddSorted(selection);
			// A newly built project is always dirty. The event fires only if the flag was still
			// false.
			if (project.DirtyFlag != dirty)
			{
				project.DirtyFlag = true;
				project.RaiseDirtyChanged();
			}
			string cameraName = selection.GetImage(0).DisplayName;
			if (!string.IsNullOrEmpty(cameraName))
			{
				MainApplication.SetCameraName(cameraName);
			}
			project.Orientation.SetIntValue((int)selection.GetImage(0).Orientation);
			// The selection's auto-align setting turns auto-align on (1). Otherwise it stays off (0).
			int value = selection.GetAutoAlign() ? 1 : 0;
			project.AutoAlign.SetIntValue(value);
			// De-ghost mode 1 or 2 is taken over as it is. Any other value gives 0.
			switch (selection.GetDeghostMode())
			{
			case 2:
				project.DeGhost.SetIntValue(2);
				break;
			case 1:
				project.DeGhost.SetIntValue(1);
				break;
			default:
				project.DeGhost.SetIntValue(0);
				break;
			}
			string basePath;
			// An export selection with an output folder saves into that folder under the name
			// FromLightroom. For example, "C:\Out" and "C:\Out\" both give "C:\Out\FromLightroom".
			// Otherwise the project is saved beside the first stack image.
			if (selection.IsExport && !string.IsNullOrEmpty(selection.OutputFolder))
			{
				string folder = selection.OutputFolder.Trim();
				basePath = (folder.EndsWith("\\") ? (folder + "FromLightroom") : (folder + "\\FromLightroom"));
			}
			else
			{
				StackImageItem firstItem = project.HdrParams.Stack.GetChild(0) as StackImageItem;
				basePath = firstItem.ImageProperty.GetPathValue();
			}
			// The base path is passed on without an extension, and CreateProjectFile adds the
			// suffix and extension. On a status other than Value0 or Value7 the half-built project
			// is disposed here, so the caller gets null and has nothing to release.
			FileErrorCategory status = project.CreateProjectFile(basePath, ErrorHandlingMode.Value2).Category;
			if (status != FileErrorCategory.Value0 && status != FileErrorCategory.Value7)
			{
				((IDisposable)project)?.Dispose();
				return null;
			}
			// Runs only once the project file exists. It also sets WorkingPath from stack image 0.
			project.UpdateRawSourceFlag();
			// An export selection marks the project as an export with temporary files to clean up.
			// GetTempFiles supplies those paths.
			if (selection.IsExport)
			{
				project.IsExport = true;
				project.NeedsTempCleanup = true;
			}
			// Logging happens only on success, so failed creations leave no ToneMap entries.
			MainApplication.LogEntry("Project", "ToneMap");
			MainApplication.LogEntry("Project ToneMap From", "HDR Builder");
			int imageCount = project.HdrParams.Stack.GetChildCount();
			MainApplication.LogEntry("Project ToneMap Image Count", imageCount.ToString());
			int deGhost = project.DeGhost.GetIntValue();
			MainApplication.LogEntry("Project ToneMap DeGhost", deGhost.ToString());
			int autoAlign = project.AutoAlign.GetIntValue();
			MainApplication.LogEntry("Project ToneMap AutoAlign", autoAlign.ToString());
			return project;
		}

		/// <summary>
		/// Camera name and orientation come from the source's metadata. Auto-align and de-ghost
		/// keep their constructor value 0, and the base path is always the first stack image.
		/// </summary>
		public static HdrProject CreateFromBatch([MarshalAs(UnmanagedType.U1)] bool historySupport, [MarshalAs(UnmanagedType.U1)] bool undoSupport, int maxUndoLevel, LowDynamicImageFile source)
		{
			bool dirty = true;
			HdrProject project = new HdrProject(historySupport, undoSupport, maxUndoLevel);
			project.HdrParams.AddFromItemSource(source);
			if (project.DirtyFlag != dirty)
			{
				project.DirtyFlag = true;
				project.RaiseDirtyChanged();
			}
			string cameraName = source.GetMetaData().GetCameraName();
			if (!string.IsNullOrEmpty(cameraName))
			{
				MainApplication.SetCameraName(cameraName);
			}
			project.Orientation.SetIntValue((int)source.GetMetaData().GetOrientation());
			StackImageItem firstItem = project.HdrParams.Stack.GetChild(0) as StackImageItem;
			string basePath = firstItem.ImageProperty.GetPathValue();
			FileErrorCategory status = project.CreateProjectFile(basePath, ErrorHandlingMode.Value2).Category;
			if (status != FileErrorCategory.Value0 && status != FileErrorCategory.Value7)
			{
				((IDisposable)project)?.Dispose();
				return null;
			}
			project.UpdateRawSourceFlag();
			MainApplication.LogEntry("Project", "ToneMap");
			MainApplication.LogEntry("Project ToneMap From", "LDRI File");
			int imageCount = project.HdrParams.Stack.GetChildCount();
			MainApplication.LogEntry("Project ToneMap Image Count", imageCount.ToString());
			return project;
		}

		public static HdrProject CreateFromProjectFile([MarshalAs(UnmanagedType.U1)] bool historySupport, [MarshalAs(UnmanagedType.U1)] bool undoSupport, int maxUndoLevel, SerializedFile file)
		{
			HdrProject project = new HdrProject(historySupport, undoSupport, maxUndoLevel);
			project.LoadFile(file.GetSourcePath());
			int version = 0;
			// Set only around the load. History changes made while the file is read skip
			// OnHistoryChanged, so a freshly loaded project does not start dirty.
			project.SuppressRefresh = true;
			FileErrorInfo error = null;
			file.LoadAndAddToRecent(project, project.GetDocumentKind(), project.GetChannelCount(), ref version, ErrorHandlingMode.Value2, ref error);
			project.SuppressRefresh = false;
			// The error info is read without a null check. LoadAndAddToRecent must set it.
			FileErrorCategory status = error.Category;
			if (status != FileErrorCategory.Value0 && status != FileErrorCategory.Value7)
			{
				((IDisposable)project)?.Dispose();
				return null;
			}
			// Marks the project as coming from an existing file rather than a new one.
			project.IsNew = false;
			project.UpdateRawSourceFlag();
			// Runs after UpdateRawSourceFlag, because the adjustment depends on that flag.
			project.ApplyAutoAdjust(version);
			MainApplication.LogEntry("Project", "ToneMap");
			MainApplication.LogEntry("Project ToneMap From", "Project File");
			int imageCount = project.HdrParams.Stack.GetChildCount();
			MainApplication.LogEntry("Project ToneMap Image Count", imageCount.ToString());
			int deGhost = project.DeGhost.GetIntValue();
			MainApplication.LogEntry("Project ToneMap DeGhost", deGhost.ToString());
			int autoAlign = project.AutoAlign.GetIntValue();
			MainApplication.LogEntry("Project ToneMap AutoAlign", autoAlign.ToString());
			return project;
		}

		/// <summary>
		/// No camera name is set, and orientation is fixed at 1, the same value the constructor
		/// gives.
		/// </summary>
		public static HdrProject CreateFromHdriFile([MarshalAs(UnmanagedType.U1)] bool historySupport, [MarshalAs(UnmanagedType.U1)] bool undoSupport, int maxUndoLevel, HighDynamicImageFile source)
		{
			bool dirty = true;
			HdrProject project = new HdrProject(historySupport, undoSupport, maxUndoLevel);
			project.HdrParams.AddFromFile(source);
			if (project.DirtyFlag != dirty)
			{
				project.DirtyFlag = true;
				project.RaiseDirtyChanged();
			}
			project.Orientation.SetIntValue(1);
			StackImageItem firstItem = project.HdrParams.Stack.GetChild(0) as StackImageItem;
			string basePath = firstItem.ImageProperty.GetPathValue();
			FileErrorCategory status = project.CreateProjectFile(basePath, ErrorHandlingMode.Value2).Category;
			if (status != FileErrorCategory.Value0 && status != FileErrorCategory.Value7)
			{
				((IDisposable)project)?.Dispose();
				return null;
			}
			project.UpdateRawSourceFlag();
			MainApplication.LogEntry("Project", "ToneMap");
			MainApplication.LogEntry("Project ToneMap From", "HDRI File");
			int imageCount = project.HdrParams.Stack.GetChildCount();
			MainApplication.LogEntry("Project ToneMap Image Count", imageCount.ToString());
			return project;
		}

		protected void UpdateRawSourceFlag()
		{
			// Only stack item 0 is checked. A null result from CreateImageFile, or any type other
			// than LowDynamicRawFile, leaves the flag false.
			string path = HdrParams.Stack.GetItem(0).ImageProperty.GetPathValue();
			WorkingPath = path;
			ImageFile imageFile = MainApplication.GetInstance().CreateImageFile(path);
			if (imageFile != null)
			{
				int raw = (imageFile is LowDynamicRawFile) ? 1 : 0;
				isRawSource = ((uint)raw != 0);
			}
			else
			{
				isRawSource = false;
			}
		}

		/// <summary>
		/// Applies only to version 1 files built from raw sources. Brightness drops by 50 and
		/// contrast by 30, clamped at -200 and -100. For example, brightness -120 becomes -170, and
		/// -160 jumps straight to -200. Every history level and the live engine are shifted the
		/// same way.
		/// </summary>
		protected void ApplyAutoAdjust(int version)
		{
			if (version != 1 || !isRawSource)
			{
				return;
			}
			// Every history level is visited by index. Each level's node must contain
			// FloatProperty nodes with the full ids Brightness and Contrast, or the casts or calls
			// fail.
			for (int i = 0; i < owner.LevelCount; i++)
			{
				HistoryLevel level = owner.GetLevel(i);
				FloatProperty brightness = (FloatProperty)level.Node.FindByFullId("Brightness");
				if (brightness.GetFloatValue() < -150f)
				{
					brightness.SetFloatValue(-200f);
				}
				else
				{
					brightness.SetFloatValue((float)((double)brightness.GetFloatValue() - 50.0));
				}
				FloatProperty contrast = (FloatProperty)level.Node.FindByFullId("Contrast");
				// The threshold is strict. Contrast -70 is not below it and drops to -100 by
				// subtraction, -60 becomes -90, and -80 jumps straight to -100.
				if (contrast.GetFloatValue() < -70f)
				{
					contrast.SetFloatValue(-100f);
				}
				else
				{
					contrast.SetFloatValue((float)((double)contrast.GetFloatValue() - 30.0));
				}
			}
			// The live engine's own brightness and contrast are shifted apart from the history
			// levels, by the same rule.
			FloatProperty engineBrightness = Engine.BrightnessLevel;
			if (engineBrightness.GetFloatValue() < -150f)
			{
				engineBrightness.SetFloatValue(-200f);
			}
			else
			{
				engineBrightness.SetFloatValue((float)((double)engineBrightness.GetFloatValue() - 50.0));
			}
			FloatProperty engineContrast = Engine.ContrastLevel;
			if (engineContrast.GetFloatValue() < -70f)
			{
				engineContrast.SetFloatValue(-100f);
			}
			else
			{
				engineContrast.SetFloatValue((float)((double)engineContrast.GetFloatValue() - 30.0));
			}
		}

		/// <summary>
		/// The orientation is stored in Orientation. The document is marked dirty and autosaved only when
		/// the value actually changes.
		/// </summary>
		public void SetOrientation(ExifOrientation orientation)
		{
			// The dirty event fires only on a false-to-true change, while UpdateAutoSave runs on
			// every real change of value.
			if (Orientation.GetIntValue() != (int)orientation)
			{
				Orientation.SetIntValue((int)orientation);
				if (!DirtyFlag)
				{
					DirtyFlag = true;
					RaiseDirtyChanged();
				}
				UpdateAutoSave();
			}
		}

		public ExifOrientation GetOrientation()
		{
			return (ExifOrientation)Orientation.GetIntValue();
		}

		/// <summary>
		/// Registered with owner in the constructor. It runs for each history change outside a
		/// load.
		/// </summary>
		private void OnHistoryChanged(object sender, EventArgs e)
		{
			if (SuppressRefresh)
			{
				return;
			}
			if (!DirtyFlag)
			{
				DirtyFlag = true;
				RaiseDirtyChanged();
			}
			UpdateAutoSave();
		}

		/// <summary>
		/// Needs DocumentFile to be set. The dialog opens in that file's folder with its name
		/// filled in.
		/// </summary>
		public void ShowSaveDialog()
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.FileName = DocumentFile.GetSourceName();
			saveFileDialog.InitialDirectory = Path.GetDirectoryName(DocumentFile.GetSourcePath());
			saveFileDialog.Filter = ExrExporter.GetFileFilter();
			// The EXR filter is joined first and the HDR filter second, which is why FilterIndex 1
			// and 2 are handled below in that order.
			saveFileDialog.Filter = saveFileDialog.Filter + "|" + HdrExporter.GetFileFilter();
			saveFileDialog.DefaultExt = ExrExporter.GetFileExtension();
			if (saveFileDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			// Each confirmed save raises CheckCount. The process is killed once ExpiredCount is
			// above zero. Passing the ExpiryGuard date only raises ExpiredCount, so the kill
			// happens on a later confirmed save.
			ExpiryGuard.CheckCount++;
			if (ExpiryGuard.ExpiredCount > 0)
			{
				Process.GetCurrentProcess().Kill();
			}
			if (DateTime.Now > new DateTime((int)ExpiryGuard.ExpiryYear, (int)ExpiryGuard.ExpiryMonth, (int)ExpiryGuard.ExpiryDay))
			{
				ExpiryGuard.ExpiredCount++;
			}
			// A file name that fails ValidateExtension for the chosen filter exports nothing.
			if (saveFileDialog.FilterIndex == 1)
			{
				if (FileHelper.ValidateExtension(saveFileDialog.FileName, ExrExporter.GetFileExtension()))
				{
					ExportFirstFormat(saveFileDialog.FileName);
				}
			}
			else if (saveFileDialog.FilterIndex == 2 && FileHelper.ValidateExtension(saveFileDialog.FileName, HdrExporter.GetFileExtension()))
			{
				ExportSecondFormat(saveFileDialog.FileName);
			}
		}

		/// <summary>
		/// Returns at once when AreCommandsEnabled is true. Rendering through RenderGate is turned
		/// off during the export and turned back on in the finally block, even if the export
		/// throws.
		/// </summary>
		public void ExportFirstFormat(string path)
		{
			if (MainApplication.GetInstance().AreCommandsEnabled())
			{
				return;
			}
			PreviewPanel gate = RenderGate;
			if (gate != null)
			{
				gate.RenderingEnabled = false;
			}
			Engine.UnloadLevel(0);
			try
			{
				HdrImage image = Engine.GetRenderOutput();
				new ExrExporter(MainApplication.GetInstance().GetDisplayName(), path, image).Export();
			}
			finally
			{
				// RenderGate is read again here, so whichever gate is current at the end is the
				// one re-enabled.
				PreviewPanel restoredGate = RenderGate;
				if (restoredGate != null)
				{
					restoredGate.RenderingEnabled = true;
				}
			}
		}

		/// <summary>
		/// Same steps as ExportFirstFormat, but written with HdrExporter.
		/// </summary>
		public void ExportSecondFormat(string path)
		{
			if (MainApplication.GetInstance().AreCommandsEnabled())
			{
				return;
			}
			PreviewPanel gate = RenderGate;
			if (gate != null)
			{
				gate.RenderingEnabled = false;
			}
			Engine.UnloadLevel(0);
			try
			{
				HdrImage image = Engine.GetRenderOutput();
				new HdrExporter(MainApplication.GetInstance().GetDisplayName(), path, image).Export();
			}
			finally
			{
				PreviewPanel restoredGate = RenderGate;
				if (restoredGate != null)
				{
					restoredGate.RenderingEnabled = true;
				}
			}
		}

		public override void SavePreset()
		{
			// An empty DocumentName gives the translated default name. Otherwise the document name
			// without its extension is used.
			string name = string.IsNullOrEmpty(DocumentName) ? Translations._("Untilted") : FileHelper.GetFileNameWithoutExtension(DocumentName);
			MainApplication.GetInstance().AddPreset(name, Engine);
		}

		public override void ApplyPreset(ProjectPreset preset)
		{
			ApplyPresetKeepingWhiteBalance(preset);
			// Only a real apply sets the owner's comment to the preset name. PreviewPreset does
			// not.
			owner.SetComment(preset.GetDisplayName());
		}

		public override void PreviewPreset(ProjectPreset preset)
		{
			if (preset != null)
			{
				ApplyPresetKeepingWhiteBalance(preset);
			}
			else
			{
				// A null preview syncs the node back to the current history state, which drops an
				// earlier preview.
				owner.SyncNodeToCurrent();
			}
		}

		/// <summary>
		/// Applies the preset to a copy of the renderer, then converts the preset's temperature and
		/// tint to the current white point. The image keeps its own white reference while the
		/// preset's relative shift is kept. Only the final UpdateFrom changes the engine.
		/// </summary>
		private void ApplyPresetKeepingWhiteBalance(ProjectPreset preset)
		{
			// Cloned before the preset runs, so the original white point survives the change to
			// the copy.
			ColorParameter original = (ColorParameter)Engine.WhiteBalance.Clone();
			AbstractProperty node = Engine.Clone();
			preset.ApplyRendererTo(node);
			ColorParameter adjusted = (ColorParameter)node.FindByFullId(Engine.WhiteBalance.GetId());
			float temperature = 0f;
			float tint = 0f;
			// The converted temperature and tint come back through the two ref arguments.
			XyYConverter.AdaptTemperatureTint(adjusted.GetWhiteX(), adjusted.GetWhiteY(), adjusted.GetTemperature(), adjusted.GetTint(), original.GetWhiteX(), original.GetWhiteY(), ref temperature, ref tint);
			adjusted.SetWhiteX(original.GetWhiteX());
			adjusted.SetWhiteY(original.GetWhiteY());
			adjusted.SetTemperature(temperature);
			adjusted.SetTint(tint);
			Engine.UpdateFrom(node);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsRawSource()
		{
			return isRawSource;
		}

		/// <summary>
		/// With disposing true, the engine is released first and the base is still disposed if that
		/// throws. The finalizer path only disposes the base.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseEngine();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}

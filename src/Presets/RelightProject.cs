/*
 * Builds and manages a relight project, a document that holds an image stack with its parameters,
 * a renderer, an orientation and an auto-align mode. The constructor adds these parts as children
 * and starts the history owner with the renderer. There are two factories. CreateFromLightroom
 * fills the project from a selection and saves it as a new project file. CreateFromProjectFile
 * replays an existing file into the history. Both factories dispose the project and return null
 * when the file step reports any category other than the default or Value7. History changes mark
 * the project dirty and refresh auto-save, except while a file is loading.
 */
using App.Ui;
using App.Color;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace App.Presets
{
	internal class RelightProject : ImageDocument
	{
		public HdrStackDocument Params;
		public IntProperty Orientation;
		public IntProperty AutoAlignMode;
		public RelightRenderer Renderer;
		private bool isLoading;
		private bool isRawSource;
		/// <summary>
		/// The renderer is created with the history owner and this project. The owner is appended
		/// last and then started with the renderer, so everything it tracks already exists. If any
		/// step throws, constructed stays false and the finally block disposes the base document
		/// before the exception propagates.
		/// </summary>
		protected RelightProject([MarshalAs(UnmanagedType.U1)] bool pHistorySupport, [MarshalAs(UnmanagedType.U1)] bool pUndoSupport, int pMaxUndoLevel) : base("HDRModule", pHistorySupport, pUndoSupport, pMaxUndoLevel)
		{
			bool constructed = false;
			try
			{
				this.isLoading = false;
				RelightRenderer renderer = new RelightRenderer("HDRRenderer", this.owner, 2, this);
				this.Renderer = renderer;
				this.Append(renderer);
				HdrStackDocument parameters = new HdrStackDocument("HDRParams", null);
				this.Params = parameters;
				this.Append(parameters);
				IntProperty orientation = new IntProperty("Orientation", 1, null);
				this.Orientation = orientation;
				this.Append(orientation);
				IntProperty autoAlignMode = new IntProperty("AutoAlignMode", 0, null);
				this.AutoAlignMode = autoAlignMode;
				this.Append(autoAlignMode);
				this.Append(this.owner);
				this.owner.Start(this.Renderer);
				this.owner.AddChangedListener(new EventHandler(this.OnHistoryChanged));
				this.isRawSource = false;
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
		/// The renderer is detached from the children before it is disposed, and the field is then
		/// set to null, so a second call does nothing.
		/// </summary>
		private void DisposeRenderer()
		{
			RelightRenderer renderer = this.Renderer;
			if (renderer != null)
			{
				this.RemoveChild(renderer);
				IDisposable disposable = this.Renderer;
				if (disposable != null)
				{
					disposable.Dispose();
				}
				this.Renderer = null;
			}
		}
		/// <summary>
		/// This suffix is passed to ChooseSavePath when a new project is saved. It is virtual, so a
		/// derived project can name its files differently.
		/// </summary>
		protected virtual string GetSuffix()
		{
			return "-RL";
		}
		public static string GetRelightProjectName()
		{
			return "RLProject";
		}
		protected override string GetDocumentKind()
		{
			return RelightProject.GetRelightProjectName();
		}
		public override ImagePyramid GetRenderer()
		{
			return this.Renderer;
		}
		/// <summary>
		/// Collects the path of each stack item in stack order. An empty stack gives an empty list.
		/// </summary>
		protected override List<string> GetTempFiles()
		{
			List<string> list = new List<string>();
			int count = this.Params.Stack.GetChildCount();
			int index = 0;
			if (index < count)
			{
				do
				{
					string path = this.Params.Stack.GetItem(index).ImageProperty.GetPathValue();
					list.Add(path);
					index++;
				}
				while (index < count);
			}
			return list;
		}
		/// <summary>
		/// True only when the other document is a RelightProject, both documents have a file, their
		/// source paths match, their parameters are the same and their auto-align values are equal.
		/// Orientation is not compared, and a project without a file never matches.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsEquivalentTo(ImageDocument other)
		{
			RelightProject project = other as RelightProject;
			bool result;
			if (project == null)
			{
				result = false;
			}
			else
			{
				if (this.DocumentFile != null)
				{
					ProjectFile otherFile = project.DocumentFile;
					if (otherFile != null)
					{
						if (this.DocumentFile.GetSourcePath() != otherFile.GetSourcePath())
						{
							result = false;
							return result;
						}
						if (!this.Params.IsSameAs(project.Params))
						{
							result = false;
							return result;
						}
						result = (this.AutoAlignMode.GetIntValue() == project.AutoAlignMode.GetIntValue());
						return result;
					}
				}
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Uses the first extension of the project file type. When the category is the default or
		/// Value7, it creates the project file at the chosen path and raises the loaded event. The
		/// error is returned in every case so callers can check the same categories.
		/// </summary>
		private FileErrorInfo SaveNewProject(string sourcePath, ErrorHandlingMode mode)
		{
			ProjectFileType fileType = new ProjectFileType(MainApplication.GetInstance());
			string extension = fileType.GetExtensions()[0];
			string suffix = this.GetSuffix();
			string savedPath = null;
			FileErrorInfo error = FileHelper.ChooseSavePath(sourcePath, suffix, extension, mode, fileType, ref savedPath);
			FileErrorCategory status = error.Category;
			if (status == default(FileErrorCategory) || status == FileErrorCategory.Value7)
			{
				this.DocumentFile = (fileType.CreateFile(savedPath) as ProjectFile);
				this.RaiseFileLoaded();
			}
			return error;
		}
		/// <summary>
		/// Reads the first image of the selection for the camera name and the orientation, so the
		/// selection needs at least one image. The project starts dirty because its content has not
		/// been saved yet.
		/// </summary>
		public static RelightProject CreateFromLightroom([MarshalAs(UnmanagedType.U1)] bool historySupport, [MarshalAs(UnmanagedType.U1)] bool undoSupport, int maxUndoLevel, ImageSelection selection)
		{
			bool dirty = true;
			MainApplication.LogEntry("Project", "ReLight");
			RelightProject project = new RelightProject(historySupport, undoSupport, maxUndoLevel);
			project.Params.AddSorted(selection);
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
			// The selection's auto-align setting gives auto-align mode 1, otherwise 0.
			int autoAlignMode = selection.GetAutoAlign() ? 1 : 0;
			project.AutoAlignMode.SetIntValue(autoAlignMode);
			string basePath;
			// An export selection with an output folder saves under that folder as "FromLightroom",
			// with a separator added only when the folder lacks one; otherwise the project saves next to
			// the first stack image.
			if (selection.IsExport && !string.IsNullOrEmpty(selection.OutputFolder))
			{
				string folder = selection.OutputFolder.Trim();
				if (folder.EndsWith("\\"))
				{
					basePath = folder + "FromLightroom";
				}
				else
				{
					basePath = folder + "\\" + "FromLightroom";
				}
			}
			else
			{
				basePath = (project.Params.Stack.GetChild(0) as StackImageItem).ImageProperty.GetPathValue();
			}
			// The raw-source flag and the export markings are set only after the save succeeds. On
			// failure nothing is returned but null.
			FileErrorCategory status = project.SaveNewProject(basePath, ErrorHandlingMode.Value2).Category;
			if (status != default(FileErrorCategory) && status != FileErrorCategory.Value7)
			{
				if (project != null)
				{
					project.Dispose();
				}
				return null;
			}
			project.UpdateRawSourceFlag();
			// Export selections mark the project as an export whose temp files need cleanup.
			if (selection.IsExport)
			{
				project.IsExport = true;
				project.NeedsTempCleanup = true;
			}
			return project;
		}
		/// <summary>
		/// Returns null, after disposing the project, when loading the project file fails.
		/// </summary>
		public static RelightProject CreateFromProjectFile([MarshalAs(UnmanagedType.U1)] bool historySupport, [MarshalAs(UnmanagedType.U1)] bool undoSupport, int maxUndoLevel, SerializedFile file)
		{
			MainApplication.LogEntry("Project", "ReLight");
			RelightProject project = new RelightProject(historySupport, undoSupport, maxUndoLevel);
			// The error comes back through the ref argument, and so does the file version that
			// ApplyAutoCorrection needs later.
			project.LoadFile(file.GetSourcePath());
			int version = 0;
			// Suppresses the dirty flag and auto-save while the project file replays into the
			// history.
			project.isLoading = true;
			FileErrorInfo error = null;
			file.LoadAndAddToRecent(project, project.GetDocumentKind(), project.GetChannelCount(), ref version, ErrorHandlingMode.Value2, ref error);
			project.isLoading = false;
			FileErrorCategory status = error.Category;
			if (status != default(FileErrorCategory) && status != FileErrorCategory.Value7)
			{
				if (project != null)
				{
					project.Dispose();
				}
				return null;
			}
			// UpdateRawSourceFlag must run before ApplyAutoCorrection, because the correction
			// depends on the raw-source flag.
			project.IsNew = false;
			project.UpdateRawSourceFlag();
			project.ApplyAutoCorrection(version);
			return project;
		}
		/// <summary>
		/// Set only when the first stack image loads as a LowDynamicRawFile; a failed load
		/// clears it.
		/// </summary>
		protected void UpdateRawSourceFlag()
		{
			// Also records the first stack image's path as the working path. This path is used to
			// decide whether the source is raw.
			string path = this.Params.Stack.GetItem(0).ImageProperty.GetPathValue();
			this.WorkingPath = path;
			ImageFile imageFile = MainApplication.GetInstance().CreateImageFile(path);
			if (imageFile != null)
			{
				this.isRawSource = (imageFile as LowDynamicRawFile != null);
				return;
			}
			this.isRawSource = false;
		}
		/// <summary>
		/// Runs only for version 1 files from raw sources, on every history level and on the live
		/// renderer.
		/// </summary>
		protected void ApplyAutoCorrection(int version)
		{
			// Each value is lowered but held at a floor. For brightness, -100 becomes -150 and
			// -160 becomes -200; exactly -150 is not below -150, so it becomes -200 as well. For
			// contrast, -50 becomes -80 and -80 becomes -100.
			if (version == 1 && this.isRawSource)
			{
				for (int i = 0; i < this.owner.LevelCount; i++)
				{
					HistoryLevel level = this.owner.GetLevel(i);
					FloatProperty levelBrightness = (FloatProperty)level.Node.FindByFullId("Brightness");
					float newLevelBrightness;
					if (levelBrightness.GetFloatValue() < -150f)
					{
						newLevelBrightness = -200f;
					}
					else
					{
						newLevelBrightness = levelBrightness.GetFloatValue() - 50f;
					}
					levelBrightness.SetFloatValue(newLevelBrightness);
					FloatProperty levelContrast = (FloatProperty)level.Node.FindByFullId("Contrast");
					float newLevelContrast;
					if (levelContrast.GetFloatValue() < -70f)
					{
						newLevelContrast = -100f;
					}
					else
					{
						newLevelContrast = levelContrast.GetFloatValue() - 30f;
					}
					levelContrast.SetFloatValue(newLevelContrast);
				}
				// The live renderer values are adjusted apart from the history levels, using the
				// same thresholds.
				FloatProperty brightness = this.Renderer.brightness;
				float newBrightness;
				if (brightness.GetFloatValue() < -150f)
				{
					newBrightness = -200f;
				}
				else
				{
					newBrightness = brightness.GetFloatValue() - 50f;
				}
				brightness.SetFloatValue(newBrightness);
				FloatProperty contrast = this.Renderer.contrast;
				float newContrast;
				if (contrast.GetFloatValue() < -70f)
				{
					newContrast = -100f;
				}
				else
				{
					newContrast = contrast.GetFloatValue() - 30f;
				}
				contrast.SetFloatValue(newContrast);
			}
		}
		/// <summary>
		/// Does nothing when the value is unchanged. The dirty event is raised only when the flag
		/// goes from clean to dirty, while auto-save is refreshed on every change.
		/// </summary>
		public void SetOrientation(ExifOrientation orientation)
		{
			bool dirty = true;
			if (this.Orientation.GetIntValue() != (int)orientation)
			{
				this.Orientation.SetIntValue((int)orientation);
				if (this.DirtyFlag != dirty)
				{
					this.DirtyFlag = true;
					this.RaiseDirtyChanged();
				}
				this.UpdateAutoSave();
			}
		}
		public ExifOrientation GetOrientation()
		{
			return (ExifOrientation)this.Orientation.GetIntValue();
		}
		/// <summary>
		/// Registered on the history owner in the constructor. The isLoading check keeps a file
		/// replay from marking the project dirty or starting auto-save.
		/// </summary>
		private void OnHistoryChanged(object sender, EventArgs e)
		{
			bool dirty = true;
			if (!this.isLoading)
			{
				if (this.DirtyFlag != dirty)
				{
					this.DirtyFlag = true;
					this.RaiseDirtyChanged();
				}
				this.UpdateAutoSave();
			}
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsRawSource()
		{
			return this.isRawSource;
		}
		/// <summary>
		/// The renderer is disposed inside try, so the base disposal still runs if disposing the
		/// renderer throws.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.DisposeRenderer();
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

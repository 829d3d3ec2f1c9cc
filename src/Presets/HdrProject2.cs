using App.Ui;
using App.Color;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace App.Presets
{
	/// <summary>
	/// Relighting project over a bracketed stack, tracking orientation, auto-align mode and unsaved
	/// changes through its history manager.
	/// </summary>
	internal class HdrProject2 : ImageDocument
	{
		public HdrStackDocument Params;
		public IntProperty Orientation;
		public IntProperty AutoAlignMode;
		public ColorGradingStage Renderer;
		private bool isLoading;
		private bool isHdrActive;
		protected HdrProject2([MarshalAs(UnmanagedType.U1)] bool pHistorySupport, [MarshalAs(UnmanagedType.U1)] bool pUndoSupport, int pMaxUndoLevel) : base("HDRModule", pHistorySupport, pUndoSupport, pMaxUndoLevel)
		{
			// Set only after every child is built; if any step throws, the finally block disposes
			// the half-built base.
			bool flag = false;
			try
			{
				this.isLoading = false;
				ColorGradingStage renderer = new ColorGradingStage("HDRRenderer", this.owner, 2, this);
				this.Renderer = renderer;
				this.Append(renderer);
				HdrStackDocument parameters = new HdrStackDocument("HDRParams", null);
				this.Params = parameters;
				this.Append(parameters);
				IntProperty orientation = new IntProperty("Orientation", 1, (HistoryManager)null);
				this.Orientation = orientation;
				this.Append(orientation);
				IntProperty autoAlignMode = new IntProperty("AutoAlignMode", 0, (HistoryManager)null);
				this.AutoAlignMode = autoAlignMode;
				this.Append(autoAlignMode);
				this.Append(this.owner);
				// The history manager starts on the renderer, so renderer edits are what fire
				// OnHistoryChanged.
				this.owner.Start(this.Renderer);
				this.owner.AddChangedListener(new EventHandler(this.OnHistoryChanged));
				this.isHdrActive = false;
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}
		/// <summary>
		/// Detaches the renderer from the child list before disposing it, then clears the field so
		/// a second call does nothing.
		/// </summary>
		private void DisposeRenderer()
		{
			ColorGradingStage renderer = this.Renderer;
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
		protected virtual string GetSuffix()
		{
			return "-RL";
		}
		public static string GetDefaultProjectName()
		{
			return "RLProject";
		}
		protected override string GetDocumentKind()
		{
			return HdrProject2.GetDefaultProjectName();
		}
		public override ImagePyramid CreateImageRenderer()
		{
			return this.Renderer;
		}
		/// <summary>
		/// Returns one path per stack item, in stack order; an empty stack gives an empty list.
		/// </summary>
		protected override List<string> GetTempFiles()
		{
			List<string> list = new List<string>();
			int num = this.Params.Stack.GetChildCount();
			int num2 = 0;
			if (num2 < num)
			{
				do
				{
					string text = this.Params.Stack.GetItem(num2).ImageProperty.GetPathValue();
					list.Add(text);
					num2++;
				}
				while (num2 < num);
			}
			return list;
		}
		/// <summary>
		/// Two projects match only when both have a document file with the same path, equal
		/// parameters and the same auto-align mode; a missing file on either side gives false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsEquivalentTo(ImageDocument other)
		{
			HdrProject2 project = other as HdrProject2;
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
		/// Saves beside sourcePath using the suffix and the first project-file extension; on a
		/// default result or Value7 the new path becomes the document file.
		/// </summary>
		private FileErrorInfo SaveNewProject(string sourcePath, WhiteBalance mode)
		{
			ProjectFileType fileType = new ProjectFileType(MainApplication.GetInstance());
			string text = fileType.GetExtensions()[0];
			string suffix = this.GetSuffix();
			string text2 = null;
			FileErrorInfo error = FileHelper.ChooseSavePath(sourcePath, suffix, text, mode, fileType, ref text2);
			ExposureMode status = error.Category;
			if (status == default(ExposureMode) || status == ExposureMode.Value7)
			{
				this.DocumentFile = (fileType.CreateFile(text2) as ProjectFile);
				this.RaiseFileLoaded();
			}
			return error;
		}
		/// <summary>
		/// Returns null, after disposing the project, when the first save fails.
		/// </summary>
		public static HdrProject2 CreateFromLightroom([MarshalAs(UnmanagedType.U1)] bool historySupport, [MarshalAs(UnmanagedType.U1)] bool undoSupport, int maxUndoLevel, ImageSelection selection)
		{
			bool flag = true;
			MainApplication.LogEntry("Project", "ReLight");
			HdrProject2 project = new HdrProject2(historySupport, undoSupport, maxUndoLevel);
			// The stack is filled before the first image is read, so the selection must hold at
			// least one image.
			project.Params.AddSorted(selection);
			if (project.DirtyFlag != flag)
			{
				project.DirtyFlag = true;
				project.RaiseDirtyChanged();
			}
			string text = selection.GetImage(0).DisplayName;
			if (!string.IsNullOrEmpty(text))
			{
				MainApplication.SetCameraName(text);
			}
			project.Orientation.SetIntValue((int)selection.GetImage(0).State);
			// A read-only selection gives auto-align mode 1, otherwise 0.
			int autoAlignMode = selection.IsReadOnly() ? 1 : 0;
			project.AutoAlignMode.SetIntValue(autoAlignMode);
			string text2;
			// A dirty selection with a title saves under that folder as "FromLightroom", with a
			// separator added only when the title lacks one; otherwise the project saves next to
			// the first stack image.
			if (selection.IsDirty && !string.IsNullOrEmpty(selection.Title))
			{
				string text3 = selection.Title.Trim();
				if (text3.EndsWith("\\"))
				{
					text2 = text3 + "FromLightroom";
				}
				else
				{
					text2 = text3 + "\\" + "FromLightroom";
				}
			}
			else
			{
				text2 = (project.Params.Stack.GetChild(0) as StackImageItem).ImageProperty.GetPathValue();
			}
			ExposureMode status = project.SaveNewProject(text2, WhiteBalance.Value2).Category;
			if (status != default(ExposureMode) && status != ExposureMode.Value7)
			{
				if (project != null)
				{
					project.Dispose();
				}
				return null;
			}
			project.RefreshHdrState();
			// Dirty selections mark the project as an export whose temp files need cleanup.
			if (selection.IsDirty)
			{
				project.IsExport = true;
				project.NeedsTempCleanup = true;
			}
			return project;
		}
		/// <summary>
		/// Returns null, after disposing the project, when loading the session fails.
		/// </summary>
		public static HdrProject2 CreateFromSession([MarshalAs(UnmanagedType.U1)] bool historySupport, [MarshalAs(UnmanagedType.U1)] bool undoSupport, int maxUndoLevel, SerializedFile exportFile)
		{
			MainApplication.LogEntry("Project", "ReLight");
			HdrProject2 project = new HdrProject2(historySupport, undoSupport, maxUndoLevel);
			project.LoadFile(exportFile.GetSourcePath());
			int num = 0;
			// Suppresses the dirty flag and auto-save while the session replays into the history.
			project.isLoading = true;
			FileErrorInfo error = null;
			exportFile.LoadAndAddToRecent(project, project.GetDocumentKind(), project.GetChannelCount(), ref num, WhiteBalance.Value2, ref error);
			project.isLoading = false;
			ExposureMode status = error.Category;
			if (status != default(ExposureMode) && status != ExposureMode.Value7)
			{
				if (project != null)
				{
					project.Dispose();
				}
				return null;
			}
			project.IsNew = false;
			project.RefreshHdrState();
			project.ApplyAutoCorrection(num);
			return project;
		}
		/// <summary>
		/// Active only when the first stack image loads as a LowDynamicRawFile; a failed load
		/// clears it.
		/// </summary>
		protected void RefreshHdrState()
		{
			string path = this.Params.Stack.GetItem(0).ImageProperty.GetPathValue();
			this.WorkingPath = path;
			ImageFile imageFile = MainApplication.GetInstance().CreateImageFile(path);
			if (imageFile != null)
			{
				this.isHdrActive = (imageFile as LowDynamicRawFile != null);
				return;
			}
			this.isHdrActive = false;
		}
		/// <summary>
		/// Runs only for mode 1 on active sources, on every history level and on the live renderer.
		/// </summary>
		protected void ApplyAutoCorrection(int mode)
		{
			if (mode == 1 && this.isHdrActive)
			{
				for (int num = 0; num < this.owner.LevelCount; num++)
				{
					HistoryLevel level = this.owner.GetLevel(num);
					FloatProperty levelBrightness = (FloatProperty)level.Node.FindByFullId("Brightness");
					float num3;
					// Brightness drops by 50 with a floor of -200; e.g. -120 becomes -170, and
					// -160 becomes -200 rather than -210.
					if (levelBrightness.GetFloatValue() < -150f)
					{
						num3 = -200f;
					}
					else
					{
						num3 = levelBrightness.GetFloatValue() - 50f;
					}
					levelBrightness.SetFloatValue(num3);
					FloatProperty levelContrast = (FloatProperty)level.Node.FindByFullId("Contrast");
					float num4;
					// Contrast drops by 30 with a floor of -100; e.g. -50 becomes -80, and -80
					// becomes -100.
					if (levelContrast.GetFloatValue() < -70f)
					{
						num4 = -100f;
					}
					else
					{
						num4 = levelContrast.GetFloatValue() - 30f;
					}
					levelContrast.SetFloatValue(num4);
				}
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
		public void SetOrientation(WorkflowState orientation)
		{
			bool flag = true;
			// Setting the current value again changes nothing, so no dirty flag or auto-save is
			// triggered.
			if (this.Orientation.GetIntValue() != (int)orientation)
			{
				this.Orientation.SetIntValue((int)orientation);
				if (this.DirtyFlag != flag)
				{
					this.DirtyFlag = true;
					this.RaiseDirtyChanged();
				}
				this.UpdateAutoSave();
			}
		}
		public WorkflowState GetOrientation()
		{
			return (WorkflowState)this.Orientation.GetIntValue();
		}
		private void OnHistoryChanged(object sender, EventArgs e)
		{
			bool flag = true;
			if (!this.isLoading)
			{
				if (this.DirtyFlag != flag)
				{
					this.DirtyFlag = true;
					this.RaiseDirtyChanged();
				}
				this.UpdateAutoSave();
			}
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsHdrActive()
		{
			return this.isHdrActive;
		}
		/// <summary>
		/// The base is disposed even if renderer disposal throws.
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

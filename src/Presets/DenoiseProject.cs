using System.Runtime.InteropServices;
using App.Ui;

namespace App.Presets
{
	/// <summary>
	/// Denoise variant of the HDR project. It differs only in file suffix, document kind and the
	/// creation paths.
	/// </summary>
	internal class DenoiseProject : HdrProject
	{
		protected DenoiseProject([MarshalAs(UnmanagedType.U1)] bool pHistorySupport, [MarshalAs(UnmanagedType.U1)] bool pUndoSupport, int pMaxUndoLevel)
		: base(pHistorySupport, pUndoSupport, pMaxUndoLevel)
		{
		}

		public override string GetFileSuffix()
		{
			return "-ANS";
		}

		public static string GetDenoiseProjectName()
		{
			return "ANSProject";
		}

		/// <summary>
		/// The document kind is passed when loading, so a denoise file is read as an ANS project,
		/// not an HDR one.
		/// </summary>
		protected override string GetDocumentKind()
		{
			return GetDenoiseProjectName();
		}

		/// <summary>
		/// Auto-align comes from the caller instead of the selection's auto-align setting. De-ghost
		/// stays at 0. This path logs only the DeNoise entry. The base path rules and the
		/// null-on-failure result match the HDR version.
		/// </summary>
		public static DenoiseProject CreateDenoiseFromLightroom([MarshalAs(UnmanagedType.U1)] bool historySupport, [MarshalAs(UnmanagedType.U1)] bool undoSupport, int maxUndoLevel, ImageSelection selection, [MarshalAs(UnmanagedType.U1)] bool autoAlign)
		{
			bool dirty = true;
			MainApplication.LogEntry("Project", "DeNoise");
			DenoiseProject project = new DenoiseProject(historySupport, undoSupport, maxUndoLevel);
			project.HdrParams.AddSorted(selection);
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
			int value = autoAlign ? 1 : 0;
			project.AutoAlign.SetIntValue(value);
			string basePath;
			if (selection.IsExport && !string.IsNullOrEmpty(selection.OutputFolder))
			{
				string folder = selection.OutputFolder.Trim();
				if (folder.EndsWith("\\"))
				{
					basePath = folder + "FromLightroom";
				}
				else
				{
					basePath = folder + "\\FromLightroom";
				}
			}
			else
			{
				StackImageItem firstItem = project.HdrParams.Stack.GetChild(0) as StackImageItem;
				basePath = firstItem.ImageProperty.GetPathValue();
			}
			FileErrorCategory status = project.CreateProjectFile(basePath, ErrorHandlingMode.Value2).Category;
			if (status != FileErrorCategory.Value0 && status != FileErrorCategory.Value7)
			{
				((System.IDisposable)project)?.Dispose();
				return null;
			}
			project.UpdateRawSourceFlag();
			if (selection.IsExport)
			{
				project.IsExport = true;
				project.NeedsTempCleanup = true;
			}
			return project;
		}

		/// <summary>
		/// Loads under SuppressRefresh, so loading does not dirty the document. Returns null when
		/// the load status is neither Value0 nor Value7. The version 1 adjustment is then applied the
		/// same way as for HDR.
		/// </summary>
		public static DenoiseProject CreateDenoiseFromProjectFile([MarshalAs(UnmanagedType.U1)] bool historySupport, [MarshalAs(UnmanagedType.U1)] bool undoSupport, int maxUndoLevel, SerializedFile file)
		{
			MainApplication.LogEntry("Project", "DeNoise");
			DenoiseProject project = new DenoiseProject(historySupport, undoSupport, maxUndoLevel);
			project.LoadFile(file.GetSourcePath());
			int version = 0;
			project.SuppressRefresh = true;
			FileErrorInfo error = null;
			file.LoadAndAddToRecent(project, project.GetDocumentKind(), project.GetChannelCount(), ref version, ErrorHandlingMode.Value2, ref error);
			project.SuppressRefresh = false;
			FileErrorCategory status = error.Category;
			if (status != FileErrorCategory.Value0 && status != FileErrorCategory.Value7)
			{
				((System.IDisposable)project)?.Dispose();
				return null;
			}
			project.IsNew = false;
			project.UpdateRawSourceFlag();
			project.ApplyAutoAdjust(version);
			return project;
		}
	}
}

namespace App.Presets {
	internal class ProjectFile : App.Ui.SerializedFile {
		public ProjectFile(App.Ui.ApplicationBase application, string path, App.Ui.ExtensionFormat format)
			: base(path, format)
		{
			// The application passed here replaces the one taken from the format in the base
			// constructor.
			bool constructed = false;
			try {
				this.application = application;
				constructed = true;
			} finally {
				if (!constructed) {
					base.Dispose(true);
				}
			}
		}

		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>Returns the display name of the project, or null when the file is corrupted or has no project information.</summary>
		public override string GetDisplayName()
		{
			// The project information must be present and non-null, but its text is not shown; the
			// name is always built from the application name.
			if (!Corrupted) {
				App.Ui.StringProperty info = fileId;
				if (info != null) {
					if (info.GetStringValue() != null) {
						return string.Format(OloLocalize.Translations.@_("{0} Project"), MainApplication.GetInstance().GetAppName());
					}
				}
			}
			return null;
		}

		public override string GetSourceKind()
		{
			return null;
		}

		/// <summary>Reads only the file header: the document kind, its version, the writer and the thumbnail.</summary>
		protected override void LoadImage([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool preview)
		{
			App.Ui.FileSection header = new App.Ui.TextFileSerializer().ReadHeader(application, SourcePath);
			fileId = header.FileId;
			fileVersion = header.FileVersion;
			appId = header.AppId;
			appName = header.AppName;
			screenSizeX = header.ScreenSizeX;
			screenSizeY = header.ScreenSizeY;
			Thumbnail = header.Thumbnail.GetBitmapValue();
		}
	}
}

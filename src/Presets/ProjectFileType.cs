namespace App.Presets {
	/// <summary>Format support object for project files (.ecx)</summary>
	internal class ProjectFileType : App.Ui.ExtensionFormat {
		/// <summary>
		/// The description text depends on the application name, so it is built on each call rather
		/// than stored.
		/// </summary>
		public ProjectFileType(App.Ui.ApplicationBase application)
			: base(application, ".ecx")
		{
		}

		/// <summary>Returns the document family, ex: "TIFF", "PSD", etc.</summary>
		///
		/// <returns>the document family, ex: "TIFF", "PSD", etc..</returns>
		public override string GetDescription()
		{
			return string.Format(OloLocalize.Translations.@_("{0} File"), MainApplication.GetInstance().GetAppName());
		}

		/// <summary>Returns a new document object with the given file spec</summary>
		///
		/// <param name="path">The file specification. Note that is up to the caller to close it.</param>
		/// <returns>a new document object with the file specification passed.</returns>
		public override App.Ui.ImageFile CreateFile(string path)
		{
			// Each call returns a new file object that the caller must dispose.
			return new ProjectFile(application, path, this);
		}
	}
}

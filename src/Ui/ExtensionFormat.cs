namespace App.Ui {
	/// <summary>Format support object for documents with a single extension</summary>
	internal abstract class ExtensionFormat : FileFormat {
		/// <summary>Document extension, ex: ".ecx"</summary>
		protected string extension;

		/// <summary>
		/// Project files read the application from this field during construction.
		/// </summary>
		public ApplicationBase application;

		public ExtensionFormat(ApplicationBase application, string extension)
		{
			this.application = application;
			this.extension = extension;
		}

		/// <summary>Returns the allowed file extensions.</summary>
		///
		/// <returns>the allowed file extensions.</returns>
		public override string[] GetExtensions()
		{
			// A fresh array is returned on each call, so callers may change it freely.
			return new string[] { extension };
		}
	}
}

namespace App.Ui {
	/// <summary>Helps with document formats support</summary>
	internal abstract class FileFormat {
		/// <summary>Returns the file dialog filter for this format, ex: "BMP Bitmap (*.bmp)|*.bmp"</summary>
		///
		/// <returns>the file dialog filter for this format, ex: "BMP Bitmap (*.bmp)|*.bmp".</returns>
		public string BuildFilter()
		{
			// The pattern appears twice: once in the visible description and once as the actual
			// filter, e.g. "Name (*.ecx)|*.ecx".
			return string.Format("{0} ({1})|{1}", GetDescription(), BuildPattern());
		}

		/// <summary>Returns the file extensions filter, ex: "*.bmp" </summary>
		///
		/// <returns>the file extensions filter, ex: "*.bmp"</returns>
		public string BuildPattern()
		{
			// Extensions are lowercased and joined with semicolons; with ".bmp" and ".dib" the
			// result is "*.bmp;*.dib", and an empty array gives "".
			string[] extensions = GetExtensions();
			string text = "";
			for (int i = 0; i < extensions.Length; i++) {
				text += System.String.Concat("*", extensions[i].ToLower());
				if (i < extensions.Length - 1) {
					text += ";";
				}
			}
			return text;
		}

		/// <summary>Returns true when the path's extension is one of GetExtensions(), in any case.</summary>
		public bool Supports(string path)
		{
			string extension = FileHelper.GetFileExtension(path);
			foreach (string current in GetExtensions()) {
				if (string.Equals(current, extension, System.StringComparison.OrdinalIgnoreCase)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns a new document object with the given file spec
		/// </summary>
		///
		/// <param name="path">The file specification. Note that is up to the caller to close it.</param>
		/// <returns>
		/// a new document object with the file specification passed.
		/// </returns>
		public abstract ImageFile CreateFile(string path);

		/// <summary>Returns the allowed file extensions.</summary>
		///
		/// <returns>the allowed file extensions.</returns>
		public abstract string[] GetExtensions();

		/// <summary>Returns the document family, ex: "TIFF", "PSD", etc.</summary>
		///
		/// <returns>the document family, ex: "TIFF", "PSD", etc..</returns>
		public abstract string GetDescription();
	}
}

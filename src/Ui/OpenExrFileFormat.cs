namespace App.Ui
{
	/// <summary>
	/// Format for OpenEXR (high dynamic range) files. Every file opens as OpenExrImageFile.
	/// </summary>
	internal class OpenExrFileFormat : FileFormat
	{
		public override ImageFile CreateFile(string path)
		{
			return new OpenExrImageFile(path, this);
		}

		public override string GetDescription()
		{
			return OloLocalize.Translations._("OpenEXR File");
		}

		/// <summary>
		/// Lower-case extensions with a leading dot, the first the one files are saved with. A new
		/// array is returned on each call.
		/// </summary>
		public override string[] GetExtensions()
		{
			return new string[] { ".exr" };
		}
	}
}

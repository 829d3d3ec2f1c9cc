namespace App.Ui
{
	/// <summary>
	/// Format for TIFF files. Every file opens as TiffImageFile.
	/// </summary>
	internal class TiffSaveFormat : FileFormat
	{
		public override ImageFile CreateFile(string path)
		{
			return new TiffImageFile(path, this);
		}

		public override string GetDescription()
		{
			return OloLocalize.Translations._("TIFF File");
		}

		/// <summary>
		/// Lower-case extensions with a leading dot, the first the one files are saved with. A new
		/// array is returned on each call.
		/// </summary>
		public override string[] GetExtensions()
		{
			return new string[] { ".tif", ".tiff" };
		}
	}
}

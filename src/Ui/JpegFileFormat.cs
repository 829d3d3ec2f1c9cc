namespace App.Ui
{
	/// <summary>
	/// Format for JPEG files. Every file opens as JpegImageFile.
	/// </summary>
	internal class JpegFileFormat : FileFormat
	{
		public override ImageFile CreateFile(string path)
		{
			return new JpegImageFile(path, this);
		}

		public override string GetDescription()
		{
			return OloLocalize.Translations._("JPEG File");
		}

		/// <summary>
		/// Lower-case extensions with a leading dot, the first the one files are saved with. A new
		/// array is returned on each call.
		/// </summary>
		public override string[] GetExtensions()
		{
			return new string[] { ".jpg", ".jpeg" };
		}
	}
}

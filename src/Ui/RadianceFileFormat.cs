namespace App.Ui
{
	/// <summary>
	/// Format for Radiance (high dynamic range) files. Every file opens as RadianceImageFile.
	/// </summary>
	internal class RadianceFileFormat : FileFormat
	{
		public override ImageFile CreateFile(string path)
		{
			return new RadianceImageFile(path, this);
		}

		public override string GetDescription()
		{
			return OloLocalize.Translations._("Radiance File");
		}

		/// <summary>
		/// Lower-case extensions with a leading dot, the first the one files are saved with. A new
		/// array is returned on each call.
		/// </summary>
		public override string[] GetExtensions()
		{
			return new string[] { ".hdr" };
		}
	}
}

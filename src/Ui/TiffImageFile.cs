namespace App.Ui
{
	/// <summary>A TIFF file (8 or 16 bits), one shot of a bracketed set or a single image.</summary>
	internal class TiffImageFile : LowDynamicImageFile
	{
		public TiffImageFile(string path, FileFormat format) : base(path, format)
		{
		}

		public override string GetFormatName()
		{
			return OloLocalize.Translations._("Low Dynamic TIFF file");
		}
	}
}

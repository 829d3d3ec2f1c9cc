namespace App.Ui
{
	/// <summary>A JPEG file, one shot of a bracketed set or a single image.</summary>
	internal class JpegImageFile : LowDynamicImageFile
	{
		public JpegImageFile(string path, FileFormat format) : base(path, format)
		{
		}

		public override string GetFormatName()
		{
			return OloLocalize.Translations._("Low Dynamic JPEG file");
		}
	}
}

using App.Ui;

namespace App.Color
{
	/// <summary>
	/// The metadata of an image file as the exporters and projects read it (MetaDataReader,
	/// LowDynamicImageFile.GetMetaData): its EXIF record.
	/// </summary>
	internal class MetaData : ExifRecord
	{
	}
}

namespace App.Color
{
	/// <summary>
	/// The compression of an exported TIFF file: Disabled is none, Enabled LZW. Disabled is 0, so a
	/// default TiffCompression is off.
	/// </summary>
	internal enum TiffCompression
	{
		Enabled = 1,
		Disabled = 0
	}
}

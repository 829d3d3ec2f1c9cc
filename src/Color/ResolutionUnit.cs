namespace App.Color
{
	/// <summary>
	/// The unit of an exported image's resolution, numbered as in TIFF: Closed (2) is the inch and
	/// Opened (3) the centimetre. There is no member with value 0, so a default ResolutionUnit
	/// matches neither Opened nor Closed.
	/// </summary>
	internal enum ResolutionUnit
	{
		Opened = 3,
		Closed = 2
	}
}

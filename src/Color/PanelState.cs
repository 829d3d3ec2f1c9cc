namespace App.Color
{
	/// <summary>
	/// There is no member with value 0, so a default PanelState matches neither Opened nor Closed.
	/// </summary>
	internal enum PanelState
	{
		Opened = 3,
		Closed = 2
	}
}

namespace App.Color
{
	/// <summary>
	/// Disabled is 0, so a default ToggleState is off.
	/// </summary>
	internal enum ToggleState
	{
		Enabled = 1,
		Disabled = 0
	}
}

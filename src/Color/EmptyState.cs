namespace App.Color
{
	/// <summary>
	/// A type with no members.
	/// </summary>
	internal class EmptyState
	{
	}
}

namespace App.Color
{
	/// <summary>
	/// Base of the entry types (BinaryPayload); it holds no state of its own.
	/// </summary>
	internal abstract class FileEntryBase
	{
	}
}

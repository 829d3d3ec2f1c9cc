namespace App.Ui
{
	/// <summary>The outcome of a RawReader call: the engine's reader status codes.</summary>
	internal enum ReadResult
	{
		Success = 0,
		OutOfMemory = 1,
		Unreadable = 2
	}
}

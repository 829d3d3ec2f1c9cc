namespace App.Color
{
	/// <summary>
	/// The OpenEXR writer's result code: the default Fourth (0) is success and Third (1) out of
	/// memory; any other code is a failure.
	/// </summary>
	internal enum ExrWriteResult
	{
		First = 3,
		Second = 2,
		Third = 1,
		Fourth = 0
	}
}

namespace App.ErrorHandling
{
	/// <summary>
	/// The Radiance writer's result code: Stage1 (0) is success and Stage2 (1) out of memory; any
	/// other code is a failure. Each StageN member has the value N minus 1, so Stage6 is 5.
	/// </summary>
	internal enum RadianceWriteResult
	{
		Stage6 = 5,
		Stage5 = 4,
		Stage4 = 3,
		Stage3 = 2,
		Stage2 = 1,
		Stage1 = 0
	}
}

namespace App.ErrorHandling
{
	/// <summary>
	/// Each StageN member has the value N minus 1, so Stage1 is 0 and Stage6 is 5.
	/// </summary>
	internal enum StageLevel
	{
		Stage6 = 5,
		Stage5 = 4,
		Stage4 = 3,
		Stage3 = 2,
		Stage2 = 1,
		Stage1 = 0
	}
}

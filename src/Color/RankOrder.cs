namespace App.Color
{
	/// <summary>
	/// A lower value means a lower rank: First is 3 and the default 0 is Fourth.
	/// </summary>
	internal enum RankOrder
	{
		First = 3,
		Second = 2,
		Third = 1,
		Fourth = 0
	}
}

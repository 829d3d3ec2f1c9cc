/*
 * Defines an enum whose four members run from 3 down to 0.
 */
namespace App.Color
{
	internal enum GreekLetter
	{
		Alpha = 3,
		Beta = 2,
		Gamma = 1,
		/// <summary>
		/// Delta holds 0, so it is the enum's default value.
		/// </summary>
		Delta = 0
	}
}

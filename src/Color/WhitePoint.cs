/*
 * Writes the same fixed x and y values into both ref parameters on every call, ignoring what was
 * passed in.
 */
namespace App.Color
{
	internal class WhitePoint
	{
		public static void GetWhitePoint(ref float x, ref float y)
		{
			x = 0.31271F;
			y = 0.32902F;
		}
	}
}

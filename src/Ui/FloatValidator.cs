/*
 * Reports whether a float is NaN or an infinity of either sign, that is, not a finite number.
 */
using System.Runtime.InteropServices;
namespace App.Ui
{
	internal class FloatValidator
	{
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsNaNOrInfinity(float value)
		{
			return float.IsNaN(value) || float.IsInfinity(value) || float.IsNegativeInfinity(value) || float.IsPositiveInfinity(value);
		}
	}
}

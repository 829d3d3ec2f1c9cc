using System.Runtime.InteropServices;
namespace App.Ui
{
	internal class FloatValidator
	{
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsFinite(float value)
		{
			// Returns true for NaN or infinity, the opposite of what the name says.
			return float.IsNaN(value) || float.IsInfinity(value) || float.IsNegativeInfinity(value) || float.IsPositiveInfinity(value);
		}
	}
}

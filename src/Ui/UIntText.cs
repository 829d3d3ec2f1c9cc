/*
 * Strict parsing and formatting of unsigned integers with the invariant culture.
 */
using System.Runtime.InteropServices;
using System.Globalization;
namespace App.Ui
{
	internal class UIntText
	{
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool TryParseUInt(string text, ref uint value)
		{
			bool result;
			if (string.IsNullOrEmpty(text))
			{
				value = 0u;
				result = false;
			}
			else if (text.Length > 1 && text[0] == '0')
			{
				value = 0u;
				result = false;
			}
			else
			{
				// NumberStyles.None allows digits only: no sign, whitespace or separators. Values
				// above uint.MaxValue fail.
				result = uint.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value);
			}
			return result;
		}

		public static string FormatUInt(uint value)
		{
			return value.ToString("G", CultureInfo.InvariantCulture);
		}
	}
}

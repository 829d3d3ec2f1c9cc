// Stand-in for the licence module "Serial" (an outside assembly that is not available here).
// It answers as an unregistered copy: License.Check() always returns Evaluation. No key,
// setting, file, date or environment variable makes it answer Valid.
using System.Globalization;

namespace Serial
{
	internal enum ProductType
	{
		Eclipse
	}

	internal enum LicenseStatus
	{
		Valid,
		Evaluation
	}

	internal class License
	{
		public License( ProductType product)
		{
		}

		public LicenseStatus Check()
		{
			return LicenseStatus.Evaluation;
		}
	}

	/// <summary>
	/// The module's texts. The stand-in holds none, so every lookup finds nothing.
	/// </summary>
	internal static class Strings
	{
		public static string GetString( string name, CultureInfo culture)
		{
			return null;
		}
	}
}

using System.Globalization;
namespace OloLocalize
{
	/// <summary>
	/// The message catalogue of the program's user text. No translation catalogue ships with the
	/// program, so every text passes through in English.
	/// </summary>
	public static class Translations
	{
		public static string InternalError
		{
			get
			{
				return _("Internal error");
			}
		}

		public static string _(string msgid)
		{
			return msgid;
		}

		public static string _(string format, params object[] args)
		{
			return string.Format(_(format), args);
		}

		/// <summary>
		/// Looks a text up within its context, which tells apart the same English word used in
		/// different places.
		/// </summary>
		public static string _p(string context, string msgid)
		{
			return _(msgid);
		}

		/// <summary>
		/// The cultures the program can show its text in: English only, as no other catalogue exists.
		/// </summary>
		public static CultureInfo[] GetSupportedCultures()
		{
			return new CultureInfo[] { CultureInfo.GetCultureInfo("en") };
		}
	}
}

using App.Ui;
using OloLocalize;

namespace App.Presets
{
	/// <summary>
	/// Debug tool: raises an error on purpose, so the crash report can be tried.
	/// </summary>
	internal class CrashSimulator
	{
		public void Crash()
		{
			throw new InvalidOperationError( Translations.InternalError, "Crash requested from the debug tool bar.", 0, null, null, null);
		}
	}
}

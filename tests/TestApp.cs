using System.Windows.Forms;
using App.Presets;
using App.Ui;

namespace App.Tests
{
	/// <summary>
	/// The one program instance the tests share, started as Main starts it: MainApplication.Run
	/// creates the main form, and showing the form runs its Load and Shown handlers (the licence
	/// check among them) without a message loop of its own. The tests run with a fresh HOME (see
	/// README), so their data directory and documents start empty.
	/// </summary>
	internal static class TestApp
	{
		private static MainApplication app;

		public static MainApplication Start()
		{
			if (app == null)
			{
				app = MainApplication.GetInstance();
				app.Run(new string[0]);
				// The getting-started dialog is modal; the tests tick its "do not show again" box.
				app.GetPreferences().method_19(true);
				app.SavePreferences();
				Form form = ApplicationBase.GetMainForm();
				form.Show();
				Application.DoEvents();
			}
			return app;
		}
	}
}

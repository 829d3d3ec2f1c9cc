using System.Collections.Generic;
using System.Reflection;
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

		/// <summary>
		/// Closes the project an earlier test left open in the Edit room, without the unsaved-changes
		/// question: binding another project asks it when the copy is licensed, and a modal question
		/// would stop the run.
		/// </summary>
		public static void CloseProject()
		{
			EditRoom room = Start().editRoomView;
			if (room != null && typeof(EditRoom).GetField("currentModule", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(room) != null)
			{
				room.CloseModule(true);
			}
		}

		/// <summary>The files opened as the Browse room opens them, as the items of a selection.</summary>
		public static List<ImageItem> OpenItems(params string[] paths)
		{
			List<ImageItem> items = new List<ImageItem>();
			foreach (string path in paths)
			{
				ImageFile file = Start().LoadResource(path);
				FileErrorInfo info = null;
				file.OpenFile(true, WhiteBalance.Value1, ref info);
				items.Add(new ImageItem(file));
			}
			return items;
		}
	}
}

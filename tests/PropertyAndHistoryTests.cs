using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using App.Presets;
using App.Ui;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// The property tree and its text files (Preferences.pref, RecentFiles.cfg) through MainApplication
	/// as a start reads and writes them, and undo/history through ActionQueue and HistoryManager.
	/// </summary>
	public class PropertyAndHistoryTests
	{
		private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

		/// <summary>
		/// Runs body with an empty data directory (XDG_CONFIG_HOME in a new temp folder) and nothing
		/// loaded, as a first start sees it; the loaded objects and the directory are put back after.
		/// </summary>
		private static void InFreshDataDirectory(Action<MainApplication, string> body)
		{
			MainApplication app = TestApp.Start();
			FieldInfo prefs = typeof(MainApplication).GetField("preferences", Private);
			FieldInfo recent = typeof(ApplicationBase).GetField("recentFiles", Private);
			FieldInfo config = typeof(ApplicationBase).GetField("recentFilesConfig", Private);
			object[] saved = { prefs.GetValue(app), recent.GetValue(app), config.GetValue(app) };
			string old = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
			string home = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
			try
			{
				TestApp.Forget();
				Assert.StartsWith(home, ApplicationBase.GetDataDirectory());
				body(app, ApplicationBase.GetDataDirectory());
			}
			finally
			{
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", old);
				prefs.SetValue(app, saved[0]);
				recent.SetValue(app, saved[1]);
				config.SetValue(app, saved[2]);
			}
		}

		[Fact]
		public void FirstStartWritesPreferencesWithDefaultsAndANewStartReadsBackEditorAndPlacement()
		{
			InFreshDataDirectory((app, dir) =>
			{
				UserPreferences prefs = app.GetPreferences();
				string text = File.ReadAllText(Path.Combine(dir, "Preferences.pref"));
				Assert.StartsWith("oLoNfIlE0001", text);
				Assert.Contains("\"Default\"", text);
				Assert.Contains("\"Photoshop.exe\"", text);
				using (Form form = new Form())
				{
					form.StartPosition = FormStartPosition.Manual;
					form.DesktopBounds = new Rectangle(40, 30, 500, 300);
					prefs.mainFormState.SaveWindow(form);
				}
				prefs.externalEditorPrefs.EditorPath = "/opt/My {Editor}/run \"x\"";
				app.SavePreferences();

				TestApp.Forget();
				prefs = app.GetPreferences();
				Assert.Equal("/opt/My {Editor}/run \"x\"", prefs.externalEditorPrefs.EditorPath);
				using (Form form = new Form())
				{
					Assert.True(prefs.mainFormState.RestoreWindow(form));
					Assert.Equal(new Rectangle(40, 30, 500, 300), form.DesktopBounds);
					Assert.Equal(FormWindowState.Normal, form.WindowState);
				}
				// A placement left partly off the screen comes back inside its working area.
				using (Form form = new Form())
				{
					form.StartPosition = FormStartPosition.Manual;
					form.DesktopBounds = new Rectangle(-300, 20, 400, 200);
					prefs.mainFormState.SaveWindow(form);
					Assert.True(prefs.mainFormState.RestoreWindow(form));
					Assert.Equal(Screen.GetWorkingArea(form.DesktopBounds).Left, form.DesktopBounds.Left);
					Assert.Equal(400, form.DesktopBounds.Width);
				}
			});
		}

		[Fact]
		public void CorruptedPreferencesGiveTheCorruptedErrorAndUnreadableOnesTheReadError()
		{
			InFreshDataDirectory((app, dir) =>
			{
				string path = Path.Combine(dir, "Preferences.pref");
				app.GetPreferences();
				string good = File.ReadAllText(path);
				// Not the format, cut short, and a file of another kind (its FileID) are all corrupted.
				foreach (string bad in new[] { "garbage", good.Substring(0, good.Length / 2), good.Replace("\"Preferences\"", "\"RecentFiles\"") })
				{
					File.WriteAllText(path, bad);
					TestApp.Forget();
					InvalidOperationError error = Assert.Throws<InvalidOperationError>(() => app.GetPreferences());
					Assert.Contains("Configuration file 'Preferences.pref' is corrupted.", error.GetMessage());
				}
				File.Delete(path);
				Directory.CreateDirectory(path);
				TestApp.Forget();
				InvalidOperationError unreadable = Assert.Throws<InvalidOperationError>(() => app.GetPreferences());
				Assert.Contains("Unable to read configuration file 'Preferences.pref'", unreadable.GetMessage());
			});
		}

		private static string[] RecentList(MainApplication app)
		{
			AbstractProperty list = app.RecentFiles.FindByFullId("RecentFileList");
			string[] names = new string[list.GetChildCount()];
			for (int i = 0; i < names.Length; i++)
				names[i] = ((RecentFileEntry)list.GetChild(i)).GetFileName();
			return names;
		}

		[Fact]
		public void AddedRecentFilesAreSavedAndANewStartListsThemNewestFirst()
		{
			InFreshDataDirectory((app, dir) =>
			{
				string a = Path.Combine(dir, "a.ecx"), b = Path.Combine(dir, "b.ecx"), c = Path.Combine(dir, "c.ecx");
				app.AddRecentFile(a);
				app.AddRecentFile(b);
				app.AddRecentFile(c);
				// Using a listed file again moves it to the front.
				app.AddRecentFile(a);
				Assert.True(File.Exists(Path.Combine(dir, "RecentFiles.cfg")));

				TestApp.Forget();
				Assert.Equal(new[] { a, c, b }, RecentList(app));
				Assert.Equal(a, app.RecentFiles.GetMenuPresenter().GetPage(0).GetSourcePath());
				// A page inserted at the end of a full menu takes the last place.
				RecentFilesPresenter menu = app.RecentFiles.GetMenuPresenter();
				menu.InsertPage(3, Path.Combine(dir, "d.ecx"), 3);
				Assert.Equal(3, menu.PageCount());
				Assert.Equal(Path.Combine(dir, "d.ecx"), menu.GetPage(2).GetSourcePath());

				File.WriteAllText(Path.Combine(dir, "RecentFiles.cfg"), "oLoNfIlE0001 { Header { } ");
				TestApp.Forget();
				InvalidOperationError error = Assert.Throws<InvalidOperationError>(() => app.AddRecentFile(b));
				Assert.Contains("Configuration file 'RecentFiles.cfg' is corrupted.", error.GetMessage());
			});
		}

		/// <summary>A node with real FloatProperties, joined to a history and undo queue as HistoryDocument joins them.</summary>
		private static AbstractProperty Tracked(out HistoryManager history, out ActionQueue queue)
		{
			queue = new ActionQueue(32);
			history = new HistoryManager(queue);
			AbstractProperty node = new AbstractProperty("Engine", history);
			node.Append(new FloatProperty("Contrast", "Contrast", 0f, history));
			node.Append(new FloatProperty("Saturation", "Saturation", 100f, history));
			history.Start(node);
			return node;
		}

		private static FloatProperty Get(AbstractProperty node, string id)
		{
			return (FloatProperty)node.FindByFullId(id);
		}

		[Fact]
		public void TwoRecordedChangesUndoAndRedoInOrderWithTheirTexts()
		{
			HistoryManager history;
			ActionQueue queue;
			AbstractProperty node = Tracked(out history, out queue);
			FloatProperty saturation = Get(node, "Saturation");
			int changes = 0;
			queue.AddChangedHandler((s, e) => changes++);
			Assert.False(queue.CanUndo());
			saturation.TrySetFloatValue(40f);
			saturation.TrySetFloatValue(25f);
			Assert.Equal(2, changes);
			Assert.Equal(3, history.LevelCount);
			Assert.True(queue.CanUndo());
			Assert.False(queue.CanRedo());
			Assert.Equal("25.00", queue.GetUndoText());

			queue.Undo();
			Assert.Equal(40f, saturation.GetFloatValue());
			Assert.Equal("40.00", queue.GetUndoText());
			Assert.Equal("25.00", queue.GetRedoText());
			queue.Undo();
			Assert.Equal(100f, saturation.GetFloatValue());
			Assert.False(queue.CanUndo());
			Assert.Equal(1, history.LevelCount);
			Assert.Throws<InvalidOperationError>(() => queue.GetUndoText());

			queue.Redo();
			Assert.Equal(40f, saturation.GetFloatValue());
			Assert.True(queue.CanRedo());
			queue.Redo();
			Assert.Equal(25f, saturation.GetFloatValue());
			Assert.False(queue.CanRedo());
			Assert.Equal(3, history.LevelCount);
			// A new change after an undo drops the redo side.
			queue.Undo();
			saturation.TrySetFloatValue(60f);
			Assert.False(queue.CanRedo());
			Assert.Equal(new[] { "40.00", "60.00" }, queue.GetUndoHistory().ToArray());
			// A source with a child this node lacks is refused, and the node still reports its changes.
			AbstractProperty other = new AbstractProperty("Engine", null);
			other.Append(new FloatProperty("Exposure", "Exposure", 1f, null));
			Assert.Throws<ArgumentError>(() => node.UpdateFrom(other));
			int nodeChanges = 0;
			node.AddChangedListener((s, e) => nodeChanges++);
			saturation.TrySetFloatValue(70f);
			Assert.Equal(1, nodeChanges);
		}

		[Fact]
		public void HistoryAddsVersionsMovesBetweenLevelsAndReadsBackFromItsFile()
		{
			HistoryManager history;
			ActionQueue queue;
			AbstractProperty node = Tracked(out history, out queue);
			Get(node, "Contrast").TrySetFloatValue(10f);
			Get(node, "Saturation").TrySetFloatValue(40f);
			Get(node, "Saturation").TrySetFloatValue(25f);
			history.MoveToLevel(2);
			Assert.Equal(40f, Get(node, "Saturation").GetFloatValue());
			history.InsertVersionAtCurrent();
			Assert.Equal(5, history.LevelCount);
			Assert.Equal(3, history.CurrentLevel);
			Assert.Equal(HistoryLevelKind.Value4, history.GetLevelKind(3));
			Assert.Equal(1, history.GetLevelInfo(3).versionNumber);
			Assert.Equal("Create version", queue.GetUndoText());
			history.MoveToLevel(4);
			Assert.Equal(25f, Get(node, "Saturation").GetFloatValue());
			history.MoveToLevel(0);
			Assert.Equal(100f, Get(node, "Saturation").GetFloatValue());
			Assert.Equal(0f, Get(node, "Contrast").GetFloatValue());
			queue.Undo();
			Assert.Equal(4, history.CurrentLevel);
			Assert.Equal(10f, Get(node, "Contrast").GetFloatValue());
			// Only a version level can be removed.
			Assert.Throws<InvalidOperationError>(() => history.RemoveVersion(1));
			// Presets applied one after another share one level, which undo takes back.
			history.SetComment("Vivid");
			history.SetComment("Soft");
			Assert.Equal(6, history.LevelCount);
			Assert.Equal("Soft", history.GetLevelInfo(5).machineInfo);
			queue.Undo();
			Assert.Equal("Vivid", history.GetLevelInfo(5).machineInfo);
			queue.Undo();
			Assert.Equal(5, history.LevelCount);

			// A project file keeps the history: a change level stores only its property and a
			// version none, so reading rebuilds each level on the one before.
			MainApplication app = TestApp.Start();
			history.MoveToLevel(2);
			string path = Path.Combine(Path.GetTempPath(), "history-" + Guid.NewGuid().ToString("N") + ".pref");
			PreferenceFile file = (PreferenceFile)new PreferenceFileFactory(app).CreateFile(path);
			Assert.Equal(FileErrorCategory.Value0, file.Save(history, "Test", 1, new Bitmap(8, 8), ErrorHandlingMode.Value1).Category);
			HistoryManager read;
			ActionQueue readQueue;
			AbstractProperty readNode = Tracked(out read, out readQueue);
			int version = 0;
			FileErrorInfo error = null;
			file.Load(read, "Test", 1, ref version, ErrorHandlingMode.Value1, ref error);
			Assert.Equal(FileErrorCategory.Value0, error.Category);
			Assert.Equal(5, read.LevelCount);
			Assert.Equal(2, read.CurrentLevel);
			Assert.Equal(HistoryLevelKind.Value4, read.GetLevelKind(3));
			Assert.Equal(40f, Get(readNode, "Saturation").GetFloatValue());
			read.MoveToLevel(4);
			Assert.Equal(25f, Get(readNode, "Saturation").GetFloatValue());
			Assert.Equal(10f, Get(readNode, "Contrast").GetFloatValue());
			// A version inserted or removed after the current level leaves the current level as it is.
			read.MoveToLevel(1);
			read.InsertVersion(2);
			Assert.Equal(1, read.CurrentLevel);
			read.RemoveVersion(4);
			Assert.Equal(1, read.CurrentLevel);
			Assert.Equal(HistoryLevelKind.Value4, read.GetLevelKind(3));
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using App.Presets;
using App.Ui;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// The Browse room's jobs through the program's own joins: the session MainApplication hands to
	/// the room, the room's ActionQueue and its undo/redo overrides, its buttons and ShowPath.
	/// </summary>
	public class BrowseRoomTests
	{
		private static MainApplication App()
		{
			MainApplication app = TestApp.Start();
			app.ActiveRoom = Room.Value1;
			return app;
		}

		private static RecentFoldersManager Session(MainApplication app)
		{
			return TestApp.Get<RecentFoldersManager>(app, "recentFolders");
		}

		/// <summary>A fresh folder with plain JPEGs (no EXIF) of the given names.</summary>
		private static string Folder(params string[] names)
		{
			string dir = TestApp.NewFolder();
			foreach (string name in names)
				TestApp.Jpeg(Path.Combine(dir, name), System.Drawing.Color.FromArgb(40 * name.Length % 255, 120, 60), 0);
			return dir;
		}

		/// <summary>Puts the files of a folder into the Image Selection as the Add button does.</summary>
		private static void AddToSelection(MainApplication app, string dir, params string[] names)
		{
			Session(app).Picker.ClearImages();
			app.ClearHistory();
			List<ImageItem> items = TestApp.OpenItems(Array.ConvertAll(names, name => Path.Combine(dir, name)));
			app.commandHistory.Record(new AddImagesCommand(Session(app), items));
		}

		private static void SetShutter(MainApplication app, int row, float seconds)
		{
			app.commandHistory.Record(new ExifEditCommand(Session(app), seconds, row, 1));
		}

		[Fact]
		public void EditedShutterSpeedsOrderTheBracketAroundItsMedianAndUndoRedoGoTheRightWay()
		{
			MainApplication app = App();
			string dir = Folder("a.jpg", "b.jpg", "c.jpg");
			AddToSelection(app, dir, "a.jpg", "b.jpg", "c.jpg");
			ImageSelection picker = Session(app).Picker;
			SetShutter(app, 0, 1f / 250f);
			SetShutter(app, 1, 1f / 60f);
			SetShutter(app, 2, 1f / 15f);
			Assert.True(picker.IsReady());
			// EV = log2(N²/t): the median shot is the reference, the shorter one lies above it.
			Assert.Equal(Math.Log(250.0 / 60.0, 2.0), picker.GetImage(0).ExposureOffset, 3);
			Assert.Equal(0f, picker.GetImage(1).ExposureOffset);
			Assert.Equal(-2.0, picker.GetImage(2).ExposureOffset, 3);

			RoomControl room = app.GetRoom(Room.Value1);
			Assert.Equal("Edit Exif value in Image Selection List", room.UndoDescription());
			room.Undo();
			Assert.False(picker.GetImage(2).ShutterSpeed.HasValue);
			Assert.False(picker.IsReady());
			room.Redo();
			Assert.Equal(1f / 15f, picker.GetImage(2).ShutterSpeed.Value);
			Assert.Equal(-2.0, picker.GetImage(2).ExposureOffset, 3);
			for (int i = 0; i < 4; i++)
				room.Undo();
			Assert.Equal(0, picker.GetCount());
			Assert.False(room.CanUndo());
			room.Redo();
			Assert.Equal(3, picker.GetCount());
			Assert.Equal("Edit Exif value in Image Selection List", room.RedoDescription());
			// A null snapshot restores an empty selection.
			picker.RestoreImages(null);
			Assert.Equal(0, picker.GetCount());
			Assert.False(picker.IsReady());
		}

		[Fact]
		public void CreateHdrProjectOpensItInTheEditRoomNamedAfterTheFirstImage()
		{
			MainApplication app = App();
			string dir = Folder("x1.jpg", "x2.jpg");
			AddToSelection(app, dir, "x1.jpg", "x2.jpg");
			SetShutter(app, 0, 1f / 30f);
			SetShutter(app, 1, 1f / 125f);
			// Not ready, the button would warn in a modal dialog.
			Assert.True(Session(app).Picker.IsReady());
			((Button)Find(app.browseRoomView, OloLocalize.Translations._("Create HDR Project"))).PerformClick();
			// The stack is sorted by EV, so the brighter 1/30 s shot comes first and names the file.
			Assert.Equal(Room.Value2, app.ActiveRoom);
			Assert.Equal("x1-HDR.ecx", app.editRoomView.GetModuleName());
			// Creation only reserves the name beside the first image; the first save writes it.
			Assert.False(File.Exists(Path.Combine(dir, "x1-HDR.ecx")));
			Assert.True(app.editRoomView.HasUnsavedChanges());
			Assert.True(app.editRoomView.CloseModule(true));
		}

		private static Control Find(Control parent, string text)
		{
			foreach (Control child in parent.Controls)
			{
				Control found = child.Text == text ? child : Find(child, text);
				if (found != null)
					return found;
			}
			return null;
		}

		[Fact]
		public void FolderShowsAFailedFileFollowsTheDiskAndIsRecentAfterARestart()
		{
			MainApplication app = App();
			string dir = Folder("p1.jpg");
			File.WriteAllText(Path.Combine(dir, "p2.jpg"), "not a jpeg");
			app.commandHistory.Record(new FileSelectionUndoAction(Session(app), new List<string> { Path.Combine(dir, "p1.jpg") }));
			Assert.True(app.commandHistory.CanUndo());
			app.browseRoomView.ShowPath(dir);
			// Choosing a folder empties the room's undo history.
			Assert.False(app.commandHistory.CanUndo());
			RecentFilesPresenter browser = Session(app).GetBrowser();
			Assert.Equal(2, browser.PageCount());
			browser.LoadSingle(1);
			Assert.True(browser.GetPage(1).IsCorrupted());
			Assert.False(string.IsNullOrEmpty(browser.GetPage(1).GetResultMessage()));
			browser.LoadSingle(0);
			Assert.False(browser.GetPage(0).IsCorrupted());
			Assert.NotNull(browser.GetPage(0).GetThumbnail());

			// A click in the grid is an undoable file selection and keeps the Shift+click anchor.
			PagedScrollBase grid = TestApp.Get<PagedScrollBase>(app.browseRoomView, "grid");
			Application.DoEvents();
			typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
			Assert.Equal(new[] { Path.Combine(dir, "p1.jpg") }, Session(app).GetSelectedFiles());
			Assert.Equal(0, grid.GetAnchorIndex());
			app.browseRoomView.Undo();
			Assert.Empty(Session(app).GetSelectedFiles());
			Assert.Empty(grid.GetSelectedIndices());
			// Another grid zoomed to the level the room's grid shows gets that cell size too.
			using (PageGridControl other = new PageGridControl(browser, ScrollDirection.Value1))
			{
				other.SetZoomLevel(Session(app).GetZoomLevel());
				Assert.Equal(grid.GetViewSize(), other.GetViewSize());
			}

			File.Copy(Path.Combine(dir, "p1.jpg"), Path.Combine(dir, "p3.jpg"));
			File.Delete(Path.Combine(dir, "p2.jpg"));
			TestApp.Pump(() => browser.PageCount() == 2 && browser.IndexOfPage(Path.Combine(dir, "p3.jpg")) == 1);
			Assert.Equal(Path.Combine(dir, "p3.jpg"), browser.GetPage(1).GetSourcePath());
			Assert.Equal(2, browser.PageCount());

			// A new session, as the next start makes, reads BrowseRecentFolder.cfg.
			using (RecentFoldersManager restarted = new RecentFoldersManager(app.mainWindow, app))
				Assert.Equal(dir, restarted.GetRecentFolders()[0]);
		}

		[Fact]
		public void ASelectionThatIsNotReadyTellsWhatIsMissing()
		{
			MainApplication app = App();
			string dir = Folder("n1.jpg", "n2.jpg");
			AddToSelection(app, dir, "n1.jpg", "n2.jpg");
			ImageSelection picker = Session(app).Picker;
			Assert.False(picker.IsReady());
			Assert.False(picker.IsExposureComputed());
			Assert.Contains("Shutter Speed", picker.GetDescription());
			SetShutter(app, 0, 1f / 60f);
			// One image with a value and one without: still not ready, nothing computed.
			Assert.False(picker.IsReady());
			Assert.False(picker.IsReadyForRelight());
			// Compensation mode needs the compensation values instead.
			picker.SetUseExposureCompensation(true);
			Assert.Contains("Exposure Compensation", picker.GetDescription());
			picker.SetUseExposureCompensation(false);
			// A removal of an image that is not in the list is refused.
			ImageItem stranger = picker.GetImage(0).Clone();
			stranger.SourcePath = Path.Combine(dir, "none.jpg");
			Assert.Throws<InvalidOperationError>(() => app.commandHistory.Record(new RemoveImagesCommand(Session(app), new List<ImageItem> { stranger })));
			Assert.Equal(2, picker.GetCount());
		}
	}
}

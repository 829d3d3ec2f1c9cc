using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using App.Presets;
using App.Ui;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// The start path (licence answer, first-run preferences, the hand-off) and the preference
	/// dialogs' save paths, through MainApplication and MainForm as the program joins them.
	/// </summary>
	public class StartAndPreferencesTests
	{
		/// <summary>The preferences read from Preferences.pref as at a new start.</summary>
		private static UserPreferences Reload(MainApplication app)
		{
			TestApp.Forget();
			return app.GetPreferences();
		}

		private static ToolStripItem Menu(MainForm form, string name)
		{
			return TestApp.Get<ToolStripItem>(form, name);
		}

		private static string Bracket(string dir, string name, uint den)
		{
			return TestApp.Jpeg(Path.Combine(dir, name), System.Drawing.Color.Black, den);
		}

		[Fact]
		public void HandedOffBracketOpensAnHdrProjectThatEvaluationModeKeepsUnsavedAndWatermarked()
		{
			MainApplication app = TestApp.Start();
			MainForm form = (MainForm)ApplicationBase.GetMainForm();
			string dir = TestApp.NewFolder(), cwd = Environment.CurrentDirectory;
			// Named as a shell in their folder passes them.
			Environment.CurrentDirectory = dir;
			form.ImportFiles(new[] { "-hdr", "-deghost", "2", "-align", "1", Path.GetFileName(Bracket(dir, "a.jpg", 250)), Path.GetFileName(Bracket(dir, "b.jpg", 60)), Path.GetFileName(Bracket(dir, "c.jpg", 15)) });
			EditRoom room = app.editRoomView;
			TestApp.Pump(() => room.IsModuleReady());
			try
			{
				Assert.Equal(Room.Value2, app.ActiveRoom);
				HdrProject project = TestApp.Get<HdrProject>(room, "currentModule");
				Assert.Equal(2, project.DeGhost.GetIntValue());
				Assert.Equal(1, project.AutoAlign.GetIntValue());
				Assert.True(room.IsModuleReady());
				// The stand-in answered Evaluation at Shown: the restricted mode.
				Assert.True(app.AreCommandsEnabled());
				Assert.True(room.photoView.hasBackgroundTexture);
				string[] licensed = { "saveToolStripMenuItem", "saveAsToolStripMenuItem", "exportToolStripMenuItem", "ExportToTiffToolStripMenuItem", "ExportToJpegToolStripMenuItem",
					"ExportToHDRToolStripMenuItem", "ExportToApp_ToolStripMenuItem", "batchStripMenuItem" };
				Assert.All(licensed, name => Assert.False(Menu(form, name).Enabled));
				// What a Valid answer sets lifts exactly these restrictions.
				app.SetCommandsEnabled(false);
				form.UpdateMenuState();
				Assert.All(licensed, name => Assert.True(Menu(form, name).Enabled));
			}
			finally
			{
				app.SetCommandsEnabled(true);
				room.TryCloseModule();
				app.ActiveRoom = Room.Value1;
				form.UpdateMenuState();
				Environment.CurrentDirectory = cwd;
			}
		}

		[Fact]
		public void FirstStartStoresTheInstallIdAndCountsTheLaunchInPreferencesPref()
		{
			MainApplication app = TestApp.Start();
			string id = app.GetPreferences().GetInstallId();
			Assert.False(string.IsNullOrEmpty(id));
			UserPreferences stored = Reload(app);
			Assert.Equal(id, stored.GetInstallId());
			Assert.Equal(1, stored.GetLaunchCount());
		}

		[Fact]
		public void HandOffRequestFollowsItsOptionsAndRejectsBadOnes()
		{
			ImportRequest request = new ImportRequest();
			request.Parse(new[] { "-Denoise", "-align", "1", "-export", "-out", "/tmp/x", "a.tif", "b.tif", "c.tif" });
			Assert.Equal(ImportRequestStatus.Value0, request.status);
			Assert.Equal(ImportAction.Value3, request.action);
			Assert.Equal(ProjectKind.Value2, request.projectKind);
			Assert.Equal(new[] { "a.tif", "b.tif", "c.tif" }, request.files);
			Assert.Equal(1, request.align);
			Assert.True(request.isExport);
			Assert.Equal("/tmp/x", request.outputFolder);

			request = new ImportRequest();
			request.Parse(new[] { "/photos" });
			Assert.Equal(ImportRequestStatus.Value0, request.status);
			Assert.Equal(ImportAction.Value1, request.action);

			foreach (var bad in new[] { new[] { "-hdr", "-fast", "a.tif" }, new[] { "-hdr", "a.tif", "-deghost", "3" }, new[] { "-hdr", "a.tif", "-out" }, new[] { "-relight" } })
			{
				request = new ImportRequest();
				request.Parse(bad);
				Assert.NotEqual(ImportRequestStatus.Value0, request.status);
			}
		}

		[Fact]
		public void DisplayProfileChoiceReachesThePreviewProfileAndIsSavedWhileANonIccFileGivesItsError()
		{
			MainApplication app = TestApp.Start();
			app.GetDisplayColorProfile();
			DisplayColorProfileSettings settings = TestApp.Get<DisplayColorProfileSettings>(app, "displayColorProfileSettings");
			string dir = TestApp.NewFolder();
			string notIcc = Path.Combine(dir, "not-a-profile.icc");
			File.WriteAllText(notIcc, new string('x', 200));
			// A bare ICC header: declared size 132, 'acsp' at 36.
			byte[] header = new byte[132];
			header[3] = 132;
			Encoding.ASCII.GetBytes("acsp").CopyTo(header, 36);
			string icc = Path.Combine(dir, "display-test.icc");
			File.WriteAllBytes(icc, header);

			cDisplayColorSpaceControl control = new cDisplayColorSpaceControl(settings);
			control.IccFile_RadioButton.Checked = true;
			control.IccFile_TextBox.Text = notIcc;
			Assert.True(settings.HasError);
			Assert.Contains("not a valid ICC profile", control.Status_Label.Text);
			Assert.Null(settings.Profile);
			Assert.NotNull(app.GetDisplayColorProfile());

			control.IccFile_TextBox.Text = icc;
			Assert.False(settings.HasError);
			Assert.Same(settings.Profile, app.GetDisplayColorProfile());
			// OK in EditDisplayColorProfile: copied into the preferences and saved.
			UserPreferences prefs = app.GetPreferences();
			prefs.displayColorPrefs.IccFileName = settings.IccFileName;
			prefs.displayColorPrefs.ColorSpaceMode = settings.ColorSpaceMode;
			app.SavePreferences();
			prefs = Reload(app);
			Assert.Equal(icc, prefs.displayColorPrefs.IccFileName);
			Assert.Equal(1, (int)prefs.displayColorPrefs.ColorSpaceMode);
			control.Standard_RadioButton.Checked = true;
			Assert.Equal(2, (int)settings.ColorSpaceMode);
		}

		[Fact]
		public void ExternalEditorChoiceIsSavedAndNamesTheExportMenuItem()
		{
			MainApplication app = TestApp.Start();
			MainForm form = (MainForm)ApplicationBase.GetMainForm();
			cExternalEditorPrefsControl control = new cExternalEditorPrefsControl();
			control.LoadSettings(app.GetPreferences().externalEditorPrefs);
			Assert.Equal("Photoshop.exe", control.EditorPath_TextBox.Text);
			Assert.Equal(0, control.FileType_ComboBox.SelectedIndex);
			control.EditorPath_TextBox.Text = "/usr/bin/gimp";
			control.FileType_ComboBox.SelectedIndex = 1;
			control.SaveSettings(app.GetPreferences().externalEditorPrefs);
			app.SavePreferences();
			Assert.Equal("/usr/bin/gimp", Reload(app).externalEditorPrefs.EditorPath);
			Assert.Equal(1, (int)app.GetExportFileType());
			form.UpdateMenuState();
			Assert.Equal("Export To gimp...", Menu(form, "ExportToApp_ToolStripMenuItem").Text);

			control.EditorPath_TextBox.Text = "";
			control.SaveSettings(app.GetPreferences().externalEditorPrefs);
			form.UpdateMenuState();
			Assert.Equal("Export To Unknown...", Menu(form, "ExportToApp_ToolStripMenuItem").Text);
			control.EditorPath_TextBox.Text = "Photoshop.exe";
			control.FileType_ComboBox.SelectedIndex = 0;
			control.SaveSettings(app.GetPreferences().externalEditorPrefs);
			app.SavePreferences();
		}

		[Fact]
		public void LanguageChoiceIsSavedAndIsTheCultureOfTheNextStart()
		{
			MainApplication app = TestApp.Start();
			cLanguagePrefsControl control = new cLanguagePrefsControl();
			control.SetCultures(new[] { null, CultureInfo.GetCultureInfo("en") });
			Assert.Equal("Default", control.Language_ListBox.Items[0]);
			control.SetSelectedIndex(1);
			// OK in EditLanguagePreferences stores the chosen culture's name.
			app.GetPreferences().SetLanguage(CultureInfo.GetCultureInfo("en").Name);
			app.SavePreferences();
			UserPreferences prefs = Reload(app);
			Assert.Equal(1, control.GetSelectedIndex());
			Assert.Equal("en", prefs.GetLanguage());
			Assert.Equal("en", prefs.GetUICulture().Name);
			prefs.SetLanguage("Default");
			app.SavePreferences();
		}
	}
}

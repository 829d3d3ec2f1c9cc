using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using App.Presets;
using App.Ui;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// Project files (save, reopen, close, corrupted files) and the batch, through the program's own
	/// classes. Saving and the batch need a licensed copy: those tests set the state a Valid licence
	/// answer sets (SetCommandsEnabled(false)) and put the evaluation state back afterwards.
	/// </summary>
	public class ProjectAndBatchTests
	{
		private static readonly BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

		/// <summary>Bracketed JPEGs: shot i of each set of three gets 1/200, 1/50 or 1/12 s in its EXIF.</summary>
		private static string Folder(params string[] names)
		{
			string dir = TestApp.NewFolder();
			for (int i = 0; i < names.Length; i++)
				TestApp.Jpeg(Path.Combine(dir, names[i]), System.Drawing.Color.FromArgb(40 + 70 * (i % 3), 90, 200 - 60 * (i % 3)), new uint[] { 200, 50, 12 }[i % 3]);
			return dir;
		}

		/// <summary>A new HDR project of the files, built as the Create button builds it.</summary>
		private static HdrProject Create(string dir, params string[] names)
		{
			ImageSelection selection = TestApp.Selection(Array.ConvertAll(names, name => Path.Combine(dir, name)));
			Assert.True(selection.IsReady());
			return HdrProject.CreateFromLightroom(true, true, 100, selection);
		}

		/// <summary>The project file opened as a double-click in the Browse room opens it.</summary>
		private static HdrProject Open(MainApplication app, string path)
		{
			TestApp.CloseProject();
			app.browseRoomView.OpenImageFile(TestApp.Open(path));
			Assert.True(TestApp.Pump(() => app.editRoomView.IsModuleReady()));
			return TestApp.Get<HdrProject>(app.editRoomView, "currentModule");
		}

		private static HdrProject Bind(MainApplication app, HdrProject project)
		{
			Assert.NotNull(project);
			TestApp.CloseProject();
			app.ActiveRoom = Room.Value2;
			Assert.True(app.editRoomView.BindModule(project));
			Assert.True(TestApp.Pump(() => app.editRoomView.IsModuleReady()));
			return project;
		}

		private static List<string> Levels(HdrProject project)
		{
			List<string> levels = new List<string>();
			HistoryManager history = project.GetHistory();
			for (int i = 0; i < history.LevelCount; i++)
				levels.Add(history.GetLevelInfo(i).title + "=" + history.GetLevelInfo(i).currentValue);
			return levels;
		}

		[Fact]
		public void SavedProjectReopensWithItsImagesSettingsOrientationAndHistory()
		{
			MainApplication app = TestApp.Start();
			string dir = Folder("r_1.jpg", "r_2.jpg", "r_3.jpg");
			try
			{
				app.SetCommandsEnabled(false);
				HdrProject project = Bind(app, Create(dir, "r_1.jpg", "r_2.jpg", "r_3.jpg"));
				string path = Path.Combine(dir, project.DocumentName);
				// File›Save of a new project commits through WriteProjectFile once its dialog has
				// confirmed the proposed name beside the first image.
				typeof(ImageDocument).GetMethod("WriteProjectFile", Hidden).Invoke(project, new object[] { ErrorHandlingMode.Value3 });
				Assert.True(app.editRoomView.CloseModule(true));

				project = Open(app, path);
				project.Engine.ContrastLevel.TrySetFloatValue(25f);
				project.Engine.SaturationLevel.TrySetFloatValue(80f);
				project.GetRenderer().RotateClockwise();
				Assert.True(project.IsDirty);
				List<string> levels = Levels(project);
				Assert.Equal(3, levels.Count);
				Assert.True(project.SaveDocument());
				Assert.False(project.IsDirty);
				Assert.True(app.editRoomView.CloseModule(true));

				project = Open(app, path);
				Assert.Equal(3, project.HdrParams.Stack.GetChildCount());
				Assert.True(File.Exists(project.HdrParams.Stack.GetItem(0).ImageProperty.GetPathValue()));
				Assert.Equal(25f, project.Engine.ContrastLevel.GetFloatValue());
				Assert.Equal(80f, project.Engine.SaturationLevel.GetFloatValue());
				Assert.Equal(6, (int)project.GetOrientation());
				Assert.Equal(levels, Levels(project));
				Assert.False(project.IsDirty);
				Assert.Contains(path, File.ReadAllText(Path.Combine(ApplicationBase.GetDataDirectory(), "RecentFiles.cfg")));
				Assert.True(app.editRoomView.CloseModule(true));
			}
			finally
			{
				app.SetCommandsEnabled(true);
			}
		}

		/// <summary>
		/// A host's temporary exports in its import folder, opened as the hand-off's -export opens
		/// them: a cancelled close keeps them, a close that goes ahead deletes them and the folder.
		/// </summary>
		[Fact]
		public void ClosingAnExportProjectDeletesTheHostsTemporaryFilesOnlyWhenItCloses()
		{
			MainApplication app = TestApp.Start();
			string import = Directory.CreateDirectory(Path.Combine(Folder(), "_photoengine_import")).FullName;
			string[] paths = new string[3];
			for (int i = 0; i < 3; i++)
				paths[i] = TestApp.Jpeg(Path.Combine(import, "__photoengine_temp" + i + ".jpg"), System.Drawing.Color.FromArgb(40 + 70 * i, 90, 200 - 60 * i), new uint[] { 200, 50, 12 }[i]);
			ImageSelection selection = TestApp.Selection(paths);
			selection.IsExport = true;
			selection.OutputFolder = Folder();
			try
			{
				app.SetCommandsEnabled(false);
				HdrProject project = Bind(app, HdrProject.CreateFromLightroom(true, true, 100, selection));
				project.Engine.ContrastLevel.TrySetFloatValue(40f);
				Assert.False(app.editRoomView.TryCloseModule());
				Assert.StartsWith("MessageDialog", NoModalDialogAttribute.TakeOpened());
				Assert.All(paths, path => Assert.True(File.Exists(path)));
				app.SetCommandsEnabled(true);
				Assert.True(app.editRoomView.TryCloseModule());
				Assert.False(Directory.Exists(import));
			}
			finally
			{
				app.SetCommandsEnabled(true);
			}
		}

		[Fact]
		public void ACorruptedProjectFileGivesTheCorruptedFileMessage()
		{
			MainApplication app = TestApp.Start();
			string path = Path.Combine(Folder(), "bad.ecx");
			File.WriteAllText(path, "not a project file");
			ImageFile file = app.CreateImageFile(path);
			FileErrorInfo info = null;
			file.OpenFile(true, ErrorHandlingMode.Value1, ref info);
			Assert.True(file.IsCorrupted());
			Assert.Equal(FileErrorCategory.Value9, info.Category);
			Assert.Equal("Invalid file format", info.Title);
			Assert.Equal(string.Format("Unknown file header found while reading the '{0}' file.", path), info.Details);
		}

		[Fact]
		public void InEvaluationModeTheBatchRefusesAndClosingNeitherAsksNorSaves()
		{
			MainApplication app = TestApp.Start();
			app.SetCommandsEnabled(true);
			string dir = Folder("e_1.jpg", "e_2.jpg", "e_3.jpg");
			HdrProject project = Bind(app, Create(dir, "e_1.jpg", "e_2.jpg", "e_3.jpg"));
			string path = Path.Combine(dir, project.DocumentName);
			string before = File.Exists(path) ? File.ReadAllText(path) : null;
			project.Engine.ContrastLevel.TrySetFloatValue(40f);
			Assert.True(app.editRoomView.HasUnsavedChanges());
			// The batch refuses before its settings dialog, and the close needs no answer.
			new BatchRunner(app.mainWindow, new cBatchProgressControl()).StartBatch();
			Assert.True(app.editRoomView.TryCloseModule());
			Assert.Equal(before, File.Exists(path) ? File.ReadAllText(path) : null);
		}

		/// <summary>
		/// The batch dialog's answers are put into the runner's fields, then its own steps run: three
		/// bracketed sets, paused after each; Continue saves a set, Cancel stops before the third.
		/// </summary>
		[Fact]
		public void BatchSavesOneResultPerBracketedSetAndCancelStopsBetweenSets()
		{
			MainApplication app = TestApp.Start();
			string source = Folder("s1_1.jpg", "s1_2.jpg", "s1_3.jpg", "s2_1.jpg", "s2_2.jpg", "s2_3.jpg", "s3_1.jpg", "s3_2.jpg", "s3_3.jpg");
			string destination = Folder();
			cBatchProgressControl progress = new cBatchProgressControl();
			BatchRunner runner = new BatchRunner(app.mainWindow, progress);
			var answers = new Dictionary<string, object> { { "app", app }, { "sourceDirectory", source }, { "imagesPerSet", 3 }, { "destinationDirectory", destination }, { "saveFormat", 0 }, { "pauseAfterEach", true } };
			foreach (var answer in answers)
				typeof(BatchRunner).GetField(answer.Key, Hidden).SetValue(runner, answer.Value);
			try
			{
				app.SetCommandsEnabled(false);
				typeof(BatchRunner).GetMethod("LoadImageSets", Hidden).Invoke(runner, null);
				int[] progressWhenProcessed = { 166, 500, 833 };
				for (int set = 0; set < 3; set++)
				{
					Assert.True(TestApp.Pump(() => progress.Continue_Button.Enabled));
					Assert.Equal(progressWhenProcessed[set], progress.Batch_ProgressBar.Value);
					(set < 2 ? progress.Continue_Button : progress.Cancel_Button).PerformClick();
				}
				string[] results = Array.ConvertAll(Directory.GetFiles(destination), Path.GetFileName);
				Array.Sort(results);
				Assert.Equal(new[] { "s1_1-HDR.jpg", "s2_1-HDR.jpg" }, results);
				// The sets' projects are not saved: the source folder keeps only its nine shots.
				Assert.Equal(9, Directory.GetFiles(source).Length);
				Assert.False(progress.Cancel_Button.Enabled);
			}
			finally
			{
				app.SetCommandsEnabled(true);
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using App.Presets;
using App.Ui;
using Xunit;

namespace App.Tests
{
	/// <summary>Relight projects and presets.</summary>
	public class RelightAndPresetTests
	{
		/// <summary>A 64x48 JPEG whose left half is one grey and right half another.</summary>
		private static string Jpeg(string folder, string name, int left, int right)
		{
			string path = Path.Combine(folder, name);
			using (Bitmap bitmap = new Bitmap(64, 48))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.FillRectangle(new SolidBrush(System.Drawing.Color.FromArgb(left, left, left)), 0, 0, 32, 48);
					g.FillRectangle(new SolidBrush(System.Drawing.Color.FromArgb(right, right, right)), 32, 0, 32, 48);
				}
				bitmap.Save(path, ImageFormat.Jpeg);
			}
			return path;
		}

		private static unsafe float Red(ImagePyramid renderer, int x, int y)
		{
			renderer.LoadLevel(0);
			float r = 0f, g = 0f, b = 0f;
			Assert.True(renderer.TryReadPixels(0, x, y, &r, &g, &b));
			return r;
		}

		[Fact]
		public void RelightLightIntensityChangesOnlyItsPixelsAndUndoes()
		{
			string folder = TestApp.NewFolder();
			// Light 1 lights the left half only; light 2 lights the whole scene dimly.
			RelightProject project = RelightProject.CreateFromLightroom(true, true, 100, TestApp.Selection(Jpeg(folder, "a.jpg", 160, 0), Jpeg(folder, "b.jpg", 60, 60)));
			Assert.Equal("a-RL.ecx", project.DocumentName);
			RelightRenderer stage = project.Renderer;
			TestApp.Load(stage);
			float left = Red(stage, 8, 24), right = Red(stage, 56, 24);
			stage.intensityLevels[0].TrySetFloatValue(2f);
			Assert.True(Red(stage, 8, 24) > left + 20f);
			Assert.InRange(Red(stage, 56, 24), right - 3f, right + 3f);
			project.UndoStack.Undo();
			Assert.Equal(0f, stage.intensityLevels[0].GetFloatValue());
			Assert.Equal(left, Red(stage, 8, 24));
			project.Dispose();
		}

		[Fact]
		public void RelightLevelWithAnUnreadableLightReportsTheError()
		{
			string folder = TestApp.NewFolder();
			string second = Jpeg(folder, "b.jpg", 60, 60);
			RelightProject project = RelightProject.CreateFromLightroom(true, true, 100, TestApp.Selection(Jpeg(folder, "a.jpg", 160, 0), second));
			File.WriteAllText(second, "not an image");
			TestApp.Load(project.Renderer);
			Assert.Equal(LevelState.Value3, project.Renderer.GetState(0));
			Assert.Contains("b.jpg", project.Renderer.GetLabel(0));
			project.Dispose();
		}

		[Fact]
		public void PresetSavedFromOneProjectAppliesToAnotherAfterARestartAndUndoes()
		{
			string folder = TestApp.NewFolder();
			MainApplication app = TestApp.Start();
			HdrProject source = HdrProject.CreateFromLightroom(true, true, 100, TestApp.Selection(Jpeg(folder, "a.jpg", 120, 40)));
			source.Engine.SaturationLevel.TrySetFloatValue(150f);
			source.Engine.ContrastLevel.TrySetFloatValue(30f);
			Assert.True(app.GetPresetManager().AddPreset(false, "Vivid", source.Engine));
			// A new manager reads the User folder as the next start does.
			PresetManager manager = new PresetManager();
			ProjectPreset preset = Find(manager, "Vivid");
			HdrProject target = HdrProject.CreateFromLightroom(true, true, 100, TestApp.Selection(Jpeg(folder, "b.jpg", 90, 90)));
			target.ApplyPreset(preset);
			Assert.Equal(150f, target.Engine.SaturationLevel.GetFloatValue());
			Assert.Equal(30f, target.Engine.ContrastLevel.GetFloatValue());
			target.UndoStack.Undo();
			Assert.Equal(100f, target.Engine.SaturationLevel.GetFloatValue());
			Assert.Equal(0f, target.Engine.ContrastLevel.GetFloatValue());
			source.Dispose();
			target.Dispose();
		}

		private static int IndexOf(PresetManager manager, string name)
		{
			for (int i = 0; i < manager.Count; i++)
				if (manager.GetPreset(i).GetDisplayName() == name)
					return i;
			return -1;
		}

		private static ProjectPreset Find(PresetManager manager, string name)
		{
			int index = IndexOf(manager, name);
			return index < 0 ? null : manager.GetPreset(index);
		}

		[Fact]
		public void FavouriteAndCategoryPersistAndDeleteRemovesTheFile()
		{
			MainApplication app = TestApp.Start();
			using (HdrRenderer renderer = new HdrRenderer(null, 0, null))
			{
				Assert.True(app.GetPresetManager().AddPreset(false, "Kept", renderer));
			}
			PresetManager manager = new PresetManager();
			ProjectPreset preset = Find(manager, "Kept");
			preset.SetIsFavorite(true);
			preset.SetCategory(ProjectPresetCategory.Value3);
			Assert.True(preset.Save());
			manager = new PresetManager();
			preset = Find(manager, "Kept");
			Assert.True(preset.GetIsFavorite());
			Assert.Equal(ProjectPresetCategory.Value3, preset.GetCategory());
			int files = UserFiles().Length;
			Assert.True(manager.RemovePreset(false, IndexOf(manager, "Kept")));
			Assert.Equal(files - 1, UserFiles().Length);
			Assert.Null(Find(new PresetManager(), "Kept"));
		}

		private static string[] UserFiles()
		{
			return Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), MainApplication.GetInstance().GetDisplayName(), "Presets", "User"));
		}

		[Fact]
		public void CorruptedPresetFilesAreSkippedAndABadStoredCategoryReadsAsTheFirst()
		{
			MainApplication app = TestApp.Start();
			using (HdrRenderer renderer = new HdrRenderer(null, 0, null))
			{
				Assert.True(app.GetPresetManager().AddPreset(false, "Odd", renderer));
			}
			string odd = Array.Find(UserFiles(), f => File.ReadAllText(f).Contains("\"Odd\""));
			File.WriteAllText(odd, Regex.Replace(File.ReadAllText(odd), @"(Category\s*\{\s*)\d+", "${1}99"));
			int count = new PresetManager().Count;
			string garbage = Path.Combine(Path.GetDirectoryName(odd), "Broken.ecx");
			File.WriteAllText(garbage, "oLoNfIlE0001\n{\n\tHeader\n\t{\n");
			Assert.Null(ProjectPreset.LoadPreset(garbage));
			PresetManager manager = new PresetManager();
			Assert.Equal(count, manager.Count);
			// A stored category out of range reads as the first one.
			Assert.Equal(ProjectPresetCategory.Value0, Find(manager, "Odd").GetCategory());
			File.Delete(garbage);
			File.Delete(odd);
		}
	}
}

using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using App.Color;
using App.Presets;
using App.Ui;
using Xunit;

namespace App.Tests
{
	/// <summary>The Edit room on an HDR project: preview, undo, rotate/flip, white balance, load errors.</summary>
	public class EditRoomTests
	{
		/// <summary>A flat-scanline Radiance file: 32x16, dark grey left, mid grey right, a red block top right.</summary>
		private static string WriteScene()
		{
			string path = Path.Combine(Path.GetTempPath(), "edit-" + Guid.NewGuid().ToString("N") + ".hdr");
			using (FileStream file = File.Create(path))
			{
				byte[] header = System.Text.Encoding.ASCII.GetBytes("#?RADIANCE\nFORMAT=32-bit_rle_rgbe\n\n-Y 16 +X 32\n");
				file.Write(header, 0, header.Length);
				for (int y = 0; y < 16; y++)
					for (int x = 0; x < 32; x++)
					{
						float[] rgb = x < 16 ? new[] { 0.03f, 0.03f, 0.03f } : x >= 24 && y < 8 ? new[] { 0.4f, 0.1f, 0.05f } : new[] { 0.18f, 0.18f, 0.18f };
						int exponent;
						double m = Math.Max(rgb[0], Math.Max(rgb[1], rgb[2]));
						exponent = (int)Math.Floor(Math.Log(m, 2)) + 1;
						double scale = 256.0 / Math.Pow(2, exponent);
						file.Write(new[] { (byte)(rgb[0] * scale), (byte)(rgb[1] * scale), (byte)(rgb[2] * scale), (byte)(exponent + 128) }, 0, 4);
					}
			}
			return path;
		}

		/// <summary>A project of the file as a double-click opens it, its source loaded (or failed); level 1 is 16x8.</summary>
		private static HdrProject Open(string path)
		{
			MainApplication app = TestApp.Start();
			HdrProject project = HdrProject.CreateFromHdriFile(true, true, 100, (HighDynamicImageFile)app.CreateImageFile(path));
			project.Engine.SetSizeProvider(1, () => new Size(16, 8));
			TestApp.Load(project.Engine);
			return project;
		}

		/// <summary>The displayed R, G, B of a pixel of the level, rendered now.</summary>
		private static unsafe int[] Pixel(HdrProject project, int level, int x, int y)
		{
			project.Engine.LoadLevel(level);
			float r = 0, g = 0, b = 0;
			Assert.True(project.Engine.TryReadPixels(level, x, y, &r, &g, &b));
			return new[] { (int)r, (int)g, (int)b };
		}

		[Fact]
		public void PreviewOfAnHdrFileBrightensWithExposureAndUndoRestoresIt()
		{
			using (HdrProject project = Open(WriteScene()))
			{
				int[] before = Pixel(project, 1, 4, 4);
				Bitmap8 histogram = project.Engine.GetHistogram();
				Assert.Equal(new Size(256, 100), new Size(histogram.GetWidth(), histogram.GetHeight()));
				Assert.True(project.Engine.BaseExposure.TrySetFloatValue(1.5f));
				int[] after = Pixel(project, 1, 4, 4);
				Assert.True(after[1] > before[1] + 20, before[1] + " -> " + after[1]);
				Assert.Equal("1.50", project.UndoStack.GetUndoText());
				project.UndoStack.Undo();
				Assert.Equal(before, Pixel(project, 1, 4, 4));
			}
		}

		[Fact]
		public void EditMenuUndoFollowsAnEditInTheEditRoom()
		{
			MainApplication app = TestApp.Start();
			TestApp.CloseProject();
			HdrProject project = Open(WriteScene());
			app.ActiveRoom = Room.Value2;
			Assert.True(app.editRoomView.BindModule(project));
			try
			{
				ToolStripMenuItem undo = TestApp.Get<ToolStripMenuItem>(app.mainWindow, "undoToolStripMenuItem");
				project.Engine.ContrastLevel.TrySetFloatValue(40f);
				Assert.True(undo.Enabled);
				Assert.EndsWith("40.00", undo.Text);
				undo.PerformClick();
				Assert.Equal(0f, project.Engine.ContrastLevel.GetFloatValue());
				Assert.False(undo.Enabled);
			}
			finally
			{
				app.editRoomView.CloseModule(true);
			}
		}

		[Fact]
		public void RotatingFourTimesReturnsTheOrientationAndAFlipMirrors()
		{
			using (HdrProject project = Open(WriteScene()))
			{
				int[] red = Pixel(project, 0, 30, 2);
				project.Engine.RotateClockwise();
				Assert.Equal(ExifOrientation.TimedOut, project.GetOrientation());
				Assert.Equal(new Size(16, 32), project.Engine.GetSize(0));
				Assert.Equal(red, Pixel(project, 0, 13, 30));
				for (int i = 0; i < 3; i++)
					project.Engine.RotateClockwise();
				Assert.Equal(ExifOrientation.Started, project.GetOrientation());
				Assert.Equal(red, Pixel(project, 0, 30, 2));
				project.Engine.FlipHorizontal();
				Assert.Equal(ExifOrientation.Pending, project.GetOrientation());
				Assert.Equal(red, Pixel(project, 0, 1, 2));
			}
		}

		[Fact]
		public void WhiteBalancePickOfAGreyPixelIsNeutralAndRecordedAndASliderChangeUndoes()
		{
			MainApplication app = TestApp.Start();
			TestApp.CloseProject();
			HdrProject project = Open(WriteScene());
			float x = 0, y = 0;
			int[] grey = Pixel(project, 1, 10, 6);
			Assert.True(project.Engine.TryReadChromaticity(1, 14, 1, ref x, ref y));
			project.Engine.SetWhiteBalancePoint(x, y);
			Assert.True(Pixel(project, 1, 10, 6)[2] > grey[2] + 20, "a red white makes grey blue");
			Assert.True(project.Engine.TryReadChromaticity(1, 10, 6, ref x, ref y));
			Assert.Equal(0.3127, x, 3);
			Assert.Equal(0.3290, y, 3);
			project.Engine.SetWhiteBalancePoint(x, y);
			grey = Pixel(project, 1, 10, 6);
			Assert.InRange(grey[0] - grey[2], -1, 1);
			Assert.InRange(grey[1] - grey[2], -1, 1);
			ColorParameter white = project.Engine.WhiteBalance;
			float temperature = white.GetTemperature(), tint = white.GetTint();
			Assert.InRange(temperature, 6450f, 6550f);
			Assert.EndsWith(" K, 10", project.UndoStack.GetUndoText());
			// A Temperature drag in the Edit room's panel, released: one step that undoes and redoes.
			Assert.True(app.editRoomView.BindModule(project));
			try
			{
				cWhiteBalanceControl control = TestApp.Get<cWhiteBalanceChooser>(TestApp.Get<cTMToolsControl>(app.editRoomView, "tmTools"), "whiteBalanceChooser").ExposeWhiteBalanceControl();
				TrackBar bar = TestApp.Get<TrackBar>(control, "temperatureBar");
				bar.Value = 4000;
				typeof(TrackBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, new object[] { EventArgs.Empty });
				Assert.InRange(white.GetTemperature(), 3950f, 4050f);
				typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
				project.UndoStack.Undo();
				Assert.Equal(temperature, white.GetTemperature(), 1);
				Assert.Equal(tint, white.GetTint(), 1);
				project.UndoStack.Redo();
				Assert.InRange(white.GetTemperature(), 3950f, 4050f);
			}
			finally
			{
				app.editRoomView.CloseModule(true);
			}
		}

		[Fact]
		public void SourceThatCannotBeReadLeavesTheFailedStateAndItsMessage()
		{
			string garbage = Path.Combine(Path.GetTempPath(), "edit-" + Guid.NewGuid().ToString("N") + ".hdr");
			File.WriteAllText(garbage, "not a radiance file");
			foreach (string path in new[] { garbage, garbage + ".missing.hdr" })
				using (HdrProject project = Open(path))
				{
					Assert.Equal(LevelState.Value3, project.Engine.GetState(0));
					Assert.Contains(Path.GetFileName(path), project.Engine.GetLabel(0));
					Assert.True(project.Engine.GetSize(0).IsEmpty);
				}
			// Opened in the Edit room, the failed project is unbound with its message, and closing it still closes it.
			MainApplication app = TestApp.Start();
			TestApp.CloseProject();
			HdrProject failed = HdrProject.CreateFromHdriFile(true, true, 100, (HighDynamicImageFile)app.CreateImageFile(garbage));
			app.ActiveRoom = Room.Value2;
			Assert.True(app.editRoomView.BindModule(failed));
			TestApp.Load(failed.Engine);
			Assert.True(TestApp.Pump(() => !TestApp.Get<bool>(app.editRoomView, "isModuleBound")));
			Assert.StartsWith("MessageDialog", NoModalDialogAttribute.TakeOpened());
			Assert.True(app.editRoomView.CloseModule(true));
			Assert.Null(TestApp.Get<ImageDocument>(app.editRoomView, "currentModule"));
		}
	}
}

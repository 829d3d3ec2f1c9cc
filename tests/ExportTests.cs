using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Color;
using App.Presets;
using App.Ui;
using Xunit;

namespace App.Tests
{
	/// <summary>Exports: TIFF, JPEG, OpenEXR / Radiance, and their error paths.</summary>
	public class ExportTests
	{
		private static string folder;
		private static HdrProject project;

		/// <summary>A 64x48 HDR project of one JPEG that the program's JPEG writer stamped with camera
		/// and exposure EXIF (1/60 s, f/8, ISO 200, -1 EV); its level 0 is loaded.</summary>
		private static unsafe HdrProject Project()
		{
			if (project != null)
				return project;
			TestApp.Start();
			folder = TestApp.NewFolder();
			string source = Path.Combine(folder, "src.jpg");
			using (Bitmap8 image = new Bitmap8(64, 48, null))
			{
				for (int y = 0; y < 48; y++)
					for (int x = 0; x < 64; x++)
					{
						byte* p = image.GetPixels() + y * image.GetStride() + x * 3;
						p[0] = (byte)(x < 32 ? 40 : 200);
						p[1] = (byte)(y * 5);
						p[2] = (byte)(x < 32 ? 210 : 30);
					}
				using (ImageBuffer buffer = image.ToImageBuffer(false))
				using (JpegWriter writer = new JpegWriter(source, buffer, 95f))
				{
					writer.SetCamera("Maker", "Cam 1");
					writer.SetExposureTime(1 / 60.0);
					writer.SetFNumber(8);
					writer.SetIso(200);
					writer.SetExposureBias(-1);
					Assert.Equal(0, writer.Save(null, null, 0f, 100f));
				}
			}
			project = HdrProject.CreateFromLightroom(true, true, 100, TestApp.Selection(source));
			TestApp.Load(project.Engine);
			return project;
		}

		/// <summary>Level 0 as the preview renders it; not blank (its halves differ).</summary>
		private static Bitmap Rendered(HdrProject rendered)
		{
			rendered.Engine.LoadLevel(0);
			Bitmap bitmap = BitmapConverter.ToBitmap(rendered.Engine.GetRenderedImage(0));
			Assert.True(Math.Abs(bitmap.GetPixel(8, 24).B - bitmap.GetPixel(56, 24).B) > 50);
			return bitmap;
		}

		/// <summary>Mean channel difference between two images of the same size.</summary>
		private static double Difference(Bitmap a, Bitmap b)
		{
			Assert.Equal(a.Size, b.Size);
			double sum = 0;
			for (int y = 0; y < a.Height; y++)
				for (int x = 0; x < a.Width; x++)
				{
					System.Drawing.Color p = a.GetPixel(x, y), q = b.GetPixel(x, y);
					sum += Math.Abs(p.R - q.R) + Math.Abs(p.G - q.G) + Math.Abs(p.B - q.B);
				}
			return sum / (3 * a.Width * a.Height);
		}

		/// <summary>A tag of the file as the program's EXIF reader lists it (text or SHORT), or null.</summary>
		private static unsafe string Tag(string path, ushort wanted)
		{
			using (TiffJpegReader reader = new TiffJpegReader(path))
			using (ExifEntryList list = reader.GetMetaData())
				for (ExifEntry entry = list.GetFirst(); entry != null; entry = entry.GetNext())
				{
					byte* value = entry.GetValue(out int ifd, out ushort tag, out int type, out int count);
					if (tag == wanted)
						return type == 2 ? Marshal.PtrToStringAnsi((IntPtr)value) : (*(ushort*)value).ToString();
				}
			return null;
		}

		private static ArtistInfo Artist()
		{
			ArtistInfo artist = new ArtistInfo();
			artist.SetAddArtistInfo(true);
			artist.SetArtistName("Ann Artist");
			artist.SetArtistCopyright("(c) Ann");
			return artist;
		}

		/// <summary>The source's camera and exposure EXIF, read back from an exported file.</summary>
		private static void AssertExif(string path)
		{
			Assert.Equal("Ann Artist", Tag(path, 0x013B));
			Assert.Equal("(c) Ann", Tag(path, 0x8298));
			MetaData exif = ((LowDynamicImageFile)TestApp.Start().CreateImageFile(path)).GetMetaData();
			Assert.Equal("Cam 1", exif.GetCameraName());
			Assert.Equal(1 / 60.0, exif.ExposureTime(), 4);
			Assert.Equal(8.0, exif.FNumber(), 3);
			Assert.Equal(200.0, exif.Iso(), 3);
			Assert.Equal(-1.0, exif.ExposureBias(), 3);
		}

		[Fact]
		public void TiffExportWrites8And16BitFilesOfTheRenderedImageWithTags()
		{
			MainApplication app = TestApp.Start();
			HdrProject hdr = Project();
			app.SetCommandsEnabled(false);
			try
			{
				foreach (int bits in new[] { 8, 16 })
				{
					TiffExportSettings settings = new TiffExportSettings();
					settings.SetBitDepth(bits);
					string path = Path.Combine(folder, "t" + bits + ".tif");
					Assert.True(hdr.ExportImage(path, settings, Artist(), false));
					Assert.Equal(bits.ToString(), Tag(path, 0x0102));
					using (Bitmap written = new Bitmap(path))
					using (Bitmap rendered = Rendered(hdr))
					{
						Assert.Equal(new Size(64, 48), written.Size);
						Assert.InRange(Difference(written, rendered), 0, 1);
					}
					AssertExif(path);
				}
			}
			finally
			{
				app.SetCommandsEnabled(true);
			}
		}

		[Fact]
		public void JpegExportWritesTheChosenQualityOfTheRenderedImageWithExif()
		{
			MainApplication app = TestApp.Start();
			HdrProject hdr = Project();
			app.SetCommandsEnabled(false);
			try
			{
				JpegExporterSettings settings = new JpegExporterSettings();
				settings.SetJpegQuality(60f);
				string path = Path.Combine(folder, "j.jpg");
				Assert.True(hdr.ExportProject(path, settings, Artist(), false));
				// libjpeg scales its base tables by 200 - 2 * quality percent: the first luminance
				// value (16) becomes 13 at quality 60.
				byte[] data = File.ReadAllBytes(path);
				int dqt = 2;
				while (data[dqt + 1] != 0xDB)
					dqt += 2 + (data[dqt + 2] << 8 | data[dqt + 3]);
				Assert.Equal(13, data[dqt + 5]);
				using (Bitmap written = new Bitmap(path))
				using (Bitmap rendered = Rendered(hdr))
				{
					Assert.Equal(new Size(64, 48), written.Size);
					Assert.InRange(Difference(written, rendered), 0, 4);
				}
				AssertExif(path);
			}
			finally
			{
				app.SetCommandsEnabled(true);
			}
		}

		[Fact]
		public void HdrExportsWriteExrAndHdrFilesThatReopenAsTheSameImage()
		{
			MainApplication app = TestApp.Start();
			HdrProject hdr = Project();
			app.SetCommandsEnabled(false);
			try
			{
				string exr = Path.Combine(folder, "h.exr"), radiance = Path.Combine(folder, "h.hdr");
				hdr.ExportFirstFormat(exr);
				hdr.ExportSecondFormat(radiance);
				foreach (string path in new[] { exr, radiance })
				{
					HdrProject reopened = HdrProject.CreateFromHdriFile(true, true, 100, (HighDynamicImageFile)app.CreateImageFile(path));
					TestApp.Load(reopened.Engine);
					using (Bitmap written = Rendered(reopened))
					using (Bitmap rendered = Rendered(hdr))
						Assert.InRange(Difference(written, rendered), 0, 2);
					reopened.Dispose();
				}
			}
			finally
			{
				app.SetCommandsEnabled(true);
			}
		}

		[Fact]
		public void EvaluationModeRefusesExports()
		{
			HdrProject hdr = Project();
			string path = Path.Combine(folder, "eval");
			Assert.False(hdr.ExportImage(path + ".tif", new TiffExportSettings(), Artist(), false));
			Assert.False(hdr.ExportProject(path + ".jpg", new JpegExporterSettings(), Artist(), false));
			hdr.ExportFirstFormat(path + ".exr");
			hdr.ExportSecondFormat(path + ".hdr");
			Assert.Empty(Directory.GetFiles(folder, "eval*"));
		}

		[Fact]
		public void TiffExportToAFolderThatCannotBeWrittenShowsItsErrorAndLeavesNoFile()
		{
			MainApplication app = TestApp.Start();
			HdrProject hdr = Project();
			app.SetCommandsEnabled(false);
			try
			{
				Assert.False(hdr.ExportImage(Path.Combine(folder, "missing", "x.tif"), new TiffExportSettings(), Artist(), false));
				Assert.Contains("Tiff Export Error:", NoModalDialogAttribute.TakeOpened());
				Assert.False(Directory.Exists(Path.Combine(folder, "missing")));
			}
			finally
			{
				app.SetCommandsEnabled(true);
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using App.Color;
using App.Presets;
using App.Ui;
using Xunit;
using Level = App.Color.CurveInterpolationMode;

namespace App.Tests
{
	/// <summary>The image files the program opens, and the engine wrappers the Edit room rests on (orientation, curves, bitmaps).</summary>
	public class EngineAndImageFileTests
	{
		static readonly string Dir = TestApp.NewFolder();

		// Test input: little-endian TIFF structures (a TIFF or DNG file, or a JPEG's Exif block).
		static byte[] U16(params int[] v) => v.SelectMany(x => BitConverter.GetBytes((ushort)x)).ToArray();
		static byte[] U32(params int[] v) => v.SelectMany(BitConverter.GetBytes).ToArray();
		static byte[] Text(string s) => s.Select(c => (byte)c).Concat(new byte[] { 0 }).ToArray();
		static (int, int, int, byte[]) E(int tag, int type, byte[] v) => (tag, type, type == 2 ? v.Length : v.Length / new[] { 0, 1, 1, 2, 4, 8, 1, 1, 2, 4, 8 }[type], v);

		static (int, int, int, byte[])[] Exif(int timeDen, int iso, int bias) => new[] { E(0x829A, 5, U32(1, timeDen)), E(0x829D, 5, U32(8, 1)),
			E(0x8827, 3, U16(iso)), E(0x9003, 2, Text("2020:01:02 03:04:05")), E(0x9204, 10, U32(bias, 1)) };

		static void WriteIfd(BinaryWriter w, IEnumerable<(int tag, int type, int count, byte[] v)> entries, int at)
		{
			var list = entries.OrderBy(x => x.tag).ToList();
			int data = at + 6 + 12 * list.Count;
			w.Write((short)list.Count);
			foreach (var e in list)
			{
				w.Write((short)e.tag); w.Write((short)e.type); w.Write(e.count);
				if (e.v.Length <= 4) w.Write(e.v.Concat(new byte[4 - e.v.Length]).ToArray());
				else { w.Write(data); data += (e.v.Length + 1) & ~1; }
			}
			w.Write(0);
			foreach (var e in list.Where(x => x.v.Length > 4)) { w.Write(e.v); if ((e.v.Length & 1) != 0) w.Write((byte)0); }
		}

		/// <summary>Header, pixel strip at offset 8, IFD 0 (with StripOffsets 8 when there are pixels) and the Exif IFD.</summary>
		static byte[] Tiff(byte[] strip, (int, int, int, byte[])[] ifd0, (int, int, int, byte[])[] exif)
		{
			var s = new MemoryStream(); var w = new BinaryWriter(s);
			int at = 8 + ((strip.Length + 1) & ~1);
			var first = ifd0.Concat(strip.Length > 0 ? new[] { E(0x111, 4, U32(8)), E(0x117, 4, U32(strip.Length)) } : new (int, int, int, byte[])[0]).ToList();
			first.Add(E(0x8769, 4, U32(at + 18 + first.Sum(x => 12 + (x.Item4.Length > 4 ? (x.Item4.Length + 1) & ~1 : 0)))));
			w.Write(0x002A4949); w.Write(at); w.Write(strip); if ((strip.Length & 1) != 0) w.Write((byte)0);
			WriteIfd(w, first, at);
			WriteIfd(w, exif, (int)s.Length);
			return s.ToArray();
		}

		static (int, int, int, byte[])[] Ident(string model, int orientation) => new[] { E(0x10F, 2, Text("Test")), E(0x110, 2, Text(model)), E(0x112, 3, U16(orientation)) };

		/// <summary>A JPEG of a lit scene (level 0..1) with an Exif block.</summary>
		static string Jpeg(string name, float level, int timeDen, int iso, int bias, int orientation)
		{
			var ms = new MemoryStream();
			using (var b = new Bitmap(64, 40))
			{
				for (int y = 0; y < 40; y++) for (int x = 0; x < 64; x++) b.SetPixel(x, y, System.Drawing.Color.FromArgb((int)(level * 4 * x), (int)(level * 6 * y), 99));
				b.Save(ms, ImageFormat.Jpeg);
			}
			byte[] jpeg = ms.ToArray(), app1 = new byte[] { 0x45, 0x78, 0x69, 0x66, 0, 0 }.Concat(Tiff(new byte[0], Ident("Jpeg Cam", orientation), Exif(timeDen, iso, bias))).ToArray();
			string path = Path.Combine(Dir, name);
			File.WriteAllBytes(path, jpeg.Take(2).Concat(new byte[] { 0xFF, 0xE1, (byte)((app1.Length + 2) >> 8), (byte)(app1.Length + 2) }).Concat(app1).Concat(jpeg.Skip(2)).ToArray());
			return path;
		}

		/// <summary>A 16-bit RGB TIFF (a horizontal ramp) or a 16-bit Bayer DNG.</summary>
		static string TiffFile(string name, int w, int h, bool dng)
		{
			int spp = dng ? 1 : 3;
			byte[] pixels = U16(Enumerable.Range(0, w * h * spp).Select(i => dng ? ((i % w + i / w) % 2 == 0 ? 20000 : i % w * 900) : (i / spp % w) * 60000 / w + i % spp * 2000).ToArray());
			var tags = new List<(int, int, int, byte[])> { E(0x100, 4, U32(w)), E(0x101, 4, U32(h)), E(0x102, 3, U16(Enumerable.Repeat(16, spp).ToArray())), E(0x103, 3, U16(1)),
				E(0x106, 3, U16(dng ? 32803 : 2)), E(0x115, 3, U16(spp)), E(0x116, 4, U32(h)), E(0x11C, 3, U16(1)) };
			tags.AddRange(Ident(dng ? "DNG Cam" : "Tiff Cam", 8));
			if (dng)
				tags.AddRange(new[] { E(0xFE, 4, U32(0)), E(0x828D, 3, U16(2, 2)), E(0x828E, 1, new byte[] { 0, 1, 1, 2 }), E(0xC612, 1, new byte[] { 1, 4, 0, 0 }), E(0xC614, 2, Text("TestCam")),
					E(0xC621, 10, U32(1, 1, 0, 1, 0, 1, 0, 1, 1, 1, 0, 1, 0, 1, 0, 1, 1, 1)), E(0xC628, 5, U32(1, 2, 1, 1, 1, 2)), E(0xC61D, 4, U32(65535)) });
			string path = Path.Combine(Dir, name);
			File.WriteAllBytes(path, Tiff(pixels, tags.ToArray(), Exif(125, 400, 0)));
			return path;
		}

		static T Open<T>(string path) where T : ImageFile => (T)TestApp.Open(path);

		[Fact]
		public void FilesThatAreNotImagesOrAreMissingFailWithTheirReason()
		{
			FileErrorInfo info = null;
			File.WriteAllText(Path.Combine(Dir, "text.exr"), "not an image at all");
			Assert.Null(((HighDynamicImageFile)TestApp.Start().CreateImageFile(Path.Combine(Dir, "text.exr"))).LoadImage(ErrorHandlingMode.Value1, ref info));
			Assert.Equal(FileErrorCategory.Value9, info.Category);
			Assert.Contains("corrupted", info.Details);
			File.WriteAllText(Path.Combine(Dir, "text.nef"), "not an image at all");
			LowDynamicImageFile bad = Open<LowDynamicImageFile>(Path.Combine(Dir, "text.nef")), missing = Open<LowDynamicImageFile>(Path.Combine(Dir, "missing.tif"));
			Assert.True(bad.IsCorrupted() && !bad.IsInaccessible());
			Assert.Equal("Invalid file format", bad.GetResultTitle());
			Assert.True(missing.IsInaccessible() && missing.IsProcessed());
			Assert.Equal("File not found", missing.GetResultTitle());
			Assert.Null(missing.ReadFloatImage(ref info));
			Assert.NotEqual(FileErrorCategory.Value0, info.Category);
		}

		[Fact]
		public void JpegBracketGivesExifAndThumbnailsAndTheSelectionComputesEvOffsets()
		{
			// Added out of exposure order: bright (1/50 s), dark (1/200 s), middle (1/200 s at ISO 200, turned: orientation 6).
			var files = new[] { Jpeg("b1.jpg", 1f, 50, 100, 2, 1), Jpeg("b2.jpg", 0.25f, 200, 100, -2, 1), Jpeg("b3.jpg", 0.5f, 200, 200, 0, 6) }.Select(Open<JpegImageFile>).ToList();
			int w = 0, h = 0;
			files[2].GetImageSize(ref w, ref h);
			Assert.Equal(new[] { 64, 40 }, new[] { w, h });
			Assert.Equal(new Size(200, 125), files[0].GetThumbnail().Size);
			Assert.Equal(new Size(125, 200), files[2].GetThumbnail().Size);
			MetaData exif = files[2].GetMetaData();
			Assert.Equal(ExifOrientation.TimedOut, exif.GetOrientation());
			Assert.Equal(new[] { 0.005f, 8f, 200f, 0f }, new[] { exif.ExposureTime(), exif.FNumber(), exif.Iso(), exif.ExposureBias() });
			Assert.Equal("Jpeg Cam", exif.GetCameraName());

			var selection = new ImageSelection(new ChangeNotifier());
			selection.AddImages(files.Select(f => new ImageItem(f)).ToList());
			Assert.True(selection.IsReady() && selection.IsExposureComputed());
			Assert.Equal(new[] { -1f, 1f, 0f }, Enumerable.Range(0, 3).Select(i => (float)Math.Round(selection.GetImage(i).ExposureOffset, 3)));
			Assert.Equal(ExifOrientation.TimedOut, selection.GetImage(2).Orientation);
			selection.SetUseExposureCompensation(true);
			Assert.Equal(new[] { -2f, 2f, 0f }, Enumerable.Range(0, 3).Select(i => selection.GetImage(i).ExposureOffset));
		}

		[Fact]
		public void TiffFileGivesSizeExifOrientationThumbnailAndPixels()
		{
			var file = Open<TiffImageFile>(TiffFile("t16.tif", 48, 20, false));
			int w = 0, h = 0;
			file.GetImageSize(ref w, ref h);
			Assert.Equal(new[] { 48, 20 }, new[] { w, h });
			Assert.Equal(new Size(83, 200), file.GetThumbnail().Size);
			MetaData exif = file.GetMetaData();
			Assert.Equal(ExifOrientation.Finished, exif.GetOrientation());
			Assert.Equal(new[] { 0.008f, 400f }, new[] { exif.ExposureTime(), exif.Iso() });
			FileErrorInfo info = null;
			using (HdrImage image = file.ReadFloatImage(ref info))
				Assert.Equal(new[] { 48, 20 }, new[] { image.GetWidth(), image.GetHeight() });
		}

		[Fact]
		public void CameraRawFileIsReadThroughLibRaw()
		{
			var file = Open<LowDynamicRawFile>(TiffFile("raw.dng", 64, 48, true));
			Assert.True(file.IsProcessed() && !file.IsCorrupted());
			MetaData exif = file.GetMetaData();
			Assert.Equal("DNG Cam", exif.GetCameraName());
			Assert.Equal(new[] { 0.008f, 8f, 400f }, new[] { exif.ExposureTime(), exif.FNumber(), exif.Iso() });
			int w = 0, h = 0;
			file.GetImageSize(ref w, ref h);
			Assert.Equal(new[] { 48, 64 }, new[] { w, h });
			FileErrorInfo info = null;
			using (HdrImage image = file.ReadFloatImage(ref info))
				Assert.Equal(new[] { 48, 64 }, new[] { image.GetWidth(), image.GetHeight() });
		}

		[Fact]
		public unsafe void Bgr8BitmapReachesAGdiBitmapWithItsPixels()
		{
			using (var profile = DisplayColorProfile.CreateStandard(0))
			using (var image = new Bitmap8(5, 3, profile))
			{
				Assert.Equal(0, image.GetStride() % 4);
				for (int y = 0; y < 3; y++) for (int i = 0; i < 15; i++) image.GetPixels()[y * image.GetStride() + i] = (byte)(y * 40 + i * 10);
				using (Bitmap bitmap = BitmapConverter.ToBitmap(image))
					for (int y = 0; y < 3; y++) for (int x = 0; x < 5; x++)
						Assert.Equal(System.Drawing.Color.FromArgb(255, y * 40 + x * 30 + 20, y * 40 + x * 30 + 10, y * 40 + x * 30), bitmap.GetPixel(x, y));
			}
		}
	}
}

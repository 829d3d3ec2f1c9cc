using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using OloLocalize;
using App.Color;

namespace App.Ui
{
	/// <summary>
	/// A low-dynamic-range image file (JPEG, TIFF or camera raw) that can be one shot of a bracketed
	/// set: loading reads its EXIF record and makes its thumbnail; ReadFloatImage decodes its pixels.
	/// This class reads TIFF and JPEG files; LowDynamicRawFile reads raw files.
	/// </summary>
	internal abstract class LowDynamicImageFile : ImageFile
	{
		/// <summary>The GDI+ turn that shows an image with EXIF orientation code i upright.</summary>
		private static readonly RotateFlipType[] uprightTurns = { RotateFlipType.RotateNoneFlipNone, RotateFlipType.RotateNoneFlipNone, RotateFlipType.RotateNoneFlipX, RotateFlipType.Rotate180FlipNone, RotateFlipType.Rotate180FlipX, RotateFlipType.Rotate90FlipX, RotateFlipType.Rotate90FlipNone, RotateFlipType.Rotate270FlipX, RotateFlipType.Rotate270FlipNone };

		/// <summary>The EXIF record (a MetaData), null until the file is loaded.</summary>
		protected ExifRecord imageInfo;

		protected bool hasPreview;

		protected bool previewPending;

		/// <summary>Keeps the thumbnail at the preview's own size and orientation.</summary>
		protected bool skipResampling;

		public LowDynamicImageFile(string path, FileFormat format) : base(path, format)
		{
		}

		/// <summary>
		/// Reads the size (which checks the file), the EXIF record and a thumbnail of at most
		/// DefaultSize, turned upright.
		/// </summary>
		protected override void LoadImage([MarshalAs(UnmanagedType.U1)] bool preview)
		{
			FileErrorInfo errorInfo = null;
			using (FileStream stream = FileHelper.OpenFile(SourcePath, FileMode.Open, FileAccess.Read, FileShare.Read, ErrorHandlingMode.Value0, ref errorInfo, null))
			{
				int width = 0, height = 0;
				ThrowOnStatus(TiffJpegReader.GetImageSize(SourcePath, ref width, ref height), SourcePath);
				using (TiffJpegReader reader = new TiffJpegReader(SourcePath))
				using (ExifEntryList list = reader.GetMetaData())
				{
					imageInfo = ExifRecord.FromNative(list);
				}
				using (Bitmap bitmap = new Bitmap(stream))
				{
					Thumbnail = ImageResampler.ResizeRotated(bitmap, uprightTurns[(int)imageInfo.GetOrientation()], DefaultSize, InterpolationMode.HighQualityBicubic);
				}
			}
		}

		/// <summary>True when the engine's camera-raw reader reads the file, false for its TIFF/JPEG reader.</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected virtual bool CanReadDirectly()
		{
			return false;
		}

		/// <summary>Returns -1 for both sides when the file cannot be read.</summary>
		public virtual void GetImageSize(ref int width, ref int height)
		{
			if (TiffJpegReader.GetImageSize(SourcePath, ref width, ref height) != 0)
			{
				width = -1;
				height = -1;
			}
		}

		public override string GetDisplayName()
		{
			return GetFormatName();
		}

		public override string GetSourceKind()
		{
			return null;
		}

		/// <summary>
		/// The EXIF record of the file (of its first image), loading the file first when that has
		/// not happened; an empty record when it cannot be read.
		/// </summary>
		public MetaData GetMetaData()
		{
			if (imageInfo == null)
			{
				FileErrorInfo errorInfo = null;
				OpenFile(true, ErrorHandlingMode.Value1, ref errorInfo);
			}
			return (imageInfo as MetaData) ?? new MetaData();
		}

		public bool IsTiff()
		{
			return this is TiffImageFile;
		}

		public bool IsJpeg()
		{
			return this is JpegImageFile;
		}

		/// <summary>
		/// Decodes the whole file into a new HDR float image (App.Color.HdrImage: linear RGB,
		/// 0 to 1, rows top-down) that the caller disposes. TIFF and JPEG pixels keep their stored
		/// orientation (the EXIF orientation is GetMetaData().GetOrientation()); a raw file comes out
		/// upright, white-balanced, in sRGB primaries. info always receives the outcome; on failure
		/// (missing, unreadable or corrupted file, out of memory) the result is null and info says why.
		/// </summary>
		public HdrImage ReadFloatImage(ref FileErrorInfo info)
		{
			HdrImage image = null;
			Exception exception = null;
			try
			{
				FileErrorInfo openInfo = null;
				using (FileStream stream = FileHelper.OpenFile(SourcePath, FileMode.Open, FileAccess.Read, FileShare.Read, ErrorHandlingMode.Value0, ref openInfo, null))
				{
				}
				int status = 0;
				if (CanReadDirectly())
				{
					using (CameraRawReader reader = new CameraRawReader(SourcePath))
					{
						image = reader.Read(ref status);
					}
				}
				else
				{
					using (TiffJpegReader reader = new TiffJpegReader(SourcePath))
					{
						image = reader.Read(ref status);
					}
				}
				ThrowOnStatus(status, SourcePath);
			}
			catch (Exception caught)
			{
				exception = caught;
			}
			info = new FileErrorInfo(SourcePath, exception, Format);
			return image;
		}

		/// <summary>Turns an engine reader's status (1 out of memory, 2 unreadable) into the program's exception.</summary>
		internal static void ThrowOnStatus(int status, string path)
		{
			if (status == 1)
			{
				throw new OutOfMemoryError(Translations._("Not enough memory to complete operation."), "Out of memory while reading an image file.", 0, null, null, null);
			}
			if (status != 0)
			{
				string text = string.Format(Translations._("The file '{0}' is corrupted or cannot be read."), path);
				throw new CorruptedFileException(text, text, 0, null, null, null);
			}
		}
	}
}

/*
 * Loads a RAW camera file as a low dynamic range image. It reads its metadata and embedded preview
 * through RawReader, and it answers size queries from the same metadata. LoadImage works out a
 * rotation from the EXIF orientation, resets that orientation, parses the capture time, and
 * resizes and rotates the preview into Thumbnail. GetImageSize and LoadImage both overwrite the
 * shared imageInfo record.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using OloLocalize;
using App.Color;

namespace App.Ui
{
	internal class LowDynamicRawFile : LowDynamicImageFile
	{
		/// <summary>
		/// This becomes true only when a date string is present and TryParseDateTime succeeds on
		/// it.
		/// </summary>
		private bool hasCaptureTime;

		private DateTime captureTime;

		protected override void LoadImage(bool keepOpen)
		{
			RawReader reader = null;
			// This prepares the finally block ahead of time, so the disposal calls in it can run
			// even under resource pressure.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				FileErrorInfo errorInfo = null;
				// The using block is empty, so the stream is opened and then closed straight away,
				// before RawReader opens the path itself.
				using (System.IO.FileStream fileStream = FileHelper.OpenFile(GetSourcePath(), System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read, ErrorHandlingMode.Value0, ref errorInfo, null))
				{
				}
				reader = new RawReader(GetSourcePath());
				reader.ReadInfo(ref imageInfo);
				RotateFlipType rotateFlipType = RotateFlipType.RotateNoneFlipNone;
				ExifRecord info;
				// Orientations that are not listed here, Started included, keep
				// RotateNoneFlipNone.
				switch ((info = imageInfo).GetOrientation())
				{
				case ExifOrientation.Pending:
					rotateFlipType = RotateFlipType.RotateNoneFlipX;
					break;
				case ExifOrientation.Queued:
					rotateFlipType = RotateFlipType.Rotate180FlipNone;
					break;
				case ExifOrientation.Running:
					rotateFlipType = RotateFlipType.Rotate180FlipX;
					break;
				case ExifOrientation.Paused:
					rotateFlipType = RotateFlipType.Rotate90FlipX;
					break;
				case ExifOrientation.TimedOut:
					rotateFlipType = RotateFlipType.Rotate90FlipNone;
					break;
				case ExifOrientation.Cancelled:
					rotateFlipType = RotateFlipType.Rotate270FlipX;
					break;
				case ExifOrientation.Finished:
					rotateFlipType = RotateFlipType.Rotate270FlipNone;
					break;
				}
				// The rotation has already been captured in rotateFlipType, so the record is set
				// to Started, which this switch maps to no rotation.
				info.SetOrientation(ExifOrientation.Started);
				ExifRecord dateInfo = imageInfo;
				if (dateInfo.HasDateTime())
				{
					string dateText = dateInfo.GetDateTimeText();
					hasCaptureTime = ExifRecord.TryParseDateTime(dateText, ref captureTime);
				}
				Bitmap bitmap = null;
				// The thumbnail and its flags change only when the reader succeeds and returns a
				// bitmap.
				if (reader.ReadPreview(ref bitmap) == ReadResult.Success && bitmap != null)
				{
					Bitmap image;
					if (skipResampling)
					{
						// A cloned preview keeps its original size and has no rotation applied.
						image = ImageResampler.CloneBitmap(bitmap);
					}
					else
					{
						image = ImageResampler.ResizeRotated(bitmap, rotateFlipType, ImageFile.DefaultSize, InterpolationMode.HighQualityBicubic);
					}
					// The source preview is disposed because Thumbnail holds the new copy.
					bitmap.Dispose();
					this.Thumbnail = image;
					hasPreview = true;
					previewPending = false;
				}
			}
			finally
			{
				IDisposable disposable = reader;
				if (disposable != null)
				{
					disposable.Dispose();
				}
				// The reader, and unless keepOpen is set the source, are disposed on every path,
				// including when a read throws.
				if (!keepOpen)
				{
					Dispose(true);
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool CanReadDirectly()
		{
			return true;
		}

		public override string GetFormatName()
		{
			return "Low Dynamic RAW file";
		}

		/// <summary>
		/// Both dimensions are -1 unless the record reports a width and a height.
		/// </summary>
		public override void GetImageSize(ref int width, ref int height)
		{
			width = -1;
			height = -1;
			try
			{
				using (RawReader reader = new RawReader(GetSourcePath()))
				{
					if (reader.ReadInfo(ref imageInfo) == ReadResult.Success)
					{
						ExifRecord info = imageInfo;
						if (info.HasWidth() && info.HasHeight())
						{
							width = info.GetWidth();
							height = imageInfo.GetHeight();
						}
					}
				}
			}
			catch (Exception)
			{
				// Any failure, including an unreadable file, resets the size to -1 instead of
				// throwing.
				width = -1;
				height = -1;
			}
		}

		/// <summary>
		/// If construction fails, the finally block disposes the partly built object.
		/// </summary>
		public LowDynamicRawFile(string path, FileFormat format) : base(path, format)
		{
			bool constructed = false;
			try
			{
				hasCaptureTime = false;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					Dispose(true);
				}
			}
		}
	}
}

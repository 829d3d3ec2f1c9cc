using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace App.Ui
{
	/// <summary>GDI+ resizing of thumbnails and previews. The source bitmap is never disposed.</summary>
	internal static class ImageResampler
	{
		/// <summary>The smallest cell of the thumbnail grid, in pixels.</summary>
		public static int GetMinimumSize()
		{
			return 64;
		}

		public static Bitmap Resize(Bitmap bitmap, int size)
		{
			return Resize(bitmap, size, InterpolationMode.HighQualityBicubic);
		}

		/// <summary>A copy scaled, up or down, to fit a size x size square, keeping the aspect ratio.</summary>
		public static Bitmap Resize(Bitmap bitmap, int size, InterpolationMode mode)
		{
			float scale = Math.Min((float)size / bitmap.Width, (float)size / bitmap.Height);
			Bitmap result = new Bitmap(Math.Max(1, (int)Math.Round(bitmap.Width * scale)), Math.Max(1, (int)Math.Round(bitmap.Height * scale)));
			using (Graphics graphics = Graphics.FromImage(result))
			{
				graphics.InterpolationMode = mode;
				graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
				graphics.DrawImage(bitmap, new Rectangle(0, 0, result.Width, result.Height));
			}
			return result;
		}

		/// <summary>Like Resize, then turned and mirrored by rotateFlip (e.g. to show an EXIF orientation upright).</summary>
		public static Bitmap ResizeRotated(Bitmap bitmap, RotateFlipType rotateFlip, int size, InterpolationMode mode)
		{
			Bitmap result = Resize(bitmap, size, mode);
			result.RotateFlip(rotateFlip);
			return result;
		}

		/// <summary>A copy no larger than maxSize x maxSize: only a larger bitmap is scaled down.</summary>
		public static Bitmap ShrinkBitmap(Bitmap bitmap, int maxSize, InterpolationMode mode)
		{
			return (bitmap.Width > maxSize || bitmap.Height > maxSize) ? Resize(bitmap, maxSize, mode) : CloneBitmap(bitmap);
		}

		/// <summary>A copy with its own pixels (a bitmap over foreign memory may then be released).</summary>
		public static Bitmap CloneBitmap(Bitmap bitmap)
		{
			return new Bitmap(bitmap);
		}
	}
}

using System;
using System.Drawing;
using System.Drawing.Imaging;

using App.Ui;

namespace App.Color {
	class BitmapConverter {
		unsafe public static Bitmap ToBitmap(Bitmap8 image) {
			if (image == null)
				throw new NullArgumentError(OloLocalize.Translations.InternalError, "The argument pBGR8 cannot be null.", 192, "XXXOLOSNoimmCmkfoUzicNhUIeOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOocfyFSNDMLLgAFJcIUoobqeGpBlmeqEJQqUShtrLgkoncTysZtRmnjdevvTCqGboiOcEoKbKIsjhZTyuEMQBPCqKYxEMgtEjBMuryjERsQIwpNMBOLOXXX");

			IntPtr pixels = new IntPtr(image.GetPixels());
			// Format24bppRgb stores bytes blue-green-red, matching the buffer. The rows are copied:
			// under Mono's libgdiplus a bitmap made on the buffer itself reads 24-bit pixels wrongly.
			int stride = image.GetStride();
			// 32-bit: libgdiplus draws nothing when a 24-bit image covers a whole double-buffered control.
			Bitmap bitmap = new Bitmap(image.GetWidth(), image.GetHeight(), PixelFormat.Format32bppArgb);
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
			for (int y = 0; y < bitmap.Height; y++)
				Buffer.MemoryCopy((byte*)pixels + y * stride, (byte*)data.Scan0 + y * data.Stride, data.Stride, bitmap.Width * 3);
			bitmap.UnlockBits(data);
			return bitmap;
		}
	}
}

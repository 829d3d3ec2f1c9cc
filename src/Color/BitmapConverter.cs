using System;
using System.Drawing;
using System.Drawing.Imaging;

using App.Ui;

namespace App.Color {
	class BitmapConverter {
		unsafe public static Bitmap ToBitmap(PreviewBitmapSource image) {
			if (image == null)
				throw new ErrorReportException(OloLocalize.Translations.InternalError, "The argument pBGR8 cannot be null.", 192, "XXXOLOSNoimmCmkfoUzicNhUIeOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOocfyFSNDMLLgAFJcIUoobqeGpBlmeqEJQqUShtrLgkoncTysZtRmnjdevvTCqGboiOcEoKbKIsjhZTyuEMQBPCqKYxEMgtEjBMuryjERsQIwpNMBOLOXXX");

			IntPtr pint = new IntPtr((void*)image.method_5());
			// Format24bppRgb stores bytes blue-green-red, matching the buffer. Bitmap wraps the
			// buffer without copying, so it must outlive the bitmap.
			return new Bitmap(image.method_2(), image.method_3(), image.method_4(), PixelFormat.Format24bppRgb, pint);
		}
	}
}

using System;

namespace App.Ui
{
	/// <summary>
	/// The native helper functions the program's mixed-mode module exported (its C++/CLI
	/// &lt;Module&gt; class). Declared in App.Ui so that callers here bind to it and not to
	/// System.Reflection.Module.
	/// </summary>
	internal static class Module
	{
		/// <summary>
		/// Stand-in: on Windows this registered the executable with Windows Error Reporting
		/// (WerAddExcludedApplication) so that a crash is not reported there. There is no such
		/// service here, so nothing is registered.
		/// </summary>
		public static void AddERExcludedApplication(string exePath)
		{
		}

		/// <summary>
		/// Moves the rows of a locked bitmap down by delta rows (up when delta is negative). The
		/// rows that are uncovered keep their old content; the caller repaints them.
		/// </summary>
		public static unsafe void ShiftRowsVertically(byte* pixels, int stride, int height, int delta)
		{
			int rows = height - Math.Abs(delta);
			if (rows <= 0 || delta == 0)
				return;
			long count = (long)rows * stride;
			if (delta > 0)
				Buffer.MemoryCopy(pixels, pixels + (long)delta * stride, count, count);
			else
				Buffer.MemoryCopy(pixels - (long)delta * stride, pixels, count, count);
		}

		/// <summary>
		/// Moves every row of a locked 24 bpp bitmap (the format ScrollablePanel locks) right by
		/// delta pixels (left when delta is negative).
		/// </summary>
		public static unsafe void ShiftRowsHorizontally(byte* pixels, int stride, int height, int delta)
		{
			int shift = Math.Abs(delta) * 3;
			if (shift == 0 || shift >= stride)
				return;
			long count = stride - shift;
			for (int y = 0; y < height; y++)
			{
				byte* row = pixels + (long)y * stride;
				if (delta > 0)
					Buffer.MemoryCopy(row, row + shift, count, count);
				else
					Buffer.MemoryCopy(row + shift, row, count, count);
			}
		}
	}
}

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.Color
{
	/// <summary>
	/// The engine's tone-mapping pass: merges a bracketed set into one HDR image and renders HDR
	/// images into bitmaps with the renderer's settings.
	/// </summary>
	internal static class ToneMapper
	{
		[MethodImpl(MethodImplOptions.ForwardRef)]
		[DllImport("OLOENGINEDLL.dll", EntryPoint = "ToneMap_Merge")]
		private static extern unsafe void* ToneMap_Merge(void** error, int count, void** images, float* offsets);

		[MethodImpl(MethodImplOptions.ForwardRef)]
		[DllImport("OLOENGINEDLL.dll", EntryPoint = "ToneMap_Render")]
		private static extern unsafe void ToneMap_Render(void** error, void* image, void* bitmap, float* settings, float* curves);

		[MethodImpl(MethodImplOptions.ForwardRef)]
		[DllImport("OLOENGINEDLL.dll", EntryPoint = "ToneMap_LogAverage")]
		private static extern unsafe float ToneMap_LogAverage(void** error, void* image);

		[MethodImpl(MethodImplOptions.ForwardRef)]
		[DllImport("OLOENGINEDLL.dll", EntryPoint = "ToneMap_Chromaticity")]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern unsafe bool ToneMap_Chromaticity(void** error, void* image, int x, int y, float* cx, float* cy);

		[MethodImpl(MethodImplOptions.ForwardRef)]
		[DllImport("OLOENGINEDLL.dll", EntryPoint = "ToneMap_Histogram")]
		private static extern unsafe void ToneMap_Histogram(void** error, void* bitmap, void* histogram);

		/// <summary>
		/// Merges same-sized linear images (values in [0, 1]) into one HDR image;
		/// each image's offset is its exposure value relative to the reference image.
		/// </summary>
		public static unsafe HdrImage Merge(HdrImage[] images, float[] offsets)
		{
			void*[] pointers = new void*[images.Length];
			for (int i = 0; i < images.Length; i++)
			{
				pointers[i] = images[i].GetPointer();
			}
			void* error = null;
			void* merged;
			fixed (void** p = pointers)
			fixed (float* o = offsets)
			{
				merged = ToneMap_Merge(&error, images.Length, p, o);
			}
			NativeError.Check(error);
			return HdrImage.Wrap(merged, true);
		}

		/// <summary>
		/// Renders the image into a bitmap of the same size. settings: white-balance gains (3),
		/// exposure gain, compression (0 to 1), contrast, brightness (-1 to 1), saturation
		/// (1 = unchanged), duo-tone mix (0 to 1) and its two colours (RGB each), local radius (a
		/// fraction of the larger side; 0 = global compression); curves: the LL,
		/// SS, HH, HS and HL curves, 256 samples each.
		/// </summary>
		public static unsafe void Render(HdrImage image, void* bitmap, float[] settings, float[] curves)
		{
			void* error = null;
			fixed (float* s = settings)
			fixed (float* c = curves)
			{
				ToneMap_Render(&error, image.GetPointer(), bitmap, s, c);
			}
			NativeError.Check(error);
		}

		/// <summary>The geometric mean of the image's luminance.</summary>
		public static unsafe float LogAverage(HdrImage image)
		{
			void* error = null;
			float result = ToneMap_LogAverage(&error, image.GetPointer());
			NativeError.Check(error);
			return result;
		}

		public static unsafe bool Chromaticity(HdrImage image, int x, int y, ref float cx, ref float cy)
		{
			void* error = null;
			float u, v;
			bool result = ToneMap_Chromaticity(&error, image.GetPointer(), x, y, &u, &v);
			NativeError.Check(error);
			if (result)
			{
				cx = u;
				cy = v;
			}
			return result;
		}

		/// <summary>Draws the histogram of an 8-bit bitmap into another one.</summary>
		public static unsafe void Histogram(Bitmap8 bitmap, Bitmap8 histogram)
		{
			void* error = null;
			ToneMap_Histogram(&error, bitmap.GetPointer(), histogram.GetPointer());
			NativeError.Check(error);
		}
	}
}

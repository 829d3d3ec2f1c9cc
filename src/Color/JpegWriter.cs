using System;
using System.Runtime.InteropServices;
using App.Ui;

namespace App.Color
{
	internal unsafe partial class JpegWriter : IDisposable
	{
		private bool ownsNativeInstance;

		private void* nativeInstance;

		[DllImport("OLOENGINEDLL.dll", CharSet = CharSet.None, ExactSpelling = false, EntryPoint = "Delete_IlMYLGhIvY")]
		private static extern void Delete_IlMYLGhIvY(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "New_IlMYLGhIvY_2")]
		private static extern void* New_IlMYLGhIvY_2(void** context, sbyte* text, void* source, float value);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_JQqJrVUCYN_3")]
		private static extern void IlMYLGhIvY_JQqJrVUCYN_3(void** context, void* instance, int value);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_XIajwRAeOf_4")]
		private static extern void IlMYLGhIvY_XIajwRAeOf_4(void** context, void* instance, float floatValue, int intValue);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_FkQOHIkmlu_5")]
		private static extern void IlMYLGhIvY_FkQOHIkmlu_5(void** context, void* instance, sbyte* text1, sbyte* text2);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_PxYsgyZekZ_6")]
		private static extern void IlMYLGhIvY_PxYsgyZekZ_6(void** context, void* instance, sbyte* text);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_dCjXONgVTi_7")]
		private static extern void IlMYLGhIvY_dCjXONgVTi_7(void** context, void* instance, int int1, int int2, int int3, int int4, int int5, int int6);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_RhZMoYrkxg_8")]
		private static extern void IlMYLGhIvY_RhZMoYrkxg_8(void** context, void* instance, sbyte* text);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_ACFguQVXsC_9")]
		private static extern void IlMYLGhIvY_ACFguQVXsC_9(void** context, void* instance, sbyte* text);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_YrgiJpwJOb_10")]
		private static extern void IlMYLGhIvY_YrgiJpwJOb_10(void** context, void* instance, double value);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_upKypgpgZc_11")]
		private static extern void IlMYLGhIvY_upKypgpgZc_11(void** context, void* instance, double value);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_DcukrPotpC_12")]
		private static extern void IlMYLGhIvY_DcukrPotpC_12(void** context, void* instance, int value);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_mWEWPwRFRF_13")]
		private static extern void IlMYLGhIvY_mWEWPwRFRF_13(void** context, void* instance, double value);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_zyQsRrVPNX_14")]
		private static extern void IlMYLGhIvY_zyQsRrVPNX_14(void** context, void* instance, int int1, int int2, int int3, int int4, int int5, int int6);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_FAFbrzaCcI_15")]
		private static extern int IlMYLGhIvY_FAFbrzaCcI_15(void** context, void* instance, BackgroundTask.CancelQuery cancelQuery, BackgroundTask.ProgressHandler progressHandler, float float1, float float2);

		/// <summary>A JPEG writer for image to path at quality 0..100.</summary>
		public JpegWriter(string path, ImageBuffer image, float quality)
		{
			using (NativeStringHolder nativePath = new NativeStringHolder(path))
			{
				void* error = null;
				void* instance = New_IlMYLGhIvY_2(&error, nativePath.NativeBuffer, image.GetPointer(), quality);
				NativeError.Check(error);
				ownsNativeInstance = true;
				nativeInstance = instance;
			}
		}

		/// <summary>Standard colour space index (ExportColorSpace 0..2) of the pixels.</summary>
		public void SetColorSpace(int colorSpace)
		{
			void* error = null;
			IlMYLGhIvY_JQqJrVUCYN_3(&error, nativeInstance, colorSpace);
			NativeError.Check(error);
		}

		/// <summary>Resolution in pixels per unit; unit 2 = inch, 3 = centimetre (ResolutionUnit).</summary>
		public void SetResolution(float resolution, int unit)
		{
			void* error = null;
			IlMYLGhIvY_XIajwRAeOf_4(&error, nativeInstance, resolution, unit);
			NativeError.Check(error);
		}

		/// <summary>Camera make and model.</summary>
		public void SetCamera(string make, string model)
		{
			using (NativeStringHolder nativeMake = new NativeStringHolder(make))
			using (NativeStringHolder nativeModel = new NativeStringHolder(model))
			{
				void* error = null;
				IlMYLGhIvY_FkQOHIkmlu_5(&error, nativeInstance, nativeMake.NativeBuffer, nativeModel.NativeBuffer);
				NativeError.Check(error);
			}
		}

		/// <summary>Name of the program that wrote the file.</summary>
		public void SetSoftware(string text)
		{
			using (NativeStringHolder nativeText = new NativeStringHolder(text))
			{
				void* error = null;
				IlMYLGhIvY_PxYsgyZekZ_6(&error, nativeInstance, nativeText.NativeBuffer);
				NativeError.Check(error);
			}
		}

		/// <summary>Date and time the file was made.</summary>
		public void SetDateTime(DateTime time)
		{
			void* error = null;
			IlMYLGhIvY_dCjXONgVTi_7(&error, nativeInstance, time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
			NativeError.Check(error);
		}

		public void SetArtist(string text)
		{
			using (NativeStringHolder nativeText = new NativeStringHolder(text))
			{
				void* error = null;
				IlMYLGhIvY_RhZMoYrkxg_8(&error, nativeInstance, nativeText.NativeBuffer);
				NativeError.Check(error);
			}
		}

		public void SetCopyright(string text)
		{
			using (NativeStringHolder nativeText = new NativeStringHolder(text))
			{
				void* error = null;
				IlMYLGhIvY_ACFguQVXsC_9(&error, nativeInstance, nativeText.NativeBuffer);
				NativeError.Check(error);
			}
		}

		/// <summary>Exposure time in seconds.</summary>
		public void SetExposureTime(double seconds)
		{
			void* error = null;
			IlMYLGhIvY_YrgiJpwJOb_10(&error, nativeInstance, seconds);
			NativeError.Check(error);
		}

		public void SetFNumber(double fNumber)
		{
			void* error = null;
			IlMYLGhIvY_upKypgpgZc_11(&error, nativeInstance, fNumber);
			NativeError.Check(error);
		}

		public void SetIso(int iso)
		{
			void* error = null;
			IlMYLGhIvY_DcukrPotpC_12(&error, nativeInstance, iso);
			NativeError.Check(error);
		}

		/// <summary>Exposure bias in EV.</summary>
		public void SetExposureBias(double bias)
		{
			void* error = null;
			IlMYLGhIvY_mWEWPwRFRF_13(&error, nativeInstance, bias);
			NativeError.Check(error);
		}

		/// <summary>Date and time the picture was taken.</summary>
		public void SetDateTimeOriginal(DateTime time)
		{
			void* error = null;
			IlMYLGhIvY_zyQsRrVPNX_14(&error, nativeInstance, time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
			NativeError.Check(error);
		}

		/// <summary>Writes the file, reporting progress from..to percent and stopping when cancel answers true (either may be null). Returns 0 when written, 1 out of memory, 2 cannot write, 3 cancelled (nothing left on disk).</summary>
		public int Save(BackgroundTask.CancelQuery cancel, BackgroundTask.ProgressHandler progress, float from, float to)
		{
			void* error = null;
			int result = IlMYLGhIvY_FAFbrzaCcI_15(&error, nativeInstance, cancel, progress, from, to);
			NativeError.Check(error);
			return result;
		}

		private void ReleaseNative()
		{
			void* instance = nativeInstance;
			nativeInstance = null;
			if (instance != null && ownsNativeInstance)
			{
				void* context = null;
				Delete_IlMYLGhIvY(&context, instance);
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			ReleaseNative();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~JpegWriter()
		{
			Dispose(false);
		}
	}
}

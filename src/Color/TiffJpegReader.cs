using System;
using System.Runtime.InteropServices;

namespace App.Color
{
	internal unsafe partial class TiffJpegReader : IDisposable
	{
		private bool ownsNativeInstance;

		private void* nativeInstance;

		[DllImport("OLOENGINEDLL.dll", CharSet = CharSet.None, ExactSpelling = false, EntryPoint = "Delete_JSLejiSihI")]
		private static extern void Delete_JSLejiSihI(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "New_JSLejiSihI_2")]
		private static extern void* New_JSLejiSihI_2(void** context, sbyte* text);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "JSLejiSihI_yxcBovlFao_3")]
		private static extern void* JSLejiSihI_yxcBovlFao_3(void** context, void* instance, int* result);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "JSLejiSihI_zPYizYKUXo_4")]
		private static extern void* JSLejiSihI_zPYizYKUXo_4(void** context, void* instance, int value, [MarshalAs(UnmanagedType.U1)] bool flag, int* result);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "JSLejiSihI_eySVqkFQZp_5")]
		private static extern void* JSLejiSihI_eySVqkFQZp_5(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "JSLejiSihI_qjLyMbZBYN_6")]
		private static extern int JSLejiSihI_qjLyMbZBYN_6(void** context, sbyte* text, int* result1, int* result2);

		/// <summary>
		/// The engine's TIFF/JPEG reader for the file at path; it keeps only the path, so each call
		/// below reads the file again. status: 0 ok, 1 out of memory, 2 unreadable.
		/// </summary>
		public TiffJpegReader(string path)
		{
			using (App.Ui.NativeStringHolder nativePath = new App.Ui.NativeStringHolder(path))
			{
				void* error = null;
				nativeInstance = New_JSLejiSihI_2(&error, nativePath.NativeBuffer);
				NativeError.Check(error);
			}
			ownsNativeInstance = true;
		}

		private void ReleaseNative()
		{
			if (nativeInstance != null)
			{
				void* instance = nativeInstance;
				nativeInstance = null;
				if (ownsNativeInstance)
				{
					void* error = null;
					Delete_JSLejiSihI(&error, instance);
				}
			}
		}

		/// <summary>The decoded image, linear float RGB in the stored orientation, or null.</summary>
		public HdrImage Read(ref int status)
		{
			void* error = null;
			int result = 0;
			void* image = JSLejiSihI_yxcBovlFao_3(&error, nativeInstance, &result);
			NativeError.Check(error);
			status = result;
			return image == null ? null : HdrImage.Wrap(image, true);
		}

		/// <summary>The file's EXIF entries (an empty list when it has none).</summary>
		public ExifEntryList GetMetaData()
		{
			void* error = null;
			void* list = JSLejiSihI_eySVqkFQZp_5(&error, nativeInstance);
			NativeError.Check(error);
			return ExifEntryList.FromNative(list, true);
		}

		/// <summary>Reads only the image size; returns the status.</summary>
		public static int GetImageSize(string path, ref int width, ref int height)
		{
			using (App.Ui.NativeStringHolder nativePath = new App.Ui.NativeStringHolder(path))
			{
				void* error = null;
				int w = 0, h = 0;
				int status = JSLejiSihI_qjLyMbZBYN_6(&error, nativePath.NativeBuffer, &w, &h);
				NativeError.Check(error);
				width = w;
				height = h;
				return status;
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

		~TiffJpegReader()
		{
			Dispose(false);
		}
	}
}

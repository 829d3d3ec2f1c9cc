using System;
using System.Runtime.InteropServices;
using App.Ui;

namespace App.Color
{
	internal unsafe partial class ExrFile : IDisposable
	{
		private bool ownsNativeInstance;

		private void* nativeInstance;

		[DllImport("OLOENGINEDLL.dll", CharSet = CharSet.None, ExactSpelling = false, EntryPoint = "Delete_UOjrLDcJii")]
		private static extern void Delete_UOjrLDcJii(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "New_UOjrLDcJii_2")]
		private static extern void* New_UOjrLDcJii_2(void** context);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "UOjrLDcJii_OkPIqqmJYv_3")]
		private static extern void* UOjrLDcJii_OkPIqqmJYv_3(void** context, void* instance, sbyte* text);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "UOjrLDcJii_bRCIoZzltM_4")]
		private static extern int UOjrLDcJii_bRCIoZzltM_4(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "UOjrLDcJii_zfFPmmWGqr_5")]
		private static extern void UOjrLDcJii_zfFPmmWGqr_5(void** context, void* instance, sbyte* text, void* other, BackgroundTask.ProgressHandler progressHandler);

		/// <summary>A OpenEXR reader and writer.</summary>
		public ExrFile()
		{
			void* context = null;
			void* instance = New_UOjrLDcJii_2(&context);
			NativeError.Check(context);
			ownsNativeInstance = true;
			nativeInstance = instance;
		}

		/// <summary>
		/// Reads the file at path (a native ANSI string) into a new HDR image, or returns null and
		/// leaves the reason in GetError.
		/// </summary>
		public HdrImage Read(sbyte* path)
		{
			void* context = null;
			void* image = UOjrLDcJii_OkPIqqmJYv_3(&context, nativeInstance, path);
			NativeError.Check(context);
			return image == null ? null : HdrImage.Wrap(image, true);
		}

		/// <summary>Status of the last Read or Write: 0 ok, 1 out of memory, 2 or more unreadable or not written.</summary>
		public int GetError()
		{
			void* context = null;
			int result = UOjrLDcJii_bRCIoZzltM_4(&context, nativeInstance);
			NativeError.Check(context);
			return result;
		}

		/// <summary>Writes image to path, reporting progress 0..100 through progress (may be null).</summary>
		public void Write(sbyte* path, HdrImage image, BackgroundTask.ProgressHandler progress)
		{
			void* context = null;
			UOjrLDcJii_zfFPmmWGqr_5(&context, nativeInstance, path, image.GetPointer(), progress);
			NativeError.Check(context);
		}

		private void ReleaseNative()
		{
			void* instance = nativeInstance;
			nativeInstance = null;
			if (instance != null && ownsNativeInstance)
			{
				void* context = null;
				Delete_UOjrLDcJii(&context, instance);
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

		~ExrFile()
		{
			Dispose(false);
		}
	}
}

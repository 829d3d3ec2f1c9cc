using System;
using System.Runtime.InteropServices;
using App.Ui;

namespace App.Color
{
	internal unsafe partial class NativeCallbackObject : IDisposable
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

		protected virtual void Dispose(bool disposing)
		{
			ReleaseNative();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~NativeCallbackObject()
		{
			Dispose(false);
		}
	}
}

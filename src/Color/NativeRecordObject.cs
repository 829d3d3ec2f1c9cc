using System;
using System.Runtime.InteropServices;
using App.Ui;

namespace App.Color
{
	internal unsafe partial class NativeRecordObject : IDisposable
	{
		private bool ownsNativeInstance;

		private void* nativeInstance;

		[DllImport("OLOENGINEDLL.dll", CharSet = CharSet.None, ExactSpelling = false, EntryPoint = "Delete_MvrXNIGclT")]
		private static extern void Delete_MvrXNIGclT(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "New_MvrXNIGclT_2")]
		private static extern void* New_MvrXNIGclT_2(void** context);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "MvrXNIGclT_OkPIqqmJYv_3")]
		private static extern void* MvrXNIGclT_OkPIqqmJYv_3(void** context, void* instance, sbyte* text);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "MvrXNIGclT_bRCIoZzltM_4")]
		private static extern int MvrXNIGclT_bRCIoZzltM_4(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "MvrXNIGclT_zfFPmmWGqr_5")]
		private static extern void MvrXNIGclT_zfFPmmWGqr_5(void** context, void* instance, sbyte* text, void* other, BackgroundTask.ProgressHandler progressHandler);

		protected virtual void Dispose(bool disposing)
		{
			ReleaseNative();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~NativeRecordObject()
		{
			Dispose(false);
		}
	}
}

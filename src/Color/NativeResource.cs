using System;
using System.Runtime.InteropServices;

namespace App.Color
{
	internal unsafe partial class NativeResource : IDisposable
	{
		private bool ownsNativeInstance;

		private void* nativeInstance;

		[DllImport("OLOENGINEDLL.dll", CharSet = CharSet.None, ExactSpelling = false, EntryPoint = "Delete_SCLxeRQlSB")]
		private static extern void Delete_SCLxeRQlSB(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "New_SCLxeRQlSB_2")]
		private static extern void* New_SCLxeRQlSB_2(void** context);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "SCLxeRQlSB_OHHrsYmkxB_3")]
		private static extern void SCLxeRQlSB_OHHrsYmkxB_3(void** context, void* instance);

		private void ReleaseNative()
		{
			void* instance = nativeInstance;
			nativeInstance = null;
			if (instance != null && ownsNativeInstance)
			{
				void* context = null;
				Delete_SCLxeRQlSB(&context, instance);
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

		~NativeResource()
		{
			Dispose(false);
		}
	}
}

using System;
using System.Runtime.InteropServices;

namespace App.Color
{
	internal unsafe partial class NativeHandleWrapper : IDisposable
	{
		private bool ownsNativeInstance;

		private void* nativeInstance;

		[DllImport("OLOENGINEDLL.dll", CharSet = CharSet.None, ExactSpelling = false, EntryPoint = "Delete_DFJAxBZNLi")]
		private static extern void Delete_DFJAxBZNLi(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "DFJAxBZNLi_SoeLaumaWW_2")]
		private static extern void* DFJAxBZNLi_SoeLaumaWW_2(void** context, void* instance);

		public static NativeHandleWrapper FromNative(void* pNativeInstance, bool pNativeInstanceOwned)
		{
			return new NativeHandleWrapper(pNativeInstance, pNativeInstanceOwned);
		}

		protected NativeHandleWrapper(void* pNativeInstance, bool pNativeInstanceOwned)
		{
			ownsNativeInstance = pNativeInstanceOwned;
			nativeInstance = pNativeInstance;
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

		~NativeHandleWrapper()
		{
			Dispose(false);
		}
	}
}

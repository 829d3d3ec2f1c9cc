using System;
using System.Runtime.InteropServices;

namespace App.Color
{
	internal unsafe partial class NativeTransferHandle : IDisposable
	{
		private bool ownsNativeInstance;

		private void* nativeInstance;

		[DllImport("OLOENGINEDLL.dll", CharSet = CharSet.None, ExactSpelling = false, EntryPoint = "Delete_PZtFmvacTW")]
		private static extern void Delete_PZtFmvacTW(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "PZtFmvacTW_YJojwvSZIw_2")]
		private static extern void PZtFmvacTW_YJojwvSZIw_2(void** context, void* instance, void* other, int int1, int int2, [MarshalAs(UnmanagedType.U1)] bool flag);

		private void ReleaseNative()
		{
			void* instance = nativeInstance;
			nativeInstance = null;
			if (instance != null && ownsNativeInstance)
			{
				void* context = null;
				Delete_PZtFmvacTW(&context, instance);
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

		~NativeTransferHandle()
		{
			Dispose(false);
		}
	}
}

using System;
using System.Runtime.InteropServices;

namespace App.Color
{
	internal unsafe partial class NativeTransformObject : IDisposable
	{
		private bool ownsNativeInstance;

		private void* nativeInstance;

		[DllImport("OLOENGINEDLL.dll", CharSet = CharSet.None, ExactSpelling = false, EntryPoint = "Delete_dYsgysONWT")]
		private static extern void Delete_dYsgysONWT(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "New_dYsgysONWT_2")]
		private static extern void* New_dYsgysONWT_2(void** context, void* source);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "dYsgysONWT_ZtNVDGitZD_3")]
		private static extern void dYsgysONWT_ZtNVDGitZD_3(void** context, void* instance, void* other, int int1, int int2, float float1, float float2, float float3, [MarshalAs(UnmanagedType.U1)] bool flag1, [MarshalAs(UnmanagedType.U1)] bool flag2, [MarshalAs(UnmanagedType.U1)] bool flag3);

		private void ReleaseNative()
		{
			void* instance = nativeInstance;
			nativeInstance = null;
			if (instance != null && ownsNativeInstance)
			{
				void* context = null;
				Delete_dYsgysONWT(&context, instance);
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

		~NativeTransformObject()
		{
			Dispose(false);
		}
	}
}

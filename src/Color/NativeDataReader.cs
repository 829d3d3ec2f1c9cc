using System;
using System.Runtime.InteropServices;

namespace App.Color
{
	internal unsafe partial class NativeDataReader : IDisposable
	{
		private bool ownsNativeInstance;

		private void* nativeInstance;

		[DllImport("OLOENGINEDLL.dll", CharSet = CharSet.None, ExactSpelling = false, EntryPoint = "Delete_zhCigvooPH")]
		private static extern void Delete_zhCigvooPH(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "zhCigvooPH_IMIvzussBG_2")]
		private static extern void* zhCigvooPH_IMIvzussBG_2(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "zhCigvooPH_QvSLPdwxLE_3")]
		private static extern byte* zhCigvooPH_QvSLPdwxLE_3(void** context, void* instance, int* intResult1, ushort* ushortResult, int* intResult2, int* intResult3);

		public static NativeDataReader FromNative(void* pNativeInstance, bool pNativeInstanceOwned)
		{
			return new NativeDataReader(pNativeInstance, pNativeInstanceOwned);
		}

		protected NativeDataReader(void* pNativeInstance, bool pNativeInstanceOwned)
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

		~NativeDataReader()
		{
			Dispose(false);
		}
	}
}

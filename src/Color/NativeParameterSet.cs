using System;
using System.Runtime.InteropServices;

namespace App.Color
{
	internal unsafe partial class NativeParameterSet : IDisposable
	{
		private bool ownsNativeInstance;

		private void* nativeInstance;

		[DllImport("OLOENGINEDLL.dll", CharSet = CharSet.None, ExactSpelling = false, EntryPoint = "Delete_sFFZqwOjdv")]
		private static extern void Delete_sFFZqwOjdv(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "New_sFFZqwOjdv_2")]
		private static extern void* New_sFFZqwOjdv_2(void** context, void* source, int value);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "sFFZqwOjdv_vxuajuOTpo_3")]
		private static extern int sFFZqwOjdv_vxuajuOTpo_3(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "sFFZqwOjdv_DXsEdteajN_4")]
		private static extern float sFFZqwOjdv_DXsEdteajN_4(void** context, void* instance, int index);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "sFFZqwOjdv_pRZMsyttPc_5")]
		private static extern float sFFZqwOjdv_pRZMsyttPc_5(void** context, void* instance, int index);

		private void ReleaseNative()
		{
			void* instance = nativeInstance;
			nativeInstance = null;
			if (instance != null && ownsNativeInstance)
			{
				void* context = null;
				Delete_sFFZqwOjdv(&context, instance);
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

		~NativeParameterSet()
		{
			Dispose(false);
		}
	}
}

using System;
using System.Runtime.InteropServices;

namespace App.Color
{
	internal unsafe partial class NativeNamedObject : IDisposable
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

		protected virtual void Dispose(bool disposing)
		{
			ReleaseNative();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~NativeNamedObject()
		{
			Dispose(false);
		}
	}
}

using System;
using System.Runtime.InteropServices;
using App.Ui;

namespace App.Color
{
	internal unsafe partial class NativeSceneObject : IDisposable
	{
		private bool ownsNativeInstance;

		private void* nativeInstance;

		[DllImport("OLOENGINEDLL.dll", CharSet = CharSet.None, ExactSpelling = false, EntryPoint = "Delete_IlMYLGhIvY")]
		private static extern void Delete_IlMYLGhIvY(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "New_IlMYLGhIvY_2")]
		private static extern void* New_IlMYLGhIvY_2(void** context, sbyte* text, void* source, float value);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_JQqJrVUCYN_3")]
		private static extern void IlMYLGhIvY_JQqJrVUCYN_3(void** context, void* instance, int value);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_XIajwRAeOf_4")]
		private static extern void IlMYLGhIvY_XIajwRAeOf_4(void** context, void* instance, float floatValue, int intValue);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_FkQOHIkmlu_5")]
		private static extern void IlMYLGhIvY_FkQOHIkmlu_5(void** context, void* instance, sbyte* text1, sbyte* text2);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_PxYsgyZekZ_6")]
		private static extern void IlMYLGhIvY_PxYsgyZekZ_6(void** context, void* instance, sbyte* text);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_dCjXONgVTi_7")]
		private static extern void IlMYLGhIvY_dCjXONgVTi_7(void** context, void* instance, int int1, int int2, int int3, int int4, int int5, int int6);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_RhZMoYrkxg_8")]
		private static extern void IlMYLGhIvY_RhZMoYrkxg_8(void** context, void* instance, sbyte* text);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_ACFguQVXsC_9")]
		private static extern void IlMYLGhIvY_ACFguQVXsC_9(void** context, void* instance, sbyte* text);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_YrgiJpwJOb_10")]
		private static extern void IlMYLGhIvY_YrgiJpwJOb_10(void** context, void* instance, double value);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_upKypgpgZc_11")]
		private static extern void IlMYLGhIvY_upKypgpgZc_11(void** context, void* instance, double value);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_DcukrPotpC_12")]
		private static extern void IlMYLGhIvY_DcukrPotpC_12(void** context, void* instance, int value);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_mWEWPwRFRF_13")]
		private static extern void IlMYLGhIvY_mWEWPwRFRF_13(void** context, void* instance, double value);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_zyQsRrVPNX_14")]
		private static extern void IlMYLGhIvY_zyQsRrVPNX_14(void** context, void* instance, int int1, int int2, int int3, int int4, int int5, int int6);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "IlMYLGhIvY_FAFbrzaCcI_15")]
		private static extern int IlMYLGhIvY_FAFbrzaCcI_15(void** context, void* instance, BackgroundTask.CancelQuery cancelQuery, BackgroundTask.ProgressHandler progressHandler, float float1, float float2);

		protected virtual void Dispose(bool disposing)
		{
			ReleaseNative();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~NativeSceneObject()
		{
			Dispose(false);
		}
	}
}

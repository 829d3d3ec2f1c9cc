using System;
using System.Runtime.InteropServices;

namespace App.Color
{
	internal unsafe partial class NativeLinkedObject : IDisposable
	{
		private bool ownsNativeInstance;

		private void* nativeInstance;

		[DllImport("OLOENGINEDLL.dll", CharSet = CharSet.None, ExactSpelling = false, EntryPoint = "Delete_DFRFLgIuTo")]
		private static extern void Delete_DFRFLgIuTo(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "New_DFRFLgIuTo_2")]
		private static extern void* New_DFRFLgIuTo_2(void** context);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "DFRFLgIuTo_yLQKeANDZt_3")]
		private static extern void* DFRFLgIuTo_yLQKeANDZt_3(void** context, void* instance, void* other);

		private void ReleaseNative()
		{
			void* instance = nativeInstance;
			nativeInstance = null;
			if (instance != null && ownsNativeInstance)
			{
				void* context = null;
				Delete_DFRFLgIuTo(&context, instance);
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

		~NativeLinkedObject()
		{
			Dispose(false);
		}
	}
}

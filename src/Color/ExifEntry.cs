using System;
using System.Runtime.InteropServices;

namespace App.Color
{
	internal unsafe partial class ExifEntry : IDisposable
	{
		private bool ownsNativeInstance;

		private void* nativeInstance;

		[DllImport("OLOENGINEDLL.dll", CharSet = CharSet.None, ExactSpelling = false, EntryPoint = "Delete_zhCigvooPH")]
		private static extern void Delete_zhCigvooPH(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "zhCigvooPH_IMIvzussBG_2")]
		private static extern void* zhCigvooPH_IMIvzussBG_2(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "zhCigvooPH_QvSLPdwxLE_3")]
		private static extern byte* zhCigvooPH_QvSLPdwxLE_3(void** context, void* instance, int* intResult1, ushort* ushortResult, int* intResult2, int* intResult3);

		public static ExifEntry FromNative(void* pNativeInstance, bool pNativeInstanceOwned)
		{
			return new ExifEntry(pNativeInstance, pNativeInstanceOwned);
		}

		protected ExifEntry(void* pNativeInstance, bool pNativeInstanceOwned)
		{
			ownsNativeInstance = pNativeInstanceOwned;
			nativeInstance = pNativeInstance;
		}

		private void ReleaseNative()
		{
			if (nativeInstance != null)
			{
				void* instance = nativeInstance;
				nativeInstance = null;
				if (ownsNativeInstance)
				{
					void* error = null;
					Delete_zhCigvooPH(&error, instance);
				}
			}
		}

		/// <summary>The next entry of the list, or null after the last one.</summary>
		public ExifEntry GetNext()
		{
			void* error = null;
			void* entry = zhCigvooPH_IMIvzussBG_2(&error, nativeInstance);
			NativeError.Check(error);
			return entry == null ? null : FromNative(entry, false);
		}

		/// <summary>
		/// One EXIF entry: ifd (0 image, 1 Exif), tag, TIFF type and count; returns the value, count
		/// elements in host byte order (ASCII text NUL-terminated), owned by the list.
		/// </summary>
		public byte* GetValue(out int ifd, out ushort tag, out int type, out int count)
		{
			void* error = null;
			int i = 0, t = 0, c = 0;
			ushort g = 0;
			byte* value = zhCigvooPH_QvSLPdwxLE_3(&error, nativeInstance, &i, &g, &t, &c);
			NativeError.Check(error);
			ifd = i;
			tag = g;
			type = t;
			count = c;
			return value;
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

		~ExifEntry()
		{
			Dispose(false);
		}
	}
}

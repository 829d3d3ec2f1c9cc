using System;
using System.Runtime.InteropServices;

namespace App.Color
{
	internal unsafe partial class ExifEntryList : IDisposable
	{
		private bool ownsNativeInstance;

		private void* nativeInstance;

		[DllImport("OLOENGINEDLL.dll", CharSet = CharSet.None, ExactSpelling = false, EntryPoint = "Delete_DFJAxBZNLi")]
		private static extern void Delete_DFJAxBZNLi(void** context, void* instance);

		[DllImport("OLOENGINEDLL.dll", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = CharSet.Ansi, ExactSpelling = false, EntryPoint = "DFJAxBZNLi_SoeLaumaWW_2")]
		private static extern void* DFJAxBZNLi_SoeLaumaWW_2(void** context, void* instance);

		public static ExifEntryList FromNative(void* pNativeInstance, bool pNativeInstanceOwned)
		{
			return new ExifEntryList(pNativeInstance, pNativeInstanceOwned);
		}

		protected ExifEntryList(void* pNativeInstance, bool pNativeInstanceOwned)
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
					Delete_DFJAxBZNLi(&error, instance);
				}
			}
		}

		/// <summary>
		/// The first entry of this list of EXIF entries, or null when it is empty. The entries belong
		/// to the list and live as long as it does.
		/// </summary>
		public ExifEntry GetFirst()
		{
			void* error = null;
			void* entry = DFJAxBZNLi_SoeLaumaWW_2(&error, nativeInstance);
			NativeError.Check(error);
			return entry == null ? null : ExifEntry.FromNative(entry, false);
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

		~ExifEntryList()
		{
			Dispose(false);
		}
	}
}

using System;
using System.Runtime.InteropServices;
using App.Ui;

namespace App.Color
{
	/// <summary>
	/// Reads the `void** error` out-parameter every image engine entry takes: null means success,
	/// else it points at the engine's own message (never freed here). A message that starts with
	/// "Out of memory" becomes an OutOfMemoryError, any other an AppException carrying the
	/// message as its native site.
	/// </summary>
	internal static class NativeError
	{
		public static unsafe void Check(void* error)
		{
			if (error == null)
			{
				return;
			}
			string message = Marshal.PtrToStringAnsi((IntPtr)error);
			AppException exception = message.StartsWith("Out of memory", StringComparison.Ordinal)
				? new OutOfMemoryError(OloLocalize.Translations._("Not enough memory to complete operation."), message, 0, null, null, null)
				: new AppException(OloLocalize.Translations.InternalError, message, 0, null, null, null);
			exception.SetNativeSite("OLOENGINEDLL", message, null, null, 0, null);
			throw exception;
		}
	}
}

using System;
namespace App.Ui
{
	/// <summary>
	/// Root of the program's exceptions. Each is raised with its title, message, and the site it
	/// was raised at (line, source file tag, build time, function tag); the tags are kept and
	/// reported as given. An error raised in the image engine also carries the native site.
	/// </summary>
	internal class AppException : Exception
	{
		private string message;
		private Exception inner;
		private int line;
		private string file;
		private string timestamp;
		private string function;
		private bool isNative;
		private string nativeMessage;
		private string nativeType;
		private int nativeLine;
		private string nativeFile;
		private string nativeTimestamp;
		private string nativeFunction;

		public AppException(string title, string message, int line, string file, string timestamp, string function)
			: this(title, message, null, line, file, timestamp, function)
		{
		}

		public AppException(string title, string message, Exception inner, int line, string file, string timestamp, string function)
			: base(message, inner)
		{
			this.message = message;
			this.inner = inner;
			this.line = line;
			this.file = file;
			this.timestamp = timestamp;
			this.function = function;
		}

		/// <summary>
		/// Records where the image engine raised the error this exception rethrows.
		/// </summary>
		public void SetNativeSite(string type, string message, string function, string file, int line, string timestamp)
		{
			isNative = true;
			nativeType = type;
			nativeMessage = message;
			nativeFunction = function;
			nativeFile = file;
			nativeLine = line;
			nativeTimestamp = timestamp;
		}

		/// <summary>
		/// The full report of this exception and its inner ones.
		/// </summary>
		public string GetDetails()
		{
			return ApplicationBase.BuildExceptionReport(this);
		}

		public string GetMessage()
		{
			return message;
		}

		public Exception GetInner()
		{
			return inner;
		}

		public int GetLine()
		{
			return line;
		}

		public string GetFile()
		{
			return file;
		}

		public string GetTimestamp()
		{
			return timestamp;
		}

		public string GetFunction()
		{
			return function;
		}

		public bool IsNative()
		{
			return isNative;
		}

		public string GetNativeMessage()
		{
			return nativeMessage;
		}

		public string GetNativeType()
		{
			return nativeType;
		}

		public int GetNativeLine()
		{
			return nativeLine;
		}

		public string GetNativeFile()
		{
			return nativeFile;
		}

		public string GetNativeTimestamp()
		{
			return nativeTimestamp;
		}

		public string GetNativeFunction()
		{
			return nativeFunction;
		}
	}

	internal class InvalidOperationError : AppException
	{
		public InvalidOperationError(string title, string message, int line, string file, string timestamp, string function)
			: base(title, message, line, file, timestamp, function)
		{
		}

		public InvalidOperationError(string title, string message, Exception inner, int line, string file, string timestamp, string function)
			: base(title, message, inner, line, file, timestamp, function)
		{
		}
	}

	/// <summary>
	/// An argument that is not valid: null, empty, badly formed or of the wrong identity.
	/// </summary>
	internal class ArgumentError : AppException
	{
		public ArgumentError(string title, string message, int line, string file, string timestamp, string function)
			: base(title, message, line, file, timestamp, function)
		{
		}
	}

	internal class NullArgumentError : AppException
	{
		public NullArgumentError(string title, string message, int line, string file, string timestamp, string function)
			: base(title, message, line, file, timestamp, function)
		{
		}
	}

	internal class IndexOutOfRangeError : AppException
	{
		public IndexOutOfRangeError(string title, string message, int line, string file, string timestamp, string function)
			: base(title, message, line, file, timestamp, function)
		{
		}
	}

	internal class NotImplementedError : AppException
	{
		public NotImplementedError(string title, string message, int line, string file, string timestamp, string function)
			: base(title, message, line, file, timestamp, function)
		{
		}
	}

	internal class ArgumentOutOfRangeError : AppException
	{
		public ArgumentOutOfRangeError(string title, string message, int line, string file, string timestamp, string function)
			: base(title, message, line, file, timestamp, function)
		{
		}
	}

	/// <summary>
	/// A file that is not in the format it claims to be in.
	/// </summary>
	internal class CorruptedFileException : AppException
	{
		public CorruptedFileException(string title, string message, int line, string file, string timestamp, string function)
			: base(title, message, line, file, timestamp, function)
		{
		}

		public CorruptedFileException(string title, string message, Exception inner, int line, string file, string timestamp, string function)
			: base(title, message, inner, line, file, timestamp, function)
		{
		}
	}

	internal class ReadCanceledException : AppException
	{
		public ReadCanceledException(string title, string message, int line, string file, string timestamp, string function)
			: base(title, message, line, file, timestamp, function)
		{
		}
	}

	/// <summary>
	/// Not enough memory to complete an operation (reading, rendering or exporting an image).
	/// </summary>
	internal class OutOfMemoryError : AppException
	{
		public OutOfMemoryError(string title, string message, int line, string file, string timestamp, string function)
			: base(title, message, line, file, timestamp, function)
		{
		}
	}

	/// <summary>
	/// An error of a worker thread, carried over to the thread that waits for it.
	/// </summary>
	internal class WorkerThreadError : AppException
	{
		public WorkerThreadError(string title, string message, Exception inner)
			: base(title, message, inner, 0, null, null, null)
		{
		}

		public WorkerThreadError(Exception inner)
			: base(OloLocalize.Translations.InternalError, inner.Message, inner, 0, null, null, null)
		{
		}
	}
}

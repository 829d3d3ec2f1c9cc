/*
 * Represents one image file on disk and the result of opening it. The constructor checks the path
 * against a format. OpenFile checks that the file exists, has a subclass load it through
 * LoadImage, and turns the outcome into status flags and a stored FileErrorInfo. SetPath clears
 * Processed, so after a path change GetThumbnail throws until OpenFile has run again. Dispose
 * clears the path fields and disposes the thumbnail bitmap.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

using DradaTor;
using OloLocalize;

namespace App.Ui
{
	/// <summary>
	/// Subclasses supply loading and naming; Thumbnail, Locked and Animated are never assigned a
	/// loaded value here, so only a subclass fills them.
	/// </summary>
	internal abstract class ImageFile : IDisposable
	{
		/// <summary>
		/// Work happens only when disposing is true; a call with false releases nothing.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.ReleaseResources();
			}
		}

		public ImageFile(string path, FileFormat format)
		{
			if (path == null)
			{
				throw new NullArgumentError(Translations.InternalError, "The argument pPath cannot be null.", 0x54, "XXXOLOVWwFveUyAaQdPMaOLOXXX", "Tue Oct 22 18:56:24 2019", "XXXOLONDsqHirnyzOuaymnzFGWSeoTAQvviZhsssStuknYBOqymCGBBbFxRlCtSlXolOWBsBxGakmqNjlFFGahDSiCObRScfooSYMmOLOXXX");
			}
			// Format must be set before SetPath, because SetPath checks the path against it.
			this.Format = format;
			this.SetPath(path);
		}

		/// <summary>
		/// Thumbnail is set to null after disposal, so a second Dispose skips the already disposed
		/// bitmap.
		/// </summary>
		private void ReleaseResources()
		{
			this.SourcePath = null;
			this.SourceName = null;
			this.SourceBaseName = null;
			this.SourceDirectory = null;
			Bitmap bitmap = this.Thumbnail;
			if (bitmap != null)
			{
				bitmap.Dispose();
				this.Thumbnail = null;
			}
		}

		/// <summary>
		/// The format check throws before any field changes, so a rejected path keeps the previous
		/// path and state.
		/// </summary>
		public void SetPath(string path)
		{
			if (!this.Format.Supports(path))
			{
				throw new ArgumentError(Translations.InternalError, "The argument pPath has an unsupported extension.", 0x6f, "XXXOLOVWwFveUyAaQdPMaOLOXXX", "Tue Oct 22 18:56:24 2019", "XXXOLOpErjcUwUhTikdgiLMIVQIMJGPgzJVoBRIEtbierFtELxxKoOigEQPCQmqnYuFoTPPEOLOXXX");
			}
			this.SourcePath = path;
			this.SourceDirectory = Path.GetDirectoryName(path);
			this.SourceName = FileHelper.GetFileName(path);
			this.SourceBaseName = FileHelper.GetFileNameWithoutExtension(path);
			this.Processed = false;
			// The new info holds no exception, so GetResultTitle and GetResultMessage describe the
			// new path until OpenFile replaces it.
			this.lastResult = new FileErrorInfo(this.SourcePath, null, this.Format);
		}

		public virtual void OpenFile([MarshalAs(UnmanagedType.U1)] bool preview, ErrorHandlingMode mode, ref FileErrorInfo result)
		{
			FileErrorInfo retryResult = null;
			// Any exception from the existence check is swallowed and loading is tried anyway.
			try
			{
				if (!File.Exists(this.SourcePath))
				{
					this.Inaccessible = true;
					this.Corrupted = false;
					this.Processed = true;
					// A missing file returns here without calling LoadImage or HandleError, and
					// the not-found info becomes the result.
					lastResult = (result = FileErrorInfo.CreateFileNotFound(this.SourcePath, this.Format));
					return;
				}
			}
			catch (Exception)
			{
			}
			Exception exception = null;
			try
			{
				this.LoadImage(preview);
			}
			catch (Exception captured)
			{
				exception = captured;
			}
			FileErrorInfo errorInfo = new FileErrorInfo(this.SourcePath, exception, this.Format);
			result = errorInfo;
			// HandleError works on the object already stored in result, so whatever category it
			// leaves is what the branches below read.
			errorInfo.HandleError(mode, eIOMessageCategory.OpeningFile);
			FileErrorInfo current = result;
			FileErrorCategory chosenOption = current.Category;
			// The default category clears both flags, Value9 marks the file corrupted, Value7
			// retries with NewPath, and every other category marks it inaccessible.
			if (chosenOption == default(FileErrorCategory))
			{
				this.Inaccessible = false;
				this.Corrupted = false;
			}
			else if (chosenOption == FileErrorCategory.Value9)
			{
				this.Inaccessible = false;
				this.Corrupted = true;
			}
			else if (chosenOption == FileErrorCategory.Value7)
			{
				// SetPath throws if NewPath is rejected by the format; otherwise the recursive
				// call sets the flags, Processed and lastResult for the new path.
				this.SetPath(current.NewPath);
				this.OpenFile(preview, mode, ref retryResult);
				// The retry's info replaces result only when its category is not the default;
				// otherwise result keeps the info that chose the retry, and that info becomes
				// lastResult below.
				if (retryResult.Category != default(FileErrorCategory))
				{
					result = retryResult;
				}
			}
			else
			{
				this.Inaccessible = true;
				this.Corrupted = false;
			}
			this.Processed = true;
			lastResult = result;
		}

		public string GetResultTitle()
		{
			// lastResult is set by SetPath in the constructor, so it is not null once construction
			// has succeeded.
			return lastResult.Title;
		}

		public string GetResultMessage()
		{
			return lastResult.Details;
		}

		public string GetSourcePath()
		{
			return this.SourcePath;
		}

		public string GetSourceName()
		{
			return this.SourceName;
		}

		public string GetSourceBaseName()
		{
			return this.SourceBaseName;
		}

		public string GetSourceDirectory()
		{
			return this.SourceDirectory;
		}

		public bool IsProcessed()
		{
			return this.Processed;
		}

		public bool IsInaccessible()
		{
			return this.Inaccessible;
		}

		public bool IsCorrupted()
		{
			return this.Corrupted;
		}

		public bool IsLocked()
		{
			return this.Locked;
		}

		public bool IsAnimated()
		{
			return this.Animated;
		}

		public Bitmap GetThumbnail()
		{
			// The checks run in order: processed, then inaccessible, then corrupted. Passing all
			// three can still return null if LoadImage left Thumbnail unset.
			if (!this.Processed)
			{
				throw new InvalidOperationError(
					Translations.InternalError,
					"Cannot return fThumbnail, file is not yet processed.",
					0xc4,
					"XXXOLOIAVHCuFyOVIuxcwheQfOIXpfgxjIinSeiUhmdMZRfUtEjSEsRZeotNLbisdbhROOqOLOXXX",
					"Wed Jul 24 15:14:38 2019",
					"XXXOLOQbBnelSJjgKgGsaeUcLUbkmoZJcqamtvjUDHEjMndYwiqfgyxIQwdnQYlJymSWxwzQrepUUwMkHnXZSTOuOLOXXX");
			}
			if (this.Inaccessible)
			{
				throw new InvalidOperationError(Translations.InternalError, "Cannot return fThumbnail, file is not accessible.", 201, "XXXOLOIAVHCuFyOVIuxcwheQfOIXpfgxjIinSeiUhmdMZRfUtEjSEsRZeotNLbisdbhROOqOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOQbBnelSJjgKgGsaeUcLUbkmoZJcqamtvjUDHEjMndYwiqfgyxIQwdnQYlJymSWxwzQrepUUwMkHnXZSTOuOLOXXX");
			}
			if (this.Corrupted)
			{
				throw new InvalidOperationError(Translations.InternalError, "Cannot return fThumbnail, file is corrupted.", 206, "XXXOLOIAVHCuFyOVIuxcwheQfOIXpfgxjIinSeiUhmdMZRfUtEjSEsRZeotNLbisdbhROOqOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOQbBnelSJjgKgGsaeUcLUbkmoZJcqamtvjUDHEjMndYwiqfgyxIQwdnQYlJymSWxwzQrepUUwMkHnXZSTOuOLOXXX");
			}
			return this.Thumbnail;
		}

		public abstract string GetDisplayName();

		public abstract string GetFormatName();

		public abstract string GetSourceKind();

		protected abstract void LoadImage([MarshalAs(UnmanagedType.U1)] bool preview);

		/// <summary>
		/// GC.SuppressFinalize runs after the resources have been released through the virtual
		/// overload.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}


		private FileErrorInfo lastResult;

		protected string SourcePath;

		protected string SourceName;

		protected string SourceBaseName;

		protected string SourceDirectory;

		protected bool Processed;

		protected bool Inaccessible;

		protected bool Corrupted;

		protected bool Locked;

		protected bool Animated;

		public static int DefaultSize = 200;

		protected Bitmap Thumbnail;

		protected FileFormat Format;
	}
}

using System;

namespace App.Color
{
	/// <summary>
	/// A native 8- or 16-bit bitmap seen as its cBitmapLDR base: what the renderer hands to the
	/// TIFF and JPEG writers (ImageExporterBase.RenderCallback). It keeps the typed bitmap it views
	/// alive, and disposes it with itself only when it was made owning.
	/// </summary>
	internal class ImageBuffer : IDisposable
	{
		private unsafe void* nativeInstance;

		private IDisposable source;

		private bool ownsSource;

		public unsafe ImageBuffer(void* instance, IDisposable source, bool owned)
		{
			nativeInstance = instance;
			this.source = source;
			ownsSource = owned;
		}

		public unsafe void* GetPointer()
		{
			return nativeInstance;
		}

		public unsafe void Dispose()
		{
			nativeInstance = null;
			if (ownsSource && source != null)
			{
				source.Dispose();
			}
			source = null;
		}
	}
}

namespace App.Color
{
	internal abstract class ImageExporterBase
	{
		/// <summary>
		/// Renderers receive the context by reference so they can update it for the caller.
		/// </summary>
		public delegate void RenderCallback(int index, CompressionMode mode, ref RenderContext context);
	}
}

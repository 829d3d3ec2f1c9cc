/*
 * Draws the current renderer's histogram bitmap in a double-buffered panel and repaints whenever
 * that renderer reports render progress on level 1. SetRenderer moves the progress handler from
 * the old renderer to the new one, so only the current renderer can trigger repaints.
 */
using System.Drawing;
using System.Windows.Forms;
using App.Ui;
using App.Color;

namespace App.Presets
{
	/// <summary>
	/// Double-buffered panel that draws the renderer's histogram only when state 1 equals Value0.
	/// </summary>
	internal class HistogramView : Panel
	{
		/// <summary>
		/// Null until SetRenderer is called. While it is null, painting draws nothing.
		/// </summary>
		private ImagePyramid renderer;

		public HistogramView()
		{
			bool constructed = false;
			try
			{
				SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, value: true);
				SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, value: true);
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		public void SetRenderer(ImagePyramid newRenderer)
		{
			if (renderer != null)
			{
				renderer.RemoveRenderProgressHandler(1, OnRendererChanged);
			}
			renderer = newRenderer;
			if (newRenderer != null)
			{
				renderer.AddRenderProgressHandler(1, OnRendererChanged);
			}
			Invalidate();
		}

		/// <summary>
		/// Refresh repaints at once, unlike the Invalidate in SetRenderer.
		/// </summary>
		private void OnRendererChanged()
		{
			ImagePyramid current = renderer;
			if (current != null && current.GetState(1) == LevelState.Value0)
			{
				Refresh();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (renderer == null || renderer.GetState(1) != LevelState.Value0)
			{
				return;
			}
			Bitmap8 source = renderer.GetHistogram();
			if (source != null)
			{
				// The histogram is stretched to the whole panel, so a different aspect ratio
				// distorts the image.
				Bitmap bitmap = BitmapConverter.ToBitmap(source);
				Rectangle sourceRectangle = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
				Rectangle targetRectangle = new Rectangle(0, 0, Width, Height);
				e.Graphics.DrawImage(bitmap, targetRectangle, sourceRectangle, GraphicsUnit.Pixel);
				// A new bitmap is made on every paint, so each one is disposed right after
				// drawing.
				bitmap.Dispose();
			}
		}
	}
}

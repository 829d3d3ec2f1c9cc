using System;
using System.Drawing;
using App.Ui;
using App.Color;
using OloLocalize;

namespace App.Presets
{
	/// <summary>
	/// What a level of the HDR renderer (ToneMappingPass) and of the ReLight renderer
	/// (StageInstance) share. Level 0 reads the project's source on a worker thread, at full size and
	/// in the project's orientation, and renders the export images; level 1 renders a copy resampled
	/// to the size its provider asks for (the screen preview) and the histogram. The two differ in
	/// what they read and how they render it.
	/// </summary>
	internal abstract class RenderLevel : PyramidLevel, IDisposable
	{
		protected int sourceVersion;

		protected Bitmap8 image8;

		protected Bitmap16 image16;

		private Size image16Size;

		private Bitmap8 histogram;

		private int renderedBits;

		private int bitsPerChannel;

		private string label;

		private DelayedWorker loader;

		protected RenderLevel(int levelIndex) : base(levelIndex)
		{
			bitsPerChannel = 8;
			label = Translations._("Loading...");
		}

		/// <summary>The level's (first) source image, null until it is read.</summary>
		protected abstract HdrImage Source { get; }

		/// <summary>The renderer's level 0.</summary>
		protected abstract RenderLevel Top { get; }

		/// <summary>Runs on the worker: reads the source and hands it to Loaded.</summary>
		protected abstract void LoadSource(DelayedWorker worker, object workState);

		/// <summary>Makes the source a copy of the top level's, resampled to the size.</summary>
		protected abstract void Resample(RenderLevel top, Size size);

		/// <summary>Renders the source into image16 (deep) or image8 with the renderer's settings.</summary>
		protected abstract void Draw(bool deep);

		/// <summary>Turns the source in place: 0 and 1 rotate it right and left, 2 and 3 mirror it horizontally and vertically.</summary>
		protected abstract void Turn(int operation);

		/// <summary>Frees the source.</summary>
		protected abstract void DropSource();

		/// <summary>Level 0 starts reading the source the first time; a loaded level renders again.</summary>
		public override void Invalidate()
		{
			lock (this)
			{
				if (levelIndex == 0 && Source == null)
				{
					if (loader == null)
					{
						loader = new DelayedWorker();
						loader.WorkHandler = LoadSource;
						loader.ProgressHandler = SetLoadProgress;
						loader.Start(null, 0);
					}
					return;
				}
				if (state == LevelState.Value0)
				{
					state = LevelState.Value1;
				}
			}
		}

		protected void ReportProgress(float value)
		{
			loader.ReportProgress(value);
		}

		/// <summary>
		/// Ends the worker's reading: when keep takes what was read, the level is processed (state
		/// Value1), else it shows the error in the failure state.
		/// </summary>
		protected void Loaded(Func<bool> keep, string error, LevelState failure)
		{
			lock (this)
			{
				if (keep())
				{
					label = "";
					state = LevelState.Value1;
				}
				else
				{
					label = error ?? Translations._("The image could not be read.");
					state = failure;
				}
			}
			ReportProgress(1f);
			RaiseChanged(this, EventArgs.Empty);
		}

		public override Bitmap8 GetImage8()
		{
			return image8;
		}

		public override Bitmap16 GetImage16()
		{
			return image16;
		}

		public override void EnsureLoaded()
		{
			Load();
		}

		/// <summary>
		/// Renders the level when it is not up to date. Running out of memory leaves it in state
		/// Value4.
		/// </summary>
		public override void Load()
		{
			bool rendered = false;
			lock (this)
			{
				if (levelIndex == 0 && Source == null && loader == null)
				{
					Invalidate();
				}
				try
				{
					rendered = levelIndex == 0 ? RenderTop() : RenderPreview();
				}
				catch (OutOfMemoryError)
				{
					Unload();
					state = LevelState.Value4;
					rendered = true;
				}
			}
			if (rendered)
			{
				SetRenderProgress(1f);
			}
		}

		private bool RenderTop()
		{
			if (Source == null || (state == LevelState.Value0 && renderedBits == bitsPerChannel))
			{
				return false;
			}
			Render(bitsPerChannel);
			return true;
		}

		private bool RenderPreview()
		{
			if (sizeProvider == null)
			{
				state = LevelState.Value2;
				return false;
			}
			RenderLevel top = Top;
			Size size = sizeProvider();
			if (top.Source == null || size.Width <= 0 || size.Height <= 0)
			{
				if (top.state == LevelState.Value4)
				{
					state = LevelState.Value4;
				}
				return false;
			}
			if (Source == null || sourceVersion != top.sourceVersion || Source.GetWidth() != size.Width || Source.GetHeight() != size.Height)
			{
				Resample(top, size);
				sourceVersion = top.sourceVersion;
				state = LevelState.Value1;
			}
			else if (state == LevelState.Value0)
			{
				return false;
			}
			Render(8);
			return true;
		}

		/// <summary>Renders into the bitmap of the given depth, made or kept at the source's size.</summary>
		private void Render(int bits)
		{
			int width = Source.GetWidth();
			int height = Source.GetHeight();
			if (bits == 16)
			{
				if (image16 == null || image16Size != new Size(width, height))
				{
					ReleaseImage16();
					image16 = new Bitmap16(width, height, 0);
					image16Size = new Size(width, height);
				}
				Draw(true);
			}
			else
			{
				if (image8 == null || image8.GetWidth() != width || image8.GetHeight() != height)
				{
					ReleaseImage8();
					image8 = new Bitmap8(width, height, DisplayProfile());
				}
				Draw(false);
				ReleaseHistogram();
			}
			renderedBits = bits;
			state = LevelState.Value0;
		}

		/// <summary>The curves sampled at 256 points each, one after the other.</summary>
		protected static float[] CurveTables(params ControlPointSettings[] curves)
		{
			float[] tables = new float[curves.Length * 256];
			for (int c = 0; c < curves.Length; c++)
			{
				for (int i = 0; i < 256; i++)
				{
					tables[c * 256 + i] = curves[c].EvaluateCurve(i / 255f);
				}
			}
			return tables;
		}

		private static DisplayColorProfile DisplayProfile()
		{
			return MainApplication.GetInstance().GetDisplayColorProfile();
		}

		public override void Unload()
		{
			lock (this)
			{
				ReleaseImage8();
				ReleaseImage16();
				ReleaseHistogram();
				if (state == LevelState.Value0 || state == LevelState.Value4)
				{
					state = LevelState.Value1;
				}
			}
		}

		private void ReleaseImage8()
		{
			if (image8 != null)
			{
				image8.Dispose();
				image8 = null;
			}
		}

		private void ReleaseImage16()
		{
			if (image16 != null)
			{
				image16.Dispose();
				image16 = null;
			}
		}

		private void ReleaseHistogram()
		{
			if (histogram != null)
			{
				histogram.Dispose();
				histogram = null;
			}
		}

		/// <summary>Rotates the source 90 degrees clockwise.</summary>
		public override void RotateClockwise()
		{
			Orient(0);
		}

		/// <summary>Rotates the source 90 degrees counter-clockwise.</summary>
		public override void RotateCounterClockwise()
		{
			Orient(1);
		}

		/// <summary>Mirrors the source horizontally.</summary>
		public override void FlipHorizontal()
		{
			Orient(2);
		}

		/// <summary>Mirrors the source vertically.</summary>
		public override void FlipVertical()
		{
			Orient(3);
		}

		/// <summary>
		/// Turns the level's source in place. Rotations make the source new for the upper levels;
		/// the renderer mirrors both levels itself.
		/// </summary>
		private void Orient(int operation)
		{
			lock (this)
			{
				if (Source == null)
				{
					return;
				}
				Turn(operation);
				if (levelIndex == 0 && operation < 2)
				{
					sourceVersion++;
				}
				Unload();
			}
		}

		/// <summary>The histogram of the rendered image, made on demand.</summary>
		public override Bitmap8 GetHistogram()
		{
			lock (this)
			{
				if (histogram == null && image8 != null && state == LevelState.Value0)
				{
					histogram = new Bitmap8(256, 100, DisplayProfile());
					ToneMapper.Histogram(image8, histogram);
				}
				return histogram;
			}
		}

		/// <summary>The displayed red, green and blue (0 to 255) at the pixel.</summary>
		public override unsafe bool TryReadPixels(int x, int y, float* red, float* green, float* blue)
		{
			lock (this)
			{
				if (state != LevelState.Value0 || image8 == null || x < 0 || y < 0 || x >= image8.GetWidth() || y >= image8.GetHeight())
				{
					return false;
				}
				byte* pixel = image8.GetPixels() + y * image8.GetStride() + x * 3;
				*blue = pixel[0];
				*green = pixel[1];
				*red = pixel[2];
				return true;
			}
		}

		public override Size GetSize()
		{
			lock (this)
			{
				return Source != null ? new Size(Source.GetWidth(), Source.GetHeight()) : Size.Empty;
			}
		}

		public override void SetLock(bool locked, RenderColorSpace colorSpace, int bitsPerChannel)
		{
			lock (this)
			{
				this.bitsPerChannel = bitsPerChannel;
				if (state == LevelState.Value0 && renderedBits != bitsPerChannel)
				{
					state = LevelState.Value1;
				}
			}
		}

		public override void Release()
		{
			Unload();
		}

		public override string GetLabel()
		{
			return label;
		}

		public void Dispose()
		{
			if (loader != null)
			{
				loader.Stop();
			}
			lock (this)
			{
				Unload();
				DropSource();
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.Drawing;
using App.Ui;
using App.Color;
using OloLocalize;

namespace App.Presets
{
	/// <summary>
	/// One level of the HDR renderer. Level 0 loads the project's source (one HDR file, or a
	/// bracketed LDR/RAW set merged with each image's exposure offset) on a worker thread, keeps it
	/// at full size in the project's orientation and renders the export images; level 1 renders a
	/// copy resampled to the size its provider asks for (the screen preview) and the histogram.
	/// </summary>
	internal class ToneMappingPass : PyramidLevel, IDisposable
	{
		private HdrProject project;

		private ExportSettings image;

		private int sourceVersion;

		private float logAverage;

		private PreviewBitmapSource image8;

		private RenderedImage16 image16;

		private Size image16Size;

		private PreviewBitmapSource histogram;

		private int renderedBits;

		private int bitsPerChannel;

		private string label;

		private DelayedWorker loader;

		public ToneMappingPass(HdrProject project, int levelIndex) : base(levelIndex)
		{
			this.project = project;
			bitsPerChannel = 8;
			label = Translations._("Loading...");
		}

		private ToneMappingPass Top
		{
			get { return (ToneMappingPass)project.Engine.GetLevel(0); }
		}

		/// <summary>Level 0 starts loading the source the first time; a loaded level renders again.</summary>
		public override void Invalidate()
		{
			lock (this)
			{
				if (levelIndex == 0 && image == null)
				{
					if (loader == null)
					{
						loader = new DelayedWorker();
						loader.WorkHandler = LoadSource;
						loader.ProgressHandler = SetScale;
						// Without a main form there is no UI thread to hand the work back to.
						if (ApplicationBase.GetMainForm() != null)
						{
							loader.Start(null, 0);
						}
						else
						{
							loader.RunNow(null);
						}
					}
					return;
				}
				if (state == QualityLevel.Value0)
				{
					state = QualityLevel.Value1;
				}
			}
		}

		private void ReportProgress(float value)
		{
			if (ApplicationBase.GetMainForm() != null)
			{
				loader.ReportProgress(value);
			}
			else
			{
				SetScale(value);
			}
		}

		/// <summary>
		/// Reads the stack into one HDR image in the project's orientation, then reports the level
		/// processed (state Value1; Value3 with the error as label, Value4 when out of memory).
		/// </summary>
		private void LoadSource(DelayedWorker worker, object workState)
		{
			ExportSettings loaded = null;
			string error = null;
			bool outOfMemory = false;
			try
			{
				loaded = ReadStack(ref error);
				if (loaded != null)
				{
					loaded.ApplyOrientation((int)project.GetPresetMode());
					logAverage = ToneMapper.LogAverage(loaded);
				}
			}
			catch (Exception ex)
			{
				error = (ex is AppException) ? ((AppException)ex).GetMessage() : ex.Message;
				outOfMemory = ex is ExportCancelledError;
				if (loaded != null)
				{
					loaded.Dispose();
					loaded = null;
				}
			}
			lock (this)
			{
				if (loaded != null)
				{
					image = loaded;
					sourceVersion++;
					label = "";
					state = QualityLevel.Value1;
				}
				else
				{
					label = error ?? Translations._("The image could not be read.");
					state = outOfMemory ? QualityLevel.Value4 : QualityLevel.Value3;
				}
			}
			ReportProgress(1f);
			RaiseChanged(this, EventArgs.Empty);
		}

		private ExportSettings ReadStack(ref string error)
		{
			HdrImageStack stack = project.HdrParams.Stack;
			int count = stack.GetChildCount();
			List<ExportSettings> images = new List<ExportSettings>();
			float[] offsets = new float[count];
			try
			{
				for (int i = 0; i < count; i++)
				{
					StackImageItem item = stack.GetItem(i);
					FileErrorInfo info = null;
					ExportSettings read = null;
					using (ImageFile file = MainApplication.GetInstance().LoadResource(item.ImageProperty.GetPathValue()))
					{
						if (file is FileSource && count == 1)
						{
							read = ((FileSource)file).LoadImage(WhiteBalance.Value1, ref info);
							if (read != null)
							{
								return read;
							}
						}
						else if (file is BatchSource)
						{
							read = ((BatchSource)file).ReadFloatImage(ref info);
						}
					}
					if (read == null)
					{
						error = (info != null && info.Category != ExposureMode.Value0) ? info.Title + " " + info.Details : string.Format(Translations._("Error reading file: '{0}'."), item.ImageProperty.GetPathValue());
						return null;
					}
					images.Add(read);
					offsets[i] = item.EvProperty.GetFloatValue();
					ReportProgress((i + 1f) / (count + 1f));
				}
				return ToneMapper.Merge(images.ToArray(), offsets, BatchSource.FloatImageIsEncoded);
			}
			finally
			{
				foreach (ExportSettings read in images)
				{
					read.Dispose();
				}
			}
		}

		public override PreviewBitmapSource GetImage8()
		{
			return image8;
		}

		public override RenderedImage16 GetImage16()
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
				if (levelIndex == 0 && image == null && loader == null)
				{
					Invalidate();
				}
				try
				{
					rendered = levelIndex == 0 ? RenderTop() : RenderPreview();
				}
				catch (ExportCancelledError)
				{
					Unload();
					state = QualityLevel.Value4;
					rendered = true;
				}
			}
			if (rendered)
			{
				SetOffset(1f);
			}
		}

		private bool RenderTop()
		{
			if (image == null || (state == QualityLevel.Value0 && renderedBits == bitsPerChannel))
			{
				return false;
			}
			Render(image, bitsPerChannel, logAverage);
			return true;
		}

		private bool RenderPreview()
		{
			if (sizeProvider == null)
			{
				state = QualityLevel.Value2;
				return false;
			}
			ToneMappingPass top = Top;
			Size size = sizeProvider();
			if (top.image == null || size.Width <= 0 || size.Height <= 0)
			{
				if (top.state == QualityLevel.Value4)
				{
					state = QualityLevel.Value4;
				}
				return false;
			}
			if (image == null || sourceVersion != top.sourceVersion || image.GetWidth() != size.Width || image.GetHeight() != size.Height)
			{
				if (image != null)
				{
					image.Dispose();
					image = null;
				}
				image = top.image.Resize(size.Width, size.Height, true);
				sourceVersion = top.sourceVersion;
				state = QualityLevel.Value1;
			}
			else if (state == QualityLevel.Value0)
			{
				return false;
			}
			Render(image, 8, top.logAverage);
			return true;
		}

		/// <summary>Tone-maps the image into the bitmap of the given depth with the renderer's settings.</summary>
		private unsafe void Render(ExportSettings source, int bits, float key)
		{
			HdrRenderer r = project.Engine;
			int width = source.GetWidth();
			int height = source.GetHeight();
			float[] gains = new float[3];
			r.WhiteBalance.GetRgbGains(gains);
			float exposure = r.BaseExposure.GetFloatValue() + r.HdrExposure.GetFloatValue() + r.HdrFineExposure.GetFloatValue();
			float gain = (float)Math.Pow(2.0, exposure);
			if (r.AutoExposure.GetBoolValue() && key > 0f)
			{
				gain *= 0.18f / key;
			}
			DrabeVex.eToneMappingOperator op = r.toneMappingOperator.ToneMappingOperator;
			bool global = op == DrabeVex.eToneMappingOperator.kToneMappingOperator_Global;
			float strength = global ? r.GlobalOperatorStrength.GetFloatValue() : r.BasicStrength.GetFloatValue();
			float compression = op == DrabeVex.eToneMappingOperator.kToneMappingOperator_None ? 0f : Math.Max(0f, Math.Min(1f, 0.5f + strength / 200f));
			// The local operators adapt to the luminance around each pixel: Auto over a wide area,
			// Local over a middle one, Advanced over a small one (more local detail).
			float radius = op == DrabeVex.eToneMappingOperator.kToneMappingOperator_LocalSimple ? 0.1f : op == DrabeVex.eToneMappingOperator.kToneMappingOperator_LocalAdvanced ? 0.05f : op == DrabeVex.eToneMappingOperator.kToneMappingOperator_LocalExpert ? 0.02f : 0f;
			float[] settings = {
				gains[0], gains[1], gains[2], gain, compression,
				(r.ContrastLevel.GetFloatValue() + r.HdrContrast.GetFloatValue()) / 100f,
				r.BrightnessLevel.GetFloatValue() / 100f,
				r.SaturationLevel.GetFloatValue() / 100f,
				r.DuoToneEnabled.GetBoolValue() ? r.DuoToneMix.GetFloatValue() / 100f : 0f,
				0f, 0f, 0f, 0f, 0f, 0f, radius
			};
			fixed (float* tone = &settings[9])
			{
				r.DuoToneFirstColor.WriteRgb(tone, tone + 1, tone + 2);
				r.DuoToneSecondColor.WriteRgb(tone + 3, tone + 4, tone + 5);
			}
			ControlPointSettings[] curves = { r.BrightnessCurve, r.SaturationCurve, r.HueToHueCurve, r.HueToSaturationCurve, r.HueToIntensityCurve };
			float[] tables = new float[curves.Length * 256];
			for (int c = 0; c < curves.Length; c++)
			{
				for (int i = 0; i < 256; i++)
				{
					tables[c * 256 + i] = curves[c].EvaluateCurve(i / 255f);
				}
			}
			if (bits == 16)
			{
				if (image16 == null || image16Size != new Size(width, height))
				{
					ReleaseImage16();
					image16 = new RenderedImage16(width, height, 0);
					image16Size = new Size(width, height);
				}
				ToneMapper.Render(source, image16.GetPointer(), settings, tables);
			}
			else
			{
				if (image8 == null || image8.method_2() != width || image8.method_3() != height)
				{
					ReleaseImage8();
					image8 = new PreviewBitmapSource(width, height, MainApplication.GetInstance().GetDisplayColorProfile());
				}
				ToneMapper.Render(source, image8.GetPointer(), settings, tables);
				ReleaseHistogram();
			}
			renderedBits = bits;
			state = QualityLevel.Value0;
		}


		public override void Unload()
		{
			lock (this)
			{
				ReleaseImage8();
				ReleaseImage16();
				ReleaseHistogram();
				if (state == QualityLevel.Value0 || state == QualityLevel.Value4)
				{
					state = QualityLevel.Value1;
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
		public override void Process()
		{
			Orient(0);
		}

		/// <summary>Rotates the source 90 degrees counter-clockwise.</summary>
		public override void Refresh()
		{
			Orient(1);
		}

		/// <summary>Mirrors the source horizontally.</summary>
		public override void Flush()
		{
			Orient(2);
		}

		/// <summary>Mirrors the source vertically.</summary>
		public override void Reset()
		{
			Orient(3);
		}

		/// <summary>
		/// Turns the level's image in place. Rotations make the source new for the upper levels;
		/// the renderer mirrors both levels itself.
		/// </summary>
		private void Orient(int operation)
		{
			lock (this)
			{
				if (image == null)
				{
					return;
				}
				switch (operation)
				{
				case 0:
					image.RotateRight();
					break;
				case 1:
					image.RotateLeft();
					break;
				case 2:
					image.FlipX();
					break;
				default:
					image.FlipY();
					break;
				}
				if (levelIndex == 0 && operation < 2)
				{
					sourceVersion++;
				}
				Unload();
			}
		}

		/// <summary>The histogram of the rendered image, made on demand.</summary>
		public override PreviewBitmapSource GetPreviewImage()
		{
			lock (this)
			{
				if (histogram == null && image8 != null && state == QualityLevel.Value0)
				{
					histogram = new PreviewBitmapSource(256, 100, MainApplication.GetInstance().GetDisplayColorProfile());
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
				if (state != QualityLevel.Value0 || image8 == null || x < 0 || y < 0 || x >= image8.method_2() || y >= image8.method_3())
				{
					return false;
				}
				byte* pixel = (byte*)image8.method_5() + y * image8.method_4() + x * 3;
				*blue = pixel[0];
				*green = pixel[1];
				*red = pixel[2];
				return true;
			}
		}

		/// <summary>The CIE xy chromaticity of the scene at the pixel.</summary>
		public override bool TryReadStats(int x, int y, ref float first, ref float second)
		{
			lock (this)
			{
				return image != null && ToneMapper.Chromaticity(image, x, y, ref first, ref second);
			}
		}

		public override Size GetSize()
		{
			lock (this)
			{
				if (levelIndex > 0 && image8 != null)
				{
					return new Size(image8.method_2(), image8.method_3());
				}
				return image != null ? new Size(image.GetWidth(), image.GetHeight()) : Size.Empty;
			}
		}

		public override void SetLock(bool locked, CompressionMode mode, int bitsPerChannel)
		{
			lock (this)
			{
				this.bitsPerChannel = bitsPerChannel;
				if (state == QualityLevel.Value0 && renderedBits != bitsPerChannel)
				{
					state = QualityLevel.Value1;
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

		/// <summary>The level's HDR image (at level 0 the full-size source, for the HDR exports).</summary>
		public ExportSettings GetOutput()
		{
			return image;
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
				if (image != null)
				{
					image.Dispose();
					image = null;
				}
			}
		}
	}
}

using System;
using System.Drawing;
using App.Ui;
using App.Color;
using OloLocalize;

namespace App.Presets
{
	/// <summary>
	/// One level of the ReLight renderer (ColorGradingStage). Each image of the project's stack is
	/// one light group (at most six). Level 0 reads them on a worker thread, at full size and in the
	/// project's orientation, and renders the export images; level 1 renders copies resampled to
	/// the size its provider asks for (the screen preview) and the histogram. Rendering goes through
	/// the ReLight engine (NativeBufferHandle) with the stage's light and grading settings.
	/// </summary>
	internal class StageInstance : PyramidLevel, IDisposable
	{
		private HdrProject2 project;

		private ExportSettings[] lights;

		private int sourceVersion;

		private NativeBufferHandle engine;

		private PreviewBitmapSource image8;

		private RenderedImage16 image16;

		private Size image16Size;

		private PreviewBitmapSource histogram;

		private int renderedBits;

		private int bitsPerChannel;

		private string label;

		private DelayedWorker loader;

		public StageInstance(HdrProject2 project, int levelIndex) : base(levelIndex)
		{
			this.project = project;
			bitsPerChannel = 8;
			label = Translations._("Loading...");
		}

		private StageInstance Top
		{
			get { return (StageInstance)project.Renderer.GetLevel(0); }
		}

		/// <summary>Level 0 starts reading the lights the first time; a loaded level renders again.</summary>
		public override void Invalidate()
		{
			lock (this)
			{
				if (levelIndex == 0 && lights == null)
				{
					if (loader == null)
					{
						loader = new DelayedWorker();
						loader.WorkHandler = LoadLights;
						loader.ProgressHandler = SetScale;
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
		/// Reads the light images, each scaled by its exposure offset and turned to the project's
		/// orientation, then reports the level processed (state Value1, or Value3 with the error as
		/// label).
		/// </summary>
		private void LoadLights(DelayedWorker worker, object workState)
		{
			HdrImageStack stack = project.Params.Stack;
			ExportSettings[] read = new ExportSettings[Math.Min(stack.GetChildCount(), ColorGradingStage.StageCount)];
			string error = null;
			try
			{
				for (int i = 0; i < read.Length && error == null; i++)
				{
					read[i] = ReadLight(stack.GetItem(i), ref error);
					ReportProgress((i + 1f) / (read.Length + 1f));
				}
			}
			catch (Exception ex)
			{
				error = (ex is AppException) ? ((AppException)ex).GetMessage() : ex.Message;
			}
			lock (this)
			{
				if (error == null && read.Length > 0)
				{
					SetLights(read);
					label = "";
					state = QualityLevel.Value1;
				}
				else
				{
					foreach (ExportSettings image in read)
					{
						image?.Dispose();
					}
					label = error ?? Translations._("The image could not be read.");
					state = QualityLevel.Value3;
				}
			}
			ReportProgress(1f);
			RaiseChanged(this, EventArgs.Empty);
		}

		private ExportSettings ReadLight(StackImageItem item, ref string error)
		{
			FileErrorInfo info = null;
			ExportSettings image = null;
			string path = item.ImageProperty.GetPathValue();
			using (ImageFile file = MainApplication.GetInstance().LoadResource(path))
			{
				if (file is FileSource)
				{
					image = ((FileSource)file).LoadImage(WhiteBalance.Value1, ref info);
				}
				else if (file is BatchSource)
				{
					image = ((BatchSource)file).ReadFloatImage(ref info);
				}
			}
			if (image == null)
			{
				error = (info != null && info.Category != ExposureMode.Value0) ? info.Title + " " + info.Details : string.Format(Translations._("Error reading file: '{0}'."), path);
				return null;
			}
			float offset = item.EvProperty.GetFloatValue();
			if (offset != 0f)
			{
				// A merge of the one image scales it by its exposure offset.
				using (ExportSettings unscaled = image)
				{
					image = ToneMapper.Merge(new ExportSettings[] { unscaled }, new float[] { offset }, BatchSource.FloatImageIsEncoded);
				}
			}
			image.ApplyOrientation((int)project.GetOrientation());
			return image;
		}

		/// <summary>Makes the images the level's lights (the engine refers to them).</summary>
		private void SetLights(ExportSettings[] images)
		{
			if (engine == null)
			{
				engine = new NativeBufferHandle();
			}
			DropLights();
			lights = images;
			for (int i = 0; i < lights.Length; i++)
			{
				engine.SetLightImage(lights[i], i);
			}
			sourceVersion++;
		}

		private void DropLights()
		{
			if (lights != null)
			{
				engine.Clear();
				foreach (ExportSettings image in lights)
				{
					image.Dispose();
				}
				lights = null;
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
				if (levelIndex == 0 && lights == null && loader == null)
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
			if (lights == null || (state == QualityLevel.Value0 && renderedBits == bitsPerChannel))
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
				state = QualityLevel.Value2;
				return false;
			}
			StageInstance top = Top;
			Size size = sizeProvider();
			if (top.lights == null || size.Width <= 0 || size.Height <= 0)
			{
				return false;
			}
			if (lights == null || sourceVersion != top.sourceVersion || lights[0].GetWidth() != size.Width || lights[0].GetHeight() != size.Height)
			{
				ExportSettings[] resized = new ExportSettings[top.lights.Length];
				for (int i = 0; i < resized.Length; i++)
				{
					resized[i] = top.lights[i].Resize(size.Width, size.Height, true);
				}
				SetLights(resized);
				sourceVersion = top.sourceVersion;
				state = QualityLevel.Value1;
			}
			else if (state == QualityLevel.Value0)
			{
				return false;
			}
			Render(8);
			return true;
		}

		/// <summary>Mixes and grades the lights into the bitmap of the given depth with the stage's settings.</summary>
		private void Render(int bits)
		{
			ColorGradingStage stage = project.Renderer;
			int width = lights[0].GetWidth();
			int height = lights[0].GetHeight();
			float whiteX = 0f, whiteY = 0f;
			WhitePoint.GetWhitePoint(ref whiteX, ref whiteY);
			for (int i = 0; i < lights.Length; i++)
			{
				float x = 0f, y = 0f;
				XyYConverter.TemperatureTintToXy(stage.colorLevels[i].GetTemperature(), stage.colorLevels[i].GetTint(), ref x, ref y);
				engine.SetLight(i, stage.intensityLevels[i].GetFloatValue(), x, y, whiteX, whiteY);
			}
			engine.SetAmbientLight(stage.ambientLightIndex.GetIntValue());
			float[] gains = new float[3];
			stage.whiteBalance.GetRgbGains(gains);
			// Raw sources get the global compression unless the raw-linear curve is chosen.
			float[] settings = {
				gains[0], gains[1], gains[2], (float)Math.Pow(2.0, stage.exposure.GetFloatValue()), project.IsHdrActive() ? 0.5f : 0f,
				stage.contrast.GetFloatValue() / 100f, stage.brightness.GetFloatValue() / 100f, stage.saturation.GetFloatValue() / 100f
			};
			ControlPointSettings[] curves = { stage.brightnessCurve, stage.saturationCurve, stage.hueToHueCurve, stage.hueToSaturationCurve, stage.hueToIntensityCurve };
			float[] tables = new float[curves.Length * 256];
			for (int c = 0; c < curves.Length; c++)
			{
				for (int i = 0; i < 256; i++)
				{
					tables[c * 256 + i] = curves[c].EvaluateCurve(i / 255f);
				}
			}
			engine.SetGrading(settings, tables, stage.useRawLinearCurve.GetBoolValue());
			if (bits == 16)
			{
				if (image16 == null || image16Size != new Size(width, height))
				{
					ReleaseImage16();
					image16 = new RenderedImage16(width, height, 0);
					image16Size = new Size(width, height);
				}
				engine.Render(image16);
			}
			else
			{
				if (image8 == null || image8.method_2() != width || image8.method_3() != height)
				{
					ReleaseImage8();
					image8 = new PreviewBitmapSource(width, height, DisplayProfile());
				}
				engine.Render(image8);
				ReleaseHistogram();
			}
			renderedBits = bits;
			state = QualityLevel.Value0;
		}

		private static DisplayColorProfile DisplayProfile()
		{
			MainApplication app = MainApplication.GetInstance();
			return app != null ? app.GetDisplayColorProfile() : DisplayColorProfile.CreateStandard(0);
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

		/// <summary>Rotates the lights 90 degrees clockwise.</summary>
		public override void Process()
		{
			Orient(0);
		}

		/// <summary>Rotates the lights 90 degrees counter-clockwise.</summary>
		public override void Refresh()
		{
			Orient(1);
		}

		/// <summary>Mirrors the lights horizontally.</summary>
		public override void Flush()
		{
			Orient(2);
		}

		/// <summary>Mirrors the lights vertically.</summary>
		public override void Reset()
		{
			Orient(3);
		}

		/// <summary>
		/// Turns the level's lights in place. Rotations make the lights new for the upper levels;
		/// the stage mirrors both levels itself.
		/// </summary>
		private void Orient(int operation)
		{
			lock (this)
			{
				if (lights == null)
				{
					return;
				}
				engine.Orient(operation);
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
					histogram = new PreviewBitmapSource(256, 100, DisplayProfile());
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
				byte* pixel = image8.method_5() + y * image8.method_4() + x * 3;
				*blue = pixel[0];
				*green = pixel[1];
				*red = pixel[2];
				return true;
			}
		}

		/// <summary>The CIE xy chromaticity of the mixed lights at the pixel.</summary>
		public override bool TryReadStats(int x, int y, ref float first, ref float second)
		{
			lock (this)
			{
				return lights != null && engine.TryReadStats(x, y, ref first, ref second);
			}
		}

		public override Size GetSize()
		{
			lock (this)
			{
				return lights != null ? new Size(lights[0].GetWidth(), lights[0].GetHeight()) : Size.Empty;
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

		public void Dispose()
		{
			if (loader != null)
			{
				loader.Stop();
			}
			lock (this)
			{
				Unload();
				if (engine != null)
				{
					DropLights();
					engine.Dispose();
					engine = null;
				}
			}
		}
	}
}

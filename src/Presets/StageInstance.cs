using System;
using System.Drawing;
using App.Ui;
using App.Color;
using OloLocalize;

namespace App.Presets
{
	/// <summary>
	/// One level of the ReLight renderer (RelightRenderer). Each image of the project's stack is
	/// one light group (at most six). Level 0 reads them on a worker thread, at full size and in the
	/// project's orientation, and renders the export images; level 1 renders copies resampled to
	/// the size its provider asks for (the screen preview) and the histogram. Rendering goes through
	/// the ReLight engine (RelightEngine) with the stage's light and grading settings.
	/// </summary>
	internal class StageInstance : RenderLevel
	{
		private RelightProject project;

		private HdrImage[] lights;

		private RelightEngine engine;

		public StageInstance(RelightProject project, int levelIndex) : base(levelIndex)
		{
			this.project = project;
		}

		protected override HdrImage Source
		{
			get { return lights != null ? lights[0] : null; }
		}

		protected override RenderLevel Top
		{
			get { return (RenderLevel)project.Renderer.GetLevel(0); }
		}

		/// <summary>
		/// Reads the light images, each scaled by its exposure offset and turned to the project's
		/// orientation, then reports the level processed (state Value1, or Value3 with the error as
		/// label).
		/// </summary>
		protected override void LoadSource(DelayedWorker worker, object workState)
		{
			HdrImageStack stack = project.Params.Stack;
			HdrImage[] read = new HdrImage[Math.Min(stack.GetChildCount(), RelightRenderer.StageCount)];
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
			Loaded(() =>
			{
				if (error == null && read.Length > 0)
				{
					SetLights(read);
					return true;
				}
				foreach (HdrImage image in read)
				{
					image?.Dispose();
				}
				return false;
			}, error, LevelState.Value3);
		}

		private HdrImage ReadLight(StackImageItem item, ref string error)
		{
			FileErrorInfo info = null;
			HdrImage image = null;
			string path = item.ImageProperty.GetPathValue();
			using (ImageFile file = MainApplication.GetInstance().CreateImageFile(path))
			{
				if (file is HighDynamicImageFile)
				{
					image = ((HighDynamicImageFile)file).LoadImage(ErrorHandlingMode.Value1, ref info);
				}
				else if (file is LowDynamicImageFile)
				{
					image = ((LowDynamicImageFile)file).ReadFloatImage(ref info);
				}
			}
			if (image == null)
			{
				error = (info != null && info.Category != FileErrorCategory.Value0) ? info.Title + " " + info.Details : string.Format(Translations._("Error reading file: '{0}'."), path);
				return null;
			}
			float offset = item.EvProperty.GetFloatValue();
			if (offset != 0f)
			{
				// A merge of the one image scales it by its exposure offset.
				using (HdrImage unscaled = image)
				{
					image = ToneMapper.Merge(new HdrImage[] { unscaled }, new float[] { offset });
				}
			}
			image.ApplyOrientation((int)project.GetOrientation());
			return image;
		}

		/// <summary>Makes the images the level's lights (the engine refers to them).</summary>
		private void SetLights(HdrImage[] images)
		{
			if (engine == null)
			{
				engine = new RelightEngine();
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
				foreach (HdrImage image in lights)
				{
					image.Dispose();
				}
				lights = null;
			}
		}

		protected override void Resample(RenderLevel top, Size size)
		{
			HdrImage[] full = ((StageInstance)top).lights;
			HdrImage[] resized = new HdrImage[full.Length];
			for (int i = 0; i < resized.Length; i++)
			{
				resized[i] = full[i].Resize(size.Width, size.Height, true);
			}
			SetLights(resized);
		}

		/// <summary>Mixes and grades the lights into the bitmap with the stage's settings.</summary>
		protected override void Draw(bool deep)
		{
			RelightRenderer stage = project.Renderer;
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
				gains[0], gains[1], gains[2], (float)Math.Pow(2.0, stage.exposure.GetFloatValue()), project.IsRawSource() ? 0.5f : 0f,
				stage.contrast.GetFloatValue() / 100f, stage.brightness.GetFloatValue() / 100f, stage.saturation.GetFloatValue() / 100f
			};
			float[] tables = CurveTables(stage.brightnessCurve, stage.saturationCurve, stage.hueToHueCurve, stage.hueToSaturationCurve, stage.hueToIntensityCurve);
			engine.SetGrading(settings, tables, stage.useRawLinearCurve.GetBoolValue());
			if (deep)
			{
				engine.Render(image16);
			}
			else
			{
				engine.Render(image8);
			}
		}

		protected override void Turn(int operation)
		{
			engine.Orient(operation);
		}

		/// <summary>The CIE xy chromaticity of the mixed lights at the pixel.</summary>
		public override bool TryReadChromaticity(int x, int y, ref float chromaX, ref float chromaY)
		{
			lock (this)
			{
				return lights != null && engine.Chromaticity(x, y, ref chromaX, ref chromaY);
			}
		}

		protected override void DropSource()
		{
			if (engine != null)
			{
				DropLights();
				engine.Dispose();
				engine = null;
			}
		}
	}
}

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
	internal class ToneMappingPass : RenderLevel
	{
		private HdrProject project;

		private HdrImage image;

		private float logAverage;

		public ToneMappingPass(HdrProject project, int levelIndex) : base(levelIndex)
		{
			this.project = project;
		}

		protected override HdrImage Source
		{
			get { return image; }
		}

		protected override RenderLevel Top
		{
			get { return (RenderLevel)project.Engine.GetLevel(0); }
		}

		/// <summary>
		/// Reads the stack into one HDR image in the project's orientation, then reports the level
		/// processed (state Value1; Value3 with the error as label, Value4 when out of memory).
		/// </summary>
		protected override void LoadSource(DelayedWorker worker, object workState)
		{
			HdrImage loaded = null;
			string error = null;
			bool outOfMemory = false;
			try
			{
				loaded = ReadStack(ref error);
				if (loaded != null)
				{
					loaded.ApplyOrientation((int)project.GetOrientation());
					logAverage = ToneMapper.LogAverage(loaded);
				}
			}
			catch (Exception ex)
			{
				error = (ex is AppException) ? ((AppException)ex).GetMessage() : ex.Message;
				outOfMemory = ex is OutOfMemoryError;
				if (loaded != null)
				{
					loaded.Dispose();
					loaded = null;
				}
			}
			Loaded(() =>
			{
				if (loaded != null)
				{
					image = loaded;
					sourceVersion++;
				}
				return loaded != null;
			}, error, outOfMemory ? LevelState.Value4 : LevelState.Value3);
		}

		private HdrImage ReadStack(ref string error)
		{
			HdrImageStack stack = project.HdrParams.Stack;
			int count = stack.GetChildCount();
			List<HdrImage> images = new List<HdrImage>();
			float[] offsets = new float[count];
			try
			{
				for (int i = 0; i < count; i++)
				{
					StackImageItem item = stack.GetItem(i);
					FileErrorInfo info = null;
					HdrImage read = null;
					using (ImageFile file = MainApplication.GetInstance().CreateImageFile(item.ImageProperty.GetPathValue()))
					{
						if (file is HighDynamicImageFile && count == 1)
						{
							read = ((HighDynamicImageFile)file).LoadImage(ErrorHandlingMode.Value1, ref info);
							if (read != null)
							{
								return read;
							}
						}
						else if (file is LowDynamicImageFile)
						{
							read = ((LowDynamicImageFile)file).ReadFloatImage(ref info);
						}
					}
					if (read == null)
					{
						error = (info != null && info.Category != FileErrorCategory.Value0) ? info.Title + " " + info.Details : string.Format(Translations._("Error reading file: '{0}'."), item.ImageProperty.GetPathValue());
						return null;
					}
					images.Add(read);
					offsets[i] = item.EvProperty.GetFloatValue();
					ReportProgress((i + 1f) / (count + 1f));
				}
				return ToneMapper.Merge(images.ToArray(), offsets);
			}
			finally
			{
				foreach (HdrImage read in images)
				{
					read.Dispose();
				}
			}
		}

		protected override void Resample(RenderLevel top, Size size)
		{
			DropSource();
			image = ((ToneMappingPass)top).image.Resize(size.Width, size.Height, true);
		}

		/// <summary>Tone-maps the image into the bitmap with the renderer's settings.</summary>
		protected override unsafe void Draw(bool deep)
		{
			HdrRenderer r = project.Engine;
			float key = levelIndex == 0 ? logAverage : ((ToneMappingPass)Top).logAverage;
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
			float[] tables = CurveTables(r.BrightnessCurve, r.SaturationCurve, r.HueToHueCurve, r.HueToSaturationCurve, r.HueToIntensityCurve);
			ToneMapper.Render(image, deep ? image16.GetPointer() : image8.GetPointer(), settings, tables);
		}

		protected override void Turn(int operation)
		{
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
		}

		/// <summary>The CIE xy chromaticity of the scene at the pixel.</summary>
		public override bool TryReadChromaticity(int x, int y, ref float chromaX, ref float chromaY)
		{
			lock (this)
			{
				return image != null && ToneMapper.Chromaticity(image, x, y, ref chromaX, ref chromaY);
			}
		}

		/// <summary>The level's HDR image (at level 0 the full-size source, for the HDR exports).</summary>
		public HdrImage GetOutput()
		{
			return image;
		}

		protected override void DropSource()
		{
			if (image != null)
			{
				image.Dispose();
				image = null;
			}
		}
	}
}

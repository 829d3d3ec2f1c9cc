/*
 * Holds the settings for a relight render and builds one StageInstance from the project for each
 * pyramid level. The constructor creates six intensity and six color properties, an ambient light
 * index, global tone and white balance settings, and five curves, and passes each one to Append
 * before it fills the inherited levels array. Each orientation change is applied to the levels,
 * then RaiseChanged is called, and the new orientation is then stored on the project through
 * OrientationMapper. Dispose releases the levels and curves through ReleaseResources before the
 * base class disposes itself, and a failed construction ends in base.Dispose(true).
 */
using System;
using App.Ui;
using OloLocalize;
using App.Color;

namespace App.Presets
{
	internal class RelightRenderer : ImagePyramid
	{
		private RelightProject project;

		/// <summary>
		/// Its value of 6 equals the length of the intensityLevels and colorLevels arrays that the
		/// constructor builds.
		/// </summary>
		public static int StageCount = 6;

		/// <summary>
		/// One intensity for each index from 0 to 5, named RLIntensity0 to RLIntensity5, and each
		/// starts at 0.
		/// </summary>
		public FloatProperty[] intensityLevels;

		/// <summary>
		/// One color for each index from 0 to 5, and each starts at the white point chromaticity
		/// read in the constructor.
		/// </summary>
		public ColorParameter[] colorLevels;

		/// <summary>
		/// Starts at -1 when the constructor creates it.
		/// </summary>
		public IntProperty ambientLightIndex;

		public FloatProperty exposure;

		public FloatProperty brightness;

		public FloatProperty contrast;

		public FloatProperty saturation;

		public ColorParameter whiteBalance;

		public BoolProperty useRawLinearCurve;

		/// <summary>
		/// The brightness and saturation curves use Normal interpolation and get no points here,
		/// while the three hue curves use Critical interpolation and are seeded in the constructor.
		/// </summary>
		public ControlPointSettings brightnessCurve;

		public ControlPointSettings saturationCurve;

		public ControlPointSettings hueToHueCurve;

		public ControlPointSettings hueToSaturationCurve;

		public ControlPointSettings hueToIntensityCurve;

		/// <summary>
		/// Disposes every non-null level that implements IDisposable and clears its slot, then
		/// disposes and nulls the five curves; because the fields are nulled, a repeated call finds
		/// nothing left to release.
		/// </summary>
		private void ReleaseResources()
		{
			if (levels != null)
			{
				for (int index = 0; index < levels.Length; index++)
				{
					if (levels[index] != null)
					{
						// A level that does not implement IDisposable is still removed from the
						// array.
						IDisposable disposable = levels[index] as IDisposable;
						if (disposable != null)
						{
							disposable.Dispose();
						}
						levels[index] = null;
					}
				}
			}
			if (brightnessCurve != null)
			{
				brightnessCurve.Dispose();
				brightnessCurve = null;
			}
			if (saturationCurve != null)
			{
				saturationCurve.Dispose();
				saturationCurve = null;
			}
			if (hueToHueCurve != null)
			{
				hueToHueCurve.Dispose();
				hueToHueCurve = null;
			}
			if (hueToSaturationCurve != null)
			{
				hueToSaturationCurve.Dispose();
				hueToSaturationCurve = null;
			}
			if (hueToIntensityCurve != null)
			{
				hueToIntensityCurve.Dispose();
				hueToIntensityCurve = null;
			}
		}

		/// <summary>
		/// The final loop creates one StageInstance for each slot of levels and passes it the slot
		/// index, so levels[i] always corresponds to stage i of the project.
		/// </summary>
		public RelightRenderer(string name, HistoryManager history, int levelCount, RelightProject relightProject) : base(name, history, levelCount)
		{
			// GetWhitePoint fills both values by ref before any color parameter reads them, so the
			// six color levels and the white balance all start at the same chromaticity.
			float defaultX = 0f;
			float defaultY = 0f;
			// Set to true only after every level is built, so an exception from any earlier step
			// leaves it false.
			bool completed = false;
			try
			{
				project = relightProject;
				intensityLevels = new FloatProperty[6];
				intensityLevels[0] = new FloatProperty("RLIntensity0", Translations._("Intensity0"), 0f, owner);
				Append(intensityLevels[0]);
				intensityLevels[1] = new FloatProperty("RLIntensity1", Translations._("Intensity1"), 0f, owner);
				Append(intensityLevels[1]);
				intensityLevels[2] = new FloatProperty("RLIntensity2", Translations._("Intensity2"), 0f, owner);
				Append(intensityLevels[2]);
				intensityLevels[3] = new FloatProperty("RLIntensity3", Translations._("Intensity3"), 0f, owner);
				Append(intensityLevels[3]);
				intensityLevels[4] = new FloatProperty("RLIntensity4", Translations._("Intensity4"), 0f, owner);
				Append(intensityLevels[4]);
				intensityLevels[5] = new FloatProperty("RLIntensity5", Translations._("Intensity5"), 0f, owner);
				Append(intensityLevels[5]);
				WhitePoint.GetWhitePoint(ref defaultX, ref defaultY);
				colorLevels = new ColorParameter[6];
				colorLevels[0] = new ColorParameter("RLColor0", Translations._("Color0"), defaultX, defaultY, owner);
				Append(colorLevels[0]);
				colorLevels[1] = new ColorParameter("RLColor1", Translations._("Color1"), defaultX, defaultY, owner);
				Append(colorLevels[1]);
				colorLevels[2] = new ColorParameter("RLColor2", Translations._("Color2"), defaultX, defaultY, owner);
				Append(colorLevels[2]);
				colorLevels[3] = new ColorParameter("RLColor3", Translations._("Color3"), defaultX, defaultY, owner);
				Append(colorLevels[3]);
				colorLevels[4] = new ColorParameter("RLColor4", Translations._("Color4"), defaultX, defaultY, owner);
				Append(colorLevels[4]);
				colorLevels[5] = new ColorParameter("RLColor5", Translations._("Color5"), defaultX, defaultY, owner);
				Append(colorLevels[5]);
				IntProperty intProperty = new IntProperty("RLAmbientLightIndex", Translations._("Ambient Light"), -1, owner);
				ambientLightIndex = intProperty;
				Append(intProperty);
				FloatProperty floatProperty = new FloatProperty("Exposure", Translations._("Exposure"), 0f, owner);
				exposure = floatProperty;
				Append(floatProperty);
				floatProperty = new FloatProperty("Brightness", Translations._("Brightness"), 0f, owner);
				brightness = floatProperty;
				Append(floatProperty);
				floatProperty = new FloatProperty("Contrast", Translations._("Contrast"), 0f, owner);
				contrast = floatProperty;
				Append(floatProperty);
				// Saturation starts at 100, while exposure, brightness and contrast start at 0.
				floatProperty = new FloatProperty("Saturation", Translations._("Saturation"), 100f, owner);
				saturation = floatProperty;
				Append(floatProperty);
				ColorParameter colorParameter = new ColorParameter("WhiteBalance", Translations._("White Balance"), defaultX, defaultY, owner);
				whiteBalance = colorParameter;
				Append(colorParameter);
				BoolProperty boolProperty = new BoolProperty("UseRawLinearCurve", Translations._("Raw Linear Curve"), false, owner);
				useRawLinearCurve = boolProperty;
				Append(boolProperty);
				ControlPointSettings curve = new ControlPointSettings("LLCurve", Translations._("Brightness Curve"), Color.CurveInterpolationMode.Normal, owner);
				brightnessCurve = curve;
				Append(curve);
				curve = new ControlPointSettings("SSCurve", Translations._("Saturation Curve"), Color.CurveInterpolationMode.Normal, owner);
				saturationCurve = curve;
				Append(curve);
				curve = new ControlPointSettings("HHCurve", Translations._("Hue To Hue Curve"), Color.CurveInterpolationMode.Critical, owner);
				hueToHueCurve = curve;
				// Points 0 and 1 are placed at x 0 and x 1 with height 0.5, and seven more points
				// are then added at height 0.5, so all nine points of each hue curve start at the
				// same level.
				curve.SetPointCore(0, 0f, 0.5f);
				hueToHueCurve.SetPointCore(1, 1f, 0.5f);
				hueToHueCurve.AddPointCore(0.189f, 0.5f);
				hueToHueCurve.AddPointCore(0.2864f, 0.5f);
				hueToHueCurve.AddPointCore(0.5265f, 0.5f);
				hueToHueCurve.AddPointCore(0.689f, 0.5f);
				hueToHueCurve.AddPointCore(0.7864f, 0.5f);
				hueToHueCurve.AddPointCore(0.0945f, 0.5f);
				hueToHueCurve.AddPointCore(0.8932f, 0.5f);
				Append(curve);
				curve = new ControlPointSettings("HSCurve", Translations._("Hue To Saturation Curve"), Color.CurveInterpolationMode.Critical, owner);
				hueToSaturationCurve = curve;
				curve.SetPointCore(0, 0f, 0.5f);
				hueToSaturationCurve.SetPointCore(1, 1f, 0.5f);
				hueToSaturationCurve.AddPointCore(0.189f, 0.5f);
				hueToSaturationCurve.AddPointCore(0.2864f, 0.5f);
				hueToSaturationCurve.AddPointCore(0.5265f, 0.5f);
				hueToSaturationCurve.AddPointCore(0.689f, 0.5f);
				hueToSaturationCurve.AddPointCore(0.7864f, 0.5f);
				hueToSaturationCurve.AddPointCore(0.0945f, 0.5f);
				hueToSaturationCurve.AddPointCore(0.8932f, 0.5f);
				Append(curve);
				curve = new ControlPointSettings("HLCurve", Translations._("Hue To Intensity Curve"), Color.CurveInterpolationMode.Critical, owner);
				hueToIntensityCurve = curve;
				curve.SetPointCore(0, 0f, 0.5f);
				hueToIntensityCurve.SetPointCore(1, 1f, 0.5f);
				hueToIntensityCurve.AddPointCore(0.189f, 0.5f);
				hueToIntensityCurve.AddPointCore(0.2864f, 0.5f);
				hueToIntensityCurve.AddPointCore(0.5265f, 0.5f);
				hueToIntensityCurve.AddPointCore(0.689f, 0.5f);
				hueToIntensityCurve.AddPointCore(0.7864f, 0.5f);
				hueToIntensityCurve.AddPointCore(0.0945f, 0.5f);
				hueToIntensityCurve.AddPointCore(0.8932f, 0.5f);
				Append(curve);
				for (int i = 0; i < levels.Length; i++)
				{
					// The slot is cleared before construction, so a StageInstance that throws
					// leaves null in the slot and not a stale object.
					levels[i] = null;
					try
					{
						levels[i] = new StageInstance(project, i);
					}
					catch (Exception)
					{
						// Walks back over levels 0 to i-1 only; the level that threw was never
						// stored, so it holds no resource to release here.
						for (int previous = i - 1; previous >= 0; previous--)
						{
							IDisposable disposable = levels[previous] as IDisposable;
							if (disposable != null)
							{
								disposable.Dispose();
							}
							levels[previous] = null;
						}
						// Rethrowing lets the outer finally run with completed still false.
						throw;
					}
				}
				completed = true;
			}
			finally
			{
				// On failure the partly built object is passed to base.Dispose(true) while the
				// exception continues to the caller.
				if (!completed)
				{
					base.Dispose(true);
				}
			}
		}

		public override void RotateClockwise()
		{
			// RotateClockwise, RotateCounterClockwise, FlipHorizontal and FlipVertical all touch the
			// levels first, then call RaiseChanged (which re-initializes the levels), then map the
			// current orientation to a new one. Levels 0 and 1 must exist, so these are only valid
			// after the constructor has finished and before Dispose.
			levels[0].RotateClockwise();
			RaiseChanged();
			// The orientation goes through int for the mapping and is cast back, so the mapper must
			// return a value ExifOrientation can hold.
			int orientation = OrientationMapper.AfterRotateClockwise((int)project.GetOrientation());
			project.SetOrientation((ExifOrientation)orientation);
		}

		public override void RotateCounterClockwise()
		{
			levels[0].RotateCounterClockwise();
			RaiseChanged();
			int orientation = OrientationMapper.AfterRotateCounterClockwise((int)project.GetOrientation());
			project.SetOrientation((ExifOrientation)orientation);
		}

		public override void FlipHorizontal()
		{
			levels[0].FlipHorizontal();
			// The flips act on the first two levels; the rotations act only on level 0.
			levels[1].FlipHorizontal();
			RaiseChanged();
			int orientation = OrientationMapper.AfterFlipHorizontal((int)project.GetOrientation());
			project.SetOrientation((ExifOrientation)orientation);
		}

		public override void FlipVertical()
		{
			levels[0].FlipVertical();
			levels[1].FlipVertical();
			RaiseChanged();
			int orientation = OrientationMapper.AfterFlipVertical((int)project.GetOrientation());
			project.SetOrientation((ExifOrientation)orientation);
		}

		public override Bitmap8 GetRenderedImage(int index)
		{
			// Adds nothing to the base behaviour.
			return base.GetRenderedImage(index);
		}

		/// <summary>
		/// The picked chromaticity is passed on to the white balance parameter.
		/// </summary>
		public override void SetWhiteBalancePoint(float x, float y)
		{
			whiteBalance.SetValue(x, y);
		}

		public int GetPipelineIndex()
		{
			// The result is the current number of children in the project's parameter stack; for
			// example, with three children it returns 3.
			return project.Params.Stack.GetChildCount();
		}

		public int GetAmbientLightIndex()
		{
			// Returns -1 until the property is changed from the value the constructor gave it.
			return ambientLightIndex.GetIntValue();
		}

		protected override void Dispose(bool disposing)
		{
			// The disposing path releases the levels and curves first; the finally block makes
			// sure the base class still disposes even if a release throws.
			if (disposing)
			{
				try
				{
					ReleaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				// On the finalizer path no managed objects are touched here, and only the base
				// class runs with false.
				base.Dispose(false);
			}
		}
	}
}

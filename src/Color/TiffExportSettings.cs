/*
 * Holds the TIFF export options as five named integer properties appended under one parent
 * property named TiffExporterSettings. Typed getters turn the stored integers back into enums and
 * fall back to a fixed default when a stored value is out of range. Setters for the enum-typed
 * options throw on out-of-range input. Bit depth and resolution are stored and returned without
 * any checking.
 */
using OloLocalize;
using App.Ui;

namespace App.Color
{
	internal class TiffExportSettings : AbstractProperty
	{
		/// <summary>
		/// The properties are public, so callers can set them directly and bypass the range checks
		/// in the setters. The getters still bound what they return.
		/// </summary>
		public IntProperty colorSpaceSetting;

		public IntProperty bitDepthSetting;

		public IntProperty resolutionSetting;

		public IntProperty resolutionUnitSetting;

		public IntProperty compressionSetting;

		public ExportColorSpace GetColorSpace()
		{
			// Valid stored values are 0 to 2. For example, a stored 3 fails the upper bound and
			// the getter returns Small.
			if (colorSpaceSetting.GetIntValue() >= 0 && colorSpaceSetting.GetIntValue() <= 2)
			{
				return (ExportColorSpace)colorSpaceSetting.GetIntValue();
			}
			// This is the fallback for out-of-range stored values, and it is not necessarily the
			// constructor default of 0.
			return ExportColorSpace.Small;
		}

		public void SetColorSpace(ExportColorSpace colorSpace)
		{
			if ((int)colorSpace < 0 || (int)colorSpace > 2)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "fColorSpace.set() unknown eExportColorSpace value", 61, "XXXOLOVkcGJzQDLafdWfavGgxXxqiVrbleOKFLhzvgKotUVoefLvJLvEODXsQoqOGGOgQrBbRriWyGddnkjXVJazwOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOzNcjiOfNnFyMcKNmqmKnGWAreRwJgduIDUzzqWrLAsTLKvRHJKALqZoHieDGxPLHuaLEOsyaiGdsMjAzQPhLWaZMCSFhIBdKbkuoPFOLOXXX");
			}
			colorSpaceSetting.SetIntValue((int)colorSpace);
		}

		public int GetBitDepth()
		{
			return bitDepthSetting.GetIntValue();
		}

		/// <summary>
		/// The value is stored as given, with no check of its range.
		/// </summary>
		public void SetBitDepth(int bitDepth)
		{
			bitDepthSetting.SetIntValue(bitDepth);
		}

		public int GetResolution()
		{
			return resolutionSetting.GetIntValue();
		}

		public void SetResolution(int resolution)
		{
			resolutionSetting.SetIntValue(resolution);
		}

		public ResolutionUnit GetResolutionUnit()
		{
			// Valid stored values are 2 and 3, since subtracting 2 maps them into the range 0 to
			// 1. For example, a stored 5 gives 3, which is out of range, so the getter returns
			// Closed, while a stored 2 gives 0 and is returned as a ResolutionUnit.
			if (resolutionUnitSetting.GetIntValue() - 2 >= 0 && resolutionUnitSetting.GetIntValue() - 2 <= 1)
			{
				return (ResolutionUnit)resolutionUnitSetting.GetIntValue();
			}
			return ResolutionUnit.Closed;
		}

		public void SetResolutionUnit(ResolutionUnit resolutionUnit)
		{
			// The accepted range here is the same 2 to 3 that the getter checks.
			if ((int)resolutionUnit < 2 || (int)resolutionUnit > 3)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "fResolutionUnit.set() unknown eExportResolutionUnit value", 124, "XXXOLOVkcGJzQDLafdWfavGgxXxqiVrbleOKFLhzvgKotUVoefLvJLvEODXsQoqOGGOgQrBbRriWyGddnkjXVJazwOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOVJwzxZhzfkzYdFjfkHFglxQJkcfAHoGfyDcPSNvFjysBnUcVEwnAUphbbPgYBHLjckJMoGiLRzPoESLKOTbWKFwBLulJuITJBOGVVKMDmZyrySOLOXXX");
			}
			resolutionUnitSetting.SetIntValue((int)resolutionUnit);
		}

		public TiffCompression GetCompression()
		{
			// Only 0 and 1 are accepted. Anything else reads back as Enabled.
			if (compressionSetting.GetIntValue() >= 0 && compressionSetting.GetIntValue() <= 1)
			{
				return (TiffCompression)compressionSetting.GetIntValue();
			}
			return TiffCompression.Enabled;
		}

		public void SetCompression(TiffCompression compression)
		{
			if ((int)compression < 0 || (int)compression > 1)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "fTiffCompression.set() unknown eExportTiffCompression value", 157, "XXXOLOVkcGJzQDLafdWfavGgxXxqiVrbleOKFLhzvgKotUVoefLvJLvEODXsQoqOGGOgQrBbRriWyGddnkjXVJazwOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOhhKxghDUWFblNyfRxucKCEdvyzhKqaFRphmvGQxiXVmAibmtGhgBaLPxbVlhNxvqGTAKQzvfDuqefzevPPiIJuHRUmGRyYmDuOXPQtXRMzQfltwyOLOXXX");
			}
			compressionSetting.SetIntValue((int)compression);
		}

		public TiffExportSettings() : base("TiffExporterSettings", null)
		{
			// If building any property throws, initialized stays false and the partly built object
			// is disposed.
			bool initialized = false;
			try
			{
				// The properties are created and appended in this order: ColorSpace 0, BitDepth 8,
				// Resolution 300, ResolutionUnit 2 and TiffCompression 1. The default
				// ResolutionUnit of 2 falls inside the range the getter accepts.
				IntProperty colorSpace = new IntProperty("ColorSpace", 0, null);
				colorSpaceSetting = colorSpace;
				Append(colorSpace);
				IntProperty bitDepth = new IntProperty("BitDepth", 8, null);
				bitDepthSetting = bitDepth;
				Append(bitDepth);
				IntProperty resolution = new IntProperty("Resolution", 300, null);
				resolutionSetting = resolution;
				Append(resolution);
				IntProperty resolutionUnit = new IntProperty("ResolutionUnit", 2, null);
				resolutionUnitSetting = resolutionUnit;
				Append(resolutionUnit);
				IntProperty compression = new IntProperty("TiffCompression", 1, null);
				compressionSetting = compression;
				Append(compression);
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					Dispose(true);
				}
			}
		}
	}
}

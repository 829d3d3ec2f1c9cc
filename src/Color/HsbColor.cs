/*
 * Keeps a colour as hue, saturation and brightness in three child float properties appended to the
 * base property. The constructor and SetHsb normalise their input the same way before storing it:
 * hue is wrapped into [0, 360) and saturation and brightness are clamped to [0, 1]. HsbToRgb
 * splits the hue circle into six 60-degree sectors to produce RGB in [0, 1]. WriteRgb and
 * HsbToColor feed the stored or given values through HsbToRgb.
 */
using System;
using OloLocalize;
using App.Ui;

namespace App.Color
{
	internal class HsbColor : AbstractProperty
	{
		private FloatProperty hueProperty;

		private FloatProperty saturationProperty;

		private FloatProperty brightnessProperty;

		public HsbColor(string name, string displayName, float hue, float saturation, float brightness, HistoryManager history) : base(name, displayName, history)
		{
			// The flag is set only after all three children are appended, so any throw before then
			// makes the finally block call Dispose(true) before the exception leaves the
			// constructor.
			bool initialized = false;
			try
			{
				double value = hue;
				// Wraps the hue into [0, 360), e.g. 725 gives 725 - 2*360 = 5, -30 gives
				// -30 - (-1)*360 = 330 and -360 gives 0.
				hue = (float)(value - (float)Math.Floor(value / 360.0) * 360.0);
				// Clamps saturation, e.g. 1.5 becomes 1 and -0.2 becomes 0; NaN fails both
				// comparisons and is kept as given.
				if (saturation > 1f)
				{
					saturation = 1f;
				}
				else if (saturation < 0f)
				{
					saturation = 0f;
				}
				if (brightness > 1f)
				{
					brightness = 1f;
				}
				else if (brightness < 0f)
				{
					brightness = 0f;
				}
				// The children are created with the base's owner and appended in H, S, B order.
				hueProperty = new FloatProperty("H", OloLocalize.Translations._("Hue"), hue, base.owner);
				Append(hueProperty);
				saturationProperty = new FloatProperty("S", OloLocalize.Translations._("Saturation"), saturation, base.owner);
				Append(saturationProperty);
				brightnessProperty = new FloatProperty("B", OloLocalize.Translations._("Brightness"), brightness, base.owner);
				Append(brightnessProperty);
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

		public float GetHue()
		{
			return hueProperty.GetFloatValue();
		}

		public float GetSaturation()
		{
			return saturationProperty.GetFloatValue();
		}

		public float GetBrightness()
		{
			return brightnessProperty.GetFloatValue();
		}

		public void SetHsb(float hue, float saturation, float brightness)
		{
			double value = hue;
			// Same wrap as in the constructor, so SetHsb stores the same ranges.
			hue = (float)(value - (float)Math.Floor(value / 360.0) * 360.0);
			if (saturation > 1f)
			{
				saturation = 1f;
			}
			else if (saturation < 0f)
			{
				saturation = 0f;
			}
			if (brightness > 1f)
			{
				brightness = 1f;
			}
			else if (brightness < 0f)
			{
				brightness = 0f;
			}
			// The three sets are bracketed by SuppressNotifications and ResumeNotifications(true);
			// keep them inside that pair.
			SuppressNotifications();
			hueProperty.SetFloatValue(hue);
			saturationProperty.SetFloatValue(saturation);
			brightnessProperty.SetFloatValue(brightness);
			ResumeNotifications(true);
		}

		public void SetHsbAndRefresh(float hue, float saturation, float brightness)
		{
			SetHsb(hue, saturation, brightness);
			// The refresh step runs only when owner is set.
			if (owner != null)
			{
				NotifyOwner();
			}
		}

		/// <summary>
		/// Reads the stored values and passes them with the three output pointers to HsbToRgb.
		/// </summary>
		public unsafe void WriteRgb(float* red, float* green, float* blue)
		{
			float hue = hueProperty.GetFloatValue();
			float saturation = saturationProperty.GetFloatValue();
			float brightness = brightnessProperty.GetFloatValue();
			HsbToRgb(hue, saturation, brightness, red, green, blue);
		}

		/// <summary>HSB (hue in degrees, saturation and brightness in [0, 1]) to an opaque colour.</summary>
		public static unsafe System.Drawing.Color HsbToColor(float hue, float saturation, float brightness)
		{
			float red, green, blue;
			HsbToRgb(hue, saturation, brightness, &red, &green, &blue);
			// Rounds each channel to the nearest byte by adding 0.5 and truncating, e.g. 0.5 * 255
			// = 127.5 becomes 128; the result has alpha 255.
			return System.Drawing.Color.FromArgb((int)(red * 255f + 0.5f), (int)(green * 255f + 0.5f), (int)(blue * 255f + 0.5f));
		}

		/// <summary>HSB (hue in degrees, saturation and brightness in [0, 1]) to RGB in [0, 1].</summary>
		public static unsafe void HsbToRgb(float hue, float saturation, float brightness, float* red, float* green, float* blue)
		{
			// h lies in [0, 6); Math.Min keeps sector at 5 if float rounding makes h exactly 6.
			float h = (float)(hue - Math.Floor(hue / 360.0) * 360.0) / 60f;
			int sector = Math.Min(5, (int)h);
			float f = h - sector;
			float p = brightness * (1f - saturation);
			float q = brightness * (1f - saturation * f);
			float t = brightness * (1f - saturation * (1f - f));
			// Example: hue 200, saturation 1, brightness 1 gives h 3.33, sector 3, f 0.33, p 0, q
			// 0.67, so the result is (0, 0.67, 1).
			float[] rgb = sector == 0 ? new float[] { brightness, t, p } : sector == 1 ? new float[] { q, brightness, p } : sector == 2 ? new float[] { p, brightness, t }
				: sector == 3 ? new float[] { p, q, brightness } : sector == 4 ? new float[] { t, p, brightness } : new float[] { brightness, p, q };
			*red = rgb[0];
			*green = rgb[1];
			*blue = rgb[2];
		}
	}
}

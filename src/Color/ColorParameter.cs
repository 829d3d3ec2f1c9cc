using App.Ui;

namespace App.Color
{
	/// <summary>
	/// A white point: the chromaticity (x, y) of the reference white and the colour temperature and
	/// tint the image is rendered with. Setting the white point also sets the temperature and tint
	/// to that white, so it renders neutral; a preset may keep a shift between the two.
	/// </summary>
	internal class ColorParameter : AbstractProperty
	{
		private FloatProperty whiteX;

		private FloatProperty whiteY;

		private FloatProperty temperature;

		private FloatProperty tint;

		public ColorParameter(string id, string label, float x, float y, HistoryManager history) : base(id, label, history)
		{
			float t = 0f, tn = 0f;
			XyYConverter.XyToTemperatureTint(x, y, ref t, ref tn);
			whiteX = new FloatProperty("X", x, owner);
			Append(whiteX);
			whiteY = new FloatProperty("Y", y, owner);
			Append(whiteY);
			temperature = new FloatProperty("Temperature", t, owner);
			Append(temperature);
			tint = new FloatProperty("Tint", tn, owner);
			Append(tint);
		}

		public override AbstractProperty Clone()
		{
			ColorParameter copy = new ColorParameter(GetId(), GetLabel(), GetWhiteX(), GetWhiteY(), null);
			copy.SetTemperature(GetTemperature());
			copy.SetTint(GetTint());
			return copy;
		}

		public float GetWhiteX()
		{
			return whiteX.GetFloatValue();
		}

		public float GetWhiteY()
		{
			return whiteY.GetFloatValue();
		}

		public float GetTemperature()
		{
			return temperature.GetFloatValue();
		}

		public float GetTint()
		{
			return tint.GetFloatValue();
		}

		public void SetWhiteX(float value)
		{
			whiteX.SetFloatValue(value);
		}

		public void SetWhiteY(float value)
		{
			whiteY.SetFloatValue(value);
		}

		public void SetTemperature(float value)
		{
			temperature.SetFloatValue(value);
		}

		public void SetTint(float value)
		{
			tint.SetFloatValue(value);
		}

		/// <summary>The value as the history and the undo menu show it, as FloatProperty shows its own.</summary>
		public override string ToString()
		{
			return string.Format("{0:0} K, {1:0}", GetTemperature(), GetTint());
		}

		/// <summary>Sets the white point without recording it in the history (live change).</summary>
		public void SetWhitePoint(float x, float y)
		{
			float t = 0f, tn = 0f;
			XyYConverter.XyToTemperatureTint(x, y, ref t, ref tn);
			SuppressNotifications();
			whiteX.SetFloatValue(x);
			whiteY.SetFloatValue(y);
			temperature.SetFloatValue(t);
			tint.SetFloatValue(tn);
			ResumeNotifications(true);
		}

		/// <summary>Sets the white point and records the change in the history.</summary>
		public void SetValue(float x, float y)
		{
			SetWhitePoint(x, y);
			NotifyOwner();
		}

		/// <summary>
		/// Linear sRGB gains that make the rendering white (the temperature and tint) neutral.
		/// </summary>
		public void GetRgbGains(float[] gains)
		{
			float x = 0f, y = 0f, X = 0f, Y = 0f, Z = 0f;
			XyYConverter.TemperatureTintToXy(GetTemperature(), GetTint(), ref x, ref y);
			XyYConverter.XyYToXyz(x, y, ref X, ref Y, ref Z);
			gains[0] = 1f / (3.2404542f * X - 1.5371385f * Y - 0.4985314f * Z);
			gains[1] = 1f / (-0.969266f * X + 1.8760108f * Y + 0.041556f * Z);
			gains[2] = 1f / (0.0556434f * X - 0.2040259f * Y + 1.0572252f * Z);
		}
	}
}

using System;

namespace App.Color {
	class XyYConverter { 
		public static void XyYToXyz(float x, float y, ref float X, ref float Y, ref float Z) {
			Y = 1f;
			// Needs y nonzero; x=0.3127, y=0.329 gives X≈0.9505.
			X = (float)((double)x / (double)y);
			Z = (float)((1.0 - (double)x - (double)y) * (double)Y / (double)y);
		}

		// Tint is the distance from the Planckian locus in CIE 1960 uv, times 3000 (positive above
		// the locus, towards green). Temperatures are kept within 1000 K to 15000 K.
		private const double TintScale = 3000.0;

		private static void Locus(double t, out double u, out double v) {
			// Krystek's rational approximation of the Planckian locus in CIE 1960 uv.
			u = (0.860117757 + 1.54118254e-4 * t + 1.28641212e-7 * t * t) / (1.0 + 8.42420235e-4 * t + 7.08145163e-7 * t * t);
			v = (0.317398726 + 4.22806245e-5 * t + 4.20481691e-8 * t * t) / (1.0 - 2.89741816e-5 * t + 1.61456053e-7 * t * t);
		}

		private static void LocusNormal(double t, out double nu, out double nv) {
			double u0, v0, u1, v1;
			Locus(t - 1.0, out u0, out v0);
			Locus(t + 1.0, out u1, out v1);
			double len = Math.Sqrt((u1 - u0) * (u1 - u0) + (v1 - v0) * (v1 - v0));
			nu = -(v1 - v0) / len;
			nv = (u1 - u0) / len;
			if (nv < 0.0) {
				nu = -nu;
				nv = -nv;
			}
		}

		/// <summary>Chromaticity of the white with the given colour temperature and tint.</summary>
		public static void TemperatureTintToXy(float temperature, float tint, ref float x, ref float y) {
			double t = Math.Max(1000.0, Math.Min(15000.0, temperature));
			double u, v, nu, nv;
			Locus(t, out u, out v);
			LocusNormal(t, out nu, out nv);
			u += nu * tint / TintScale;
			v += nv * tint / TintScale;
			double d = 2.0 * u - 8.0 * v + 4.0;
			x = (float)(3.0 * u / d);
			y = (float)(2.0 * v / d);
		}

		/// <summary>Colour temperature and tint of a chromaticity (the inverse of TemperatureTintToXy).</summary>
		public static void XyToTemperatureTint(float x, float y, ref float temperature, ref float tint) {
			double d = -2.0 * x + 12.0 * y + 3.0;
			double u = 4.0 * x / d, v = 6.0 * y / d;
			// The nearest locus point is searched on the mired scale, coarsely and then by golden
			// section around the best sample.
			double best = 1e6 / 6500.0, bestDist = double.MaxValue;
			for (double m = 1e6 / 15000.0; m <= 1000.0; m += 5.0) {
				double dist = LocusDistance(m, u, v);
				if (dist < bestDist) {
					bestDist = dist;
					best = m;
				}
			}
			double a = Math.Max(1e6 / 15000.0, best - 5.0), b = Math.Min(1000.0, best + 5.0);
			const double g = 0.6180339887498949;
			for (int i = 0; i < 60; i++) {
				double m1 = b - g * (b - a), m2 = a + g * (b - a);
				if (LocusDistance(m1, u, v) < LocusDistance(m2, u, v)) {
					b = m2;
				} else {
					a = m1;
				}
			}
			double t = 1e6 / ((a + b) * 0.5);
			double lu, lv, nu, nv;
			Locus(t, out lu, out lv);
			LocusNormal(t, out nu, out nv);
			temperature = (float)t;
			tint = (float)(((u - lu) * nu + (v - lv) * nv) * TintScale);
		}

		private static double LocusDistance(double mired, double u, double v) {
			double lu, lv;
			Locus(1e6 / mired, out lu, out lv);
			return (u - lu) * (u - lu) + (v - lv) * (v - lv);
		}

		/// <summary>
		/// Moves a temperature and tint set against the white (x, y) to the white (x0, y0), keeping
		/// the shift from the white: on the mired scale for the temperature, plain for the tint.
		/// </summary>
		public static void AdaptTemperatureTint(float x, float y, float temperature, float tint, float x0, float y0, ref float newTemperature, ref float newTint) {
			float whiteTemperature = 0f, whiteTint = 0f, targetTemperature = 0f, targetTint = 0f;
			XyToTemperatureTint(x, y, ref whiteTemperature, ref whiteTint);
			XyToTemperatureTint(x0, y0, ref targetTemperature, ref targetTint);
			double mired = 1e6 / targetTemperature + (1e6 / Math.Max(1000f, temperature) - 1e6 / whiteTemperature);
			newTemperature = (float)(1e6 / Math.Max(1e6 / 15000.0, Math.Min(1000.0, mired)));
			newTint = targetTint + (tint - whiteTint);
		}
	}
}

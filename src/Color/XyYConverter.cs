namespace App.Color {
	class XyYConverter { 
		public static void XyYToXyz(float x, float y, ref float X, ref float Y, ref float Z) {
			Y = 1f;
			// Needs y nonzero; x=0.3127, y=0.329 gives X≈0.9505.
			X = (float)((double)x / (double)y);
			Z = (float)((1.0 - (double)x - (double)y) * (double)Y / (double)y);
		}
	}
}

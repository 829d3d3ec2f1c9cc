using System.Drawing;
using System.Windows.Forms;

namespace App.Color
{
	/// <summary>
	/// The interpolation mode of a curve's model: the brightness and saturation curves use Normal,
	/// the hue curves, whose ends meet, Critical. Low is 0, so it is the default for an unset field.
	/// </summary>
	internal enum CurveInterpolationMode
	{
		Critical = 3,
		High = 2,
		Normal = 1,
		Low = 0
	}
}

using System.Drawing;
using System.Windows.Forms;

namespace App.Color
{
	/// <summary>
	/// West is 0, so it is the default; the values run West, South, East, North.
	/// </summary>
	internal enum CompassDirection
	{
		North = 3,
		East = 2,
		South = 1,
		West = 0
	}
}

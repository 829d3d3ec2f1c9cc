using System.Drawing;
using System.Windows.Forms;

namespace App.Color
{
	/// <summary>
	/// The outcome of an export's write: the OpenEXR and Radiance exporters mark a written file with
	/// West, the TIFF and JPEG exporters with North; any other value is a failure. West is 0, so it
	/// is the default; the values run West, South, East, North.
	/// </summary>
	internal enum ExportStatus
	{
		North = 3,
		East = 2,
		South = 1,
		West = 0
	}
}

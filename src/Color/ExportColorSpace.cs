using System.Drawing;
using System.Windows.Forms;

namespace App.Color
{
	/// <summary>
	/// The colour space of an exported image: Small is sRGB, Medium Adobe RGB (1998) and Large
	/// ProPhoto RGB. Small is 0, so it is the default.
	/// </summary>
	internal enum ExportColorSpace
	{
		Large = 2,
		Medium = 1,
		Small = 0
	}
}

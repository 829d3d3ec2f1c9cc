using System.Drawing;
using System.Windows.Forms;

namespace App.Color
{
	/// <summary>
	/// Small is 0, so it is the default, and the values rise with size.
	/// </summary>
	internal enum SizeClass
	{
		Large = 2,
		Medium = 1,
		Small = 0
	}
}

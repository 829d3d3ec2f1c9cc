using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace App.Color
{
	/// <summary>
	/// The EXIF orientation code of an image; Started (1) is upright.
	/// Idle has no explicit value, so it takes 0; the members are declared in the reverse of their
	/// numeric order, 0 through 8.
	/// </summary>
	internal enum ExifOrientation
	{
		Idle,
		Finished = 8,
		Cancelled = 7,
		TimedOut = 6,
		Paused = 5,
		Running = 4,
		Queued = 3,
		Pending = 2,
		Started = 1
	}
}

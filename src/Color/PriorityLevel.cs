using System.Drawing;
using System.Windows.Forms;

namespace App.Color
{
	/// <summary>
	/// Low is 0, so it is the default for an unset field, and a higher value means a more urgent
	/// priority.
	/// </summary>
	internal enum PriorityLevel
	{
		Critical = 3,
		High = 2,
		Normal = 1,
		Low = 0
	}
}

using System;

namespace App.Color
{
	/// <summary>A colour change; Notify tells a finished change from one still in progress.</summary>
	internal class ColorChangedEventArgs : EventArgs
	{
		public readonly bool Notify;

		public ColorChangedEventArgs(bool notify)
		{
			Notify = notify;
		}
	}
}

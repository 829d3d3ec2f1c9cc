using System.Drawing;

namespace App.Ui
{
	/// <summary>
	/// Base of a drawn button's state: its gain level and its size.
	/// </summary>
	internal class ButtonStateBase
	{
		protected GainLevel gainLevel;
		protected Size size;

		public ButtonStateBase( GainLevel level)
		{
			gainLevel = level;
		}
	}
}

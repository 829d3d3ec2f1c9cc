using System.Windows.Forms;

namespace App.Ui
{
	/// <summary>
	/// Flat push button in the colours of the dark tool panels ("Add Version", "Play!", the
	/// folder picker).
	/// </summary>
	internal class ActionButton : Button
	{
		public ActionButton()
		{
			FlatStyle = FlatStyle.Flat;
			BackColor = ThemeColors.ItemBackColor;
			ForeColor = ThemeColors.PanelForeColor;
			FlatAppearance.BorderColor = ThemeColors.BorderColor;
		}
	}
}

using System.Windows.Forms;

namespace App.Ui
{
	/// <summary>
	/// Drop-down list for picking one entry of a fixed set (a preset filter, a folder); the text
	/// cannot be typed in.
	/// </summary>
	internal class FilterComboBox : ComboBox
	{
		public FilterComboBox()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
		}
	}
}

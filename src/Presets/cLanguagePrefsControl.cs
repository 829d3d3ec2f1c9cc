using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using OloLocalize;

namespace App.Presets
{
	/// <summary>
	/// Language preferences: a list of the supported cultures, where a null entry stands for the
	/// system's language.
	/// </summary>
	internal class cLanguagePrefsControl : UserControl
	{
		public ListBox Language_ListBox;

		public cLanguagePrefsControl()
		{
			Language_ListBox = new ListBox();
			Language_ListBox.Dock = DockStyle.Fill;
			Controls.Add(Language_ListBox);
			Size = new Size(300, 160);
		}

		public void SetCultures(CultureInfo[] cultures)
		{
			Language_ListBox.Items.Clear();
			foreach (CultureInfo culture in cultures)
			{
				Language_ListBox.Items.Add((culture == null) ? Translations._("Default") : culture.NativeName);
			}
		}

		public void SetSelectedIndex(int index)
		{
			Language_ListBox.SelectedIndex = index;
		}

		public int GetSelectedIndex()
		{
			return Language_ListBox.SelectedIndex;
		}
	}
}

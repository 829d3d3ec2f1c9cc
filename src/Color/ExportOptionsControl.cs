using System.Drawing;
using System.Windows.Forms;
using OloLocalize;

namespace App.Color
{
	/// <summary>
	/// The rows the JPEG and TIFF export controls share: colour space, resolution and its unit,
	/// and the artist information written into the file. Subclasses add their own rows first.
	/// </summary>
	internal class ExportOptionsControl : UserControl
	{
		private TableLayoutPanel table;

		public ComboBox ColorSpace_ComboBox;

		public NumericUpDown Resolution_Numeric;

		public ComboBox ResolutionUnit_ComboBox;

		public CheckBox AddArtistInfo_CheckBox;

		public TextBox ArtistName_TextBox;

		public TextBox ArtistCopyright_TextBox;

		public ExportOptionsControl()
		{
			table = CreateTable(this, 2);
		}

		/// <summary>
		/// A table filling the control: an auto-sized label column, a stretched value column and
		/// further auto-sized columns. Rows are 29 pixels high.
		/// </summary>
		internal static TableLayoutPanel CreateTable(Control parent, int columns)
		{
			TableLayoutPanel table = new TableLayoutPanel();
			table.Dock = DockStyle.Fill;
			table.ColumnCount = columns;
			for (int i = 0; i < columns; i++)
			{
				table.ColumnStyles.Add((i == 1) ? new ColumnStyle(SizeType.Percent, 100f) : new ColumnStyle(SizeType.AutoSize));
			}
			parent.Controls.Add(table);
			return table;
		}

		protected void AddCommonRows()
		{
			ColorSpace_ComboBox = AddComboBox(Translations._("Color space:"), "sRGB", "Adobe RGB (1998)", "ProPhoto RGB");
			Resolution_Numeric = new NumericUpDown();
			Resolution_Numeric.Minimum = 1;
			Resolution_Numeric.Maximum = 100000;
			AddRow(Translations._("Resolution:"), Resolution_Numeric);
			ResolutionUnit_ComboBox = AddComboBox(Translations._("Resolution unit:"), Translations._("pixels/inch"), Translations._("pixels/cm"));
			AddArtistInfo_CheckBox = new CheckBox();
			AddArtistInfo_CheckBox.Text = Translations._("Add artist information");
			AddArtistInfo_CheckBox.AutoSize = true;
			AddArtistInfo_CheckBox.CheckedChanged += delegate { ArtistName_TextBox.Enabled = ArtistCopyright_TextBox.Enabled = AddArtistInfo_CheckBox.Checked; };
			AddRow(null, AddArtistInfo_CheckBox);
			ArtistName_TextBox = new TextBox();
			AddRow(Translations._("Artist:"), ArtistName_TextBox);
			ArtistCopyright_TextBox = new TextBox();
			AddRow(Translations._("Copyright:"), ArtistCopyright_TextBox);
			Size = new Size(380, table.RowCount * 29 + 6);
		}

		protected void AddRow(string label, Control control)
		{
			AddRow(table, label, control);
		}

		protected ComboBox AddComboBox(string label, params string[] items)
		{
			return AddComboBox(table, label, items);
		}

		internal static void AddRow(TableLayoutPanel table, string label, Control control)
		{
			if (label != null)
			{
				Label caption = new Label();
				caption.Text = label;
				caption.AutoSize = true;
				caption.Anchor = AnchorStyles.Left;
				table.Controls.Add(caption, 0, table.RowCount);
			}
			control.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			table.Controls.Add(control, 1, table.RowCount);
			table.RowCount++;
			table.RowStyles.Add(new RowStyle(SizeType.Absolute, 29f));
		}

		internal static ComboBox AddComboBox(TableLayoutPanel table, string label, params string[] items)
		{
			ComboBox comboBox = new ComboBox();
			comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox.Items.AddRange(items);
			AddRow(table, label, comboBox);
			return comboBox;
		}

		protected void LoadCommon(ExportColorSpace colorSpace, int resolution, ResolutionUnit unit)
		{
			ColorSpace_ComboBox.SelectedIndex = (int)colorSpace;
			Resolution_Numeric.Value = System.Math.Max(1, System.Math.Min(100000, resolution));
			ResolutionUnit_ComboBox.SelectedIndex = (unit == ResolutionUnit.Opened) ? 1 : 0;
		}

		protected ResolutionUnit GetResolutionUnit()
		{
			return (ResolutionUnit_ComboBox.SelectedIndex == 1) ? ResolutionUnit.Opened : ResolutionUnit.Closed;
		}

		public void LoadArtistInfo(ArtistInfo artistInfo)
		{
			ArtistName_TextBox.Text = artistInfo.GetArtistName();
			ArtistCopyright_TextBox.Text = artistInfo.GetArtistCopyright();
			AddArtistInfo_CheckBox.Checked = artistInfo.GetAddArtistInfo();
			ArtistName_TextBox.Enabled = ArtistCopyright_TextBox.Enabled = AddArtistInfo_CheckBox.Checked;
		}

		public void SaveArtistInfo(ArtistInfo artistInfo)
		{
			artistInfo.SetArtistName(ArtistName_TextBox.Text);
			artistInfo.SetArtistCopyright(ArtistCopyright_TextBox.Text);
			artistInfo.SetAddArtistInfo(AddArtistInfo_CheckBox.Checked);
		}
	}
}

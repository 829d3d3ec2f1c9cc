using System.Drawing;
using System.Windows.Forms;
using OloLocalize;
using App.Color;

namespace App.Presets
{
	/// <summary>
	/// External editor preferences: the program started by File › Export To, and whether the image
	/// is handed over as TIFF or JPEG.
	/// </summary>
	internal class cExternalEditorPrefsControl : UserControl
	{
		public TextBox EditorPath_TextBox;

		public ComboBox FileType_ComboBox;

		public cExternalEditorPrefsControl()
		{
			TableLayoutPanel table = ExportOptionsControl.CreateTable(this, 3);
			EditorPath_TextBox = new TextBox();
			Button browse = new Button();
			browse.Text = "...";
			browse.Size = new Size(30, 23);
			browse.Click += OnBrowseClick;
			table.Controls.Add(browse, 2, 0);
			ExportOptionsControl.AddRow(table, Translations._("Program:"), EditorPath_TextBox);
			// The item index is the ExportFileType value: 0 TIFF, 1 JPEG.
			FileType_ComboBox = ExportOptionsControl.AddComboBox(table, Translations._("File type:"), "TIFF", "JPEG");
			Size = new Size(420, 64);
		}

		private void OnBrowseClick(object sender, System.EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = Translations._("Programs") + " (*.exe)|*.exe|" + Translations._("All files") + " (*.*)|*.*";
				dialog.FileName = EditorPath_TextBox.Text;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					EditorPath_TextBox.Text = dialog.FileName;
				}
			}
		}

		public void LoadSettings(ExternalEditorSettings settings)
		{
			EditorPath_TextBox.Text = settings.EditorPath;
			FileType_ComboBox.SelectedIndex = (int)settings.ExportFileType;
		}

		public void SaveSettings(ExternalEditorSettings settings)
		{
			settings.EditorPath = EditorPath_TextBox.Text;
			settings.ExportFileType = (ExternalEditorExportFileType)FileType_ComboBox.SelectedIndex;
		}
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;
using OloLocalize;
using App.Color;

namespace App.Presets
{
	/// <summary>
	/// Batch settings: source folder and file type, images per set, alignment and deghosting, an
	/// optional preset, destination folder, output format with its export settings, and pausing
	/// after each set. The values are exchanged with BatchRunner through the Get/Set pairs.
	/// </summary>
	internal class cBatchControl : UserControl
	{
		public cJpegExportControl jpegExportControl;

		public cTiffExportControl tiffExportControl;

		private TableLayoutPanel table;

		private TextBox sourceDirectory;

		private ComboBox sourceFileType;

		private NumericUpDown imagesPerSet;

		private CheckBox autoAlign;

		private ComboBox deghostMode;

		private CheckBox usePreset;

		private ComboBox preset;

		private TextBox destinationDirectory;

		private ComboBox saveFormat;

		private CheckBox pauseAfterEach;

		public cBatchControl()
		{
			table = ExportOptionsControl.CreateTable(this, 3);
			sourceDirectory = AddFolderRow(Translations._("Source folder:"));
			// The item index is the BatchRunner source file type value.
			sourceFileType = AddComboBox(Translations._("File type:"), Translations._("All images (JPEG, TIFF, RAW)"), "JPEG", "TIFF", Translations._("RAW"), "Radiance", "OpenEXR");
			imagesPerSet = new NumericUpDown();
			imagesPerSet.Minimum = 1;
			imagesPerSet.Maximum = 99;
			imagesPerSet.ValueChanged += OnChanged;
			AddRow(Translations._("Images per set:"), imagesPerSet);
			autoAlign = AddCheckBox(Translations._("Align images"));
			deghostMode = AddComboBox(Translations._("Deghosting:"), Translations._("None"), Translations._("Normal"), Translations._("Strong"));
			usePreset = AddCheckBox(Translations._("Apply preset"));
			preset = AddComboBox(Translations._("Preset:"));
			destinationDirectory = AddFolderRow(Translations._("Destination folder:"));
			saveFormat = AddComboBox(Translations._("Save as:"), "JPEG", "TIFF");
			pauseAfterEach = AddCheckBox(Translations._("Pause after each set"));
			jpegExportControl = new cJpegExportControl();
			tiffExportControl = new cTiffExportControl();
			int exportHeight = Math.Max(jpegExportControl.Height, tiffExportControl.Height);
			Panel exportPanel = new Panel();
			exportPanel.Dock = DockStyle.Fill;
			exportPanel.Controls.Add(jpegExportControl);
			exportPanel.Controls.Add(tiffExportControl);
			jpegExportControl.Dock = DockStyle.Fill;
			tiffExportControl.Dock = DockStyle.Fill;
			table.Controls.Add(exportPanel, 0, table.RowCount);
			table.SetColumnSpan(exportPanel, 3);
			table.RowCount++;
			table.RowStyles.Add(new RowStyle(SizeType.Absolute, exportHeight));
			Size = new Size(460, (table.RowCount - 1) * 29 + exportHeight + 6);
		}

		private void AddRow(string label, Control control)
		{
			ExportOptionsControl.AddRow(table, label, control);
		}

		private ComboBox AddComboBox(string label, params string[] items)
		{
			ComboBox comboBox = ExportOptionsControl.AddComboBox(table, label, items);
			comboBox.SelectedIndexChanged += OnChanged;
			return comboBox;
		}

		private CheckBox AddCheckBox(string text)
		{
			CheckBox checkBox = new CheckBox();
			checkBox.Text = text;
			checkBox.CheckedChanged += OnChanged;
			AddRow(null, checkBox);
			return checkBox;
		}

		private TextBox AddFolderRow(string label)
		{
			TextBox textBox = new TextBox();
			Button browse = new Button();
			browse.Text = "...";
			browse.Size = new Size(30, 23);
			browse.Click += delegate
			{
				using (FolderBrowserDialog dialog = new FolderBrowserDialog())
				{
					dialog.SelectedPath = textBox.Text;
					if (dialog.ShowDialog(this) == DialogResult.OK)
					{
						textBox.Text = dialog.SelectedPath;
					}
				}
			};
			table.Controls.Add(browse, 2, table.RowCount);
			AddRow(label, textBox);
			return textBox;
		}

		private void OnChanged(object sender, EventArgs e)
		{
			RefreshControls();
		}

		/// <summary>
		/// Fills the preset list and enables what the current choices use: HDR files form sets of
		/// one, alignment and deghosting need several images, and only the export settings of the
		/// chosen format are shown.
		/// </summary>
		public void RefreshControls()
		{
			PresetManager presets = MainApplication.GetInstance().GetPresetManager();
			if (preset.Items.Count != presets.Count)
			{
				int selected = preset.SelectedIndex;
				preset.Items.Clear();
				for (int i = 0; i < presets.Count; i++)
				{
					preset.Items.Add(presets.GetPreset(i).GetDisplayName());
				}
				preset.SelectedIndex = (selected >= 0 && selected < preset.Items.Count) ? selected : ((preset.Items.Count > 0) ? 0 : -1);
			}
			bool hdrFiles = sourceFileType.SelectedIndex == 4 || sourceFileType.SelectedIndex == 5;
			imagesPerSet.Enabled = !hdrFiles;
			autoAlign.Enabled = deghostMode.Enabled = !hdrFiles && imagesPerSet.Value > 1;
			usePreset.Enabled = preset.Items.Count > 0;
			if (!usePreset.Enabled)
			{
				usePreset.Checked = false;
			}
			preset.Enabled = usePreset.Checked;
			jpegExportControl.Visible = saveFormat.SelectedIndex == 0;
			tiffExportControl.Visible = saveFormat.SelectedIndex == 1;
		}

		public string GetSourceDirectory()
		{
			return sourceDirectory.Text;
		}

		public void SetSourceDirectory(string value)
		{
			sourceDirectory.Text = value;
		}

		public int GetSourceFileType()
		{
			return sourceFileType.SelectedIndex;
		}

		public void SetSourceFileType(int value)
		{
			sourceFileType.SelectedIndex = value;
		}

		public int GetImagesPerSet()
		{
			return (int)imagesPerSet.Value;
		}

		public void SetImagesPerSet(int value)
		{
			imagesPerSet.Value = value;
		}

		public bool GetAutoAlign()
		{
			return autoAlign.Checked;
		}

		public void SetAutoAlign(bool value)
		{
			autoAlign.Checked = value;
		}

		public int GetDeghostMode()
		{
			return deghostMode.SelectedIndex;
		}

		public void SetDeghostMode(int value)
		{
			deghostMode.SelectedIndex = value;
		}

		public bool GetUsePreset()
		{
			return usePreset.Checked;
		}

		public void SetUsePreset(bool value)
		{
			usePreset.Checked = value;
		}

		public ProjectPreset GetSelectedPreset()
		{
			return (preset.SelectedIndex >= 0) ? MainApplication.GetInstance().GetPresetManager().GetPreset(preset.SelectedIndex) : null;
		}

		public string GetDestinationDirectory()
		{
			return destinationDirectory.Text;
		}

		public void SetDestinationDirectory(string value)
		{
			destinationDirectory.Text = value;
		}

		public int GetSaveFormat()
		{
			return saveFormat.SelectedIndex;
		}

		public void SetSaveFormat(int value)
		{
			saveFormat.SelectedIndex = value;
		}

		public bool GetPauseAfterEach()
		{
			return pauseAfterEach.Checked;
		}

		public void SetPauseAfterEach(bool value)
		{
			pauseAfterEach.Checked = value;
		}
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;
using OloLocalize;
using App.Color;

namespace App.Presets
{
	/// <summary>
	/// Display colour profile: the monitor's profile, an ICC file or sRGB. Each choice is written
	/// straight into the settings, and the result of loading it (or its error) is shown below.
	/// </summary>
	internal class cDisplayColorSpaceControl : UserControl
	{
		private DisplayColorProfileSettings settings;

		public RadioButton Monitor_RadioButton;

		public RadioButton IccFile_RadioButton;

		public RadioButton Standard_RadioButton;

		public TextBox IccFile_TextBox;

		public Label Status_Label;

		public cDisplayColorSpaceControl(DisplayColorProfileSettings settings)
		{
			this.settings = settings;
			TableLayoutPanel table = ExportOptionsControl.CreateTable(this, 3);
			// The radio buttons stand in the order of the DisplayColorSpaceMode values 0, 1, 2.
			Monitor_RadioButton = AddRadioButton(table, Translations._("Use the monitor profile"));
			IccFile_RadioButton = AddRadioButton(table, Translations._("Use this ICC profile:"));
			IccFile_TextBox = new TextBox();
			Button browse = new Button();
			browse.Text = "...";
			browse.Size = new Size(30, 23);
			browse.Click += OnBrowseClick;
			table.Controls.Add(browse, 2, table.RowCount);
			ExportOptionsControl.AddRow(table, null, IccFile_TextBox);
			Standard_RadioButton = AddRadioButton(table, "sRGB");
			Status_Label = new Label();
			Status_Label.AutoEllipsis = true;
			ExportOptionsControl.AddRow(table, null, Status_Label);
			table.SetColumnSpan(Status_Label, 2);
			IccFile_TextBox.Text = settings.IccFileName;
			IccFile_TextBox.TextChanged += OnChanged;
			RadioButton[] buttons = { Monitor_RadioButton, IccFile_RadioButton, Standard_RadioButton };
			buttons[(int)settings.ColorSpaceMode].Checked = true;
			foreach (RadioButton button in buttons)
			{
				button.CheckedChanged += OnChanged;
			}
			Size = new Size(420, 5 * 29 + 6);
			UpdateStatus();
		}

		private static RadioButton AddRadioButton(TableLayoutPanel table, string text)
		{
			RadioButton button = new RadioButton();
			button.Text = text;
			ExportOptionsControl.AddRow(table, null, button);
			table.SetColumnSpan(button, 2);
			return button;
		}

		private void OnBrowseClick(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = new IccFileDescriptor().BuildFilter();
				dialog.FileName = IccFile_TextBox.Text;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					IccFile_TextBox.Text = dialog.FileName;
					IccFile_RadioButton.Checked = true;
				}
			}
		}

		private void OnChanged(object sender, EventArgs e)
		{
			settings.IccFileName = IccFile_TextBox.Text;
			settings.ColorSpaceMode = Monitor_RadioButton.Checked ? DisplayColorSpaceMode.Value0 : (IccFile_RadioButton.Checked ? DisplayColorSpaceMode.Value1 : DisplayColorSpaceMode.Value2);
			UpdateStatus();
		}

		private void UpdateStatus()
		{
			IccFile_TextBox.Enabled = IccFile_RadioButton.Checked;
			if (settings.HasError)
			{
				Status_Label.ForeColor = System.Drawing.Color.Red;
				Status_Label.Text = settings.ErrorMessage;
			}
			else
			{
				Status_Label.ForeColor = SystemColors.ControlText;
				Status_Label.Text = Monitor_RadioButton.Checked ? settings.MonitorIccPath : Translations._("Profile loaded.");
			}
		}
	}
}

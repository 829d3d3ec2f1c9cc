using System.Drawing;
using System.Windows.Forms;
using App.Ui;
using OloLocalize;

namespace App.Presets
{
	/// <summary>
	/// Content of the new/edit preset dialog: the preset's name and category.
	/// </summary>
	internal class cProjectPresetEditControl : UserControl
	{
		private Label Name_Label;

		private TextBox Name_TextBox;

		private Label Category_Label;

		private ComboBox Category_ComboBox;

		public cProjectPresetEditControl()
		{
			Name_Label = new Label();
			Name_TextBox = new TextBox();
			Category_Label = new Label();
			Category_ComboBox = new ComboBox();
			SuspendLayout();
			Name_Label.AutoSize = true;
			Name_Label.Location = new Point(3, 9);
			Name_Label.Text = Translations._("Name:");
			Name_TextBox.Location = new Point(90, 6);
			Name_TextBox.Size = new Size(220, 20);
			Name_TextBox.TabIndex = 0;
			Category_Label.AutoSize = true;
			Category_Label.Location = new Point(3, 38);
			Category_Label.Text = Translations._("Category:");
			Category_ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			Category_ComboBox.Location = new Point(90, 35);
			Category_ComboBox.Size = new Size(220, 21);
			Category_ComboBox.TabIndex = 1;
			// The same 13 categories, in the same order, as the category entries of the preset filter.
			Category_ComboBox.Items.AddRange(new object[]
			{
				Translations._p("Preset Category", "Default"), Translations._p("Preset Category", "Natural"), Translations._p("Preset Category", "Surrealistic"), Translations._p("Preset Category", "Artistic"), Translations._p("Preset Category", "Black & White"), Translations._p("Preset Category", "Special FX"), Translations._p("Preset Category", "Single RAW"), Translations._p("Preset Category", "Landscape"), Translations._p("Preset Category", "Architecture"), Translations._p("Preset Category", "Interior"), Translations._p("Preset Category", "Portrait"), Translations._p("Preset Category", "Sport"), Translations._p("Preset Category", "Night")
			});
			Controls.Add(Name_Label);
			Controls.Add(Name_TextBox);
			Controls.Add(Category_Label);
			Controls.Add(Category_ComboBox);
			Size = new Size(320, 64);
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>Shows the preset's values.</summary>
		public void LoadValues(ProjectPreset preset)
		{
			Name_TextBox.Text = preset.GetDisplayName();
			Category_ComboBox.SelectedIndex = (int)preset.GetCategory();
		}

		/// <summary>Stores the edited values into the preset.</summary>
		public void SaveValues(ProjectPreset preset)
		{
			preset.SetName(Name_TextBox.Text);
			// The stored name is shown from now on, not a translated factory name.
			preset.SetDisplayName(null);
			preset.SetCategory((ProjectPresetCategory)Category_ComboBox.SelectedIndex);
		}
	}
}

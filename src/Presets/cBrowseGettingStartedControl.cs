using System.Drawing;
using System.Windows.Forms;
using ImageAssets;

namespace App.Presets
{
	/// <summary>
	/// Content of the getting-started dialog: the picture that shows how to create a new project,
	/// and a box to not show the dialog again.
	/// </summary>
	internal class cBrowseGettingStartedControl : UserControl
	{
		public CheckBox _DoNotShowAgainCheckBox;

		public cBrowseGettingStartedControl()
		{
			PictureBox picture = new PictureBox();
			picture.Dock = DockStyle.Fill;
			picture.SizeMode = PictureBoxSizeMode.Zoom;
			picture.Image = ImageResources.GetGettingStartedImage();
			_DoNotShowAgainCheckBox = new CheckBox();
			_DoNotShowAgainCheckBox.Dock = DockStyle.Bottom;
			_DoNotShowAgainCheckBox.Text = OloLocalize.Translations._( "Do not show this again");
			Controls.Add( picture);
			Controls.Add( _DoNotShowAgainCheckBox);
			Size = new Size( 480, 320);
		}
	}
}

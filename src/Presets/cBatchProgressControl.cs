using System.Drawing;
using System.Windows.Forms;

namespace App.Presets
{
	/// <summary>
	/// The batch panel of the main window: the progress of the whole batch (0 to 1000) and the
	/// buttons to continue after a pause, skip the current set or cancel the batch.
	/// </summary>
	internal class cBatchProgressControl : UserControl
	{
		public ProgressBar Batch_ProgressBar;
		public Button Continue_Button;
		public Button Skip_Button;
		public Button Cancel_Button;

		public cBatchProgressControl()
		{
			Panel barPanel = new Panel();
			barPanel.Dock = DockStyle.Fill;
			barPanel.Padding = new Padding( 10, 25, 10, 25);
			Batch_ProgressBar = new ProgressBar();
			Batch_ProgressBar.Dock = DockStyle.Fill;
			Batch_ProgressBar.Maximum = 1000;
			barPanel.Controls.Add( Batch_ProgressBar);
			FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
			buttonPanel.Dock = DockStyle.Right;
			buttonPanel.FlowDirection = FlowDirection.RightToLeft;
			buttonPanel.Padding = new Padding( 0, 22, 6, 0);
			buttonPanel.Width = 270;
			Cancel_Button = AddButton( buttonPanel, OloLocalize.Translations._p( "Dialog button", "Cancel"));
			Skip_Button = AddButton( buttonPanel, OloLocalize.Translations._p( "Dialog button", "Skip"));
			Continue_Button = AddButton( buttonPanel, OloLocalize.Translations._p( "Dialog button", "Continue"));
			Controls.Add( barPanel);
			Controls.Add( buttonPanel);
			Size = new Size( 984, 75);
		}

		private static Button AddButton( FlowLayoutPanel panel, string text)
		{
			Button button = new Button();
			button.Size = new Size( 80, 25);
			button.Text = text;
			button.Enabled = false;
			button.UseVisualStyleBackColor = true;
			panel.Controls.Add( button);
			return button;
		}
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Ui
{
	/// <summary>
	/// Content of a message dialog: one wrapped text. The control takes the size its text needs,
	/// at most 420 pixels wide.
	/// </summary>
	internal class cMessageControl : UserControl
	{
		public Label Message_Label;

		public cMessageControl()
		{
			Message_Label = new Label();
			Message_Label.Dock = DockStyle.Fill;
			Message_Label.TextChanged += new EventHandler( Message_Label_TextChanged);
			Controls.Add( Message_Label);
			Size = new Size( 280, 30);
		}

		private void Message_Label_TextChanged( object sender, EventArgs e)
		{
			Size size = TextRenderer.MeasureText( Message_Label.Text, Message_Label.Font, new Size( 420, 0), TextFormatFlags.WordBreak);
			Size = new Size( Math.Max( size.Width + 8, 280), Math.Max( size.Height + 8, 30));
		}
	}
}

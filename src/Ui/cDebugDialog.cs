using System.Drawing;
using System.Windows.Forms;

namespace App.Ui
{
	/// <summary>
	/// Shows a long diagnostic text (a report) in a resizable window.
	/// </summary>
	internal class cDebugDialog : cOloDialog
	{
		private TextBox textBox;

		public cDebugDialog()
		{
			textBox = new TextBox();
			textBox.Multiline = true;
			textBox.ReadOnly = true;
			textBox.ScrollBars = ScrollBars.Both;
			textBox.WordWrap = false;
			textBox.Font = new Font( FontFamily.GenericMonospace, 9f);
			textBox.Size = new Size( 640, 400);
			SetContent( textBox);
			SetResizable( true);
		}

		public void SetText( string text)
		{
			textBox.Text = text;
		}

		public void SetCaption( string caption)
		{
			SetTitle( caption);
		}
	}
}

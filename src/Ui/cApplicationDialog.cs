using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Ui
{
	/// <summary>
	/// Dialog with a caption, a content (a control or a text) and up to three buttons with their
	/// own texts. GetPressedButton gives the index of the button pressed; closing the window counts
	/// as the cancel button.
	/// </summary>
	internal class cApplicationDialog : cOloDialog
	{
		private int pressed;

		public cApplicationDialog( string caption, Control content, string message, string button1, string button2, string button3, int defaultButton, int cancelButton)
		{
			Setup( caption, null, message, content, new string[] { button1, button2, button3 }, defaultButton, cancelButton);
		}

		public cApplicationDialog( Icon icon, string caption, string text, string button1, string button2, string button3, Control extra, int defaultButton, int cancelButton)
		{
			cMessageControl messageControl = new cMessageControl();
			messageControl.Message_Label.Text = text;
			Setup( caption, icon, null, extra ?? messageControl, new string[] { button1, button2, button3 }, defaultButton, cancelButton);
		}

		private void Setup( string caption, Icon icon, string message, Control content, string[] texts, int defaultButton, int cancelButton)
		{
			SetTitle( caption);
			SetIcon( icon);
			SetMessage( message);
			SetContent( content);
			Button[] buttons = { Button1, Button2, Button3 };
			for( int i = 0; i < buttons.Length; i++) {
				int index = i;
				buttons[i].Visible = texts[i] != null;
				buttons[i].Text = texts[i];
				buttons[i].DialogResult = DialogResult.OK;
				buttons[i].Click += delegate( object sender, EventArgs e) { pressed = index; };
			}
			AcceptButton = buttons[defaultButton];
			CancelButton = buttons[cancelButton];
			pressed = cancelButton;
		}

		public int GetPressedButton()
		{
			return pressed;
		}
	}
}

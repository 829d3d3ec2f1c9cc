using System.Drawing;
using System.Windows.Forms;

namespace App.Ui
{
	/// <summary>
	/// Base modal dialog: a heading with an icon at the top, a hosted content control in the
	/// middle and up to three buttons at the bottom (Button1 leftmost). The dialog takes its size
	/// from the content control.
	/// </summary>
	internal class cOloDialog : Form
	{
		private Panel headerPanel;
		private Label messageLabel;
		private Panel contentPanel;
		private FlowLayoutPanel buttonPanel;
		private Control content;
		private Icon icon;

		public Button Button1 { get; private set; }
		public Button Button2 { get; private set; }
		public Button Button3 { get; private set; }

		public cOloDialog()
		{
			headerPanel = new Panel();
			headerPanel.Dock = DockStyle.Top;
			headerPanel.Height = 48;
			headerPanel.Padding = new Padding( 10, 0, 10, 0);
			headerPanel.BackColor = SystemColors.Window;
			headerPanel.Paint += new PaintEventHandler( HeaderPanel_Paint);
			messageLabel = new Label();
			messageLabel.Font = new Font( Font, FontStyle.Bold);
			messageLabel.TextAlign = ContentAlignment.MiddleLeft;
			messageLabel.AutoEllipsis = true;
			messageLabel.Dock = DockStyle.Fill;
			headerPanel.Controls.Add( messageLabel);
			contentPanel = new Panel();
			contentPanel.Dock = DockStyle.Fill;
			contentPanel.Padding = new Padding( 10);
			buttonPanel = new FlowLayoutPanel();
			buttonPanel.Dock = DockStyle.Bottom;
			buttonPanel.FlowDirection = FlowDirection.RightToLeft;
			buttonPanel.Height = 40;
			buttonPanel.Padding = new Padding( 6);
			Button3 = AddButton();
			Button2 = AddButton();
			Button1 = AddButton();
			Controls.Add( contentPanel);
			Controls.Add( buttonPanel);
			Controls.Add( headerPanel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size( 300, 140);
			SetButtons( DialogButtons.Value0);
		}

		private Button AddButton()
		{
			Button button = new Button();
			button.Size = new Size( 80, 25);
			button.UseVisualStyleBackColor = true;
			buttonPanel.Controls.Add( button);
			return button;
		}

		/// <summary>
		/// Value0 OK, Value1 Cancel, Value2 OK/Cancel, Value3 Yes/No/Cancel, Value4 Yes/No. The
		/// first button is the accept button, the last one the cancel button.
		/// </summary>
		public void SetButtons( DialogButtons buttons)
		{
			string ok = OloLocalize.Translations._p( "Dialog button", "OK");
			string cancel = OloLocalize.Translations._p( "Dialog button", "Cancel");
			string yes = OloLocalize.Translations._p( "Dialog button", "Yes");
			string no = OloLocalize.Translations._p( "Dialog button", "No");
			string[] texts;
			DialogResult[] results;
			switch( buttons) {
				case DialogButtons.Value1: texts = new string[] { cancel }; results = new DialogResult[] { DialogResult.Cancel }; break;
				case DialogButtons.Value2: texts = new string[] { ok, cancel }; results = new DialogResult[] { DialogResult.OK, DialogResult.Cancel }; break;
				case DialogButtons.Value3: texts = new string[] { yes, no, cancel }; results = new DialogResult[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
				case DialogButtons.Value4: texts = new string[] { yes, no }; results = new DialogResult[] { DialogResult.Yes, DialogResult.No }; break;
				default: texts = new string[] { ok }; results = new DialogResult[] { DialogResult.OK }; break;
			}
			Button[] all = { Button1, Button2, Button3 };
			for( int i = 0; i < all.Length; i++) {
				all[i].Visible = i < results.Length;
				if( i < results.Length) {
					all[i].Text = texts[i];
					all[i].DialogResult = results[i];
				}
			}
			AcceptButton = Button1;
			CancelButton = all[results.Length - 1];
		}

		public Control GetContent()
		{
			return content;
		}

		/// <summary>
		/// The dialog is sized so the content control keeps the size it has now.
		/// </summary>
		public void SetContent( Control control)
		{
			contentPanel.Controls.Clear();
			content = control;
			if( control == null) {
				return;
			}
			Size size = control.Size;
			ClientSize = new Size( System.Math.Max( size.Width + 20, 300), size.Height + 20 + headerPanel.Height + buttonPanel.Height);
			control.Dock = DockStyle.Fill;
			contentPanel.Controls.Add( control);
		}

		/// <summary>
		/// Value1 error, Value2 information, Value3 question, Value4 warning; any other value shows
		/// no icon.
		/// </summary>
		public void SetIcon( DialogIcon dialogIcon)
		{
			switch( dialogIcon) {
				case DialogIcon.Value1: SetIcon( SystemIcons.Error); break;
				case DialogIcon.Value2: SetIcon( SystemIcons.Information); break;
				case DialogIcon.Value3: SetIcon( SystemIcons.Question); break;
				case DialogIcon.Value4: SetIcon( SystemIcons.Warning); break;
				default: SetIcon( null); break;
			}
		}

		protected void SetIcon( Icon newIcon)
		{
			icon = newIcon;
			headerPanel.Padding = new Padding( (icon != null) ? 52 : 10, 0, 10, 0);
			headerPanel.Invalidate();
		}

		public void SetMessage( string message)
		{
			messageLabel.Text = message;
		}

		public void SetTitle( string title)
		{
			Text = title;
		}

		public void SetResizable( bool resizable)
		{
			FormBorderStyle = resizable ? FormBorderStyle.Sizable : FormBorderStyle.FixedDialog;
		}

		private void HeaderPanel_Paint( object sender, PaintEventArgs e)
		{
			if( icon != null) {
				e.Graphics.DrawIcon( icon, new Rectangle( 10, 8, 32, 32));
			}
		}
	}
}

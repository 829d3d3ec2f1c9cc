using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace App.Ui
{
	/// <summary>
	/// A link whose text is a web address; a click can open it in the browser. It can show an
	/// image, and another one while the mouse is over it.
	/// </summary>
	internal class WebLinkControl : LinkLabel
	{
		private bool openOnClick;
		private Image image;
		private Image hoverImage;

		/// <summary>
		/// Opens the address in the browser when the link is clicked.
		/// </summary>
		public void SetOpenOnClick( bool open)
		{
			openOnClick = open;
		}

		public void SetImage( object newImage)
		{
			image = newImage as Image;
			Image = image;
		}

		/// <summary>
		/// Underlines the link always, or only while the mouse is over it.
		/// </summary>
		public void SetAlwaysUnderline( bool alwaysUnderline)
		{
			LinkBehavior = alwaysUnderline ? LinkBehavior.AlwaysUnderline : LinkBehavior.HoverUnderline;
		}

		public void SetHoverImage( object newHoverImage)
		{
			hoverImage = newHoverImage as Image;
		}

		protected override void OnMouseEnter( System.EventArgs e)
		{
			base.OnMouseEnter( e);
			Image = hoverImage ?? image;
		}

		protected override void OnMouseLeave( System.EventArgs e)
		{
			base.OnMouseLeave( e);
			Image = image;
		}

		protected override void OnLinkClicked( LinkLabelLinkClickedEventArgs e)
		{
			base.OnLinkClicked( e);
			if( openOnClick) {
				Process.Start( Text.Contains( "://") ? Text : "http://" + Text);
			}
		}
	}
}

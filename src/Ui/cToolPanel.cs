using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Ui
{
	/// <summary>
	/// Tool panel of the edit room (Info, Timeline, Presets): a header with a title that
	/// collapses or expands the body panel below it when clicked.
	/// </summary>
	internal class cToolPanel : UserControl
	{
		private ContentPanel content;

		private Label header;

		private string title;

		private bool collapsed;

		private bool showImage;

		private Image expandedImage;

		private Image collapsedImage;

		private Size expandedSize;

		private EventHandler toggled;

		public cToolPanel()
		{
			content = new ContentPanel();
			content.Dock = DockStyle.Fill;
			header = new Label();
			header.Dock = DockStyle.Top;
			header.Height = 22;
			header.TextAlign = ContentAlignment.MiddleLeft;
			header.ImageAlign = ContentAlignment.MiddleRight;
			header.BackColor = ThemeColors.ItemBackColor;
			header.ForeColor = ThemeColors.PanelForeColor;
			header.Cursor = Cursors.Hand;
			header.Click += new EventHandler(Header_Click);
			// The body is added first, so the header docks at the top before the body fills the rest.
			Controls.Add(content);
			Controls.Add(header);
		}

		/// <summary>
		/// The body panel that holds the panel's controls.
		/// </summary>
		public ContentPanel GetContent()
		{
			return content;
		}

		public bool IsCollapsed()
		{
			return collapsed;
		}

		/// <summary>
		/// Collapses (hides the body) or expands the panel and tells the toggled handlers. A panel
		/// that is not docked to fill its parent also shrinks to its header.
		/// </summary>
		public void SetCollapsed(bool value)
		{
			if (collapsed == value)
			{
				return;
			}
			collapsed = value;
			content.Visible = !value;
			if (Dock != DockStyle.Fill)
			{
				Height = value ? GetHeaderHeight() : expandedSize.Height;
			}
			UpdateHeader();
			if (toggled != null)
			{
				toggled(this, EventArgs.Empty);
			}
		}

		public void SetTitle(string text)
		{
			title = text;
			UpdateHeader();
		}

		/// <summary>
		/// Whether the header shows its image (the expanded or the collapsed one, by state).
		/// </summary>
		public void SetShowImage(bool value)
		{
			showImage = value;
			UpdateHeader();
		}

		public void SetExpandedImage(Image image)
		{
			expandedImage = image;
			UpdateHeader();
		}

		public void SetCollapsedImage(Image image)
		{
			collapsedImage = image;
			UpdateHeader();
		}

		public void AddToggled(EventHandler handler)
		{
			toggled += handler;
		}

		/// <summary>
		/// The height of the collapsed panel: its header.
		/// </summary>
		public int GetHeaderHeight()
		{
			return header.Height;
		}

		/// <summary>
		/// The size of the expanded panel. The designers place the body's anchored controls for
		/// this size, so the body takes it before their anchors are taken again.
		/// </summary>
		public virtual void SetExpandedSize(Size size)
		{
			expandedSize = size;
			if (!collapsed)
			{
				Size = size;
			}
			content.Size = new Size(size.Width, size.Height - header.Height);
			foreach (Control control in content.Controls)
			{
				AnchorStyles anchor = control.Anchor;
				control.Anchor = AnchorStyles.Top | AnchorStyles.Left;
				control.Anchor = anchor;
			}
		}

		private void Header_Click(object sender, EventArgs e)
		{
			SetCollapsed(!collapsed);
		}

		private void UpdateHeader()
		{
			header.Text = (collapsed ? "+ " : "- ") + title;
			header.Image = showImage ? (collapsed ? collapsedImage : expandedImage) : null;
		}
	}

	/// <summary>
	/// Body panel of a cToolPanel.
	/// </summary>
	internal class ContentPanel : Panel
	{
		public void SetLeftPadding(int value)
		{
			Padding = new Padding(value, Padding.Top, Padding.Right, Padding.Bottom);
		}

		public void SetRightPadding(int value)
		{
			Padding = new Padding(Padding.Left, Padding.Top, value, Padding.Bottom);
		}

		public void SetTopPadding(int value)
		{
			Padding = new Padding(Padding.Left, value, Padding.Right, Padding.Bottom);
		}

		public void SetBottomPadding(int value)
		{
			Padding = new Padding(Padding.Left, Padding.Top, Padding.Right, value);
		}
	}
}

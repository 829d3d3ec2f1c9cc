using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Ui
{
	/// <summary>
	/// Tool panel of the edit room (Info, Timeline, Presets): a header with a title that
	/// collapses or expands the body panel below it when clicked.
	/// </summary>
	internal class Control2 : UserControl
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

		public Control2()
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
		public ContentPanel method_3()
		{
			return content;
		}

		public bool method_4()
		{
			return collapsed;
		}

		/// <summary>
		/// Collapses (hides the body) or expands the panel and tells the toggled handlers. A panel
		/// that is not docked to fill its parent also shrinks to its header.
		/// </summary>
		public void method_5(bool value)
		{
			if (collapsed == value)
			{
				return;
			}
			collapsed = value;
			content.Visible = !value;
			if (Dock != DockStyle.Fill)
			{
				Height = value ? method_13() : expandedSize.Height;
			}
			UpdateHeader();
			if (toggled != null)
			{
				toggled(this, EventArgs.Empty);
			}
		}

		public void method_6(string text)
		{
			title = text;
			UpdateHeader();
		}

		/// <summary>
		/// Whether the header shows its image (method_8 while expanded, method_9 while collapsed).
		/// </summary>
		public void method_7(bool value)
		{
			showImage = value;
			UpdateHeader();
		}

		public void method_8(Image image)
		{
			expandedImage = image;
			UpdateHeader();
		}

		public void method_9(Image image)
		{
			collapsedImage = image;
			UpdateHeader();
		}

		public void method_10(EventHandler handler)
		{
			toggled += handler;
		}

		/// <summary>
		/// The height of the collapsed panel: its header.
		/// </summary>
		public int method_13()
		{
			return header.Height;
		}

		/// <summary>
		/// The size of the expanded panel. The designers place the body's anchored controls for
		/// this size, so the body takes it before their anchors are taken again.
		/// </summary>
		public virtual void vmethod_2(Size size)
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
			method_5(!collapsed);
		}

		private void UpdateHeader()
		{
			header.Text = (collapsed ? "+ " : "- ") + title;
			header.Image = showImage ? (collapsed ? collapsedImage : expandedImage) : null;
		}
	}

	/// <summary>
	/// Body panel of a Control2; method_0 to method_3 set its left, right, top and bottom padding.
	/// </summary>
	internal class ContentPanel : Panel
	{
		public void method_0(int value)
		{
			Padding = new Padding(value, Padding.Top, Padding.Right, Padding.Bottom);
		}

		public void method_1(int value)
		{
			Padding = new Padding(Padding.Left, Padding.Top, value, Padding.Bottom);
		}

		public void method_2(int value)
		{
			Padding = new Padding(Padding.Left, value, Padding.Right, Padding.Bottom);
		}

		public void method_3(int value)
		{
			Padding = new Padding(Padding.Left, Padding.Top, Padding.Right, value);
		}
	}
}

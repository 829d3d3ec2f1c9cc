using System;
using System.Drawing;
using System.Windows.Forms;
using OloLocalize;

namespace App.Ui
{
	/// <summary>
	/// The timeline of the history panel: one marker per history level from left to right,
	/// versions drawn square, the current level highlighted and commented levels marked with a
	/// dot. Clicking a marker moves to that level; its context menu edits the comment or removes a
	/// version, and hovering shows the level's details.
	/// </summary>
	internal class cHistoryControl : UserControl
	{
		private const int Inset = 10;

		private const int Radius = 5;

		private HistoryManager timeline;

		private ToolTip toolTip;

		private ContextMenuStrip levelMenu;

		private ToolStripMenuItem removeItem;

		private int hoverIndex = -1;

		private int menuIndex = -1;

		public cHistoryControl()
		{
			DoubleBuffered = true;
			BackColor = ThemeColors.PanelBackground;
			toolTip = new ToolTip();
			levelMenu = new ContextMenuStrip();
			levelMenu.Items.Add(Translations._("Comment..."), null, new EventHandler(CommentItem_Click));
			removeItem = new ToolStripMenuItem(Translations._("Remove version"), null, new EventHandler(RemoveItem_Click));
			levelMenu.Items.Add(removeItem);
		}

		/// <summary>
		/// Binds the timeline to a history; null shows an empty timeline.
		/// </summary>
		public void SetHistory(HistoryManager history)
		{
			if (timeline != null)
			{
				timeline.RemoveChangedListener(new EventHandler(Timeline_Changed));
			}
			timeline = history;
			if (timeline != null)
			{
				timeline.AddChangedListener(new EventHandler(Timeline_Changed));
			}
			hoverIndex = -1;
			Invalidate();
		}

		private void Timeline_Changed(object sender, EventArgs e)
		{
			Invalidate();
		}

		private int LevelX(int index)
		{
			int count = timeline.LevelCount;
			if (count < 2)
			{
				return Inset;
			}
			return Inset + index * (Width - 2 * Inset) / (count - 1);
		}

		private int LevelAt(Point point)
		{
			if (timeline == null)
			{
				return -1;
			}
			for (int i = timeline.LevelCount - 1; i >= 0; i--)
			{
				if (Math.Abs(point.X - LevelX(i)) <= Radius + 2 && Math.Abs(point.Y - Height / 2) <= Radius + 6)
				{
					return i;
				}
			}
			return -1;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (timeline == null)
			{
				return;
			}
			Graphics g = e.Graphics;
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			int y = Height / 2;
			int count = timeline.LevelCount;
			using (Pen line = new Pen(ThemeColors.BorderColor))
			using (Brush normal = new SolidBrush(ThemeColors.PanelForeColor))
			using (Brush current = new SolidBrush(System.Drawing.Color.Orange))
			{
				g.DrawLine(line, Inset, y, LevelX(count - 1), y);
				for (int i = 0; i < count; i++)
				{
					Rectangle r = new Rectangle(LevelX(i) - Radius, y - Radius, 2 * Radius, 2 * Radius);
					Brush brush = (i == timeline.CurrentLevel) ? current : normal;
					if (timeline.GetLevelKind(i) == HistoryLevelKind.Value4)
					{
						g.FillRectangle(brush, r);
					}
					else
					{
						g.FillEllipse(brush, r);
					}
					if (timeline.GetLevelComment(i) != "")
					{
						g.FillEllipse(normal, LevelX(i) - 2, y - Radius - 6, 4, 4);
					}
				}
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			int index = LevelAt(e.Location);
			if (index != hoverIndex)
			{
				hoverIndex = index;
				if (index < 0)
				{
					toolTip.Hide(this);
				}
				else
				{
					toolTip.Show(DescribeLevel(index), this, e.X, e.Y + 16);
				}
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			hoverIndex = -1;
			toolTip.Hide(this);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			int index = LevelAt(e.Location);
			if (index < 0)
			{
				return;
			}
			if (e.Button == MouseButtons.Left && index != timeline.CurrentLevel)
			{
				timeline.MoveToLevel(index);
			}
			else if (e.Button == MouseButtons.Right)
			{
				menuIndex = index;
				removeItem.Enabled = timeline.GetLevelKind(index) == HistoryLevelKind.Value4;
				levelMenu.Show(this, e.Location);
			}
		}

		/// <summary>
		/// Tooltip text of a level: what it is, when it was made, and its comment.
		/// </summary>
		private string DescribeLevel(int index)
		{
			HistoryEntryInfo info = timeline.GetLevelInfo(index);
			string text;
			switch (info.kind)
			{
			case HistoryLevelKind.Value2:
				text = string.Format("{0}: {1} -> {2}", info.title, info.previousValue, info.currentValue);
				break;
			case HistoryLevelKind.Value4:
				text = Translations._("Version {0}", info.versionNumber);
				break;
			case HistoryLevelKind.Value5:
				text = Translations._("Preset");
				break;
			default:
				text = Translations._("New");
				break;
			}
			text = text + Environment.NewLine + info.timestamp.ToLocalTime().ToString();
			if (!string.IsNullOrEmpty(info.comment))
			{
				text = text + Environment.NewLine + info.comment;
			}
			return text;
		}

		/// <summary>
		/// Edits the comment of the level under the menu and whether replay stops at comments.
		/// </summary>
		private void CommentItem_Click(object sender, EventArgs e)
		{
			TextBox commentBox = new TextBox();
			commentBox.Multiline = true;
			commentBox.Dock = DockStyle.Fill;
			commentBox.Text = timeline.GetLevelComment(menuIndex);
			CheckBox stopBox = new CheckBox();
			stopBox.Dock = DockStyle.Bottom;
			stopBox.Text = Translations._("Stop replay at comments");
			stopBox.Checked = timeline.StopOnComment;
			Panel panel = new Panel();
			panel.Size = new Size(300, 100);
			panel.Controls.Add(commentBox);
			panel.Controls.Add(stopBox);
			cOloDialog dialog = new cOloDialog();
			dialog.SetButtons(DialogButtons.Value2);
			dialog.SetContent(panel);
			dialog.SetIcon(DialogIcon.Value5);
			dialog.SetMessage(Translations._("Timeline comment:"));
			dialog.SetTitle(Translations._("Timeline comment"));
			dialog.SetResizable(true);
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				timeline.SetLevelComment(menuIndex, commentBox.Text, stopBox.Checked);
			}
			dialog.Dispose();
		}

		private void RemoveItem_Click(object sender, EventArgs e)
		{
			timeline.RemoveVersion(menuIndex);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				SetHistory(null);
				toolTip.Dispose();
				levelMenu.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}

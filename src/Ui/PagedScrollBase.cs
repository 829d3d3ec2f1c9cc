/*
 * Abstract scrollable grid of equal cells for itemCount items, laid out row by row. With
 * ScrollDirection.Value1 it scrolls vertically and fits columns to the width; with Value2 it
 * scrolls horizontally and fits rows to the height. viewSize is the requested cell size, and
 * UpdateLayout derives cellSize and the content size from it, deferring the work while
 * layoutSuspended is set. The class handles hover tracking, a delayed tooltip, click selection
 * with an anchor, and double-click activation, reported through the notifier fields. Subclasses
 * draw cells in DrawItem and supply the tooltip text and title.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
namespace App.Ui
{
	internal abstract partial class PagedScrollBase : ScrollablePanel
	{
		/// <summary>
		/// Number of items laid out; it bounds valid indices in InvalidateItem.
		/// </summary>
		private int itemCount;

		/// <summary>
		/// The requested cell size. cellSize is the size actually used, widened in vertical mode to
		/// share the viewport width evenly.
		/// </summary>
		private Size viewSize;

		private Size cellSize;

		private bool showSelection;

		private bool showHover;

		/// <summary>
		/// Kept in click order, not sorted, so ContainsIndex scans it linearly. It is null after
		/// disposal.
		/// </summary>
		private List<int> selectedIndices;

		/// <summary>
		/// Starting point for Shift+click ranges; -1 when there is none. hoverIndex also uses -1
		/// for no item.
		/// </summary>
		private int anchorIndex;

		private int hoverIndex;

		/// <summary>
		/// While true, UpdateLayout does nothing and SetViewSize only stores the new size.
		/// </summary>
		protected bool layoutSuspended;

		private ScrollDirection direction;

		private ToolTip toolTip;

		/// <summary>
		/// One-shot delay: it is restarted on every hover change and stops itself on Tick, so a
		/// tooltip appears only after the mouse has stayed on one item for 500 ms.
		/// </summary>
		private Timer tooltipTimer;

		public ChangeNotifier notifier;

		/// <summary>
		/// selectionNotifier fires on every left click with the clicked index, or -1 when the click
		/// hit no item. itemActivator fires on a double-click over an item.
		/// </summary>
		public IntNotifier selectionNotifier;

		public IntNotifier itemActivator;

		protected abstract void DrawItem(Graphics graphics, RectangleF clipRectangle, int index, Rectangle bounds);

		public PagedScrollBase(ScrollDirection scrollDirection) : base(scrollDirection)
		{
			bool constructed = false;
			try
			{
				// Only the two known directions are accepted. If anything throws, the finally
				// block disposes the base.
				if (scrollDirection != ScrollDirection.Value2 && scrollDirection != ScrollDirection.Value1)
				{
					throw new ArgumentError(OloLocalize.Translations.InternalError, "The pDir argument must be equal to eScrollDirection::Horizontal or eScrollDirection::Vertical.", 26, "XXXOLOpNwKUbReNrUCmkCjtWuyvIbTTsQclZRseiCObITYwlxnRTHehaJorySSpUrohxJDODLwvOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLObYnUFrPeFgSJxIUyRBsnAPvAOunaSKWtVgpdsHRWcLHYvTdWMcUvlgYBUVSSazuFQBbQSQIEJoTsXxHOLOXXX");
				}
				this.direction = scrollDirection;
				this.notifier = new ChangeNotifier();
				this.selectionNotifier = new IntNotifier();
				this.itemActivator = new IntNotifier();
				this.toolTip = new ToolTip();
				this.toolTip.InitialDelay = 500;
				this.toolTip.ReshowDelay = 100;
				this.tooltipTimer = new Timer();
				this.tooltipTimer.Interval = 500;
				this.tooltipTimer.Tick += new EventHandler(this.tooltipTimer_Tick);
				this.itemCount = 0;
				this.viewSize = new Size(20, 20);
				this.anchorIndex = -1;
				this.selectedIndices = new List<int>();
				this.hoverIndex = -1;
				this.showHover = true;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseResources()
		{
			if (this.notifier != null)
			{
				this.notifier.Dispose();
			}
			this.notifier = null;
			if (this.selectionNotifier != null)
			{
				this.selectionNotifier.Dispose();
			}
			this.selectionNotifier = null;
			if (this.itemActivator != null)
			{
				this.itemActivator.Dispose();
			}
			this.itemActivator = null;
			this.selectedIndices = null;
			if (this.tooltipTimer != null)
			{
				// The Tick handler is detached before the timer is stopped and disposed, so it
				// cannot fire during teardown.
				this.tooltipTimer.Tick -= new EventHandler(this.tooltipTimer_Tick);
				this.tooltipTimer.Stop();
				this.tooltipTimer.Dispose();
			}
			this.tooltipTimer = null;
			if (this.toolTip != null)
			{
				this.toolTip.Dispose();
			}
		}

		private void tooltipTimer_Tick(object sender, EventArgs e)
		{
			// The title is set only when there is text to show.
			this.tooltipTimer.Stop();
			if (this.GetHoverIndex() != -1)
			{
				string text = this.GetTooltipText(this.GetHoverIndex());
				if (text != null)
				{
					this.toolTip.SetToolTip(this, text);
					string title = this.GetTooltipTitle(this.GetHoverIndex());
					if (title != null)
					{
						this.toolTip.ToolTipTitle = title;
					}
				}
			}
		}

		protected virtual string GetTooltipText(int index)
		{
			return null;
		}

		protected virtual string GetTooltipTitle(int index)
		{
			return null;
		}

		/// <summary>
		/// Out-of-range indices are ignored; for a valid index this repaints the cell's bounds.
		/// </summary>
		protected void InvalidateItem(int index)
		{
			if (index >= 0 && index < this.itemCount)
			{
				Point point = this.GetCellPosition(index);
				Rectangle bounds = this.GetCellBounds(point);
				this.InvalidateScrolledRectangle(bounds);
			}
		}

		/// <summary>
		/// Layout is recomputed after the base resize, while updates are suspended.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			this.SuspendUpdates();
			base.OnSizeChanged(e);
			this.UpdateLayout();
			this.ResumeUpdates(true);
		}

		protected override void OnMouseMove(MouseEventArgs mea)
		{
			if (this.UpdateHover())
			{
				// Moving onto a new item restarts the delay and hides any tooltip shown for the
				// old one. Leaving all items also clears the tooltip text.
				if (this.hoverIndex != -1)
				{
					this.tooltipTimer.Stop();
					this.tooltipTimer.Start();
					this.toolTip.Hide(this);
				}
				else
				{
					this.tooltipTimer.Stop();
					this.toolTip.Hide(this);
					this.toolTip.SetToolTip(this, null);
				}
			}
			base.OnMouseMove(mea);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			int index = this.GetIndexAt(this.ToScrolledPoint(e.Location));
			if (index != -1)
			{
				this.itemActivator.Raise(index);
			}
			base.OnMouseDoubleClick(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (this.direction == ScrollDirection.Value1)
			{
				// Each wheel notch (Delta 120) scrolls one cell row. For example, Delta -240 with
				// a cell height of 150 adds 300 to ScrollY. Integer division makes a partial notch
				// (for example 60) scroll nothing. Horizontal grids are left to the base.
				this.ScrollY = this.ScrollY - this.cellSize.Height * (e.Delta / 120);
				this.toolTip.Hide(this);
			}
			base.OnMouseWheel(e);
		}

		private void SelectRange(int first, int last)
		{
			this.ClearSelection();
			// ClearSelection resets the anchor, so it is set again here. It keeps the original
			// anchor even after the swap, so anchor 7 with a click on 3 selects 3..7 and keeps 7
			// as the anchor.
			this.anchorIndex = first;
			if (first > last)
			{
				int swap = first;
				first = last;
				last = swap;
			}
			for (int i = first; i <= last; i++)
			{
				this.selectedIndices.Add(i);
				Point point = this.GetCellPosition(i);
				Rectangle bounds = this.GetCellBounds(point);
				this.InvalidateScrolledRectangle(bounds);
			}
		}

		public bool ContainsIndex(int index)
		{
			List<int>.Enumerator enumerator = this.GetSelectedIndices().GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (enumerator.Current == index)
				{
					return true;
				}
			}
			return false;
		}

		private Point GetCellPosition(int index)
		{
			// Row-major order: with 3 columns, index 7 is at column 1, row 2.
			int columns = this.GetColumnCount();
			return new Point(index % columns, index / columns);
		}

		private Rectangle GetCellBounds(Point cell)
		{
			// Bounds are in content (scrolled) coordinates; CellToClient converts them to client
			// coordinates.
			return new Rectangle(this.cellSize.Width * cell.X, this.cellSize.Height * cell.Y, this.cellSize.Width, this.cellSize.Height);
		}

		public int GetItemCount()
		{
			return this.itemCount;
		}

		public void SetItemCount(int value)
		{
			// Only the layout is updated; the existing selection is left as it is.
			this.itemCount = value;
			this.UpdateLayout();
		}

		public Size GetViewSize()
		{
			return this.viewSize;
		}

		public void SetViewSize(Size value)
		{
			// While layout is suspended, the size is only stored, and it takes effect when
			// SetLayoutSuspended(false) runs UpdateLayout.
			if (this.layoutSuspended)
			{
				this.viewSize = value;
				return;
			}
			this.SuspendUpdates();
			int topIndex;
			if (this.viewSize != new Size(0, 0))
			{
				this.UpdateLayout();
				// Records the item at the top-left of the visible area, so that item stays in view
				// after the resize.
				topIndex = this.GetIndexAt(this.ToScrolledPoint(new Point(0, 0)));
			}
			else
			{
				topIndex = -1;
			}
			this.viewSize = value;
			this.UpdateLayout();
			if (topIndex != -1)
			{
				// Scrolls that item's new cell back to the top-left. For example, after relayout
				// it sits at content y 300. With ScrollY at 120 its client y is 180, so ScrollY
				// becomes 300.
				Point offset = this.CellToClient(this.GetCellPosition(topIndex));
				if (this.direction == ScrollDirection.Value1)
				{
					this.ScrollY = this.ScrollY + offset.Y;
				}
				else
				{
					this.ScrollX = this.ScrollX + offset.X;
				}
			}
			this.ResumeUpdates(true);
		}

		public Size GetCellSize()
		{
			return this.cellSize;
		}

		public void SetShowSelection(bool value)
		{
			this.showSelection = value;
			this.ClearSelection();
		}

		public void SetShowHover(bool value)
		{
			this.showHover = value;
			this.ClearSelection();
		}

		public List<int> GetSelectedIndices()
		{
			// Returns the live list, not a copy, so changing it changes the selection.
			return this.selectedIndices;
		}

		public int GetAnchorIndex()
		{
			return this.anchorIndex;
		}

		public int GetHoverIndex()
		{
			return this.hoverIndex;
		}

		public void SetLayoutSuspended(bool value)
		{
			// Acts only on a change. Turning suspension off applies any deferred layout, and
			// turning it on makes UpdateLayout return at once.
			if (value != this.layoutSuspended)
			{
				this.layoutSuspended = value;
				this.UpdateLayout();
			}
		}

		/// <summary>
		/// Vertical scrolling: as many columns as whole cells fit the view width. Horizontal
		/// scrolling: as many rows as fit the view height, and the columns that the items need.
		/// </summary>
		private int GetColumnCount()
		{
			// For example, a 500-wide viewport with 150-wide views fits 3 columns. Horizontally, a
			// 320-high viewport fits 2 rows of 150, so 7 items need (7 + 1) / 2 = 4 columns.
			if (this.direction == ScrollDirection.Value1)
			{
				return Math.Max(1, this.ViewportWidth / Math.Max(1, this.viewSize.Width));
			}
			int rows = Math.Max(1, this.ViewportHeight / Math.Max(1, this.viewSize.Height));
			return Math.Max(1, (this.itemCount + rows - 1) / rows);
		}

		/// <summary>
		/// Recomputes the cell size (vertical grids share the view width evenly between the
		/// columns) and the scrolled content size. Does nothing while layout is suspended.
		/// </summary>
		private void UpdateLayout()
		{
			if (this.layoutSuspended)
			{
				return;
			}
			this.cellSize = this.viewSize;
			int columns = this.GetColumnCount();
			if (this.direction == ScrollDirection.Value1)
			{
				// With a 500-wide viewport and 3 columns, cells become max(150, 166) = 166 wide. 7
				// items then need 3 rows, giving a content height of 450.
				this.cellSize.Width = Math.Max(this.viewSize.Width, this.ViewportWidth / columns);
				this.ContentHeight = Math.Max(1, (this.itemCount + columns - 1) / columns * this.cellSize.Height);
			}
			else
			{
				this.ContentWidth = Math.Max(1, columns * this.cellSize.Width);
			}
		}

		/// <summary>
		/// Index of the item under a content (scrolled) point, or -1.
		/// </summary>
		private int GetIndexAt(Point point)
		{
			// Returns -1 for negative coordinates or an empty cell size, which avoids division by
			// zero.
			if (point.X < 0 || point.Y < 0 || this.cellSize.Width <= 0 || this.cellSize.Height <= 0)
			{
				return -1;
			}
			int columns = this.GetColumnCount();
			int column = point.X / this.cellSize.Width;
			if (column >= columns)
			{
				return -1;
			}
			// For example, point (340, 470) with 166×150 cells and 3 columns gives column 2 and
			// row 3, so index 11. That is -1 if there are 11 items or fewer.
			int index = point.Y / this.cellSize.Height * columns + column;
			return (index < this.itemCount) ? index : -1;
		}

		private Point CellToClient(Point cell)
		{
			return this.ToUnscrolledPoint(this.GetCellBounds(cell).Location);
		}

		/// <summary>
		/// Follows the mouse; returns true when the hovered item changed, after repainting the old
		/// and the new one.
		/// </summary>
		private bool UpdateHover()
		{
			int index = -1;
			if (this.showHover)
			{
				// Reads the cursor itself rather than event arguments, so OnMouseLeave can call
				// this method too. A point outside the viewport, or showHover set to false, clears
				// the hover.
				Point point = this.PointToClient(Cursor.Position);
				if (point.X >= 0 && point.Y >= 0 && point.X < this.ViewportWidth && point.Y < this.ViewportHeight)
				{
					index = this.GetIndexAt(this.ToScrolledPoint(point));
				}
			}
			if (index == this.hoverIndex)
			{
				return false;
			}
			int previous = this.hoverIndex;
			this.hoverIndex = index;
			this.InvalidateItem(previous);
			this.InvalidateItem(index);
			return true;
		}

		public void ClearSelection()
		{
			// The whole control is repainted only when something was selected, but the anchor is
			// always reset.
			if (this.selectedIndices.Count > 0)
			{
				this.selectedIndices.Clear();
				this.Invalidate();
			}
			this.anchorIndex = -1;
		}

		/// <summary>
		/// A click selects the item under the mouse, Ctrl+click toggles it, Shift+click selects
		/// the range from the anchor; selectionNotifier then reports the clicked index (-1 when the
		/// click hit no item).
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (this.showSelection && e.Button == MouseButtons.Left)
			{
				int index = this.GetIndexAt(this.ToScrolledPoint(e.Location));
				// Shift needs an existing anchor. Without one, a Shift+click falls through to the
				// Ctrl or plain-click branch.
				if ((Control.ModifierKeys & Keys.Shift) != 0 && this.anchorIndex != -1 && index != -1)
				{
					this.SelectRange(this.anchorIndex, index);
				}
				else if ((Control.ModifierKeys & Keys.Control) != 0 && index != -1)
				{
					// Ctrl+click toggles the item: Remove returns false when the item was not
					// selected, and it is then added.
					if (!this.selectedIndices.Remove(index))
					{
						this.selectedIndices.Add(index);
					}
					this.anchorIndex = index;
					this.InvalidateItem(index);
				}
				else
				{
					// A plain click on empty space clears the selection and leaves no anchor.
					this.ClearSelection();
					if (index != -1)
					{
						this.selectedIndices.Add(index);
						this.anchorIndex = index;
						this.InvalidateItem(index);
					}
				}
				this.selectionNotifier.Raise(index);
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			this.UpdateHover();
			base.OnMouseLeave(e);
		}

		/// <summary>
		/// Draws every cell that meets the clip rectangle (client coordinates).
		/// </summary>
		protected override void DrawContent(Graphics graphics, RectangleF clipRectangle)
		{
			if (this.itemCount == 0 || this.cellSize.Width <= 0 || this.cellSize.Height <= 0)
			{
				return;
			}
			int columns = this.GetColumnCount();
			// The clip corners are converted to content coordinates. Ceiling - 1 picks the last
			// pixel inside the right and bottom edges.
			Point first = this.ToScrolledPoint(new Point((int)clipRectangle.Left, (int)clipRectangle.Top));
			Point last = this.ToScrolledPoint(new Point((int)Math.Ceiling(clipRectangle.Right) - 1, (int)Math.Ceiling(clipRectangle.Bottom) - 1));
			int lastColumn = Math.Min(columns - 1, last.X / this.cellSize.Width);
			for (int row = Math.Max(0, first.Y / this.cellSize.Height); row <= last.Y / this.cellSize.Height; row++)
			{
				for (int column = Math.Max(0, first.X / this.cellSize.Width); column <= lastColumn; column++)
				{
					int index = row * columns + column;
					// Indices only grow in row-major order, so the first index past the end ends
					// the whole paint.
					if (index >= this.itemCount)
					{
						return;
					}
					Point cell = new Point(column, row);
					Rectangle bounds = new Rectangle(this.CellToClient(cell), this.cellSize);
					this.DrawItem(graphics, clipRectangle, index, bounds);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.ReleaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}
	}
}

/*
 * Grid view of the pages in a RecentFilesPresenter. Each cell draws an ImageFile's thumbnail or
 * status text above its source name, and tooltips show its details. The constructor subscribes to
 * the presenter's change tracker and page-list event. OnPageChanged repaints one cell, or
 * refreshes the item count when given -1, and moves calls made off the UI thread onto it. Dispose
 * unsubscribes and frees the brushes and pen the grid owns.
 */
using System;
using System.Drawing;
namespace App.Ui
{
	internal partial class PageGridControl : PagedScrollBase
	{
		/// <summary>
		/// The cell size this grid was last zoomed to; a zoom to the same size skips resizing.
		/// </summary>
		private int lastCellSize = -1;

		private RecentFilesPresenter presenter;

		public Type pageType;

		/// <summary>
		/// Brushes and pen are created in the constructor and disposed in ReleaseGridResources.
		/// </summary>
		private Brush backgroundBrush;

		private Brush hoverBrush;

		private Brush selectedBrush;

		private Pen borderPen;

		/// <summary>
		/// While true, DrawItem covers each cell with a translucent black veil.
		/// </summary>
		private bool dimmed;

		public PageGridControl(RecentFilesPresenter filesPresenter, ScrollDirection scrollDirection) : base(scrollDirection)
		{
			// If any step throws, the finally block disposes the base control so a partly built
			// grid does not hold resources.
			bool constructed = false;
			try
			{
				this.presenter = filesPresenter;
				this.pageType = null;
				this.SetViewSize(new Size(150, 150));
				this.SetShowSelection(true);
				this.backgroundBrush = new SolidBrush(ThemeColors.ItemBackColor);
				this.selectedBrush = new SolidBrush(ThemeColors.SelectedBackColor);
				this.hoverBrush = new SolidBrush(ThemeColors.HoverBackColor);
				this.borderPen = new Pen(ThemeColors.BorderColor);
				// Both subscriptions must be removed in ReleaseGridResources. A new delegate for
				// the same method and instance compares equal to the one added here.
				this.presenter.changeTracker.AddHandler(new CountCallback(this.OnPageChanged));
				this.presenter.AddPagesChanged(new EventHandler(this.OnListChanged));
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

		private void ReleaseGridResources()
		{
			if (this.presenter != null)
			{
				this.presenter.changeTracker.RemoveHandler(new CountCallback(this.OnPageChanged));
				this.presenter.RemovePagesChanged(new EventHandler(this.OnListChanged));
			}
			this.presenter = null;
			if (this.backgroundBrush != null)
			{
				this.backgroundBrush.Dispose();
			}
			this.backgroundBrush = null;
			if (this.hoverBrush != null)
			{
				this.hoverBrush.Dispose();
			}
			this.hoverBrush = null;
			if (this.selectedBrush != null)
			{
				this.selectedBrush.Dispose();
			}
			this.selectedBrush = null;
			if (this.borderPen != null)
			{
				this.borderPen.Dispose();
			}
			this.borderPen = null;
		}

		/// <summary>
		/// May be called from any thread. Off the UI thread, the call is re-posted with BeginInvoke
		/// and returns without waiting.
		/// </summary>
		public void OnPageChanged(int index)
		{
			if (this.InvokeRequired)
			{
				object[] args = new object[]
				{
					index
				};
				this.BeginInvoke(new IntCallback(this.OnPageChanged), args);
				return;
			}
			try
			{
				if (this.presenter != null)
				{
					// -1 means the whole list changed: the item count is reloaded from the
					// presenter while updates are suspended, and then the grid is fully repainted.
					if (index == -1)
					{
						this.SuspendUpdates();
						this.SetItemCount(this.presenter.PageCount());
						this.ResumeUpdates(false);
						this.Invalidate();
					}
					else
					{
						this.InvalidateItem(index);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The selection holds list positions, so it is cleared whenever the page list changes.
		/// </summary>
		private void OnListChanged(object sender, EventArgs e)
		{
			this.SuspendUpdates();
			this.ClearSelection();
			this.ResumeUpdates(false);
			this.Invalidate();
		}

		public void SetZoomLevel(int zoomLevel)
		{
			// zoomLevel 0 gives the resampler's minimum size, and each step adds one unit to the
			// cell side. lastCellSize starts at -1, so the first call always resizes.
			int side = ImageResampler.GetMinimumSize() + zoomLevel;
			if (side != lastCellSize)
			{
				this.SetViewSize(new Size(side, side));
				lastCellSize = side;
			}
		}

		/// <summary>
		/// Does not repaint. The veil appears on the next paint, while Undim repaints at once.
		/// </summary>
		public void Dim()
		{
			this.dimmed = true;
		}

		public void Undim()
		{
			this.dimmed = false;
			this.Invalidate();
		}

		protected override string GetTooltipText(int index)
		{
			string result;
			if (this.presenter != null)
			{
				ImageFile imageFile = this.presenter.GetPage(index);
				if (imageFile != null)
				{
					// A readable, processed file shows its display name and source kind, each
					// wrapped in newlines. Any other file shows its source path and result title.
					if (!(imageFile.IsInaccessible() || imageFile.IsCorrupted()) && imageFile.IsProcessed())
					{
						string description = imageFile.GetDisplayName();
						if (description != null)
						{
							result = "\n" + description + "\n";
						}
						else
						{
							result = null;
						}
						string details = imageFile.GetSourceKind();
						if (details != null)
						{
							// If description was null, result is null here, and concatenation
							// treats the null as empty, giving "\n" + details + "\n".
							result = result + "\n" + details + "\n";
						}
					}
					else
					{
						result = "\n" + imageFile.GetSourcePath() + "\n";
						result = result + "\n" + imageFile.GetResultTitle() + "\n";
					}
				}
				else
				{
					result = null;
				}
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// A cell shows the item's thumbnail (once loaded) fitted above its file name, on the
		/// normal, hover or selected background; a dimmed grid is drawn under a dark veil.
		/// </summary>
		protected override void DrawItem(Graphics graphics, RectangleF clipRectangle, int index, Rectangle bounds)
		{
			ImageFile imageFile = (this.presenter != null) ? this.presenter.GetPage(index) : null;
			if (imageFile == null)
			{
				return;
			}
			// Inset by 2 on each side, so neighbouring cells keep a 4-pixel gap.
			Rectangle cell = Rectangle.Inflate(bounds, -2, -2);
			// The selected state takes priority over hover, and hover over the normal background.
			Brush brush = this.ContainsIndex(index) ? this.selectedBrush : ((index == this.GetHoverIndex()) ? this.hoverBrush : this.backgroundBrush);
			graphics.FillRectangle(brush, cell);
			// GDI+ outlines a rectangle one pixel wider and taller than its size, so 1 is
			// subtracted to keep the border inside the cell.
			graphics.DrawRectangle(this.borderPen, cell.X, cell.Y, cell.Width - 1, cell.Height - 1);
			int textHeight = this.Font.Height + 4;
			// Worked example: 150×150 bounds give a 146×146 cell. With a font height of 13, the
			// text strip is 17, so the image area is 138 wide and 146 - 8 - 17 = 121 high.
			Rectangle imageArea = new Rectangle(cell.X + 4, cell.Y + 4, cell.Width - 8, cell.Height - 8 - textHeight);
			if (imageFile.IsProcessed() && !imageFile.IsInaccessible() && !imageFile.IsCorrupted())
			{
				Bitmap thumbnail = imageFile.GetThumbnail();
				if (thumbnail != null && imageArea.Width > 0 && imageArea.Height > 0)
				{
					// Scales to fit both sides while keeping the aspect ratio. A 200×100 thumbnail
					// in 138×121 uses min(0.69, 1.21) = 0.69, giving 138×69, centred with a (121 -
					// 69) / 2 = 26 offset.
					float scale = Math.Min((float)imageArea.Width / thumbnail.Width, (float)imageArea.Height / thumbnail.Height);
					int width = Math.Max(1, (int)(thumbnail.Width * scale));
					int height = Math.Max(1, (int)(thumbnail.Height * scale));
					graphics.DrawImage(thumbnail, imageArea.X + (imageArea.Width - width) / 2, imageArea.Y + (imageArea.Height - height) / 2, width, height);
				}
			}
			else if (imageFile.IsProcessed())
			{
				System.Windows.Forms.TextRenderer.DrawText(graphics, imageFile.GetResultTitle(), this.Font, imageArea, this.ForeColor, System.Windows.Forms.TextFormatFlags.HorizontalCenter | System.Windows.Forms.TextFormatFlags.VerticalCenter | System.Windows.Forms.TextFormatFlags.WordBreak);
			}
			Rectangle textArea = new Rectangle(cell.X + 2, cell.Bottom - textHeight, cell.Width - 4, textHeight);
			System.Windows.Forms.TextRenderer.DrawText(graphics, imageFile.GetSourceName(), this.Font, textArea, this.ForeColor, System.Windows.Forms.TextFormatFlags.HorizontalCenter | System.Windows.Forms.TextFormatFlags.VerticalCenter | System.Windows.Forms.TextFormatFlags.EndEllipsis);
			if (this.dimmed)
			{
				using (Brush veil = new SolidBrush(System.Drawing.Color.FromArgb(128, 0, 0, 0)))
				{
					// The veil covers the full bounds, gap included, at alpha 128.
					graphics.FillRectangle(veil, bounds);
				}
			}
		}

		protected override string GetTooltipTitle(int index)
		{
			string result = null;
			if (this.presenter != null)
			{
				ImageFile imageFile = this.presenter.GetPage(index);
				if (imageFile != null)
				{
					result = imageFile.GetSourceName();
				}
			}
			return result;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The base is disposed in the finally block, so it is released even if
				// ReleaseGridResources throws.
				try
				{
					this.ReleaseGridResources();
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

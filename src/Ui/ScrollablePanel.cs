/*
 * Base panel for custom scrolled drawing: subclasses supply DrawContent, and the panel keeps a
 * content size and a scroll offset, fits one or two scroll bars to a viewport, and paints through
 * an off-screen 24-bit bitmap. A scroll bar change stores the new offset, marks the paint state as
 * a vertical or horizontal scroll and repaints at once. OnPaint then shifts the buffered picture
 * in place and asks DrawContent only for the strip that came into view. UpdateScrollBars must run
 * after any size change so the viewport, ranges and offsets agree before the next paint, and
 * SuspendUpdates/ResumeUpdates freeze and release the shown picture.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace App.Ui {
	abstract partial class ScrollablePanel : Panel
	{
		// user-controlled variables
		 private int contentHeight;	// content height
		 private int contentWidth;	// content width
		 private int scrollY;	// current vertical offset
		 private int scrollX;	// current horizontal offset

		// internal variables
		 private int viewportHeight;					// panel height - (horizontalScrollBar->Height)
		 private int viewportWidth;					// panel width	- (verticalScrollBar->Width)
		 private SolidBrush backgroundBrush;			// brush used to fill in the panel background
		 private VScrollBar verticalScrollBar;
		 private HScrollBar horizontalScrollBar;
		 private Graphics bufferGraphics;			// secondary graphics context for double-buffering
		 private Bitmap bufferBitmap;				// image used for double-buffering
		 private bool updatesSuspended;				// are updates suspended?
		 /// <summary>
		 /// Set to Value0 by ResumeUpdates(true), UpdateScrollBars and buffer reallocation, to
		 /// Value1 or Value2 by the scroll bar handlers, and back to Value3 at the end of every
		 /// completed OnPaint.
		 /// </summary>
		 private PaintState paintState;				// state variable for OnPaint()
		 private bool scrollEventsDisabled;					// temporarily disable scroll bar events when we're changing ranges

		/// <summary>
		/// Called by OnPaint with the buffer's Graphics already clipped to the dirty rectangle and
		/// filled with the background. That rectangle is in viewport coordinates with no scroll
		/// transform, so content at position p belongs at ToUnscrolledPoint(p).
		/// </summary>
		protected abstract void DrawContent(Graphics pGraphics, RectangleF pClipRectangleF);

		/// <summary>
		/// Value1 creates only a vertical bar, Value2 only a horizontal one and Value3 both; any
		/// other value throws before a bar is created.
		/// </summary>
		public ScrollablePanel(ScrollDirection pDir)
		{
			bool createVertical = (pDir == ScrollDirection.Value1);
			bool createHorizontal = (pDir == ScrollDirection.Value2);
			bool createBoth = (pDir == ScrollDirection.Value3);

			// UserPaint with AllPaintingInWmPaint routes every bit of drawing through OnPaint,
			// which together with the empty OnPaintBackground leaves the double buffer as the only
			// thing painted.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);

			contentHeight = this.Height;
			contentWidth = this.Width;

			if (!createVertical && !createHorizontal && !createBoth)
			{
				throw new ArgumentOutOfRangeError(OloLocalize.Translations.InternalError, "pDir has an invalide value in cScrollableControl().", 75, "XXXOLOONWjRxkKNvmytSIniQzOjBUxSJzujGmMrfFTpkQKzVPlMjAmmiCoIZwKXtPdlAvEYnGwJUWLsQOLOXXX", "Fri Oct 18 13:51:20 2019", "XXXOLOwsDAZxDDSfAcYffVvjIRFjQzyTzjnxEoOWtIuaaVklTYvdsyOHOhsXwTTRHJGRYKluFyrCLdhpgBnvmlLpLVCooaFOLOXXX");
			}

			if (createVertical || createBoth)
			{
				// create, initialize, and format our vertical scroll bar
				verticalScrollBar = new VScrollBar();
				verticalScrollBar.Enabled = false;   // will get enabled by UpdateScrollBars() later on
				
				verticalScrollBar.Minimum = 0;
				// Scroll bar ranges are inclusive, so Maximum is one less than the size: 200
				// pixels of content give values 0 to 199.
				verticalScrollBar.Maximum = contentHeight - 1;
				verticalScrollBar.LargeChange = this.Height;
				verticalScrollBar.SmallChange = 5;

				if (pDir == ScrollDirection.Value3)
				{
					verticalScrollBar.Height = this.Height - verticalScrollBar.Width;	// leave room for the horizontal scroll bar
				}
				else
				{
					verticalScrollBar.Height = this.Height;
				}

				Point verticalLocation = new Point(this.Width - verticalScrollBar.Width, 0);
				verticalScrollBar.Location = verticalLocation;

				// Without a vertical bar viewportWidth stays 0 here, and likewise viewportHeight
				// without a horizontal bar, until UpdateScrollBars computes both.
				viewportWidth = this.Width - verticalScrollBar.Width;

				this.Controls.Add(verticalScrollBar);
			}   // if (createVertical || createBoth)

			if (createHorizontal || createBoth)
			{
				// same as above, but with an horizontal scrollbar
				horizontalScrollBar = new HScrollBar();
				horizontalScrollBar.Enabled = false;

				horizontalScrollBar.Minimum = 0;
				horizontalScrollBar.Maximum = contentWidth - 1;
				horizontalScrollBar.LargeChange = this.Width;
				horizontalScrollBar.SmallChange = 5;

				if (pDir == ScrollDirection.Value3)
				{
					horizontalScrollBar.Width = this.Width - horizontalScrollBar.Height;	// leave room for the vertical scroll bar
				}
				else
				{
					horizontalScrollBar.Width = this.Width;
				}

				Point horizontalLocation = new Point(0, this.Height - horizontalScrollBar.Height);
				horizontalScrollBar.Location = horizontalLocation;

				viewportHeight = this.Height - horizontalScrollBar.Height;

				this.Controls.Add(horizontalScrollBar);
			}   // if (createHorizontal || createBoth)

			if (verticalScrollBar != null)
			{
				verticalScrollBar.ValueChanged += new EventHandler(verticalScrollBar_ValueChanged);
			}

			if (horizontalScrollBar != null)
			{
				horizontalScrollBar.ValueChanged += new EventHandler(horizontalScrollBar_ValueChanged);
			}

			backgroundBrush = new SolidBrush(ThemeColors.PanelBackground);
		}

		// releases the double-buffering resources and the scroll bars
		private void ReleaseResources()
		{
			if (bufferGraphics != null)
			{
				bufferGraphics.Dispose();
				bufferGraphics = null;
			}

			if (bufferBitmap != null)
			{
				bufferBitmap.Dispose();
				bufferBitmap = null;
			}

			// dispose of and then kill our scrollbars
			if (horizontalScrollBar != null)
			{
				// The handler is detached before the bar is disposed and the field cleared, so it
				// cannot run later against a null bar field.
				horizontalScrollBar.ValueChanged -= new EventHandler(horizontalScrollBar_ValueChanged);

				horizontalScrollBar?.Dispose();
				horizontalScrollBar = null;
			}

			if (verticalScrollBar != null)
			{
				verticalScrollBar.ValueChanged -= new EventHandler(verticalScrollBar_ValueChanged);

				verticalScrollBar?.Dispose();
				verticalScrollBar = null;
			}

			// dispose of some other resources
			if (backgroundBrush != null)
			{
				backgroundBrush.Dispose();
			}
			backgroundBrush = null;
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);
		}

		// mouse wheel handling
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// if we have a vertical scrollbar, scroll
			if (verticalScrollBar != null)
			{
				// One wheel notch reports Delta 120, so with three lines the offset moves 3 × 40 =
				// 120 pixels, upward for a positive Delta. The integer division drops
				// part-notches: Delta 30 with three lines gives 90 / 120 = 0, so nothing moves.
				// ScrollY clamps the result and ignores it while the bar is disabled.
				int wheelLines = SystemInformation.MouseWheelScrollLines;	// typically three
				this.ScrollY = this.ScrollY - ((e.Delta * wheelLines) / 120) * 40;
			}

			base.OnMouseWheel(e);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			// Taking focus on a click lets the panel receive the wheel messages handled in
			// OnMouseWheel.
			this.Focus();
			base.OnMouseClick(e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
		}

		/// <summary>
		/// Left empty so the control is never erased; OnPaint fills the dirty area itself, which
		/// keeps the buffered picture from flickering.
		/// </summary>
		protected sealed override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// While set, OnPaint only copies the last buffered picture to the screen, so changes made
		/// in the meantime stay hidden.
		/// </summary>
		protected void SuspendUpdates()
		{
			updatesSuspended = true;
		}

		protected void ResumeUpdates(bool pForceUpdate)
		{
			updatesSuspended = false;

			// With false, paintState is left as it is, so the next paint redraws only what has
			// been invalidated by then.
			if (pForceUpdate)
			{
				paintState = PaintState.Value0;
				this.Invalidate();
				this.Update();
			}
		}

		private void verticalScrollBar_ValueChanged(object sender, EventArgs e)
		{
			// Skipped while UpdateScrollBars changes ranges; that method copies the offsets itself
			// and asks for a full redraw instead.
			if (scrollEventsDisabled == false)
			{
				scrollY = verticalScrollBar.Value;
				paintState = PaintState.Value1;
				// Update paints synchronously, so OnPaint sees Value1 together with this offset
				// before another event can overwrite paintState.
				this.Invalidate();
				this.Update();
			}
		}

		private void horizontalScrollBar_ValueChanged(object sender, EventArgs e)
		{
			if (scrollEventsDisabled == false)
			{
				scrollX = horizontalScrollBar.Value;
				paintState = PaintState.Value2;
				this.Invalidate();
				this.Update();
			}
		}

		protected Point ToScrolledPoint(Point pPt)
		{
			// Turns a viewport point into a content point: (10, 20) with scrollY 100 becomes (10,
			// 120); ToUnscrolledPoint does the reverse.
			Point result = new Point(pPt.X + scrollX, pPt.Y + scrollY);
			return result;
		}

		protected Point ToUnscrolledPoint(Point pPt)
		{
			Point result = new Point(pPt.X - scrollX, pPt.Y - scrollY);
			return result;
		}

		// converts a raw rectangle into a scroll-adjusted rectangle, and then signals for the updated rectangle to be updated
		protected void InvalidateScrolledRectangle(Rectangle pRect)
		{
			// A content rectangle at Y 500 with scrollY 480 lands at Y 20 in the viewport.
			// Rectangles wholly outside the viewport cause no repaint.
			var scrolledRect = new Rectangle(pRect.X - scrollX, pRect.Y - scrollY, pRect.Width, pRect.Height);
			var visibleRect = new Rectangle(0, 0, viewportWidth, viewportHeight);

			// don't invalidate rectangles that are completely outside of our visible rectangle
			if (scrolledRect.IntersectsWith(visibleRect))
			{
				this.Invalidate(scrolledRect);
				this.Update();
			}
		}

		// shifts the picture in the bitmap 'pDelta' scanlines vertically
		// abs(pDelta) must be less than pBitmap->Height
		private unsafe void ShiftBitmapVertically(Bitmap pBitmap, int pDelta)
		{
			// OnPaint never reaches this throw, because it sends shifts of a whole height or more
			// down the full-redraw path instead.
			if (Math.Abs(pDelta) >= pBitmap.Height)
			{
				throw new ArgumentOutOfRangeError(OloLocalize.Translations.InternalError, "The absolute value of the pDelta argument must be less than pBitmap->Height.", 60, "XXXOLOANDivgrZEjisqZOHWRZtbMUiOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOldwkFQMvlKNpowbUDDHyHcZlUYwrOutNgAHhBtCNGJeYTsAAkEjiirtLZvQmCPBYDdDxJGKdBoDGSqyjnyCNHNYKHqiFtfOLOXXX");
			}

			if (pDelta != 0)
			{
				BitmapData bitmapData;

				var bitmapRect = new Rectangle(0, 0, pBitmap.Width, pBitmap.Height);

				// The lock uses the buffer's own 24-bit format, and Stride, the byte length of one
				// padded row, tells the shifting routine where each row starts.
				bitmapData = pBitmap.LockBits(bitmapRect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

				byte* pixels = (byte*)bitmapData.Scan0.ToPointer();

				Module.ShiftRowsVertically(pixels, bitmapData.Stride, pBitmap.Height, pDelta);

				pBitmap.UnlockBits(bitmapData);
			}
		}

		// same as above, but for horizontal shifting
		private unsafe void ShiftBitmapHorizontally(Bitmap pBitmap, int pDelta)
		{
			if (Math.Abs(pDelta) >= pBitmap.Width)
			{
				throw new ArgumentOutOfRangeError(OloLocalize.Translations.InternalError, "The absolute value of the pDelta argument must be less than pBitmap->Width.", 86, "XXXOLOANDivgrZEjisqZOHWRZtbMUiOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOfqWrlgZHpOJSdjvzkwmSfjWryHSFbxGvSJPoOSNVBEoIRebrmohlvMKJOrjUuaipHsXHmvtZmHPAiSipejwtsNvLFMczTbOLOXXX");
			}

			if (pDelta != 0)
			{
				BitmapData bitmapData;

				var bitmapRect = new Rectangle(0, 0, pBitmap.Width, pBitmap.Height);

				bitmapData = pBitmap.LockBits(bitmapRect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

				byte* pixels = (byte*)bitmapData.Scan0.ToPointer();

				Module.ShiftRowsHorizontally(pixels, bitmapData.Stride, pBitmap.Height, pDelta);

				pBitmap.UnlockBits(bitmapData);
			}
		}

		public int ContentHeight
		{
			set
			{
				contentHeight = value;

				if (verticalScrollBar != null)
				{
					// Setting the size reclamps the scroll position through UpdateScrollBars, so a
					// shrinking content never leaves the offset past its end.
					verticalScrollBar.Maximum = value - 1;
					this.UpdateScrollBars();
				}

				this.Invalidate();
			}
		}

		public int ContentWidth
		{
			set
			{
				contentWidth = value;

				if (horizontalScrollBar != null)
				{
					horizontalScrollBar.Maximum = value - 1;
					this.UpdateScrollBars();
				}

				this.Invalidate();
			}
		}

		public int ScrollX
		{
			get
			{
				return scrollX;
			}
			set
			{
				HScrollBar scrollBar = horizontalScrollBar;

				if (scrollBar != null)
				{
					// Nothing happens when the bar is missing or disabled. The upper bound Maximum
					// − LargeChange + 1 is the last value a scroll bar reaches by itself: content
					// 1000 gives Maximum 999, and a 300-pixel viewport gives LargeChange 300, so
					// offsets stop at 700. That is the same limit UpdateScrollBars uses. Setting
					// Value raises ValueChanged, which stores the offset and repaints.
					if (scrollBar.Enabled == true)
					{
						if (value < horizontalScrollBar.Minimum)
						{
							horizontalScrollBar.Value = horizontalScrollBar.Minimum;
						}
						else if (value > horizontalScrollBar.Maximum - horizontalScrollBar.LargeChange + 1)
						{
							horizontalScrollBar.Value = horizontalScrollBar.Maximum - horizontalScrollBar.LargeChange + 1;
						}
						else
						{
							horizontalScrollBar.Value = value;
						}
					}
				}
			}
		}

		public int ScrollY
		{
			get
			{
				return scrollY;
			}
			set
			{
				VScrollBar scrollBar = verticalScrollBar;

				if (scrollBar != null)
				{
					if (scrollBar.Enabled == true)
					{
						if (value < verticalScrollBar.Minimum)
						{
							verticalScrollBar.Value = verticalScrollBar.Minimum;
						}
						else if (value > verticalScrollBar.Maximum - verticalScrollBar.LargeChange + 1)
						{
							verticalScrollBar.Value = verticalScrollBar.Maximum - verticalScrollBar.LargeChange + 1;
						}
						else
						{
							verticalScrollBar.Value = value;
						}
					}
				}
			}
		}

		public int ViewportHeight
		{
			get { return viewportHeight; }
		}

		public int ViewportWidth
		{
			get { return viewportWidth; }
		}

		public SolidBrush BackgroundBrush
		{
			get { return backgroundBrush; }
		}

		// scroll offsets the double-buffer picture was drawn at
		private int paintedScrollX;
		private int paintedScrollY;

		// fits the viewport and the scroll bars to the panel size and the content size; the
		// scroll position is clamped to the new range
		protected void UpdateScrollBars()
		{
			// Suppresses the ValueChanged handlers, which would otherwise mark the change as a
			// scroll and try to shift the buffer while the ranges are still inconsistent.
			scrollEventsDisabled = true;
			viewportWidth = (verticalScrollBar != null) ? this.Width - verticalScrollBar.Width : this.Width;
			viewportHeight = (horizontalScrollBar != null) ? this.Height - horizontalScrollBar.Height : this.Height;

			if (verticalScrollBar != null)
			{
				verticalScrollBar.Location = new Point(viewportWidth, 0);
				verticalScrollBar.Height = Math.Max(0, viewportHeight);
				verticalScrollBar.LargeChange = Math.Max(1, viewportHeight);
				// Example: content 1000 and viewport 400 enable the bar with maxY 600, so a value
				// of 800 is clamped to 600. Content 300 disables it, maxY is 0 and the value drops
				// back to 0.
				verticalScrollBar.Enabled = contentHeight > viewportHeight;
				int maxY = verticalScrollBar.Enabled ? contentHeight - viewportHeight : 0;
				if (verticalScrollBar.Value > maxY)
					verticalScrollBar.Value = Math.Max(verticalScrollBar.Minimum, maxY);
				scrollY = verticalScrollBar.Value;
			}

			if (horizontalScrollBar != null)
			{
				horizontalScrollBar.Location = new Point(0, viewportHeight);
				horizontalScrollBar.Width = Math.Max(0, viewportWidth);
				horizontalScrollBar.LargeChange = Math.Max(1, viewportWidth);
				horizontalScrollBar.Enabled = contentWidth > viewportWidth;
				int maxX = horizontalScrollBar.Enabled ? contentWidth - viewportWidth : 0;
				if (horizontalScrollBar.Value > maxX)
					horizontalScrollBar.Value = Math.Max(horizontalScrollBar.Minimum, maxX);
				scrollX = horizontalScrollBar.Value;
			}

			scrollEventsDisabled = false;
			// The viewport may have changed size, so the next paint redraws everything.
			paintState = PaintState.Value0;
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			this.UpdateScrollBars();
			this.Invalidate();
		}

		// paints through the double buffer: after a scroll (Value1/Value2) the old picture is
		// shifted and only the uncovered strip is drawn, after a full update (Value0) everything,
		// otherwise (Value3) only the invalidated rectangle
		protected override void OnPaint(PaintEventArgs e)
		{
			// while updates are suspended the last picture is shown as it is
			if (updatesSuspended)
			{
				if (bufferBitmap != null)
					e.Graphics.DrawImageUnscaled(bufferBitmap, 0, 0);
				return;
			}

			// A Bitmap cannot be 0 pixels wide or high, so the buffer is at least 1 × 1 even
			// before the viewport is known.
			int width = Math.Max(1, viewportWidth);
			int height = Math.Max(1, viewportHeight);

			// The buffer always matches the viewport size; a new buffer holds nothing yet, so a
			// full redraw is forced.
			if (bufferBitmap == null || bufferBitmap.Width != width || bufferBitmap.Height != height)
			{
				if (bufferGraphics != null)
					bufferGraphics.Dispose();
				if (bufferBitmap != null)
					bufferBitmap.Dispose();
				bufferBitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
				bufferGraphics = Graphics.FromImage(bufferBitmap);
				paintState = PaintState.Value0;
			}

			Rectangle all = new Rectangle(0, 0, width, height);
			Rectangle dirty = Rectangle.Intersect(e.ClipRectangle, all);
			int deltaY = paintedScrollY - scrollY;
			int deltaX = paintedScrollX - scrollX;

			// A scroll of a whole viewport or more leaves nothing reusable, so it redraws
			// everything instead of shifting.
			if (paintState == PaintState.Value0 || (paintState == PaintState.Value1 && Math.Abs(deltaY) >= height) || (paintState == PaintState.Value2 && Math.Abs(deltaX) >= width))
			{
				dirty = all;
			}
			else if (paintState == PaintState.Value1 && deltaY != 0)
			{
				// the Graphics is released while the bits are locked and made again afterwards
				bufferGraphics.Dispose();
				ShiftBitmapVertically(bufferBitmap, deltaY);
				bufferGraphics = Graphics.FromImage(bufferBitmap);
				// deltaY is the old offset minus the new one, so scrolling down from 100 to 130
				// gives −30, and the strip to draw is the bottom 30 rows, (0, height − 30, width,
				// 30). A positive delta gives the top rows.
				dirty = (deltaY > 0) ? new Rectangle(0, 0, width, deltaY) : new Rectangle(0, height + deltaY, width, -deltaY);
			}
			else if (paintState == PaintState.Value2 && deltaX != 0)
			{
				bufferGraphics.Dispose();
				ShiftBitmapHorizontally(bufferBitmap, deltaX);
				bufferGraphics = Graphics.FromImage(bufferBitmap);
				dirty = (deltaX > 0) ? new Rectangle(0, 0, deltaX, height) : new Rectangle(width + deltaX, 0, -deltaX, height);
			}

			// An empty clip or zero shift leaves the buffer as it is, and it is only copied to the
			// screen.
			if (dirty.Width > 0 && dirty.Height > 0)
			{
				bufferGraphics.SetClip(dirty);
				bufferGraphics.FillRectangle(backgroundBrush, dirty);
				this.DrawContent(bufferGraphics, dirty);
				bufferGraphics.ResetClip();
			}

			e.Graphics.DrawImageUnscaled(bufferBitmap, 0, 0);
			// These offsets are what the next scroll delta is measured from.
			paintedScrollX = scrollX;
			paintedScrollY = scrollY;
			paintState = PaintState.Value3;
		}

		// IDisposable
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// Managed resources are released only on explicit disposal, and the finally
					// block lets the base class dispose even if releasing throws.
					this.ReleaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	};
}

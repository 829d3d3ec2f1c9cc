/*
 * Paints a ToolStrip in a flat style. The background is filled with the strip's back color, and
 * the bottom two pixel rows of the border are drawn over in that same color. Checked buttons get a
 * one-pixel frame in the theme's checked color. A Pen matching the back color is created when the
 * renderer is attached and is replaced whenever the strip's BackColor changes, so the border lines
 * follow the current color.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Ui;

namespace AboutDialogs
{
 internal class ToolStripThemeRenderer : System.Windows.Forms.ToolStripSystemRenderer
  {
    /// <summary>
    /// Pen in the strip's current back color, used only for the bottom border lines; null until
    /// Initialize runs.
    /// </summary>
    private System.Drawing.Pen borderPen;
        protected override void Initialize(System.Windows.Forms.ToolStrip toolStrip) {
            base.Initialize(toolStrip);
            toolStrip.BackColorChanged += new System.EventHandler(ToolStrip_BackColorChanged);
            borderPen = new System.Drawing.Pen(toolStrip.BackColor);
        }
        private void ToolStrip_BackColorChanged(object sender, System.EventArgs e) {
            // Each change replaces the Pen, disposing the previous one.
            borderPen.Dispose();
            borderPen = new System.Drawing.Pen(((System.Windows.Forms.ToolStrip)(sender)).BackColor);
        }
  protected override void OnRenderToolStripBackground(System.Windows.Forms.ToolStripRenderEventArgs e)
  {
    base.OnRenderToolStripBackground(e);
          e.Graphics.Clear(e.BackColor);
  }

  protected override void OnRenderToolStripBorder(System.Windows.Forms.ToolStripRenderEventArgs e)
  {
    base.OnRenderToolStripBorder(e);
          // Mono attaches a renderer without calling Initialize, so it runs here on first use.
          if (borderPen == null) Initialize(e.ToolStrip);
        
          // The base call draws the system border first; the two lines below repaint rows Bottom-1
          // and Bottom-2 across the full width in the back color, e.g. a 28-pixel-high strip gets
          // rows 27 and 26 covered.
          Rectangle toolStripRectangle = e.ToolStrip.ClientRectangle;

    //bottom
          e.Graphics.DrawLine(borderPen, 0, toolStripRectangle.Bottom - 1, toolStripRectangle.Width, toolStripRectangle.Bottom - 1);
          e.Graphics.DrawLine(borderPen, 0, toolStripRectangle.Bottom - 2, toolStripRectangle.Width, toolStripRectangle.Bottom - 2);
        }

  protected override void OnRenderButtonBackground(System.Windows.Forms.ToolStripItemRenderEventArgs e)
  {
    base.OnRenderButtonBackground(e);
    if (!(e.Item is System.Windows.Forms.ToolStripButton))
      return;
    if (e.Item.Pressed)
    {
              e.Graphics.Clear(e.ToolStrip.BackColor);
    }
    if (((System.Windows.Forms.ToolStripButton)(e.Item)).Checked == true)
    {
      // DrawRectangle covers width+1 pixels, so Width-1 keeps the frame inside the item: a
      // 25-pixel-wide button is framed from x=0 to x=24.
      using (System.Drawing.Pen framePen = new System.Drawing.Pen(ThemeColors.CheckedFrameColor))
        e.Graphics.DrawRectangle(framePen, 0, 0, e.Item.Width - 1, e.Item.Height - 1);
    }
  }
  }
}

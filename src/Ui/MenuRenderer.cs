namespace App.Ui
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Renderer of the main menu strip. Items tagged "RoomButton" are drawn as buttons whose
	/// checked state marks the room in front; everything else is drawn the professional way.
	/// </summary>
	internal class MenuRenderer : ToolStripProfessionalRenderer
	{
		public MenuRenderer( bool roundedEdges)
		{
			RoundedEdges = roundedEdges;
		}

		/// <summary>
		/// The strip is filled flat with its own BackColor (the theme's menu colour).
		/// </summary>
		protected override void OnRenderToolStripBackground( ToolStripRenderEventArgs e)
		{
			if( e.ToolStrip is ToolStripDropDown) {
				base.OnRenderToolStripBackground( e);
				return;
			}
			using( SolidBrush brush = new SolidBrush( e.BackColor)) {
				e.Graphics.FillRectangle( brush, e.AffectedBounds);
			}
		}

		protected override void OnRenderMenuItemBackground( ToolStripItemRenderEventArgs e)
		{
			ToolStripMenuItem item = e.Item as ToolStripMenuItem;
			if( item == null || !"RoomButton".Equals( item.Tag)) {
				base.OnRenderMenuItemBackground( e);
				return;
			}
			Color color = item.Checked ? ThemeColors.SelectedBackColor : (item.Selected ? ThemeColors.HoverBackColor : e.ToolStrip.BackColor);
			using( SolidBrush brush = new SolidBrush( color)) {
				e.Graphics.FillRectangle( brush, 0, 0, item.Width, item.Height);
			}
		}

		protected override void OnRenderItemText( ToolStripItemTextRenderEventArgs e)
		{
			ToolStripMenuItem item = e.Item as ToolStripMenuItem;
			if( item != null && "RoomButton".Equals( item.Tag) && (item.Checked || item.Selected)) {
				e.TextColor = Color.White;
			}
			base.OnRenderItemText( e);
		}
	}
}

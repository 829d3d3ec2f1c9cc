namespace App.Ui
{
	using System.Drawing;

	/// <summary>
	/// Colours and fonts of the application theme: a light top bar with its menus and tool
	/// strips, dark room panels and thumbnail grids.
	/// </summary>
	internal static class ThemeColors
	{
		public static Color MenuBackColor = Color.FromArgb( 225, 225, 225);
		public static Color PanelBackground = Color.FromArgb( 40, 40, 40);
		public static Color ItemBackColor = Color.FromArgb( 60, 60, 60);
		public static Color SelectedBackColor = Color.FromArgb( 85, 105, 135);
		public static Color HoverBackColor = Color.FromArgb( 75, 75, 75);
		public static Color BorderColor = Color.FromArgb( 100, 100, 100);
		// Frame of a checked tool strip button.
		public static Color CheckedFrameColor = Color.FromArgb( 120, 120, 120);
		// Background of the edit room's tool column.
		public static Color ToolColumnBackColor = Color.FromArgb( 64, 64, 64);
		// Back colour of path text boxes; text colour on the dark panels.
		public static Color TextBoxBackColor = Color.FromArgb( 40, 40, 40);
		public static Color PanelForeColor = Color.FromArgb( 220, 220, 220);
		// Background of the rooms.
		public static Color RoomBackColor = Color.FromArgb( 53, 53, 53);

		public static Font CreateUiFont( float sizeInPoints)
		{
			return new Font( SystemFonts.MessageBoxFont.FontFamily, sizeInPoints, FontStyle.Regular, GraphicsUnit.Point);
		}
	}
}

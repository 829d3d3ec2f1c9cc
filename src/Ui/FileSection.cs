namespace App.Ui
{
	/// <summary>
	/// The "Header" block at the start of every saved file: file ID and version, the application
	/// that wrote it, its screen size and an optional thumbnail.
	/// </summary>
	internal class FileSection : AbstractProperty
	{
		public StringProperty FileId;

		public IntProperty FileVersion;

		public StringProperty AppId;

		public StringProperty AppName;

		public IntProperty ScreenSizeX;

		public IntProperty ScreenSizeY;

		public ThumbnailProperty Thumbnail;

		/// <summary>
		/// The version defaults to -1, which the reader refuses, so a header without one is not
		/// accepted.
		/// </summary>
		public FileSection(string id) : base(id, null)
		{
			FileId = new StringProperty("FileID", "", null);
			Append(FileId);
			FileVersion = new IntProperty("FileV", -1, null);
			Append(FileVersion);
			AppId = new StringProperty("AppID", "", null);
			Append(AppId);
			AppName = new StringProperty("AppName", "", null);
			Append(AppName);
			ScreenSizeX = new IntProperty("ScreenSizeX", 0, null);
			Append(ScreenSizeX);
			ScreenSizeY = new IntProperty("ScreenSizeY", 0, null);
			Append(ScreenSizeY);
			Thumbnail = new ThumbnailProperty("Thumbnail", null, null);
			Append(Thumbnail);
		}
	}
}

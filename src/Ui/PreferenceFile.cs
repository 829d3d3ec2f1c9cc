namespace App.Ui
{
	/// <summary>
	/// A configuration file of the data directory (Preferences.pref, RecentFiles.cfg), read with
	/// Load and written with Save. It never enters the recent-files list.
	/// </summary>
	internal class PreferenceFile : SerializedFile
	{
		public PreferenceFile(string path, ExtensionFormat format)
			: base(path, format)
		{
		}

		public override string GetDisplayName()
		{
			return SourceName;
		}

		public override string GetSourceKind()
		{
			return null;
		}

		/// <summary>
		/// A configuration file has no image; loading it only checks that its header reads.
		/// </summary>
		protected override void LoadImage(bool preview)
		{
			new TextFileSerializer().ReadHeader(application, SourcePath).Dispose();
		}
	}
}

namespace App.Ui
{
	/// <summary>
	/// Format object of the configuration files: Preferences.pref and RecentFiles.cfg.
	/// </summary>
	internal class PreferenceFileFactory : ExtensionFormat
	{
		public PreferenceFileFactory(ApplicationBase application)
			: base(application, ".pref")
		{
		}

		public override string[] GetExtensions()
		{
			return new string[] { extension, ".cfg" };
		}

		public override string GetDescription()
		{
			return string.Format(OloLocalize.Translations._("{0} Configuration File"), application.GetAppName());
		}

		public override ImageFile CreateFile(string path)
		{
			return new PreferenceFile(path, this);
		}
	}
}

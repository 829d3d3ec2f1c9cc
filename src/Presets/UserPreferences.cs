using System.Globalization;
using App.Color;
using App.Ui;

namespace App.Presets
{
	/// <summary>
	/// The user preferences stored in Preferences.pref: window placement, language, install id,
	/// launch counter, getting-started flag, display colour profile, external editor, JPEG and TIFF
	/// export settings, artist information and the batch folders. A value missing from the file
	/// keeps the default set here.
	/// </summary>
	internal class UserPreferences : AbstractProperty
	{
		public MainFormState mainFormState;

		public DisplayColorPreferences displayColorPrefs;

		public ExternalEditorSettings externalEditorPrefs;

		public JpegExporterSettings JpegSettings;

		public TiffExportSettings TiffSettings;

		public ArtistInfo Artist;

		public BatchPreferences Batch;

		private StringProperty language;

		private StringProperty installId;

		private IntProperty launchCount;

		private BoolProperty hideGettingStarted;

		public UserPreferences(HistoryManager history) : base("Preferences", history)
		{
			mainFormState = new MainFormState();
			Append(mainFormState);
			language = new StringProperty("Language", "Default", null);
			Append(language);
			installId = new StringProperty("InstallID", "", null);
			Append(installId);
			launchCount = new IntProperty("LaunchCount", 0, null);
			Append(launchCount);
			hideGettingStarted = new BoolProperty("HideGettingStarted", false, null);
			Append(hideGettingStarted);
			displayColorPrefs = new DisplayColorPreferences();
			Append(displayColorPrefs);
			externalEditorPrefs = new ExternalEditorSettings();
			Append(externalEditorPrefs);
			JpegSettings = new JpegExporterSettings();
			Append(JpegSettings);
			TiffSettings = new TiffExportSettings();
			Append(TiffSettings);
			Artist = new ArtistInfo();
			Append(Artist);
			Batch = new BatchPreferences();
			Append(Batch);
		}

		/// <summary>
		/// The file ID written into the header of Preferences.pref and checked when it is read.
		/// </summary>
		public string GetFileId()
		{
			return "Preferences";
		}

		/// <summary>
		/// The UI culture of the chosen language; "Default" gives the system's UI culture.
		/// </summary>
		public CultureInfo GetUICulture()
		{
			if (GetLanguage() == "Default")
			{
				return CultureInfo.InstalledUICulture;
			}
			return new CultureInfo(GetLanguage());
		}

		public string GetInstallId()
		{
			return installId.GetStringValue();
		}

		public void SetInstallId(string value)
		{
			installId.SetStringValue(value);
		}

		public int GetLaunchCount()
		{
			return launchCount.GetIntValue();
		}

		public void SetLaunchCount(int value)
		{
			launchCount.SetIntValue(value);
		}

		/// <summary>
		/// A culture name such as "fr-FR", or "Default".
		/// </summary>
		public string GetLanguage()
		{
			return language.GetStringValue();
		}

		public void SetLanguage(string value)
		{
			language.SetStringValue(value);
		}

		public bool GetHideGettingStarted()
		{
			return hideGettingStarted.GetBoolValue();
		}

		public void SetHideGettingStarted(bool value)
		{
			hideGettingStarted.SetBoolValue(value);
		}
	}

	/// <summary>
	/// The stored display colour profile choice, copied to and from DisplayColorProfileSettings.
	/// </summary>
	internal class DisplayColorPreferences : AbstractProperty
	{
		private StringProperty iccFileName;

		private IntProperty colorSpaceMode;

		public DisplayColorPreferences() : base("DisplayColorPrefs", null)
		{
			iccFileName = new StringProperty("IccFileName", "", null);
			Append(iccFileName);
			colorSpaceMode = new IntProperty("ColorSpaceMode", (int)DisplayColorSpaceMode.Value0, null);
			Append(colorSpaceMode);
		}

		public string IccFileName
		{
			get { return iccFileName.GetStringValue(); }
			// DisplayColorProfileSettings starts with no file name; it is stored as "" because a
			// string property cannot write null.
			set { iccFileName.SetStringValue(value ?? ""); }
		}

		public DisplayColorSpaceMode ColorSpaceMode
		{
			get { return (DisplayColorSpaceMode)colorSpaceMode.GetIntValue(); }
			set { colorSpaceMode.SetIntValue((int)value); }
		}
	}

	/// <summary>
	/// The folders of the last batch run.
	/// </summary>
	internal class BatchPreferences : AbstractProperty
	{
		private StringProperty sourceDirectory;

		private StringProperty destinationDirectory;

		public BatchPreferences() : base("BatchPrefs", null)
		{
			sourceDirectory = new StringProperty("SourceDirectory", "", null);
			Append(sourceDirectory);
			destinationDirectory = new StringProperty("DestinationDirectory", "", null);
			Append(destinationDirectory);
		}

		public string GetSourceDirectory()
		{
			return sourceDirectory.GetStringValue();
		}

		public void SetSourceDirectory(string value)
		{
			sourceDirectory.SetStringValue(value);
		}

		public string GetDestinationDirectory()
		{
			return destinationDirectory.GetStringValue();
		}

		public void SetDestinationDirectory(string value)
		{
			destinationDirectory.SetStringValue(value);
		}
	}
}

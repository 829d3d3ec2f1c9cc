/*
 * Central application object, created once through GetInstance. It owns the shared command
 * history, the two room views, the user preferences and the display colour settings. Most parts
 * are built on first use: rooms in GetRoom, preferences in GetPreferences, colour settings in
 * EnsureDisplayColorProfileSettings and the preset manager in GetPresetManager. Preferences live
 * in Preferences.pref under the data directory; LoadPreferences reads them and SavePreferences
 * writes them, and both turn failures into localized errors. The three Edit methods each show a
 * dialog, copy accepted values into preferences and save at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using App.Color;
using App.Ui;
using OloLocalize;

namespace App.Presets
{

    internal class MainApplication : ApplicationBase
    {
        // Fields
        private static MainApplication instance;
        /// <summary>
        /// Created in the constructor and shared with the main form and the browse room.
        /// ClearHistory resets it.
        /// </summary>
        public ActionQueue commandHistory;
        public BrowseRoom browseRoomView;
        public EditRoom editRoomView;
        /// <summary>
        /// Created once, on the first request for the browse room.
        /// </summary>
        private RecentFoldersManager recentFolders;
        private UserPreferences preferences;
        /// <summary>
        /// Null until EnsureDisplayColorProfileSettings fills it from preferences.
        /// </summary>
        private DisplayColorProfileSettings displayColorProfileSettings;
        private PresetManager presetManager;
        private bool reservedFlag;
        /// <summary>
        /// Only stored and returned by SetCommandsEnabled and AreCommandsEnabled. No other code
        /// here reads it.
        /// </summary>
        private bool commandsEnabled;
        private Room activeRoom;
        /// <summary>
        /// Set by CreateMainForm. GetRoom passes it to the recent folders manager, so it is null if
        /// the browse room is requested first.
        /// </summary>
        public MainForm mainWindow;
        public int pendingTasks;
        public int busyCount;
        public int retryCount;
        public int frameCount;
        public bool hasUnsavedChanges;
        /// <summary>
        /// Raised by the ActiveRoom setter when the room actually changes.
        /// </summary>
        public ChangeNotifier roomChangeTracker;

        // Methods
        public static MainApplication GetInstance()
        {
            // The first call creates the single instance, and later calls return that same object.
            if (instance == null)
            {
                instance = new MainApplication();
            }
            return instance;
        }

        protected MainApplication()
        {
            // If any initializer throws, constructed stays false and the finally block disposes
            // the partly built object before the exception leaves.
            bool constructed = false;
            try
            {
                this.browseRoomView = null;
                this.editRoomView = null;
                this.recentFolders = null;
                // The browse room is active at start, so the first GetCurrentRoom builds the
                // browse room.
                this.activeRoom = Room.Value1;
                this.pendingTasks = 0;
                this.busyCount = 0;
                this.retryCount = 0;
                this.frameCount = 0;
                this.hasUnsavedChanges = false;
                // 0x20 is 32, the value the history queue is created with.
                this.commandHistory = new ActionQueue(0x20);
                this.roomChangeTracker = new ChangeNotifier();
                this.preferences = null;
                this.displayColorProfileSettings = null;
                this.presetManager = null;
                this.reservedFlag = false;
                this.commandsEnabled = true;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    this.Dispose(true);
                }
            }
        }

        public override string GetAppId()
        {
            return "EclipseHdrProApp";
        }

        public override string GetAppName()
        {
            return "Eclipse HDR PRO";
        }

        public string GetDisplayName()
        {
            return "Eclipse HDR PRO";
        }

        public string GetShortCode()
        {
            return "pe";
        }

        public override MainFormBase CreateMainForm()
        {
            // Keeps the form in mainWindow, so later room creation can reach it.
            MainForm form = new MainForm(this, this.commandHistory);
            this.mainWindow = form;
            return form;
        }

        public override List<FileFormat> GetFileProviders()
        {
            // The list order is the order callers receive. Only the project file type is given
            // this application.
            List<FileFormat> list = new List<FileFormat>();
            list.Add(new RawFileFormat());
            list.Add(new JpegFileFormat());
            list.Add(new TiffSaveFormat());
            list.Add(new OpenExrFileFormat());
            list.Add(new RadianceFileFormat());
            list.Add(new ProjectFileType(this));
            return list;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool ShouldSkipCrashHandler()
        {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool ConfirmContinueReading(string fileName, string parameter)
        {
            return true;
        }

        public RoomControl GetCurrentRoom()
        {
            // Delegates to GetRoom, which builds the view for the active room on first use.
            return this.GetRoom(this.ActiveRoom);
        }

        public RoomControl GetRoom(Room room)
        {
            if (this.editRoomView == null)
            {
                this.editRoomView = new EditRoom(this);
            }
            // Value2 returns the edit room and Value1 the browse room. Any other Room value throws
            // below.
            switch (room)
            {
                case Room.Value2:
                    if (this.editRoomView == null)
                    {
                        this.editRoomView = new EditRoom(this);
                    }
                    return this.editRoomView;

                case Room.Value1:
                    if (this.browseRoomView == null)
                    {
                        // The recent-folder manager is created once and shared by the browse room. It
                        // takes mainWindow, so CreateMainForm should run before the browse room is
                        // first requested.
                        if (this.recentFolders == null)
                        {
                            this.recentFolders = new RecentFoldersManager(this.mainWindow, this);
                        }
                        // The browse room shares the same command history as the main form and the
                        // single recent folders manager.
                        this.browseRoomView = new BrowseRoom(this, this.commandHistory, this.recentFolders);
                    }
                    return this.browseRoomView;
            }
            throw new InvalidOperationError(Translations.InternalError, "Invalid room ID", 0xde, "XXXOLOAgliNpQFPBVoEbZUJMbTFrGfuOLOXXX", "Tue Oct 29 19:12:55 2019", "XXXOLOCNwvoYtqDrklQoSWpFgAkrSVeOsmKPOsybsAAzyijwNaLihJGCZwIhwZOWKDauVlumDmKSylqtglHsTUWUaabGzLnqmcaiKOOLOXXX");
        }

        public void ClearHistory()
        {
            this.commandHistory.Reset();
        }

        public UserPreferences GetPreferences()
        {
            if (this.preferences == null)
            {
                this.LoadPreferences();
            }
            return this.preferences;
        }

        public void SavePreferences()
        {
            // Loading first means there is always an object to save. A missing file makes
            // LoadPreferences call back here with preferences already set, so the recursion stops
            // after one level.
            if (this.preferences == null)
            {
                this.LoadPreferences();
            }
            string path = ApplicationBase.GetDataDirectory();
            path = Path.Combine(path, "Preferences.pref");
            // Saves with the preferences' own file id and version 1, the same pair LoadPreferences
            // reads with.
            FileErrorInfo result = (new PreferenceFileFactory(this).CreateFile(path) as PreferenceFile).Save(this.preferences, this.preferences.GetFileId(), 1, null, ErrorHandlingMode.Value1);
            // Only Value0 counts as success. Any other status becomes a localized error that
            // names the data directory path.
            if (result.Category != FileErrorCategory.Value0)
            {
                string message = string.Format(Translations._("Unable to save configuration file 'Preferences.pref'. Please verify that you have access to '{0}'."), path);
                throw new InvalidOperationError(message, message, result.Error, 0x113, "XXXOLOAgliNpQFPBVoEbZUJMbTFrGfuOLOXXX", "Tue Oct 29 19:12:55 2019", "XXXOLOJsqEzFkWXnzPxoZouQWbMaNotfiRfaohjiVbbnNJCIkYUahVsAKlYsrburTQEjolsrOLOXXX");
            }
        }

        /// <summary>
        /// Replaces preferences before reading, so fields not found in the file keep the defaults
        /// from the UserPreferences constructor.
        /// </summary>
        private void LoadPreferences()
        {
            this.preferences = new UserPreferences(null);
            string path = ApplicationBase.GetDataDirectory();
            path = Path.Combine(path, "Preferences.pref");
            // Receives the version read from the file. Nothing below checks it.
            int loadedVersion = 0;
            FileErrorInfo result = null;
            (new PreferenceFileFactory(this).CreateFile(path) as PreferenceFile).Load(this.preferences, this.preferences.GetFileId(), 1, ref loadedVersion, ErrorHandlingMode.Value1, ref result);
            // Value9 means a corrupt file and throws. Value1 means the file was not there, so the
            // defaults are written out at once. Value0 means it loaded. Any other status becomes
            // an access error.
            switch (result.Category)
            {
                case FileErrorCategory.Value9:
                    {
                        string message = string.Format(Translations._("Configuration file 'Preferences.pref' is corrupted. You can try to manually delete the file located at '{0}' and restart the application."), path);
                        throw new InvalidOperationError(message, message, result.Error, 0x137, "XXXOLOAgliNpQFPBVoEbZUJMbTFrGfuOLOXXX", "Tue Oct 29 19:12:55 2019", "XXXOLOKFfgMmsZJEKnURbblngmBavgnwpusgktWRszsLWnYFxaePKhpHbkyvzMzjyLMzdVIstkdriPOLOXXX");
                    }
                case FileErrorCategory.Value1:
                    // Preferences are set by now, so SavePreferences skips loading and writes the
                    // constructor defaults, creating the file.
                    this.SavePreferences();
                    return;

                case FileErrorCategory.Value0:
                    return;
            }
            {
                // Reached for any other category, for example an access failure. The message names
                // the full file path.
                string message = string.Format(Translations._("Unable to read configuration file 'Preferences.pref'. Please verify that you have access to '{0}'."), path);
                throw new InvalidOperationError(message, message, result.Error, 0x13e, "XXXOLOAgliNpQFPBVoEbZUJMbTFrGfuOLOXXX", "Tue Oct 29 19:12:55 2019", "XXXOLOKFfgMmsZJEKnURbblngmBavgnwpusgktWRszsLWnYFxaePKhpHbkyvzMzjyLMzdVIstkdriPOLOXXX");
            }
        }

        public DisplayColorProfile GetDisplayColorProfile()
        {
            // The settings are built from preferences on first use, so the profile reflects the
            // saved mode and file name.
            this.EnsureDisplayColorProfileSettings();
            DisplayColorProfile profile = this.displayColorProfileSettings.Profile;
            // An error or a missing profile falls back to the same standard profile that mode
            // Value2 uses.
            if (this.displayColorProfileSettings.HasError || (profile == null))
            {
                profile = DisplayColorProfile.CreateStandard(0);
            }
            return profile;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool EditDisplayColorProfile()
        {
            cOloDialog dialog;
            this.EnsureDisplayColorProfileSettings();
            // The control edits the live settings object itself, so Cancel has to restore it
            // below.
            cDisplayColorSpaceControl ctrl = new cDisplayColorSpaceControl(this.displayColorProfileSettings);
            dialog = new cOloDialog();
            dialog.SetButtons(DialogButtons.Value2);
            dialog.SetContent(ctrl);
            dialog.SetIcon(DialogIcon.Value5);
            dialog.SetMessage(Translations._("Display color profile settings:"));
            dialog.SetTitle(Translations._("Display color profile"));
            dialog.SetResizable(true);
            // Fetched before the dialog, so both branches compare against the stored values.
            UserPreferences prefs = this.GetPreferences();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                // The file name is restored before the mode. Each setter clears the cached profile
                // only when its value differs.
                this.displayColorProfileSettings.IccFileName = prefs.displayColorPrefs.IccFileName;
                this.displayColorProfileSettings.ColorSpaceMode = prefs.displayColorPrefs.ColorSpaceMode;
                return false;
            }
            // Accepted values go into preferences and are written at once. A write failure throws
            // from SavePreferences after the settings object has already changed.
            prefs.displayColorPrefs.IccFileName = this.displayColorProfileSettings.IccFileName;
            prefs.displayColorPrefs.ColorSpaceMode = this.displayColorProfileSettings.ColorSpaceMode;
            this.SavePreferences();
            return true;
        }

        private void EnsureDisplayColorProfileSettings()
        {
            if (this.displayColorProfileSettings == null)
            {
                this.displayColorProfileSettings = new DisplayColorProfileSettings();
                UserPreferences prefs = this.GetPreferences();
                // These setters mark the cache dirty only if the saved values differ from the
                // constructor defaults. The profile itself is loaded later, on first read.
                this.displayColorProfileSettings.IccFileName = prefs.displayColorPrefs.IccFileName;
                this.displayColorProfileSettings.ColorSpaceMode = prefs.displayColorPrefs.ColorSpaceMode;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool EditExternalEditorPreferences()
        {
            cOloDialog dialog;
            UserPreferences settings = this.GetPreferences();
            cExternalEditorPrefsControl control = new cExternalEditorPrefsControl();
            // The control starts from the stored values. Preferences change only through
            // SaveSettings after OK.
            control.LoadSettings(settings.externalEditorPrefs);
            dialog = new cOloDialog();
            dialog.SetButtons(DialogButtons.Value2);
            dialog.SetContent(control);
            dialog.SetIcon(DialogIcon.Value5);
            dialog.SetMessage(Translations._("External Editor Preferences:"));
            dialog.SetTitle(Translations._("External Editor Preferences"));
            dialog.SetResizable(true);
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                control.SaveSettings(settings.externalEditorPrefs);
                this.SavePreferences();
                return true;
            }
            return false;
        }

        public string GetExternalEditorPath()
        {
            // Reading preferences may load or create the preferences file first.
            return this.GetPreferences().externalEditorPrefs.EditorPath;
        }

        public string GetExternalEditorName()
        {
            string path = this.GetExternalEditorPath();
            if (!string.IsNullOrEmpty(path))
            {
                // A path ending in Editor.exe yields Editor.
                return Path.GetFileNameWithoutExtension(path);
            }
            // Null or empty paths give null rather than an empty name.
            return null;
        }

        public ExternalEditorExportFileType GetExportFileType()
        {
            return this.GetPreferences().externalEditorPrefs.ExportFileType;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool EditLanguagePreferences()
        {
            cOloDialog dialog;
            string language;
            cLanguagePrefsControl control = new cLanguagePrefsControl();
            System.Globalization.CultureInfo[] supportedCultures = Translations.GetSupportedCultures();
            List<System.Globalization.CultureInfo> list = new List<System.Globalization.CultureInfo>();
            // Entry 0 is null and stands for the default language. Real cultures start at index 1.
            list.Add(null);
            for (int i = 0; i < supportedCultures.Length; i++)
            {
                list.Add(supportedCultures[i]);
            }
            control.SetCultures(list.ToArray());
            UserPreferences prefs = this.GetPreferences();
            int index = 0;
            // Searches from index 1 for a culture whose Name matches the stored language, ignoring
            // case. If none matches, index stays 0, the default entry.
            if (1 < list.Count)
            {
                int cultureIndex = 1;
                do
                {
                    if (prefs.GetLanguage().ToLowerInvariant() == list[cultureIndex].Name.ToLowerInvariant())
                    {
                        index = cultureIndex;
                        break;
                    }
                    cultureIndex++;
                }
                while (cultureIndex < list.Count);
            }
            control.SetSelectedIndex(index);
            dialog = new cOloDialog();
            dialog.SetButtons(DialogButtons.Value2);
            dialog.SetContent(control);
            dialog.SetIcon(DialogIcon.Value5);
            dialog.SetMessage(Translations._("Language Preferences:"));
            dialog.SetTitle(Translations._("Language Preferences"));
            dialog.SetResizable(true);
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return false;
            }
            index = control.GetSelectedIndex();
            // Index 0 is stored as the word Default. Any other index stores that culture's Name,
            // for example fr-FR.
            if (index == 0)
            {
                language = "Default";
            }
            else
            {
                language = list[index].Name;
            }
            // Only a real change, compared case-insensitively, is saved and followed by the
            // restart notice. Confirming the current language still returns true.
            if (prefs.GetLanguage().ToLowerInvariant() != language.ToLowerInvariant())
            {
                prefs.SetLanguage(language);
                this.SavePreferences();
                string title = Translations._("Language changed", new object[] { this.GetAppName() });
                string text = Translations._("Restart required:", new object[] { this.GetAppName() });
                // Arguments are message, then heading text, then caption. Each gets the
                // application name.
                MessageDialog.ShowInformationWithCaption(Translations._("You must restart {0} for this change to take effect", new object[] { this.GetAppName() }), text, title);
            }
            return true;
        }

        public PresetManager GetPresetManager()
        {
            if (this.presetManager == null)
            {
                // Created on first request and kept for the rest of the run.
                this.presetManager = new PresetManager();
            }
            return this.presetManager;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddPreset(string name, AbstractProperty property)
        {
            // GetPresetManager creates presetManager when it is null, so the AddPreset call below
            // never runs on a null field.
            if (this.presetManager == null)
            {
                this.GetPresetManager();
            }
            return this.presetManager.AddPreset(true, name, property);
        }

        public void SetCommandsEnabled([MarshalAs(UnmanagedType.U1)] bool enabled)
        {
            this.commandsEnabled = enabled;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool AreCommandsEnabled()
        {
            return this.commandsEnabled;
        }

        public static void LogEntry(string name, string value)
        {
        }

        public static void SetCameraName(string cameraName)
        {
            // Null or empty names throw before anything is logged.
            if (string.IsNullOrEmpty(cameraName))
            {
                throw new ArgumentError(Translations.InternalError, "pCameraName cannot be null nor empty.", 0x2b7, "XXXOLOAgliNpQFPBVoEbZUJMbTFrGfuOLOXXX", "Tue Oct 29 19:12:55 2019", "XXXOLOwBkfgyVpfeELIvnDmFpentTLwLBhdYfnpfrBVToTAJdqrGKeETUJeYtrXqQPQGeRBgpGNxmEzRHIlOtBARxMtOLOXXX");
            }
            LogEntry("Camera", cameraName);
        }

        public Room ActiveRoom
        {
            get
            {
                return this.activeRoom;
            }
            set
            {
                // Only a real change raises roomChangeTracker, so setting the current room again
                // notifies no one.
                if (this.activeRoom != value)
                {
                    this.activeRoom = value;
                    this.roomChangeTracker.Raise();
                }
            }
        }
    }
}

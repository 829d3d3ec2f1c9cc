/*
 * Keeps an in-memory list of project presets loaded from two subfolders of the user's Documents
 * folder, with factory presets first and user presets after them, and each group ordered by
 * NaturalStringComparer on the full file path. The constructor creates both folders if they are
 * missing and fills the list, and factory preset names are replaced by translated names from a
 * fixed lookup table. Callers address presets by list index through GetPreset, EditPreset and
 * RemovePreset. AddPreset and EditPreset both go through EditAndSave, which can show an editor
 * dialog and then writes the preset to disk. A successful add, edit or removal raises
 * presetsChanged once the list and the file are updated.
 */
namespace App.Presets
{
    using App.Ui;
    using OloLocalize;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    internal class PresetManager
    {
        /// <summary>
        /// List position is the index callers pass in. Factory entries take the lowest indices
        /// because they load first, new presets are appended at the end, and a removal shifts every
        /// later index down by one.
        /// </summary>
        private List<ProjectPreset> presets;
        /// <summary>
        /// Copied into a local before the null check at each raise, so it is invoked only when a
        /// handler is attached, and always with an empty EventArgs.
        /// </summary>
        private EventHandler presetsChanged;

        public PresetManager()
        {
            this.presets = new List<ProjectPreset>();
            // Any exception from folder setup or loading is swallowed here. A failure midway
            // leaves the manager with whatever presets were added before it, possibly none.
            try
            {
                string folder = null;
                // A null or empty result means the Documents path was empty or the folder could
                // not be created, and that group of presets is skipped.
                folder = this.EnsureDocumentsFolder(this.FactoryPresetFolder);
                if (!string.IsNullOrEmpty(folder))
                {
                    this.LoadPresets(folder, true);
                }
                folder = this.EnsureDocumentsFolder(this.UserPresetFolder);
                if (!string.IsNullOrEmpty(folder))
                {
                    this.LoadPresets(folder, false);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Joins the Documents path and subFolder, creates the directory if it is missing, and
        /// returns the full path. Returns null when the Documents path is empty or the directory
        /// still does not exist after CreateDirectory.
        /// </summary>
        private string EnsureDocumentsFolder(string subFolder)
        {
            string folder = null;
            try
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                if (string.IsNullOrEmpty(path))
                {
                    return null;
                }
                // A backslash is added only when the Documents path lacks one, so "C:\Docs" and
                // "C:\Docs\" with subFolder "A\Presets\User" both give "C:\Docs\A\Presets\User".
                folder = string.Concat(string.Concat(path, !path.EndsWith("\\") ? "\\" : ""), subFolder);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                    if (!Directory.Exists(folder))
                    {
                        return null;
                    }
                }
            }
            catch (Exception)
            {
            }
            return folder;
        }

        /// <summary>
        /// Reads every file in the folder regardless of extension and sorts the full paths. It
        /// parses each file with ProjectPreset.LoadPreset and appends the results to the shared
        /// list as one batch. Files that throw or yield null are skipped silently. GetFiles sits
        /// outside any try, so an unreadable folder throws to the caller.
        /// </summary>
        private void LoadPresets(string folder, bool isFactory)
        {
            MainApplication.GetInstance();
            List<string> fileNames = new List<string>();
            FileInfo[] files = new DirectoryInfo(folder).GetFiles();
            for (int index = 0; index < files.Length; index++)
            {
                FileInfo info = files[index];
                string fileName = null;
                try
                {
                    fileName = info.FullName;
                }
                catch (Exception)
                {
                }
                if (!string.IsNullOrEmpty(fileName))
                {
                    fileNames.Add(fileName);
                }
            }
            // The sorted order becomes the order of this group in the list, and so fixes their
            // indices.
            NaturalStringComparer.SortNaturally(fileNames);
            List<ProjectPreset> loaded = new List<ProjectPreset>();
            foreach (string fileName in fileNames)
            {
                try
                {
                    ProjectPreset item = ProjectPreset.LoadPreset(fileName);
                    if (item != null)
                    {
                        loaded.Add(item);
                    }
                }
                catch (Exception)
                {
                }
            }
            // Translation runs on this batch before it joins the list, so only presets from the
            // factory folder are renamed.
            if (isFactory)
            {
                this.LocalizeFactoryNames(loaded);
            }
            this.presets.AddRange(loaded);
        }

        /// <summary>
        /// Builds a table mapping each known English factory display name to its translation under
        /// the "Factory Preset Name" context. It then replaces a preset's display name only when
        /// that name matches a key exactly. Unmatched names keep their stored text. The table is
        /// rebuilt on every call.
        /// </summary>
        private void LocalizeFactoryNames(List<ProjectPreset> factoryPresets)
        {
            string translated = null;
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("Reset all", OloLocalize.Translations._p("Factory Preset Name", "Reset all"));
            dictionary.Add("Grunge", OloLocalize.Translations._p("Factory Preset Name", "Grunge"));
            dictionary.Add("Grungier!", OloLocalize.Translations._p("Factory Preset Name", "Grungier!"));
            dictionary.Add("Over the top!", OloLocalize.Translations._p("Factory Preset Name", "Over the top!"));
            dictionary.Add("I love halos!", OloLocalize.Translations._p("Factory Preset Name", "I love halos!"));
            dictionary.Add("Grunge Warm", OloLocalize.Translations._p("Factory Preset Name", "Grunge Warm"));
            dictionary.Add("Grunge Cold", OloLocalize.Translations._p("Factory Preset Name", "Grunge Cold"));
            dictionary.Add("B&W Natural", OloLocalize.Translations._p("Factory Preset Name", "B&W Natural"));
            dictionary.Add("B&W Strong", OloLocalize.Translations._p("Factory Preset Name", "B&W Strong"));
            dictionary.Add("B&W Old Photo", OloLocalize.Translations._p("Factory Preset Name", "B&W Old Photo"));
            dictionary.Add("B&W Old Photo 2", OloLocalize.Translations._p("Factory Preset Name", "B&W Old Photo 2"));
            dictionary.Add("Raw Recovery", OloLocalize.Translations._p("Factory Preset Name", "Raw Recovery"));
            dictionary.Add("Sepia", OloLocalize.Translations._p("Factory Preset Name", "Sepia"));
            dictionary.Add("Sepia Soft", OloLocalize.Translations._p("Factory Preset Name", "Sepia Soft"));
            dictionary.Add("Sepia + Color", OloLocalize.Translations._p("Factory Preset Name", "Sepia + Color"));
            dictionary.Add("Selenium Toning", OloLocalize.Translations._p("Factory Preset Name", "Selenium Toning"));
            dictionary.Add("Cyanotype", OloLocalize.Translations._p("Factory Preset Name", "Cyanotype"));
            dictionary.Add("Cyanotype 2", OloLocalize.Translations._p("Factory Preset Name", "Cyanotype 2"));
            dictionary.Add("Cyanotype Negative", OloLocalize.Translations._p("Factory Preset Name", "Cyanotype Negative"));
            dictionary.Add("Infrared", OloLocalize.Translations._p("Factory Preset Name", "Infrared"));
            dictionary.Add("Cold Toning", OloLocalize.Translations._p("Factory Preset Name", "Cold Toning"));
            dictionary.Add("Warm Toning", OloLocalize.Translations._p("Factory Preset Name", "Warm Toning"));
            dictionary.Add("Natural", OloLocalize.Translations._p("Factory Preset Name", "Natural"));
            dictionary.Add("Blue / Orange Toning", OloLocalize.Translations._p("Factory Preset Name", "Blue / Orange Toning"));
            dictionary.Add("Green / Yellow Toning", OloLocalize.Translations._p("Factory Preset Name", "Green / Yellow Toning"));
            dictionary.Add("Black or White", OloLocalize.Translations._p("Factory Preset Name", "Black or White"));
            dictionary.Add("Black or White Negative", OloLocalize.Translations._p("Factory Preset Name", "Black or White Negative"));
            dictionary.Add("Blue Sky", OloLocalize.Translations._p("Factory Preset Name", "Blue Sky"));
            dictionary.Add("Grey Sky", OloLocalize.Translations._p("Factory Preset Name", "Grey Sky"));
            dictionary.Add("Green only", OloLocalize.Translations._p("Factory Preset Name", "Green only"));
            dictionary.Add("Desaturated Grass", OloLocalize.Translations._p("Factory Preset Name", "Desaturated Grass"));
            dictionary.Add("Old Photo", OloLocalize.Translations._p("Factory Preset Name", "Old Photo"));
            dictionary.Add("Old Postcard", OloLocalize.Translations._p("Factory Preset Name", "Old Postcard"));
            dictionary.Add("Natural More Details", OloLocalize.Translations._p("Factory Preset Name", "Natural More Details"));
            dictionary.Add("Shifted Colors", OloLocalize.Translations._p("Factory Preset Name", "Shifted Colors"));
            dictionary.Add("Half Desaturated", OloLocalize.Translations._p("Factory Preset Name", "Half Desaturated"));
            dictionary.Add("Natural Colorful", OloLocalize.Translations._p("Factory Preset Name", "Natural Colorful"));
            dictionary.Add("Natural Soft", OloLocalize.Translations._p("Factory Preset Name", "Natural Soft"));
            dictionary.Add("Natural Very Soft", OloLocalize.Translations._p("Factory Preset Name", "Natural Very Soft"));
            dictionary.Add("Natural Global", OloLocalize.Translations._p("Factory Preset Name", "Natural Global"));
            dictionary.Add("Natural Global 2", OloLocalize.Translations._p("Factory Preset Name", "Natural Global 2"));
            for (int index = 0; index < factoryPresets.Count; index++)
            {
                // A preset from the factory folder that reports itself as a user preset keeps its
                // stored name.
                if (factoryPresets[index].GetIsUserPreset())
                {
                    continue;
                }
                // TryGetValue overwrites translated in any case, so this reset has no effect on the
                // result.
                translated = "";
                // The lookup uses the default case-sensitive string comparer, so a stored name
                // "grunge" would not match the key "Grunge".
                if (dictionary.TryGetValue(factoryPresets[index].GetDisplayName(), out translated))
                {
                    factoryPresets[index].SetDisplayName(translated);
                }
            }
        }

        /// <summary>
        /// Returns the list entry itself. Any index below zero or at or above Count throws
        /// IndexOutOfRangeError.
        /// </summary>
        public ProjectPreset GetPreset(int index)
        {
            if ((index < 0) || (index >= this.presets.Count))
            {
                throw new IndexOutOfRangeError(OloLocalize.Translations.InternalError, "pIndex is out of range", 0xd9, "XXXOLOLZKygrxyjnjnRBaxopXgUJRWQgPOLOXXX", "Tue Oct 22 18:56:23 2019", "XXXOLOEXDlGSBaGujzVTXMVGhbEMENousSIJaeiZWKnFoSgOLquzVPMpvVUQjuXnZFAJCilfhHOSslTKWXVFXLMKgbsjNOLOXXX");
            }
            return this.presets[index];
        }

        /// <summary>
        /// Creates a preset called name that holds one property and saves it as a new file through
        /// EditAndSave. Only when that succeeds is the preset appended and presetsChanged raised.
        /// If the user cancels or the save fails, the method returns false and the preset is never
        /// added to the list.
        /// </summary>
        public bool AddPreset(bool showEditor, string name, AbstractProperty property)
        {
            ProjectPreset item = new ProjectPreset(name);
            item.AddProperty(property);
            if (this.EditAndSave(showEditor, false, item))
            {
                this.presets.Add(item);
                EventArgs e = new EventArgs();
                EventHandler handler = this.presetsChanged;
                if (handler != null)
                {
                    handler(this, e);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Edits the preset at index in the dialog and saves it back through Save, keeping its
        /// place in the list. Returns false when the dialog is cancelled or the save fails, and in
        /// that case no event is raised.
        /// </summary>
        public bool EditPreset(int index)
        {
            if ((index < 0) || (index >= this.presets.Count))
            {
                throw new IndexOutOfRangeError(OloLocalize.Translations.InternalError, "pIndex is out of range", 0xf7, "XXXOLOLZKygrxyjnjnRBaxopXgUJRWQgPOLOXXX", "Tue Oct 22 18:56:23 2019", "XXXOLOdzLhJdoyjYrVKxcTSrhhNTLTLukPyqeDbfVtMMRBkGsFRXqjrdbbKfwcqFCvkoOLOXXX");
            }
            if (!this.EditAndSave(true, true, this.presets[index]))
            {
                return false;
            }
            EventArgs e = new EventArgs();
            EventHandler handler = this.presetsChanged;
            if (handler != null)
            {
                handler(this, e);
            }
            return true;
        }

        /// <summary>
        /// With askUser set, a Yes/No question naming the preset must be answered Yes. The preset's
        /// own Delete must then succeed before the entry leaves the list, so a declined prompt or
        /// failed delete leaves the list unchanged and returns false.
        /// </summary>
        public bool RemovePreset(bool askUser, int index)
        {
            if ((index < 0) || (index >= this.presets.Count))
            {
                throw new IndexOutOfRangeError(OloLocalize.Translations.InternalError, "pIndex is out of range", 0x111, "XXXOLOLZKygrxyjnjnRBaxopXgUJRWQgPOLOXXX", "Tue Oct 22 18:56:23 2019", "XXXOLOnoviwodrIDfwumHzRlCIYBGggYkbQdURuRGPKEpJpeBbtLUsxovmbRDdffeyfKqAztDSROLOXXX");
            }
            if (askUser && (MessageDialog.ShowYesNoQuestion(string.Format(OloLocalize.Translations.@_("Are you sure you want to delete '{0}' preset?"), new object[] { this.presets[index].GetDisplayName() }), OloLocalize.Translations.@_("Delete Preset")) != DialogResult.Yes))
            {
                return false;
            }
            if (!this.presets[index].Delete())
            {
                return false;
            }
            this.presets.RemoveAt(index);
            EventArgs e = new EventArgs();
            EventHandler handler = this.presetsChanged;
            if (handler != null)
            {
                handler(this, e);
            }
            return true;
        }

        /// <summary>
        /// Shared path for adding and editing. With showEditor set, it shows a resizable modal
        /// dialog whose text depends on isEdit, and copies the control's values into the preset
        /// only when OK is pressed. With isEdit false, the preset is written to a new file in the
        /// user folder; with isEdit true, it is written through Save.
        /// </summary>
        private bool EditAndSave(bool showEditor, bool isEdit, ProjectPreset preset)
        {
            if (showEditor)
            {
                cProjectPresetEditControl control = new cProjectPresetEditControl();
                control.LoadValues(preset);
                cOloDialog dialog = new cOloDialog();
                dialog.SetButtons(DialogButtons.Value2);
                dialog.SetContent(control);
                dialog.SetIcon(DialogIcon.Value5);
                if (isEdit)
                {
                    dialog.SetMessage(OloLocalize.Translations.@_("Edit preset:"));
                    dialog.SetTitle(OloLocalize.Translations.@_("Edit Preset"));
                }
                else
                {
                    dialog.SetMessage(OloLocalize.Translations.@_("New preset from current settings:"));
                    dialog.SetTitle(OloLocalize.Translations.@_("New Preset"));
                }
                dialog.SetResizable(true);
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                control.SaveValues(preset);
                // Trim makes a whitespace-only name such as "   " count as empty, and such a
                // preset then receives a translated default name.
                if (preset.GetDisplayName().Trim().Length == 0)
                {
                    preset.SetName(OloLocalize.Translations.@_("Untilted"));
                }
            }
            if (!isEdit)
            {
                string path;
                // Same folder as UserPresetFolder. Ensuring it again at save time recreates it if
                // it was removed after startup.
                string folder = this.EnsureDocumentsFolder(string.Format("{0}\\Presets\\User", MainApplication.GetInstance().GetDisplayName()));
                if (string.IsNullOrEmpty(folder))
                {
                    return false;
                }
                try
                {
                    // The request starts from "Preset.ecx" in that folder with extension ".ecx".
                    // Any exception from computing the path makes the add return false before
                    // anything is written.
                    path = FileHelper.ComputeUniquePath(string.Concat(folder, "\\Preset.ecx"), null, ".ecx", false);
                }
                catch (Exception)
                {
                    return false;
                }
                return preset.SaveToPath(path);
            }
            return preset.Save();
        }

        /// <summary>
        /// Valid indices for GetPreset, EditPreset and RemovePreset run from 0 to Count - 1.
        /// </summary>
        public int Count
        {
            get
            {
                return this.presets.Count;
            }
        }

        /// <summary>
        /// Relative to Documents and prefixed with the application's display name, so a display
        /// name "App" gives "App\Presets\Factory".
        /// </summary>
        private string FactoryPresetFolder
        {
            get
            {
                return string.Format("{0}\\Presets\\Factory", MainApplication.GetInstance().GetDisplayName());
            }
        }

        /// <summary>
        /// Same layout as the factory folder but ending in "User". EditAndSave builds this string
        /// again when it saves new presets.
        /// </summary>
        private string UserPresetFolder
        {
            get
            {
                return string.Format("{0}\\Presets\\User", MainApplication.GetInstance().GetDisplayName());
            }
        }
    }
}

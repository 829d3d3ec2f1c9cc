/*
 * Holds the browsing state for one owner control: the current file selection, the zoom level, an
 * ImageSelection, and a list of recently visited folders kept in BrowseRecentFolder.cfg in the
 * application data directory. Each setter raises its matching ChangeNotifier so listeners can
 * refresh. NavigateTo ties the parts together: it resets history and selection, opens the folder
 * in the presenter, then moves that folder to the front of the recent list and saves it. The
 * recent list is read from disk on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using App.Ui;

namespace App.Presets
{
    /// <summary>
    /// Owns the file selection, the zoom level, the Image Selection and their change signals, plus
    /// the saved recent-folder list.
    /// </summary>
    internal class RecentFoldersManager : IDisposable
    {
        private int zoomLevel;
        public ChangeNotifier ZoomSignal;
        public ChangeNotifier PickerSignal;
        public ChangeNotifier FileSelectionSignal;
        public ImageSelection Picker;
        private RecentFilesPresenter browser;
        private List<string> selectedFiles;
        private MainApplication application;
        private List<string> recentFolders;

        /// <summary>
        /// Zoom starts at 100. Picker is given PickerSignal, so its own changes reach the same
        /// listeners. recentFolders stays null until GetRecentFolders or AddRecentFolder first
        /// needs it.
        /// </summary>
        public RecentFoldersManager(Control owner, MainApplication application)
        {
            this.application = application;
            zoomLevel = 100;
            browser = new RecentFilesPresenter(owner, application.GetFileProviders());
            selectedFiles = new List<string>();
            ZoomSignal = new ChangeNotifier();
            PickerSignal = new ChangeNotifier();
            FileSelectionSignal = new ChangeNotifier();
            Picker = new ImageSelection(PickerSignal);
            recentFolders = null;
        }

        /// <summary>
        /// Does nothing if the presenter already shows this path. Otherwise it clears history and
        /// the selection and raises FileSelectionSignal before the presenter switches folders.
        /// </summary>
        public void NavigateTo(string path)
        {
            if (browser.GetFolder() != path)
            {
                application.ClearHistory();
                selectedFiles.Clear();
                FileSelectionSignal.Raise();
                browser.OpenFolder(path);
                AddRecentFolder(path);
            }
        }

        public void SetSelectedFiles(List<string> newSelection)
        {
            selectedFiles.Clear();
            // Copies the entries, so later changes to newSelection do not alter this list.
            foreach (string file in newSelection)
                selectedFiles.Add(file);
            FileSelectionSignal.Raise();
        }

        /// <summary>
        /// Any exception is swallowed, so the list keeps whatever entries were read before the
        /// failure. A read, missing or empty file can leave it empty.
        /// </summary>
        private void LoadRecentFolders()
        {
            if (recentFolders != null)
            {
                if (recentFolders is IDisposable)
                    ((IDisposable)recentFolders).Dispose();
                recentFolders = null;
            }
            recentFolders = new List<string>();
            try
            {
                string path = Path.Combine(ApplicationBase.GetDataDirectory(), "BrowseRecentFolder.cfg");
                if (File.Exists(path))
                {
                    using (StreamReader streamReader = new StreamReader(path))
                    {
                        string str;
                        while ((str = streamReader.ReadLine()) != null)
                        {
                            if (recentFolders == null)
                                LoadRecentFolders();
                            // Lines are added while the count is eight or less, so at most nine
                            // entries are loaded and the rest of the file is ignored.
                            if (recentFolders.Count > 8)
                                break;
                            if (recentFolders == null)
                                LoadRecentFolders();
                            recentFolders.Add(str);
                        }
                        return;
                    }
                }
                // With no saved file, a single default entry is built from the Personal folder and
                // the display name. If the Personal folder path is empty, the list stays empty.
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                if (string.IsNullOrEmpty(folderPath))
                    return;
                if (recentFolders == null)
                    LoadRecentFolders();
                recentFolders.Add(string.Format("{0}\\{1}\\Sample Files\\", folderPath, application.GetDisplayName()));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rewrites the whole file from the current list, loading it first if needed. Write errors
        /// are ignored.
        /// </summary>
        private void SaveRecentFolders()
        {
            try
            {
                using (StreamWriter streamWriter = new StreamWriter(Path.Combine(ApplicationBase.GetDataDirectory(), "BrowseRecentFolder.cfg")))
                {
                    foreach (string value in GetRecentFolders())
                        streamWriter.WriteLine(value);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// An existing path is moved to index 0 rather than added twice. Example with a new path:
        /// eight entries grow to nine, so index 8 (the old eighth entry) is dropped, leaving eight.
        /// </summary>
        private void AddRecentFolder(string path)
        {
            if (recentFolders == null)
                LoadRecentFolders();
            int index;
            if ((index = recentFolders.IndexOf(path)) != -1)
            {
                recentFolders.RemoveAt(index);
                recentFolders.Insert(0, path);
            }
            else
            {
                recentFolders.Insert(0, path);
                if (recentFolders.Count >= 9)
                    recentFolders.RemoveAt(8);
            }
            SaveRecentFolders();
        }

        public RecentFilesPresenter GetBrowser()
        {
            return browser;
        }

        /// <summary>
        /// Returns the field itself, not a copy, so changes made by the caller raise no signal.
        /// </summary>
        public List<string> GetSelectedFiles()
        {
            return selectedFiles;
        }

        public List<string> GetRecentFolders()
        {
            if (recentFolders == null)
                LoadRecentFolders();
            return recentFolders;
        }

        public int GetZoomLevel()
        {
            return zoomLevel;
        }

        /// <summary>
        /// Raises ZoomSignal even when the value is unchanged.
        /// </summary>
        public void SetZoomLevel(int value)
        {
            zoomLevel = value;
            ZoomSignal.Raise();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace App.Ui
{
	// recently used files
    internal class RecentFilesOption : AbstractProperty
	{
        // variables
        private IntProperty maxVisibleCount;           // max. number of recently used files to show
        /// <summary>
        /// Newest first: index 0 is the most recently registered file, and the list is kept to at
        /// most 100 entries.
        /// </summary>
        private RecentFileList recentFiles;      // list of recently used files
        private RecentFilesPresenter menuPresenter;    // tool strip menu items

        // external refences
        private Control ownerControl;
        private List<FileFormat> fileFormats;
		public RecentFilesOption(Control owner, List<FileFormat> formats, HistoryManager history) : base("RecentFiles", history)
		{
            ownerControl = owner;
            fileFormats = formats;

            // Default of 100 matches the hard cap in RegisterFile, so by default every stored
            // entry can be shown.
            maxVisibleCount = new IntProperty("MaxVisibleCount", 100, history);
            recentFiles = new RecentFileList(history);
            menuPresenter = new RecentFilesPresenter(ownerControl, fileFormats);

            Append(maxVisibleCount);
            Append(recentFiles);
		}

        public override void UpdateFrom(AbstractProperty property)
        {
            base.UpdateFrom(property);

            UpdateMenuItems();
        }

        public override void ReadFrom(TextFileSerializer serializer, PropertyElement element)
        {
            base.ReadFrom(serializer, element);

            UpdateMenuItems();
        }

        // updates the tool strip menu items
        private void UpdateMenuItems()
        {
	        List<string> list = new List<string>();

	        // Stops at whichever is smaller, the stored count or the visible limit, so an empty
	        // list yields an empty menu.
	        for (int i = 0; (i < recentFiles.GetChildCount()) && (i < maxVisibleCount.GetIntValue()); i++)
	        {
                RecentFileEntry entry;

                entry = recentFiles.GetChild(i) as RecentFileEntry;
		        list.Add(entry.GetFileName());
	        }

            menuPresenter.Reset(list);
        }

        // reoders the list of recently opened files
        public void RegisterFile(String pPath)
        {
	        int n;
            RecentFileEntry entry;
	        DateTime dateTimeNow;

            // Normalizing to a full path makes relative and absolute spellings of the same file
            // match in IndexOf instead of making duplicates.
            pPath = Path.GetFullPath(pPath);    // convert from relative path to absolute path (if it's not one already)
	
	        n = recentFiles.IndexOf(pPath);
            if (n != -1)
	        {   // we already have this filename on the list
		        entry = recentFiles.GetChild(n) as RecentFileEntry;  // get it
		        dateTimeNow = DateTime.UtcNow;
		        entry.SetDate(dateTimeNow);  // update its date

		        recentFiles.RemoveChildAt(n);  // remove it from its current place in the list
		        recentFiles.InsertChild(entry, 0);    // insert it at the start of the list

		        // The menu may hold fewer items than the list because it is capped by the visible
		        // count, so a stored entry at index n may have no menu item yet.
		        if (menuPresenter.GetPage(n) != null)
		        {   // menu item for this filename already exists - need to move it too
			        menuPresenter.MovePage(n, 0);  // need to move this menu item to the correct index
		        }
		        else
		        {   // menu item doesn't exist yet
			        menuPresenter.InsertPage(0, pPath, maxVisibleCount.GetIntValue()); // create a new menu item at index 0
		        }
	        }
	        else
	        {
                recentFiles.InsertChild(new RecentFileEntry(pPath, owner), 0);    // insert this new filenmae at the start of the list
                menuPresenter.InsertPage(0, pPath, maxVisibleCount.GetIntValue()); // create a new menu item at index 0
            }

	        // Runs after the insert, so the list peaks at 101 entries and is trimmed back; index
	        // 100 is the oldest after moving the new entry to the front.
	        if (recentFiles.GetChildCount() > 100)
	        {
		        recentFiles.RemoveChildAt(100);  // remove list item 100, the oldest one, so that there are at most 100 items
	        }
        }

        public RecentFilesPresenter GetMenuPresenter()
        {
	        return menuPresenter;
        }

        public int MaxVisibleCount
        {
	        get { return maxVisibleCount.GetIntValue(); }
        }

        /// <summary>
        /// The empty try keeps the dispose pattern in place; only the base class holds resources to
        /// release.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
	};
}

/*
 * Keeps an ordered list of image pages built from file paths or from a folder's supported files,
 * opens them on a background worker or on the calling thread, and keeps a folder's pages in step
 * with file system events. The methods that change the list or start a load first call CancelAsync
 * on any running worker and then briefly enter the object's monitor. worker_DoWork holds that
 * monitor for its whole loop, so the wait returns only once the loop has stopped. changeTracker
 * reports -1 for a change to the list or a page index once that page has been opened, and
 * modifiedNotifier reports edits. Watcher events are replayed on the owner control's thread before
 * they touch the pages.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.Ui
{
    internal partial class RecentFilesPresenter : IDisposable
    {
        /// <summary>
        /// The current background load, or null when none runs or when the last load ran on the
        /// calling thread.
        /// </summary>
        BackgroundWorker worker;
        /// <summary>
        /// Copied from the Cancelled flag of the last completed background run, so it stays false
        /// until a run completes.
        /// </summary>
        bool cancelled;
        /// <summary>
        /// firstIndex and lastIndex are the inclusive range worker_DoWork walks, and they are set
        /// before each run.
        /// </summary>
        int firstIndex;
        int lastIndex;
        List<FileFormat> formats;
        List<ImageFile> pages;
        public IntNotifier changeTracker;
        public ChangeNotifier modifiedNotifier;
        /// <summary>
        /// Set by edits and cleared by each completed background run, whether or not that run was
        /// cancelled.
        /// </summary>
        bool modified;
        /// <summary>
        /// Set by OpenFolder and cleared by Reset.
        /// </summary>
        string folder;
        EventHandler pagesChanged;
        /// <summary>
        /// Non-null only while a folder is followed; the event handlers compare their sender with
        /// it.
        /// </summary>
        FileSystemWatcher watcher;
        /// <summary>
        /// The control whose thread the watcher events are marshalled to.
        /// </summary>
        Control owner;
        /// <summary>
        /// The format list is stored as given, and its order matters because FindFormatIndex takes
        /// the first format that accepts a path.
        /// </summary>
        public RecentFilesPresenter(Control ownerControl, List<FileFormat> fileFormats)
        {
            pages = new List<ImageFile>();
            formats = fileFormats;
            changeTracker = new IntNotifier();
            modifiedNotifier = new ChangeNotifier();
            owner = ownerControl;
            watcher = null;
        }
        /// <summary>
        /// Stops and waits for any load, then disposes the worker, both notifiers and every page
        /// and stops following the folder. Each step checks for null, so a second call does nothing
        /// more, but other methods must not be called once the fields are null.
        /// </summary>
        void ReleaseAll()
        {
            if (worker != null)
            {
                // CancelAsync only requests a stop, and entering the monitor blocks until
                // worker_DoWork leaves its lock, so no page is disposed while the loop still uses
                // it.
                worker.CancelAsync();
                Monitor.Enter(this);
                Monitor.Exit(this);
            }
            if (worker != null)
            {
                worker.Dispose();
                worker = null;
            }
            if (changeTracker != null)
            {
                changeTracker.Dispose();
            }
            changeTracker = null;
            if (modifiedNotifier != null)
            {
                modifiedNotifier.Dispose();
            }
            modifiedNotifier = null;
            owner = null;
            formats = null;
            StopWatching();
            if (pages != null)
            {
                for (int i = 0; i < pages.Count; i++)
                {
                    if (pages[i] != null)
                        pages[i].Dispose();
                    pages[i] = null;
                }
                if (pages is IDisposable)
                {
                    (pages as IDisposable).Dispose();
                }
                pages = null;
            }
        }
        /// <summary>
        /// Turns off events and detaches the handlers; an event already queued to the owner's
        /// thread is then ignored by the sender != watcher check.
        /// </summary>
        void StopWatching()
        {
            if (watcher != null)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Changed -= new FileSystemEventHandler(watcher_Changed);
                watcher.Created -= new FileSystemEventHandler(watcher_Changed);
                watcher.Deleted -= new FileSystemEventHandler(watcher_Changed);
                watcher.Renamed -= new RenamedEventHandler(watcher_Renamed);
                watcher = null;
            }
        }
        /// <summary>
        /// Stops any load and any folder following and raises pagesChanged while the old pages are
        /// still in place, then rebuilds the list from paths. It does not start loading, so
        /// OpenFolder calls LoadAll afterwards.
        /// </summary>
        public void Reset(List<string> paths)
        {
            if (worker != null)
            {
                worker.CancelAsync();
                Monitor.Enter(this);
                Monitor.Exit(this);
            }
            StopWatching();
            folder = null;
            EventArgs eventArgs = new EventArgs();
            if (pagesChanged != null)
            {
                pagesChanged(this, eventArgs);
            }
            LoadFileList(paths);
        }
        /// <summary>
        /// Adds one page for path without opening it and flags the presenter as modified. A path no
        /// format accepts gives index -1 from FindFormatIndex, and formats[-1] then throws.
        /// </summary>
        public void InsertPage(int index, string path, int maxCount)
        {
            if (worker != null)
            {
                worker.CancelAsync();
                Monitor.Enter(this);
                Monitor.Exit(this);
            }
            // With a positive cap and a full list, the last page is dropped first so the count
            // stays at the cap. For example, with maxCount 10 and 10 pages, index 9 goes and the
            // new page makes 10 again (an index past the shortened list adds it at the end). A cap
            // of zero or less means no limit.
            if (pages.Count == maxCount && maxCount > 0)
            {
                pages[maxCount - 1].Dispose();
                pages.RemoveAt(maxCount - 1);
            }
            int formatIndex = FindFormatIndex(path);
            pages.Insert(Math.Min(index, pages.Count), formats[formatIndex].CreateFile(path));
            // -1 tells listeners the whole list changed rather than one page.
            changeTracker.Raise(-1);
            modified = true;
            modifiedNotifier.Raise();
        }
        /// <summary>
        /// The item is removed before it is inserted, so toIndex counts positions in the shortened
        /// list: moving index 0 to 2 in [A,B,C,D] gives [B,C,D] and then [B,C,A,D].
        /// </summary>
        public void MovePage(int fromIndex, int toIndex)
        {
            if (worker != null)
            {
                worker.CancelAsync();
                Monitor.Enter(this);
                Monitor.Exit(this);
            }
            ImageFile item = pages[fromIndex];
            pages.RemoveAt(fromIndex);
            pages.Insert(toIndex, item);
            changeTracker.Raise(-1);
            modified = true;
            modifiedNotifier.Raise();
        }
        /// <summary>
        /// Returns the index of the first format, in list order, whose Supports accepts the path,
        /// or -1 when none does.
        /// </summary>
        int FindFormatIndex(string path)
        {
            int index = 0;
            while (true)
            {
                if (index < formats.Count)
                {
                    if (formats[index].Supports(path))
                    {
                        break;
                    }
                    else
                    {
                        index++;
                        continue;
                    }
                }
                else
                {
                    return -1;
                }
            }
            return index;
        }
        /// <summary>
        /// Flags an unsaved change without touching the pages.
        /// </summary>
        public void MarkDirty()
        {
            modified = true;
            modifiedNotifier.Raise();
        }
        public int PageCount()
        {
            return pages.Count;
        }
        /// <summary>
        /// Returns null for an index out of range instead of throwing.
        /// </summary>
        public ImageFile GetPage(int index)
        {
            if (index >= 0 && index < pages.Count)
            {
                return pages[index];
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the first page whose source path matches exactly, case included, or -1.
        /// </summary>
        public int IndexOfPage(string path)
        {
            int index = 0;
            while (true)
            {
                if (index < pages.Count)
                {
                    if (pages[index].GetSourcePath() == path)
                    {
                        break;
                    }
                    else
                    {
                        index++;
                        continue;
                    }
                }
                else
                {
                    return -1;
                }
            }
            return index;
        }
        /// <summary>
        /// Asking also cancels a load in progress and waits for its loop to stop, and then it
        /// returns the flag the last completion set.
        /// </summary>
        public bool WasCancelled()
        {
            if (worker != null)
            {
                worker.CancelAsync();
                Monitor.Enter(this);
                Monitor.Exit(this);
            }
            return cancelled;
        }
        /// <summary>
        /// A background run gets a new worker each time. With inBackground false, worker is cleared
        /// and worker_DoWork runs on the calling thread with a null sender, so it never checks for
        /// cancellation and never reads its null event argument.
        /// </summary>
        void StartLoading(int first, int last, bool inBackground)
        {
            if (worker != null)
            {
                worker.CancelAsync();
                Monitor.Enter(this);
                Monitor.Exit(this);
            }
            if (inBackground)
            {
                BackgroundWorker backgroundWorker;
                backgroundWorker = new BackgroundWorker();
                worker = backgroundWorker;
                backgroundWorker.WorkerSupportsCancellation = true;
                worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                // The range is set after the wait, so the previous loop has already stopped before
                // the new bounds are written.
                firstIndex = first;
                lastIndex = last;
                worker.RunWorkerAsync(null);
            }
            else
            {
                worker = null;
                firstIndex = first;
                lastIndex = last;
                worker_DoWork(null, null);
            }
        }
        /// <summary>
        /// With no pages, lastIndex is -1 and the loop in worker_DoWork does nothing.
        /// </summary>
        public void LoadAll()
        {
            StartLoading(0, pages.Count - 1, true);
        }
        /// <summary>
        /// Opens one page on the calling thread and rejects an index outside 0..Count-1 with
        /// IndexOutOfRangeError. A page that has already been processed is skipped.
        /// </summary>
        public void LoadSingle(int index)
        {
            if (index < 0)
            {
                throw new IndexOutOfRangeError(OloLocalize.Translations.InternalError, "pIndex must be greater or equal to zero.", 702, "XXXOLOVWwFveUyAaQdPMaOLOXXX", "Tue Oct 22 18:56:24 2019", "XXXOLOedwVoxZVxpidbuYZKEFNeytFZLhHZcwLjpwKEGVVryMabhjNvgiRNFBrtIOLOXXX");
            }
            if (index >= pages.Count)
            {
                throw new IndexOutOfRangeError(OloLocalize.Translations.InternalError, "pIndex must be less than fFileInfos->Count.", 707, "XXXOLOVWwFveUyAaQdPMaOLOXXX", "Tue Oct 22 18:56:24 2019", "XXXOLOedwVoxZVxpidbuYZKEFNeytFZLhHZcwLjpwKEGVVryMabhjNvgiRNFBrtIOLOXXX");
            }
            if (worker != null)
            {
                worker.CancelAsync();
                Monitor.Enter(this);
                Monitor.Exit(this);
            }
            worker = null;
            firstIndex = index;
            lastIndex = index;
            worker_DoWork(null, null);
        }
        /// <summary>
        /// Compares the lower-cased paths so that paths differing only in letter case match.
        /// AddFile and RemoveFile use it.
        /// </summary>
        int IndexOfPageIgnoreCase(string path)
        {
            int index = 0;
            while (true)
            {
                if (index < pages.Count)
                {
                    if (pages[index].GetSourcePath().ToLower() == path.ToLower())
                    {
                        break;
                    }
                    else
                    {
                        index++;
                        continue;
                    }
                }
                else
                {
                    return -1;
                }
            }
            return index;
        }
        /// <summary>
        /// Runs after every background run, whether it finished or was cancelled.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            modified = false;
            cancelled = e.Cancelled;
        }
        public string GetFolder()
        {
            return folder;
        }
        /// <summary>
        /// Synchronized locks on this, the same monitor worker_DoWork holds, so changing the
        /// handlers waits while a load is running.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddPagesChanged(EventHandler handler)
        {
            pagesChanged += handler;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemovePagesChanged(EventHandler handler)
        {
            pagesChanged -= handler;
        }
        /// <summary>
        /// Shows the supported files of a folder in natural order, loads them in the background
        /// and follows the files added, changed, removed or renamed there. GetFolder() then
        /// reports the folder.
        /// </summary>
        public void OpenFolder(string folder)
        {
            List<string> files = new List<string>();
            // An unreadable folder leaves files empty, yet Reset still runs and the folder is
            // still recorded.
            try
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    if (FindFormatIndex(file) != -1)
                        files.Add(file);
                }
            }
            catch (Exception)
            {
            }
            // The pages start in natural order, which AddFile keeps when it inserts a page.
            NaturalStringComparer.SortNaturally(files);
            Reset(files);
            // This is set after Reset because Reset clears folder.
            this.folder = folder;
            // When the watcher can't be created, the folder is still shown but is not followed.
            try
            {
                watcher = new FileSystemWatcher(folder);
                watcher.Changed += new FileSystemEventHandler(watcher_Changed);
                watcher.Created += new FileSystemEventHandler(watcher_Changed);
                watcher.Deleted += new FileSystemEventHandler(watcher_Changed);
                watcher.Renamed += new RenamedEventHandler(watcher_Renamed);
                watcher.EnableRaisingEvents = true;
            }
            catch (Exception)
            {
                watcher = null;
            }
            LoadAll();
        }
        /// <summary>
        /// Replaces the pages (the old ones are disposed) by one page per supported path; nothing
        /// is loaded yet.
        /// </summary>
        void LoadFileList(List<string> paths)
        {
            foreach (ImageFile page in pages)
            {
                if (page != null)
                    page.Dispose();
            }
            pages = new List<ImageFile>();
            foreach (string path in paths)
            {
                int formatIndex = FindFormatIndex(path);
                if (formatIndex != -1)
                    pages.Add(formats[formatIndex].CreateFile(path));
            }
            changeTracker.Raise(-1);
        }
        /// <summary>
        /// Opens (preview, no dialogs) every page of firstIndex..lastIndex not yet processed and
        /// reports each one; a background run stops when cancelled.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker backgroundWorker = sender as BackgroundWorker;
            // The lock is held for the whole loop, and this is what the cancel-and-wait steps
            // elsewhere block on.
            lock (this)
            {
                // Stops at the end of the list even when lastIndex lies past it.
                for (int i = firstIndex; pages != null && i <= lastIndex && i < pages.Count; i++)
                {
                    if (backgroundWorker != null && backgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    ImageFile page = pages[i];
                    // Pages already processed are skipped, so a LoadAll after adding or removing
                    // one page opens only the pages not yet opened.
                    if (page.IsProcessed())
                        continue;
                    FileErrorInfo errorInfo = null;
                    // Any error info filled in here is not used further.
                    page.OpenFile(true, ErrorHandlingMode.Value1, ref errorInfo);
                    // In a background run, Raise is called on the worker's thread.
                    changeTracker.Raise(i);
                }
            }
        }
        /// <summary>
        /// Changed, Created and Deleted: the page of the file is dropped and, unless the file was
        /// deleted, made again so it shows the file as it is now.
        /// </summary>
        void watcher_Changed(object sender, FileSystemEventArgs e)
        {
            // The watcher reports on a pool thread; the pages change on the owner's thread.
            if (owner != null && owner.InvokeRequired)
            {
                // BeginInvoke does not wait for the call. The call runs again on the owner's
                // thread, where InvokeRequired is false and the work is done.
                owner.BeginInvoke(new FileSystemEventDelegate(watcher_Changed), new object[] { sender, e });
                return;
            }
            // An event still queued from a folder left since is dropped.
            if (sender != watcher)
                return;
            // RemoveFile and AddFile each restart the load with LoadAll when they change the list.
            // For Changed, the old page is disposed and a new one is made for the same path.
            RemoveFile(e.FullPath);
            if (e.ChangeType != WatcherChangeTypes.Deleted)
                AddFile(e.FullPath);
        }
        void watcher_Renamed(object sender, RenamedEventArgs e)
        {
            if (owner != null && owner.InvokeRequired)
            {
                owner.BeginInvoke(new RenamedEventDelegate(watcher_Renamed), new object[] { sender, e });
                return;
            }
            if (sender != watcher)
                return;
            // The new name is added only if a format accepts it, so renaming to an unsupported
            // name just drops the page.
            RemoveFile(e.OldFullPath);
            AddFile(e.FullPath);
        }
        /// <summary>
        /// Inserts a page for a supported path that exists on disk and is not yet listed, keeping
        /// the natural order, and then restarts loading.
        /// </summary>
        void AddFile(string path)
        {
            int formatIndex = FindFormatIndex(path);
            // A file can be gone by the time a queued event runs, so the path is checked on disk
            // before a page is made for it.
            if (formatIndex == -1 || IndexOfPageIgnoreCase(path) != -1 || !File.Exists(path))
                return;
            if (worker != null)
            {
                worker.CancelAsync();
                Monitor.Enter(this);
                Monitor.Exit(this);
            }
            // Keeps the natural order of the folder listing.
            System.Collections.IComparer comparer = new NaturalStringComparer();
            int index = 0;
            // Scans to the first page that does not sort before path. For example, with pages img2
            // and img10, adding img3 stops at index 1, because img2 sorts before img3 and img10
            // does not.
            while (index < pages.Count && comparer.Compare(pages[index].GetSourcePath(), path) < 0)
                index++;
            pages.Insert(index, formats[formatIndex].CreateFile(path));
            changeTracker.Raise(-1);
            LoadAll();
        }
        /// <summary>
        /// Disposes and removes the page for path, matched ignoring letter case, and then restarts
        /// loading of the remaining pages.
        /// </summary>
        void RemoveFile(string path)
        {
            int index = IndexOfPageIgnoreCase(path);
            if (index == -1)
                return;
            if (worker != null)
            {
                worker.CancelAsync();
                Monitor.Enter(this);
                Monitor.Exit(this);
            }
            pages[index].Dispose();
            pages.RemoveAt(index);
            changeTracker.Raise(-1);
            LoadAll();
        }
        /// <summary>
        /// These two delegates match the handler signatures so the handlers can be passed to
        /// BeginInvoke.
        /// </summary>
        delegate void FileSystemEventDelegate(object sender, FileSystemEventArgs e);
        delegate void RenamedEventDelegate(object sender, RenamedEventArgs e);
        /// <summary>
        /// Only the disposing path releases anything.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseAll();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

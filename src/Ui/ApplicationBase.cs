/*
 * Serves as the single application object. The constructor rejects a second instance, keeps the
 * application name in a static field and exposes the id, name and version numbers as child
 * properties. Run installs the crash handlers, creates the main form into a static field and keeps
 * the command-line arguments; the static dialog, exception and thread-marshalling helpers read
 * that form or the name. The recent-files list is loaded lazily from RecentFiles.cfg in the
 * per-user data directory on first use, and each addition saves it back at once. Exception reports
 * are plain text built from an exception and up to ten inner ones, with the native details that
 * AppException carries.
 */
namespace App.Ui
{
    using App.ErrorHandling;
    using OloLocalize;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    internal abstract partial class ApplicationBase : AbstractProperty
    {
        /// <summary>
        /// Null until the first call that needs it runs LoadRecentFiles; RecentFiles,
        /// GetRecentFileCount and AddRecentFile each check it first.
        /// </summary>
        private RecentFilesOption recentFiles;
        /// <summary>
        /// Preference file bound to RecentFiles.cfg, created by LoadRecentFiles and reused by
        /// SaveRecentFiles, which only creates its own when this is still null.
        /// </summary>
        private PreferenceFile recentFilesConfig;
        /// <summary>
        /// Shared main form assigned by Run; it owns the lazily loaded list and is the target of
        /// thread marshalling in ReportException and ShowOutOfMemory.
        /// </summary>
        private static MainFormBase mainForm;
        /// <summary>
        /// Counts constructor calls across the process so a second instance can be refused.
        /// </summary>
        private static int instanceCount = 0;
        /// <summary>
        /// Copied from GetAppName in the constructor; it prefixes dialog captions and names the
        /// data directory, so static helpers can use it without an instance.
        /// </summary>
        private static string appName;
        /// <summary>
        /// Milliseconds taken by the last load of the recent-files list that did not throw.
        /// </summary>
        private long recentFilesLoadTime;
        protected string[] commandLineArgs;
        /// <summary>
        /// Raised when loading reports category Value1 and the list is written out again.
        /// </summary>
        protected bool recentFilesReset;
        private string title;

        /// <summary>
        /// Registers the child properties under the name "Application". If any step throws,
        /// including the second-instance check or version parsing, the finally block disposes the
        /// base object before the exception leaves.
        /// </summary>
        protected ApplicationBase() : base("Application", null)
        {
            bool constructed = false;
            int major = 0;
            int minor = 0;
            int build = 0;
            int revision = 0;
            try
            {
                // Incremented before the test, so the second construction sees 2 and throws.
                instanceCount++;
                if (instanceCount > 1)
                {
                    throw new InvalidOperationError(Translations.InternalError, "Cannot instanciate cApplication more than once.", 215, "XXXOLOAedJLMueSsnsohSQqPOLOXXX", "Tue Oct 29 12:34:59 2019", "XXXOLOtnYiLZdCWOxOxSSMmqsjmqDyXFnUBZKjLVkEKOafIMqDkTrXHCIOLOXXX");
                }
                // Stored before anything else runs, because GetDataDirectory and the dialog
                // helpers read this static field.
                appName = this.GetAppName();
                this.Append(new StringProperty("AppID", this.GetAppId(), null));
                this.Append(new StringProperty("AppName", this.GetAppName(), null));
                ParseProductVersion(ref major, ref minor, ref build, ref revision);
                this.Append(new IntProperty("MajorV", major, null));
                ParseProductVersion(ref major, ref minor, ref build, ref revision);
                this.Append(new IntProperty("MinorV", minor, null));
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Builds the list from the file providers, then fills it from the RecentFiles section of
        /// RecentFiles.cfg, with the error category of the load deciding between success, reset and
        /// an exception.
        /// </summary>
        private void LoadRecentFiles(Control owner)
        {
            string path;
            FileErrorInfo error = null;
            // The list exists before loading, so Load fills this instance and a reset saves
            // whatever it holds.
            this.recentFiles = new RecentFilesOption(owner, this.GetFileProviders(), null);
            path = GetDataDirectory();
            path = Path.Combine(path, "RecentFiles.cfg");
            PreferenceFileFactory factory = new PreferenceFileFactory(this);
            this.recentFilesConfig = factory.CreateFile(path) as PreferenceFile;
            ElapsedTimer timer = new ElapsedTimer();
            timer.Start();
            int version = 0;
            // Version is passed by reference and not read afterwards here; error receives the
            // outcome that the branches below test.
            this.recentFilesConfig.Load(this.recentFiles, "RecentFiles", 1, ref version, ErrorHandlingMode.Value1, ref error);
            FileErrorCategory category = error.Category;
            // Category Value1 does not fail: the file is rewritten from the current list and
            // recentFilesReset is raised.
            if (category == FileErrorCategory.Value1)
            {
                this.recentFilesReset = true;
                this.SaveRecentFiles();
            }
            else
            {
                // Value9 is tested before the general case so it gets the message that points the
                // user to the file path to delete.
                if (category == FileErrorCategory.Value9)
                {
                    string message = string.Format(Translations.@_("Configuration file 'RecentFiles.cfg' is corrupted. You can try to manually delete the file located at '{0}' and restart the application."), path);
                    throw new InvalidOperationError(message, message, error.Error, 0x1d7, "XXXOLOAedJLMueSsnsohSQqPOLOXXX", "Tue Oct 29 12:34:59 2019", "XXXOLORyVRvHrhbkBvbXyJASQqYmGhzLCoQzIohMxKSWgJxDCICOWVIgrhCsvPLSirlHdTHCwOkejnjOjhjzMDmxYZExiGpyhLOFOLOXXX");
                }
                // Any other non-default category is reported as a read failure; the default
                // category falls through as success.
                if (category != default(FileErrorCategory))
                {
                    string message = string.Format(Translations.@_("Unable to read configuration file 'RecentFiles.cfg'. Please verify that you have access to '{0}'."), path);
                    throw new InvalidOperationError(message, message, error.Error, 0x1de, "XXXOLOAedJLMueSsnsohSQqPOLOXXX", "Tue Oct 29 12:34:59 2019", "XXXOLORyVRvHrhbkBvbXyJASQqYmGhzLCoQzIohMxKSWgJxDCICOWVIgrhCsvPLSirlHdTHCwOkejnjOjhjzMDmxYZExiGpyhLOFOLOXXX");
                }
            }
            // Reached only when nothing was thrown, so the time covers a load that succeeded or
            // was reset.
            this.recentFilesLoadTime = timer.GetElapsedMilliseconds();
        }

        /// <summary>
        /// Writes the list under the same section name and number that LoadRecentFiles reads, and
        /// throws with the path in the message when the save reports any non-default error
        /// category.
        /// </summary>
        private void SaveRecentFiles()
        {
            string path = GetDataDirectory();
            path = Path.Combine(path, "RecentFiles.cfg");
            // Creates the file object itself when a save comes before any load.
            if (this.recentFilesConfig == null)
            {
                PreferenceFileFactory factory = new PreferenceFileFactory(this);
                this.recentFilesConfig = factory.CreateFile(path) as PreferenceFile;
            }
            FileErrorInfo error = this.recentFilesConfig.Save(this.recentFiles, "RecentFiles", 1, null, ErrorHandlingMode.Value1);
            if (error.Category != default(FileErrorCategory))
            {
                string message = string.Format(Translations.@_("Unable to save configuration file 'RecentFiles.cfg'. Please verify that you have access to '{0}'."), path);
                throw new InvalidOperationError(message, message, error.Error, 0x1fb, "XXXOLOAedJLMueSsnsohSQqPOLOXXX", "Tue Oct 29 12:34:59 2019", "XXXOLOPCBXwssfQwMvTdkThrUMTroSsDQXyqpECVrdyUcQVJKVzjtjBLijNnPwRfSOLOXXX");
            }
        }

        /// <summary>
        /// Succeeds only when the text splits into exactly four non-empty parts that each parse as
        /// int after trimming; "1, 2, 3, 4" with "," gives 1, 2, 3 and 4, while "1.2.3" fails on
        /// the count. After a failure the ref values may already be partly overwritten.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool TryParseVersion(string version, string separator, ref int major, ref int minor, ref int build, ref int revision)
        {
            string[] strArray = version.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            if (strArray.Length != 4)
            {
                return false;
            }
            if (!int.TryParse(strArray[0].Trim(), out major))
            {
                return false;
            }
            if (!int.TryParse(strArray[1].Trim(), out minor))
            {
                return false;
            }
            if (!int.TryParse(strArray[2].Trim(), out build))
            {
                return false;
            }
            return int.TryParse(strArray[3].Trim(), out revision);
        }

        /// <summary>
        /// Loads the list on first use and returns its MaxVisibleCount.
        /// </summary>
        public int GetRecentFileCount()
        {
            if (this.recentFiles == null)
            {
                this.LoadRecentFiles(mainForm);
            }
            return this.recentFiles.MaxVisibleCount;
        }

        /// <summary>
        /// Loads the list if needed, registers the name and saves at once, so each addition writes
        /// RecentFiles.cfg and a save failure throws to the caller.
        /// </summary>
        public void AddRecentFile(string fileName)
        {
            if (this.recentFiles == null)
            {
                this.LoadRecentFiles(mainForm);
            }
            this.recentFiles.RegisterFile(fileName);
            this.SaveRecentFiles();
        }

        /// <summary>
        /// Forwards to the main form, so Run must have created it.
        /// </summary>
        public void CancelExit()
        {
            mainForm.CancelClose();
        }

        /// <summary>
        /// Order matters: the handlers are installed before CreateMainForm because WinForms accepts
        /// SetUnhandledExceptionMode only before the first window is created. The arguments are
        /// stored after the form exists, so they are not yet set while CreateMainForm runs.
        /// </summary>
        public void Run(string[] args)
        {
            Module.AddERExcludedApplication(Application.ExecutablePath);
            // An override of ShouldSkipCrashHandler returning true skips installing both handlers.
            if (!this.ShouldSkipCrashHandler())
            {
                ThreadExceptionHandler handler = new ThreadExceptionHandler(this);
                Application.ThreadException += new ThreadExceptionEventHandler(handler.OnThreadException);
                // CatchException sends UI-thread exceptions to the ThreadException handler instead
                // of ending the process.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(handler.OnUnhandledException);
            }
            mainForm = this.CreateMainForm();
            this.commandLineArgs = args;
        }

        /// <summary>
        /// The per-user folder of the configuration files, named after the application and
        /// created when missing.
        /// </summary>
        public static string GetDataDirectory()
        {
            // appName is set by the constructor; before an instance exists it is null and
            // Path.Combine throws.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appName);
            // CreateDirectory does nothing when the folder already exists, so each call can ensure
            // it.
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Sizes come from the primary screen only, whichever screen shows the main form.
        /// </summary>
        public static int GetScreenSizeX()
        {
            return Screen.PrimaryScreen.Bounds.Width;
        }

        public static int GetScreenSizeY()
        {
            return Screen.PrimaryScreen.Bounds.Height;
        }

        public static MainFormBase GetMainForm()
        {
            return mainForm;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsMainFormInvokeRequired()
        {
            // True when the caller runs on a thread other than the one that created the main form.
            return mainForm.InvokeRequired;
        }

        /// <summary>
        /// Callable from worker threads: off the form's thread it posts itself with BeginInvoke and
        /// returns at once, so the exception is handled later on the UI thread, where it goes to
        /// WrapAndThrow.
        /// </summary>
        public static void ReportException(Exception exception)
        {
            MainFormBase form = mainForm;
            if (mainForm.InvokeRequired)
            {
                form.BeginInvoke(new ExceptionInvokeDelegate(ApplicationBase.ReportException), new object[] { exception });
            }
            else
            {
                form.WrapAndThrow(exception);
            }
        }

        /// <summary>
        /// Returns the first format, in GetFileProviders order, whose Supports accepts the name, or
        /// null when none does.
        /// </summary>
        public virtual FileFormat FindProvider(string fileName)
        {
            List<FileFormat> formats = this.GetFileProviders();
            for (int i = 0; i < formats.Count; i++)
            {
                if (formats[i].Supports(fileName))
                {
                    return formats[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when no provider supports the name.
        /// </summary>
        public virtual ImageFile CreateImageFile(string fileName)
        {
            ImageFile file = null;
            FileFormat format = this.FindProvider(fileName);
            if (format != null)
            {
                file = format.CreateFile(fileName);
            }
            return file;
        }

        public static void ParseProductVersion(ref int major, ref int minor, ref int build, ref int revision)
        {
            string productVersion = Application.ProductVersion;
            if (!ApplicationBase.TryParseVersion(productVersion, ",", ref major, ref minor, ref build, ref revision) && !ApplicationBase.TryParseVersion(productVersion, ".", ref major, ref minor, ref build, ref revision))
            {
                throw new InvalidOperationError(Translations.InternalError, "Unable to parse application version.", 0x282, "XXXOLOAedJLMueSsnsohSQqPOLOXXX", "Tue Oct 29 12:34:59 2019", "XXXOLOkTYrEYMCfrKCiuvcPViDCLmgaQxMfvgNuWQbmTZdvkPoPETLxiQokAvNRGEehMlEKjcsKwwxlBfyMXjrwIIyOPOLOXXX");
            }
        }

        public static string GetProductVersion()
        {
            return Application.ProductVersion;
        }

        /// <summary>
        /// The folder of the entry assembly's file, not the current directory.
        /// </summary>
        public static string GetAppDirectory()
        {
            return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        }

        /// <summary>
        /// Each dialog helper prefixes the caption as "name: caption", blocks in ShowDialog and
        /// returns the index of the pressed button.
        /// </summary>
        public static int ShowDialogOnControl(string caption, Control control, string message, string button, int defaultButton, int cancelButton)
        {
            cApplicationDialog dialog = new cApplicationDialog(string.Format("{0}: {1}", appName, caption), control, message, button, null, null, defaultButton, cancelButton);
            dialog.ShowDialog();
            return dialog.GetPressedButton();
        }

        public static int ShowIconMessage(Icon icon, string caption, string text, string button)
        {
            string message = string.Format("{0}: {1}", appName, caption);
            cApplicationDialog dialog = new cApplicationDialog(icon, message, text, button, null, null, null, 0, 0);
            dialog.ShowDialog();
            return dialog.GetPressedButton();
        }

        public static int ShowIconMessageWithExtra(Icon icon, string caption, string text, string button, string secondButton, int defaultButton, int cancelButton)
        {
            string message = string.Format("{0}: {1}", appName, caption);
            cApplicationDialog dialog = new cApplicationDialog(icon, message, text, button, secondButton, null, null, defaultButton, cancelButton);
            dialog.ShowDialog();
            return dialog.GetPressedButton();
        }

        /// <summary>
        /// Uses Invoke rather than BeginInvoke, so a worker thread waits until the message shown on
        /// the UI thread is closed.
        /// </summary>
        public static void ShowOutOfMemory()
        {
            if (mainForm.InvokeRequired)
            {
                mainForm.Invoke(new ShowOutOfMemoryDelegate(ApplicationBase.ShowOutOfMemory));
            }
            else
            {
                ShowIconMessage(SystemIcons.Exclamation, Translations.@_("Out of Memory:"), Translations.@_("Not enough memory to complete operation."), Translations._p("Dialog button", "OK"));
            }
        }

        /// <summary>
        /// Returns the dialog object after it has been closed.
        /// </summary>
        public static cDebugDialog ShowDebugDialog(string caption, string text)
        {
            cDebugDialog dialog = new cDebugDialog();
            dialog.SetCaption(string.Format("{0}: {1}", appName, caption));
            dialog.SetText(text);
            dialog.ShowDialog();
            return dialog;
        }

        /// <summary>
        /// Nothing is sent anywhere: the report, with a description of the machine, is kept as a
        /// text file in the data directory and shown for review.
        /// </summary>
        public virtual void SendExceptionReport(Exception exception)
        {
            SystemInfo info = new SystemInfo();
            // Format index 10 is Environment.NewLine, which ends each system line after the
            // exception sections.
            string report = BuildExceptionReport(exception) + "************** System **************" + Environment.NewLine + Environment.NewLine
                + string.Format("Application: {0} {1}{10}OS: {2} {3} ({4}), language {5}, locale {6}{10}Processor: {7}, {8} logical processors{10}Memory: {9} total{10}",
                    appName, GetProductVersion(), info.OsName, info.OsVersion, info.OsServicePack, info.OsLanguage, info.OsLocale, info.ProcessorName, info.LogicalProcessorCount, info.TotalPhysicalMemory, Environment.NewLine);
            // The file name carries the local time as year, month, day and then hour, minute,
            // second.
            string path = Path.Combine(GetDataDirectory(), "ExceptionReport-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".txt");
            File.WriteAllText(path, report);
            // The dialog shows the saved path followed by the full report text.
            ShowDebugDialog(Translations.@_("Exception report"), string.Format(Translations.@_("The report was saved to '{0}'."), path) + Environment.NewLine + Environment.NewLine + report);
        }

        /// <summary>
        /// Writes a header and the report of the exception itself, then one section per inner
        /// exception. Each builder call sits in its own try block, so a failure while formatting
        /// one exception adds a warning line instead of losing the whole report.
        /// </summary>
        public static string BuildExceptionReport(Exception exception)
        {
            if (exception == null)
            {
                return "Exception report failure. Exception is null.";
            }
            string str = "************** Exception Report **************" + Environment.NewLine + Environment.NewLine;
            AppException appException = exception as AppException;
            if (appException != null)
            {
                try
                {
                    str = str + BuildNativeExceptionReport(appException);
                }
                catch (Exception)
                {
                    str = str + "**** WARNING: CRASH WHILE PREPARING EXCEPTION REPORT" + Environment.NewLine + Environment.NewLine;
                }
            }
            else
            {
                try
                {
                    str = str + BuildSimpleExceptionReport(exception);
                }
                catch (Exception)
                {
                    str = str + "**** WARNING: CRASH WHILE PREPARING EXCEPTION REPORT" + Environment.NewLine + Environment.NewLine;
                }
            }
            Exception current = exception;
            Exception inner = null;
            // At most 10 inner levels are followed, which guards against very deep or cyclic
            // chains. AppException exposes its inner exception through GetInner instead of
            // InnerException.
            for (int level = 0; level < 10; level++)
            {
                AppException wrapped = current as AppException;
                inner = (wrapped != null) ? wrapped.GetInner() : current.InnerException;
                if (inner == null)
                {
                    // A chain with two inner exceptions returns here on the third pass, after two
                    // inner sections.
                    return str;
                }
                str = str + "************** Inner Exception Report **************" + Environment.NewLine + Environment.NewLine;
                AppException innerAppException = inner as AppException;
                if (innerAppException != null)
                {
                    try
                    {
                        str = str + BuildNativeExceptionReport(innerAppException);
                    }
                    catch (Exception)
                    {
                        str = str + "**** WARNING: CRASH WHILE PREPARING EXCEPTION REPORT" + Environment.NewLine + Environment.NewLine;
                    }
                }
                else
                {
                    try
                    {
                        str = str + BuildSimpleExceptionReport(inner);
                    }
                    catch (Exception)
                    {
                        str = str + "**** WARNING: CRASH WHILE PREPARING EXCEPTION REPORT" + Environment.NewLine + Environment.NewLine;
                    }
                }
                current = inner;
            }
            // Only reached after ten inner sections without meeting a null inner, so the warning
            // marks a chain that may go on beyond what was written.
            if (inner != null)
            {
                str = str + "**** WARNING: MORE INNER EXCEPTIONS" + Environment.NewLine + Environment.NewLine;
            }
            return str;
        }

        /// <summary>
        /// Writes Type, Message and Stack Trace sections, putting a placeholder text in place of a
        /// null or empty value, and ends with three line breaks to set it apart from the next
        /// section.
        /// </summary>
        public static string BuildSimpleExceptionReport(Exception exception)
        {
            string str = "";
            if (exception == null)
            {
                return "Exception report failure. Exception is null." + Environment.NewLine;
            }
            str = str + "Type:" + Environment.NewLine + "  ";
            if (exception.GetType() == null)
            {
                str = str + "Exception report failure. Unable to retrieve exception type.";
            }
            else
            {
                str = str + exception.GetType().ToString();
            }
            str = str + Environment.NewLine + Environment.NewLine;
            str = str + "Message:" + Environment.NewLine + "  ";
            if (string.IsNullOrEmpty(exception.Message))
            {
                str = str + "Exception report failure. Exception message is null or empty.";
            }
            else
            {
                str = str + exception.Message;
            }
            str = str + Environment.NewLine + Environment.NewLine;
            str = str + "Stack Trace:" + Environment.NewLine;
            if (string.IsNullOrEmpty(exception.StackTrace))
            {
                str = str + "Exception report failure. Stack Trace is null or empty";
            }
            else
            {
                str = str + exception.StackTrace;
            }
            return (str + Environment.NewLine + Environment.NewLine + Environment.NewLine);
        }

        /// <summary>
        /// For an AppException marked native, first writes the native type, message, function and
        /// source location, then the managed-side sections; otherwise only the managed-side
        /// sections. These match BuildSimpleExceptionReport plus At and In sections read from the
        /// AppException getters.
        /// </summary>
        public static string BuildNativeExceptionReport(AppException exception)
        {
            string str = "";
            if (exception == null)
            {
                return "Exception report failure. Exception is null." + Environment.NewLine;
            }
            if (exception.IsNative())
            {
                str = str + "** Exception in native code:" + Environment.NewLine + Environment.NewLine;
                str = str + "Native Type:" + Environment.NewLine + "  ";
                if (string.IsNullOrEmpty(exception.GetNativeType()))
                {
                    str = str + "Exception report failure. Unable to retrieve exception native type.";
                }
                else
                {
                    str = str + exception.GetNativeType();
                }
                str = str + Environment.NewLine + Environment.NewLine;
                str = str + "Message:" + Environment.NewLine + "  ";
                if (string.IsNullOrEmpty(exception.GetNativeMessage()))
                {
                    str = str + "Exception report failure. Exception message is null or empty.";
                }
                else
                {
                    str = str + exception.GetNativeMessage();
                }
                str = str + Environment.NewLine + Environment.NewLine;
                str = str + "At:" + Environment.NewLine + "  ";
                if (string.IsNullOrEmpty(exception.GetNativeFunction()))
                {
                    str = str + "Exception report failure. Exception Function Signature is null or empty";
                }
                else
                {
                    str = str + exception.GetNativeFunction();
                }
                str = str + Environment.NewLine + Environment.NewLine;
                str = str + "In:" + Environment.NewLine + "  ";
                if (!string.IsNullOrEmpty(exception.GetNativeFile()) && !string.IsNullOrEmpty(exception.GetNativeTimestamp()))
                {
                    str = str + string.Format("{0}({1}), {2}", exception.GetNativeFile(), exception.GetNativeLine(), exception.GetNativeTimestamp());
                }
                else
                {
                    str = str + "Exception report failure. Exception File or TimeStamp info is null or empty";
                }
                str = str + Environment.NewLine + Environment.NewLine;
                str = str + "** Native Exception was rethrown as:" + Environment.NewLine + Environment.NewLine;
            }
            str = str + "Type:" + Environment.NewLine + "  ";
            if (exception.GetType() == null)
            {
                str = str + "Exception report failure. Unable to retrieve exception type.";
            }
            else
            {
                str = str + exception.GetType().ToString();
            }
            str = str + Environment.NewLine + Environment.NewLine;
            str = str + "Message:" + Environment.NewLine + "  ";
            if (string.IsNullOrEmpty(exception.Message))
            {
                str = str + "Exception report failure. Exception message is null or empty.";
            }
            else
            {
                str = str + exception.Message;
            }
            str = str + Environment.NewLine + Environment.NewLine;
            str = str + "At:" + Environment.NewLine + "  ";
            if (string.IsNullOrEmpty(exception.GetFunction()))
            {
                str = str + "Exception report failure. Exception Function Signature is null or empty";
            }
            else
            {
                str = str + exception.GetFunction();
            }
            str = str + Environment.NewLine + Environment.NewLine;
            str = str + "In:" + Environment.NewLine + "  ";
            if (!string.IsNullOrEmpty(exception.GetFile()) && !string.IsNullOrEmpty(exception.GetTimestamp()))
            {
                str = str + string.Format("{0}({1}), {2}", exception.GetFile(), exception.GetLine(), exception.GetTimestamp());
            }
            else
            {
                str = str + "Exception report failure. Exception File or TimeStamp info is null or empty";
            }
            str = str + Environment.NewLine + Environment.NewLine;
            str = str + "Stack Trace:" + Environment.NewLine;
            if (string.IsNullOrEmpty(exception.StackTrace))
            {
                str = str + "Exception report failure. Stack Trace is null or empty";
            }
            else
            {
                str = str + exception.StackTrace;
            }
            return (str + Environment.NewLine + Environment.NewLine + Environment.NewLine);
        }

        /// <summary>
        /// Loads on first access, so reading it can throw the same load errors as LoadRecentFiles.
        /// </summary>
        public RecentFilesOption RecentFiles
        {
            get
            {
                if (this.recentFiles == null)
                {
                    this.LoadRecentFiles(mainForm);
                }
                return this.recentFiles;
            }
        }

        /// <summary>
        /// Read straight from the main form, so Run must have created it.
        /// </summary>
        public ChangeNotifier ExitHandlers
        {
            get
            {
                return mainForm.exitHandlers;
            }
        }

        /// <summary>
        /// Returns the array Run stored, not a copy.
        /// </summary>
        public string[] Arguments
        {
            get
            {
                return this.commandLineArgs;
            }
        }

        public string Title
        {
            set
            {
                this.title = value;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool ConfirmContinueReading(string fileName, string parameter)
        {
            // Button 0 is Continue and button 1 Cancel; the method returns true only when button 0
            // was pressed.
            cApplicationDialog dialog = new cApplicationDialog(SystemIcons.Exclamation, string.Format("{0}: {1}", appName, this.GetAppName()), string.Concat(new object[] { Translations.@_("Found an unknown parameter while reading the '{0}' file.", new object[] { fileName }), " ", Environment.NewLine }) + Environment.NewLine + Translations.@_("Do you wish to continue reading this file?"), Translations._p("Dialog button", "Continue"), Translations._p("Dialog button", "Cancel"), null, null, 0, 1);
            dialog.ShowDialog();
            return (dialog.GetPressedButton() == 0);
        }

        public abstract string GetAppId();
        public abstract string GetAppName();
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool ShouldSkipCrashHandler()
        {
            return false;
        }
        public abstract MainFormBase CreateMainForm();
        public abstract List<FileFormat> GetFileProviders();

        /// <summary>
        /// Signature that ReportException uses to post itself through BeginInvoke.
        /// </summary>
        private delegate void ExceptionInvokeDelegate(Exception exception);

        /// <summary>
        /// Signature that ShowOutOfMemory uses to run itself on the UI thread through Invoke.
        /// </summary>
        private delegate void ShowOutOfMemoryDelegate();
    }
}

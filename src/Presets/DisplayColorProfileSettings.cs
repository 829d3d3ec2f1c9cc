/*
 * Holds the chosen display colour space and lazily turns it into a DisplayColorProfile. Setting
 * ColorSpaceMode or IccFileName to a different value only clears isLoaded. The profile, error flag
 * and message are rebuilt by EnsureLoaded the next time HasError, ErrorMessage or Profile is read.
 * Value2 gives a standard profile. Value0 asks the system for the screen's profile through
 * FindMonitorIccPath, and Value1 loads the file named by IccFileName. MonitorIccPath does not call
 * EnsureLoaded, so it shows the path found by the last load, or null before any load.
 */
using System.Runtime.InteropServices;
using App.Color;
using App.Ui;
using OloLocalize;

namespace App.Presets
{
    internal partial class DisplayColorProfileSettings
    {

        // Fields
        private DisplayColorSpaceMode colorSpaceMode;
        /// <summary>
        /// Read only in mode Value1. A null or empty name makes loading fail with a message instead
        /// of throwing.
        /// </summary>
        private string iccFileName;
        /// <summary>
        /// Written only by EnsureLoaded in mode Value0. It keeps the last looked-up path even after
        /// the mode changes.
        /// </summary>
        private string monitorIccPath;
        private bool hasError;
        private string errorMessage;
        private DisplayColorProfile profile;
        /// <summary>
        /// Cache flag for profile, hasError and errorMessage. False means the next read of any of
        /// the three runs EnsureLoaded.
        /// </summary>
        private bool isLoaded;

        // Methods
        public DisplayColorProfileSettings()
        {
            // Everything starts unloaded in mode Value0, so the first read of Profile queries the
            // monitor's profile.
            this.isLoaded = false;
            this.colorSpaceMode = DisplayColorSpaceMode.Value0;
            this.iccFileName = null;
            this.monitorIccPath = null;
            this.profile = null;
            this.hasError = false;
            this.errorMessage = null;
        }

        private void EnsureLoaded()
        {
            if (!this.isLoaded)
            {
                // Set before the switch, so a failed load is not repeated on every read. Only a
                // change of mode or file name clears it again.
                this.isLoaded = true;
                switch (this.colorSpaceMode)
                {
                    case DisplayColorSpaceMode.Value2:
                        // A standard profile needs no file, so the error state left by an earlier
                        // load is cleared here.
                        this.profile = DisplayColorProfile.CreateStandard(0);
                        this.hasError = false;
                        this.errorMessage = null;
                        return;

                    case DisplayColorSpaceMode.Value0:
                        {
                            string path = this.FindMonitorIccPath();
                            // Stored even when null, so MonitorIccPath reflects this lookup.
                            this.monitorIccPath = path;
                            if (!string.IsNullOrEmpty(path))
                            {
                                // hasError and errorMessage are handed over by reference, so the
                                // loader sets the error state together with the returned profile.
                                this.profile = IccProfileLoader.LoadProfile(this.monitorIccPath, ref this.hasError, ref this.errorMessage);
                                return;
                            }
                            // Without a path there is no profile. Readers see hasError true and a
                            // localized message rather than an exception.
                            this.profile = null;
                            this.hasError = true;
                            this.errorMessage = Translations._("Monitor ICC Profile not found.");
                            return;
                        }
                    case DisplayColorSpaceMode.Value1:
                        if (!string.IsNullOrEmpty(this.iccFileName))
                        {
                            this.profile = IccProfileLoader.LoadProfile(this.iccFileName, ref this.hasError, ref this.errorMessage);
                            return;
                        }
                        this.profile = null;
                        this.hasError = true;
                        this.errorMessage = Translations._("ICC file name is missing.");
                        return;
                }
                // Reached only for a mode outside Value0 to Value2, since each handled case
                // returns.
                throw new InvalidOperationError(Translations.InternalError, "f_Mode use an unknown eDisplayColorSpaceMode.", 0x5b, "XXXOLOMFadvahkaTFaXPBUBjDRBSZUOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOqRXNduTldTrFHopeikSdUtdTLkGoEjwoZbNWaoLcNfICrveFyKDJSGeGOLOXXX");
            }
        }

        /// <summary>
        /// Win32 GetICMProfileW writes the file name of the colour profile used by a device context
        /// into the buffer.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetICMProfileW")]
        private static extern bool GetICMProfile(System.IntPtr hdc, ref uint size, System.Text.StringBuilder fileName);

        /// <summary>
        /// Asks the system for the colour profile of the screen. Returns null where there is none
        /// or the system offers no such query.
        /// </summary>
        private string FindMonitorIccPath()
        {
            try
            {
                // A Graphics object for window handle zero gives a device context for the whole
                // screen.
                using (System.Drawing.Graphics screen = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
                {
                    System.IntPtr hdc = screen.GetHdc();
                    try
                    {
                        // 260 characters is the Windows MAX_PATH length. size goes by reference,
                        // so the call can report the length it needs; a longer name makes the call
                        // return false.
                        uint size = 260;
                        System.Text.StringBuilder fileName = new System.Text.StringBuilder((int)size);
                        if (GetICMProfile(hdc, ref size, fileName))
                        {
                            return fileName.ToString();
                        }
                    }
                    finally
                    {
                        // The handle from GetHdc must be released before the Graphics object is
                        // disposed. The finally block also runs on the early return above.
                        screen.ReleaseHdc(hdc);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // Reached when the call fails or an exception was swallowed, so EnsureLoaded reports
            // that no monitor profile was found.
            return null;
        }

        public DisplayColorSpaceMode ColorSpaceMode
        {
            get
            {
                return this.colorSpaceMode;
            }
            set
            {
                // Assigning the current value keeps the cached profile. Only a real change forces
                // a reload.
                if (value != this.colorSpaceMode)
                {
                    this.colorSpaceMode = value;
                    this.isLoaded = false;
                }
            }
        }

        public string IccFileName
        {
            get
            {
                return this.iccFileName;
            }
            set
            {
                if (value != this.iccFileName)
                {
                    this.iccFileName = value;
                    this.isLoaded = false;
                }
            }
        }

        public string MonitorIccPath
        {
            get
            {
                return this.monitorIccPath;
            }
        }

        public bool HasError
        {
            get
            {
                // Each of these three getters loads on demand. Whichever is read first triggers
                // the single load, and the others return the cached result.
                this.EnsureLoaded();
                return this.hasError;
            }
        }

        public string ErrorMessage
        {
            get
            {
                this.EnsureLoaded();
                return this.errorMessage;
            }
        }

        public DisplayColorProfile Profile
        {
            get
            {
                this.EnsureLoaded();
                return this.profile;
            }
        }

    }
}

using App.Color;
using System;
using System.Windows.Forms;

namespace App.Ui {
    internal abstract class HighDynamicImageFile : ImageFile {
        public HighDynamicImageFile(string path, FileFormat format) : base(path, format) {
        }
        
        /// <summary>
        /// Reads the file and always hands the outcome, success or failure, to the error handler. A
        /// choice of FileErrorCategory.Value7 switches to the new path and loads again, repeating
        /// for as long as that choice is made.
        /// </summary>
        public App.Color.HdrImage LoadImage(ErrorHandlingMode errorHandling, ref FileErrorInfo errorInfo) {
            App.Color.HdrImage image;
            FileErrorInfo info;
            FileErrorInfo retryInfo;
            FileErrorInfo current;
            System.Exception exception;
            retryInfo = null;
            image = null;
            exception = null;
            // Any exception is caught here so it reaches the handler rather than the caller.
            try {
                image = this.ReadImage();
            } catch (System.Exception caught) {
                exception = caught;
            }
            info = new FileErrorInfo(this.SourcePath, exception, Format);
            errorInfo = info;
            info.HandleError(errorHandling, DradaTor.eIOMessageCategory.OpeningFile);
            current = errorInfo;
            if (current.Category == FileErrorCategory.Value7) {
                SetPath(current.NewPath);
                image = this.LoadImage(errorHandling, ref retryInfo);
                // The retry's info replaces the first only when its Category is nonzero. The retry's
                // image is returned either way.
                if (retryInfo.Category != FileErrorCategory.Value0) {
                    errorInfo = retryInfo;
                }
            }
            return image;
        }

        public static string DefaultFormatName() {
            return "HDRImage";
        }

        protected abstract App.Color.HdrImage ReadImage();

        public override string GetDisplayName() {
            return HighDynamicImageFile.DefaultFormatName();
        }
    }
}

/*
 * Reads an OpenEXR file into an HdrImage for HighDynamicImageFile.LoadImage, which catches
 * anything ReadImage throws and hands it to the error handler. ReadImage opens and closes the file
 * through FileHelper, passes the path as an ANSI string to an ExrFile reader, and turns the
 * reader's error code into an exception: Value1 becomes OutOfMemoryError, and any other nonzero
 * code becomes CorruptedFileException.
 */
using App.Color;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace App.Ui {
    internal class OpenExrImageFile : HighDynamicImageFile {
        public OpenExrImageFile(string path, FileFormat format) : base(path, format) {
        }
        
        protected override void LoadImage(bool reload) {
        }

        public override string GetFormatName() {
            return OloLocalize.Translations._("High Dynamic OpenEXR file");
        }

        public override string GetSourceKind() {
            return null;
        }

        protected override HdrImage ReadImage() {
            ExrFile reader;
            ExrReadResult status;
            HdrImage image;
            image = null;
            FileErrorInfo info = null;
            // The stream is only opened and closed here; the pixel data is read by ExrFile from
            // the path, not from this stream.
            FileStream stream = FileHelper.OpenFile(this.GetSourcePath(), FileMode.Open, FileAccess.Read, FileShare.Read, ErrorHandlingMode.Value0, ref info, null);
            stream.Close();
            stream.Dispose();
            reader = new ExrFile();
            // StringToHGlobalAnsi makes a null-terminated ANSI copy of the path in unmanaged
            // memory, which Read takes as an sbyte pointer.
            IntPtr hglobal = Marshal.StringToHGlobalAnsi(this.GetSourcePath());
            unsafe {
                image = reader.Read((sbyte*)(void*)hglobal);
            }
            Marshal.FreeHGlobal(hglobal);
            // The error code is fetched before Dispose releases the reader.
            status = (ExrReadResult)reader.GetError();
            reader.Dispose();
            if (status == ExrReadResult.Value1) {
                throw new OutOfMemoryError("Not enough memory to complete operation.", "Out of Memory while reading OpenEXR file.", 323, "XXXOLOBzyWKazsOXHdmsfvgDBPsjWFUGFhsQFgSJkAZSudcccAWClnvUoaWtdJsdVLbhDFgynQWGUeElsOLOXXX", "Mon Jul 22 19:18:04 2019", "XXXOLOgBHtHCISXuEkYkAKiFsnLIeVevDMRLwXLCrgLSXpMzwZmhyFZrHackEsBUJTbtyHwVRFRIKeHosUBIniwpwPAFYOLOXXX");
            }
            // Value1 has already thrown, so this branch covers every other nonzero code.
            if (status != 0) {
                string message = string.Format(OloLocalize.Translations._("The file '{0}' is corrupted or cannot be read."), this.GetSourcePath());
                throw new CorruptedFileException(message, message, 329, "XXXOLOBzyWKazsOXHdmsfvgDBPsjWFUGFhsQFgSJkAZSudcccAWClnvUoaWtdJsdVLbhDFgynQWGUeElsOLOXXX", "Mon Jul 22 19:18:04 2019", "XXXOLOgBHtHCISXuEkYkAKiFsnLIeVevDMRLwXLCrgLSXpMzwZmhyFZrHackEsBUJTbtyHwVRFRIKeHosUBIniwpwPAFYOLOXXX");
            }
            return image;
        }
    }
}

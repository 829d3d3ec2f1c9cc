/*
 * Loads a Radiance file into an HdrImage for HighDynamicImageFile.LoadImage, which routes any
 * exception from ReadImage to the error handler. ReadImage opens and closes the file through
 * FileHelper, has a RadianceFile reader load from an unmanaged ANSI copy of the path, and maps the
 * reader's error code to an exception: Value1 throws OutOfMemoryError, and any other nonzero code
 * throws CorruptedFileException.
 */
using App.Color;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace App.Ui {
    internal class RadianceImageFile : HighDynamicImageFile {
        public RadianceImageFile(string path, FileFormat format) : base(path, format) {
        }
        
        protected override void LoadImage(bool reload) {
        }

        public override string GetFormatName() {
            return "High Dynamic Radiance file";
        }

        public override string GetSourceKind() {
            return null;
        }

        protected override HdrImage ReadImage() {
            RadianceFile reader;
            RadianceReadResult status;
            HdrImage image;
            FileErrorInfo info = null;
            // The file is only opened and closed here; RadianceFile reads the contents itself,
            // using the path.
            FileStream stream = FileHelper.OpenFile(this.GetSourcePath(), FileMode.Open, FileAccess.Read, FileShare.Read, ErrorHandlingMode.Value0, ref info, null);
            stream.Close();
            stream.Dispose();
            reader = new RadianceFile();
            // The unmanaged, null-terminated ANSI buffer is released with FreeHGlobal once Read
            // returns.
            IntPtr hglobal = Marshal.StringToHGlobalAnsi(this.GetSourcePath());
            unsafe {
                image = reader.Read((sbyte*)(void*)hglobal);
            }
            Marshal.FreeHGlobal(hglobal);
            // GetError is queried while the reader is still alive, before Dispose.
            status = (RadianceReadResult)reader.GetError();
            reader.Dispose();
            if (status == RadianceReadResult.Value1) {
                throw new OutOfMemoryError("Not enough memory to complete operation.", "Out of Memory while reading Radiance file.", 191, "XXXOLOBzyWKazsOXHdmsfvgDBPsjWFUGFhsQFgSJkAZSudcccAWClnvUoaWtdJsdVLbhDFgynQWGUeElsOLOXXX", "Mon Jul 22 19:18:04 2019", "XXXOLOvmnzZPiZNlgVRuOYyAsyhsseOMowwKizGQxOTqQaPsCzKpZEEMqKQTsfGjVGqezDbbHehqWtoeIaEeApKJUytaHCOLOXXX");
            }
            // Value1 is handled above, so any remaining nonzero code is reported as a corrupted or
            // unreadable file.
            if (status != 0) {
                string message = string.Format(OloLocalize.Translations._("The file '{0}' is corrupted or cannot be read."), this.GetSourcePath());
                throw new CorruptedFileException(message, message, 197, "XXXOLOBzyWKazsOXHdmsfvgDBPsjWFUGFhsQFgSJkAZSudcccAWClnvUoaWtdJsdVLbhDFgynQWGUeElsOLOXXX", "Mon Jul 22 19:18:04 2019", "XXXOLOvmnzZPiZNlgVRuOYyAsyhsseOMowwKizGQxOTqQaPsCzKpZEEMqKQTsfGjVGqezDbbHehqWtoeIaEeApKJUytaHCOLOXXX");
            }
            return image;
        }
    }
}

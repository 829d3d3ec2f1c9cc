namespace App.Color
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    internal partial class CameraRawReader : IDisposable
    {
        private bool ownsNativeInstance;
        private unsafe void* nativeObject;

        [DllImport("OLOENGINEDLL.dll", EntryPoint="Delete_KHrDXzJIdX")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeDelete(void** error, void* instance);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="New_KHrDXzJIdX_2")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void* NativeNew(void** error, sbyte* text);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="KHrDXzJIdX_RvUPbcaSZU_3")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void* NativeCall3(void** error, void* instance, int* length);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="KHrDXzJIdX_yxcBovlFao_5")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void* NativeCall5(void** error, void* instance, int* length);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="KHrDXzJIdX_eySVqkFQZp_6")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void* NativeCall6(void** error, void* instance);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="KHrDXzJIdX_qjLyMbZBYN_7")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe int NativeCall7(void** error, sbyte* text, int* value1, int* value2);

        /// <summary>
        /// The engine's camera-raw reader (LibRaw) for the file at path; it keeps only the path, so
        /// each call below reads the file again. status: 0 ok, 1 out of memory, 2 unreadable.
        /// </summary>
        public unsafe CameraRawReader(string path)
        {
            using (App.Ui.NativeStringHolder nativePath = new App.Ui.NativeStringHolder(path))
            {
                void* error = null;
                this.nativeObject = NativeNew(&error, nativePath.NativeBuffer);
                NativeError.Check(error);
            }
            this.ownsNativeInstance = true;
        }

        private unsafe void ReleaseNative()
        {
            if (this.nativeObject != null)
            {
                void* instance = this.nativeObject;
                this.nativeObject = null;
                if (this.ownsNativeInstance)
                {
                    void* error = null;
                    NativeDelete(&error, instance);
                }
            }
        }

        /// <summary>The embedded preview as an 8-bit BGR bitmap in the sensor's orientation, or null.</summary>
        public unsafe Bitmap8 ReadPreview(ref int status)
        {
            void* error = null;
            int result = 0;
            void* bitmap = NativeCall3(&error, this.nativeObject, &result);
            NativeError.Check(error);
            status = result;
            return bitmap == null ? null : Bitmap8.Wrap(bitmap, true);
        }

        /// <summary>The demosaiced image, linear and upright, or null.</summary>
        public unsafe HdrImage Read(ref int status)
        {
            void* error = null;
            int result = 0;
            void* image = NativeCall5(&error, this.nativeObject, &result);
            NativeError.Check(error);
            status = result;
            return image == null ? null : HdrImage.Wrap(image, true);
        }

        /// <summary>The file's EXIF entries, or null when it cannot be read as a raw file.</summary>
        public unsafe ExifEntryList GetMetaData()
        {
            void* error = null;
            void* list = NativeCall6(&error, this.nativeObject);
            NativeError.Check(error);
            return list == null ? null : ExifEntryList.FromNative(list, true);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseNative();
            }
            else
            {
                this.ReleaseNative();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~CameraRawReader()
        {
            this.Dispose(false);
        }
    }
}

namespace App.Color
{
    using App.Ui;
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    internal partial class TiffWriter : IDisposable
    {
        private bool ownsNativeInstance;
        private unsafe void* nativeObject;

        [DllImport("OLOENGINEDLL.dll", EntryPoint="Delete_ppOBVXfiKL")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeDelete(void** error, void* instance);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="New_ppOBVXfiKL_2")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void* NativeNew(void** error, sbyte* text, void* other, int value);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="ppOBVXfiKL_vhfpZfFuhX_3")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall3(void** error, void* instance, byte* data, int value1, int value2, int value3);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="ppOBVXfiKL_JQqJrVUCYN_4")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall4(void** error, void* instance, int value);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="ppOBVXfiKL_XIajwRAeOf_5")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall5(void** error, void* instance, float value1, int value2);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="ppOBVXfiKL_FkQOHIkmlu_6")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall6(void** error, void* instance, sbyte* text1, sbyte* text2);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="ppOBVXfiKL_PxYsgyZekZ_7")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall7(void** error, void* instance, sbyte* text);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="ppOBVXfiKL_dCjXONgVTi_8")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall8(void** error, void* instance, int value1, int value2, int value3, int value4, int value5, int value6);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="ppOBVXfiKL_RhZMoYrkxg_9")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall9(void** error, void* instance, sbyte* text);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="ppOBVXfiKL_ACFguQVXsC_10")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall10(void** error, void* instance, sbyte* text);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="ppOBVXfiKL_YrgiJpwJOb_11")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall11(void** error, void* instance, double value);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="ppOBVXfiKL_upKypgpgZc_12")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall12(void** error, void* instance, double value);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="ppOBVXfiKL_DcukrPotpC_13")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall13(void** error, void* instance, int value);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="ppOBVXfiKL_mWEWPwRFRF_14")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall14(void** error, void* instance, double value);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="ppOBVXfiKL_zyQsRrVPNX_15")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall15(void** error, void* instance, int value1, int value2, int value3, int value4, int value5, int value6);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="ppOBVXfiKL_FAFbrzaCcI_16")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe int NativeCall16(void** error, void* instance, BackgroundTask.CancelQuery cancelQuery, BackgroundTask.ProgressHandler progressHandler, float value1, float value2);

        /// <summary>A TIFF writer for image (8 or 16 bits) to path; compression 0 none, 1 LZW.</summary>
        public unsafe TiffWriter(string path, ImageBuffer image, int compression)
        {
            using (NativeStringHolder nativePath = new NativeStringHolder(path))
            {
                void* error = null;
                void* instance = NativeNew(&error, nativePath.NativeBuffer, image.GetPointer(), compression);
                NativeError.Check(error);
                this.ownsNativeInstance = true;
                this.nativeObject = instance;
            }
        }

        /// <summary>Embeds thumbnail (any size) as a reduced-size second image.</summary>
        public unsafe void SetThumbnail(Bitmap thumbnail)
        {
            BitmapData data = thumbnail.LockBits(new Rectangle(0, 0, thumbnail.Width, thumbnail.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                void* error = null;
                NativeCall3(&error, this.nativeObject, (byte*)data.Scan0, data.Width, data.Height, data.Stride);
                NativeError.Check(error);
            }
            finally
            {
                thumbnail.UnlockBits(data);
            }
        }

        /// <summary>Standard colour space index (ExportColorSpace 0..2) of the pixels.</summary>
        public unsafe void SetColorSpace(int colorSpace)
        {
            void* error = null;
            NativeCall4(&error, this.nativeObject, colorSpace);
            NativeError.Check(error);
        }

        /// <summary>Resolution in pixels per unit; unit 2 = inch, 3 = centimetre (ResolutionUnit).</summary>
        public unsafe void SetResolution(float resolution, int unit)
        {
            void* error = null;
            NativeCall5(&error, this.nativeObject, resolution, unit);
            NativeError.Check(error);
        }

        /// <summary>Camera make and model.</summary>
        public unsafe void SetCamera(string make, string model)
        {
            using (NativeStringHolder nativeMake = new NativeStringHolder(make))
            using (NativeStringHolder nativeModel = new NativeStringHolder(model))
            {
                void* error = null;
                NativeCall6(&error, this.nativeObject, nativeMake.NativeBuffer, nativeModel.NativeBuffer);
                NativeError.Check(error);
            }
        }

        /// <summary>Name of the program that wrote the file.</summary>
        public unsafe void SetSoftware(string text)
        {
            using (NativeStringHolder nativeText = new NativeStringHolder(text))
            {
                void* error = null;
                NativeCall7(&error, this.nativeObject, nativeText.NativeBuffer);
                NativeError.Check(error);
            }
        }

        /// <summary>Date and time the file was made.</summary>
        public unsafe void SetDateTime(DateTime time)
        {
            void* error = null;
            NativeCall8(&error, this.nativeObject, time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
            NativeError.Check(error);
        }

        public unsafe void SetArtist(string text)
        {
            using (NativeStringHolder nativeText = new NativeStringHolder(text))
            {
                void* error = null;
                NativeCall9(&error, this.nativeObject, nativeText.NativeBuffer);
                NativeError.Check(error);
            }
        }

        public unsafe void SetCopyright(string text)
        {
            using (NativeStringHolder nativeText = new NativeStringHolder(text))
            {
                void* error = null;
                NativeCall10(&error, this.nativeObject, nativeText.NativeBuffer);
                NativeError.Check(error);
            }
        }

        /// <summary>Exposure time in seconds.</summary>
        public unsafe void SetExposureTime(double seconds)
        {
            void* error = null;
            NativeCall11(&error, this.nativeObject, seconds);
            NativeError.Check(error);
        }

        public unsafe void SetFNumber(double fNumber)
        {
            void* error = null;
            NativeCall12(&error, this.nativeObject, fNumber);
            NativeError.Check(error);
        }

        public unsafe void SetIso(int iso)
        {
            void* error = null;
            NativeCall13(&error, this.nativeObject, iso);
            NativeError.Check(error);
        }

        /// <summary>Exposure bias in EV.</summary>
        public unsafe void SetExposureBias(double bias)
        {
            void* error = null;
            NativeCall14(&error, this.nativeObject, bias);
            NativeError.Check(error);
        }

        /// <summary>Date and time the picture was taken.</summary>
        public unsafe void SetDateTimeOriginal(DateTime time)
        {
            void* error = null;
            NativeCall15(&error, this.nativeObject, time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
            NativeError.Check(error);
        }

        /// <summary>Writes the file, reporting progress from..to percent and stopping when cancel answers true (either may be null). Returns 0 when written, 1 out of memory, 2 cannot write, 3 cancelled (nothing left on disk).</summary>
        public unsafe int Save(BackgroundTask.CancelQuery cancel, BackgroundTask.ProgressHandler progress, float from, float to)
        {
            void* error = null;
            int result = NativeCall16(&error, this.nativeObject, cancel, progress, from, to);
            NativeError.Check(error);
            return result;
        }

        private unsafe void ReleaseNative()
        {
            void* instance = this.nativeObject;
            this.nativeObject = null;
            if (instance != null && this.ownsNativeInstance)
            {
                void* error = null;
                NativeDelete(&error, instance);
            }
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

        ~TiffWriter()
        {
            this.Dispose(false);
        }
    }
}

namespace App.Color
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    internal partial class OrientationMapper : IDisposable
    {
        private bool ownsNativeInstance;
        private unsafe void* nativeObject;

        [DllImport("OLOENGINEDLL.dll", EntryPoint="Delete_CSjoxupGUE")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeDelete(void** error, void* instance);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="CSjoxupGUE_zQKUPaQNyz_2")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe int NativeCall2(void** error, int value);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="CSjoxupGUE_VlMjhuVEPj_3")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe int NativeCall3(void** error, int value);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="CSjoxupGUE_AYdhVvQMss_4")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe int NativeCall4(void** error, int value);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="CSjoxupGUE_heJGEktHDS_5")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe int NativeCall5(void** error, int value);

        // EXIF orientation (ExifOrientation 1..8, 0 taken as 1) after turning an image of the given
        // orientation: mirrored left-right (FlipHorizontal) or top-bottom (FlipVertical), or turned
        // 90 degrees clockwise or counter-clockwise.
        public static unsafe int AfterFlipHorizontal(int orientation)
        {
            void* error = null;
            int result = NativeCall2(&error, orientation);
            NativeError.Check(error);
            return result;
        }

        public static unsafe int AfterFlipVertical(int orientation)
        {
            void* error = null;
            int result = NativeCall3(&error, orientation);
            NativeError.Check(error);
            return result;
        }

        public static unsafe int AfterRotateClockwise(int orientation)
        {
            void* error = null;
            int result = NativeCall4(&error, orientation);
            NativeError.Check(error);
            return result;
        }

        public static unsafe int AfterRotateCounterClockwise(int orientation)
        {
            void* error = null;
            int result = NativeCall5(&error, orientation);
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

        ~OrientationMapper()
        {
            this.Dispose(false);
        }
    }
}

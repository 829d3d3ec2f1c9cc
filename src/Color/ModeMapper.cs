namespace App.Color
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    internal partial class ModeMapper : IDisposable
    {
        private bool released;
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
        // orientation: Paused = mirrored left-right, Resumed = mirrored top-bottom, Started = turned
        // 90 degrees clockwise, Stopped = turned 90 degrees counter-clockwise.
        public static unsafe int GetPausedMode(int orientation)
        {
            void* error = null;
            int result = NativeCall2(&error, orientation);
            NativeError.Check(error);
            return result;
        }

        public static unsafe int GetResumedMode(int orientation)
        {
            void* error = null;
            int result = NativeCall3(&error, orientation);
            NativeError.Check(error);
            return result;
        }

        public static unsafe int GetStartedMode(int orientation)
        {
            void* error = null;
            int result = NativeCall4(&error, orientation);
            NativeError.Check(error);
            return result;
        }

        public static unsafe int GetStoppedMode(int orientation)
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
            if (instance != null && this.released)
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

        ~ModeMapper()
        {
            this.Dispose(false);
        }
    }
}

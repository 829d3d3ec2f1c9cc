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

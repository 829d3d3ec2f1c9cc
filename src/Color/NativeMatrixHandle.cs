namespace App.Color
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    internal partial class NativeMatrixHandle : IDisposable
    {
        private bool ownsNativeInstance;
        private unsafe void* nativeObject;

        [DllImport("OLOENGINEDLL.dll", EntryPoint="Delete_KbXKiqVUvS")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeDelete(void** error, void* instance);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="KbXKiqVUvS_SmptydpQsc_3")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern unsafe bool NativeCall3(void** error, float value1, float value2, float* result1, float* result2);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="KbXKiqVUvS_zxXIzTEzfx_5")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall5(void** error, float value1, float value2, float* result1, float* result2);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="KbXKiqVUvS_nZaPMxLDle_6")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall6(void** error, float value1, float value2, float value3, float value4, float value5, float value6, float value7, float value8, float value9, float* result1, float* result2, float* result3);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="KbXKiqVUvS_beCsSptFvY_7")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall7(void** error, float value1, float value2, float value3, float value4, float value5, float value6, float value7, float value8, float value9, float* result1, float* result2, float* result3);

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

        ~NativeMatrixHandle()
        {
            this.Dispose(false);
        }
    }
}

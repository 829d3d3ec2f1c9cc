namespace App.Color
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    internal partial class NativeTextHandle : IDisposable
    {
        private bool released;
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

        ~NativeTextHandle()
        {
            this.Dispose(false);
        }
    }
}

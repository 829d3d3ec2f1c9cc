namespace App.Color
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    internal partial class NativeBufferHandle : IDisposable
    {
        private bool released;
        private unsafe void* nativeObject;

        [DllImport("OLOENGINEDLL.dll", EntryPoint="Delete_zFhWdqfZgc")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeDelete(void** error, void* instance);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="New_zFhWdqfZgc_2")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void* NativeNew(void** error);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_yLQKeANDZt_3")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall3(void** error, void* instance, bool* flag1, bool* flag2);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_jdvgsQCfEW_4")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall4(void** error, void* instance, void* other, int value, [MarshalAs(UnmanagedType.U1)] bool flag);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_aoaXKURhdE_5")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall5(void** error, void* instance, void* other);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_aoaXKURhdE_6")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall6(void** error, void* instance, void* other);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_PVmDigeNcX_7")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall7(void** error, void* instance);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_pQGpTwoYCd_8")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall8(void** error, void* instance, int value);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_xPIjIwkaDm_9")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall9(void** error, void* instance, int index, float value1, float value2, float value3, float value4, float value5);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_cYDFdNRTha_10")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall10(void** error, void* instance);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_OaujbkKTak_11")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall11(void** error, void* instance, float value1, float value2, float value3, float value4, float value5, float value6, float value7, float value8, void* other, [MarshalAs(UnmanagedType.U1)] bool flag);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_agnInSTPZy_12")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall12(void** error, void* instance, uint value1, uint value2, uint value3, uint value4, uint value5, uint value6);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_JGzvetxfmV_13")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall13(void** error, void* instance, int value1, int value2, float* result1, float* result2, bool* flag);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_MyYRnIFJoB_14")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall14(void** error, void* instance);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_viHOyRDnRP_15")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall15(void** error, void* instance);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_diwexyMWIi_16")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall16(void** error, void* instance);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_xZbkySLkLR_17")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall17(void** error, void* instance);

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

        ~NativeBufferHandle()
        {
            this.Dispose(false);
        }
    }
}

namespace App.Color
{
    using App.Ui;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    internal partial class NativeCallbackHandle : IDisposable
    {
        private bool released;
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

        ~NativeCallbackHandle()
        {
            this.Dispose(false);
        }
    }
}

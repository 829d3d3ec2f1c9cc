using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.Color;
internal partial class NativeIntBuffer : IDisposable
{
    private bool ownsNativeInstance;
    private unsafe void* nativeInstance;

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "Delete_ZTBMtEpFAv")]
    private static extern unsafe void Delete_ZTBMtEpFAv(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "ZTBMtEpFAv_xCciyzsyPD_2")]
    private static extern unsafe void* ZTBMtEpFAv_xCciyzsyPD_2(void** error, void* instance, int count, int* values);

    private unsafe void ReleaseNative()
    {
        void* instance = nativeInstance;
        nativeInstance = null;
        if (instance != null && ownsNativeInstance)
        {
            void* error = null;
            Delete_ZTBMtEpFAv(&error, instance);
        }
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            ReleaseNative();
            return;
        }
        ReleaseNative();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~NativeIntBuffer()
    {
        Dispose(false);
    }
}

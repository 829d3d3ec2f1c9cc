using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.Color;
internal partial class NativeColorSpace : IDisposable
{
    private bool ownsNativeInstance;
    private unsafe void* nativeInstance;

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "Delete_urobUaNoLX")]
    private static extern unsafe void Delete_urobUaNoLX(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "New_urobUaNoLX_2")]
    private static extern unsafe void* New_urobUaNoLX_2(void** error, float value1, float value2, float value3);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "urobUaNoLX_lswTLPGtuT_cColorSpace_3")]
    private static extern unsafe void* urobUaNoLX_lswTLPGtuT_cColorSpace_3(void** error, void* instance);

    private unsafe void ReleaseNative()
    {
        void* instance = nativeInstance;
        nativeInstance = null;
        if (instance != null && ownsNativeInstance)
        {
            void* error = null;
            Delete_urobUaNoLX(&error, instance);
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

    ~NativeColorSpace()
    {
        Dispose(false);
    }
}

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.Color;
internal partial class NativeCounter : IDisposable
{
    private bool ownsNativeInstance;
    private unsafe void* nativeInstance;

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "Delete_BsbkZoFqNE")]
    private static extern unsafe void Delete_BsbkZoFqNE(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "BsbkZoFqNE_LNcPmJdBxF_2")]
    private static extern unsafe int BsbkZoFqNE_LNcPmJdBxF_2(void** error);

    private unsafe void ReleaseNative()
    {
        void* instance = nativeInstance;
        nativeInstance = null;
        if (instance != null && ownsNativeInstance)
        {
            void* error = null;
            Delete_BsbkZoFqNE(&error, instance);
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

    ~NativeCounter()
    {
        Dispose(false);
    }
}

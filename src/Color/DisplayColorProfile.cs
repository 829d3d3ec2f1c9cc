using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.Color;
internal partial class DisplayColorProfile : IDisposable
{
    private bool ownsNativeInstance;
    private unsafe void* nativeInstance;

    protected unsafe DisplayColorProfile(void* pNativeInstance, [MarshalAs(UnmanagedType.U1)] bool pNativeInstanceOwned)
    {
        ownsNativeInstance = pNativeInstanceOwned;
        nativeInstance = pNativeInstance;
    }

    public static unsafe DisplayColorProfile Wrap(void* instance, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new DisplayColorProfile(instance, owned);
    }

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "Delete_ZeDLTzjYDP")]
    private static extern unsafe void Delete_ZeDLTzjYDP(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "ZeDLTzjYDP_UNkrQGzZkx_2")]
    private static extern unsafe void* ZeDLTzjYDP_UNkrQGzZkx_2(void** error, int value);

    [SpecialName]
    public unsafe void* GetPointer()
    {
        return nativeInstance;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            method_0();
            return;
        }
        method_0();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~DisplayColorProfile()
    {
        Dispose(false);
    }
}

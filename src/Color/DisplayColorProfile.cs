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

    /// <summary>A standard colour space by index: 0 is sRGB.</summary>
    public static unsafe DisplayColorProfile CreateStandard(int index)
    {
        void* error = null;
        void* instance = ZeDLTzjYDP_UNkrQGzZkx_2(&error, index);
        NativeError.Check(error);
        return Wrap(instance, true);
    }

    private unsafe void ReleaseNative()
    {
        void* instance = nativeInstance;
        nativeInstance = null;
        if (instance != null && ownsNativeInstance)
        {
            void* error = null;
            Delete_ZeDLTzjYDP(&error, instance);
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

    ~DisplayColorProfile()
    {
        Dispose(false);
    }
}

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.Color;
internal partial class PreviewBitmapSource : IDisposable
{
    private bool ownsNativeInstance;
    private unsafe void* nativeInstance;

    protected unsafe PreviewBitmapSource(void* pNativeInstance, [MarshalAs(UnmanagedType.U1)] bool pNativeInstanceOwned)
    {
        ownsNativeInstance = pNativeInstanceOwned;
        nativeInstance = pNativeInstance;
    }

    public static unsafe PreviewBitmapSource Wrap(void* instance, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new PreviewBitmapSource(instance, owned);
    }

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "Delete_HwzzWnfxYQ")]
    private static extern unsafe void Delete_HwzzWnfxYQ(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "New_HwzzWnfxYQ_3")]
    private static extern unsafe void* New_HwzzWnfxYQ_3(void** error, int value1, int value2, void* source);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "HwzzWnfxYQ_lswTLPGtuT_cBitmapLDR_5")]
    private static extern unsafe void* HwzzWnfxYQ_lswTLPGtuT_cBitmapLDR_5(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "HwzzWnfxYQ_gvUuCazYwf_6")]
    private static extern unsafe int HwzzWnfxYQ_gvUuCazYwf_6(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "HwzzWnfxYQ_RkVKAJYkBV_7")]
    private static extern unsafe int HwzzWnfxYQ_RkVKAJYkBV_7(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "HwzzWnfxYQ_qUwnzcloTy_8")]
    private static extern unsafe int HwzzWnfxYQ_qUwnzcloTy_8(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "HwzzWnfxYQ_XTaYQjXJqB_9")]
    private static extern unsafe byte* HwzzWnfxYQ_XTaYQjXJqB_9(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "HwzzWnfxYQ_ZILRBrVCuj_10")]
    private static extern unsafe void HwzzWnfxYQ_ZILRBrVCuj_10(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "HwzzWnfxYQ_dulhWUhFkO_11")]
    private static extern unsafe void HwzzWnfxYQ_dulhWUhFkO_11(void** error, void* instance, void* other);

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

    ~PreviewBitmapSource()
    {
        Dispose(false);
    }
}

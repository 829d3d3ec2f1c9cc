using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.Color;
internal partial class Bitmap8 : IDisposable
{
    private bool ownsNativeInstance;
    private unsafe void* nativeInstance;

    protected unsafe Bitmap8(void* pNativeInstance, [MarshalAs(UnmanagedType.U1)] bool pNativeInstanceOwned)
    {
        ownsNativeInstance = pNativeInstanceOwned;
        nativeInstance = pNativeInstance;
    }

    public static unsafe Bitmap8 Wrap(void* instance, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new Bitmap8(instance, owned);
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

    /// <summary>A new black width x height bitmap of B,G,R bytes in the given colour space.</summary>
    public unsafe Bitmap8(int width, int height, DisplayColorProfile profile)
    {
        void* error = null;
        void* instance = New_HwzzWnfxYQ_3(&error, width, height, profile == null ? null : profile.GetPointer());
        NativeError.Check(error);
        ownsNativeInstance = true;
        nativeInstance = instance;
    }

    /// <summary>This bitmap as its cBitmapLDR base, for the TIFF and JPEG writers.</summary>
    public unsafe ImageBuffer ToImageBuffer(bool owned)
    {
        void* error = null;
        void* instance = HwzzWnfxYQ_lswTLPGtuT_cBitmapLDR_5(&error, nativeInstance);
        NativeError.Check(error);
        return new ImageBuffer(instance, this, owned);
    }

    /// <summary>Width in pixels.</summary>
    public unsafe int GetWidth()
    {
        void* error = null;
        int result = HwzzWnfxYQ_gvUuCazYwf_6(&error, nativeInstance);
        NativeError.Check(error);
        return result;
    }

    /// <summary>Height in pixels.</summary>
    public unsafe int GetHeight()
    {
        void* error = null;
        int result = HwzzWnfxYQ_RkVKAJYkBV_7(&error, nativeInstance);
        NativeError.Check(error);
        return result;
    }

    /// <summary>Bytes per row, a multiple of 4.</summary>
    public unsafe int GetStride()
    {
        void* error = null;
        int result = HwzzWnfxYQ_qUwnzcloTy_8(&error, nativeInstance);
        NativeError.Check(error);
        return result;
    }

    /// <summary>The pixels, top row first, owned by the bitmap.</summary>
    public unsafe byte* GetPixels()
    {
        void* error = null;
        byte* result = HwzzWnfxYQ_XTaYQjXJqB_9(&error, nativeInstance);
        NativeError.Check(error);
        return result;
    }

    private unsafe void ReleaseNative()
    {
        void* instance = nativeInstance;
        nativeInstance = null;
        if (instance != null && ownsNativeInstance)
        {
            void* error = null;
            Delete_HwzzWnfxYQ(&error, instance);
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

    ~Bitmap8()
    {
        Dispose(false);
    }
}

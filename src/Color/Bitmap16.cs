using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.Color;
internal partial class Bitmap16 : IDisposable
{
    private bool ownsNativeInstance;
    private unsafe void* nativeInstance;

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "Delete_GfboKxAHUb")]
    private static extern unsafe void Delete_GfboKxAHUb(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "New_GfboKxAHUb_2")]
    private static extern unsafe void* New_GfboKxAHUb_2(void** error, int value1, int value2, int value3);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "New_GfboKxAHUb_3")]
    private static extern unsafe void* New_GfboKxAHUb_3(void** error, int value1, int value2, void* source);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "GfboKxAHUb_lswTLPGtuT_cBitmapLDR_4")]
    private static extern unsafe void* GfboKxAHUb_lswTLPGtuT_cBitmapLDR_4(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "GfboKxAHUb_dulhWUhFkO_6")]
    private static extern unsafe void GfboKxAHUb_dulhWUhFkO_6(void** error, void* instance, void* other);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "GfboKxAHUb_qUwnzcloTy_7")]
    private static extern unsafe int GfboKxAHUb_qUwnzcloTy_7(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "GfboKxAHUb_qIXpcSvuzx_8")]
    private static extern unsafe void* GfboKxAHUb_qIXpcSvuzx_8(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "GfboKxAHUb_ZILRBrVCuj_9")]
    private static extern unsafe void GfboKxAHUb_ZILRBrVCuj_9(void** error, void* instance);

    [SpecialName]
    public unsafe void* GetPointer()
    {
        return nativeInstance;
    }

    /// <summary>A new black width x height bitmap of 16-bit R,G,B samples in standard colour space colorSpace (0..2).</summary>
    public unsafe Bitmap16(int width, int height, int colorSpace)
    {
        void* error = null;
        void* instance = New_GfboKxAHUb_2(&error, width, height, colorSpace);
        NativeError.Check(error);
        ownsNativeInstance = true;
        nativeInstance = instance;
    }

    /// <summary>This bitmap as its cBitmapLDR base, for the TIFF and JPEG writers.</summary>
    public unsafe ImageBuffer ToImageBuffer(bool owned)
    {
        void* error = null;
        void* instance = GfboKxAHUb_lswTLPGtuT_cBitmapLDR_4(&error, nativeInstance);
        NativeError.Check(error);
        return new ImageBuffer(instance, this, owned);
    }

    private unsafe void ReleaseNative()
    {
        void* instance = nativeInstance;
        nativeInstance = null;
        if (instance != null && ownsNativeInstance)
        {
            void* error = null;
            Delete_GfboKxAHUb(&error, instance);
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

    ~Bitmap16()
    {
        Dispose(false);
    }
}

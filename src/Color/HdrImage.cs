using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.Color;
internal partial class HdrImage : IDisposable
{
    private bool ownsNativeInstance;
    private unsafe void* nativeInstance;

    protected unsafe HdrImage(void* pNativeInstance, [MarshalAs(UnmanagedType.U1)] bool pNativeInstanceOwned)
    {
        ownsNativeInstance = pNativeInstanceOwned;
        nativeInstance = pNativeInstance;
    }

    public static unsafe HdrImage Wrap(void* instance, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new HdrImage(instance, owned);
    }

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "Delete_crfZhwlSad")]
    private static extern unsafe void Delete_crfZhwlSad(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "New_crfZhwlSad_2")]
    private static extern unsafe void* New_crfZhwlSad_2(void** error, int value1, int value2);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "crfZhwlSad_gvUuCazYwf_4")]
    private static extern unsafe int crfZhwlSad_gvUuCazYwf_4(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "crfZhwlSad_RkVKAJYkBV_5")]
    private static extern unsafe int crfZhwlSad_RkVKAJYkBV_5(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "crfZhwlSad_ybqfMlYGUz_9")]
    private static extern unsafe float crfZhwlSad_ybqfMlYGUz_9(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "crfZhwlSad_kVSREIXhlG_11")]
    private static extern unsafe void* crfZhwlSad_kVSREIXhlG_11(void** error, void* instance,
        int value1, int value2, [MarshalAs(UnmanagedType.U1)] bool flag);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "crfZhwlSad_HRPwaOEiWE_12")]
    private static extern unsafe void crfZhwlSad_HRPwaOEiWE_12(void** error, void* instance, int value);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "crfZhwlSad_SRhSVfDZZg_13")]
    private static extern unsafe void crfZhwlSad_SRhSVfDZZg_13(void** error, void* instance,
        int value1, int value2, int value3, int value4);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "crfZhwlSad_CEDAzkGQon_15")]
    private static extern unsafe void crfZhwlSad_CEDAzkGQon_15(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "crfZhwlSad_KQDRQpwwoJ_16")]
    private static extern unsafe void crfZhwlSad_KQDRQpwwoJ_16(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "crfZhwlSad_LuXsuRqmfp_17")]
    private static extern unsafe void crfZhwlSad_LuXsuRqmfp_17(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "crfZhwlSad_ZeOIJkwTKQ_18")]
    private static extern unsafe void crfZhwlSad_ZeOIJkwTKQ_18(void** error, void* instance);

    [SpecialName]
    public unsafe void* GetPointer()
    {
        return nativeInstance;
    }

    /// <summary>A new black HDR image of width x height (linear float RGB).</summary>
    public unsafe HdrImage(int width, int height)
    {
        void* error = null;
        void* instance = New_crfZhwlSad_2(&error, width, height);
        NativeError.Check(error);
        ownsNativeInstance = true;
        nativeInstance = instance;
    }

    public unsafe int GetWidth()
    {
        void* error = null;
        int result = crfZhwlSad_gvUuCazYwf_4(&error, nativeInstance);
        NativeError.Check(error);
        return result;
    }

    public unsafe int GetHeight()
    {
        void* error = null;
        int result = crfZhwlSad_RkVKAJYkBV_5(&error, nativeInstance);
        NativeError.Check(error);
        return result;
    }

    /// <summary>
    /// A new image resampled to width x height; highQuality averages the covered pixels (box
    /// filter), else each pixel is the nearest one.
    /// </summary>
    public unsafe HdrImage Resize(int width, int height, bool highQuality)
    {
        void* error = null;
        void* instance = crfZhwlSad_kVSREIXhlG_11(&error, nativeInstance, width, height, highQuality);
        NativeError.Check(error);
        return Wrap(instance, true);
    }

    /// <summary>Turns the image as an EXIF orientation (ExifOrientation 1..8) says it is shown.</summary>
    public unsafe void ApplyOrientation(int orientation)
    {
        void* error = null;
        crfZhwlSad_HRPwaOEiWE_12(&error, nativeInstance, orientation);
        NativeError.Check(error);
    }

    /// <summary>The four turns below work in place; out of memory raises OutOfMemoryError.</summary>
    public unsafe void RotateRight()
    {
        void* error = null;
        crfZhwlSad_CEDAzkGQon_15(&error, nativeInstance);
        NativeError.Check(error);
    }

    public unsafe void RotateLeft()
    {
        void* error = null;
        crfZhwlSad_KQDRQpwwoJ_16(&error, nativeInstance);
        NativeError.Check(error);
    }

    public unsafe void FlipX()
    {
        void* error = null;
        crfZhwlSad_LuXsuRqmfp_17(&error, nativeInstance);
        NativeError.Check(error);
    }

    public unsafe void FlipY()
    {
        void* error = null;
        crfZhwlSad_ZeOIJkwTKQ_18(&error, nativeInstance);
        NativeError.Check(error);
    }

    /// <summary>Releases the native image if this wrapper owns it; safe to call twice.</summary>
    private unsafe void ReleaseNative()
    {
        void* instance = nativeInstance;
        nativeInstance = null;
        if (instance != null && ownsNativeInstance)
        {
            void* error = null;
            Delete_crfZhwlSad(&error, instance);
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

    ~HdrImage()
    {
        Dispose(false);
    }
}

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.Color;
internal partial class ExportSettings : IDisposable
{
    private bool ownsNativeInstance;
    private unsafe void* nativeInstance;

    protected unsafe ExportSettings(void* pNativeInstance, [MarshalAs(UnmanagedType.U1)] bool pNativeInstanceOwned)
    {
        ownsNativeInstance = pNativeInstanceOwned;
        nativeInstance = pNativeInstance;
    }

    public static unsafe ExportSettings Wrap(void* instance, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new ExportSettings(instance, owned);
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

    ~ExportSettings()
    {
        Dispose(false);
    }
}

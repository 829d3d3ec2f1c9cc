using App.ErrorHandling;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.Color;
internal partial class NativeTransform : IDisposable
{
    private bool ownsNativeInstance;
    private unsafe void* nativeInstance;

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "Delete_fdYHGBgtwT")]
    private static extern unsafe void Delete_fdYHGBgtwT(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "New_fdYHGBgtwT_2")]
    private static extern unsafe void* New_fdYHGBgtwT_2(void** error);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "fdYHGBgtwT_OHCTuSnEzN_3")]
    private static extern unsafe int fdYHGBgtwT_OHCTuSnEzN_3(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "fdYHGBgtwT_WnLguebgtd_4")]
    private static extern unsafe void fdYHGBgtwT_WnLguebgtd_4(void** error, void* instance, int value);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "fdYHGBgtwT_AxpTCvQqBY_5")]
    private static extern unsafe int fdYHGBgtwT_AxpTCvQqBY_5(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "fdYHGBgtwT_RqxdzWcXkS_6")]
    private static extern unsafe void fdYHGBgtwT_RqxdzWcXkS_6(void** error, void* instance,
        int value1, int value2, FixedRecord* record);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "fdYHGBgtwT_TeVfsSsSnC_7")]
    private static extern unsafe FixedRecord* fdYHGBgtwT_TeVfsSsSnC_7(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "fdYHGBgtwT_zaZstrrJrY_8")]
    private static extern unsafe int fdYHGBgtwT_zaZstrrJrY_8(void** error, void* instance,
        float value1, float value2);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "fdYHGBgtwT_cWcAVFPHGy_9")]
    private static extern unsafe void fdYHGBgtwT_cWcAVFPHGy_9(void** error, void* instance, int value);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "fdYHGBgtwT_bdWBjvCjBK_10")]
    private static extern unsafe int fdYHGBgtwT_bdWBjvCjBK_10(void** error, void* instance,
        int index, float value1, float value2);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "fdYHGBgtwT_dXdZyRqeKi_11")]
    private static extern unsafe void fdYHGBgtwT_dXdZyRqeKi_11(void** error, void* instance,
        int index, float value1, float value2);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "fdYHGBgtwT_FtGlPWcukN_12")]
    private static extern unsafe void fdYHGBgtwT_FtGlPWcukN_12(void** error, void* instance,
        int index, float value1, float value2);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "fdYHGBgtwT_dLlOBweyiX_13")]
    private static extern unsafe float fdYHGBgtwT_dLlOBweyiX_13(void** error, void* instance, float value);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "fdYHGBgtwT_OhiHVeTdbd_14")]
    [return: MarshalAs(UnmanagedType.U1)]
    private static extern unsafe bool fdYHGBgtwT_OhiHVeTdbd_14(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "fdYHGBgtwT_oKWxSHxKLn_15")]
    [return: MarshalAs(UnmanagedType.U1)]
    private static extern unsafe bool fdYHGBgtwT_oKWxSHxKLn_15(void** error, void* instance);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "fdYHGBgtwT_thZOHrLoxc_16")]
    private static extern unsafe FixedRecord* fdYHGBgtwT_thZOHrLoxc_16(void** error, int count);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "fdYHGBgtwT_NSWNuxlZqL_17")]
    private static extern unsafe void fdYHGBgtwT_NSWNuxlZqL_17(void** error, FixedRecord* record);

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

    ~NativeTransform()
    {
        Dispose(false);
    }
}

using App.ErrorHandling;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.Color;
internal partial class CurveModel : IDisposable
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
        int value1, int value2, ControlPointValues* record);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "fdYHGBgtwT_TeVfsSsSnC_7")]
    private static extern unsafe ControlPointValues* fdYHGBgtwT_TeVfsSsSnC_7(void** error, void* instance);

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
    private static extern unsafe ControlPointValues* fdYHGBgtwT_thZOHrLoxc_16(void** error, int count);

    [MethodImpl(MethodImplOptions.ForwardRef)]
    [DllImport("OLOENGINEDLL.dll", EntryPoint = "fdYHGBgtwT_NSWNuxlZqL_17")]
    private static extern unsafe void fdYHGBgtwT_NSWNuxlZqL_17(void** error, ControlPointValues* record);

    [SpecialName]
    public unsafe void* GetPointer()
    {
        return nativeInstance;
    }

    /// <summary>A new curve through (0,0) and (1,1), mode 1 (smooth).</summary>
    public unsafe CurveModel()
    {
        void* error = null;
        void* instance = New_fdYHGBgtwT_2(&error);
        NativeError.Check(error);
        ownsNativeInstance = true;
        nativeInstance = instance;
    }

    /// <summary>0 linear, 1 and 2 smooth, 3 smooth and periodic (hue curves).</summary>
    public unsafe int GetMode()
    {
        void* error = null;
        int result = fdYHGBgtwT_OHCTuSnEzN_3(&error, nativeInstance);
        NativeError.Check(error);
        return result;
    }

    public unsafe void SetMode(int mode)
    {
        void* error = null;
        fdYHGBgtwT_WnLguebgtd_4(&error, nativeInstance, mode);
        NativeError.Check(error);
    }

    public unsafe int GetPointCount()
    {
        void* error = null;
        int result = fdYHGBgtwT_AxpTCvQqBY_5(&error, nativeInstance);
        NativeError.Check(error);
        return result;
    }

    /// <summary>Replaces all points (at least two; sorted by x here), keeping the mode.</summary>
    public unsafe void SetPoints(ControlPointValues[] points)
    {
        void* error = null;
        int mode = GetMode();
        ControlPointValues* records = fdYHGBgtwT_thZOHrLoxc_16(&error, points.Length);
        NativeError.Check(error);
        for (int i = 0; i < points.Length; i++)
        {
            records[i] = points[i];
        }
        fdYHGBgtwT_RqxdzWcXkS_6(&error, nativeInstance, points.Length, mode, records);
        fdYHGBgtwT_NSWNuxlZqL_17(&error, records);
        NativeError.Check(error);
    }

    /// <summary>A copy of the points, sorted by x.</summary>
    public unsafe ControlPointValues[] GetPoints()
    {
        void* error = null;
        int count = GetPointCount();
        ControlPointValues* records = fdYHGBgtwT_TeVfsSsSnC_7(&error, nativeInstance);
        NativeError.Check(error);
        ControlPointValues[] points = new ControlPointValues[count];
        for (int i = 0; i < count; i++)
        {
            points[i] = records[i];
        }
        fdYHGBgtwT_NSWNuxlZqL_17(&error, records);
        return points;
    }

    /// <summary>Inserts a point; returns its index, or -1 when the curve is full.</summary>
    public unsafe int AddPoint(float x, float y)
    {
        void* error = null;
        int result = fdYHGBgtwT_zaZstrrJrY_8(&error, nativeInstance, x, y);
        NativeError.Check(error);
        return result;
    }

    /// <summary>Removes an interior point; the end points stay.</summary>
    public unsafe void RemovePoint(int index)
    {
        void* error = null;
        fdYHGBgtwT_cWcAVFPHGy_9(&error, nativeInstance, index);
        NativeError.Check(error);
    }

    /// <summary>Moves a point (end points only up and down); returns its index after sorting.</summary>
    public unsafe int MovePoint(int index, float x, float y)
    {
        void* error = null;
        int result = fdYHGBgtwT_bdWBjvCjBK_10(&error, nativeInstance, index, x, y);
        NativeError.Check(error);
        return result;
    }

    /// <summary>The tangent vector arriving at a point; (0,0) lets the curve choose the slope.</summary>
    public unsafe void SetInTangent(int index, float x, float y)
    {
        void* error = null;
        fdYHGBgtwT_dXdZyRqeKi_11(&error, nativeInstance, index, x, y);
        NativeError.Check(error);
    }

    /// <summary>The tangent vector leaving a point; (0,0) lets the curve choose the slope.</summary>
    public unsafe void SetOutTangent(int index, float x, float y)
    {
        void* error = null;
        fdYHGBgtwT_FtGlPWcukN_12(&error, nativeInstance, index, x, y);
        NativeError.Check(error);
    }

    public unsafe float Evaluate(float x)
    {
        void* error = null;
        float result = fdYHGBgtwT_dLlOBweyiX_13(&error, nativeInstance, x);
        NativeError.Check(error);
        return result;
    }

    /// <summary>True: the end points stay at x 0 and 1.</summary>
    public unsafe bool IsEndpointClamped()
    {
        void* error = null;
        bool result = fdYHGBgtwT_OhiHVeTdbd_14(&error, nativeInstance);
        NativeError.Check(error);
        return result;
    }

    /// <summary>True when the end points share one y (a periodic hue curve).</summary>
    public unsafe bool IsLocked()
    {
        void* error = null;
        bool result = fdYHGBgtwT_oKWxSHxKLn_15(&error, nativeInstance);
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
            Delete_fdYHGBgtwT(&error, instance);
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

    ~CurveModel()
    {
        Dispose(false);
    }
}

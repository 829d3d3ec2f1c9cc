namespace App.Color
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    internal partial class RelightEngine : IDisposable
    {
        private bool ownsNativeInstance;
        private unsafe void* nativeObject;

        [DllImport("OLOENGINEDLL.dll", EntryPoint="Delete_zFhWdqfZgc")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeDelete(void** error, void* instance);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="New_zFhWdqfZgc_2")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void* NativeNew(void** error);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_yLQKeANDZt_3")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall3(void** error, void* instance, bool* flag1, bool* flag2);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_jdvgsQCfEW_4")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall4(void** error, void* instance, void* other, int value, [MarshalAs(UnmanagedType.U1)] bool flag);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_aoaXKURhdE_5")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall5(void** error, void* instance, void* other);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_aoaXKURhdE_6")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall6(void** error, void* instance, void* other);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_PVmDigeNcX_7")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall7(void** error, void* instance);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_pQGpTwoYCd_8")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall8(void** error, void* instance, int value);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_xPIjIwkaDm_9")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall9(void** error, void* instance, int index, float value1, float value2, float value3, float value4, float value5);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_cYDFdNRTha_10")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall10(void** error, void* instance);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_OaujbkKTak_11")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall11(void** error, void* instance, float value1, float value2, float value3, float value4, float value5, float value6, float value7, float value8, void* other, [MarshalAs(UnmanagedType.U1)] bool flag);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_agnInSTPZy_12")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall12(void** error, void* instance, uint value1, uint value2, uint value3, uint value4, uint value5, uint value6);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_JGzvetxfmV_13")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall13(void** error, void* instance, int value1, int value2, float* result1, float* result2, bool* flag);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_MyYRnIFJoB_14")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall14(void** error, void* instance);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_viHOyRDnRP_15")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall15(void** error, void* instance);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_diwexyMWIi_16")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall16(void** error, void* instance);
        [DllImport("OLOENGINEDLL.dll", EntryPoint="zFhWdqfZgc_xZbkySLkLR_17")]
        [MethodImpl(MethodImplOptions.ForwardRef)]
        private static extern unsafe void NativeCall17(void** error, void* instance);

        /// <summary>
        /// Creates an instance of the native ReLight render engine, which mixes the images of up to
        /// six light groups and grades the mix into the preview and export bitmaps. The engine only
        /// refers to the light images, so they must live until they are replaced or Clear is called.
        /// </summary>
        public unsafe RelightEngine()
        {
            void* error = null;
            this.nativeObject = NativeNew(&error);
            NativeError.Check(error);
            this.ownsNativeInstance = true;
        }

        private unsafe void ReleaseNative()
        {
            if (this.nativeObject != null)
            {
                void* instance = this.nativeObject;
                this.nativeObject = null;
                if (this.ownsNativeInstance)
                {
                    void* error = null;
                    NativeDelete(&error, instance);
                }
            }
        }

        public unsafe void SetLightImage(HdrImage image, int index)
        {
            void* error = null;
            NativeCall4(&error, this.nativeObject, image.GetPointer(), index, false);
            NativeError.Check(error);
        }

        /// <summary>Renders the graded mix into a bitmap of the light images' size.</summary>
        public unsafe void Render(Bitmap8 bitmap)
        {
            void* error = null;
            NativeCall5(&error, this.nativeObject, bitmap.GetPointer());
            NativeError.Check(error);
        }

        public unsafe void Render(Bitmap16 bitmap)
        {
            void* error = null;
            NativeCall6(&error, this.nativeObject, bitmap.GetPointer());
            NativeError.Check(error);
        }

        /// <summary>Drops every light image.</summary>
        public unsafe void Clear()
        {
            void* error = null;
            NativeCall7(&error, this.nativeObject);
            NativeError.Check(error);
        }

        /// <summary>The light whose image is the ambient light, -1 for none.</summary>
        public unsafe void SetAmbientLight(int index)
        {
            void* error = null;
            NativeCall8(&error, this.nativeObject, index);
            NativeError.Check(error);
        }

        /// <summary>Intensity in EV; colour x, y seen against the white whiteX, whiteY.</summary>
        public unsafe void SetLight(int index, float intensity, float x, float y, float whiteX, float whiteY)
        {
            void* error = null;
            NativeCall9(&error, this.nativeObject, index, intensity, x, y, whiteX, whiteY);
            NativeError.Check(error);
        }

        /// <summary>
        /// The grading of ToneMapper.Render: settings = white-balance gains (3), exposure gain,
        /// compression, contrast, brightness, saturation; curves = the five curves, 256 samples each.
        /// </summary>
        public unsafe void SetGrading(float[] settings, float[] curves, bool rawLinear)
        {
            void* error = null;
            fixed (float* c = curves)
            {
                NativeCall11(&error, this.nativeObject, settings[0], settings[1], settings[2], settings[3], settings[4], settings[5], settings[6], settings[7], c, rawLinear);
            }
            NativeError.Check(error);
        }

        /// <summary>The CIE xy chromaticity of the last mix of the lights at a pixel.</summary>
        public unsafe bool Chromaticity(int x, int y, ref float chromaX, ref float chromaY)
        {
            void* error = null;
            float cx = 0f, cy = 0f;
            bool ok = false;
            NativeCall13(&error, this.nativeObject, x, y, &cx, &cy, &ok);
            NativeError.Check(error);
            if (ok)
            {
                chromaX = cx;
                chromaY = cy;
            }
            return ok;
        }

        /// <summary>Turns every light image: 0 clockwise, 1 counter-clockwise, 2 flip X, 3 flip Y.</summary>
        public unsafe void Orient(int operation)
        {
            void* error = null;
            switch (operation)
            {
                case 0:
                    NativeCall14(&error, this.nativeObject);
                    break;
                case 1:
                    NativeCall15(&error, this.nativeObject);
                    break;
                case 2:
                    NativeCall16(&error, this.nativeObject);
                    break;
                default:
                    NativeCall17(&error, this.nativeObject);
                    break;
            }
            NativeError.Check(error);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseNative();
            }
            else
            {
                this.ReleaseNative();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~RelightEngine()
        {
            this.Dispose(false);
        }
    }
}

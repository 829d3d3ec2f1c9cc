/*
 * Copies a managed string into unmanaged ANSI memory and exposes it as an sbyte pointer until
 * Dispose frees that memory.
 */
namespace App.Ui
{

    internal class NativeStringHolder : System.IDisposable
    {
        /// <summary>
        /// Points at the same null-terminated ANSI copy held by nativeHandle, so it is usable only
        /// until Dispose runs.
        /// </summary>
        public unsafe sbyte* NativeBuffer;

        private System.IntPtr nativeHandle;

        public unsafe NativeStringHolder(string text)
        {
            System.IntPtr pointer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(text);
            this.nativeHandle = pointer;
            this.NativeBuffer = (sbyte*)(void*)this.nativeHandle;
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Only a call with disposing true releases the buffer; passing false frees
                // nothing.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(nativeHandle);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }

}

/*
 * Keeps a list of parameterless callbacks and calls them in subscription order on Raise while
 * delivery is enabled. Subscribe and Unsubscribe edit the list, SetEnabled switches delivery on or
 * off, and Dispose drops the list, after which the other methods must not be called.
 */
namespace App.Ui
{
    internal class ChangeNotifier : System.IDisposable
    {
        // Fields
        private bool enabled;

        /// <summary>
        /// May hold the same callback more than once, and each entry is called once per Raise.
        /// </summary>
        private System.Collections.Generic.List<VoidCallback> handlers;

        // Constructors
        public ChangeNotifier()
        {
            enabled = true;

            handlers = new System.Collections.Generic.List<VoidCallback>();
        }

        // Methods
        private void ReleaseHandlers()
        {
            System.Collections.Generic.List<VoidCallback> list = handlers;

            if (list != null)
            {
                System.IDisposable disposable = handlers as System.IDisposable;

                if (disposable != null)
                {
                    disposable.Dispose();
                }

                handlers = null;
            }
        }

        public void Subscribe(VoidCallback handler)
        {
            handlers.Add(handler);
        }

        public void Unsubscribe(VoidCallback handler)
        {
            // Removes only the first matching entry, so a callback added twice stays subscribed
            // once; an absent callback is ignored.
            handlers.Remove(handler);
        }

        public void Raise()
        {
            // Copying first lets callbacks subscribe or unsubscribe during the loop without
            // breaking enumeration; such changes apply from the next Raise.
            System.Collections.Generic.List<VoidCallback> snapshot = new System.Collections.Generic.List<VoidCallback>();

            snapshot.AddRange(handlers);

            if (enabled)
            {
                System.Collections.Generic.List<VoidCallback>.Enumerator enumerator = snapshot.GetEnumerator();

                if (enumerator.MoveNext())
                {
                    do
                    {
                        enumerator.Current();
                    }
                    while (enumerator.MoveNext());
                }
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetEnabled([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool value)
        {
            enabled = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool GetEnabled()
        {
            return enabled;
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Only the explicit path releases the list, since the class has no finalizer.
                ReleaseHandlers();
            }
        }

        public void Dispose()
        {
            Dispose(true);

            System.GC.SuppressFinalize(this);
        }
    }
}

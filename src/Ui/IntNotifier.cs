/*
 * Keeps a list of callbacks that each receive the integer passed to Raise. The enabled flag is set
 * only in the constructor, so delivery is always on.
 */
namespace App.Ui
{
    internal class IntNotifier : System.IDisposable
    {
        // Fields
        private bool enabled;

        private System.Collections.Generic.List<CountCallback> handlers;

        // Constructors
        public IntNotifier()
        {
            enabled = true;

            handlers = new System.Collections.Generic.List<CountCallback>();
        }

        // Methods
        private void ReleaseHandlers()
        {
            System.Collections.Generic.List<CountCallback> list = handlers;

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

        public void AddHandler(CountCallback handler)
        {
            handlers.Add(handler);
        }

        public void RemoveHandler(CountCallback handler)
        {
            // Removes the first matching entry only, so duplicates need one call each.
            handlers.Remove(handler);
        }

        /// <summary>
        /// Walks the live list rather than a copy, so callbacks must not add or remove handlers
        /// here, or the List enumerator throws InvalidOperationException on its next step.
        /// </summary>
        public void Raise(int count)
        {
            if (enabled)
            {
                System.Collections.Generic.List<CountCallback>.Enumerator enumerator = handlers.GetEnumerator();

                if (enumerator.MoveNext())
                {
                    do
                    {
                        // Every handler gets the same count, in subscription order.
                        enumerator.Current(count);
                    }
                    while (enumerator.MoveNext());
                }
            }
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Sets handlers to null, so AddHandler, RemoveHandler and Raise must not be called
                // afterwards.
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

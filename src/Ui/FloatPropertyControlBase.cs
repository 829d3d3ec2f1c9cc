/*
 * Binds a property control to a FloatProperty: Bind subscribes to its change events and Unbind
 * detaches them, each time refreshing whether the inner control is enabled. Change notifications
 * are moved onto the UI thread before the derived class handles them in OnSourceChanged.
 */
using System;
using System.Windows.Forms;

namespace App.Ui
{
    internal abstract class FloatPropertyControlBase : PropertyControlBase
    {
        protected FloatProperty source;

        public FloatPropertyControlBase()
        {
            bool constructed = false;
            try
            {
                this.source = null;
                // With no source yet, the inner control starts disabled.
                base.UpdateEnabledState();
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        protected override AbstractProperty GetSource()
        {
            return this.source;
        }

        public virtual void Bind(FloatProperty property)
        {
            this.source = property;
            base.UpdateEnabledState();
            // Bind does not detach an earlier property, so call Unbind before rebinding; a null
            // property throws here after the enabled state is refreshed.
            this.source.AddChangedListener(new EventHandler(this.Source_Changed));
        }

        public virtual void Unbind()
        {
            if (this.source != null)
            {
                this.source.RemoveChangedListener(new EventHandler(this.Source_Changed));
                this.source = null;
                base.UpdateEnabledState();
            }
        }

        private void Source_Changed(object sender, EventArgs e)
        {
            if (!base.InvokeRequired)
            {
                this.OnSourceChanged(e);
            }
            else
            {
                base.BeginInvoke(new EventHandler(this.Source_Changed), new object[] { sender, e });
            }
        }

        protected abstract void OnSourceChanged(EventArgs e);
    }
}

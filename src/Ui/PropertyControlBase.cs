/*
 * Base user control that wraps one content control created by the subclass and keeps a target
 * control enabled only while this control is enabled and has a bound source.
 */
using System;
using System.Windows.Forms;

namespace App.Ui
{
    internal abstract class PropertyControlBase : UserControl
    {
        public PropertyControlBase()
        {
            bool constructed = false;
            try
            {
                base.SuspendLayout();
                this.Margin = new Padding(0);
                // CreateContent runs inside the base constructor, before the subclass constructor
                // body, so it must not rely on fields that body sets.
                Control control = this.CreateContent();
                control.SuspendLayout();
                // The wrapper takes the content's size before the content is docked to fill it.
                this.Size = control.Size;
                control.Dock = DockStyle.Fill;
                base.Controls.Add(control);
                control.ResumeLayout();
                base.ResumeLayout(false);
                base.PerformLayout();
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

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            this.UpdateEnabledState();
        }

        protected void UpdateEnabledState()
        {
            if (!base.DesignMode)
            {
                Control control = this.GetTargetControl();
                if (control != null)
                {
                    // Enabled only when this control is enabled and GetSource returns non-null;
                    // design mode skips the update.
                    control.Enabled = (!this.Enabled || this.GetSource() == null ? false : true);
                }
            }
        }

        protected abstract Control CreateContent();

        protected abstract Control GetTargetControl();

        protected abstract AbstractProperty GetSource();
    }
}

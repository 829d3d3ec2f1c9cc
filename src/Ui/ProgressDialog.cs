/*
 * Shows a modal wait dialog with a progress bar and a single Cancel button for a DialogTask.
 * SetProgress can be called from any thread and marshals itself onto the UI thread. While the task
 * is busy, every attempt to close the dialog is refused; if closing is allowed, the attempt asks
 * the task to cancel and disables the button. The Task field must be set before the dialog is
 * closed, since FormClosing reads it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace App.Ui
{
    internal partial class ProgressDialog : cOloDialog
    {
        public DialogTask Task;

        private ProgressBar progressBar;

        private Panel panel;

        private bool canClose;

        private Container components;

        public ProgressDialog()
        {
            bool constructed = false;
            try
            {
                base.Button2.Visible = false;
                base.Button3.Visible = false;
                base.Button1.Visible = true;
                base.Button1.Text = OloLocalize.Translations._p("Dialog button", "Cancel");
                // Clicking the button, or pressing Escape through CancelButton, closes the dialog
                // with Cancel, which goes through FormClosing.
                base.Button1.DialogResult = DialogResult.Cancel;
                base.CancelButton = base.Button1;
                base.SetResizable(true);
                base.SetMessage(OloLocalize.Translations._("Please wait..."));
                base.SetIcon(DialogIcon.Value2);
                ProgressBar newProgressBar = new ProgressBar();
                this.progressBar = newProgressBar;
                this.progressBar.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
                this.progressBar.Size = new Size(460, 23);
                this.progressBar.Location = new Point(6, 6);
                this.progressBar.Step = 1;
                // A maximum of 1000 gives the bar a step of one tenth of a percent; SetProgress
                // scales to match.
                this.progressBar.Maximum = 1000;
                this.panel = new Panel();
                this.panel.Size = new Size(472, 35);
                this.panel.Controls.Add(this.progressBar);
                base.SetContent(this.panel);
                base.Shown += new EventHandler(this.ProgressDialog_Shown);
                base.FormClosing += new FormClosingEventHandler(this.ProgressDialog_FormClosing);
                // Closing starts disabled, so the button is greyed and the title bar has no close
                // box until CanClose is set to true.
                this.canClose = false;
                this.UpdateCloseState();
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

        private void DisposeComponents()
        {
            IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }

        public bool CanClose
        {
            set
            {
                // Only a real change updates the controls.
                if (value != this.canClose)
                {
                    this.canClose = value;
                    this.UpdateCloseState();
                }
            }
        }

        private void UpdateCloseState()
        {
            base.Button1.Enabled = this.canClose;
            base.ControlBox = this.canClose;
        }

        private void ProgressDialog_Shown(object sender, EventArgs e)
        {
            // The button state is applied again when the dialog first appears.
            base.Button1.Enabled = this.canClose;
        }

        private void ProgressDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Once the task is no longer busy, any close goes through.
            if (!this.Task.IsBusy())
            {
                e.Cancel = false;
            }
            else
            {
                if (this.canClose)
                {
                    // Cancellation is requested only when closing is allowed; the close itself is
                    // still refused and the button disabled, so a second request cannot be made
                    // while the task is still busy.
                    this.Task.CancelWork();
                }
                e.Cancel = true;
                base.Button1.Enabled = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false);
            }
            else
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Shows the progress (in percent) on the bar and, when given, the status as the heading;
        /// callable from any thread.
        /// </summary>
        public void SetProgress(float progress, string status)
        {
            if (base.InvokeRequired)
            {
                // BeginInvoke queues the call on the UI thread and returns without waiting.
                base.BeginInvoke(new ProgressUpdateHandler(this.SetProgress), new object[] { progress, status });
                return;
            }
            // Percent is scaled and clamped to 0..1000, e.g. 42.5 gives 425, 150 gives 1000 and -3
            // gives 0.
            this.progressBar.Value = Math.Max(0, Math.Min(1000, (int)(progress * 10f)));
            if (status != null)
            {
                base.SetMessage(status);
            }
        }

        private delegate void ProgressUpdateHandler(float progress, string status);
    }
}

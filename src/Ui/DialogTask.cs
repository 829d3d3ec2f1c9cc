/*
 * Runs a background task while a modal progress dialog is shown, forwards progress reports to the
 * dialog and returns the completion arguments once the task ends.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace App.Ui
{
    internal class DialogTask : BackgroundTask
    {
        private ProgressDialog dialog;

        private RunWorkerCompletedEventArgs completedArgs;

        public DialogTask()
        {
            this.supportsCancellation = false;
            this.reportsProgress = true;
        }

        public RunWorkerCompletedEventArgs RunWithDialog(string text)
        {
            base.SetMessage(null);
            this.dialog = new ProgressDialog();
            this.dialog.CanClose = this.GetSupportsCancellation();
            this.dialog.SetTitle(text);
            this.dialog.Task = this;
            // The task starts before ShowDialog, which blocks until OnRunWorkerCompleted closes
            // the dialog.
            this.RunAsync(null);
            this.dialog.ShowDialog();
            return this.completedArgs;
        }

        protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            this.dialog.Close();
            this.completedArgs = e;
        }

        protected override void OnProgressChanged(ProgressChangedEventArgs e)
        {
            // Every progress report must carry a ProgressData as user state; other types fail the
            // cast.
            ProgressData userState = (ProgressData)e.UserState;
            this.dialog.SetProgress(userState.Progress, userState.Status);
        }
    }
}

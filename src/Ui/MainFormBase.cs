/*
 * Base window that lets other code stop the form from closing: on FormClosing it raises
 * exitHandlers, and a handler that calls CancelClose keeps the form open. An exception while
 * raising shows an error message and lets the close go ahead.
 */
namespace App.Ui
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    internal class MainFormBase : Form
    {
        private bool cancelClose;
        public ChangeNotifier exitHandlers;

        public MainFormBase()
        {
            // If creating the notifier or attaching the handler throws, the finally block disposes
            // the half-built form before the exception propagates.
            bool constructed = false;
            try
            {
                this.exitHandlers = new ChangeNotifier();
                base.FormClosing += new FormClosingEventHandler(this.MainFormBase_FormClosing);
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

        public void WrapAndThrow(Exception exception)
        {
            throw new WorkerThreadError(exception);
        }

        private void MainFormBase_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = false;
            try
            {
                // Reset before raising, so a cancel from an earlier close attempt does not carry
                // over to this one.
                this.cancelClose = false;
                this.exitHandlers.Raise();
                e.Cancel = this.cancelClose;
            }
            catch (Exception)
            {
                ApplicationBase.ShowIconMessage(SystemIcons.Exclamation, OloLocalize.Translations.@_("Error during exit:"), OloLocalize.Translations.@_("Error during application exit."), OloLocalize.Translations._p("Dialog button", "OK"));
                // After an error the close always proceeds, even if a handler called CancelClose
                // before the exception.
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Takes effect only when called while exitHandlers is being raised during FormClosing,
        /// since the flag is cleared at the start of each close attempt.
        /// </summary>
        public void CancelClose()
        {
            this.cancelClose = true;
        }
    }
}

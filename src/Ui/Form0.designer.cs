namespace App.Ui
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    internal class Form0 : Form
    {
        private bool cancelClose;
        public ChangeNotifier session;

        public Form0()
        {
            bool flag = false;
            try
            {
                this.session = new ChangeNotifier();
                base.FormClosing += new FormClosingEventHandler(this.Form0_FormClosing);
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        public void WrapAndThrow(Exception exception)
        {
            throw new WorkerThreadError(exception);
        }

        private void Form0_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = false;
            try
            {
                this.cancelClose = false;
                this.session.Raise();
                e.Cancel = this.cancelClose;
            }
            catch (Exception)
            {
                ApplicationBase.ShowIconMessage(SystemIcons.Exclamation, OloLocalize.Translations.@_("Error during exit:"), OloLocalize.Translations.@_("Error during application exit."), OloLocalize.Translations._p("Dialog button", "OK"));
                e.Cancel = false;
            }
        }

        public void AllowClose()
        {
            this.cancelClose = true;
        }
    }
}

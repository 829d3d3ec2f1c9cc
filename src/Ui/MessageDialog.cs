namespace App.Ui
{
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>
    /// Static entry points for modal message boxes; each builds a dialog, shows it and returns the
    /// result of ShowDialog, so callers block until it closes.
    /// </summary>
    internal class MessageDialog : cOloDialog
    {
        private cMessageControl messageControl;

        protected MessageDialog(string message, string title, string detail, FocusMode focusMode) : base()
        {
            // The flag stays false if any setup call throws, so the finally block disposes the
            // half-built dialog instead of leaking it.
            bool flag = false;
            try
            {
                cMessageControl control = new cMessageControl();
                this.messageControl = control;
                control.Message_Label.Text = message;
                // Default noise level; the error and question entry points replace it after
                // construction.
                base.SetButtons(NoiseLevel.Value0);
                base.SetResizable(true);
                base.SetContent(this.messageControl);
                // The message control is kept out of the tab order.
                base.GetContent().TabStop = false;
                base.SetIcon(focusMode);
                base.SetMessage(title);
                base.SetTitle(detail);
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

        protected static DialogResult ShowCore(string message, string title, string detail, FocusMode focusMode)
        {
            using (MessageDialog dialog = new MessageDialog(message, title, detail, focusMode))
            {
                return dialog.ShowDialog();
            }
        }

        public static DialogResult ShowInformation(string message, string title)
        {
            return ShowCore(message, title, null, FocusMode.Value2);
        }

        public static DialogResult ShowInformationWithDetail(string message, string title, string detail)
        {
            return ShowCore(message, title, detail, FocusMode.Value2);
        }

        public static DialogResult ShowWarning(string message, string title)
        {
            return ShowCore(message, title, null, FocusMode.Value4);
        }

        public static DialogResult ShowError(string message, string title)
        {
            return ShowErrorWithDetail(message, title, null);
        }

        /// <summary>
        /// Errors use FocusMode.Value3 and NoiseLevel.Value4, set after the constructor has applied
        /// Value0, so this call must follow construction.
        /// </summary>
        public static DialogResult ShowErrorWithDetail(string message, string title, string detail)
        {
            using (MessageDialog dialog = new MessageDialog(message, title, detail, FocusMode.Value3))
            {
                dialog.SetButtons(NoiseLevel.Value4);
                return dialog.ShowDialog();
            }
        }

        public static DialogResult ShowQuestion(string message, string title)
        {
            return ShowQuestionWithDetail(message, title, null);
        }

        /// <summary>
        /// Questions share Value3 focus with errors but use NoiseLevel.Value3.
        /// </summary>
        public static DialogResult ShowQuestionWithDetail(string message, string title, string detail)
        {
            using (MessageDialog dialog = new MessageDialog(message, title, detail, FocusMode.Value3))
            {
                dialog.SetButtons(NoiseLevel.Value3);
                return dialog.ShowDialog();
            }
        }
    }
}

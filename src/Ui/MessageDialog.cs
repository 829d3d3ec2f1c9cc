/*
 * Shows modal message boxes on top of the cOloDialog base. Each static entry point builds a
 * MessageDialog, puts the body text in a cMessageControl, passes heading, caption and icon to the
 * base, shows the dialog modally and disposes it once ShowDialog returns. Information and warning
 * go through ShowCore, which keeps the constructor's default buttons. The question entry points
 * construct the dialog themselves so they can swap the buttons before showing it.
 */
namespace App.Ui
{
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    internal class MessageDialog : cOloDialog
    {
        /// <summary>
        /// Only the body text goes into this control's label; the heading goes to the base through
        /// SetMessage.
        /// </summary>
        private cMessageControl messageControl;

        protected MessageDialog(string message, string heading, string caption, DialogIcon icon) : base()
        {
            // constructed stays false if any setup call throws, so the finally block disposes the
            // half-built dialog instead of leaking it.
            bool constructed = false;
            try
            {
                cMessageControl control = new cMessageControl();
                this.messageControl = control;
                control.Message_Label.Text = message;
                // Default buttons; the question entry points replace them after
                // construction.
                base.SetButtons(DialogButtons.Value0);
                base.SetResizable(true);
                base.SetContent(this.messageControl);
                // Taking the content out of the tab order means Tab moves between the dialog's own
                // controls and skips the message body.
                base.GetContent().TabStop = false;
                base.SetIcon(icon);
                base.SetMessage(heading);
                base.SetTitle(caption);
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

        /// <summary>
        /// Returns whatever ShowDialog reports. The using block disposes the dialog after it
        /// closes, so callers never hold the dialog itself.
        /// </summary>
        protected static DialogResult ShowCore(string message, string heading, string caption, DialogIcon icon)
        {
            using (MessageDialog dialog = new MessageDialog(message, heading, caption, icon))
            {
                return dialog.ShowDialog();
            }
        }

        public static DialogResult ShowInformation(string message, string heading)
        {
            // Both information variants use DialogIcon.Value2; this one passes a null caption.
            return ShowCore(message, heading, null, DialogIcon.Value2);
        }

        public static DialogResult ShowInformationWithCaption(string message, string heading, string caption)
        {
            return ShowCore(message, heading, caption, DialogIcon.Value2);
        }

        public static DialogResult ShowWarning(string message, string heading)
        {
            // Same path as ShowInformation, differing only in DialogIcon.Value4.
            return ShowCore(message, heading, null, DialogIcon.Value4);
        }

        public static DialogResult ShowYesNoQuestion(string message, string heading)
        {
            // Delegates with a null caption, as ShowQuestion does for its WithCaption variant.
            return ShowYesNoQuestionWithCaption(message, heading, null);
        }

        /// <summary>
        /// Yes/no questions use DialogIcon.Value3 and DialogButtons.Value4; the buttons are set
        /// after the constructor has applied Value0, so this call must follow construction.
        /// </summary>
        public static DialogResult ShowYesNoQuestionWithCaption(string message, string heading, string caption)
        {
            using (MessageDialog dialog = new MessageDialog(message, heading, caption, DialogIcon.Value3))
            {
                dialog.SetButtons(DialogButtons.Value4);
                return dialog.ShowDialog();
            }
        }

        public static DialogResult ShowQuestion(string message, string heading)
        {
            return ShowQuestionWithCaption(message, heading, null);
        }

        /// <summary>
        /// Questions share DialogIcon.Value3 with yes/no questions but use DialogButtons.Value3.
        /// </summary>
        public static DialogResult ShowQuestionWithCaption(string message, string heading, string caption)
        {
            using (MessageDialog dialog = new MessageDialog(message, heading, caption, DialogIcon.Value3))
            {
                dialog.SetButtons(DialogButtons.Value3);
                return dialog.ShowDialog();
            }
        }
    }
}

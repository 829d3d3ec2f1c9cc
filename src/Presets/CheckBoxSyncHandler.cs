/*
 * Keeps a check box tied to a boolean value reached through getter and setter callbacks. When the
 * box changes and its state differs from the value, it records a toggle action on the queue
 * holding the old and new values and the callbacks.
 */
namespace App.Presets
{
    using App.Ui;
    using OloLocalize;
    using System;
    using System.Windows.Forms;

    internal class CheckBoxSyncHandler
    {
        private ActionQueue actionQueue;
        private CheckBox checkBox;
        private BoolCallback setter;
        private BoolResultCallback getter;
        private StringFromBoolCallback describer;

        public CheckBoxSyncHandler(ActionQueue queue, CheckBox box, BoolCallback setValue, BoolResultCallback getValue, StringFromBoolCallback describe)
        {
            this.actionQueue = queue;
            this.checkBox = box;
            this.setter = setValue;
            this.getter = getValue;
            this.describer = describe;
            this.checkBox.CheckedChanged += new EventHandler(this.checkBox_CheckedChanged);
        }

        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            // Only a mismatch records an action, so a change that leaves the box equal to the
            // value adds nothing to the queue.
            if (this.checkBox.Checked != this.getter())
            {
                this.actionQueue.Record(new BoolToggleUndoAction(this.getter(), this.checkBox.Checked, this.setter, this.getter, this.describer));
            }
        }
    }
}

namespace App.Ui
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Base for actions in the undo queue. Redo defaults to Execute, and CanExecute defaults to
    /// true. The IsUndoable and IsRedoable flags start false and are only stored here.
    /// </summary>
    internal abstract class UndoableAction
    {
        private bool isUndoable;
        private bool isRedoable;

        public UndoableAction()
        {
            this.isUndoable = false;
            this.isRedoable = false;
        }

        public bool IsUndoable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isUndoable;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.isUndoable = value;
            }
        }

        public bool IsRedoable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isRedoable;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.isRedoable = value;
            }
        }

        /// <summary>
        /// Subclasses may override this to capture state before running or to veto the action.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool CanExecute()
        {
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Redo()
        {
            return this.Execute();
        }

        public abstract string GetDescription();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool Execute();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool Undo();
    }
}

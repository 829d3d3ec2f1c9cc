namespace App.Ui
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Base for actions in the undo queue. Rollback defaults to Undo, and CanExecute defaults to
    /// true. The IsActive and IsLocked flags start false and are only stored here.
    /// </summary>
    internal abstract class UndoableAction
    {
        private bool isActive;
        private bool isLocked;

        public UndoableAction()
        {
            this.isActive = false;
            this.isLocked = false;
        }

        public bool IsActive
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isActive;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.isActive = value;
            }
        }

        public bool IsLocked
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isLocked;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.isLocked = value;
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
        public virtual bool Rollback()
        {
            return this.Undo();
        }

        public abstract string GetDescription();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool Undo();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool Redo();
    }
}

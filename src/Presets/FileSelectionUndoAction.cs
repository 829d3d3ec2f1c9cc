namespace App.Presets
{
    using App.Ui;
    using OloLocalize;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    internal class FileSelectionUndoAction : UndoableAction
    {
        private RecentFoldersManager session;
        private List<string> newSelection;
        private List<string> previousSelection;

        /// <summary>
        /// Copies the list, so later changes to the caller's list don't alter the state that Execute
        /// applies.
        /// </summary>
        public FileSelectionUndoAction(RecentFoldersManager session, List<string> selection)
        {
            this.session = session;
            this.newSelection = new List<string>();
            using (List<string>.Enumerator enumerator = selection.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string item = enumerator.Current;
                    this.newSelection.Add(item);
                }
            }
        }

        public override string GetDescription()
        {
            return Translations.@_("Change file selection");
        }

        /// <summary>
        /// Takes a snapshot of the session's current selection as the undo state; it must run
        /// before Undo has anything to restore.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CanExecute()
        {
            this.previousSelection = new List<string>();
            using (List<string>.Enumerator enumerator = this.session.GetSelectedFiles().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string item = enumerator.Current;
                    this.previousSelection.Add(item);
                }
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Execute()
        {
            this.session.SetSelectedFiles(this.newSelection);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Undo()
        {
            this.session.SetSelectedFiles(this.previousSelection);
            return true;
        }

        /// <summary>
        /// Redoing applies the new selection again, as Execute does.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Redo()
        {
            return this.Execute();
        }
    }
}

namespace App.Presets
{
    using App.Ui;
    using OloLocalize;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    internal class FileSelectionUndoAction : UndoableAction
    {
        private RecentFoldersManager session;
        private List<string> savedSelection;
        private List<string> currentSelection;

        /// <summary>
        /// Copies the list, so later changes to the caller's list don't alter the state that Execute
        /// applies.
        /// </summary>
        public FileSelectionUndoAction(RecentFoldersManager exifSession, List<string> selection)
        {
            this.session = exifSession;
            this.savedSelection = new List<string>();
            using (List<string>.Enumerator enumerator = selection.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string item = enumerator.Current;
                    this.savedSelection.Add(item);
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
            this.currentSelection = new List<string>();
            using (List<string>.Enumerator enumerator = this.session.GetFolders().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string item = enumerator.Current;
                    this.currentSelection.Add(item);
                }
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Execute()
        {
            this.session.ReplaceFolders(this.savedSelection);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Undo()
        {
            this.session.ReplaceFolders(this.currentSelection);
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

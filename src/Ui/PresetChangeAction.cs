namespace App.Ui
{
	/// <summary>
	/// Undoable action that records a preset level carrying a comment; the history and the target
	/// node are snapshotted in CanExecute, before the action runs.
	/// </summary>
	internal class PresetChangeAction : UndoableAction
	{
		private HistoryManager history;

		private string comment;

		private AbstractProperty savedHistory;

		private AbstractProperty node;

		private AbstractProperty nodeSnapshot;

		private string description;

		public PresetChangeAction(HistoryManager historyManager, string commentText, AbstractProperty target)
		{
			history = historyManager;
			comment = commentText;
			node = target;
			nodeSnapshot = null;
		}

		public override string GetDescription()
		{
			return description;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool CanExecute()
		{
			// The snapshots are taken here so that Undo and Redo can restore the state as it
			// was just before the action executed.
			description = OloLocalize.Translations.@_("Preset");
			savedHistory = history.Clone();
			nodeSnapshot = node.Clone();
			return true;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool Execute()
		{
			// Execute appends or replaces a preset level with the stored comment, going through
			// ApplyComment.
			history.ApplyComment(comment);
			return true;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool Undo()
		{
			// Undo restores the whole history from the copy taken in CanExecute.
			history.UpdateFrom(savedHistory);
			return true;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool Redo()
		{
			// The target node is restored first, because the preset level that Execute then records
			// copies this node's current value.
			node.UpdateFrom(nodeSnapshot);
			return Execute();
		}
	}
}

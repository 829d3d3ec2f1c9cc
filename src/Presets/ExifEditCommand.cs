/*
 * Records one edit to a cell of the picker reached through a RecentFoldersManager so the edit can
 * be undone and redone. The constructor keeps the new value and its row and column. CanExecute
 * reads the current cell into previousValue, and it is the only place that field is set, so Undo
 * depends on CanExecute having run first.
 */
namespace App.Presets {
	/// <summary>Changes one EXIF value, undoable.</summary>
	internal class ExifEditCommand : App.Ui.UndoableAction {
		private int columnIndex;

		private int rowIndex;

		private ValueColumn previousValue;

		private ValueColumn newValue;

		private RecentFoldersManager session;

		public ExifEditCommand(RecentFoldersManager session, float value, int rowIndex, int columnIndex)
			: base()
		{
			this.session = session;
			this.rowIndex = rowIndex;
			this.columnIndex = columnIndex;
			newValue = new ValueColumn(value, true);
		}

		public override string GetDescription()
		{
			return OloLocalize.Translations.@_("Edit Exif value in Image Selection List");
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool CanExecute()
		{
			// The old value is taken when the check runs rather than at construction, so it is the
			// cell's content just before Execute writes.
			previousValue = new ValueColumn(session.Picker.GetColumn(rowIndex, columnIndex));
			return true;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool Execute()
		{
			// Execute writes newValue and Undo writes previousValue.
			session.Picker.SetColumn(newValue, rowIndex, columnIndex);
			return true;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool Undo()
		{
			session.Picker.SetColumn(previousValue, rowIndex, columnIndex);
			return true;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool Redo()
		{
			// Redo restores the same state as Execute.
			return Execute();
		}
	}
}

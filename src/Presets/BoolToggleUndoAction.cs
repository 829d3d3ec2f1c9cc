using System.Windows.Forms;
using System.Runtime.InteropServices;
using App.Ui;

namespace App.Presets
{
	/// <summary>
	/// Undoable change of one bool setting. The value itself is read and written only through the
	/// supplied callbacks.
	/// </summary>
	internal class BoolToggleUndoAction : UndoableAction
	{
		private bool previousValue;

		private bool newValue;

		private BoolCallback setValue;

		private BoolResultCallback getValue;

		private StringFromBoolCallback getUndoString;

		public BoolToggleUndoAction([MarshalAs(UnmanagedType.U1)] bool pPreviousValue, [MarshalAs(UnmanagedType.U1)] bool pNewValue, BoolCallback pSetValue, BoolResultCallback pGetValue, StringFromBoolCallback pGetUndoString)
		{
			this.previousValue = pPreviousValue;
			this.newValue = pNewValue;
			this.getValue = pGetValue;
			this.setValue = pSetValue;
			this.getUndoString = pGetUndoString;
		}

		public override string GetDescription()
		{
			return this.getUndoString(this.newValue);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CanExecute()
		{
			return true;
		}

		/// <summary>
		/// Undo applies newValue and Redo applies previousValue, so callers must pass the two
		/// values in the matching order.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Undo()
		{
			this.setValue(this.newValue);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Redo()
		{
			this.setValue(this.previousValue);
			return true;
		}

		/// <summary>
		/// Rollback behaves exactly like Undo.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Rollback()
		{
			return this.Undo();
		}
	}
}

/*
 * Records one boolean setting change as an undoable action: Execute and Redo write the new value
 * through the setter callback, Undo writes the previous value back, and the description comes from
 * the string callback.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;
using App.Ui;

namespace App.Presets
{
	internal class BoolToggleUndoAction : UndoableAction
	{
		private bool previousValue;

		private bool newValue;

		/// <summary>
		/// Called with the value to apply on every Execute, Undo and Redo.
		/// </summary>
		private BoolCallback setValue;

		private BoolResultCallback getValue;

		/// <summary>
		/// Receives newValue, so the description names the value being set.
		/// </summary>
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
			// The action is always allowed to run.
			return true;
		}

		/// <summary>
		/// Execute applies newValue and Undo applies previousValue, so callers must pass the two
		/// values in the matching order.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Execute()
		{
			this.setValue(this.newValue);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Undo()
		{
			this.setValue(this.previousValue);
			return true;
		}

		/// <summary>
		/// Redo behaves exactly like Execute.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Redo()
		{
			return this.Execute();
		}
	}
}

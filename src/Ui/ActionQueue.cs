/*
 * Keeps a bounded undo/redo history of UndoableAction objects, split into two sides by a cursor
 * index, and notifies subscribers through a single changed delegate. Record runs an action, drops
 * any redo entries past the cursor, appends the action and evicts the oldest entry when the count
 * exceeds maxSize. Undo and Redo move the cursor one step and swap that action's flags. They throw
 * InvalidOperationError when the flags disagree with the cursor side or when the action reports
 * failure. The text and history getters read descriptions on either side of the cursor without
 * changing state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security;
using Microsoft.VisualBasic;
using System.Windows.Forms;
using System.Security.Permissions;
using OloLocalize;

namespace App.Ui
{
	/// <summary>
	/// Undo/redo history. Entries before cursor are the undo side (IsUndoable true, IsRedoable false);
	/// entries from cursor on are the redo side (IsUndoable false, IsRedoable true). cursor stays
	/// within 0..actions.Count.
	/// </summary>
	internal class ActionQueue : IDisposable
	{
		/// <summary>
		/// Holds the combined subscribers; OnChanged copies it to a local before invoking it.
		/// </summary>
		private EventHandler changed;
		
		public List<UndoableAction> actions;
		
		public int maxSize;
		
		public int cursor;
		
		public ActionQueue(int maxSize)
		{
			this.actions = new List<UndoableAction>();
			this.maxSize = maxSize;
			this.cursor = 0;
		}
		
		/// <summary>
		/// Synchronized locks on the instance, so concurrent add and remove calls cannot lose a
		/// handler during the read-combine-assign step.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddChangedHandler(EventHandler handler)
		{
			this.changed = (EventHandler)Delegate.Combine(this.changed, handler);
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveChangedHandler(EventHandler handler)
		{
			this.changed = (EventHandler)Delegate.Remove(this.changed, handler);
		}
		
		/// <summary>
		/// Assigns a new list rather than clearing the old one, so a list obtained earlier through
		/// the public actions field keeps its entries.
		/// </summary>
		public void Reset()
		{
			this.cursor = 0;
			this.actions = new List<UndoableAction>();
			this.OnChanged();
		}
		
		/// <summary>
		/// The action is kept only when both CanExecute and Execute return true; otherwise nothing
		/// changes and no event fires.
		/// </summary>
		public void Record(UndoableAction action)
		{
			if (action.CanExecute() && action.Execute())
			{
				action.IsUndoable = true;
				action.IsRedoable = false;
				// Trimming before the append discards redo history: with A,B,C and cursor 1,
				// recording D leaves A,D with cursor 2.
				this.TrimRedo();
				this.actions.Add(action);
				this.cursor++;
				// Eviction caps the list at maxSize: with maxSize 3 and A,B,C at cursor 3,
				// recording D raises the cursor to 4, then A is removed and the cursor returns to
				// 3, just past D.
				if (this.actions.Count > this.maxSize)
				{
					this.actions.RemoveAt(0);
					this.cursor--;
				}
				this.OnChanged();
			}
		}
		
		public void Undo()
		{
			// With the cursor at 0 nothing is undone, yet OnChanged below still fires.
			if (this.cursor > 0)
			{
				// The entry just before the cursor must be on the undo side; a mismatch means the
				// flags and cursor disagree.
				if (!this.actions[this.cursor - 1].IsUndoable)
				{
					throw new InvalidOperationError(Translations.InternalError, "Cannot undo an action that is not undoable.", 185, "XXXOLOnVlEHGVLAuAXMOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOzpCJDorHCnfCzOaAlbApZlkAFnJbsFSJpZRCTIKIdvwwabmAcxOLOXXX");
				}
				// If Undo returns false, the flags and cursor stay as they were, and the exception
				// skips OnChanged.
				if (this.actions[this.cursor - 1].Undo())
				{
					this.actions[this.cursor - 1].IsUndoable = false;
					this.actions[this.cursor - 1].IsRedoable = true;
					this.cursor--;
				}
				else
				{
					throw new InvalidOperationError(Translations.InternalError, "Undo has failed.", 197, "XXXOLOnVlEHGVLAuAXMOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOzpCJDorHCnfCzOaAlbApZlkAFnJbsFSJpZRCTIKIdvwwabmAcxOLOXXX");
				}
			}
			this.OnChanged();
		}
		
		public void Redo()
		{
			// At the end of the list nothing is redone, but subscribers are still notified.
			if (this.cursor < this.actions.Count)
			{
				if (!this.actions[this.cursor].IsRedoable)
				{
					throw new InvalidOperationError(Translations.InternalError, "Cannot redo an action that is not redoable.", 220, "XXXOLOnVlEHGVLAuAXMOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOnddnBloCIGBwVFpgYsDwbywIizuREHCUgFtHtallYjVWGBxGyCOLOXXX");
				}
				// On success the action moves to the undo side and the cursor steps past it; on
				// false the exception leaves state unchanged and skips OnChanged.
				if (this.actions[this.cursor].Redo())
				{
					this.actions[this.cursor].IsUndoable = true;
					this.actions[this.cursor].IsRedoable = false;
					this.cursor++;
				}
				else
				{
					throw new InvalidOperationError(Translations.InternalError, "Redo has failed.", 232, "XXXOLOnVlEHGVLAuAXMOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOnddnBloCIGBwVFpgYsDwbywIizuREHCUgFtHtallYjVWGBxGyCOLOXXX");
				}
			}
			this.OnChanged();
		}
		
		/// <summary>
		/// CanUndo and CanRedo check only the cursor position, not the flags, so Undo or Redo can
		/// still throw after these return true.
		/// </summary>
		public bool CanUndo()
		{
			return this.cursor > 0;
		}
		
		public bool CanRedo()
		{
			return this.cursor < this.actions.Count;
		}
		
		/// <summary>
		/// Both an empty undo side and a flag mismatch throw, so callers should check CanUndo
		/// first; a null description becomes an empty string.
		/// </summary>
		public string GetUndoText()
		{
			if (this.cursor <= 0)
			{
				throw new InvalidOperationError(Translations.InternalError, "Cannot get Undo/Redo string. No undo in list.", 311, "XXXOLOnVlEHGVLAuAXMOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOPmoTOTvIJfgRKdTIlAyyVfLmAcaomucxnyZBoeFhVlRBsfbVjFNcfVIsKUtpqNCwAfLZOwhRsOOLOXXX");
			}
			if (!this.actions[this.cursor - 1].IsUndoable)
			{
				throw new InvalidOperationError(Translations.InternalError, "Cannot get Undo/Redo string. Action cannot Undo.", 317, "XXXOLOnVlEHGVLAuAXMOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOPmoTOTvIJfgRKdTIlAyyVfLmAcaomucxnyZBoeFhVlRBsfbVjFNcfVIsKUtpqNCwAfLZOwhRsOOLOXXX");
			}
			string description = this.actions[this.cursor - 1].GetDescription();
			string result;
			if (description != null)
			{
				result = description;
			}
			else
			{
				result = "";
			}
			return result;
		}
		
		/// <summary>
		/// Mirrors GetUndoText for the entry at the cursor, the one Redo would act on.
		/// </summary>
		public string GetRedoText()
		{
			if (this.cursor >= this.actions.Count)
			{
				throw new InvalidOperationError(Translations.InternalError, "Cannot get Undo/Redo string. No redo in list.", 333, "XXXOLOnVlEHGVLAuAXMOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOcuALRYOaIbtuFUKeNrwlfUgDmCpRJtocoUxdvCnLzInorNmKZfcGeWxnaDEyKwchzvQrgecAymOLOXXX");
			}
			if (!this.actions[this.cursor].IsRedoable)
			{
				throw new InvalidOperationError(Translations.InternalError, "Cannot get Undo/Redo string. Action cannot Redo.", 339, "XXXOLOnVlEHGVLAuAXMOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOcuALRYOaIbtuFUKeNrwlfUgDmCpRJtocoUxdvCnLzInorNmKZfcGeWxnaDEyKwchzvQrgecAymOLOXXX");
			}
			string description = this.actions[this.cursor].GetDescription();
			string result;
			if (description != null)
			{
				result = description;
			}
			else
			{
				result = "";
			}
			return result;
		}
		
		/// <summary>
		/// Lists descriptions oldest first, from index 0 up to cursor minus 1; unlike GetUndoText,
		/// null descriptions are added unchanged.
		/// </summary>
		public List<string> GetUndoHistory()
		{
			checked
			{
				List<string> list = new List<string>();
				int i = 0;
				if (i < this.cursor)
				{
					do
					{
						list.Add(this.actions[i].GetDescription());
						i++;
					}
					while (i < this.cursor);
				}
				return list;
			}
		}
		
		/// <summary>
		/// Lists descriptions from the cursor to the end, so the next redo comes first; the result
		/// is empty when the cursor is at the end.
		/// </summary>
		public List<string> GetRedoHistory()
		{
			checked
			{
				List<string> list = new List<string>();
				int i = this.cursor;
				if (i < this.actions.Count)
				{
					do
					{
						list.Add(this.actions[i].GetDescription());
						i++;
					}
					while (i < this.actions.Count);
				}
				return list;
			}
		}
		
		/// <summary>
		/// Removes every entry from the cursor onward; for example, a count of 5 with cursor 2
		/// removes three entries.
		/// </summary>
		private void TrimRedo()
		{
			checked
			{
				if (this.cursor < this.actions.Count)
				{
					this.actions.RemoveRange(this.cursor, this.actions.Count - this.cursor);
				}
			}
		}
		
		/// <summary>
		/// Copying the field first means a handler removed on another thread cannot leave a null to
		/// invoke between the check and the call.
		/// </summary>
		protected virtual void OnChanged()
		{
			EventHandler eventHandler = this.changed;
			if (eventHandler != null)
			{
				eventHandler(this, new EventArgs());
			}
		}
		
		/// <summary>
		/// Sets actions to null, so any later member call that touches the list fails.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				List<UndoableAction> list = this.actions;
				if (list != null)
				{
					IDisposable disposable = list as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
					this.actions = null;
				}
			}
		}
		
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

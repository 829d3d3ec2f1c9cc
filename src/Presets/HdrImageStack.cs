/*
 * Holds an ordered list of stack image items; CreateItem supplies the blank items that NodeList's
 * UpdateFrom and ReadFrom then fill, and SameAs compares two stacks position by position.
 */
using App.Ui;
using App.Color;
using System.Runtime.InteropServices;

namespace App.Presets
{
	internal class HdrImageStack : NodeList
	{
		public HdrImageStack(string name, HistoryManager historyManager) : base(name, historyManager)
		{
		}

		public override AbstractProperty CreateItem()
		{
			// Placeholder item with fixed defaults; its real values come from the UpdateFrom or
			// ReadFrom call that follows.
			return new StackImageItem("HDRImageStackItem", owner, null, ExifOrientation.Started, 0f, 0f, 0f);
		}

		public StackImageItem GetItem(int index)
		{
			return base.GetChild(index) as StackImageItem;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool SameAs(HdrImageStack other)
		{
			if (other == null)
			{
				return false;
			}
			// Checking counts first lets the loop index both lists with the same bound.
			if (base.GetChildCount() != other.GetChildCount())
			{
				return false;
			}
			for (int i = 0; i < base.GetChildCount(); i++)
			{
				if (!this.GetItem(i).IsSameAs(other.GetItem(i)))
				{
					return false;
				}
			}
			return true;
		}
	}
}

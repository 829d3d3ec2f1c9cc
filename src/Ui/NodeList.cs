namespace App.Ui
{
	/// <summary>
	/// Sealed overrides fix lookup, text form and serialization; subclasses only supply CreateItem.
	/// </summary>
	internal abstract class NodeList : AbstractProperty
	{
		public NodeList(string name, HistoryManager historyManager) : base(name, historyManager)
		{
		}

		public sealed override AbstractProperty FindByFullId(string fullId)
		{
			return base.FindByFullId(fullId);
		}

		public sealed override string ToString()
		{
			return "";
		}

		public sealed override void Visit(TextFileSerializer serializer)
		{
			base.Visit(serializer);
		}

		/// <summary>
		/// The items are matched by position, not by ID (they may share one). Missing items are
		/// made with CreateItem and surplus ones removed from the end.
		/// </summary>
		public sealed override void UpdateFrom(AbstractProperty pFrom)
		{
			SuppressNotifications();
			changePending |= GetChildCount() != pFrom.GetChildCount();
			while (GetChildCount() > pFrom.GetChildCount())
			{
				RemoveChildAt(GetChildCount() - 1);
			}
			for (int i = 0; i < pFrom.GetChildCount(); i++)
			{
				if (i == GetChildCount())
				{
					Append(CreateItem());
				}
				GetChild(i).UpdateFrom(pFrom.GetChild(i));
			}
			ResumeNotifications(true);
		}

		/// <summary>
		/// The items are rebuilt from the file. Each new item is appended before it reads its
		/// block, so CreateItem can base it on the item read before.
		/// </summary>
		public sealed override void ReadFrom(TextFileSerializer serializer, PropertyElement element)
		{
			SuppressNotifications();
			ClearChildren();
			foreach (PropertyElement item in serializer.ReadDataContent(element, false))
			{
				AbstractProperty child = CreateItem();
				Append(child);
				child.ReadFrom(serializer, item);
			}
			changePending = true;
			ResumeNotifications(true);
		}

		public abstract AbstractProperty CreateItem();
	}
}

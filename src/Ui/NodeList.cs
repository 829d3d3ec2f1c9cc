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

		public abstract AbstractProperty CreateItem();
	}
}

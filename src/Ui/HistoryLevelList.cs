/*
 * Holds the HistoryLevel children of a history. CreateItem builds a new Value1 level whose
 * snapshot copies the last level's snapshot, or SourceNode when the list is empty.
 */
namespace App.Ui
{
	internal class HistoryLevelList : NodeList
	{
		public AbstractProperty SourceNode;

		public HistoryLevelList(HistoryManager historyManager)
			: base("HistoryLevelList", historyManager)
		{
		}

		public override AbstractProperty CreateItem()
		{
			int count = GetChildCount();
			if (count == 0)
			{
				return new HistoryLevel(SourceNode, null, HistoryLevelKind.Value1);
			}
			return new HistoryLevel((GetChild(count - 1) as HistoryLevel).Node, null, HistoryLevelKind.Value1);
		}
	}
}

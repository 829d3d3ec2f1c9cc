namespace App.Ui
{
	/// <summary>
	/// The list of recently used files kept by RecentFilesOption, newest first.
	/// </summary>
	internal class RecentFileList : NodeList
	{
		public RecentFileList(HistoryManager history) : base("RecentFileList", history)
		{
		}

		public override AbstractProperty CreateItem()
		{
			return new RecentFileEntry("", owner);
		}

		/// <summary>
		/// Returns the index of the entry for path, or -1 when the list has none.
		/// </summary>
		public int IndexOf(string path)
		{
			for (int i = 0; i < GetChildCount(); i++)
			{
				if ((GetChild(i) as RecentFileEntry).GetFileName() == path)
				{
					return i;
				}
			}
			return -1;
		}
	}
}

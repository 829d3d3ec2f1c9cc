namespace App.Ui
{
	/// <summary>
	/// One recently used file: its full path and the UTC time it was last used.
	/// </summary>
	internal class RecentFileEntry : AbstractProperty
	{
		private StringProperty fileName;

		private DateTimeProperty date;

		public RecentFileEntry(string path, HistoryManager history) : base("RecentFile", history)
		{
			fileName = new StringProperty("FileName", path, history);
			Append(fileName);
			date = new DateTimeProperty("Date", System.DateTime.UtcNow, history);
			Append(date);
		}

		public string GetFileName()
		{
			return fileName.GetStringValue();
		}

		public void SetDate(System.DateTime value)
		{
			date.SetDateTimeValue(value);
		}
	}
}

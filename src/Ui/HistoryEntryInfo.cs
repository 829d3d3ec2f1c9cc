/*
 * Plain record of one history level's display data, filled by HistoryLevel.ToEntryInfo and
 * HistoryManager.GetLevelInfo.
 */
namespace App.Ui
{
	internal class HistoryEntryInfo
	{
		public HistoryLevelKind kind;

		public string title;

		public string currentValue;

		public string previousValue;

		public string user;

		public System.DateTime timestamp;

		public int versionNumber;

		public string comment;

		public string machineInfo;
	}
}

using System;
using System.IO;
using App.Ui;

namespace App.Presets
{
	/// <summary>
	/// Keeps, for this installation, when the program was last started and which browse folder was
	/// the most recent then: RecentFolderTracker.cfg beside BrowseRecentFolder.cfg in the data
	/// directory holds the install id, the start time and that folder. Nothing leaves the machine.
	/// </summary>
	internal class RecentFolderTracker
	{
		private string installId;

		public RecentFolderTracker( string installId)
		{
			this.installId = installId;
		}

		/// <summary>
		/// A failure to read or write is ignored, as for the recent-folder list.
		/// </summary>
		public void RecordStart()
		{
			try {
				string directory = ApplicationBase.GetDataDirectory();
				string recentFolders = Path.Combine( directory, "BrowseRecentFolder.cfg");
				string recentFolder = "";
				if( File.Exists( recentFolders)) {
					using( StreamReader reader = new StreamReader( recentFolders)) {
						recentFolder = reader.ReadLine() ?? "";
					}
				}
				File.WriteAllLines( Path.Combine( directory, "RecentFolderTracker.cfg"), new string[] { installId, DateTime.Now.ToString( "o"), recentFolder });
			}
			catch( Exception) {
			}
		}
	}
}

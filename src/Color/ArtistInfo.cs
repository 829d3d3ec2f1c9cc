using App.Ui;


namespace App.Color
{
	internal class ArtistInfo : AbstractProperty
	{
		
		private StringProperty artistName;

		private StringProperty artistCopyright;

		private BoolProperty addArtistInfo;
		
		/// <summary>
		/// If creating or appending a child throws, the base is disposed with true and the
		/// exception is rethrown.
		/// </summary>
		public ArtistInfo() : base("ArtistInfo", null) { try {
			this.artistName = new StringProperty("ArtistName", "", null);
			this.Append(this.artistName);
			this.artistCopyright = new StringProperty("ArtistCopyright", "", null);
			this.Append(this.artistCopyright);
			this.addArtistInfo = new BoolProperty("AddArtistInfo", false, null);
			this.Append(this.addArtistInfo);
		} catch { base.Dispose(true); throw; }}

		public string GetArtistName()
		{
			return this.artistName.GetStringValue();
		}
		
		public void SetArtistName(string value)
		{
			this.artistName.SetStringValue(value);
		}
		
		public string GetArtistCopyright()
		{
			return this.artistCopyright.GetStringValue();
		}
		
		public void SetArtistCopyright(string value)
		{
			this.artistCopyright.SetStringValue(value);
		}
		
		public bool GetAddArtistInfo()
		{
			return this.addArtistInfo.GetBoolValue();
		}
		
		public void SetAddArtistInfo(bool value)
		{
			this.addArtistInfo.SetBoolValue(value);
		}
	}
}

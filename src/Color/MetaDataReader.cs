using App.Ui;


namespace App.Color
{
	internal class MetaDataReader
	{
			
		private ImageFile metaDataSource;

		public MetaDataReader()
		{
			this.metaDataSource = null;
		}
		
		/// <summary>
		/// Throws if no source has been set. A LowDynamicImageFile is loaded before its metadata is
		/// read, and any other source yields an empty MetaData.
		/// </summary>
		public MetaData ReadMetaData()
		{
			ImageFile source = this.metaDataSource;
			if (source == null) {
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "f_MetaDataSourceFile is null", 19, "XXXOLOgkWALdCfpcnHIeETwlNNDjtOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOVjIpbVBPooCNcJNLAOOOEWHXSFYFRAAUTCtnMzFWFqqyVUenJwmOjoxoepyBwVMPPFZxCcwRBZLcmbxsHLJVBTMzQOLOXXX");
			}
			LowDynamicImageFile imageFile = source as LowDynamicImageFile;
			if (imageFile != null) {
				// Load reports errors through this reference. It is not examined afterwards.
				FileErrorInfo errorInfo = null;
				imageFile.OpenFile(true, ErrorHandlingMode.Value1, ref errorInfo);
				return imageFile.GetMetaData();
			}
			return new MetaData();
		}
		
		public void SetMetaDataSource(ImageFile source)
		{
			this.metaDataSource = source;
		}
	}
}

using OloLocalize;
using App.Color;

namespace App.Ui
{
	/// <summary>
	/// Registers the RAW file extensions and creates a LowDynamicRawFile for any path given to it.
	/// </summary>
	internal class RawFileFormat : FileFormat
	{
		public override ImageFile CreateFile(string path)
		{
			return new LowDynamicRawFile(path, this);
		}

		public override string GetDescription()
		{
			return OloLocalize.Translations._("RAW File");
		}

		public override string[] GetExtensions()
		{
			// A new array is built on each call, so a caller can change it without affecting later
			// calls. Entries are lowercase and include the leading dot.
			return new string[]
			{
				".3fr",
				".ari",
				".arw",
				".bay",
				".bmq",
				".cam",
				".cap",
				".cin",
				".cr2",
				".crw",
				".cs1",
				".dcr",
				".dcs",
				".dng",
				".drf",
				".eip",
				".erf",
				".fff",
				".iiq",
				".k25",
				".kdc",
				".mef",
				".mos",
				".mrw",
				".nef",
				".nrw",
				".orf",
				".pef",
				".pnx",
				".ptx",
				".pxn",
				".r3d",
				".raf",
				".raw",
				".rdc",
				".rw2",
				".rwl",
				".rwz",
				".sfr",
				".sr2",
				".srf",
				".x3f",
				".srw"
			};
		}
	}
}

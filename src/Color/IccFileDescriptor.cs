/*
 * Describes ICC profile files to the file-format list: a translated description and the extensions
 * .icc and .icm. CreateFile always throws a not-implemented error, so these files can't be opened
 * through this descriptor.
 */
using System.Drawing;
using System.IO;
using App.Ui;


namespace App.Color
{
	internal class IccFileDescriptor : FileFormat
	{

		public override ImageFile CreateFile(string path)
		{
			throw new NotImplementedError(OloLocalize.Translations.InternalError, "cICCFileDescriptor::AllocFileInfo() is not implemented", 22, "XXXOLOAttTcxqDfpExECyPfErLZbivDVDtzxSFSebaoffQCrnxRiobZZQCFTRRLSgZrTOXUeJPHzvUPPnOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOZgATboSCswgsDsGlDjhhcOzIffIIecvoBVgSTDegGKPgEOTUAZipRYeYdLEmcILrMGuUUVWoFFUsgtZiryHWSnkzoqxENKwKxcrnUizKfOLOXXX");
		}
		
		public override string GetDescription()
		{
			return OloLocalize.Translations.@_("ICC File");
		}
		
		public override string[] GetExtensions()
		{
			string[] extensions = new string[2];
			extensions[0] = ".icc";
			extensions[1] = ".icm";
			return extensions;
		}
	}
}

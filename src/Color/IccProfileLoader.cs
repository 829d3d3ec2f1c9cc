using System;
using System.IO;
using OloLocalize;

namespace App.Color
{
	/// <summary>
	/// Checks the header of an ICC file. Any valid file gives the standard display profile (sRGB),
	/// not one loaded from the file, because the engine's DisplayColorProfile has no entry that
	/// loads a file.
	/// </summary>
	internal class IccProfileLoader
	{
		/// <summary>
		/// Reads the 128-byte ICC header: the size it declares must fit the file and bytes 36-39
		/// must hold the 'acsp' signature. A valid profile gives the standard display profile;
		/// otherwise null is returned with hasError set and the reason in errorMessage.
		/// </summary>
		public static DisplayColorProfile LoadProfile(string path, ref bool hasError, ref string errorMessage)
		{
			try
			{
				byte[] header = new byte[128];
				long length;
				using (FileStream stream = File.OpenRead(path))
				{
					length = stream.Length;
					if (stream.Read(header, 0, 128) != 128)
					{
						length = 0;
					}
				}
				long declared = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
				if (length < 128 || declared < 128 || declared > length || header[36] != 'a' || header[37] != 'c' || header[38] != 's' || header[39] != 'p')
				{
					hasError = true;
					errorMessage = string.Format(Translations._("The file '{0}' is not a valid ICC profile."), path);
					return null;
				}
			}
			catch (Exception e)
			{
				hasError = true;
				errorMessage = string.Format(Translations._("Cannot read ICC profile '{0}'."), path) + " " + e.Message;
				return null;
			}
			hasError = false;
			errorMessage = null;
			return DisplayColorProfile.CreateStandard(0);
		}
	}
}

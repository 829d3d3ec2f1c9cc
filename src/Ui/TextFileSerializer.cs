using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using OloLocalize;

namespace App.Ui
{
	/// <summary>
	/// Serializer.
	/// </summary>
	/// 
	internal partial class TextFileSerializer
	{
		private const string FileHeader = "oLoNfIlE0001";
		private const string SourceFileTag = "XXXOLOzwZlXVOCKIvtAtmYQOLOXXX";
		private const string BuildTime = "Wed Jul 24 15:14:38 2019";
		private const string SaveTag = "XXXOLOuamMOWtulRVBQlVmloxFRNCAXKbnRBLbQbWakwhOvxeDUMTNSDfbGBLinAhQPPtzLRrWgaLHcacNuOmSkBpWhvlrjRImnGtyUxNowHkAyrQTReFktOzdmoolxpHceXHAzmPgxBZTMLmLCgKaaFnhdyqmhcEitckBRGDTOYtfXMHKZnGuYOLTgfTDljJOLOXXX";
		private const string ReadTag = "XXXOLOuJlKRwNKytXcZIkYpkOoqXKYefVdmjbEdnNOIBFiMeFDZkldQrkHFaFRhAREQfnVwitgpKMoTJmOkAcTZuenhozQszlSGofWzludxzVDShaOOFpQucqAnqeyAfJiaOaQKiuZluqaPhmWHwSuMXfxIrTayPnAXPKhNkOLOXXX";
		private const string ReadHeaderTag = "XXXOLOTAaFcIicVsMqMEOIDJCkoPfXsmpjHReWjGkMagAQmZvXpEREfMcLIghaSLaAuAEaiUMQmEbrUdDFwKmPkIWtAkmaPdgypuhtjzTuvIATVOoCbJHeQJmtpJOqBMkvOLOXXX";
		private const string WriteBitmapTag = "XXXOLOxaYdHQkysLhvhUwKMUIaJxfNtSuymbbmoQtrDOjZxerveTtJoperRvnQwbInGkaZQyAiMxyuPgtxIBcQNMUFzCMgACyImiJILCzkSvZESbbArOLOXXX";
		private const string ReadSixFloatsTag = "XXXOLOtAmwKnToyRQOOVvsTWAGXlwOPPWokZUefLPLMjGqTaNzCSyebHYTQbmoBLOTNdLaOiIkuQwXLYixshDvbmezmyMtJHsIOMhRbhxsNCPVavOjVisMFXLokMjzmzwlaNTcynOLOXXX";
		private const string ReadFourFloatsTag = "XXXOLOeBSmcvxnGsLfDKNVAppDsscYNpPaNsfVPrNLJiSebdnNrpJsmOOavZMFzvERmzgCiMQlWWitLLaFcjwHoVnlpBwVFbquIEpUwXRhjSFpkdqVDVkwqkOLOXXX";
		private const string ReadBitmapTag = "XXXOLOrpSnQDTbtjklOGZHcUsoaylYrRatUAPAARbdPsfkFUjTYUBONoolTXhAZsTrmmrozJvTRYKzMFtilxyMOwNduTjAXwtfpjGDjzDvxybokPYoOLOXXX";

		public int NestingDepth;
		private StreamWriter SaveHandle;
		private StreamReader LoadHandle;
		private ApplicationBase mApplication;
		private string mPath;
		private bool mSupportsFutureFileVersions;
		private bool mSupportsOldFileVersions;
		private bool mWritable;
		private bool mReadable;

		/// <summary>
		/// Constructor.
		/// </summary>
		public TextFileSerializer()
		{
			LoadHandle = null;
			SaveHandle = null;
			NestingDepth = 0;
			mSupportsFutureFileVersions = false;
			mSupportsOldFileVersions = true;
			mWritable = true;
			mReadable = true;
		}
		
		/// <summary>
		/// Opens the file for saving.
		/// </summary>
		public void Save(string pFileID, int pFileVersion, ApplicationBase pApplication, AbstractProperty pProperty, string pPath, Bitmap pThumbnailBitmap)
		{
			// Setup internals:
			mApplication = pApplication;
			mPath = pPath;

			// Check function's parametters.
			if (pFileID.Length == 0)
			{
				string lTemplate;
				lTemplate = Translations._("Unable to save the '{0}' file."); 
				throw new ArgumentError(String.Format(lTemplate, mPath), String.Format("Error while serializing '{0}' file. The pFileID parameter cannot be empty.", mPath), 98, SourceFileTag, BuildTime, SaveTag);
			}

			// Setup Version Number:
			if (pFileVersion <= 0)
			{
				string lTemplate;
				lTemplate = Translations._("Unable to save the '{0}' file.");
				throw new ArgumentError(String.Format(lTemplate, mPath), String.Format("Error while serializing '{0}' file. The pFileVersion must be greater than zero (pFileVersion = {1}).", mPath, pFileVersion), 104, SourceFileTag, BuildTime, SaveTag);
			}

			// Shrink the picture...
			Bitmap lThumbnailBitmap = null;
			if (pThumbnailBitmap != null)
			{
				// A thumbnail no larger than 200 x 200 is used as given. A larger one is resampled
				// to fit that bound. Either way it is disposed after the header is written, so a
				// small bitmap passed by the caller ends up disposed too.
				if (pThumbnailBitmap.Width <= 200 && pThumbnailBitmap.Height <= 200)
					lThumbnailBitmap = pThumbnailBitmap;
				else
					lThumbnailBitmap = ImageResampler.ShrinkBitmap(pThumbnailBitmap, 200, System.Drawing.Drawing2D.InterpolationMode.Default);
			}

			// Start to write the file...
			SaveHandle = File.CreateText(mPath);            

			try
			{
				// OpenElement + ClassHeader...
				string lFileHeader;
				lFileHeader = FileHeader;
				// The depth is raised before the signature is written, so the signature is written
				// at depth 1, which gives no indent.
				NestingDepth = NestingDepth + 1;
				WriteBlockStart(lFileHeader);

				// Write the header:
				FileSection lHeaderClass = new FileSection("Header");
				lHeaderClass.FileId.SetStringValue(pFileID);
				lHeaderClass.FileVersion.SetIntValue(pFileVersion);
				lHeaderClass.AppId.SetStringValue(pApplication.GetAppId());
				lHeaderClass.AppName.SetStringValue(pApplication.GetAppName());
				lHeaderClass.ScreenSizeX.SetIntValue(ApplicationBase.GetScreenSizeX());
				lHeaderClass.ScreenSizeY.SetIntValue(ApplicationBase.GetScreenSizeY());
				lHeaderClass.Thumbnail.SetBitmapValue(lThumbnailBitmap);
				lHeaderClass.Visit(this);

				if (lHeaderClass != null)
					((IDisposable)lHeaderClass).Dispose();
				
				if (lThumbnailBitmap != null)
				{
					lThumbnailBitmap.Dispose();
					lThumbnailBitmap = null;
				}

				// Then save the base:
				pProperty.Visit(this);

				// CloseElement...
				WriteBlockEnd(lFileHeader);
				NestingDepth = NestingDepth - 1;
			}
			finally
			{
				// The writer is disposed even when writing fails. A failed save can therefore
				// leave a partial file at the path, since File.CreateText has already truncated or
				// created it.
				if (SaveHandle != null)
					SaveHandle.Dispose();
				SaveHandle = null;
			}
		}

		/// <summary>
		/// Loads the file into the property.
		/// </summary>
		public void Read(string pFileID, int pFileVersion, ApplicationBase pApplication, AbstractProperty pProperty, string pPath, ref int pLoadedFileVersion)
		{			
			// Setup internals:
			mApplication = pApplication;
			mPath = pPath;
			
			// Load strings:
			LoadHandle = File.OpenText(pPath);			
			string lFileHeader, lData;

			// Check loaded file version:
			pLoadedFileVersion = 0;
			try
			{
				// Get file header:
				char[] buffer = new char[12];
				// The file must hold at least the 12 signature characters; a shorter file is
				// reported as corrupted.
				if (LoadHandle.ReadBlock(buffer, 0, 12) != 12)
				{
					string lTemplate;
					lTemplate = Translations._("The '{0}' file is corrupted.");

					throw new CorruptedFileException(String.Format(lTemplate, mPath), String.Format("The '{0}' file header is too short.", mPath), 246, SourceFileTag, BuildTime, ReadTag);
				}
				lFileHeader = new String(buffer);

				// Check file header:
				if (lFileHeader != FileHeader)
				{
					string lTemplate;
					lTemplate = Translations._("The '{0}' file is corrupted.");

					throw new CorruptedFileException(String.Format(lTemplate, mPath), String.Format("Unknown file header found while reading the '{0}' file.", mPath), 254, SourceFileTag, BuildTime, ReadTag);
				}

				// Get file data:
				lData = LoadHandle.ReadToEnd();
			}
			finally
			{
				// The reader is closed once the text is in memory; all parsing below works on the
				// string only.
				if (LoadHandle != null)
					LoadHandle.Dispose();
			}

			// Parse the file:
			PropertyElement lClass = new PropertyElement(lFileHeader + lData);

			List<PropertyElement> ldataPropertyList;
			ldataPropertyList = ReadDataContent(lClass, false);

			// A valid file holds exactly two top-level entries: the header section first, then the
			// document data written by the property passed to Save.
			if (ldataPropertyList.Count != 2)
			{
				string lTemplate;
				lTemplate = Translations._("The '{0}' file is corrupted.");

				throw new CorruptedFileException(String.Format(lTemplate, mPath), String.Format("Found {1} properties instead of two while reading the '{0}' file.", mPath, ldataPropertyList.Count), 275, SourceFileTag, BuildTime, ReadTag);
			}

			string lID;
			lID = ReadId(ldataPropertyList[0]);
			if (lID != "Header")
			{
				string lTemplate;
				lTemplate = Translations._("The '{0}' file is corrupted.");

				throw new CorruptedFileException(String.Format(lTemplate, mPath), String.Format("Found the '{1}' ID while expecting 'Header' in the '{0}' file.", mPath, lID), 283, SourceFileTag, BuildTime, ReadTag);
			}

			// With no property to load into, only the header is checked and read; the second entry
			// is left unread.
			if (pProperty != null)
			{
				lID = ReadId(ldataPropertyList[1]);
				if (lID != pProperty.GetId())
				{
					string lTemplate;
					lTemplate = Translations._("The '{0}' file is corrupted.");

					throw new CorruptedFileException(String.Format(lTemplate, mPath), String.Format("Found the '{1}' ID while expecting '{2}' in the '{0}' file.", mPath, lID, pProperty.GetId()), 292, SourceFileTag, BuildTime, ReadTag);
				}
			}

			// Read first class:
			FileSection lHeaderClass;
			lHeaderClass = new FileSection("Header");
			lHeaderClass.ReadFrom(this, ldataPropertyList[0]);

			StringProperty lFileID;
			lFileID = (StringProperty)lHeaderClass.FindByFullId("FileID");
			if (lFileID.GetStringValue() != pFileID)
			{
				string lTemplate;
				lTemplate = Translations._("The '{0}' file is corrupted.");

				throw new CorruptedFileException(String.Format(lTemplate, mPath), String.Format("Found the '{1}' FileID while expecting '{2}' in the '{0}' file.", mPath, lFileID.GetStringValue(), pFileID), 343, SourceFileTag, BuildTime, ReadTag);
			}

			IntProperty lFileVersion;
			lFileVersion = (IntProperty)lHeaderClass.FindByFullId("FileV");
			// A file version of -1 is treated as unknown and refused.
			if (lFileVersion.GetIntValue() == -1)
			{
				string lTemplate;
				lTemplate = Translations._("The '{0}' file is corrupted.");

				throw new CorruptedFileException(String.Format(lTemplate, mPath), String.Format("The '{0}' file has an unknown file version (FileV = {1}).", mPath, lFileVersion.GetIntValue()), 350, SourceFileTag, BuildTime, ReadTag);
			}

			// A file written by a newer version is refused unless future versions are allowed; the
			// constructor sets that flag to false.
			if (lFileVersion.GetIntValue() > pFileVersion && !mSupportsFutureFileVersions)
			{
				string lTemplate;
				lTemplate = Translations._("The '{0}' file is not compatible with this version of the product.");

				throw new CorruptedFileException(String.Format(lTemplate, mPath), String.Format("The application cannot read file with a version greater than '{2}' (FileV = {1}).", mPath, lFileVersion.GetIntValue(), pFileVersion), 357, SourceFileTag, BuildTime, ReadTag);
			}

			// Older files are accepted by default, because the constructor sets this flag to true.
			// The loaded version is handed back so the caller can adapt to older data.
			if (lFileVersion.GetIntValue() < pFileVersion && !mSupportsOldFileVersions)
			{
				string lTemplate;
				lTemplate = Translations._("The '{0}' file is not compatible with this version of the product.");

				throw new CorruptedFileException(String.Format(lTemplate, mPath), String.Format("The application cannot read file with a version lower than '{2}' (FileV = {1}).", mPath, lFileVersion.GetIntValue(), pFileVersion), 363, SourceFileTag, BuildTime, ReadTag);
			}

			pLoadedFileVersion = lFileVersion.GetIntValue();
						
			if (lHeaderClass != null)
				((IDisposable)lHeaderClass).Dispose();
			
			// Read the data:            
			if (pProperty != null)
				pProperty.ReadFrom(this, ldataPropertyList[1]);
		}

		/// <summary>
		/// Reads the file header.
		/// </summary>
		public FileSection ReadHeader(ApplicationBase pApplication, string pPath)
		{
			// Setup internals:
			mApplication = pApplication;
			mPath = pPath;

			// Load strings:
			LoadHandle = File.OpenText(pPath);			
			string lFileHeader, lData;

			try
			{
				// Get file header:
				char[] buffer = new char[12];
				if (LoadHandle.ReadBlock(buffer, 0, 12) != 12)
				{
					string lTemplate;
					lTemplate = Translations._("The '{0}' file is corrupted.");

					throw new CorruptedFileException(String.Format(lTemplate, mPath), String.Format("The '{0}' file header is too short.", mPath), 418, SourceFileTag, BuildTime, ReadHeaderTag);
				}
				lFileHeader = new String(buffer);

				// Check file header:
				if (lFileHeader != FileHeader)
				{
					string lTemplate;
					lTemplate = Translations._("The '{0}' file is corrupted.");

					throw new CorruptedFileException(String.Format(lTemplate, mPath), String.Format("Unknown file header found while reading the '{0}' file.", mPath), 426, SourceFileTag, BuildTime, ReadHeaderTag);
				}

				// Get file data:
				lData = LoadHandle.ReadToEnd();
			}
			finally
			{
				if (LoadHandle != null)
					LoadHandle.Dispose();
			}

			// Parse the file:
			PropertyElement lClass = new PropertyElement(lFileHeader + lData);

			List<PropertyElement> ldataPropertyList;
			ldataPropertyList = ReadDataContent(lClass, false);

			if (ldataPropertyList.Count != 2)
			{
				string lTemplate;
				lTemplate = Translations._("The '{0}' file is corrupted.");

				throw new CorruptedFileException(String.Format(lTemplate, mPath), String.Format("Found {1} properties instead of two while reading the '{0}' file.", mPath, ldataPropertyList.Count), 447, SourceFileTag, BuildTime, ReadHeaderTag);
			}

			string lID;
			lID = ReadId(ldataPropertyList[0]);
			if (lID != "Header")
			{
				string lTemplate;
				lTemplate = Translations._("The '{0}' file is corrupted.");

				throw new CorruptedFileException(String.Format(lTemplate, mPath), String.Format("Found the '{1}' ID while expecting 'Header' in the '{0}' file.", mPath, lID), 455, SourceFileTag, BuildTime, ReadHeaderTag);
			}

			// Read first class:
			FileSection lHeaderClass;
			lHeaderClass = new FileSection("Header");
			lHeaderClass.ReadFrom(this, ldataPropertyList[0]);
			
			return lHeaderClass;
		}

		/// <summary>
		/// Gets the path.
		/// </summary>
		public string GetFileName()
		{
			return mPath;
		}
		
		/// <summary>
		/// Gets the application.
		/// </summary>
		public ApplicationBase GetApplication()
		{
			return mApplication;
		}

		/// <summary>
		/// Opens an element.
		/// </summary>
		public void WriteBlockStart(string pElementName)
		{
			string lIndent;
			lIndent = IndentString();

			SaveHandle.WriteLine(lIndent + pElementName);
			SaveHandle.WriteLine(lIndent + "{");
		}

		/// <summary>
		/// Closes an element.
		/// </summary>
		public void WriteBlockEnd(string pElementName)
		{
			string lIndent;
			lIndent = IndentString();
			SaveHandle.WriteLine(lIndent + "}");
		}

		/// <summary>
		/// Saves a float value.
		/// </summary>
		public void WriteFloat(string pPropertyName, float pFloat)
		{
			string lIndent;
			lIndent = IndentString();
			CultureInfo lCulture = new CultureInfo("");

			// Create a new element:
			float lFloat;

			WriteBlockStart(pPropertyName);                
			NestingDepth = NestingDepth + 1;

			lFloat = pFloat;
			// The invariant culture keeps the decimal separator a dot whatever the user's locale,
			// so ReadFloat can parse the value on any machine. ReadFloat uses the same culture.
			SaveHandle.WriteLine(IndentString() + lFloat.ToString(lCulture));

			NestingDepth = NestingDepth - 1;
			lIndent = IndentString();
			SaveHandle.WriteLine(lIndent + "}");
		}


		/// <summary>
		/// Saves a int value.
		/// </summary>
		public void WriteInt(string pPropertyName, int pInt32)
		{
			string lIndent;
			lIndent = IndentString();
			CultureInfo lCulture = new CultureInfo("");

			// Create a new element:
			int lInt;

			WriteBlockStart(pPropertyName);
			NestingDepth = NestingDepth + 1;

			lInt = pInt32;
			SaveHandle.WriteLine(IndentString() + lInt.ToString(lCulture));

			NestingDepth = NestingDepth - 1;
			lIndent = IndentString();
			SaveHandle.WriteLine(lIndent + "}");
		}

		/// <summary>
		/// Saves a boolean value.
		/// </summary>
		public void WriteBool(string pPropertyName, bool pBool)
		{
			string lIndent;
			lIndent = IndentString();
			CultureInfo lCulture = new CultureInfo("");

			// Create a new element:
			bool lBool;

			WriteBlockStart(pPropertyName);
			NestingDepth = NestingDepth + 1;

			lBool = pBool;
			SaveHandle.WriteLine(IndentString() + lBool.ToString(lCulture));

			NestingDepth = NestingDepth - 1;
			lIndent = IndentString();
			SaveHandle.WriteLine(lIndent + "}");
		}

		/// <summary>
		/// Saves a string value.
		/// </summary>
		public void WriteString(string pPropertyName, string pString)
		{
			string lIndent;                      
			string lString;

			// Braces are escaped with a backslash so a string value cannot open or close a block
			// when the file is parsed; ReadString strips the escapes again. Quotes and backslashes
			// are written unchanged.
			lString = pString.Replace("{", "\\{").Replace("}", "\\}");

			WriteBlockStart(pPropertyName);
			NestingDepth = NestingDepth + 1;
			
			SaveHandle.WriteLine(
					IndentString() + " \"" +
						lString + "\"");

			NestingDepth = NestingDepth - 1;
			lIndent = IndentString();
			SaveHandle.WriteLine(lIndent + "}");
			return;
		}

		/// <summary>
		/// Saves a DateTime value.
		/// </summary>
		public void WriteDate(string pPropertyName, DateTime pDateTime)
		{
			string lIndent;
			lIndent = IndentString();
			CultureInfo lCulture = new CultureInfo("");

			// Create a new element:
			WriteBlockStart(pPropertyName);
			NestingDepth = NestingDepth + 1;

			SaveHandle.WriteLine(
					IndentString() + " \"" +
					pDateTime.ToString(lCulture) +
					"\"");
			NestingDepth = NestingDepth - 1;
			lIndent = IndentString();
			SaveHandle.WriteLine(lIndent + "}");
		}

		/// <summary>
		/// Saves a Bitmap value.
		/// </summary>
		public void WriteBitmap(string pPropertyName, Bitmap pBitmap)
		{
			string lValue;

			// Save the bitmap as a base64 string:
			if (pBitmap != null)
			{
				// The codec we will use:
				ImageCodecInfo lCodec;
				System.Drawing.Imaging.ImageCodecInfo[] ImageEncoders;
				ImageEncoders = ImageCodecInfo.GetImageEncoders();

				int i;
				lCodec = null;

				// The first encoder whose MIME type is image/jpeg is used. Without a JPEG encoder
				// the bitmap cannot be stored, so the save fails.
				for (i = 0; i < ImageEncoders.Length; ++i)
				{
					if (ImageEncoders[i].MimeType == "image/jpeg")
					{
						lCodec = ImageEncoders[i];
						break;
					}
				}

				// Exception time :
				if (lCodec == null)
				{
					throw new InvalidOperationError(Translations.InternalError, "The 'image/jpeg' codec is not installed.", 910, SourceFileTag, BuildTime, WriteBitmapTag);
				}

				// Quality parameter:
				System.Drawing.Imaging.EncoderParameters lCodecParameters;
				lCodecParameters = new EncoderParameters(1);
				// Quality 50 trades image fidelity for a smaller base64 string in the text file.
				lCodecParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)50);

				// Save the bitmap in an encoded memory stream:
				MemoryStream lStream;
				lStream = new MemoryStream();
				pBitmap.Save(lStream, lCodec, lCodecParameters);
				// MemoryStream.ToArray still works after Close, so the encoded bytes can be read
				// once the stream is closed.
				lStream.Close();

				// Convert the output memory stream to a string.
				lValue = Convert.ToBase64String(lStream.ToArray(), Base64FormattingOptions.None);
			}
			else
			{
				// A missing bitmap is written as an empty quoted string; ReadBitmap turns it back
				// into null.
				lValue = "";
			}

			// Assign the value:
			string lIndent;
			lIndent = IndentString();

			WriteBlockStart(pPropertyName);
			NestingDepth = NestingDepth + 1;
			
			SaveHandle.WriteLine(
					IndentString() + " \"" +
					lValue + "\"");

			NestingDepth = NestingDepth - 1;
			lIndent = IndentString();
			SaveHandle.WriteLine(lIndent + "}");
		}

		/// <summary>
		/// Gets the class identifier.
		/// </summary>
		public string ReadId(PropertyElement pDataProperty)
		{
			// Just copy the string up to the '{'
			int lCopyLength = pDataProperty.sData.IndexOf('{');
			// The id is the trimmed text before the first '{'. Data with no '{' gives IndexOf -1,
			// and Substring then throws.
			return pDataProperty.sData.Substring(0, lCopyLength).Trim();
		}

		/// <summary>
		/// Splits the body of an element (the text inside its outer braces) into the 'id { ... }'
		/// blocks it holds. Braces escaped with a backslash belong to string values and are
		/// skipped. Only the first-level blocks are listed; every caller passes pRecursive false.
		/// </summary>
		public List<PropertyElement> ReadDataContent(PropertyElement pDataProperty, bool pRecursive)
		{
			string lData = pDataProperty.sData;
			List<PropertyElement> lList = new List<PropertyElement>();
			int lOpen = lData.IndexOf('{');
			int lDepth = 0;
			int lStart = lOpen + 1;
			for (int i = lStart; lOpen >= 0 && i < lData.Length; ++i)
			{
				char c = lData[i];
				if ((c != '{' && c != '}') || lData[i - 1] == '\\')
					continue;
				if (c == '{')
				{
					lDepth = lDepth + 1;
					continue;
				}
				// A closing brace at depth zero ends the element itself.
				if (lDepth == 0)
					return lList;
				lDepth = lDepth - 1;
				if (lDepth == 0)
				{
					PropertyElement lElement = new PropertyElement(lData.Substring(lStart, i + 1 - lStart));
					if (ReadId(lElement).Length == 0)
						break;
					lList.Add(lElement);
					lStart = i + 1;
				}
			}
			string lTemplate = Translations._("The '{0}' file is corrupted.");
			throw new CorruptedFileException(String.Format(lTemplate, mPath), String.Format("Unbalanced braces or a block without ID found while reading the '{0}' file.", mPath), 0, null, null, null);
		}

		/// <summary>
		/// Gets the value text of an element: what stands between its outer braces, trimmed.
		/// </summary>
		public string ReadValue(PropertyElement pDataProperty)
		{
			string lData = pDataProperty.sData;
			int lOpen = lData.IndexOf('{');
			int lClose = lData.LastIndexOf('}');
			if (lOpen < 0 || lClose < lOpen)
			{
				string lTemplate = Translations._("The '{0}' file is corrupted.");
				throw new CorruptedFileException(String.Format(lTemplate, mPath), String.Format("A value without braces was found while reading the '{0}' file.", mPath), 0, null, null, null);
			}
			return lData.Substring(lOpen + 1, lClose - lOpen - 1).Trim();
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		public float ReadFloat(PropertyElement pDataProperty)
		{
			string lValueString   = ReadValue(pDataProperty);
			CultureInfo lCulture = new CultureInfo("");
			return float.Parse(lValueString, lCulture);           
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		public void ReadSixFloats(PropertyElement pDataProperty,
				ref float pValue1, ref float pValue2, ref float pValue3, ref float pValue4, ref float pValue5, ref float pValue6)
		{
			// Split(null) splits on any whitespace, so the values must be separated by exactly one
			// whitespace character. Doubled spaces produce empty entries, which change the count.
			string[] lSplittedString = ReadValue(pDataProperty).Split(null);
			if (lSplittedString.Length != 6)
			{
				string lTemplate;
				lTemplate = Translations._("The '{0}' file is corrupted.");

				throw new CorruptedFileException(String.Format(lTemplate, mPath), String.Format("Found {1} values instead of six float while reading the '{0}' file.", mPath, lSplittedString.Length), 739, SourceFileTag, BuildTime, ReadSixFloatsTag);
			}
			CultureInfo lCulture = new CultureInfo("");
			pValue1 = float.Parse(lSplittedString[0], lCulture);
			pValue2 = float.Parse(lSplittedString[1], lCulture);
			pValue3 = float.Parse(lSplittedString[2], lCulture);
			pValue4 = float.Parse(lSplittedString[3], lCulture);
			pValue5 = float.Parse(lSplittedString[4], lCulture);
			pValue6 = float.Parse(lSplittedString[5], lCulture);
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		public void ReadFourFloats(PropertyElement pDataProperty,
				ref float pValue1, ref float pValue2, ref float pValue3, ref float pValue4)
		{
			string[] lSplittedString = ReadValue(pDataProperty).Split(null);
			if (lSplittedString.Length != 4)
			{
				string lTemplate;
				lTemplate = Translations._("The '{0}' file is corrupted.");

				throw new CorruptedFileException(String.Format(lTemplate, mPath), String.Format("Found {1} values instead of four float while reading the '{0}' file.", mPath, lSplittedString.Length), 664, SourceFileTag, BuildTime, ReadFourFloatsTag);
			}
			CultureInfo lCulture = new CultureInfo("");
			pValue1 = float.Parse(lSplittedString[0], lCulture);
			pValue2 = float.Parse(lSplittedString[1], lCulture);
			pValue3 = float.Parse(lSplittedString[2], lCulture);
			pValue4 = float.Parse(lSplittedString[3], lCulture);            
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		public Int32 ReadInt(PropertyElement pDataProperty)
		{
			string lValueString;
			lValueString = ReadValue(pDataProperty);
			CultureInfo lCulture = new CultureInfo("");
			return Int32.Parse(lValueString, lCulture);
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		public bool ReadBool(PropertyElement pDataProperty)
		{
			string lValueString;
			lValueString = ReadValue(pDataProperty);
			// Reads the literal written by WriteBool: the invariant form of true or false.
			return bool.Parse(lValueString);            
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		public string ReadString(PropertyElement pDataProperty)
		{
			// Get the class serialized as a string...
			string lValueString;
			lValueString = ReadValue(pDataProperty);

			// Then remove start and end '"':
			lValueString = lValueString.Substring(1, lValueString.Length - 2);

			// And remove the backslashes preventing '{' and '}' from being interpreted as value delimiters:
			return lValueString.Replace("\\{", "{").Replace("\\}", "}");
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		public DateTime ReadDate(PropertyElement pDataProperty)
		{
			// Get the class serialized as a string...
			string lValueString;
			lValueString = ReadValue(pDataProperty);

			// Then remove start and end '"':
			lValueString = lValueString.Substring(1, lValueString.Length - 2);

			// Parse a DateTime object
			CultureInfo lCulture = new CultureInfo("");
			// Dates are written and parsed with the invariant culture, so a file saved under one
			// locale still reads under another.
			return DateTime.Parse(lValueString, lCulture);
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		public Bitmap ReadBitmap(PropertyElement pDataProperty)
		{
			// Get the class serialized as a string...
			string lValueString = ReadValue(pDataProperty);
			Bitmap lBitmap = null;

			try
			{
				// Then remove start and end '"':
				lValueString = lValueString.Substring(1, lValueString.Length - 2);

				if (lValueString.Length > 0)
				{
					// Then decode the base64 string...
					MemoryStream lStream;
					lStream = new MemoryStream(Convert.FromBase64String(lValueString));
					try
					{
						// GDI+ needs the stream of a Bitmap built from one for the bitmap's whole
						// life, so a copy holding its own pixels is returned and the stream closed.
						using (Bitmap lDecoded = new Bitmap(lStream))
							lBitmap = new Bitmap(lDecoded);
					}
					finally
					{
						lStream.Close();
						if (lStream != null)
							lStream.Dispose();
					}
				}
			}
			catch (Exception Err)
			{
				string lTemplate;
				lTemplate = Translations._("The '{0}' file is corrupted.");
				throw new CorruptedFileException(String.Format(lTemplate, mPath), "Error in cSerializer::ReadBitmap(). See inner exception for details.", Err, 973, SourceFileTag, BuildTime, ReadBitmapTag);
			}
			return lBitmap;
		}


		/// <summary>
		/// Creates a string with the right number of tabs.
		/// </summary>
		private string IndentString()
		{
			// Create a string with the appropriate number
			// of tabs prefixed:
			int i;
			string lIndent;

			lIndent = "";
			// The loop starts at 1, so depth 0 and depth 1 both give no indent; depth 3 gives two
			// tabs. Save raises the depth to 1 before writing the signature, so top-level blocks
			// start at column zero.
			for (i = 1; i < NestingDepth; ++i)
				lIndent = lIndent + "\t";

			return lIndent;
		}

		/// <summary>
		/// Gets whether the serializer can write.
		/// </summary>
		public bool Writable
		{
			get { return mWritable; }
		}

		/// <summary>
		/// Gets whether the serializer can read.
		/// </summary>
		public bool Readable
		{
			get { return mReadable; }
		}
	}
}

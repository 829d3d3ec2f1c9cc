/*
 * Base for document files whose content is read and written one named, versioned block at a time
 * through TextFileSerializer. Load and Save wrap the virtual ReadProperty and WriteFile, turn any
 * exception into a FileErrorInfo and let its HandleError decide what follows. When the category
 * comes back as Value7, the path is switched to NewPath and the same operation is retried. The
 * AndAddToRecent variants register SourcePath with application after a success or a Value7 result.
 * The protected header fields are filled by derived classes such as ProjectFile in their
 * LoadImage.
 */
namespace App.Ui {
	/// <summary>Document file stored through the text serializer.</summary>
	internal abstract class SerializedFile : ImageFile {
		protected ApplicationBase application;

		protected StringProperty fileId;

		protected IntProperty fileVersion;

		protected StringProperty appId;

		protected StringProperty appName;

		protected IntProperty screenSizeX;

		protected IntProperty screenSizeY;

		public SerializedFile(string path, ExtensionFormat format)
			: base(path, format)
		{
			// If assigning the application throws, the base part is disposed so a half-built object
			// does not keep its resources.
			bool constructed = false;
			try {
				application = format.application;
				constructed = true;
			} finally {
				if (!constructed) {
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Derived types can override this to change how a block is read, and Load catches whatever
		/// it throws.
		/// </summary>
		protected virtual void ReadProperty(AbstractProperty property, string blockName, int version, ref int loadedVersion)
		{
			// The serializer reads the block into property and sets loadedVersion.
			new TextFileSerializer().Read(blockName, version, application, property, SourcePath, ref loadedVersion);
		}

		public void Load(AbstractProperty property, string blockName, int version, ref int loadedVersion, ErrorHandlingMode mode, ref FileErrorInfo errorInfo)
		{
			FileErrorInfo handled;
			FileErrorInfo created;
			FileErrorInfo retried;
			System.Exception error = null;
			retried = null;
			try {
				ReadProperty(property, blockName, version, ref loadedVersion);
			} catch (System.Exception ex) {
				error = ex;
			}
			// The info is built even when error is null, so errorInfo is always assigned.
			created = new FileErrorInfo(SourcePath, error, Format);
			errorInfo = created;
			created.HandleError(mode, DradaTor.eIOMessageCategory.OpeningFile);
			handled = errorInfo;
			// Value7 sends the load to NewPath, and that nested Load can retry again. The retry
			// result replaces errorInfo only when it is not the default category. A successful
			// retry therefore leaves the Value7 info in place, and LoadAndAddToRecent counts that
			// as success.
			if (handled.Category == FileErrorCategory.Value7) {
				SetPath(handled.NewPath);
				Load(property, blockName, version, ref loadedVersion, mode, ref retried);
				if (retried.Category != default(FileErrorCategory)) {
					errorInfo = retried;
				}
			}
		}

		public void LoadAndAddToRecent(AbstractProperty property, string blockName, int version, ref int loadedVersion, ErrorHandlingMode mode, ref FileErrorInfo errorInfo)
		{
			Load(property, blockName, version, ref loadedVersion, mode, ref errorInfo);
			FileErrorCategory status = errorInfo.Category;
			if (status == default(FileErrorCategory) || status == FileErrorCategory.Value7) {
				application.AddRecentFile(SourcePath);
			}
		}

		protected virtual void WriteFile(string path, AbstractProperty property, string blockName, int version, System.Drawing.Bitmap bitmap)
		{
			new TextFileSerializer().Save(blockName, version, application, property, path, bitmap);
		}

		public FileErrorInfo Save(AbstractProperty property, string blockName, int version, System.Drawing.Bitmap bitmap, ErrorHandlingMode mode)
		{
			FileErrorInfo result;
			string tempPath = null;
			System.Exception error = null;
			try {
				// If the temporary path cannot be computed, nothing is written and the exception
				// becomes the result.
				tempPath = FileHelper.ComputeSavePath(SourcePath, "", ".tmp");
			} catch (System.Exception ex) {
				error = ex;
			}
			if (error == null) {
				try {
					// The data goes to the temporary file first, so a failing write never touches
					// SourcePath. ReplaceFile then moves it onto SourcePath.
					WriteFile(tempPath, property, blockName, version, bitmap);
					FileHelper.ReplaceFile(tempPath, SourcePath);
				} catch (System.Exception ex) {
					// The temporary file is removed without raising further errors, so the
					// exception reported is the one from the write or replace.
					try {
						if (System.IO.File.Exists(tempPath)) {
							System.IO.File.Delete(tempPath);
						}
					} catch (System.Exception) {
					}
					error = ex;
				}
			}
			result = new FileErrorInfo(SourcePath, error, Format);
			// Error handling runs only on failure here, unlike Load.
			if (result.Category != default(FileErrorCategory)) {
				result.HandleError(mode, DradaTor.eIOMessageCategory.SavingFile);
				if (result.Category == FileErrorCategory.Value7) {
					SetPath(result.NewPath);
					// For example, a save that fails and is relocated to a new path, then succeeds
					// there, comes back as Value7 with NewPath set to that new SourcePath, so
					// callers learn that the file moved.
					result = Save(property, blockName, version, bitmap, mode);
					if (result.Category == default(FileErrorCategory)) {
						result.Category = FileErrorCategory.Value7;
						result.NewPath = SourcePath;
					}
				}
			}
			return result;
		}

		public FileErrorInfo SaveAndAddToRecent(AbstractProperty property, string blockName, int version, System.Drawing.Bitmap bitmap, ErrorHandlingMode mode)
		{
			FileErrorInfo result = Save(property, blockName, version, bitmap, mode);
			FileErrorCategory status = result.Category;
			if (status == default(FileErrorCategory) || status == FileErrorCategory.Value7) {
				application.AddRecentFile(SourcePath);
			}
			return result;
		}

		public static string GetTypeName()
		{
			return "OloFile";
		}

		public override string GetFormatName()
		{
			return "OloFile";
		}

		public virtual string GetSubFamily()
		{
			// Checks run in the order processed, accessible, not corrupted, and only then is
			// fileId read.
			if (!Processed) {
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "Cannot return SubFamily, file is not yet processed.", 554, "XXXOLOoWXdQQttXNXGeswWGjOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOjfJDjKBMhyBgrKZRpoSDwTOLYHqLUcLTCdzmfqKfuhZTxminJiZROSDKEbmyFYCQyJAcTWhESOLOXXX");
			}
			if (Inaccessible) {
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "Cannot return SubFamily, file is not accessible.", 559, "XXXOLOoWXdQQttXNXGeswWGjOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOjfJDjKBMhyBgrKZRpoSDwTOLYHqLUcLTCdzmfqKfuhZTxminJiZROSDKEbmyFYCQyJAcTWhESOLOXXX");
			}
			if (Corrupted) {
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "Cannot return SubFamily, file is corrupted.", 564, "XXXOLOoWXdQQttXNXGeswWGjOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOjfJDjKBMhyBgrKZRpoSDwTOLYHqLUcLTCdzmfqKfuhZTxminJiZROSDKEbmyFYCQyJAcTWhESOLOXXX");
			}
			return fileId.GetStringValue();
		}
	}
}

/*
 * Wraps System.IO path and file calls for the UI layer and adds higher-level helpers: opening a
 * file with user-driven retry, picking a free file name, replacing a file through a backup, and
 * converting between absolute and relative paths. OpenFile and ChooseUniquePath route failures
 * through FileErrorInfo.HandleError and, when the user picks another path there, call themselves
 * again with it. ComputeUniquePath lists the target directory and hands the names to
 * MakeUniqueFileName; ReplaceFile uses it for its backup name.
 */
using System;
using System.IO;
using System.Collections.Generic;
using DradaTor;
using OloLocalize;
namespace App.Ui
{
	internal partial class FileHelper
	{
		public static string GetFileExtension(string path)
		{
			return Path.GetExtension(path);
		}
		public static string GetFileName(string path)
		{
			return Path.GetFileName(path);
		}
		public static string GetFileNameWithoutExtension(string path)
		{
			return Path.GetFileNameWithoutExtension(path);
		}
		public static string GetFullPath(string path)
		{
			return Path.GetFullPath(path);
		}
		/// <summary>
		/// Returns the open stream, or null on failure. error always receives a FileErrorInfo,
		/// Value0 on success. When the user picks a new path the method retries with it; error
		/// keeps the Value7 record with NewPath unless the retry failed, in which case it holds the
		/// retry's error. Retries repeat as long as the user keeps choosing paths.
		/// </summary>
		public static FileStream OpenFile(string path, FileMode mode, FileAccess access, FileShare share, ErrorHandlingMode errorHandling, ref FileErrorInfo error, FileFormat fileFormat)
		{
			FileStream fileStream;
			Exception openError = null;
			FileErrorInfo retryError = null;
			fileStream = null;
			try
			{
				fileStream = File.Open(path, mode, access, share);
			}
			catch (Exception ex)
			{
				openError = ex;
			}
			FileErrorInfo errorInfo;
			errorInfo = new FileErrorInfo(path, openError, fileFormat);
			// error is assigned before HandleError so a caller catching the rethrow under
			// ErrorHandlingMode.Value0 still has the classification.
			error = errorInfo;
			errorInfo.HandleError(errorHandling, eIOMessageCategory.OpeningFile);
			FileErrorInfo current;
			current = error;
			if (current.Category == FileErrorCategory.Value7)
			{
				fileStream = OpenFile(current.NewPath, mode, access, share, errorHandling, ref retryError, fileFormat);
				if (retryError.Category != FileErrorCategory.Value0)
				{
					error = retryError;
				}
			}
			return fileStream;
		}
		public static void MoveFile(string sourcePath, string destinationPath)
		{
			// A read-only source is refused with a localized IOException before File.Move is
			// attempted.
			if ((File.GetAttributes(sourcePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				throw new IOException(string.Format(Translations.@_("The file '{0}' is write-protected."), sourcePath));
			}
			File.Move(sourcePath, destinationPath);
		}
		public static List<string> ListFileNames(string directory)
		{
			int index;
			// GetFiles returns files only, so subdirectory names are not in the list; a missing
			// directory throws.
			FileInfo[] files = new DirectoryInfo(directory).GetFiles();
			List<string> list = new List<string>();
			index = 0;
			if (0 < files.Length)
			{
				do
				{
					list.Add(files[index].Name);
					index++;
				}
				while (index < files.Length);
			}
			return list;
		}
		public static FileErrorInfo ChooseSavePath(string path, string suffix, string extension, ErrorHandlingMode errorHandling, FileFormat fileFormat, ref string savePath)
		{
			return ChooseUniquePath(path, suffix, extension, true, errorHandling, fileFormat, ref savePath);
		}
		public static FileErrorInfo ChooseUniquePath(string path, string suffix, string extension, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool checkExisting, ErrorHandlingMode errorHandling, FileFormat fileFormat, ref string savePath)
		{
			savePath = null;
			Exception saveError = null;
			try
			{
				// Any exception, such as a missing directory while listing, is classified by
				// FileErrorInfo instead of propagating.
				savePath = ComputeUniquePath(path, suffix, extension, checkExisting);
			}
			catch (Exception ex)
			{
				saveError = ex;
			}
			FileErrorInfo errorInfo = new FileErrorInfo(path, saveError, fileFormat);
			if (errorInfo.Category != FileErrorCategory.Value0)
			{
				errorInfo.HandleError(errorHandling, eIOMessageCategory.SavingFile);
				if (errorInfo.Category == FileErrorCategory.Value7)
				{
					string newPath = errorInfo.NewPath;
					errorInfo = ChooseUniquePath(newPath, suffix, extension, checkExisting, errorHandling, fileFormat, ref savePath);
					// A failed or cancelled retry is returned as it is; a successful one is reported
					// as Value7 with the new path.
					if (errorInfo.Category == FileErrorCategory.Value0)
					{
						errorInfo.Category = FileErrorCategory.Value7;
						errorInfo.NewPath = newPath;
					}
				}
			}
			return errorInfo;
		}
		public static string ComputeSavePath(string path, string suffix, string extension)
		{
			return ComputeUniquePath(path, suffix, extension, true);
		}
		public static string ComputeUniquePath(string path, string suffix, string extension, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool checkExisting)
		{
			if (suffix == null)
			{
				suffix = "";
			}
			if (extension == null)
			{
				extension = "";
			}
			Path.GetFileNameWithoutExtension(path);
			// The directory is taken from the full path, so a bare file name lists the current
			// directory.
			string directoryName = Path.GetDirectoryName(Path.GetFullPath(path));
			// Listing errors propagate to the caller; ChooseUniquePath turns them into a
			// FileErrorInfo.
			List<string> fileList = ListFileNames(directoryName);
			return MakeUniqueFileName(fileList, path, suffix, extension, checkExisting);
		}
		/// <summary>
		/// Builds name + suffix + extension beside path, where name is path's file name without
		/// extension. With checkExisting that name is taken when existing does not hold it;
		/// otherwise, or when it is taken, the first free "name (n)extension" with n from 1 is
		/// returned. Names are compared without regard to case.
		/// </summary>
		public static string MakeUniqueFileName(List<string> existing, string path, string suffix, string extension, bool checkExisting)
		{
			// Example: path C:\d\report.txt, suffix "_x", extension ".bak", existing holds
			// "report_x.bak": the first candidate is taken, so n=1 gives C:\d\report_x (1).bak if
			// that name is free. With checkExisting false the loop runs at least once, since
			// candidate starts null.
			string name = Path.GetFileNameWithoutExtension(path) + suffix;
			string candidate = checkExisting ? name + extension : null;
			for (int n = 1; candidate == null || existing.Exists(e => string.Equals(e, candidate, StringComparison.OrdinalIgnoreCase)); n++)
			{
				candidate = string.Format("{0} ({1}){2}", name, n, extension);
			}
			// The directory comes from path as passed, so a bare file name yields a bare result.
			return Path.Combine(Path.GetDirectoryName(path), candidate);
		}
		/// <summary>
		/// Returns path relative to baseDir ("..\" steps allowed) so a saved document can move with
		/// the files beside it. A path on another root, a relative one or an empty one is returned
		/// unchanged.
		/// </summary>
		public static string GetRelativePath(string path, string baseDir)
		{
			if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(baseDir) || !Path.IsPathRooted(path))
			{
				return path;
			}
			char[] separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
			string[] target = Path.GetFullPath(path).Split(separators);
			// Trailing separators are trimmed so C:\a\b\ does not add an empty segment that would
			// cost an extra "..".
			string[] from = Path.GetFullPath(baseDir).TrimEnd(separators).Split(separators);
			int common = 0;
			// The target's last segment, the file name, is never counted as common. Example:
			// baseDir C:\a\b and path C:\a\c\f.txt split into [C:, a, b] and [C:, a, c, f.txt];
			// two segments match, one ".." replaces b, and the result is ..\c\f.txt.
			while (common < from.Length && common < target.Length - 1 && string.Equals(from[common], target[common], StringComparison.OrdinalIgnoreCase))
			{
				common++;
			}
			// No shared first segment means a different drive or root.
			if (common == 0)
			{
				return path;
			}
			List<string> parts = new List<string>();
			for (int i = common; i < from.Length; i++)
			{
				parts.Add("..");
			}
			for (int i = common; i < target.Length; i++)
			{
				parts.Add(target[i]);
			}
			return string.Join(Path.DirectorySeparatorChar.ToString(), parts.ToArray());
		}
		/// <summary>
		/// The inverse of GetRelativePath: a relative path is resolved against baseDir;
		/// a rooted or empty one is returned unchanged.
		/// </summary>
		public static string GetFullPathFromRelative(string relative, string baseDir)
		{
			if (string.IsNullOrEmpty(relative) || Path.IsPathRooted(relative))
			{
				return relative;
			}
			// GetFullPath collapses the ".." steps, so ..\c\f.txt against C:\a\b gives
			// C:\a\c\f.txt.
			return Path.GetFullPath(Path.Combine(baseDir, relative));
		}
		/// <summary>
		/// An existing target is first renamed to a free .bak name beside it (doc.xml becomes
		/// doc.bak, or doc (1).bak if that exists). If moving the source then fails, the backup is
		/// moved back and the exception rethrown; on success the backup is deleted.
		/// </summary>
		public static void ReplaceFile(string sourcePath, string targetPath)
		{
			string backupPath = null;
			bool targetExists;
			if (targetExists = File.Exists(targetPath))
			{
				backupPath = ComputeUniquePath(targetPath, "", ".bak", true);
				// The read-only check comes before renaming, so a protected target is left in
				// place.
				if ((File.GetAttributes(targetPath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					throw new IOException(string.Format(Translations.@_("The file '{0}' is write-protected."), targetPath));
				}
				File.Move(targetPath, backupPath);
			}
			try
			{
				MoveFile(sourcePath, targetPath);
			}
			catch (Exception ex)
			{
				if (targetExists)
				{
					MoveFile(backupPath, targetPath);
				}
				throw ex;
			}
			if (targetExists)
			{
				File.Delete(backupPath);
			}
		}
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool ValidateExtension(string path, string expectedExtension)
		{
			bool result;
			// GetExtension includes the dot, so expectedExtension must too; "a.XML" matches ".xml"
			// since both sides are lower-cased.
			string extension = Path.GetExtension(path);
			result = true;
			if (string.IsNullOrEmpty(extension))
			{
				result = false;
			}
			else if (extension.ToLowerInvariant() != expectedExtension.ToLowerInvariant())
			{
				result = false;
			}
			if (!result)
			{
				MessageDialog.ShowWarning(string.Format("The file '{0}' has an invalid extension. File extension should be: '{1}'.", path, expectedExtension), "Extension error:");
			}
			return result;
		}
	}
}

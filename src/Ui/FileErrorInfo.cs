/*
 * Turns an exception from a file operation into a category, a localized title and details, then
 * reacts according to an error-handling mode: ignore, rethrow, show a message, or offer a file
 * dialog to pick another path. The constructor classifies the exception and Initialize fills the
 * fields. HandleError then picks a reaction, and ShowDialogAskNewPath writes the outcome back into
 * Category and NewPath, which callers such as FileHelper.OpenFile read after HandleError returns.
 * Both dialog methods first marshal themselves onto the main form's thread.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using DradaTor;
using OloLocalize;
namespace App.Ui
{
	internal class FileErrorInfo
	{
		/// <summary>
		/// Kept so HandleError can rethrow it under ErrorHandlingMode.Value0; null when no error
		/// occurred.
		/// </summary>
		public Exception Error;
		public FileErrorCategory Category;
		public string Title;
		public string Details;
		public string FilePath;
		/// <summary>
		/// Set only by ShowDialogAskNewPath: the chosen path when Category becomes Value7, null
		/// when it becomes Value8, otherwise empty.
		/// </summary>
		public string NewPath;
		public FileFormat FileFilter;
		public FileErrorInfo(string filePath, Exception error, FileFormat fileFormat)
		{
			// A null exception means success: Category Value0, which HandleError ignores.
			if (error == null)
			{
				Initialize(FileErrorCategory.Value0, null, filePath, fileFormat);
				return;
			}
			try
			{
				// Rethrowing lets the catch clauses below sort the error by its runtime type.
				// FileNotFoundException, DirectoryNotFoundException and PathTooLongException
				// derive from IOException, so they must stay above that clause or they would fall
				// into its broader category.
				throw error;
			}
			catch (FileNotFoundException ex)
			{
				Initialize(FileErrorCategory.Value1, ex, filePath, fileFormat);
			}
			catch (DirectoryNotFoundException ex)
			{
				Initialize(FileErrorCategory.Value2, ex, filePath, fileFormat);
			}
			catch (UnauthorizedAccessException ex)
			{
				Initialize(FileErrorCategory.Value3, ex, filePath, fileFormat);
			}
			catch (PathTooLongException ex)
			{
				Initialize(FileErrorCategory.Value4, ex, filePath, fileFormat);
			}
			catch (IOException ex)
			{
				Initialize(FileErrorCategory.Value5, ex, filePath, fileFormat);
			}
			catch (ArgumentNullException ex)
			{
				Initialize(FileErrorCategory.Value6, ex, filePath, fileFormat);
			}
			catch (NotSupportedException ex)
			{
				Initialize(FileErrorCategory.Value6, ex, filePath, fileFormat);
			}
			catch (ArgumentException ex)
			{
				Initialize(FileErrorCategory.Value6, ex, filePath, fileFormat);
			}
			catch (CorruptedFileException ex)
			{
				Initialize(FileErrorCategory.Value9, ex, filePath, fileFormat);
			}
			catch (ReadCanceledException ex)
			{
				Initialize(FileErrorCategory.Value8, ex, filePath, fileFormat);
			}
			catch (OutOfMemoryError ex)
			{
				Initialize(FileErrorCategory.Value10, ex, filePath, fileFormat);
			}
			catch (Exception ex)
			{
				Initialize(FileErrorCategory.Value6, ex, filePath, fileFormat);
			}
		}
		public static FileErrorInfo CreateFileNotFound(string filePath, FileFormat fileFormat)
		{
			// The null error makes the constructor record Value0 first; Initialize then replaces
			// every field with a FileNotFoundException record, as if opening had failed.
			FileErrorInfo errorInfo = new FileErrorInfo(filePath, null, fileFormat);
			errorInfo.Initialize(FileErrorCategory.Value1, new FileNotFoundException(), filePath, fileFormat);
			return errorInfo;
		}
		private void Initialize(FileErrorCategory category, Exception error, string filePath, FileFormat fileFormat)
		{
			// Every field is reset first, so calling Initialize again on an existing instance, as
			// CreateFileNotFound does, leaves nothing from the earlier call.
			Category = FileErrorCategory.Value0;
			Title = "";
			Details = "";
			FilePath = filePath;
			NewPath = "";
			Error = error;
			if (error != null)
			{
				// Details becomes the "Additional information" text in both dialogs; application
				// exceptions supply it through GetMessage.
				AppException appException = error as AppException;
				if (appException != null)
				{
					Details = appException.GetMessage();
				}
				else
				{
					Details = error.Message;
				}
			}
			FileFilter = fileFormat;
			Category = category;
			switch (category)
			{
				// Out-of-memory replaces the exception text with a fixed message; most other cases
				// keep Details and only set Title.
				case FileErrorCategory.Value10:
					Title = Translations.@_("Out of memory");
					Details = Translations.@_("Not enough memory to complete operation.");
					break;
				case FileErrorCategory.Value9:
					Title = Translations.@_("Invalid file format");
					break;
				case FileErrorCategory.Value8:
					Title = Translations.@_("User cancel");
					break;
				// Value7 is the state ShowDialogAskNewPath sets after a new path was picked; it
				// carries no message text.
				case FileErrorCategory.Value7:
					Title = "";
					Details = "";
					break;
				case FileErrorCategory.Value4:
					Title = Translations.@_("Path too long");
					break;
				case FileErrorCategory.Value3:
					Title = Translations.@_("Unauthorized access");
					break;
				case FileErrorCategory.Value2:
					Title = Translations.@_("Directory not found");
					break;
				case FileErrorCategory.Value1:
					Title = Translations.@_("File not found");
					break;
				case FileErrorCategory.Value0:
				{
					break;
				}
				case FileErrorCategory.Value6:
					Title = Translations.@_("Internal error");
					break;
				case FileErrorCategory.Value5:
					Title = Translations.@_("File error");
					break;
				default:
					throw new ArgumentError(Translations.InternalError, "The argument pCategory is invalid in cIOError::Initialize().", 195, "XXXOLOlpfKXuRldgTCLUlGOLOXXX", "Tue Oct 22 18:56:24 2019", "XXXOLOaSZwOmYUqmmhGmDcDfJjJrQIaJCqMQXNCKyUkkbhxiddlKvDPDkClrZmsAlrAgBxzsjJIlSyjRPlFKpNmUyFQawmoVgAYsdynjENYCkudsSnXIArniEjddhLtynsxiplzqBdaURyUgmZywubmNJEaMIdlUqjZDOLOXXX");
			}
		}
		/// <summary>
		/// Does nothing for Value0. Under mode Value3, a missing file or directory when opening, or
		/// categories Value1 to Value5 when saving, lead to the path dialog, which may change
		/// Category to Value7 or Value8; other errors get a plain message. Value8, a user cancel,
		/// is never shown as a message. Mode Value1 ignores the error and Value0 rethrows the
		/// stored exception.
		/// </summary>
		public void HandleError(ErrorHandlingMode errorHandling, eIOMessageCategory messageCategory)
		{
			FileErrorCategory category = Category;
			if (category == FileErrorCategory.Value0)
			{
				return;
			}
			switch (errorHandling)
			{
				case ErrorHandlingMode.Value1:
					break;
				case ErrorHandlingMode.Value3:
					if (messageCategory == eIOMessageCategory.OpeningFile)
					{
						if (category == FileErrorCategory.Value1 || category == FileErrorCategory.Value2)
						{
							ShowDialogAskNewPath(eIOMessageCategory.OpeningFile);
						}
						else if (category != FileErrorCategory.Value8)
						{
							ShowDialog(eIOMessageCategory.OpeningFile);
						}
					}
					else if (messageCategory == eIOMessageCategory.SavingFile)
					{
						if (category == FileErrorCategory.Value1 || category == FileErrorCategory.Value2 || category == FileErrorCategory.Value3 || category == FileErrorCategory.Value5 || category == FileErrorCategory.Value4)
						{
							ShowDialogAskNewPath(eIOMessageCategory.SavingFile);
						}
						else if (category != FileErrorCategory.Value8)
						{
							ShowDialog(eIOMessageCategory.SavingFile);
						}
					}
					else
					{
						throw new ArgumentError(Translations.InternalError, "The argument pMessageCategory is invalid in cIOError::HandleError().", 263, "XXXOLOlpfKXuRldgTCLUlGOLOXXX", "Tue Oct 22 18:56:24 2019", "XXXOLOqluQMRdwZeeisBEuQUwXTRoIFQFLdwFawETLPYAGdgeRxMaRjVeLVInSGpmmvhSqIrOQaDpoChEpPrjEfyUAsiVtTSykHVFLBvhzDFdTLwmafnOLOXXX");
					}
					break;
				case ErrorHandlingMode.Value2:
					if (category != FileErrorCategory.Value8)
					{
						ShowDialog(messageCategory);
					}
					break;
				case ErrorHandlingMode.Value0:
					// Rethrows the stored exception object, so the caller sees the same type that
					// was classified.
					throw Error;
				default:
					throw new ArgumentError(Translations.InternalError, "The argument pErrorHandling is invalid in cIOError::HandleError().", 268, "XXXOLOlpfKXuRldgTCLUlGOLOXXX", "Tue Oct 22 18:56:24 2019", "XXXOLOqluQMRdwZeeisBEuQUwXTRoIFQFLdwFawETLPYAGdgeRxMaRjVeLVInSGpmmvhSqIrOQaDpoChEpPrjEfyUAsiVtTSykHVFLBvhzDFdTLwmafnOLOXXX");
			}
		}
		public void ShowDialog(eIOMessageCategory messageCategory)
		{
			string message,
				fileName = null;
			object[] openArgs,
				saveArgs;
			// Invoke is synchronous: a worker thread waits here until the dialog on the main
			// form's thread has been closed.
			if (ApplicationBase.IsMainFormInvokeRequired())
			{
				Form mainForm = ApplicationBase.GetMainForm();
				object[] invokeArgs = new object[1];
				invokeArgs[0] = messageCategory;
				mainForm.Invoke(new ShowDialogDelegate(ShowDialog), invokeArgs);
				return;
			}
			try
			{
				// Path.GetFileName can throw for a malformed path; the whole FilePath is shown
				// instead then.
				fileName = System.IO.Path.GetFileName(FilePath);
			}
			catch (Exception)
			{
				fileName = FilePath;
			}
			switch (messageCategory)
			{
				case eIOMessageCategory.OpeningFile:
					openArgs = new object[1];
					openArgs[0] = fileName;
					// Example: C:\docs\a.txt gives "Cannot open file 'a.txt'.", a blank line,
					// "Additional information:" and then Details.
					message = Translations.@_("Cannot open file '{0}'.", openArgs) + System.Environment.NewLine;
					message = message + System.Environment.NewLine;
					message = message + Translations.@_("Additional information:") + System.Environment.NewLine;
					message = message + Details;
					break;
				case eIOMessageCategory.SavingFile:
					saveArgs = new object[1];
					saveArgs[0] = fileName;
					message = Translations.@_("Cannot save file '{0}'.", saveArgs) + System.Environment.NewLine;
					message = message + System.Environment.NewLine;
					message = message + Translations.@_("Additional information:") + System.Environment.NewLine;
					message = message + Details;
					break;
				default:
					throw new ArgumentError(Translations.InternalError, "The argument pMessageCategory is invalid in cIOError::ShowDialog().", 315, "XXXOLOlpfKXuRldgTCLUlGOLOXXX", "Tue Oct 22 18:56:24 2019", "XXXOLOQmnRflsRKOAfgkPoHVsVTroExLAKBztfLiMEQVTNvoEMwMwxqjTEoKizzFhwOGhshwCgLcgRmiMYcdOLOXXX");
			}
			ApplicationBase.ShowIconMessage(SystemIcons.Exclamation, Title + ":", message, Translations._p("Dialog button", "OK"));
		}
		/// <summary>
		/// Asks the user to locate the file when opening, or to pick a new name or location when
		/// saving, and returns the chosen path or null. Category becomes Value7 with NewPath set
		/// when a path was chosen, and Value8 with NewPath null when either the question or the
		/// file dialog was cancelled.
		/// </summary>
		public string ShowDialogAskNewPath(eIOMessageCategory messageCategory)
		{
			string fileName = null;
			OpenFileDialog openFileDialog;
			SaveFileDialog saveFileDialog;
			string saveMessage,
				openMessage;
			if (ApplicationBase.IsMainFormInvokeRequired())
			{
				Form mainForm = ApplicationBase.GetMainForm();
				object[] invokeArgs = new object[1];
				invokeArgs[0] = messageCategory;
				// The result comes back from the main form's thread through Invoke, so a caller on
				// another thread still gets the chosen path.
				return (string)mainForm.Invoke(new AskNewPathDelegate(ShowDialogAskNewPath), invokeArgs);
			}
			try
			{
				fileName = System.IO.Path.GetFileName(FilePath);
			}
			catch (Exception)
			{
				fileName = FilePath;
			}
			switch (messageCategory)
			{
				case eIOMessageCategory.OpeningFile:
				{
					openMessage = string.Format(Translations.@_("Cannot open file '{0}'.\n\nAdditional information:\n{1}"), fileName, Details);
					openMessage += string.Concat("\n\n\n", Translations.@_("Would you like to locate it?"));
					// A return of 0 opens the file dialog; any other result counts as
					// cancellation.
					if (ApplicationBase.ShowIconMessageWithExtra(SystemIcons.Exclamation, Translations.@_("Cannot open file:"), openMessage, Translations._p("Dialog button", "Locate..."), Translations._p("Dialog button", "Cancel"), 0, 1) == 0)
					{
						using (openFileDialog = new OpenFileDialog())
						{
							openFileDialog.Title = string.Format(Translations.@_("Locate file '{0}'"), fileName);
							openFileDialog.FileName = fileName;
							openFileDialog.Filter = FileFilter.BuildFilter();
							if (openFileDialog.ShowDialog() == DialogResult.OK)
							{
								NewPath = openFileDialog.FileName;
								Category = FileErrorCategory.Value7;
								// This break leaves the switch, skipping the cancellation
								// assignments after the using block; the dialog is disposed on the
								// way out.
								break;
							}
							NewPath = null;
							Category = FileErrorCategory.Value8;
							break;
						}
					}
					NewPath = null;
					Category = FileErrorCategory.Value8;
					break;
				}
				case eIOMessageCategory.SavingFile:
				{
					saveMessage = string.Format(Translations.@_("Cannot save file '{0}'.\n\nAdditional information:\n{1}"), fileName, Details);
					saveMessage += string.Concat("\n\n\n", Translations.@_("Would you like to save it with a different name or location?"));
					if (ApplicationBase.ShowIconMessageWithExtra(SystemIcons.Exclamation, Translations.@_("Cannot save file:"), saveMessage, Translations._p("Dialog button", "Save as..."), Translations._p("Dialog button", "Cancel"), 0, 1) == 0)
					{
						using (saveFileDialog = new SaveFileDialog())
						{
							saveFileDialog.FileName = fileName;
							// Both file dialogs take their filter from the FileFormat given to the
							// constructor.
							saveFileDialog.Filter = FileFilter.BuildFilter();
							if (saveFileDialog.ShowDialog() == DialogResult.OK)
							{
								NewPath = saveFileDialog.FileName;
								Category = FileErrorCategory.Value7;
								break;
							}
							NewPath = null;
							Category = FileErrorCategory.Value8;
							break;
						}
					}
					NewPath = null;
					Category = FileErrorCategory.Value8;
					break;
				}
				default:
					throw new ArgumentError(Translations.InternalError, "The argument pMessageCategory is invalid in cIOError::ShowDialogAskNewPath().", 419, "XXXOLOlpfKXuRldgTCLUlGOLOXXX", "Tue Oct 22 18:56:24 2019", "XXXOLOUvGPRDdRwWaFzMcYPDhBSAUTqVMjFVXjrEtVqHQfJIneLqDwpvaDQvluHuWkclvKZbzHDKsAdIxhojcQLZqzraotUPIjxYVMJnhTTZdTNOLOXXX");
			}
			return NewPath;
		}
		public delegate string AskNewPathDelegate(eIOMessageCategory messageCategory);
		public delegate void ShowDialogDelegate(eIOMessageCategory messageCategory);
	}
}

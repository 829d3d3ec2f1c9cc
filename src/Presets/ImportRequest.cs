using System.Collections.Generic;

namespace App.Presets
{
	/// <summary>
	/// A request handed over on the command line. Plain paths ask to open the first one in the
	/// browse room (action Value1). A project kind asks to build that project from the files
	/// (action Value3):
	///   -hdr | -relight | -denoise   the project kind (projectKind Value0, Value1, Value2)
	///   -align 0|1                   1 aligns the images (align; HDR and denoise)
	///   -deghost 0|1|2               the de-ghosting mode (deghost; HDR only)
	///   -export                      the files are a host's temporary exports (isExport): the result
	///                                is saved as an image, and closing deletes the files when they
	///                                are __photoengine_temp* files in a _photoengine_import folder
	///   -out FOLDER                  with -export, the project is FOLDER\FromLightroom (outputFolder)
	/// status is Value0 when the request was understood, Value1 for an unknown option, Value2 for
	/// an option without a valid value and Value3 when no file is named.
	/// </summary>
	internal class ImportRequest
	{
		public ImportRequestStatus status;
		public ImportAction action;
		public ProjectKind projectKind;
		public List<string> files = new List<string>();
		public int align;
		public int deghost;
		public bool isExport;
		public string outputFolder;

		public void Parse( string[] args)
		{
			action = ImportAction.Value1;
			for( int i = 0; i < args.Length; i++) {
				string option = args[i].ToLowerInvariant();
				switch( option) {
					case "-hdr":
					case "-relight":
					case "-denoise":
						action = ImportAction.Value3;
						projectKind = (option == "-hdr") ? ProjectKind.Value0 : (option == "-relight") ? ProjectKind.Value1 : ProjectKind.Value2;
						break;
					case "-export":
						isExport = true;
						break;
					case "-align":
					case "-deghost":
					case "-out":
						if( i + 1 >= args.Length) {
							status = ImportRequestStatus.Value2;
							return;
						}
						string value = args[++i];
						if( option == "-out") {
							outputFolder = value;
						}
						else if( !int.TryParse( value, out int number) || number < 0 || number > ((option == "-align") ? 1 : 2)) {
							status = ImportRequestStatus.Value2;
							return;
						}
						else if( option == "-align") {
							align = number;
						}
						else {
							deghost = number;
						}
						break;
					default:
						if( option.StartsWith( "-")) {
							status = ImportRequestStatus.Value1;
							return;
						}
						files.Add( args[i]);
						break;
				}
			}
			if( files.Count == 0) {
				status = ImportRequestStatus.Value3;
			}
		}
	}
}

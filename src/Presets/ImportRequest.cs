using System.Collections.Generic;

namespace App.Presets
{
	/// <summary>
	/// A request handed over on the command line. Plain paths ask to open the first one in the
	/// browse room (enum8_0 Value1). A project kind asks to build that project from the files
	/// (enum8_0 Value3):
	///   -hdr | -relight | -denoise   the project kind (enum9_0 Value0, Value1, Value2)
	///   -align 0|1                   1 aligns the images (int_0; HDR and denoise)
	///   -deghost 0|1|2               the de-ghosting mode (int_1; HDR only)
	///   -export                      the files are a host's temporary exports (bool_0): the result
	///                                is saved as an image, and closing deletes the files when they
	///                                are __photoengine_temp* files in a _photoengine_import folder
	///   -out FOLDER                  with -export, the project is FOLDER\FromLightroom (string_1)
	/// enum7_0 is Value0 when the request was understood, Value1 for an unknown option, Value2 for
	/// an option without a valid value and Value3 when no file is named.
	/// </summary>
	internal class ImportRequest
	{
		public PriorityLevel enum7_0;
		public AlignmentMode enum8_0;
		public DisplayMode enum9_0;
		public List<string> list_0 = new List<string>();
		public int int_0;
		public int int_1;
		public bool bool_0;
		public string string_1;

		public void method_0( string[] args)
		{
			enum8_0 = AlignmentMode.Value1;
			for( int i = 0; i < args.Length; i++) {
				string option = args[i].ToLowerInvariant();
				switch( option) {
					case "-hdr":
					case "-relight":
					case "-denoise":
						enum8_0 = AlignmentMode.Value3;
						enum9_0 = (option == "-hdr") ? DisplayMode.Value0 : (option == "-relight") ? DisplayMode.Value1 : DisplayMode.Value2;
						break;
					case "-export":
						bool_0 = true;
						break;
					case "-align":
					case "-deghost":
					case "-out":
						if( i + 1 >= args.Length) {
							enum7_0 = PriorityLevel.Value2;
							return;
						}
						string value = args[++i];
						if( option == "-out") {
							string_1 = value;
						}
						else if( !int.TryParse( value, out int number) || number < 0 || number > ((option == "-align") ? 1 : 2)) {
							enum7_0 = PriorityLevel.Value2;
							return;
						}
						else if( option == "-align") {
							int_0 = number;
						}
						else {
							int_1 = number;
						}
						break;
					default:
						if( option.StartsWith( "-")) {
							enum7_0 = PriorityLevel.Value1;
							return;
						}
						list_0.Add( args[i]);
						break;
				}
			}
			if( list_0.Count == 0) {
				enum7_0 = PriorityLevel.Value3;
			}
		}
	}
}

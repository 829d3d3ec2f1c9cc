/*
 * Declares callback delegates and enums with explicit numbers for presets, imports and projects. A
 * stored or exchanged integer keeps its meaning only while these numbers stay unchanged.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace App.Presets
{
		/// <summary>
		/// The bool is marshalled as one byte (UnmanagedType.U1). Native callers must therefore
		/// pass a single byte, not a four-byte Win32 BOOL.
		/// </summary>
		internal delegate void BoolCallback([MarshalAs(UnmanagedType.U1)] bool value);

		internal delegate string StringFromBoolCallback([MarshalAs(UnmanagedType.U1)] bool value);

		internal enum Room
		{
			Value2 = 2,
			Value1 = 1,
			Value0 = 0
		}

		internal enum DisplayColorSpaceMode
		{
			Value2 = 2,
			Value1 = 1,
			Value0 = 0
		}

		internal enum ExternalEditorExportFileType
		{
			Value1 = 1,
			Value0 = 0
		}

		internal enum LevelState
		{
			Value4 = 4,
			Value3 = 3,
			Value2 = 2,
			Value1 = 1,
			Value0 = 0
		}

		/// <summary>
		/// Its thirteen members cover 0 through 12 with no gaps.
		/// </summary>
		internal enum ProjectPresetCategory
		{
			Value12 = 12,
			Value11 = 11,
			Value10 = 10,
			Value9 = 9,
			Value8 = 8,
			Value7 = 7,
			Value6 = 6,
			Value5 = 5,
			Value4 = 4,
			Value3 = 3,
			Value2 = 2,
			Value1 = 1,
			Value0 = 0
		}

		internal enum ImportRequestStatus
		{
			Value6 = 6,
			Value5 = 5,
			Value4 = 4,
			Value3 = 3,
			Value2 = 2,
			Value1 = 1,
			Value0 = 0
		}

		internal enum ImportAction
		{
			Value3 = 3,
			Value2 = 2,
			Value1 = 1,
			Value0 = 0
		}

		internal enum ProjectKind
		{
			Value2 = 2,
			Value1 = 1,
			Value0 = 0
		}

		/// <summary>
		/// The result is marshalled as one byte, matching the U1 bool parameters of the callbacks
		/// above.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal delegate bool BoolResultCallback();

}

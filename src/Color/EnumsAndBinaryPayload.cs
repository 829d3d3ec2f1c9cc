using System.Management;
using System.Drawing;
using Microsoft.Win32;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace App.Color
{
		/// <summary>
		/// How an HsbColorPicker draws; Value1 shows the hue ring and the saturation bar.
		/// Values are explicit, so persisted or exchanged integers keep their meaning only while
		/// these numbers stay unchanged.
		/// </summary>
		internal enum HsbPickerMode
		{
			Value1 = 1,
			Value0 = 0
		}

		/// <summary>
		/// The colour space an export is rendered in; the exporters pass their ExportColorSpace.
		/// </summary>
		internal enum RenderColorSpace
		{
			Value2 = 2,
			Value1 = 1,
			Value0 = 0
		}

		internal enum BufferPolicy
		{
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

		internal enum RetryPolicy
		{
			Value3 = 3,
			Value2 = 2,
			Value1 = 1,
			Value0 = 0
		}

		/// <summary>
		/// An entry type whose only own state is the raw byte array it holds.
		/// </summary>
		internal class BinaryPayload : FileEntryBase
		{
			private byte[] data;
		}

}

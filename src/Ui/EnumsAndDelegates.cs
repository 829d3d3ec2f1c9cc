/*
 * Declares enums with explicit numbers for file errors, dialogs, scrolling, painting, image reads,
 * sensors and scaling. It also declares delegates for callbacks, progress reports and
 * colour-change events. Several enums list their members out of numeric order. Only the assigned
 * numbers count, so moving lines changes nothing, but renumbering a member changes what stored
 * values mean.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;
using App.Presets;
using App.Color;
using DrabeVex;
using OloLocalize;

namespace App.Ui
{
		/// <summary>
		/// The eleven members use every number from 0 to 10, though 5 and 6 are listed last.
		/// </summary>
		internal enum FileErrorCategory
		{
			Value10 = 10,
			Value9 = 9,
			Value8 = 8,
			Value7 = 7,
			Value4 = 4,
			Value3 = 3,
			Value2 = 2,
			Value1 = 1,
			Value0 = 0,
			Value6 = 6,
			Value5 = 5
		}

		internal enum ErrorHandlingMode
		{
			Value3 = 3,
			Value2 = 2,
			Value1 = 1,
			Value0 = 0
		}

		/// <summary>
		/// HistoryLevelKind has no member with value 0, so a default-initialised field holds a value
		/// that is not among the named members.
		/// </summary>
		internal enum HistoryLevelKind
		{
			/// <summary>
			/// The number 3 is also unused, so the named values are 1, 2, 4 and 5.
			/// </summary>
			Value4 = 4,
			Value5 = 5,
			Value2 = 2,
			Value1 = 1
		}

		/// <summary>
		/// Eight members cover 0 through 7 with no gaps.
		/// </summary>
		internal enum DialogIcon
		{
			Value6 = 6,
			Value4 = 4,
			Value0 = 0,
			Value7 = 7,
			Value5 = 5,
			Value3 = 3,
			Value2 = 2,
			Value1 = 1
		}

		internal enum DialogButtons
		{
			Value0 = 0,
			Value4 = 4,
			Value3 = 3,
			Value2 = 2,
			Value1 = 1
		}

		/// <summary>
		/// ScrollDirection also lacks a 0 member, so default(ScrollDirection) is unnamed and any
		/// check for a defined value should allow for that.
		/// </summary>
		internal enum ScrollDirection
		{
			Value3 = 3,
			Value2 = 2,
			Value1 = 1
		}

		internal enum PaintState
		{
			Value2 = 2,
			Value1 = 1,
			Value0 = 0,
			Value3 = 3
		}

		internal enum SaturationLevel
		{
			Value2 = 2,
			Value1 = 1,
			Value0 = 0
		}

		internal enum GainLevel
		{
			Value3 = 3,
			Value2 = 2,
			Value1 = 1,
			Value0 = 0
		}

		internal enum RadianceReadResult
		{
			Value5 = 5,
			Value4 = 4,
			Value3 = 3,
			Value2 = 2,
			Value1 = 1,
			Value0 = 0
		}

		internal enum ExrReadResult
		{
			Value5 = 5,
			Value4 = 4,
			Value3 = 3,
			Value2 = 2,
			Value1 = 1,
			Value0 = 0
		}

		internal enum SensorMode
		{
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

		/// <summary>
		/// Fifteen members cover 0 through 14 contiguously.
		/// </summary>
		internal enum ScaleMode
		{
			Value14 = 14,
			Value13 = 13,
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

		internal delegate void VoidCallback();

		internal delegate void CountCallback(int count);

		/// <summary>
		/// Follows the usual sender-plus-data event signature, with ProgressData as the payload.
		/// </summary>
		internal delegate void ProgressEventHandler(object sender, ProgressData e);

		internal delegate void IntCallback(int value);

		/// <summary>
		/// Receives the DelayedWorker that runs it together with a state object supplied by the
		/// caller.
		/// </summary>
		internal delegate void WorkCallback(DelayedWorker worker, object state);

		internal delegate void ProgressCallback(float progress);

		/// <summary>
		/// The cancel flag is marshalled as a single byte, like the bool callbacks in App.Presets.
		/// </summary>
		internal delegate void CanceledCallback([MarshalAs(UnmanagedType.U1)] bool pWasCanceled);

		internal delegate void ColorChangedEventHandler(object sender, ColorChangedEventArgs e);

}

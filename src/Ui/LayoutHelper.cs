using System.Drawing;
using System.Windows.Forms;

namespace App.Ui
{
	/// <summary>
	/// Scales design sizes (laid out for 96 dpi) to the current display, by the factor the
	/// control's form applies when it scales itself.
	/// </summary>
	internal static class LayoutHelper
	{
		public static int CalculateSplitterDistance( Control form, int designDistance)
		{
			return (int)(designDistance * GetScale( form).Height + 0.5f);
		}

		public static Size ScaleSize( Control control, Size designSize)
		{
			SizeF scale = GetScale( control);
			return new Size( (int)(designSize.Width * scale.Width + 0.5f), (int)(designSize.Height * scale.Height + 0.5f));
		}

		private static SizeF GetScale( Control control)
		{
			ContainerControl container = control as ContainerControl;
			if( container == null || container.AutoScaleDimensions.IsEmpty) {
				return new SizeF( 1f, 1f);
			}
			SizeF current = container.CurrentAutoScaleDimensions;
			return new SizeF( current.Width / container.AutoScaleDimensions.Width, current.Height / container.AutoScaleDimensions.Height);
		}
	}
}

using System.Drawing;
using System.Windows.Forms;

namespace App.Ui
{
    // Stores the state of the main form in the prefs
	internal partial class MainFormState : AbstractProperty
	{
		private IntProperty x;
		private IntProperty y;
		private IntProperty width;
		private IntProperty height;
		private BoolProperty isMaximized;

		/// <summary>
		/// Width and height default to -1 so that RestoreWindow reports nothing saved until real
		/// bounds have been stored. Maximized defaults to true.
		/// </summary>
		public MainFormState() : base("MainFormStatePrefs", null)
		{
            bool constructed = false;
			try
			{
				IntProperty xProperty = new IntProperty("X", 0, null);
				this.x = xProperty;
				this.Append(xProperty);
				IntProperty yProperty = new IntProperty("Y", 0, null);
				this.y = yProperty;
				this.Append(yProperty);
				IntProperty widthProperty = new IntProperty("Width", -1, null);
				this.width = widthProperty;
				this.Append(widthProperty);
				IntProperty heightProperty = new IntProperty("Height", -1, null);
				this.height = heightProperty;
				this.Append(heightProperty);
				BoolProperty maximizedProperty = new BoolProperty("IsMaximized", true, null);
				this.isMaximized = maximizedProperty;
				this.Append(maximizedProperty);
				constructed = true;
			}
			finally
			{
				// If creating or registering any property throws, the partly built object is
				// disposed before the exception propagates.
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Returns false and leaves the form untouched unless both saved width and height are
		/// positive. Bounds go through FitToWorkingArea before being applied, and the window state is
		/// set after the bounds.
		/// </summary>
		public bool RestoreWindow(Form form)
		{
            IntProperty widthProperty = this.width;
            if (widthProperty.GetIntValue() > 0)
            {
                IntProperty heightProperty = this.height;
                if (heightProperty.GetIntValue() > 0)
                {
                    Rectangle bounds = new Rectangle(this.x.GetIntValue(), this.y.GetIntValue(), widthProperty.GetIntValue(), heightProperty.GetIntValue());
                    form.DesktopBounds = this.FitToWorkingArea(bounds);
                    form.WindowState = (this.isMaximized.GetBoolValue() ? FormWindowState.Maximized : FormWindowState.Normal);
                    return true;
                }
            }
            return false;
		}

		/// <summary>
		/// Stores the placement of form. A maximized or minimized window keeps its last normal
		/// bounds, so it comes back at that size when restored.
		/// </summary>
		public void SaveWindow(Form form)
		{
            Rectangle bounds = (form.WindowState == FormWindowState.Normal) ? form.DesktopBounds : form.RestoreBounds;
            this.x.SetIntValue(bounds.X);
            this.y.SetIntValue(bounds.Y);
            this.width.SetIntValue(bounds.Width);
            this.height.SetIntValue(bounds.Height);
            this.isMaximized.SetBoolValue(form.WindowState == FormWindowState.Maximized);
		}

		/// <summary>
		/// Keeps saved bounds on a screen: they are shrunk to the working area of the screen they
		/// overlap most (or the nearest one) and moved inside it.
		/// </summary>
		private Rectangle FitToWorkingArea(Rectangle bounds)
		{
            Rectangle area = Screen.GetWorkingArea(bounds);
            bounds.Width = System.Math.Min(bounds.Width, area.Width);
            bounds.Height = System.Math.Min(bounds.Height, area.Height);
            bounds.X = System.Math.Max(area.Left, System.Math.Min(bounds.X, area.Right - bounds.Width));
            bounds.Y = System.Math.Max(area.Top, System.Math.Min(bounds.Y, area.Bottom - bounds.Height));
            return bounds;
		}
	}
}

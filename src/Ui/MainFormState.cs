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
		public MainFormState() : base("MainFormStatePrefs", (HistoryManager)null)
		{
            bool flag = false;
			try
			{
				IntProperty xProperty = new IntProperty("X", 0, (HistoryManager)null);
				this.x = xProperty;
				this.Append(xProperty);
				IntProperty yProperty = new IntProperty("Y", 0, (HistoryManager)null);
				this.y = yProperty;
				this.Append(yProperty);
				IntProperty widthProperty = new IntProperty("Width", -1, (HistoryManager)null);
				this.width = widthProperty;
				this.Append(widthProperty);
				IntProperty heightProperty = new IntProperty("Height", -1, (HistoryManager)null);
				this.height = heightProperty;
				this.Append(heightProperty);
				BoolProperty maximizedProperty = new BoolProperty("IsMaximized", true, (HistoryManager)null);
				this.isMaximized = maximizedProperty;
				this.Append(maximizedProperty);
				flag = true;
			}
			finally
			{
				// If creating or registering any property throws, the partly built object is
				// disposed before the exception propagates.
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Returns false and leaves the form untouched unless both saved width and height are
		/// positive. Bounds go through method_13 before being applied, and the window state is set
		/// after the bounds.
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
                    form.DesktopBounds = this.method_13(bounds);
                    form.WindowState = (this.isMaximized.GetBoolValue() ? FormWindowState.Maximized : FormWindowState.Normal);
                    return true;
                }
            }
            return false;
		}
	}
}

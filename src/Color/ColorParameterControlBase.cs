using System;
using System.Windows.Forms;
using App.Ui;

namespace App.Color
{
	/// <summary>
	/// Base of the controls that edit a ColorParameter, as FloatPropertyControlBase is for a
	/// FloatProperty: the bound parameter's changes reach RefreshSettings on the UI thread.
	/// </summary>
	internal abstract class ColorParameterControlBase : PropertyControlBase
	{
		protected ColorParameter source;

		protected override AbstractProperty GetSource()
		{
			return source;
		}

		public virtual void BindSettings(ColorParameter settings)
		{
			source = settings;
			UpdateEnabledState();
			source.AddChangedListener(new EventHandler(Settings_Changed));
		}

		public virtual void UnbindSettings()
		{
			if (source != null)
			{
				source.RemoveChangedListener(new EventHandler(Settings_Changed));
				source = null;
				UpdateEnabledState();
			}
		}

		private void Settings_Changed(object sender, EventArgs e)
		{
			if (!InvokeRequired)
			{
				RefreshSettings(e);
			}
			else
			{
				BeginInvoke(new EventHandler(Settings_Changed), new object[] { sender, e });
			}
		}

		protected abstract void RefreshSettings(EventArgs e);
	}
}

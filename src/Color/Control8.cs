using System;
using System.Windows.Forms;
using App.Ui;

namespace App.Color
{
	/// <summary>
	/// Base of the controls that edit a ColorParameter, as FloatPropertyControlBase is for a
	/// FloatProperty: the bound parameter's changes reach RefreshSettings on the UI thread.
	/// </summary>
	internal abstract class Control8 : PropertyControlBase
	{
		protected ColorParameter class19_0;

		protected override AbstractProperty GetSource()
		{
			return class19_0;
		}

		public virtual void BindSettings(ColorParameter settings)
		{
			class19_0 = settings;
			UpdateEnabledState();
			class19_0.AddChangedListener(new EventHandler(Settings_Changed));
		}

		public virtual void UnbindSettings()
		{
			if (class19_0 != null)
			{
				class19_0.RemoveChangedListener(new EventHandler(Settings_Changed));
				class19_0 = null;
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

/*
 * Binds a control to a ControlPointSettings group and returns it by casting the base class's bound
 * property, so binding a property of another type makes GetSettings throw.
 */
using System.Drawing;
using System.Windows.Forms;
using App.Ui;

namespace App.Color
{
	internal class ControlPointHost : BoundPropertyBase
	{
		public ControlPointHost(Control control) : base(control)
		{
		}
		
		public void SetSettings(ControlPointSettings settings)
		{
			this.Bind(settings);
		}
		
		public ControlPointSettings GetSettings()
		{
			return (ControlPointSettings)this.boundProperty;
		}
	}
}

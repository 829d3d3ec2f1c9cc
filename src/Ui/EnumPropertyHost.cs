/*
 * Typed front for BoundPropertyBase that binds a control to an EnumProperty and returns the bound
 * item cast back to EnumProperty.
 */
using System.Windows.Forms;
namespace App.Ui
{
	internal class EnumPropertyHost : BoundPropertyBase
	{
		public EnumPropertyHost(Control control) : base(control)
		{
		}

		public void Bind(EnumProperty property)
		{
			base.Bind(property);
		}

		public EnumProperty GetBoundItem()
		{
			return (EnumProperty)this.boundProperty;
		}
	}
}

/*
 * Connects a UI control to one AbstractProperty at a time and republishes the property's change
 * notifications, plus binding and unbinding, as events raised on the owner control's thread. Bind
 * and Unbind must alternate, since each throws when called in the wrong state.
 */
using System;
using System.Windows.Forms;
using OloLocalize;
namespace App.Ui
{
	internal abstract class BoundPropertyBase
	{
		private EventHandler valueChanged;
		private EventHandler boundChanged;
		/// <summary>
		/// Null while unbound; Bind and Unbind use it as the bound-state flag.
		/// </summary>
		protected AbstractProperty boundProperty;
		private Control control;
		public BoundPropertyBase(Control owner)
		{
			boundProperty = null;
			control = owner;
		}
		/// <summary>
		/// Off the owner control's thread this reposts itself through BeginInvoke and returns at
		/// once, so handlers run on the control's thread but after the caller has moved on.
		/// </summary>
		private void RaiseBoundChanged()
		{
			if (control.InvokeRequired)
			{
				control.BeginInvoke(new MethodInvoker(RaiseBoundChanged));
			}
			else
			{
				EventHandler handler;
				EventArgs e = new EventArgs();
				// Reading the delegate into a local before the null check means a concurrent
				// AddBoundChanged cannot change it between the check and the call.
				handler = boundChanged;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}
		private void OnPropertyValueChanged(object sender, EventArgs e)
		{
			RaiseValueChanged();
		}
		private void RaiseValueChanged()
		{
			if (control.InvokeRequired)
			{
				control.BeginInvoke(new MethodInvoker(RaiseValueChanged));
			}
			else
			{
				EventHandler handler;
				EventArgs e = new EventArgs();
				handler = valueChanged;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}
		protected void Bind(AbstractProperty property)
		{
			if (property == null)
			{
				throw new NullArgumentError(Translations.InternalError, "The pProperty argument cannot be null.", 72, "XXXOLObtaLLIHludScrwldlqKXVRgyrRrQGJjOZOcAdGvFrSlKxULtSiyPLkasdrjuVasVmetusDNOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLONDwHeKWwjBdCPFcGcuUcFdsFXWjskpAAkwrhnPNjAuRyiydbQVtyzxiALNYSRtbIJeaDxnLHDOLOXXX");
			}
			if (boundProperty != null)
			{
				throw new InvalidOperationError(Translations.InternalError, "The Property is already bound.", 78, "XXXOLObtaLLIHludScrwldlqKXVRgyrRrQGJjOZOcAdGvFrSlKxULtSiyPLkasdrjuVasVmetusDNOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLONDwHeKWwjBdCPFcGcuUcFdsFXWjskpAAkwrhnPNjAuRyiydbQVtyzxiALNYSRtbIJeaDxnLHDOLOXXX");
			}
			boundProperty = property;
			// Both events are raised after subscribing so listeners can read the new property's
			// value right away.
			boundProperty.AddChangedListener(new EventHandler(OnPropertyValueChanged));
			RaiseBoundChanged();
			RaiseValueChanged();
		}
		public void Unbind()
		{
			if (boundProperty == null)
			{
				throw new InvalidOperationError(Translations.InternalError, "The Property is already unbound.", 101, "XXXOLObtaLLIHludScrwldlqKXVRgyrRrQGJjOZOcAdGvFrSlKxULtSiyPLkasdrjuVasVmetusDNOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOTUxFibndDlmArGOTQfYnXcpwgGROnnFekIjHjRhKlOMFMSCOFiEILOLOXXX");
			}
			// A new delegate for the same instance method compares equal, so this removes the one
			// added in Bind.
			boundProperty.RemoveChangedListener(new EventHandler(OnPropertyValueChanged));
			boundProperty = null;
			RaiseBoundChanged();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddValueChanged(EventHandler handler)
		{
			valueChanged += handler;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void AddBoundChanged(EventHandler handler)
		{
			boundChanged += handler;
		}
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Presets
{
	/// <summary>
	/// Owner-drawn preset list. The selected item is the preset clicked (applied); the context item
	/// is the preset under the mouse (previewed, and the target of the context menu), null when the
	/// mouse is outside the items. Favorites are marked with a star.
	/// </summary>
	internal class PresetListView : ListBox
	{
		private EventHandler selectionChanged;

		private EventHandler contextChanged;

		private object contextItem;

		private bool updating;

		public PresetListView()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
			ItemHeight = 20;
			IntegralHeight = false;
			BorderStyle = BorderStyle.None;
			BackColor = System.Drawing.Color.FromArgb(0x35, 0x35, 0x35);
			ForeColor = System.Drawing.Color.Gainsboro;
		}

		public void AddSelectionChanged(EventHandler handler)
		{
			selectionChanged += handler;
		}

		public void AddContextChanged(EventHandler handler)
		{
			contextChanged += handler;
		}

		public object GetSelectedItem()
		{
			return SelectedItem;
		}

		public object GetContextItem()
		{
			return contextItem;
		}

		/// <summary>Clears the selection, so the same preset can be applied again.</summary>
		public void ResetView()
		{
			SelectedIndex = -1;
		}

		/// <summary>
		/// Shows the given presets (none for null). A selected preset that is still shown stays
		/// selected without a selection event.
		/// </summary>
		public void SetItems(ProjectPreset[] items)
		{
			object selected = SelectedItem;
			updating = true;
			try
			{
				BeginUpdate();
				Items.Clear();
				if (items != null)
				{
					Items.AddRange(items);
				}
				SelectedIndex = (selected != null) ? Items.IndexOf(selected) : -1;
				EndUpdate();
			}
			finally
			{
				updating = false;
			}
			if (SelectedItem != selected)
			{
				selectionChanged?.Invoke(this, EventArgs.Empty);
			}
			SetContextItem(null);
		}

		private void SetContextItem(object item)
		{
			if (contextItem != item)
			{
				contextItem = item;
				contextChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			if (!updating)
			{
				selectionChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			int index = IndexFromPoint(e.Location);
			SetContextItem((index >= 0 && index < Items.Count && GetItemRectangle(index).Contains(e.Location)) ? Items[index] : null);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			SetContextItem(null);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (e.Index < 0 || e.Index >= Items.Count)
			{
				return;
			}
			ProjectPreset preset = (ProjectPreset)Items[e.Index];
			bool selected = (e.State & DrawItemState.Selected) != 0;
			using (Brush back = new SolidBrush(selected ? System.Drawing.Color.FromArgb(0x5a, 0x5a, 0x5a) : BackColor))
			{
				e.Graphics.FillRectangle(back, e.Bounds);
			}
			string text = (preset.GetIsFavorite() ? "\u2605 " : "   ") + preset.GetDisplayName();
			TextRenderer.DrawText(e.Graphics, text, Font, e.Bounds, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
		}
	}
}

/*
 * Hosts a filterable list of project presets with a filter drop-down and a right-click menu for
 * editing, favoriting and deleting presets. A PresetManager supplied through SetPresets is the
 * source; RefreshPresetList copies the presets that pass the current filter into the list view.
 * Selection and right-click positions from the list are turned back into indices within the full
 * manager, not the filtered list, and passed on through the SelectionChanged and ContextChanged
 * handler chains. Menu actions use the index captured when the menu opened, and each one rebuilds
 * the list afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using App.Ui;
using OloLocalize;

namespace App.Presets
{
	internal class cProjectPresetControl : UserControl
	{
		/// <summary>
		/// Filter modes chosen from the drop-down; the first four drop-down entries are mapped to
		/// these by an explicit switch, and every later entry selects Category.
		/// </summary>
		private enum PresetFilter
		{
			Category = 4,
			FactoryPresets = 3,
			Favorite = 1,
			All = 0,
			UserPresets = 2
		}

		private PresetListView presetList;

		/// <summary>
		/// Index into the full PresetManager of the selected preset, or -1 when nothing is selected
		/// or the item is not found there.
		/// </summary>
		private int selectedIndex;

		private int contextIndex;

		private bool canEdit;

		/// <summary>
		/// Context index captured when the menu opened, so the menu commands act on that preset
		/// even if the right-click target changes afterwards.
		/// </summary>
		private int menuIndex;

		/// <summary>
		/// Set while Opening syncs the Favorite check mark, so that programmatic change is not
		/// handled as a user toggle and saved.
		/// </summary>
		private bool updatingMenu;

		private PresetManager presets;

		private ProjectPresetCategory category;

		private PresetFilter filter;

		private FilterComboBox Filter_ComboBox;

		private Panel Scroll_Panel;

		private ContextMenuStrip Preset_ContextMenuStrip;

		private ToolStripMenuItem Edit_ToolStripMenuItem;

		private ToolStripMenuItem Delete_PresetToolStripMenuItem;

		private ToolStripMenuItem Favorite_ToolStripMenuItem;

		private System.ComponentModel.IContainer components;

		private EventHandler selectionChanged;

		private EventHandler contextChanged;

		public cProjectPresetControl()
		{
			try
			{
				InitializeComponent();
				// Must follow InitializeComponent, which sets the designer's untranslated menu
				// texts that this replaces.
				LocalizeMenu();
				presets = null;
				selectedIndex = -1;
				contextIndex = -1;
				canEdit = false;
				menuIndex = -1;
				updatingMenu = false;
				filter = PresetFilter.All;
				category = ProjectPresetCategory.Value0;
				// The list must exist before the drop-down index is set below, because that set
				// fires the filter handler, which calls RefreshPresetList on presetList.
				PresetListView view = new PresetListView();
				presetList = view;
				Scroll_Panel.Controls.Add(view);
				presetList.Dock = DockStyle.Fill;
				presetList.ContextMenuStrip = Preset_ContextMenuStrip;
				presetList.AddSelectionChanged(OnListSelectionChanged);
				presetList.AddContextChanged(OnListContextChanged);
				// Four filter modes followed by thirteen category names; entry i from 4 on maps to
				// category value i - 4.
				string[] filterNames = new[]
				{
					Translations._p("Preset Category", "All"), Translations._p("Preset Category", "Favorite"), Translations._p("Preset Category", "User Presets"), Translations._p("Preset Category", "Factory Presets"), Translations._p("Preset Category", "Default"), Translations._p("Preset Category", "Natural"), Translations._p("Preset Category", "Surrealistic"), Translations._p("Preset Category", "Artistic"), Translations._p("Preset Category", "Black & White"), Translations._p("Preset Category", "Special FX"), Translations._p("Preset Category", "Single RAW"), Translations._p("Preset Category", "Landscape"), Translations._p("Preset Category", "Architecture"), Translations._p("Preset Category", "Interior"), Translations._p("Preset Category", "Portrait"), Translations._p("Preset Category", "Sport"), Translations._p("Preset Category", "Night")
				};
				Filter_ComboBox.Items.Clear();
				Filter_ComboBox.Items.AddRange(filterNames);
				// Raises SelectedIndexChanged; since presets is still null, the list is emptied
				// through SetItems(null).
				Filter_ComboBox.SelectedIndex = 0;
			}
			catch
			{
				// Releases whatever InitializeComponent created before the exception is passed on.
				Dispose(true);
				throw;
			}
		}

		private void DisposeComponents()
		{
			components?.Dispose();
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			Scroll_Panel = new Panel();
			Preset_ContextMenuStrip = new ContextMenuStrip(components);
			Edit_ToolStripMenuItem = new ToolStripMenuItem();
			Favorite_ToolStripMenuItem = new ToolStripMenuItem();
			Delete_PresetToolStripMenuItem = new ToolStripMenuItem();
			Filter_ComboBox = new FilterComboBox();
			Preset_ContextMenuStrip.SuspendLayout();
			SuspendLayout();
			Scroll_Panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			Scroll_Panel.Location = new Point(0, 32);
			Scroll_Panel.Name = "Scroll_Panel";
			Scroll_Panel.Size = new Size(169, 23);
			Scroll_Panel.TabIndex = 1;
			Preset_ContextMenuStrip.Items.AddRange(new ToolStripItem[]
			{
				Edit_ToolStripMenuItem, Favorite_ToolStripMenuItem, Delete_PresetToolStripMenuItem
			});
			Preset_ContextMenuStrip.Name = "Preset_ContextMenuStrip";
			Preset_ContextMenuStrip.ShowCheckMargin = true;
			Preset_ContextMenuStrip.ShowImageMargin = false;
			Preset_ContextMenuStrip.Size = new Size(143, 70);
			Preset_ContextMenuStrip.Opening += Preset_ContextMenuStrip_Opening;
			Edit_ToolStripMenuItem.Name = "Edit_ToolStripMenuItem";
			Edit_ToolStripMenuItem.Size = new Size(142, 22);
			Edit_ToolStripMenuItem.Text = "Edit...";
			Edit_ToolStripMenuItem.Click += Edit_ToolStripMenuItem_Click;
			Favorite_ToolStripMenuItem.Checked = true;
			Favorite_ToolStripMenuItem.CheckOnClick = true;
			Favorite_ToolStripMenuItem.CheckState = CheckState.Checked;
			Favorite_ToolStripMenuItem.DisplayStyle = ToolStripItemDisplayStyle.Text;
			Favorite_ToolStripMenuItem.Name = "Favorite_ToolStripMenuItem";
			Favorite_ToolStripMenuItem.Size = new Size(142, 22);
			Favorite_ToolStripMenuItem.Text = "Favorite";
			Favorite_ToolStripMenuItem.CheckedChanged += Favorite_ToolStripMenuItem_CheckedChanged;
			Delete_PresetToolStripMenuItem.Name = "Delete_PresetToolStripMenuItem";
			Delete_PresetToolStripMenuItem.Size = new Size(142, 22);
			Delete_PresetToolStripMenuItem.Text = "Delete Preset";
			Delete_PresetToolStripMenuItem.Click += Delete_PresetToolStripMenuItem_Click;
			Filter_ComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			Filter_ComboBox.Font = new Font("Segoe UI Semibold", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			Filter_ComboBox.FormattingEnabled = true;
			Filter_ComboBox.Location = new Point(0, 4);
			Filter_ComboBox.Name = "Filter_ComboBox";
			Filter_ComboBox.Size = new Size(169, 24);
			Filter_ComboBox.TabIndex = 0;
			Filter_ComboBox.SelectedIndexChanged += Filter_ComboBox_SelectedIndexChanged;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(Scroll_Panel);
			Controls.Add(Filter_ComboBox);
			Name = "cProjectPresetControl";
			Size = new Size(169, 55);
			Preset_ContextMenuStrip.ResumeLayout(performLayout: false);
			ResumeLayout(performLayout: false);
		}

		private void OnListSelectionChanged(object sender, EventArgs e)
		{
			// Maps the list's item back to its position in the manager by reference comparison, so
			// a null item or one not held by the manager yields -1.
			int index = IndexOfPreset((ProjectPreset)presetList.GetSelectedItem());
			// Listeners are notified only when the manager index actually changes.
			if (selectedIndex != index)
			{
				selectedIndex = index;
				RaiseSelectionChanged();
			}
		}

		private void RaiseSelectionChanged()
		{
			OnSelectionChanged(this, EventArgs.Empty);
		}

		private void OnListContextChanged(object sender, EventArgs e)
		{
			int index = IndexOfPreset((ProjectPreset)presetList.GetContextItem());
			if (contextIndex != index)
			{
				contextIndex = index;
				RaiseContextChanged();
			}
		}

		private void RaiseContextChanged()
		{
			OnContextChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Linear search by reference over the full manager; returns -1 for null input, no manager,
		/// or no match.
		/// </summary>
		private int IndexOfPreset(ProjectPreset preset)
		{
			if (preset != null)
			{
				PresetManager manager = presets;
				if (manager != null)
				{
					int index = 0;
					while (index < manager.Count)
					{
						if (manager.GetPreset(index) == preset)
						{
							return index;
						}
						index++;
					}
				}
			}
			return -1;
		}

		public void ResetPresetView()
		{
			presetList.ResetView();
		}

		private void Filter_ComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The drop-down's index, which shadows the selectedIndex field of the same name.
			int selectedIndex = Filter_ComboBox.SelectedIndex;
			switch (selectedIndex)
			{
				case 0:
					filter = PresetFilter.All;
					break;
				case 1:
					filter = PresetFilter.Favorite;
					break;
				case 2:
					filter = PresetFilter.UserPresets;
					break;
				case 3:
					filter = PresetFilter.FactoryPresets;
					break;
				default:
					// Indices above the last category entry throw below, and a negative index
					// (empty selection) leaves the filter unchanged but still refreshes. Example:
					// index 6 gives categoryIndex 2, so category becomes value 2.
					if (selectedIndex >= 4 && selectedIndex <= 26)
					{
						filter = PresetFilter.Category;
						int categoryIndex = selectedIndex - 4;
						if (categoryIndex > 12)
						{
							throw new InvalidOperationError(Translations.InternalError, "fCategoryFilter has in unknown eProjectPresetCategory value.", 361, "XXXOLObKtorZyrRzsgDTsUuTiFjeTffpaGzPWWAWELkkflFGgZttwnhBNiOWEjhTBfjMbXlYNVDocsGFntmOLOXXX", "Wed Oct 23 10:50:20 2019", "XXXOLOxJWmhwEpDdyoXSmyqROmaRiOiSLenelzQntMPFazGMHdhMaYAaBrxyrCHFJsBsHAhjsRECgPccHjiYUgQZgrFCAluXAGsiiytRSmLwRtooUZAdnfZeCnLdGqfkkrwErErCRlOOLOXXX");
						}
						category = (ProjectPresetCategory)categoryIndex;
					}
					break;
			}
			RefreshPresetList();
		}

		/// <summary>
		/// Rebuilds the displayed items from scratch in manager order; with no manager the list is
		/// cleared.
		/// </summary>
		public void RefreshPresetList()
		{
			if (presets == null)
			{
				presetList.SetItems(null);
				return;
			}
			List<ProjectPreset> list = new List<ProjectPreset>();
			int index = 0;
			while (index < presets.Count)
			{
				ProjectPreset preset = presets.GetPreset(index);
				if (MatchesFilter(preset))
				{
					list.Add(preset);
				}
				index++;
			}
			presetList.SetItems(list.ToArray());
		}

		private bool MatchesFilter(ProjectPreset preset)
		{
			switch (filter)
			{
				case PresetFilter.All:
					return true;
				case PresetFilter.Favorite:
					return preset.GetIsFavorite();
				case PresetFilter.UserPresets:
					return preset.GetIsUserPreset();
				case PresetFilter.FactoryPresets:
					// Factory presets are any preset not marked as a user preset.
					return !preset.GetIsUserPreset();
				case PresetFilter.Category:
					// Falls through to the category comparison after the switch.
					break;
				default:
					throw new InvalidOperationError(Translations.InternalError, "fFilter has un unknown ePresetFilter value", 453, "XXXOLObKtorZyrRzsgDTsUuTiFjeTffpaGzPWWAWELkkflFGgZttwnhBNiOWEjhTBfjMbXlYNVDocsGFntmOLOXXX", "Wed Oct 23 10:50:20 2019", "XXXOLOVQEOaiaLzzhbQjnvGOgNeTufTCscUsJhElwofzGGXtYIIYPNTSDaDsqcDtXIJLWQFJiCzCmwmWBhnbGpDRogftFNwXZfZyOLOXXX");
			}
			return category == preset.GetCategory();
		}

		/// <summary>
		/// Cancels the menu unless editing is allowed, a preset is under the pointer and a manager
		/// is set.
		/// </summary>
		private void Preset_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			if (canEdit)
			{
				int index = contextIndex;
				if (index != -1)
				{
					PresetManager manager = presets;
					if (manager != null)
					{
						ProjectPreset preset = manager.GetPreset(index);
						// Deletion is offered only for user presets that also report they can be
						// deleted.
						Delete_PresetToolStripMenuItem.Enabled = preset.GetCanDelete() && preset.GetIsUserPreset();
						updatingMenu = true;
						Favorite_ToolStripMenuItem.Checked = preset.GetIsFavorite();
						updatingMenu = false;
						// Freezes the target index for the Click and CheckedChanged handlers that
						// follow.
						menuIndex = contextIndex;
						return;
					}
				}
			}
			e.Cancel = true;
		}

		private void Edit_ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			PresetManager manager = presets;
			// Each menu handler rechecks the manager, the edit flag and the bounds, since the
			// manager may have changed since the menu opened.
			if (manager != null && canEdit && menuIndex >= 0)
			{
				int index = menuIndex;
				if (index < manager.Count)
				{
					presets.EditPreset(index);
					RefreshPresetList();
				}
			}
		}

		private void Delete_PresetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			PresetManager manager = presets;
			if (manager != null && canEdit && menuIndex >= 0)
			{
				int index = menuIndex;
				if (index < manager.Count)
				{
					presets.RemovePreset(true, index);
					RefreshPresetList();
				}
			}
		}

		private void Favorite_ToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			PresetManager manager = presets;
			if (manager != null && canEdit && !updatingMenu && menuIndex >= 0)
			{
				int index = menuIndex;
				if (index < manager.Count)
				{
					ProjectPreset preset = presets.GetPreset(index);
					// Saves only on a real change, so a check mark that already matches the preset
					// writes nothing.
					if (preset.GetIsFavorite() != Favorite_ToolStripMenuItem.Checked)
					{
						preset.SetIsFavorite(Favorite_ToolStripMenuItem.Checked);
						preset.Save();
						RefreshPresetList();
					}
				}
			}
		}

		/// <summary>
		/// Assigning the same manager again does not rebuild the list.
		/// </summary>
		public void SetPresets(PresetManager value)
		{
			if (presets != value)
			{
				presets = value;
				RefreshPresetList();
			}
		}

		public int GetSelectedIndex()
		{
			return selectedIndex;
		}

		/// <summary>
		/// Synchronized locks on this instance, so concurrent add and remove calls cannot lose a
		/// handler while combining the delegate chain.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddSelectionChanged(EventHandler handler)
		{
			selectionChanged = (EventHandler)Delegate.Combine(selectionChanged, handler);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveSelectionChanged(EventHandler handler)
		{
			selectionChanged = (EventHandler)Delegate.Remove(selectionChanged, handler);
		}

		protected void OnSelectionChanged(object sender, EventArgs e)
		{
			selectionChanged?.Invoke(sender, e);
		}

		/// <summary>
		/// Resolves the selection against the full manager, not the filtered list, matching how
		/// selectedIndex is stored.
		/// </summary>
		public ProjectPreset GetSelectedPreset()
		{
			PresetManager manager = presets;
			if (manager != null)
			{
				int index = selectedIndex;
				if (index != -1)
				{
					return manager.GetPreset(index);
				}
			}
			return null;
		}

		public int GetContextIndex()
		{
			return contextIndex;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddContextChanged(EventHandler handler)
		{
			contextChanged = (EventHandler)Delegate.Combine(contextChanged, handler);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveContextChanged(EventHandler handler)
		{
			contextChanged = (EventHandler)Delegate.Remove(contextChanged, handler);
		}

		protected void OnContextChanged(object sender, EventArgs e)
		{
			contextChanged?.Invoke(sender, e);
		}

		/// <summary>
		/// Gates the context menu and all three menu commands; it has no effect on selection.
		/// </summary>
		public void SetCanEdit(bool value)
		{
			canEdit = value;
		}

		private void LocalizeMenu()
		{
			Edit_ToolStripMenuItem.Text = Translations._("Edit...");
			Favorite_ToolStripMenuItem.Text = Translations._("Favorite");
			Delete_PresetToolStripMenuItem.Text = Translations._("Delete Preset");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The return still runs the finally block, so the base class is disposed even if
				// releasing components throws.
				try
				{
					DisposeComponents();
					return;
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			base.Dispose(disposing: false);
		}
	}
}

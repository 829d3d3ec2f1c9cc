/*
 * A folder picker control: a text box placed over a combo box whose list offers two browse
 * commands followed by recent folders, plus a button that opens a file dialog. Each user route
 * (pressing Enter in the box, leaving it, either dialog, or picking a recent entry) ends in
 * TrySetPath. TrySetPath accepts only existing directories and passes them to SetCurrentPath,
 * which stores the path, rewrites the text box and raises the handlers added through
 * AddPathChanged. When input is rejected, the text box is restored to the current path. The file
 * also holds a themed tool strip and three empty marker attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using App.Ui;

namespace AboutDialogs
{
	internal partial class cFolderComboBox : UserControl
	{
		private IContainer components;

		private TextBox _PathTextBox;

		private FilterComboBox _SelectFolder_ComboBox;

		private OpenFileDialog folderFileDialog;

		private ToolTip toolTip;

		private FolderBrowserDialog folderBrowserDialog;

		private ActionButton SelectFolder_Button;

		/// <summary>
		/// Blocks re-entry into BrowseWithFileDialog while its modal dialog is open. It is set
		/// before ShowDialog and cleared after it.
		/// </summary>
		private bool isBrowsing;

		private List<string> recentFolders;

		/// <summary>
		/// Stays null until the first accepted path.
		/// </summary>
		private string currentPath = null;

		private EventHandler pathChanged;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this._PathTextBox = new TextBox();
			this.folderFileDialog = new OpenFileDialog();
			this.toolTip = new ToolTip(this.components);
			this.folderBrowserDialog = new FolderBrowserDialog();
			this.SelectFolder_Button = new ActionButton();
			this._SelectFolder_ComboBox = new FilterComboBox();
			this.SuspendLayout();
			this._PathTextBox.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			this._PathTextBox.BorderStyle = BorderStyle.FixedSingle;
			this._PathTextBox.Location = new Point(-2, 0);
			this._PathTextBox.Name = "_PathTextBox";
			this._PathTextBox.Size = new Size(156, 20);
			this._PathTextBox.TabIndex = 0;
			this._PathTextBox.PreviewKeyDown += new PreviewKeyDownEventHandler(this._PathTextBox_PreviewKeyDown);
			this._PathTextBox.Leave += new EventHandler(this._PathTextBox_Leave);
			this.folderFileDialog.CheckFileExists = false;
			this.folderFileDialog.FileName = "Current Folder";
			this.folderFileDialog.Filter = "Folder|*.*";
			this.folderFileDialog.ValidateNames = false;
			this.folderBrowserDialog.Description = "Select a folder:";
			this.folderBrowserDialog.ShowNewFolderButton = false;
			this.SelectFolder_Button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.SelectFolder_Button.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.SelectFolder_Button.Location = new Point(185, 0);
			this.SelectFolder_Button.Margin = new Padding(0);
			this.SelectFolder_Button.Name = "SelectFolder_Button";
			this.SelectFolder_Button.Size = new Size(29, 21);
			this.SelectFolder_Button.TabIndex = 4;
			this.SelectFolder_Button.Text = "···";
			this.toolTip.SetToolTip(this.SelectFolder_Button, "Select folder");
			this.SelectFolder_Button.UseVisualStyleBackColor = false;
			this.SelectFolder_Button.Click += new EventHandler(this.SelectFolder_Button_Click);
			this._SelectFolder_ComboBox.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			this._SelectFolder_ComboBox.FormattingEnabled = true;
			this._SelectFolder_ComboBox.Location = new Point(-2, 0);
			this._SelectFolder_ComboBox.Name = "_SelectFolder_ComboBox";
			this._SelectFolder_ComboBox.Size = new Size(178, 21);
			this._SelectFolder_ComboBox.TabIndex = 1;
			this._SelectFolder_ComboBox.SelectedIndexChanged += new EventHandler(this._SelectFolder_ComboBox_SelectedIndexChanged);
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.SelectFolder_Button);
			this.Controls.Add(this._PathTextBox);
			this.Controls.Add(this._SelectFolder_ComboBox);
			this.Name = "cFolderComboBox2";
			this.Size = new Size(214, 21);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public cFolderComboBox()
		{
			this.InitializeComponent();
			this.LocalizeTexts();
			this._PathTextBox.BackColor = ThemeColors.TextBoxBackColor;
			this._PathTextBox.ForeColor = ThemeColors.PanelForeColor;
		}

		protected virtual void OnPathChanged()
		{
			// The text box is updated before the handlers run, so they see it already in step with
			// the path.
			this._PathTextBox.Text = this.GetCurrentPath();
			if (this.pathChanged == null)
				return;
			this.pathChanged(this, new EventArgs());
		}

		/// <summary>
		/// Returns true without touching the disk when the path equals the current one. Any
		/// exception from Directory.Exists, such as one caused by malformed text, counts as "does
		/// not exist", so callers can revert.
		/// </summary>
		private bool TrySetPath(string path)
		{
			if (path == this.currentPath)
				return true;
			bool exists;
			try
			{
				exists = Directory.Exists(path);
			}
			catch (Exception)
			{
				exists = false;
			}
			if (exists)
				this.SetCurrentPath(path);
			return exists;
		}

		private void _PathTextBox_Leave(object sender, EventArgs e)
		{
			if (!this.TrySetPath(this._PathTextBox.Text))
				this._PathTextBox.Text = this.GetCurrentPath();
		}

		private void _PathTextBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// Only the Return key triggers validation. If the typed folder is rejected, the box
			// goes back to the current folder.
			if (e.KeyCode != Keys.Return && e.KeyCode != Keys.Return || this.TrySetPath(this._PathTextBox.Text))
				return;
			this._PathTextBox.Text = this.GetCurrentPath();
		}

		private void SelectFolder_Button_Click(object sender, EventArgs e)
		{
			this.BrowseWithFileDialog();
		}

		private void BrowseWithFileDialog()
		{
			if (this.isBrowsing)
				return;
			this.isBrowsing = true;
			// The dialog opens with a placeholder file name, so it can be accepted without picking
			// a real file. GetDirectoryName then strips that name: accepting in C:\Data gives
			// C:\Data\Current Folder and then C:\Data.
			this.folderFileDialog.FileName = OloLocalize.Translations.@_("Current Folder");
			if (this.folderFileDialog.ShowDialog() == DialogResult.OK)
				this.TrySetPath(Path.GetDirectoryName(this.folderFileDialog.FileName));
			this.isBrowsing = false;
		}

		private void BrowseWithFolderDialog()
		{
			if (this.folderBrowserDialog.ShowDialog() != DialogResult.OK)
				return;
			this.TrySetPath(this.folderBrowserDialog.SelectedPath);
		}

		private void _SelectFolder_ComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			int index = this._SelectFolder_ComboBox.SelectedIndex;
			if (index < 0)
				return;
			// The choice is cleared at once, so picking the same entry again is seen as a change;
			// the text box on top keeps showing the current folder.
			this._SelectFolder_ComboBox.SelectedIndex = -1;
			// Item order follows FillComboBox: index 0 is the file dialog, 1 is the folder dialog,
			// and 2 or more maps to recentFolders[index - 2], so index 3 gives recentFolders[1].
			if (index == 0)
				this.BrowseWithFileDialog();
			else if (index == 1)
				this.BrowseWithFolderDialog();
			else if (this.recentFolders != null && index - 2 < this.recentFolders.Count)
				this.TrySetPath(this.recentFolders[index - 2]);
		}

		private void FillComboBox(bool refresh)
		{
			// The two browse entries must come first, in this order, to match the index mapping in
			// the selection handler.
			this._SelectFolder_ComboBox.Items.Clear();
			this._SelectFolder_ComboBox.Items.Add(OloLocalize.Translations.@_("Browse (Using File Dialog) ..."));
			this._SelectFolder_ComboBox.Items.Add(OloLocalize.Translations.@_("Browse (Using Folder Dialog) ..."));
			if (this.recentFolders == null)
				return;
			foreach (string folder in this.recentFolders)
				this._SelectFolder_ComboBox.Items.Add(folder);
		}

		[SpecialName]
		public void SetRecentFolders(List<string> folders)
		{
			// The list is kept by reference and read again when a recent entry is picked.
			this.recentFolders = folders;
			this.FillComboBox(false);
		}

		[SpecialName]
		public string GetCurrentPath()
		{
			return this.currentPath;
		}

		[SpecialName]
		public void SetCurrentPath(string path)
		{
			// Does nothing when the path is unchanged, so handlers fire only on a real change.
			if (!(this.currentPath != path))
				return;
			this.currentPath = path;
			this.OnPathChanged();
		}

		/// <summary>
		/// Synchronized locks on this instance while the handler is combined.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		[SpecialName]
		public void AddPathChanged(EventHandler handler)
		{
			this.pathChanged += handler;
		}

		private void LocalizeTexts()
		{
			this.toolTip.SetToolTip(this._SelectFolder_ComboBox, OloLocalize.Translations.@_("Current folder and recent folders"));
			this.toolTip.SetToolTip(this.SelectFolder_Button, OloLocalize.Translations.@_("Select folder"));
			this.folderFileDialog.FileName = OloLocalize.Translations.@_("Current Folder");
            this.folderFileDialog.Filter = OloLocalize.Translations._p("File Dialog 'Folder' File Type", "Folder") + "|*.*";
            this.folderBrowserDialog.Description = OloLocalize.Translations.@_("Select a folder:");
		}
	}
}

namespace AboutDialogs
{
	/// <summary>
	/// A ToolStrip that uses ToolStripThemeRenderer from the moment it is constructed.
	/// </summary>
	internal class CustomRendererToolStrip : ToolStrip
	{
		public CustomRendererToolStrip()
		{
			this.Renderer = new ToolStripThemeRenderer();
		}
	}
}

namespace Annotations.Broad
{
	/// <summary>
	/// A marker attribute with no data, allowed on classes, structs, constructors and methods.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method)]
	internal sealed class CodeTargetAttribute : Attribute
	{

        public CodeTargetAttribute()
        {
        }
	}
}
namespace Annotations.ClassMethod
{
	/// <summary>
	/// A marker attribute allowed only on classes and methods.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
	internal class ClassOrMethodAttribute : Attribute
	{
		public ClassOrMethodAttribute()
		{
		}
	}
}
namespace Annotations.Method
{
	/// <summary>
	/// A marker attribute allowed only on methods.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	internal class MethodOnlyAttribute : Attribute
	{
		public MethodOnlyAttribute()
		{
		}
	}
}

/*
 * Main application window: it builds a menu bar over a split container whose top panel holds a
 * batch progress view and whose bottom panel hosts the room control the application reports as
 * current. The constructor builds and localizes the controls, Load restores the window placement,
 * and Shown wires history and room-change notifications, updates preferences, runs the licence and
 * expiry checks that can close the window, and may import command-line files. UpdateMenuState and
 * UpdateUndoRedoMenu recompute menu enablement from the active room, the commands-enabled flag and
 * whether the history panel is replaying. The history panel is captured the first time an edit
 * room is hosted.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using System.Drawing;

using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using App.Ui;
using AboutDialogs;

namespace App.Presets {
	/// <summary>
	/// Holds its state in the fields below. Most of them are set during construction or in the
	/// Shown handler, so menu handlers can only run once that sequence has finished.
	/// </summary>
	internal class MainForm : MainFormBase {

		/// <summary>
		/// Assigned in the constructor. InitializeRoomLayout subscribes OnHistoryChanged to it when
		/// the form is first shown.
		/// </summary>
		public ActionQueue commandHistory;
		/// <summary>
		/// Shared application object that almost every handler reads for rooms, preferences and
		/// flags. It is assigned in the constructor and first used in MainForm_Load.
		/// </summary>
		public MainApplication app;

		/// <summary>
		/// Stays null until RefreshRoomPanels first hosts an EditRoom, and is never replaced after
		/// that. Every replay check uses the null-conditional operator, so a null panel counts as
		/// not replaying.
		/// </summary>
		private cHistoryPanel _HistoryPanel;
		/// <summary>
		/// Created on the first Batch click and reused for later batches.
		/// </summary>
		private BatchRunner batchRunner;
		/// <summary>
		/// Created in InitializeRoomLayout, placed in Panel1 and handed to the BatchRunner.
		/// </summary>
		private cBatchProgressControl batchProgressControl;
		/// <summary>
		/// Decides whether RefreshRoomPanels collapses Panel1. Only SetBatchProgressVisible changes
		/// it after startup.
		/// </summary>
		private bool showBatchProgress;
		/// <summary>
		/// Horizontal split with a fixed top Panel1 for batch progress. Panel2 holds the hosted
		/// room control, which RefreshRoomPanels expects to be Panel2's only child.
		/// </summary>
		private System.Windows.Forms.SplitContainer Room_SplitContainer;
		public System.Windows.Forms.ImageList ShadowImages;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		public System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
		private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem redoToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem browseWorkspaceToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editWorkspaceToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem contentsHelpToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem BrowseRoomMenuItem;
		private System.Windows.Forms.ToolStripMenuItem EditRoomMenuItem;
		
		private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		
		private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem ExportToTiffToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem ExportToJpegToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem DisplayColorSpaceStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripMenuItem batchStripMenuItem;
		
		private System.Windows.Forms.ToolStripMenuItem ExportToApp_ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem ExternalEditorPrefs_ToolStripMenuItem;
		private System.Windows.Forms.ImageList TopBarImages;
		private System.Windows.Forms.ImageList TopBarHighlightImages;
		
		private System.Windows.Forms.ToolStripMenuItem ExportToHDRToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem LanguagePrefs_ToolStripMenuItem;
		/// <summary>
		/// Shown only while the edit room is selected, as set by SelectRoom.
		/// </summary>
		public System.Windows.Forms.Panel EditRoomToolsContainerPanel;
		/// <summary>
		/// Owns the three image lists and is released by DisposeComponents.
		/// </summary>
		private IContainer components;
		
		/// <summary>
		/// initialized becomes true only after every step succeeds. If any step throws, the finally
		/// block disposes the half-built form and the exception still propagates to the caller.
		/// </summary>
		public MainForm( MainApplication application, ActionQueue history)
		{
			bool initialized = false;
			try
			{
				InitializeComponent();
				LocalizeMenu();
				Icon = IconResources.LoadIcon();
				// Replaces the Tahoma 12 pt font from InitializeComponent with the theme font at
				// 14.25 points.
				EditRoomMenuItem.Font = ThemeColors.CreateUiFont( 14.25f);
				BrowseRoomMenuItem.Font = ThemeColors.CreateUiFont( 14.25f);
				// app and commandHistory are assigned last, so no step above may read them.
				app = application;
				commandHistory = history;
				initialized = true;
			}
			finally
			{
				if( initialized == false)
				{
					Dispose( true);
				}
			}
		}

	

		/// <summary>
		/// Called from Dispose(true) to release the image lists held by the container.
		/// </summary>
		private void DisposeComponents()
		{
			if( components != null)
			{
				components.Dispose();
			}
		}

		/// <summary>
		/// Creates every control and wires its handler while layout is suspended. Close, Save, Save
		/// As, Export, Export To, Undo and Redo start disabled until UpdateMenuState and
		/// UpdateUndoRedoMenu run, and Browse starts checked. Panel2 stays empty until
		/// RefreshRoomPanels adds a room.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager componentResourceManager = new ComponentResourceManager( typeof( MainForm));
			this.Room_SplitContainer = new System.Windows.Forms.SplitContainer();
			this.ShadowImages = new System.Windows.Forms.ImageList( this.components);
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ExportToTiffToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ExportToJpegToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ExportToHDRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ExportToApp_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.batchStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.DisplayColorSpaceStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ExternalEditorPrefs_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.LanguagePrefs_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.browseWorkspaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editWorkspaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contentsHelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.EditRoomMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.BrowseRoomMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.TopBarImages = new System.Windows.Forms.ImageList( this.components);
			this.TopBarHighlightImages = new System.Windows.Forms.ImageList( this.components);
			this.EditRoomToolsContainerPanel = new System.Windows.Forms.Panel();
			this.Room_SplitContainer.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			base.SuspendLayout();
			this.Room_SplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Room_SplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.Room_SplitContainer.Location = new System.Drawing.Point( 0, 38);
			this.Room_SplitContainer.Margin = new System.Windows.Forms.Padding( 0);
			this.Room_SplitContainer.Name = "Room_SplitContainer";
			this.Room_SplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.Room_SplitContainer.Panel1.BackColor = System.Drawing.Color.FromArgb( 53, 53, 53);
			this.Room_SplitContainer.Panel1MinSize = 50;
			this.Room_SplitContainer.Size = new System.Drawing.Size( 984, 644);
			this.Room_SplitContainer.SplitterDistance = 75;
			this.Room_SplitContainer.SplitterWidth = 1;
			this.Room_SplitContainer.TabIndex = 2;
			this.ShadowImages.ImageStream = (ImageListStreamer)componentResourceManager.GetObject( "Shadow_imageList.ImageStream");
			this.ShadowImages.TransparentColor = System.Drawing.Color.Transparent;
			this.ShadowImages.Images.SetKeyName( 0, "UI Image Shadow.png");
			this.menuStrip1.AutoSize = false;
			this.menuStrip1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.menuStrip1.GripMargin = new System.Windows.Forms.Padding( 2);
			this.menuStrip1.Items.AddRange( new System.Windows.Forms.ToolStripItem[]
			{
				this.fileToolStripMenuItem, 
				this.editToolStripMenuItem, 
				this.toolsToolStripMenuItem, 
				this.helpToolStripMenuItem, 
				this.EditRoomMenuItem, 
				this.BrowseRoomMenuItem
			});
			this.menuStrip1.Location = new System.Drawing.Point( 0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Padding = new System.Windows.Forms.Padding( 6, 0, 0, 0);
			this.menuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			this.menuStrip1.Size = new System.Drawing.Size( 984, 38);
			this.menuStrip1.TabIndex = 3;
			this.menuStrip1.Text = "menuStrip1";
			this.fileToolStripMenuItem.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[]
			{
				this.openToolStripMenuItem, 
				this.toolStripSeparator, 
				this.closeToolStripMenuItem, 
				this.toolStripSeparator2, 
				this.saveToolStripMenuItem, 
				this.saveAsToolStripMenuItem, 
				this.exportToolStripMenuItem, 
				this.ExportToApp_ToolStripMenuItem, 
				this.toolStripSeparator4, 
				this.batchStripMenuItem, 
				this.toolStripSeparator1, 
				this.exitToolStripMenuItem
			});
			this.fileToolStripMenuItem.ForeColor = System.Drawing.SystemColors.ControlText;
			this.fileToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size( 37, 38);
			this.fileToolStripMenuItem.Text = "&File";
			this.fileToolStripMenuItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
			this.openToolStripMenuItem.Image = (System.Drawing.Image)componentResourceManager.GetObject( "openToolStripMenuItem.Image");
			this.openToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			this.openToolStripMenuItem.ShortcutKeys =  System.Windows.Forms.Keys.O | System.Windows.Forms.Keys.Control;
			this.openToolStripMenuItem.Size = new System.Drawing.Size( 233, 22);
			this.openToolStripMenuItem.Text = "&Open...";
			this.toolStripSeparator.Name = "toolStripSeparator";
			this.toolStripSeparator.Size = new System.Drawing.Size( 230, 6);
			this.closeToolStripMenuItem.Enabled = false;
			this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
			this.closeToolStripMenuItem.ShortcutKeys =  System.Windows.Forms.Keys.W | System.Windows.Forms.Keys.Control;
			this.closeToolStripMenuItem.Size = new System.Drawing.Size( 233, 22);
			this.closeToolStripMenuItem.Text = "Close";
			this.closeToolStripMenuItem.Click += new System.EventHandler( this.closeToolStripMenuItem_Click);
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size( 230, 6);
			this.saveToolStripMenuItem.Enabled = false;
			this.saveToolStripMenuItem.Image = (System.Drawing.Image)componentResourceManager.GetObject( "saveToolStripMenuItem.Image");
			this.saveToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			this.saveToolStripMenuItem.ShortcutKeys =  System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control;
			this.saveToolStripMenuItem.Size = new System.Drawing.Size( 233, 22);
			this.saveToolStripMenuItem.Text = "&Save";
			this.saveToolStripMenuItem.Click += new System.EventHandler( this.saveToolStripMenuItem_Click);
			this.saveAsToolStripMenuItem.Enabled = false;
			this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
			this.saveAsToolStripMenuItem.ShortcutKeys =  System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Shift |  System.Windows.Forms.Keys.Control;
			this.saveAsToolStripMenuItem.Size = new System.Drawing.Size( 233, 22);
			this.saveAsToolStripMenuItem.Text = "Save &As...";
			this.saveAsToolStripMenuItem.Click += new System.EventHandler( this.saveAsToolStripMenuItem_Click);
			this.exportToolStripMenuItem.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[]
			{
				this.ExportToTiffToolStripMenuItem, 
				this.ExportToJpegToolStripMenuItem, 
				this.ExportToHDRToolStripMenuItem
			});
			this.exportToolStripMenuItem.Enabled = false;
			this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
			this.exportToolStripMenuItem.Size = new System.Drawing.Size( 233, 22);
			this.exportToolStripMenuItem.Text = "Export";
			this.ExportToTiffToolStripMenuItem.Name = "ExportToTiffToolStripMenuItem";
			this.ExportToTiffToolStripMenuItem.ShortcutKeys =  System.Windows.Forms.Keys.T | System.Windows.Forms.Keys.Control;
			this.ExportToTiffToolStripMenuItem.Size = new System.Drawing.Size( 234, 22);
			this.ExportToTiffToolStripMenuItem.Text = "To Tiff...";
			this.ExportToTiffToolStripMenuItem.Click += new System.EventHandler( this.ExportToTiffToolStripMenuItem_Click);
			this.ExportToJpegToolStripMenuItem.Name = "ExportToJpegToolStripMenuItem";
			this.ExportToJpegToolStripMenuItem.ShortcutKeys =  System.Windows.Forms.Keys.J | System.Windows.Forms.Keys.Control;
			this.ExportToJpegToolStripMenuItem.Size = new System.Drawing.Size( 234, 22);
			this.ExportToJpegToolStripMenuItem.Text = "To Jpeg...";
			this.ExportToJpegToolStripMenuItem.Click += new System.EventHandler( this.ExportToJpegToolStripMenuItem_Click);
			this.ExportToHDRToolStripMenuItem.Name = "ExportToHDRToolStripMenuItem";
			this.ExportToHDRToolStripMenuItem.ShortcutKeys =  System.Windows.Forms.Keys.H | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control;
			this.ExportToHDRToolStripMenuItem.Size = new System.Drawing.Size( 234, 22);
			this.ExportToHDRToolStripMenuItem.Text = "To HDR Image...";
			this.ExportToHDRToolStripMenuItem.Click += new System.EventHandler( this.ExportToHDRToolStripMenuItem_Click);
			this.ExportToApp_ToolStripMenuItem.Enabled = false;
			this.ExportToApp_ToolStripMenuItem.Name = "ExportToApp_ToolStripMenuItem";
			this.ExportToApp_ToolStripMenuItem.ShortcutKeys =  System.Windows.Forms.Keys.E | System.Windows.Forms.Keys.Control;
			this.ExportToApp_ToolStripMenuItem.Size = new System.Drawing.Size( 233, 22);
			this.ExportToApp_ToolStripMenuItem.Text = "Export To Photoshop...";
			this.ExportToApp_ToolStripMenuItem.Click += new System.EventHandler( this.ExportToApp_ToolStripMenuItem_Click);
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size( 230, 6);
			this.batchStripMenuItem.Name = "batchStripMenuItem";
			this.batchStripMenuItem.Size = new System.Drawing.Size( 233, 22);
			this.batchStripMenuItem.Text = "Batch...";
			this.batchStripMenuItem.Click += new System.EventHandler( this.batchStripMenuItem_Click);
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size( 230, 6);
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size( 233, 22);
			this.exitToolStripMenuItem.Text = "E&xit";
			this.exitToolStripMenuItem.Click += new System.EventHandler( this.exitToolStripMenuItem_Click);
			this.editToolStripMenuItem.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[]
			{
				this.undoToolStripMenuItem, 
				this.redoToolStripMenuItem, 
				this.toolStripSeparator3, 
				this.DisplayColorSpaceStripMenuItem, 
				this.ExternalEditorPrefs_ToolStripMenuItem, 
				this.LanguagePrefs_ToolStripMenuItem
			});
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Size = new System.Drawing.Size( 39, 38);
			this.editToolStripMenuItem.Text = "&Edit";
			this.undoToolStripMenuItem.Enabled = false;
			this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
			this.undoToolStripMenuItem.ShortcutKeys =  System.Windows.Forms.Keys.Z | System.Windows.Forms.Keys.Control;
			this.undoToolStripMenuItem.Size = new System.Drawing.Size( 222, 22);
			this.undoToolStripMenuItem.Text = "&Undo";
			this.undoToolStripMenuItem.Click += new System.EventHandler( this.undoToolStripMenuItem_Click);
			this.redoToolStripMenuItem.Enabled = false;
			this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
			this.redoToolStripMenuItem.ShortcutKeys =  System.Windows.Forms.Keys.Y | System.Windows.Forms.Keys.Control;
			this.redoToolStripMenuItem.Size = new System.Drawing.Size( 222, 22);
			this.redoToolStripMenuItem.Text = "&Redo";
			this.redoToolStripMenuItem.Click += new System.EventHandler( this.redoToolStripMenuItem_Click);
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size( 219, 6);
			this.DisplayColorSpaceStripMenuItem.Name = "DisplayColorSpaceStripMenuItem";
			this.DisplayColorSpaceStripMenuItem.Size = new System.Drawing.Size( 222, 22);
			this.DisplayColorSpaceStripMenuItem.Text = "Display Preferences...";
			this.DisplayColorSpaceStripMenuItem.Click += new System.EventHandler( this.DisplayColorSpaceStripMenuItem_Click);
			this.ExternalEditorPrefs_ToolStripMenuItem.Name = "ExternalEditorPrefs_ToolStripMenuItem";
			this.ExternalEditorPrefs_ToolStripMenuItem.Size = new System.Drawing.Size( 222, 22);
			this.ExternalEditorPrefs_ToolStripMenuItem.Text = "External Editor Preferences...";
			this.ExternalEditorPrefs_ToolStripMenuItem.Click += new System.EventHandler( this.ExternalEditorPrefs_ToolStripMenuItem_Click);
			this.LanguagePrefs_ToolStripMenuItem.Name = "LanguagePrefs_ToolStripMenuItem";
			this.LanguagePrefs_ToolStripMenuItem.Size = new System.Drawing.Size( 222, 22);
			this.LanguagePrefs_ToolStripMenuItem.Text = "Language Preferences...";
			this.LanguagePrefs_ToolStripMenuItem.Click += new System.EventHandler( this.LanguagePrefs_ToolStripMenuItem_Click);
			this.toolsToolStripMenuItem.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[]
			{
				this.browseWorkspaceToolStripMenuItem, 
				this.editWorkspaceToolStripMenuItem
			});
			this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
			this.toolsToolStripMenuItem.Size = new System.Drawing.Size( 47, 38);
			this.toolsToolStripMenuItem.Text = "&Tools";
			this.browseWorkspaceToolStripMenuItem.Checked = true;
			this.browseWorkspaceToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.browseWorkspaceToolStripMenuItem.Name = "browseWorkspaceToolStripMenuItem";
			this.browseWorkspaceToolStripMenuItem.Size = new System.Drawing.Size( 112, 22);
			this.browseWorkspaceToolStripMenuItem.Text = "&Browse";
			this.browseWorkspaceToolStripMenuItem.Click += new System.EventHandler( this.browseWorkspaceToolStripMenuItem_Click);
			this.editWorkspaceToolStripMenuItem.Name = "editWorkspaceToolStripMenuItem";
			this.editWorkspaceToolStripMenuItem.Size = new System.Drawing.Size( 112, 22);
			this.editWorkspaceToolStripMenuItem.Text = "&Edit";
			this.editWorkspaceToolStripMenuItem.Click += new System.EventHandler( this.editWorkspaceToolStripMenuItem_Click);
			this.helpToolStripMenuItem.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[]
			{
				this.contentsHelpToolStripMenuItem, 
				this.toolStripSeparator5, 
				this.aboutToolStripMenuItem
			});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size( 44, 38);
			this.helpToolStripMenuItem.Text = "&Help";
			this.contentsHelpToolStripMenuItem.Name = "contentsHelpToolStripMenuItem";
			this.contentsHelpToolStripMenuItem.ShortcutKeys =  System.Windows.Forms.Keys.F1 | System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt;
			this.contentsHelpToolStripMenuItem.Size = new System.Drawing.Size( 191, 22);
			this.contentsHelpToolStripMenuItem.Text = "&Contents";
			this.contentsHelpToolStripMenuItem.Click += new System.EventHandler( this.contentsHelpToolStripMenuItem_Click);
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size( 188, 6);
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new System.Drawing.Size( 191, 22);
			this.aboutToolStripMenuItem.Text = "&About...";
			this.aboutToolStripMenuItem.Click += new System.EventHandler( this.aboutToolStripMenuItem_Click);
			this.EditRoomMenuItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.EditRoomMenuItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.EditRoomMenuItem.Font = new System.Drawing.Font( "Tahoma", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.EditRoomMenuItem.Margin = new System.Windows.Forms.Padding( 4, 0, 4, 0);
			this.EditRoomMenuItem.Name = "EditRoomMenuItem";
			this.EditRoomMenuItem.Padding = new System.Windows.Forms.Padding( 24, 0, 4, 0);
			this.EditRoomMenuItem.Size = new System.Drawing.Size( 73, 38);
			this.EditRoomMenuItem.Text = "Edit";
			this.EditRoomMenuItem.Click += new System.EventHandler( this.EditRoomMenuItem_Click);
			this.BrowseRoomMenuItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.BrowseRoomMenuItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.BrowseRoomMenuItem.Checked = true;
			this.BrowseRoomMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.BrowseRoomMenuItem.Font = new System.Drawing.Font( "Tahoma", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.BrowseRoomMenuItem.Margin = new System.Windows.Forms.Padding( 4, 0, 4, 0);
			this.BrowseRoomMenuItem.Name = "BrowseRoomMenuItem";
			this.BrowseRoomMenuItem.Padding = new System.Windows.Forms.Padding( 24, 0, 4, 0);
			this.BrowseRoomMenuItem.Size = new System.Drawing.Size( 101, 38);
			this.BrowseRoomMenuItem.Tag = "";
			this.BrowseRoomMenuItem.Text = "Browse";
			this.BrowseRoomMenuItem.Click += new System.EventHandler( this.BrowseRoomMenuItem_Click);
			this.TopBarImages.ImageStream = (ImageListStreamer)componentResourceManager.GetObject( "TopBar_ImageList.ImageStream");
			this.TopBarImages.TransparentColor = System.Drawing.Color.Transparent;
			this.TopBarImages.Images.SetKeyName( 0, "TopBar Light Version copy.bmp");
			this.TopBarHighlightImages.ImageStream = (ImageListStreamer)componentResourceManager.GetObject( "TopBarHL_ImageList.ImageStream");
			this.TopBarHighlightImages.TransparentColor = System.Drawing.Color.Transparent;
			this.TopBarHighlightImages.Images.SetKeyName( 0, "TopBar HL Light Version.bmp");
			this.EditRoomToolsContainerPanel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.EditRoomToolsContainerPanel.Location = new System.Drawing.Point( 239, 0);
			this.EditRoomToolsContainerPanel.Name = "EditRoomToolsContainerPanel";
			this.EditRoomToolsContainerPanel.Size = new System.Drawing.Size( 505, 38);
			this.EditRoomToolsContainerPanel.TabIndex = 4;
			this.EditRoomToolsContainerPanel.Visible = false;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ButtonShadow;
			base.ClientSize = new System.Drawing.Size(984, 682);
			base.Controls.Add(this.EditRoomToolsContainerPanel);
			base.Controls.Add(this.Room_SplitContainer);
			base.Controls.Add(this.menuStrip1);
			base.MinimumSize = new System.Drawing.Size(400, 300);
			base.Name = "MainForm";
			base.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			base.Load += new System.EventHandler(this.MainForm_Load);
			base.Shown += new System.EventHandler(this.MainForm_Shown);
			base.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			base.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.MainForm_PreviewKeyDown);
			this.Room_SplitContainer.ResumeLayout(false);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			base.ResumeLayout(false);
		}

		/// <summary>
		/// This runs from Shown, not from the constructor, because it needs app and commandHistory
		/// to be assigned and the window to exist for the splitter calculation.
		/// </summary>
		private void InitializeRoomLayout()
		{
			BrowseRoomMenuItem.Tag = "RoomButton";
			EditRoomMenuItem.Tag = "RoomButton";
			// Assigning a custom renderer overrides the Professional render mode chosen in
			// InitializeComponent.
			menuStrip1.Renderer = new MenuRenderer( false);
			menuStrip1.BackColor = ThemeColors.MenuBackColor;
			// After subscribing, the handler is called once by hand so the history state is
			// applied before the first real change arrives.
			commandHistory.AddChangedHandler( new System.EventHandler( OnHistoryChanged));
			OnHistoryChanged( null, null);
			// Every signal from the room change tracker rebuilds the hosted room through
			// RefreshRoomPanels.
			app.roomChangeTracker.Subscribe( new VoidCallback( RefreshRoomPanels));
			batchProgressControl = new cBatchProgressControl();
			batchProgressControl.Dock = System.Windows.Forms.DockStyle.Fill;
			// The batch progress view lives in Panel1. Panel1 stays collapsed until
			// SetBatchProgressVisible(true) is called.
			Room_SplitContainer.Panel1.Controls.Add( batchProgressControl);
			showBatchProgress = false;
			// The helper receives the form and the designer's distance of 75, which is why it runs
			// once the window exists.
			Room_SplitContainer.SplitterDistance = LayoutHelper.CalculateSplitterDistance( this, 75);
		}

		/// <summary>
		/// Runs before Shown. The title set here is overwritten by UpdateWindowTitle once
		/// RefreshRoomPanels runs, and the placement restored here is written back in
		/// MainForm_FormClosing.
		/// </summary>
		private void MainForm_Load( object sender, System.EventArgs e)
		{
			Text = app.GetDisplayName();
			app.GetPreferences().mainFormState.RestoreWindow( this);
		}

		/// <summary>
		/// Startup order: first room layout and panels, then preference bookkeeping, the licence
		/// check, menu state, the expiry check, the start folder, the getting-started dialog and
		/// finally command-line import. A failed licence or expiry closes the form and returns
		/// before any later step runs.
		/// </summary>
		private void MainForm_Shown( object sender, System.EventArgs e)
		{
			// Layout stays suspended while the room is built and hosted, then resumes with an
			// immediate layout pass.
			this.SuspendLayout();
			InitializeRoomLayout();
			RefreshRoomPanels();
			this.ResumeLayout(true);
			bool isFirstRun = false;
		 	try {
		 		// A first run is detected by the recent-folder config file being absent from the
		 		// data directory. If the check throws, isFirstRun stays false and the start is
		 		// treated as a later run.
		 		isFirstRun = !File.Exists( Path.Combine( ApplicationBase.GetDataDirectory(), "BrowseRecentFolder.cfg"));
			}
			catch( System.Exception) {
			}
			UserPreferences userConfig = app.GetPreferences();
			
			// An install id is created only when none is stored, and it is saved at once so the
			// tracker below gets a stored id.
			if( String.IsNullOrEmpty( userConfig.GetInstallId())) {
				userConfig.SetInstallId( HashUtil.NewGuidText());
				app.SavePreferences();
			}
			// Incremented and saved on each Shown, so a stored count of 4 becomes 5.
			userConfig.SetLaunchCount( userConfig.GetLaunchCount() + 1);
			app.SavePreferences();

			new RecentFolderTracker( userConfig.GetInstallId()).RecordStart();

			// The user's UI culture is applied only around the licence calls and restored in the
			// finally block. If Check throws, the exception leaves this handler with the culture
			// already restored.
			var previousCulture = Thread.CurrentThread.CurrentUICulture;
			var currentCultureInfo = userConfig.GetUICulture();
			Thread.CurrentThread.CurrentUICulture = currentCultureInfo;

			Serial.LicenseStatus check;
			try
			{
				app.Title = Serial.Strings.GetString("SupportUrl", currentCultureInfo);
				var license = new Serial.License(Serial.ProductType.Eclipse);
				check = license.Check();
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = previousCulture;
			}

			// Only Valid and Evaluation keep the window open. Any other status closes it.
			// SetCommandsEnabled(true) is the restricted evaluation mode that every reader of the
			// flag checks, so a valid licence clears it and an evaluation copy sets it.
			switch (check)
			{
				case Serial.LicenseStatus.Valid:
					app.SetCommandsEnabled(false);
				break;
				
				case Serial.LicenseStatus.Evaluation:
					app.SetCommandsEnabled(true);
				break;
				
				default:
					Close();
				return;
			}
			
			// Runs after the licence switch so the commands-enabled flag set there is reflected in
			// the menus.
			UpdateMenuState();
			// On expiry a modal dialog is shown and the form closes, so the start folder,
			// getting-started dialog and import are all skipped.
			if( ExpiryGuard.IsExpired()) {
				cOloDialog expiredDialog = new cOloDialog();
				expiredDialog.SetButtons( DialogButtons.Value0);
				expiredDialog.SetContent(new cAppExpirationControl( app.GetDisplayName()));
				expiredDialog.SetIcon( DialogIcon.Value2);
				expiredDialog.SetMessage( String.Format(  OloLocalize.Translations.@_("{0} expired"), app.GetDisplayName()));
				expiredDialog.SetTitle( app.GetDisplayName());
				expiredDialog.SetResizable( false);
				expiredDialog.ShowDialog();
				Close();
				return;
			}
			// The start folder is shown before the working directory is changed on a first run.
			app.browseRoomView.ShowStartFolder();
			if( isFirstRun) {
				try {
					// Changes the process working directory to the user's Personal folder, and
					// ignores any failure.
					Directory.SetCurrentDirectory( Environment.GetFolderPath( Environment.SpecialFolder.Personal));
				}
				catch( System.Exception) {
				}
			}
			ShowGettingStarted();
			// Command-line files are imported only on a later run. On a first run they are ignored
			// even when present.
			if( !isFirstRun && app.Arguments.Length > 0) {
				ImportFiles( app.Arguments);
			}
		}



		/// <summary>
		/// Writes the window placement and preferences back. Any exception is swallowed and
		/// e.Cancel is never set, so a failed save does not block closing.
		/// </summary>
		private void MainForm_FormClosing( object sender, FormClosingEventArgs e)
		{
			try {
				app.GetPreferences().mainFormState.SaveWindow( this);
				app.SavePreferences();
			}
			catch( System.Exception) {
			}
		}

		/// <summary>
		/// Parses paths into an ImportRequest and acts on its action. Value1 shows the first path
		/// in the browse view, and Value3 loads every file into a selection and builds a project of
		/// the requested kind in the edit room. Other actions and project kinds do nothing. Each
		/// failure shows one warning and returns before app.ActiveRoom is changed.
		/// </summary>
		public void ImportFiles( string[] filenames)
		{
			ImportRequest request = new ImportRequest();
			request.Parse( filenames);
			// Any parse status other than ImportRequestStatus.Value0 stops the import with one
			// generic warning.
			if( request.status != ImportRequestStatus.Value0) {
				MessageDialog.ShowWarning( OloLocalize.Translations.@_("Cannot import file."), OloLocalize.Translations.@_("Import error"));
			}
			else {
				switch( request.action) {
				
					case ImportAction.Value1:
					{
						List<string> paths = request.files;
						// Only the first path is used, and an empty list or an empty first entry
						// does nothing.
						if( paths.Count > 0 && !String.IsNullOrEmpty( paths[0])) {
							app.browseRoomView.ShowPath( paths[0]);
						}
						break;
					}

					case ImportAction.Value3:
					{
						MainApplication.LogEntry( "LRPlugin", "Run");
						// Brings the window to the front before any loading or warning dialogs
						// appear.
						Activate();

						// Load the files
						var files = new List<ImageItem>();
						// Files are checked in order, and the first failure aborts the whole
						// import. For example, with three files where the second is unsupported,
						// the first has already been opened but no project is created.
						foreach( var filename in request.files) {
							ImageFile image = app.CreateImageFile( filename);
							if( image == null) {
								MessageDialog.ShowWarning( String.Format( OloLocalize.Translations.@_("Imported file '{0}' is not supported."), filename), OloLocalize.Translations.@_("Import error"));
								return;
							}
							// Only JPEG, TIFF and LowDynamicRawFile images pass. Any other type
							// the factory returns is rejected with the same message used for a
							// null result.
							if( !(image is JpegImageFile) && !(image is TiffImageFile) && !(image is LowDynamicRawFile)) {
								MessageDialog.ShowWarning( String.Format( OloLocalize.Translations.@_("Imported file '{0}' is not supported."), filename), OloLocalize.Translations.@_("Import error"));
								return;
							}
							FileErrorInfo error = null;
							// Problems come back through error. A Category other than
							// FileErrorCategory.Value0 is a read failure whose Details are
							// appended to the warning.
							image.OpenFile( true, ErrorHandlingMode.Value1, ref error);
							if( error.Category != FileErrorCategory.Value0) {
								MessageDialog.ShowWarning( String.Concat( String.Format( OloLocalize.Translations.@_("Error reading file: '{0}'."), image.GetSourceName()), " ", error.Details), OloLocalize.Translations.@_("Import error"));
								return;
							}
							// A file can open without an error category and still be rejected here
							// as inaccessible or corrupted.
							if( image.IsInaccessible() || image.IsCorrupted()) {
								MessageDialog.ShowWarning( String.Format( OloLocalize.Translations.@_("Error reading file: '{0}'."), image.GetSourceName()), OloLocalize.Translations.@_("Import error"));
								return;
							}
							files.Add( new ImageItem( image));
						}

						// The selection gets its own new ChangeNotifier, and the validated items
						// are added in the order they were read.
						ImageSelection selection = new ImageSelection( new ChangeNotifier());
						selection.AddImages( files);

						// Each project kind runs its own readiness check and copies its own subset
						// of request fields. The relight case does not apply the auto-align setting
						// or the de-ghost mode.
						switch( request.projectKind) {
							case ProjectKind.Value0:
							{
								if( !selection.IsReady()) {
									MessageDialog.ShowWarning( String.Concat( OloLocalize.Translations.@_("Cannot create HDR Project."), " ", selection.GetDescription()), OloLocalize.Translations.@_("Import error"));
									return;
								}
								// A request value of exactly 1 turns auto-align on. Any other number
								// leaves it off.
								selection.SetAutoAlign( request.align == 1);
								selection.SetDeghostMode( request.deghost);
								selection.IsExport = request.isExport;
								selection.OutputFolder = request.outputFolder;
								HdrProject hdrProject = null;
								try {
									// The three literal arguments are the same for all project
									// kinds. Only OutOfMemoryError is caught, so any other
									// exception leaves this method.
									hdrProject = HdrProject.CreateFromLightroom( true, true, 100, selection);
								}
								catch( OutOfMemoryError) {
									MessageDialog.ShowWarning( OloLocalize.Translations.@_("Cannot create HDR Project. Not enough memory to complete operation."), OloLocalize.Translations.@_("Import error"));
									return;
								}
								// The edit room is made active before the project is bound to it.
								app.ActiveRoom = Room.Value2;
								app.editRoomView.BindModule( hdrProject);
								break;
							}
							case ProjectKind.Value1:
							{
								if( !selection.IsReadyForRelight()) {
									MessageDialog.ShowWarning( String.Concat( OloLocalize.Translations.@_("Cannot create Relight project."), " ", selection.GetRelightStatus()), OloLocalize.Translations.@_("Import error"));
									return;
								}
								selection.IsExport = request.isExport;
								selection.OutputFolder = request.outputFolder;
								RelightProject relightProject = null;
								try {
									relightProject = RelightProject.CreateFromLightroom( true, true, 100, selection);
								}
								catch( OutOfMemoryError) {
									MessageDialog.ShowWarning( OloLocalize.Translations.@_("Cannot create Relight Project. Not enough memory to complete operation."), OloLocalize.Translations.@_("Import error"));
									return;
								}
								app.ActiveRoom = Room.Value2;
								app.editRoomView.BindModule( relightProject);
								break;
							}
							case ProjectKind.Value2:
							{
								if( !selection.IsReadyForDenoise()) {
									MessageDialog.ShowWarning( String.Concat( OloLocalize.Translations.@_("Cannot create Denoise Project."), " ", selection.GetDenoiseStatus()), OloLocalize.Translations.@_("Import error"));
									return;
								}
								selection.SetAutoAlign( request.align == 1);
								selection.IsExport = request.isExport;
								selection.OutputFolder = request.outputFolder;
								DenoiseProject denoiseProject = null;
								try {
									// Denoise also receives the auto-align value explicitly, read
									// back from the selection just after it was set.
									denoiseProject = DenoiseProject.CreateDenoiseFromLightroom( true, true, 100, selection, selection.GetAutoAlign());
								}
								catch( OutOfMemoryError) {
									MessageDialog.ShowWarning( OloLocalize.Translations.@_("Cannot create Denoise Project. Not enough memory to complete operation."), OloLocalize.Translations.@_("Import error"));
									return;
								}
								app.ActiveRoom = Room.Value2;
								app.editRoomView.BindModule( denoiseProject);
								break;
							}
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// History changes only affect the Undo and Redo entries.
		/// </summary>
		private void OnHistoryChanged( object sender, System.EventArgs e)
		{
			UpdateUndoRedoMenu();
		}

		/// <summary>
		/// Rebuilds Panel2 around the current room. It detaches the previous room and its handler,
		/// docks, adds and focuses the new one, then syncs the room check marks, the menus and the
		/// title. It runs on every room change signal and whenever batch visibility changes.
		/// </summary>
		public void RefreshRoomPanels()
		{
			// Panel1 is collapsed unless the batch progress view has been made visible.
			Room_SplitContainer.Panel1Collapsed = !showBatchProgress;
			
			RoomControl currentRoom = app.GetCurrentRoom();
			RoomControl previousRoom = null;
			
			if (Room_SplitContainer.Panel2.Controls.Count > 0)
			{
				// Assumes the hosted room is the only child of Panel2, at index 0.
				previousRoom = (RoomControl) Room_SplitContainer.Panel2.Controls[0];
			}
			if (previousRoom != null)
			{
				// A new delegate instance still removes the earlier handler, because delegates
				// compare equal by target and method.
				previousRoom.RemoveRoomChangedHandler(new System.EventHandler(this.OnRoomChanged));
				Room_SplitContainer.Panel2.Controls.Remove(previousRoom);
			}

			if (currentRoom != null)
			{
				currentRoom.Dock = System.Windows.Forms.DockStyle.Fill;
				Room_SplitContainer.Panel2.Controls.Add(currentRoom);
				currentRoom.AddRoomChangedHandler(new System.EventHandler(this.OnRoomChanged));
				currentRoom.Focus();
			}
			// Passes the application's own ActiveRoom, so SelectRoom only syncs the menu items and
			// leaves ActiveRoom unchanged. Any room other than Value1 or Value2 throws there.
			SelectRoom(app.ActiveRoom);

			var editRoom = currentRoom as EditRoom;
			if (editRoom != null)
			{
				// The panel and its ReplayFinished subscription are taken only from the first
				// EditRoom hosted, so the handler is attached once.
				if (_HistoryPanel == null)
				{
					_HistoryPanel = editRoom.fHistoryPanel;
					_HistoryPanel.ReplayFinished += new System.EventHandler(this.OnHistoryReplayFinished);	
				}
			}
			UpdateMenuState();
			UpdateUndoRedoMenu();
			UpdateWindowTitle();
		}

		/// <summary>
		/// Enablement rests on five facts: the commands-enabled flag, replay, an active edit room
		/// with a ready module, unsaved changes and an HDR module. For example, with the edit room
		/// active, the module ready, no changes, the flag false and no replay, Close, Save As and
		/// every export item except HDR are enabled, while Save stays off. HDR export also needs
		/// flag3.
		/// </summary>
		public void UpdateMenuState() {
			bool flag = app.AreCommandsEnabled();
			bool isReplaying = false;
			cHistoryPanel historyPanel = _HistoryPanel;
			
			if (historyPanel?.IsReplaying == true) {
				isReplaying = true;
			}
											    
			bool isEditRoom;
			bool flag2;
			bool flag3;
			bool hasChanges;
			// The edit room is queried only while it is active. Otherwise all four facts are false
			// and only room-independent items can be enabled.
			if (app.ActiveRoom == Room.Value2) {
				EditRoom editRoom = (EditRoom)app.GetRoom(Room.Value2);
				isEditRoom = true;
				flag2 = editRoom.IsModuleReady();
				hasChanges = editRoom.HasUnsavedChanges();
				flag3 = editRoom.IsHdrModule();
			}
			else {
				isEditRoom = false;
				flag2 = false;
				flag3 = false;
				hasChanges = false;
			}

			// During a replay every item except Exit is disabled.
			openToolStripMenuItem.Enabled = !isReplaying;
			closeToolStripMenuItem.Enabled = (!isReplaying && isEditRoom && flag2);
			saveToolStripMenuItem.Enabled = (!flag && !isReplaying && isEditRoom && flag2 && hasChanges);
			saveAsToolStripMenuItem.Enabled = (!flag && !isReplaying && isEditRoom && flag2);
			exportToolStripMenuItem.Enabled = (!flag && !isReplaying && isEditRoom && flag2);
			ExportToTiffToolStripMenuItem.Enabled = (!flag && !isReplaying && isEditRoom && flag2);
			ExportToJpegToolStripMenuItem.Enabled = (!flag && !isReplaying && isEditRoom && flag2);
			ExportToHDRToolStripMenuItem.Enabled = (!flag && !isReplaying && isEditRoom && flag2 && flag3);
			ExportToApp_ToolStripMenuItem.Enabled = (!flag && !isReplaying && isEditRoom && flag2);
			// Batch depends only on the flag and on replay, not on the active room.
			batchStripMenuItem.Enabled = (!flag && !isReplaying);
			exitToolStripMenuItem.Enabled = true;
			UpdateUndoRedoMenu();
			DisplayColorSpaceStripMenuItem.Enabled = !isReplaying;
			ExternalEditorPrefs_ToolStripMenuItem.Enabled = !isReplaying;
			LanguagePrefs_ToolStripMenuItem.Enabled = !isReplaying;
			browseWorkspaceToolStripMenuItem.Enabled = !isReplaying;
			editWorkspaceToolStripMenuItem.Enabled = !isReplaying;
			contentsHelpToolStripMenuItem.Enabled = !isReplaying;
			aboutToolStripMenuItem.Enabled = !isReplaying;
			BrowseRoomMenuItem.Enabled = !isReplaying;
			EditRoomMenuItem.Enabled = !isReplaying;
			
			// Relabels the external export item with the configured editor name, or the translated
			// fallback when no name is set.
			if (!String.IsNullOrEmpty(app.GetExternalEditorName()))
			{
				ExportToApp_ToolStripMenuItem.Text = String.Format( OloLocalize.Translations.@_("Export To {0}..."), app.GetExternalEditorName());
			}
			else {
				ExportToApp_ToolStripMenuItem.Text = OloLocalize.Translations.@_("Export To Unknown...");
			}
		}
		
		/// <summary>
		/// Builds "name - room part". With untranslated strings, the edit room with module "A" and
		/// unsaved changes gives "name - Edit - A*", the edit room without a module gives "name -
		/// Edit", and the browse room gives "name - Browse". Any other room throws. The module name
		/// and change state are read from the edit room even while browse is active.
		/// </summary>
		public void UpdateWindowTitle() {
			string text = String.Format("{0} - ", app.GetDisplayName());
			
			var editRoom = app.GetRoom( Room.Value2) as EditRoom;
			var moduleName = editRoom.GetModuleName();
			bool hasChanges = editRoom.HasUnsavedChanges();


			switch( app.ActiveRoom) {

				case Room.Value2:
				if (!String.IsNullOrEmpty(moduleName))
				{
					text += String.Format( OloLocalize.Translations.@_("Edit - {0}"), moduleName);
					if( hasChanges)	{
						text += "*";
					}
				}
				else
				{
					text += OloLocalize.Translations.@_("Edit");
				}
				break;
				
				case Room.Value1:
				    text += OloLocalize.Translations.@_("Browse");
				break;
				
				default:
					throw new InvalidOperationError( OloLocalize.Translations.InternalError, "Invalid Workshop number.", 1046, "XXXOLOWLmHYeUqpYDfCrOLOXXX", "Fri Nov 22 18:45:33 2019", "XXXOLOfRqFcSdFapIbfiDXzWLrUyXusFeUBoEJxyDpLxzlrvSoVzEfKKiRGgmOLOXXX");
			}
			Text = text;
		}

		private void BrowseRoomMenuItem_Click( object sender, System.EventArgs e)
		{
			SelectRoom( Room.Value1);
		}

		private void EditRoomMenuItem_Click( object sender, System.EventArgs e)
		{
			SelectRoom( Room.Value2);
		}

		/// <summary>
		/// The Tools entries select the same rooms as the two top-bar items.
		/// </summary>
		private void browseWorkspaceToolStripMenuItem_Click( object sender, System.EventArgs e)
		{
			SelectRoom( Room.Value1);
		}

		private void editWorkspaceToolStripMenuItem_Click( object sender, System.EventArgs e)
		{
			SelectRoom( Room.Value2);
		}

		/// <summary>
		/// Chooses the manual by UI language: French gives the "-fr" file and any other language,
		/// for example German, gives "-en". The path is built under the Manuals folder of the
		/// application directory, and any exception from Process.Start shows a warning naming that
		/// path.
		/// </summary>
		private void contentsHelpToolStripMenuItem_Click( object sender, System.EventArgs e)
		{
			UserPreferences userConfig = MainApplication.GetInstance().GetPreferences();
			string language;
			if (userConfig.GetUICulture().TwoLetterISOLanguageName.ToLowerInvariant() == "fr")
			{
				language = "-fr";
			}
			else
			{
				language = "-en";
			}
			string filename = ApplicationBase.GetAppDirectory() + "\\Manuals\\" + "Eclipse_HDR_PRO" + language + ".pdf";

			try
			{
				Process.Start(filename);
			}
			catch (Exception)
			{
				MessageDialog.ShowWarning( OloLocalize.Translations.@_("Cannot open user manual located at '{0}'.", filename), OloLocalize.Translations.@_("Error"));
			}
		
		}

		/// <summary>
		/// Sets the four room check marks, disables the Tools entry for the room already shown, and
		/// shows the edit tools panel only for Value2. An unknown room throws after both top-bar
		/// items have already been unchecked.
		/// </summary>
		private void SelectRoom( Room room)
		{
			BrowseRoomMenuItem.Checked = false;
			EditRoomMenuItem.Checked = false;
			
			switch( room) {
				
				case Room.Value2:
				BrowseRoomMenuItem.Checked = false;
				EditRoomMenuItem.Checked = true;
				browseWorkspaceToolStripMenuItem.Checked = false;
				editWorkspaceToolStripMenuItem.Checked = true;
				// When called from RefreshRoomPanels, UpdateMenuState runs afterwards and resets
				// both Tools entries' Enabled from the replay state alone.
				browseWorkspaceToolStripMenuItem.Enabled = true;
				editWorkspaceToolStripMenuItem.Enabled = false;
				break;
				
				case Room.Value1:
				BrowseRoomMenuItem.Checked = true;
				EditRoomMenuItem.Checked = false;
				browseWorkspaceToolStripMenuItem.Checked = true;
				editWorkspaceToolStripMenuItem.Checked = false;
				browseWorkspaceToolStripMenuItem.Enabled = false;
				editWorkspaceToolStripMenuItem.Enabled = true;
				break;

				default:
					throw new InvalidOperationError( OloLocalize.Translations.InternalError, "Invalid Workshop number.", 1334, "XXXOLOWLmHYeUqpYDfCrOLOXXX", "Fri Nov 22 18:45:33 2019", "XXXOLOQArplaiFGSxMKAlRMPadOfHYVkocRtaQLtZzEldCFRcEOubvkeqUJCzwEslVDnwieeOOOLOXXX");
			}
			// RefreshRoomPanels passes app.ActiveRoom itself, in which case nothing is assigned
			// here.
			if (app.ActiveRoom != room) {
				app.ActiveRoom = room;
			}
			EditRoomToolsContainerPanel.Visible = room == Room.Value2;
		}

		/// <summary>
		/// These file handlers cast the edit room without checking the active room. They rely on
		/// UpdateMenuState enabling their items only while the edit room is active with a ready
		/// module.
		/// </summary>
		private void saveAsToolStripMenuItem_Click( object sender, System.EventArgs e)
		{
			EditRoom room = (EditRoom) app.GetRoom( Room.Value2);
			room.SaveModuleAs();
		}

		private void ExportToTiffToolStripMenuItem_Click( object sender, System.EventArgs e)
		{
			EditRoom room = (EditRoom) app.GetRoom( Room.Value2);
			room.ExportToTiff();
		}
		
		private void ExportToJpegToolStripMenuItem_Click( object sender, System.EventArgs e)
		{
			EditRoom room = (EditRoom) app.GetRoom( Room.Value2);
			room.ExportToJpeg();
		}
		
		private void ExportToHDRToolStripMenuItem_Click( object sender, System.EventArgs e)
		{
			EditRoom room = (EditRoom) app.GetRoom( Room.Value2);
			room.ExportToHdr();
		}

		private void ExportToApp_ToolStripMenuItem_Click( object sender, System.EventArgs e)
		{
			MainApplication.LogEntry( "Export To", "External App");
			EditRoom editRoom = (EditRoom) app.GetRoom( Room.Value2);
			editRoom.ExportToExternalEditor();
		}

		/// <summary>
		/// Attached to the hosted room in RefreshRoomPanels and detached when that room is
		/// replaced.
		/// </summary>
		private void OnRoomChanged( object sender, System.EventArgs e)
		{
			UpdateUndoRedoMenu();
		}

		/// <summary>
		/// Undo and Redo are each enabled when the current room allows them and no replay runs. An
		/// enabled item shows the translated label, a space and the room's description, and a
		/// disabled item shows the plain label.
		/// </summary>
		private void UpdateUndoRedoMenu()
		{
			var currentRoom = app.GetCurrentRoom();
			var isReplaying = _HistoryPanel?.IsReplaying == true;

			undoToolStripMenuItem.Enabled = (!isReplaying && currentRoom.CanUndo());
			redoToolStripMenuItem.Enabled = (!isReplaying && currentRoom.CanRedo());

			if( undoToolStripMenuItem.Enabled) {
				undoToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|Edit", "&Undo") + " " + currentRoom.UndoDescription();
			}
			else {
				undoToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|Edit", "&Undo");
			}
			
			if( redoToolStripMenuItem.Enabled) {
				redoToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|Edit", "&Redo") + " " + currentRoom.RedoDescription();
			}
			else {
				redoToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|Edit", "&Redo");
			}
		}
		
		private void undoToolStripMenuItem_Click( object sender, System.EventArgs e)
		{
			// The replay state is checked again here, so the command does nothing while a replay
			// runs even if this handler is invoked.
			if( _HistoryPanel?.IsReplaying != true) {
				app.GetCurrentRoom().Undo();
			}
		}

		private void redoToolStripMenuItem_Click( object sender, System.EventArgs e)
		{
			if( _HistoryPanel?.IsReplaying != true) {
				app.GetCurrentRoom().Redo();
			}
		}

		private void DisplayColorSpaceStripMenuItem_Click( object sender, System.EventArgs e)
		{
			// The photo is redrawn only when EditDisplayColorProfile returns true.
			if( app.EditDisplayColorProfile()) {
				var editRoom = (EditRoom) app.GetRoom( Room.Value2);
				editRoom.RefreshPhoto();
			}
		}

		private void ExternalEditorPrefs_ToolStripMenuItem_Click( object sender, System.EventArgs e)
		{
            app.EditExternalEditorPreferences();
			// Recomputes the menus so the export label picks up a changed editor name.
			UpdateMenuState();
		}



		/// <summary>
		/// The form's Enabled follows the panel's replay state at the moment the event fires, and
		/// then the menus are recomputed.
		/// </summary>
		private void OnHistoryReplayFinished(object sender, EventArgs e)
		{			
			Enabled = !_HistoryPanel.IsReplaying;
			UpdateMenuState();
		}

		private void MainForm_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// Escape stops a running replay. Outside a replay the key is ignored here.
			if( _HistoryPanel?.IsReplaying == true && e.KeyCode == Keys.Escape) {
				_HistoryPanel.StopReplay();
			}
		}

		private void exitToolStripMenuItem_Click( object sender, System.EventArgs e)
		{
			Close();
		}

		private void closeToolStripMenuItem_Click( object sender, System.EventArgs e)
		{
			var editRoom = (EditRoom) app.GetRoom( Room.Value2);
			// The view switches to browse only when the module actually closes. If the close is
			// declined, the edit room stays selected.
			if( editRoom.TryCloseModule())
			{
				SelectRoom( Room.Value1);
			}
		}

		private void saveToolStripMenuItem_Click( object sender, System.EventArgs e)
		{
			EditRoom editRoom = (EditRoom) app.GetRoom( Room.Value2);
			editRoom.SaveModule();
		}

		private void aboutToolStripMenuItem_Click( object sender, System.EventArgs e)
		{
			var version = ApplicationBase.GetProductVersion();
			// The dialog is modal, and the using block disposes it once it closes.
			using( cAboutForm aboutForm = new cAboutForm( app.GetDisplayName(), version, false))
				aboutForm.ShowDialog();
		}

		private void batchStripMenuItem_Click( object sender, EventArgs e)
		{
			if( batchRunner == null) {
				// The runner is built once, with the progress control created in
				// InitializeRoomLayout, so it must not be reached before Shown.
				batchRunner = new BatchRunner(this, batchProgressControl);
			}
			batchRunner.StartBatch();
		}

	
		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
		}

		private void LanguagePrefs_ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			app.EditLanguagePreferences();
		}

		/// <summary>
		/// Only an actual change calls RefreshRoomPanels to collapse or expand Panel1, so repeating
		/// the same value does nothing.
		/// </summary>
		public void SetBatchProgressVisible(bool visible)
		{
			if (this.showBatchProgress != visible)
			{
				this.showBatchProgress = visible;
				this.RefreshRoomPanels();
			}
		}

		/// <summary>
		/// The dialog appears on every start until its checkbox is ticked. Preferences are saved
		/// only when the box differs from the stored value; for example, stored false with the box
		/// ticked stores true, and the next start skips the dialog.
		/// </summary>
		private void ShowGettingStarted()
		{
			UserPreferences userConfig = app.GetPreferences();
			if (!userConfig.GetHideGettingStarted())
			{
				var gettingStartedControl = new cBrowseGettingStartedControl();
				var dialog = new cOloDialog();
				dialog.SetButtons(DialogButtons.Value0);
				dialog.SetContent(gettingStartedControl);
				dialog.SetIcon(DialogIcon.Value2);
				dialog.SetMessage(OloLocalize.Translations.@_("How to create a new project:"));
				dialog.SetTitle(OloLocalize.Translations.@_("Getting started"));
				dialog.SetResizable(false);
				dialog.ShowDialog();
				if (userConfig.GetHideGettingStarted() != gettingStartedControl._DoNotShowAgainCheckBox.Checked)
				{
					userConfig.SetHideGettingStarted(gettingStartedControl._DoNotShowAgainCheckBox.Checked);
					app.SavePreferences();
				}
			}
		}
		
		/// <summary>
		/// Runs in the constructor before app is assigned. It replaces the designer texts with
		/// translations keyed by menu-path context plus the English text, while the two top-bar
		/// room items use the lookup without context. UpdateMenuState later replaces the external
		/// export label.
		/// </summary>
		private void LocalizeMenu()
		{
			this.fileToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu", "&File");
			this.openToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|File", "&Open...");
			this.closeToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|File", "Close");
			this.saveToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|File", "&Save");
			this.saveAsToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|File", "Save &As...");
			this.exportToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|File", "Export");
			this.ExportToTiffToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|File|Export", "To Tiff...");
			this.ExportToJpegToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|File|Export", "To Jpeg...");
			this.ExportToHDRToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|File|Export", "To HDR Image...");
			this.ExportToApp_ToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|File", "Export To Photoshop...");
			this.batchStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|File", "Batch...");
			this.exitToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|File", "E&xit");
			this.editToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu", "&Edit");
			this.undoToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|Edit", "&Undo");
			this.redoToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|Edit", "&Redo");
			this.DisplayColorSpaceStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|Edit", "Display Preferences...");
			this.ExternalEditorPrefs_ToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|Edit", "External Editor Preferences...");
			this.LanguagePrefs_ToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|Edit", "Language Preferences...");
			this.toolsToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu", "&Tools");
			this.browseWorkspaceToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|Tools", "&Browse");
			this.editWorkspaceToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|Tools", "&Edit");
			this.helpToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu", "&Help");
			this.contentsHelpToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|Help", "&Contents");
			this.aboutToolStripMenuItem.Text = OloLocalize.Translations._p("Main Menu|Help", "&About...");
			this.EditRoomMenuItem.Text = OloLocalize.Translations.@_("Edit");
			this.BrowseRoomMenuItem.Text = OloLocalize.Translations.@_("Browse");
		}

		/// <summary>
		/// Also reached from the constructor when construction fails. When disposing, the component
		/// container is released first, and the base dispose still runs in the finally block if
		/// that throws. The finalizer path only calls the base.
		/// </summary>
		protected override void Dispose( bool disposing)
		{
			if( disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose( true);
				}
			}
			else
			{
				base.Dispose( false);
			}
		}
	}
}

/*
 * Hosts one image project at a time (denoise, HDR or relight) in an editing room, with a preview,
 * a histogram, pixel readouts, history, presets and a tool column. BindModule confirms and
 * disposes any open project, then picks a Bind method by runtime type. That method wires renderer
 * callbacks, the preview, the histogram, the history timeline and the matching tool control, and
 * the Unbind methods undo the same steps. The fields currentModule and isModuleBound carry the
 * state between these calls. Controls stay disabled until the renderer reports level 0 processed.
 * Handlers that can fire off the UI thread re-post themselves with BeginInvoke.
 */
using OloLocalize;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Ui;
using App.Color;

namespace App.Presets
{
	internal partial class EditRoom : RoomControl
	{
		private MainApplication application;
		private ActionQueue actionQueue;
		private cImageToolBarControl imageToolBar;
		public PreviewPanel photoView;
		private HistogramView histogramPreview;
		private cProjectPresetPanel presetPanel;
		/// <summary>
		/// True only while OnPresetSelected applies a preset, so the history change that the preset
		/// causes does not clear the selection through ResetPresetSelection.
		/// </summary>
		private bool isApplyingPreset;
		private cTMToolsControl tmTools;
		private cRLToolsControl rlTools;
		private cANSToolsControl ansTools;
		/// <summary>
		/// Flipped by the toolbar's white-balance picker. While true, left clicks in the preview
		/// set the white point and the view is frozen.
		/// </summary>
		private bool isPickingWhiteBalance;
		/// <summary>
		/// The open project or null. It can stay non-null while unbound, because OnModuleProcessed
		/// unbinds a failed project without clearing this field.
		/// </summary>
		private ImageDocument currentModule;
		/// <summary>
		/// True between a Bind method and its matching Unbind. The Bind methods throw if it is
		/// already true, and the Unbind methods throw if it is false.
		/// </summary>
		private bool isModuleBound;
		/// <summary>
		/// Last mouse point over the preview in view coordinates. It is reused when a render
		/// finishes without the mouse moving.
		/// </summary>
		private Point lastMousePosition;
		private TableLayoutPanel Main_table;
		private TableLayoutPanel Photo_table;
		private Timer refreshTimer;
		private TableLayoutPanel Tools_TableLayoutPanel;
		private Panel Left_panel;
		public cHistoryPanel fHistoryPanel;
		private IContainer components;
		private Panel Tool_Scroll_panel;
		private Panel Tool_Panel;
		private SplitContainer HistoryPreset_SplitContainer;
		private Panel Preset_Panel;
		private cToolPanel cToolPanel1;
		private Label BInfoLabel;
		private Label GInfoLabel;
		private Label RInfoLabel;
		private Panel HistogramPanel;
		/// <summary>
		/// -1 means nothing is saved. Otherwise it holds the splitter distance from before a tool
		/// panel collapsed, so UpdateSplitter can restore it once both panels are expanded.
		/// </summary>
		private int savedSplitterDistance;

		/// <summary>
		/// The constructed flag is set only as the last step; if any earlier step throws, the
		/// finally block disposes the partly built control before the exception propagates.
		/// </summary>
		public EditRoom(MainApplication app)
		{
			bool constructed = false;
			try
			{
                InitializeComponent();
                LocalizeLabels();
                BackColor = ThemeColors.RoomBackColor;

                actionQueue = null;
                application = app;
                currentModule = null;
                isModuleBound = false;
                // Lets OnApplicationExit ask to close a dirty project and cancel the exit if the
                // user refuses.
                application.ExitHandlers.Subscribe(new VoidCallback(OnApplicationExit));


                {
                    cImageToolBarControl c = new cImageToolBarControl();
                    imageToolBar = c;
                    c.Dock = DockStyle.Fill;
                    imageToolBar.AddZoomCheckedChanged(new EventHandler(OnZoomCheckedChanged));
                    imageToolBar.AddRotate270Clicked(new EventHandler(OnRotate270Clicked));
                    imageToolBar.AddRotate90Clicked(new EventHandler(OnRotate90Clicked));
                    imageToolBar.AddFlipXClicked(new EventHandler(OnFlipXClicked));
                    imageToolBar.AddFlipYClicked(new EventHandler(OnFlipYClicked));
                    imageToolBar.Bench_button.Click += new EventHandler(OnBenchClicked);
                    imageToolBar.Crash_button.Click += new EventHandler(OnCrashClicked);
                    imageToolBar.MemTracker_Button.Click += new EventHandler(OnMemTrackerClicked);
                    imageToolBar.GCCollect_Button.Click += new EventHandler(OnGcCollectClicked);
                    imageToolBar.AddWhiteBalancePickerCheckedChanged(new EventHandler(OnWhiteBalancePickerChanged));
                    imageToolBar.BackColor = ThemeColors.MenuBackColor;
                }

                // The toolbar is placed in the main window's container, not in this control. Clear
                // drops whatever that container held before.
                application.mainWindow.EditRoomToolsContainerPanel.Controls.Clear();
                application.mainWindow.EditRoomToolsContainerPanel.Controls.Add(imageToolBar);
                {
                    PreviewPanel c = new PreviewPanel(application.mainWindow);
                    photoView = c;
                    c.Dock = DockStyle.Fill;
                    photoView.Location = new Point(0, 38);
                    photoView.Margin = new Padding(0);
                    photoView.MouseMove += new MouseEventHandler(photoView_MouseMove);
                    photoView.MouseClick += new MouseEventHandler(photoView_MouseClick);
                    photoView.ViewMoved += new EventHandler(OnViewMoved);
                    photoView.ViewReset += new EventHandler(OnViewReset);
                    // Row 0 of Photo_table has absolute height 0, so the preview in row 1 takes
                    // the full height.
                    Photo_table.Controls.Add(photoView, 0, 1);
                    isApplyingPreset = false;
                    photoView.AllowDrop = true;
                    photoView.DragDrop += new DragEventHandler(photoView_DragDrop);
                    photoView.DragEnter += new DragEventHandler(photoView_DragEnter);
                }

                {
                    histogramPreview = new HistogramView();
                    histogramPreview.Size = LayoutHelper.ScaleSize(this, new Size(256, 100));
                    histogramPreview.Margin = new Padding(0);
                    histogramPreview.Dock = DockStyle.Fill;
                    HistogramPanel.Controls.Add(histogramPreview);
                    histogramPreview.PerformLayout();
                }
                // A finished history replay switches the preview to full view.
                fHistoryPanel.ReplayFinished += new EventHandler(OnReplayFinished);
                tmTools = new cTMToolsControl();
                rlTools = new cRLToolsControl();
                ansTools = new cANSToolsControl();


                cProjectPresetPanel a = new cProjectPresetPanel();
                presetPanel = a;
                Preset_Panel.Controls.Add(a);
                presetPanel.Dock = DockStyle.Fill;
                presetPanel.fPresetControl.SetPresets(application.GetPresetManager());
                presetPanel.fPresetControl.SetCanEdit(true);
                // Only BindHdr enables the preset panel, and UnbindHdr disables it again.
                presetPanel.Enabled = false;


                // The preset half stays hidden until an HDR project is bound.
                HistoryPreset_SplitContainer.Panel1Collapsed = true;
                Tools_TableLayoutPanel.BackColor = ThemeColors.ToolColumnBackColor;
                // The minimum sizes equal the header heights, so a collapsed tool panel can shrink
                // to just its header.
                HistoryPreset_SplitContainer.Panel1MinSize = presetPanel.fToolPanel.GetHeaderHeight();
                HistoryPreset_SplitContainer.Panel2MinSize = fHistoryPanel.fToolPanel.GetHeaderHeight();
                savedSplitterDistance = -1;
                presetPanel.fToolPanel.AddToggled(new EventHandler(OnToolPanelToggled));
                // Collapsing or expanding either panel recomputes the splitter through
                // UpdateSplitter.
                fHistoryPanel.fToolPanel.AddToggled(new EventHandler(OnToolPanelToggled));



				// No project is bound yet, so the tool areas start disabled. The preview itself
				// stays enabled, which keeps drag and drop working.
				DisableControls();
				isPickingWhiteBalance = false;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					Dispose(true);
				}
			}
		}
        /// <summary>
        /// Disposes the designer container, which also owns refreshTimer.
        /// </summary>
        void DisposeComponents()
        {
            IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }

		/// <summary>
		/// Builds a three-column layout: a 206-pixel history and preset column, a fill column with
		/// the photo, and a 308-pixel tool column. The tool column holds the Info panel with the
		/// histogram and the R, G and B labels above a scrolling tool area.
		/// </summary>
		private void InitializeComponent()
		{
            components = new Container();

			this.Main_table = new TableLayoutPanel();
			this.Photo_table = new TableLayoutPanel();
			this.HistoryPreset_SplitContainer = new System.Windows.Forms.SplitContainer();
			this.Preset_Panel = new System.Windows.Forms.Panel();
			this.Left_panel = new System.Windows.Forms.Panel();
			this.fHistoryPanel = new cHistoryPanel();
			this.Tools_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.Tool_Scroll_panel = new System.Windows.Forms.Panel();
			this.Tool_Panel = new System.Windows.Forms.Panel();
			this.cToolPanel1 = new App.Ui.cToolPanel();
			this.HistogramPanel = new System.Windows.Forms.Panel();
			this.BInfoLabel = new System.Windows.Forms.Label();
			this.GInfoLabel = new System.Windows.Forms.Label();
            this.RInfoLabel = new System.Windows.Forms.Label();

            this.refreshTimer = new System.Windows.Forms.Timer(this.components);

			this.Main_table.SuspendLayout();
			this.HistoryPreset_SplitContainer.Panel1.SuspendLayout();
			this.HistoryPreset_SplitContainer.Panel2.SuspendLayout();
			this.HistoryPreset_SplitContainer.SuspendLayout();
            this.Left_panel.SuspendLayout();
			this.Tools_TableLayoutPanel.SuspendLayout();
            this.Tool_Scroll_panel.SuspendLayout();
			this.cToolPanel1.GetContent().SuspendLayout();
            this.cToolPanel1.SuspendLayout();
			this.SuspendLayout();


			// 
			// Main_table
			// 
			this.Main_table.ColumnCount = 3;
            this.Main_table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 206f));
            this.Main_table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.Main_table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 308f));

			this.Main_table.Controls.Add(this.Photo_table, 1, 0);
            this.Main_table.Controls.Add(this.HistoryPreset_SplitContainer, 0, 0);
            this.Main_table.Controls.Add(this.Tools_TableLayoutPanel, 2, 0);
            this.Main_table.Dock = DockStyle.Fill;
			this.Main_table.Location = new Point(0, 0);
            this.Main_table.Margin = new Padding(0);
			this.Main_table.Name = "Main_table";
            this.Main_table.RowCount = 1;
            this.Main_table.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.Main_table.Size = new Size(793, 514);
			this.Main_table.TabIndex = 2;
			// 
			// Photo_table
			// 
			this.Photo_table.BackColor = System.Drawing.Color.DimGray;
			this.Photo_table.ColumnCount = 1;
			this.Photo_table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			this.Photo_table.Dock = DockStyle.Fill;
            this.Photo_table.Location = new Point(206, 0);
            this.Photo_table.Margin = new Padding(0);
            this.Photo_table.Name = "Photo_table";
			this.Photo_table.RowCount = 2;
			this.Photo_table.RowStyles.Add(new RowStyle(SizeType.Absolute, 0f));
			this.Photo_table.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.Photo_table.Size = new Size(279, 514);
			this.Photo_table.TabIndex = 0;
			// 
			// HistoryPreset_SplitContainer
			// 
            this.HistoryPreset_SplitContainer.BackColor = System.Drawing.Color.FromArgb(26, 165, 245);
            this.HistoryPreset_SplitContainer.Dock = DockStyle.Fill;
            this.HistoryPreset_SplitContainer.Location = new Point(0, 0);
            this.HistoryPreset_SplitContainer.Margin = new Padding(0);
            this.HistoryPreset_SplitContainer.Name = "HistoryPreset_SplitContainer";
            this.HistoryPreset_SplitContainer.Orientation = Orientation.Horizontal;
            // 
            // HistoryPreset_SplitContainer.Panel1
            // 
            this.HistoryPreset_SplitContainer.Panel1.Controls.Add(this.Preset_Panel);
            this.HistoryPreset_SplitContainer.Panel1MinSize = 150;
            // 
            // HistoryPreset_SplitContainer.Panel2
            // 
            this.HistoryPreset_SplitContainer.Panel2.Controls.Add(this.Left_panel);
            this.HistoryPreset_SplitContainer.Panel2MinSize = 150;
            this.HistoryPreset_SplitContainer.Size = new Size(206, 514);
            this.HistoryPreset_SplitContainer.SplitterDistance = 335;
            this.HistoryPreset_SplitContainer.SplitterWidth = 3;
            this.HistoryPreset_SplitContainer.TabIndex = 2;
            this.HistoryPreset_SplitContainer.DoubleClick += new EventHandler(HistoryPreset_SplitContainer_DoubleClick);
            // 
            // Preset_Panel
            // 
            this.Preset_Panel.BackColor = System.Drawing.Color.FromArgb(53, 53, 53);
            this.Preset_Panel.Dock = DockStyle.Fill;
            this.Preset_Panel.Location = new Point(0, 0);
            this.Preset_Panel.Margin = new Padding(0);
            this.Preset_Panel.Name = "Preset_Panel";
            this.Preset_Panel.Size = new Size(206, 335);
            this.Preset_Panel.TabIndex = 0;
            // 
            // Left_panel
            // 
            this.Left_panel.AutoScroll = true;
            this.Left_panel.BackColor = System.Drawing.Color.FromArgb(53, 53, 53);
            this.Left_panel.Controls.Add(this.fHistoryPanel);
            this.Left_panel.Dock = DockStyle.Fill;
            this.Left_panel.Location = new Point(0, 0);
            this.Left_panel.Margin = new Padding(0);
            this.Left_panel.Name = "Left_panel";
            this.Left_panel.Size = new Size(206, 176);
            this.Left_panel.TabIndex = 2;
            // 
            // fHistoryPanel
            // 
            this.fHistoryPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.fHistoryPanel.BackColor = System.Drawing.Color.FromArgb(53, 53, 53);
            this.fHistoryPanel.Dock = DockStyle.Fill;
            this.fHistoryPanel.Location = new Point(0, 0);
            this.fHistoryPanel.Margin = new Padding(0);
            this.fHistoryPanel.Name = "fHistoryPanel";
            this.fHistoryPanel.Size = new Size(206, 176);
            this.fHistoryPanel.TabIndex = 0;
            // 
            // Tools_TableLayoutPanel
            // 
            this.Tools_TableLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.Tools_TableLayoutPanel.BackColor = System.Drawing.Color.FromArgb(53, 53, 53);
            this.Tools_TableLayoutPanel.ColumnCount = 1;
            this.Tools_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.Tools_TableLayoutPanel.Controls.Add(this.Tool_Scroll_panel, 0, 1);
            this.Tools_TableLayoutPanel.Controls.Add(this.cToolPanel1, 0, 0);
            this.Tools_TableLayoutPanel.ForeColor = SystemColors.ControlText;
            this.Tools_TableLayoutPanel.Location = new Point(485, 0);
            this.Tools_TableLayoutPanel.Margin = new Padding(0);
            this.Tools_TableLayoutPanel.Name = "Tools_TableLayoutPanel";
            this.Tools_TableLayoutPanel.RowCount = 2;
            this.Tools_TableLayoutPanel.RowStyles.Add(new RowStyle());
            this.Tools_TableLayoutPanel.RowStyles.Add(new RowStyle());
            this.Tools_TableLayoutPanel.Size = new Size(308, 514);
            this.Tools_TableLayoutPanel.TabIndex = 1;
            // 
            // Tool_Scroll_panel
            // 
            this.Tool_Scroll_panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.Tool_Scroll_panel.AutoScroll = true;
            this.Tool_Scroll_panel.Controls.Add(this.Tool_Panel);
            this.Tool_Scroll_panel.Location = new Point(0, 169);
            this.Tool_Scroll_panel.Margin = new Padding(0);
            this.Tool_Scroll_panel.Name = "Tool_Scroll_panel";
            this.Tool_Scroll_panel.Size = new Size(308, 345);
            this.Tool_Scroll_panel.TabIndex = 3;
            // 
            // Tool_Panel
            // 
            this.Tool_Panel.AutoSize = true;
            this.Tool_Panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Tool_Panel.Location = new Point(0, 0);
            this.Tool_Panel.Margin = new Padding(0);
            this.Tool_Panel.MinimumSize = new Size(289, 180);
            this.Tool_Panel.Name = "Tool_Panel";
            this.Tool_Panel.Size = new Size(289, 180);
            this.Tool_Panel.TabIndex = 0;
            // 
            // cToolPanel1
            // 
            this.cToolPanel1.SetCollapsed(false);
            this.cToolPanel1.GetContent().SetBottomPadding(16);
            this.cToolPanel1.GetContent().Controls.Add(this.HistogramPanel);
            this.cToolPanel1.GetContent().Controls.Add(this.BInfoLabel);
            this.cToolPanel1.GetContent().Controls.Add(this.GInfoLabel);
            this.cToolPanel1.GetContent().Controls.Add(this.RInfoLabel);
            this.cToolPanel1.GetContent().Font = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.cToolPanel1.GetContent().SetLeftPadding(16);
            this.cToolPanel1.GetContent().Margin = new Padding(0);
            this.cToolPanel1.GetContent().Name = "fPanel1";
            this.cToolPanel1.GetContent().SetRightPadding(16);
            this.cToolPanel1.GetContent().TabIndex = 1;
            this.cToolPanel1.GetContent().SetTopPadding(16);
            this.cToolPanel1.SetTitle("Info");
            this.cToolPanel1.SetShowImage(false);
            this.cToolPanel1.SetExpandedImage(null);
            this.cToolPanel1.SetCollapsedImage(null);
            this.cToolPanel1.Location = new Point(0, 0);
            this.cToolPanel1.Margin = new Padding(0);
            this.cToolPanel1.Name = "cToolPanel1";
            this.cToolPanel1.SetExpandedSize(new Size(306, 169));
            this.cToolPanel1.TabIndex = 4;
            this.cToolPanel1.Text = "cToolPanel21";
            // 
            // HistogramPanel
            // 
            this.HistogramPanel.BorderStyle = BorderStyle.FixedSingle;
            this.HistogramPanel.Location = new Point(25, 7);
            this.HistogramPanel.Name = "HistogramPanel";
            this.HistogramPanel.Size = new Size(258, 102);
            this.HistogramPanel.TabIndex = 9;
            // 
            // BInfoLabel
            // 
            this.BInfoLabel.Location = new Point(183, 114);
            this.BInfoLabel.Name = "BInfoLabel";
            this.BInfoLabel.Size = new Size(52, 13);
            this.BInfoLabel.TabIndex = 8;
            this.BInfoLabel.Text = "B: ";
            // 
            // GInfoLabel
            // 
            this.GInfoLabel.Location = new Point(126, 114);
            this.GInfoLabel.Name = "GInfoLabel";
            this.GInfoLabel.Size = new Size(52, 13);
            this.GInfoLabel.TabIndex = 7;
            this.GInfoLabel.Text = "G: ";
            // 
            // RInfoLabel
            // 
            this.RInfoLabel.Location = new Point(69, 114);
            this.RInfoLabel.Name = "RInfoLabel";
            this.RInfoLabel.Size = new Size(52, 13);
            this.RInfoLabel.TabIndex = 6;
            this.RInfoLabel.Text = "R: ";
            // 
            // EditRoom
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.Main_table);
            this.Margin = new Padding(0);
            this.Name = "EditRoom";
            this.Size = new Size(793, 514);
            this.Layout += new LayoutEventHandler(this.EditRoom_Layout);
            this.ParentChanged += new EventHandler(this.EditRoom_ParentChanged);
            this.Main_table.ResumeLayout(false);
            this.HistoryPreset_SplitContainer.Panel1.ResumeLayout(false);
            this.HistoryPreset_SplitContainer.Panel2.ResumeLayout(false);
            this.HistoryPreset_SplitContainer.ResumeLayout(false);
            this.Left_panel.ResumeLayout(false);
            this.Tools_TableLayoutPanel.ResumeLayout(false);
            this.Tool_Scroll_panel.ResumeLayout(false);
            this.Tool_Scroll_panel.PerformLayout();
            this.cToolPanel1.GetContent().ResumeLayout(false);
            this.cToolPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
		}

		/// <summary>
		/// On exit a dirty project switches the active room first so the user sees what the close
		/// prompt is about. If the user refuses to close, the exit is cancelled and the
		/// project stays bound.
		/// </summary>
		private void OnApplicationExit()
		{
			try
			{
                if (currentModule != null)
                {
					if (currentModule.IsDirty)
					{
						// Switches the active room before ConfirmClose asks about a dirty project.
						application.ActiveRoom = Room.Value2;
					}
					if (!currentModule.ConfirmClose())
					{
						// The project stays bound and undisposed, and the application keeps
						// running.
						application.CancelExit();
					}
					else
					{
						// A project that failed preprocessing is already unbound, so Unbind would
						// throw if called again.
						if (isModuleBound)
						{
							UnbindModule();
						}
						ImageDocument module = currentModule;
						if (module != null)
						{
							((IDisposable)module).Dispose();
						}
						currentModule = null;
					}
				}
			}
            catch (Exception ex)
            {
                // Any failure while exiting is rethrown as an AppException, with the original kept
                // as the inner exception.
                throw new AppException(Translations.InternalError, "Error during application exit.", ex, 557, "XXXOLOVfDLonFlASdOiOfpstQTkumbAlpuaPHSTzdeSCAxRJOOJDRefRqvxbpemgWEFtZPOLOXXX", "Fri Nov 15 15:36:45 2019", "XXXOLOFwTPECgslulcfHZkyvavjUMMLhsmAkTdEttYfxFrLMGoqzYfWoAqQqaGSsOLOXXX");
            }
		}


		/// <summary>
		/// Greys out the history and preset column, the image toolbar and the tool column.
		/// </summary>
		private void DisableControls()
		{
			HistoryPreset_SplitContainer.Enabled = false;
            imageToolBar.Enabled = false;
			Tools_TableLayoutPanel.Enabled = false;
		}

		/// <summary>
		/// Called from OnModuleProcessed once level 0 has processed without failure.
		/// </summary>
		private void EnableControls()
		{
			HistoryPreset_SplitContainer.Enabled = true;
            imageToolBar.Enabled = true;
			Tools_TableLayoutPanel.Enabled = true;
		}

		/// <summary>
		/// Binds a denoise project and shows ansTools. The U1 attribute marshals the bool as one
		/// byte. It throws if a project is already bound, and otherwise always returns true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
        private bool BindDenoise(DenoiseProject denoiseProject)
		{
			if (isModuleBound)
			{
				throw new InvalidOperationError(Translations.InternalError, "Cannot Bind, a module is already bound.", 786, "XXXOLOVfDLonFlASdOiOfpstQTkumbAlpuaPHSTzdeSCAxRJOOJDRefRqvxbpemgWEFtZPOLOXXX", "Fri Nov 15 15:36:45 2019", "XXXOLOSzVRCFchHJMSJZCXEXzFGNujmICDUvrTuoBxNDpUoGtIzDvvHScykkmUtgNvOHULCTtQbshRtnFOLOXXX");
			}
			currentModule = denoiseProject;
			// A change on level 0 runs OnModuleProcessed, which enables the controls or reports a
			// preprocessing failure.
			denoiseProject.Engine.GetLevel(0).AddChanged(new EventHandler(OnModuleProcessed));
			// Progress on levels 0 and 1 refreshes the pixel readout under the mouse.
			denoiseProject.Engine.AddRenderProgressHandler(0, new VoidCallback(OnRenderUpdated));
			denoiseProject.Engine.AddRenderProgressHandler(1, new VoidCallback(OnRenderUpdated));
			ShowToolControl(ansTools);
			denoiseProject.RenderGate = photoView;
			photoView.SetImageSource(denoiseProject.Engine);
			histogramPreview.SetRenderer(denoiseProject.Engine);
			fHistoryPanel.SetTimeline(denoiseProject.GetHistory());
			ansTools.Bind(denoiseProject);
			denoiseProject.UndoStack.AddChangedHandler(new EventHandler(OnHistoryChanged));
			denoiseProject.DirtyChanged += new EventHandler(OnModuleDirtyChanged);
			denoiseProject.FileLoaded += new EventHandler(OnModuleFileLoaded);

			// The menu and window title are updated here to reflect the new document.
			application.mainWindow.UpdateMenuState();
			application.mainWindow.UpdateWindowTitle();
			// The flag is set last, so a throw in an earlier step leaves it false.
			isModuleBound = true;
			return true;
		}
		/// <summary>
		/// Same wiring as BindDenoise with tmTools. HDR is the only project type that also enables
		/// the preset panel and shows the preset half of the split.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
        private bool BindHdr(HdrProject hdrProject)
		{
			if (isModuleBound)
			{
				throw new InvalidOperationError(Translations.InternalError, "Cannot Bind, a module is already bound.", 713, "XXXOLOVfDLonFlASdOiOfpstQTkumbAlpuaPHSTzdeSCAxRJOOJDRefRqvxbpemgWEFtZPOLOXXX", "Fri Nov 15 15:36:45 2019", "XXXOLOCcgTNWKgQmnBdhkBkVFrVuIzaFJrygEuRsCpDpbjcMQvFxebBNicaoWHSnXQvwTLwNxweQgGaeaOLOXXX");
			}
			currentModule = hdrProject;
			hdrProject.Engine.GetLevel(0).AddChanged(new EventHandler(OnModuleProcessed));
			hdrProject.Engine.AddRenderProgressHandler(0, new VoidCallback(OnRenderUpdated));
			hdrProject.Engine.AddRenderProgressHandler(1, new VoidCallback(OnRenderUpdated));
			ShowToolControl(tmTools);
			hdrProject.RenderGate = photoView;
			photoView.SetImageSource(hdrProject.Engine);
			histogramPreview.SetRenderer(hdrProject.Engine);
			fHistoryPanel.SetTimeline(hdrProject.GetHistory());
			tmTools.Bind(hdrProject);
			hdrProject.UndoStack.AddChangedHandler(new EventHandler(OnHistoryChanged));
			hdrProject.DirtyChanged += new EventHandler(OnModuleDirtyChanged);
			hdrProject.FileLoaded += new EventHandler(OnModuleFileLoaded);
			presetPanel.Enabled = true;
			presetPanel.fPresetControl.ResetPresetView();
            HistoryPreset_SplitContainer.Panel1Collapsed = false;
            // Runs after Panel1 is uncollapsed, because UpdateSplitter returns at once while
            // Panel1 is collapsed.
            UpdateSplitter();
			// These three preset handlers are removed again in UnbindHdr.
			presetPanel.Add_Button.Click += new EventHandler(OnAddPresetClicked);
			presetPanel.fPresetControl.AddSelectionChanged(new EventHandler(OnPresetSelected));
			presetPanel.fPresetControl.AddContextChanged(new EventHandler(OnPresetContextChanged));

			application.mainWindow.UpdateMenuState();
			application.mainWindow.UpdateWindowTitle();
			isModuleBound = true;
			return true;
		}

        /// <summary>
        /// Same wiring as BindDenoise with rlTools, using the project's Renderer in place of
        /// Engine.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool BindRelight(RelightProject relightProject)
		{
			if (isModuleBound)
			{
				throw new InvalidOperationError(Translations.InternalError, "Cannot Bind, a module is already bound.", 657, "XXXOLOVfDLonFlASdOiOfpstQTkumbAlpuaPHSTzdeSCAxRJOOJDRefRqvxbpemgWEFtZPOLOXXX", "Fri Nov 15 15:36:45 2019", "XXXOLODHiuNRXGDLNWoVUIeYphrVLNOYSRjICitqcWtyPigtIlDyisoJfhTgsBYHwCaVpFNKYblAGlhgOLOXXX");
			}
			currentModule = relightProject;
			relightProject.Renderer.GetLevel(0).AddChanged(new EventHandler(OnModuleProcessed));
			relightProject.Renderer.AddRenderProgressHandler(0, new VoidCallback(OnRenderUpdated));
			relightProject.Renderer.AddRenderProgressHandler(1, new VoidCallback(OnRenderUpdated));
			ShowToolControl(rlTools);
			relightProject.RenderGate = photoView;
			photoView.SetImageSource(relightProject.Renderer);
			histogramPreview.SetRenderer(relightProject.Renderer);
			fHistoryPanel.SetTimeline(relightProject.GetHistory());
			rlTools.Bind(relightProject);
			relightProject.UndoStack.AddChangedHandler(new EventHandler(OnHistoryChanged));
			relightProject.DirtyChanged += new EventHandler(OnModuleDirtyChanged);
			relightProject.FileLoaded += new EventHandler(OnModuleFileLoaded);

			application.mainWindow.UpdateMenuState();
			application.mainWindow.UpdateWindowTitle();
			isModuleBound = true;
			return true;
		}
		/// <summary>
		/// Returns false if an equivalent document is already open or the user refuses to close the
		/// current one; the current project then stays as it is. Otherwise the old project is
		/// unbound and disposed, and the new one is bound. A document of none of the three types
		/// returns false after the old one has already been closed.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
        public bool BindModule(ImageDocument document)
		{
			RelightProject relightProject;
			HdrProject hdrProject;
			DenoiseProject denoiseProject;
			ImageDocument current = currentModule;
			if (current != null)
			{
				if (current.IsEquivalentTo(document))
				{
					return false;
				}
				if (!currentModule.ConfirmClose())
				{
					return false;
				}
				if (isModuleBound)
				{
					UnbindModule();
				}
				IDisposable disposable = currentModule;
				if (disposable != null)
				{
					disposable.Dispose();
				}
				currentModule = null;
				// Runs after the old project is disposed and before the new one loads.
				GC.Collect();
			}
			MainApplication instance = MainApplication.GetInstance();
			photoView.hasBackgroundTexture = instance.AreCommandsEnabled();
			// Controls stay disabled until OnModuleProcessed reports the new project ready.
			DisableControls();
			denoiseProject = (document as DenoiseProject);
			hdrProject = (document as HdrProject);
			relightProject = (document as RelightProject);
			// Denoise is tested first, so a document that casts to more than one project type is
			// bound as denoise.
			if (denoiseProject != null)
			{
				return BindDenoise(denoiseProject);
			}
			if (hdrProject != null)
			{
				return BindHdr(hdrProject);
			}
			return relightProject != null && BindRelight(relightProject);
		}
		/// <summary>
		/// Mirrors BindRelight step for step: detaches callbacks, preview, histogram, history and
		/// tools, then clears the bound flag.
		/// </summary>
		private void UnbindRelight(RelightProject relightProject)
		{
			if (!isModuleBound)
			{
				throw new InvalidOperationError(Translations.InternalError, "Cannot Unbind, no module is bound.", 942, "XXXOLOVfDLonFlASdOiOfpstQTkumbAlpuaPHSTzdeSCAxRJOOJDRefRqvxbpemgWEFtZPOLOXXX", "Fri Nov 15 15:36:45 2019", "XXXOLOyGHlocAqBUbxlLTwdhspmPaywhgzRtRgbnrqKiNthkSpcDFVMdIEpjjEoUDmQpbdbBFbOLOXXX");
			}
			// New delegates still remove the handlers added in BindRelight, because delegate
			// equality compares target and method.
			relightProject.Renderer.GetLevel(0).RemoveChanged(new EventHandler(OnModuleProcessed));
			relightProject.Renderer.RemoveRenderProgressHandler(0, new VoidCallback(OnRenderUpdated));
			relightProject.Renderer.RemoveRenderProgressHandler(1, new VoidCallback(OnRenderUpdated));

			relightProject.RenderGate = null;
			photoView.SetImageSource(null);
			histogramPreview.SetRenderer(null);
			fHistoryPanel.SetTimeline(null);
			rlTools.Unbind();
			relightProject.UndoStack.RemoveChangedHandler(new EventHandler(OnHistoryChanged));
			relightProject.DirtyChanged -= new EventHandler(OnModuleDirtyChanged);
			relightProject.FileLoaded -= new EventHandler(OnModuleFileLoaded);

			isModuleBound = false;
		}
		/// <summary>
		/// Besides the common steps, it removes the preset handlers, disables and hides the preset
		/// panel, and clears any preset selection.
		/// </summary>
		private void UnbindHdr(HdrProject hdrProject)
		{
			if (!isModuleBound)
			{
				throw new InvalidOperationError(Translations.InternalError, "Cannot Unbind, no module is bound.", 899, "XXXOLOVfDLonFlASdOiOfpstQTkumbAlpuaPHSTzdeSCAxRJOOJDRefRqvxbpemgWEFtZPOLOXXX", "Fri Nov 15 15:36:45 2019", "XXXOLOXIsQnQCEbiWdaaOLAAAuTRRxAkhkNIGbTkEERNDHFnTwVipiUKVxRVZSQHYaBArcPNVsEOLOXXX");
			}
			hdrProject.Engine.GetLevel(0).RemoveChanged(new EventHandler(OnModuleProcessed));
			hdrProject.Engine.RemoveRenderProgressHandler(0, new VoidCallback(OnRenderUpdated));
			hdrProject.Engine.RemoveRenderProgressHandler(1, new VoidCallback(OnRenderUpdated));

			hdrProject.RenderGate = null;
			photoView.SetImageSource(null);
			histogramPreview.SetRenderer(null);
			fHistoryPanel.SetTimeline(null);
			tmTools.Unbind();
			hdrProject.UndoStack.RemoveChangedHandler(new EventHandler(OnHistoryChanged));
			hdrProject.DirtyChanged -= new EventHandler(OnModuleDirtyChanged);
			hdrProject.FileLoaded -= new EventHandler(OnModuleFileLoaded);
			presetPanel.Add_Button.Click -= new EventHandler(OnAddPresetClicked);
			presetPanel.fPresetControl.RemoveSelectionChanged(new EventHandler(OnPresetSelected));
			presetPanel.fPresetControl.RemoveContextChanged(new EventHandler(OnPresetContextChanged));
			presetPanel.Enabled = false;
            HistoryPreset_SplitContainer.Panel1Collapsed = true;
            ResetPresetSelection();

            isModuleBound = false;
		}
		private void UnbindDenoise(DenoiseProject denoiseProject)
		{
			if (!isModuleBound)
			{
				throw new InvalidOperationError(Translations.InternalError, "Cannot Unbind, no module is bound.", 863, "XXXOLOVfDLonFlASdOiOfpstQTkumbAlpuaPHSTzdeSCAxRJOOJDRefRqvxbpemgWEFtZPOLOXXX", "Fri Nov 15 15:36:45 2019", "XXXOLOHEeNYfhREwLZrDasTlPIyBwirRWnfDfRHbHqpsjvFTRdnEpUcjluzealbjiWKilwFEJILOLOXXX");
			}
			denoiseProject.Engine.GetLevel(0).RemoveChanged(new EventHandler(OnModuleProcessed));
			denoiseProject.Engine.RemoveRenderProgressHandler(0, new VoidCallback(OnRenderUpdated));
			denoiseProject.Engine.RemoveRenderProgressHandler(1, new VoidCallback(OnRenderUpdated));
			denoiseProject.RenderGate = null;
			photoView.SetImageSource(null);
			histogramPreview.SetRenderer(null);
			fHistoryPanel.SetTimeline(null);
			ansTools.Unbind();
			denoiseProject.UndoStack.RemoveChangedHandler(new EventHandler(OnHistoryChanged));
			denoiseProject.DirtyChanged -= new EventHandler(OnModuleDirtyChanged);
			denoiseProject.FileLoaded -= new EventHandler(OnModuleFileLoaded);

			isModuleBound = false;
		}
		/// <summary>
		/// Uses the same type order as BindModule. A null or unknown currentModule reaches the
		/// throw.
		/// </summary>
		private void UnbindModule()
		{
            ImageDocument module = currentModule;
			RelightProject relightProject;
			HdrProject hdrProject;
			DenoiseProject denoiseProject;
			denoiseProject = (module as DenoiseProject);
			hdrProject = (module as HdrProject);
			relightProject = (module as RelightProject);
			if (denoiseProject != null)
			{
				UnbindDenoise(denoiseProject);
				return;
			}
			if (hdrProject != null)
			{
				UnbindHdr(hdrProject);
				return;
			}
			if (relightProject != null)
			{
				UnbindRelight(relightProject);
				return;
			}
			throw new InvalidOperationError(Translations.InternalError, "Cannot Unbind an unknown module type.", 854, "XXXOLOVfDLonFlASdOiOfpstQTkumbAlpuaPHSTzdeSCAxRJOOJDRefRqvxbpemgWEFtZPOLOXXX", "Fri Nov 15 15:36:45 2019", "XXXOLOOIoGvBwxuqcVqtoTEOoLETDjeceIORLkDBfghyHKGXhkGqOLOXXX");
		}
		/// <summary>
		/// Tool_Panel holds at most one tool control. For example, with tmTools shown, binding a
		/// denoise project removes tmTools and adds ansTools, while binding another HDR project
		/// leaves tmTools in place.
		/// </summary>
		private void ShowToolControl(Control toolControl)
		{
			Control currentControl = null;
			if (Tool_Panel.Controls.Count == 1)
			{
				currentControl = Tool_Panel.Controls[0];
			}
			if (currentControl != toolControl)
			{
				if (Tool_Panel.Controls.Count == 1)
				{
					Tool_Panel.Controls.RemoveAt(0);
				}
				Tool_Panel.Controls.Add(toolControl);
			}
		}

		/// <summary>
		/// RefreshState only does work when NeedsRefresh is true. RaiseRoomChanged lets listeners
		/// update undo state. A history change made outside a preset apply also clears the preset
		/// selection.
		/// </summary>
		private void OnHistoryChanged(object sender, EventArgs e)
		{
			RefreshState();
			RaiseRoomChanged();
			ResetPresetSelection();
		}
		[return: MarshalAs(UnmanagedType.U1)]
        public override bool CanUndo()
		{
            ImageDocument module = currentModule;
			return module != null && module.UndoStack.CanUndo();
		}
		[return: MarshalAs(UnmanagedType.U1)]
        public override bool CanRedo()
		{
            ImageDocument module = currentModule;
			return module != null && module.UndoStack.CanRedo();
		}
		public override string UndoDescription()
		{
            ImageDocument module = currentModule;
			if (module != null)
			{
				return module.UndoStack.GetUndoText();
			}
			return "";
		}
		public override string RedoDescription()
		{
            ImageDocument module = currentModule;
			if (module != null)
			{
				return module.UndoStack.GetRedoText();
			}
			return "";
		}
		/// <summary>
		/// No null check: callers must check CanUndo first, which is false when no project is open.
		/// </summary>
		public override void Undo()
		{
			currentModule.UndoStack.Undo();
		}
		public override void Redo()
		{
			currentModule.UndoStack.Redo();
		}

		/// <summary>
		/// Each call increments CheckCount. A call that finds the current time past ExpiryGuard's
		/// date increments ExpiredCount, and the next call, which sees a count above 0, kills the
		/// process. These checks run before the UI-thread re-post, so a marshalled call passes
		/// through them twice.
		/// </summary>
		public void OnModuleProcessed(object sender, EventArgs e)
		{
            ExpiryGuard.CheckCount = ExpiryGuard.CheckCount + 1;
			if (ExpiryGuard.ExpiredCount > 0)
			{
				Process.GetCurrentProcess().Kill();
			}
            DateTime newDateTime = new DateTime((int)ExpiryGuard.ExpiryYear, (int)ExpiryGuard.ExpiryMonth, (int)ExpiryGuard.ExpiryDay);
            DateTime dt = newDateTime;
			if (DateTime.Now > dt)
			{
				ExpiryGuard.ExpiredCount++;
			}
			// Renderer level changes can arrive on another thread, so the handler re-posts itself
			// to the UI thread before touching controls.
			if (base.InvokeRequired)
			{
				base.BeginInvoke(new EventHandler(OnModuleProcessed), new object[] { sender, e });
				return;
			}
            ImageDocument module = currentModule;
			if (module != null)
			{
				// A Value3 level state is treated as a failed preprocessing run: the error text,
				// if any, is shown and the project is unbound.
				if (module.GetRenderer().GetState(0) == LevelState.Value3)
				{
					string text = currentModule.GetRenderer().GetLabel(0);
					if (!string.IsNullOrEmpty(text))
					{
						MessageDialog.ShowWarning(text, Translations._("Error during preprocessing:"));
					}
					// currentModule is kept, so IsModuleReady stays false and DragEnter keeps
					// refusing drops until the project is replaced or closed.
					UnbindModule();
				}
				else
				{
					EnableControls();
					RelightProject relightProject = currentModule as RelightProject;
					if (relightProject != null)
					{
						// Only relight projects pass their pipeline and ambient light indexes to
						// the tool control.
						rlTools.SetLightGroups(relightProject.Renderer.GetPipelineIndex(), relightProject.Renderer.GetAmbientLightIndex());
					}
					this.Focus();
				}
			}
			// Runs on every UI-thread path, including when no project is open.
			application.mainWindow.UpdateMenuState();
		}
		/// <summary>
		/// Ready means level 0 has loaded fully (progress of at least 1) and is not in the failed
		/// Value3 state.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
        public bool IsModuleReady()
		{
            ImageDocument module = currentModule;
			return module != null && module.GetRenderer().GetLoadProgress(0) >= 1f && currentModule.GetRenderer().GetState(0) != LevelState.Value3;
		}
		[return: MarshalAs(UnmanagedType.U1)]
        public bool HasUnsavedChanges()
		{
            ImageDocument module = currentModule;
			return module != null && module.IsDirty;
		}
		/// <summary>
		/// Dirty changes may come from another thread, so this re-posts itself before updating the
		/// title and menus.
		/// </summary>
		private void OnModuleDirtyChanged(object sender, EventArgs e)
		{
			if (base.InvokeRequired)
			{
				base.BeginInvoke(new EventHandler(OnModuleDirtyChanged), new object[] { sender, e });
				return;
			}
			application.mainWindow.UpdateMenuState();
			application.mainWindow.UpdateWindowTitle();
		}
		/// <summary>
		/// Returns null when no project is open.
		/// </summary>
		public string GetModuleName()
		{
            ImageDocument module = currentModule;
			return module?.DocumentName;
		}
		/// <summary>
		/// Runs on the UI thread through BeginInvoke when raised elsewhere, then updates only the
		/// window title.
		/// </summary>
		private void OnModuleFileLoaded(object sender, EventArgs e)
		{
			if (base.InvokeRequired)
			{
				base.BeginInvoke(new EventHandler(OnModuleFileLoaded), new object[] { sender, e });
				return;
			}
			application.mainWindow.UpdateWindowTitle();
		}
		/// <summary>
		/// With force true the close prompt is skipped. It returns false only when the user
		/// refuses, and throws when no project is open. On success the project is disposed,
		/// controls are disabled and the menus are updated.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
        public bool CloseModule([MarshalAs(UnmanagedType.U1)] bool force)
		{
            ImageDocument module = currentModule;
			if (module == null)
			{
				throw new InvalidOperationError(Translations.InternalError, "fModule is null.", 1249, "XXXOLOVfDLonFlASdOiOfpstQTkumbAlpuaPHSTzdeSCAxRJOOJDRefRqvxbpemgWEFtZPOLOXXX", "Fri Nov 15 15:36:45 2019", "XXXOLOTNUSqRtucaZefydjRVDOaahigOKwRBOcKFPGDfFTLATAAnAIAGLspOLOXXX");
			}
			if (!force && !module.ConfirmClose())
			{
				return false;
			}
			if (isModuleBound)
			{
				UnbindModule();
			}
            IDisposable disposable = currentModule;
			if (disposable != null)
			{
				disposable.Dispose();
			}
			currentModule = null;
			GC.Collect();
			DisableControls();
			application.mainWindow.UpdateMenuState();
			return true;
		}
		[return: MarshalAs(UnmanagedType.U1)]
        public bool TryCloseModule()
		{
			return CloseModule(false);
		}
		/// <summary>
		/// This and the following export and save methods throw when no project is open and
		/// otherwise delegate to the project.
		/// </summary>
		public void SaveModuleAs()
		{
            ImageDocument module = currentModule;
			if (module == null)
			{
				throw new InvalidOperationError(Translations.InternalError, "fModule is null.", 1285, "XXXOLOVfDLonFlASdOiOfpstQTkumbAlpuaPHSTzdeSCAxRJOOJDRefRqvxbpemgWEFtZPOLOXXX", "Fri Nov 15 15:36:45 2019", "XXXOLOlPuTmFfVjQMzjzBVcaCcinoUoEroKabUnhTmJYZvhDZufkOLOXXX");
			}
			module.SaveAs();
		}
		public void ExportToTiff()
		{
            ImageDocument module = currentModule;
			if (module == null)
			{
				throw new InvalidOperationError(Translations.InternalError, "fModule is null.", 1296, "XXXOLOVfDLonFlASdOiOfpstQTkumbAlpuaPHSTzdeSCAxRJOOJDRefRqvxbpemgWEFtZPOLOXXX", "Fri Nov 15 15:36:45 2019", "XXXOLOgFQOiGuzHCBpSpzyxPaXIQbkmAIWSzwpEkmjLIDFxIRQpKvjRLOLOXXX");
			}
			module.ExportImageDialog();
		}
		public void ExportToJpeg()
		{
            ImageDocument module = currentModule;
			if (module == null)
			{
				throw new InvalidOperationError(Translations.InternalError, "fModule is null.", 1307, "XXXOLOVfDLonFlASdOiOfpstQTkumbAlpuaPHSTzdeSCAxRJOOJDRefRqvxbpemgWEFtZPOLOXXX", "Fri Nov 15 15:36:45 2019", "XXXOLOBYtSAwlYCHBbiLxwgCwyuQWCHzhWRbpCjBXRJecNRCPBgbBmJXOLOXXX");
			}
			module.ExportProjectDialog();
		}
		/// <summary>
		/// False until the project is ready. A project that also casts to DenoiseProject is not
		/// counted as HDR.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
        public bool IsHdrModule()
		{
			if (!IsModuleReady())
			{
				return false;
			}
            ImageDocument module = currentModule;
			return module is HdrProject && !(module is DenoiseProject);
		}
		/// <summary>
		/// Throws both when no project is open and when the project is not HDR.
		/// </summary>
		public void ExportToHdr()
		{
			HdrProject hdrProject;
            ImageDocument module = currentModule;
			if (module == null)
			{
				throw new InvalidOperationError(Translations.InternalError, "fModule is null.", 1333, "XXXOLOVfDLonFlASdOiOfpstQTkumbAlpuaPHSTzdeSCAxRJOOJDRefRqvxbpemgWEFtZPOLOXXX", "Fri Nov 15 15:36:45 2019", "XXXOLOtjaNBhVkcCMErcVwduDSexQHeOMHRBpflFqOPcVuEAvKLvslCOLOXXX");
			}
			if ((hdrProject = (module as HdrProject)) == null)
			{
				throw new InvalidOperationError(Translations.InternalError, "Current module is not an HDRModule.", 1339, "XXXOLOVfDLonFlASdOiOfpstQTkumbAlpuaPHSTzdeSCAxRJOOJDRefRqvxbpemgWEFtZPOLOXXX", "Fri Nov 15 15:36:45 2019", "XXXOLOtjaNBhVkcCMErcVwduDSexQHeOMHRBpflFqOPcVuEAvKLvslCOLOXXX");
			}
			hdrProject.ShowSaveDialog();
		}
		public void ExportToExternalEditor()
		{
            ImageDocument module = currentModule;
			if (module == null)
			{
				throw new InvalidOperationError(Translations.InternalError, "fModule is null.", 1351, "XXXOLOVfDLonFlASdOiOfpstQTkumbAlpuaPHSTzdeSCAxRJOOJDRefRqvxbpemgWEFtZPOLOXXX", "Fri Nov 15 15:36:45 2019", "XXXOLOVfVxoNKlPguPRtdAhEKhPaYwjzWpsUmBSnknKhAjhWbyArIBdDIyomVNMKQOLOXXX");
			}
			module.OpenInExternalEditor();
		}
		public void SaveModule()
		{
            ImageDocument module = currentModule;
			if (module == null)
			{
				throw new InvalidOperationError(Translations.InternalError, "fModule is null.", 1363, "XXXOLOVfDLonFlASdOiOfpstQTkumbAlpuaPHSTzdeSCAxRJOOJDRefRqvxbpemgWEFtZPOLOXXX", "Fri Nov 15 15:36:45 2019", "XXXOLOGYCFBbtJhIqkqadHqnJkLBrdXNezHXdSnHzucYkhnANwOLOXXX");
			}
			module.SaveDocument();
		}
		private void photoView_MouseMove(object sender, MouseEventArgs e)
		{
            lastMousePosition = e.Location;
			UpdatePixelInfo();
		}

		/// <summary>
		/// May run on a render thread; UpdatePixelInfo re-posts itself to the UI thread.
		/// </summary>
		private void OnRenderUpdated()
		{
			UpdatePixelInfo();
		}

		/// <summary>
		/// Shows the displayed red, green and blue under the last mouse position; the values stay
		/// empty off the image. A render can finish on another thread, so this re-posts itself.
		/// </summary>
		private unsafe void UpdatePixelInfo()
		{
			if (base.InvokeRequired)
			{
				base.BeginInvoke(new MethodInvoker(UpdatePixelInfo));
				return;
			}
			// Components are truncated for display, so a red of 127.9 shows as "R: 127".
			float red = 0f, green = 0f, blue = 0f;
			// With no project the lookup is skipped, and all three labels show the prefix only.
			bool found = currentModule != null && photoView.TryGetSourcePointUnsafe(lastMousePosition.X, lastMousePosition.Y, &red, &green, &blue);
			RInfoLabel.Text = Translations._("R:") + " " + (found ? ((int)red).ToString() : "");
			GInfoLabel.Text = Translations._("G:") + " " + (found ? ((int)green).ToString() : "");
			BInfoLabel.Text = Translations._("B:") + " " + (found ? ((int)blue).ToString() : "");
		}

		/// <summary>
		/// A left click while white-balance picking is on takes the chromaticity under the view
		/// point as the white point; clicks outside the image are ignored.
		/// </summary>
		private void photoView_MouseClick(object sender, MouseEventArgs e)
		{
			// Filled by TryGetChromaticity and used only when it returns true.
			float whiteY = 0f;
			float whiteX = 0f;
			if (isPickingWhiteBalance)
			{
				if (e.Button == MouseButtons.Left)
				{
                    if (photoView.TryGetChromaticity(e.X, e.Y, ref whiteX, ref whiteY))
					{
                        currentModule.GetRenderer().SetWhiteBalancePoint(whiteX, whiteY);
					}
				}
			}
		}
        private void OnBenchClicked(object sender, EventArgs e)
		{
        }
        private void OnCrashClicked(object sender, EventArgs e)
		{
            // Debug button that starts a deliberate crash through CrashSimulator.
            new CrashSimulator().Crash();
		}
        private void OnMemTrackerClicked(object sender, EventArgs e)
		{
            // Debug button that shows the MemoryTracker report in a dialog.
            string report = MemoryTracker.Report(true);
            ApplicationBase.ShowDebugDialog("MemTracker:", report);
		}
        private void OnGcCollectClicked(object sender, EventArgs e)
		{
			GC.Collect();
		}
		/// <summary>
		/// A checked zoom button means not full view. For example, checked gives fullView 0, so if
		/// FullViewMode is true the view is switched out of full view. The view is set only when
		/// the two disagree.
		/// </summary>
		private void OnZoomCheckedChanged(object sender, EventArgs e)
		{
			if (currentModule != null)
			{
				int fullView = imageToolBar.GetZoomChecked() ? 0 : 1;
				if ((photoView.FullViewMode ? 1 : 0) != fullView)
				{
					byte b = (byte)( (imageToolBar.GetZoomChecked() ? 0 : 1));
					photoView.FullViewMode = b != 0;
				}
			}
		}
		/// <summary>
		/// Does the reverse sync: full view unchecks the zoom button. The button is set only when
		/// it disagrees with the view.
		/// </summary>
		private void OnViewMoved(object sender, EventArgs e)
		{
			if (currentModule != null)
			{
				int zoomChecked = photoView.FullViewMode ? 0 : 1;
				if ((imageToolBar.GetZoomChecked() ? 1 : 0) != zoomChecked)
				{
					byte b = (byte)( (photoView.FullViewMode ? 0 : 1));
					imageToolBar.SetZoomChecked(b != 0);
				}
			}
		}
		private void OnViewReset(object sender, EventArgs e)
		{
			// The zoom button is enabled only when the reset view allows zooming.
			imageToolBar.Zoom_ToolStripButton.Enabled = photoView.ZoomEnabled;
		}
		/// <summary>
		/// An OutOfMemoryError from the rotation is caught and reported through a dialog; the
		/// view is refreshed only when rotation succeeds.
		/// </summary>
		private void OnRotate90Clicked(object sender, EventArgs e)
		{
			// An OutOfMemoryError from the rotation shows a dialog and skips the refresh. Other
			// exceptions propagate to the caller.
			if (currentModule != null)
			{
				bool outOfMemory = false;
				try
				{
					currentModule.GetRenderer().RotateClockwise();
				}
				catch(OutOfMemoryError)
				{
					outOfMemory = true;
				}
				if (outOfMemory)
				{
					new OutOfMemoryDialog().ShowDialog();
				}
				else
				{
					photoView.RefreshView();
				}
			}
		}
		/// <summary>
		/// Same as OnRotate90Clicked but turns counterclockwise.
		/// </summary>
		private void OnRotate270Clicked(object sender, EventArgs e)
		{
			if (currentModule != null)
			{
				bool outOfMemory = false;
				try
				{
					currentModule.GetRenderer().RotateCounterClockwise();
				}
				catch (OutOfMemoryError)
				{
					outOfMemory = true;
				}
				if (outOfMemory)
				{
					new OutOfMemoryDialog().ShowDialog();
				}
				else
				{
					photoView.RefreshView();
				}
			}
		}
		/// <summary>
		/// Flips the image left to right and redraws. Unlike the rotations, it catches no errors.
		/// </summary>
		private void OnFlipXClicked(object sender, EventArgs e)
		{
            ImageDocument module = currentModule;
			if (module != null)
			{
				module.GetRenderer().FlipHorizontal();
				photoView.RefreshView();
			}
		}

		private void OnFlipYClicked(object sender, EventArgs e)
		{
            ImageDocument module = currentModule;
			if (module != null)
			{
				module.GetRenderer().FlipVertical();
				photoView.RefreshView();
			}
		}
		/// <summary>
		/// Toggles the stored flag rather than reading the button state, so each checked change
		/// must reach this handler exactly once to stay in step. With no project open the flag does
		/// not change.
		/// </summary>
		private void OnWhiteBalancePickerChanged(object sender, EventArgs e)
		{
            if (currentModule != null)
            {
                bool picking = !isPickingWhiteBalance;
                isPickingWhiteBalance = picking;
                byte b = (byte)(picking ? 1 : 0);
                // The preview is frozen while picking, so a click lands on a fixed view position.
                photoView.SetFrozen(b != 0);
            }
		}
		private void OnReplayFinished(object sender, EventArgs e)
		{
			if (currentModule != null)
			{
				photoView.FullViewMode = true;
			}
		}

		/// <summary>
		/// Saves the project's current settings as a preset and reloads the list.
		/// </summary>
		private void OnAddPresetClicked(object sender, EventArgs e)
		{
			ImageDocument module = currentModule;
			if (module != null)
			{
				module.SavePreset();
				presetPanel.RefreshPresets();
			}
		}
		private void OnPresetSelected(object sender, EventArgs e)
		{
			if (currentModule != null)
			{
				// -1 means nothing is selected.
				int index = presetPanel.fPresetControl.GetSelectedIndex();
				if (index != -1)
				{
					// Guards ResetPresetSelection while the apply changes history.
					isApplyingPreset = true;
                    currentModule.ApplyPreset(application.GetPresetManager().GetPreset(index));
					isApplyingPreset = false;
				}
			}
		}
		private void ResetPresetSelection()
		{
			// Clears the selection after an edit made outside a preset apply, since the image no
			// longer matches the selected preset.
			if (!isApplyingPreset)
			{
                cProjectPresetControl presetControl = presetPanel.fPresetControl;
                if (presetControl.GetSelectedIndex() != -1)
				{
					presetControl.ResetPresetView();
				}
			}
		}
		/// <summary>
		/// A context index of -1 ends the preview by passing null. Any other index previews that
		/// preset without applying it.
		/// </summary>
		private void OnPresetContextChanged(object sender, EventArgs e)
		{
			int index;
            ImageDocument module = currentModule;
			if (module != null)
			{
				index = presetPanel.fPresetControl.GetContextIndex();
				if (index != -1)
				{
                    currentModule.PreviewPreset(application.GetPresetManager().GetPreset(index));
				}
				else
				{
					module.PreviewPreset(null);
				}
			}
		}
		private void EditRoom_ParentChanged(object sender, EventArgs e)
		{
			// Unchecks the white-balance picker whenever this control is reparented.
			if (imageToolBar.GetWhiteBalancePickerChecked())
			{
				imageToolBar.SetWhiteBalancePickerChecked(false);
			}
		}
		/// <summary>
		/// Releases everything held by the renderer, then invalidates the preview so the next paint
		/// renders again.
		/// </summary>
		public void RefreshPhoto()
		{
            ImageDocument module = currentModule;
			if (module != null)
			{
				module.GetRenderer().ReleaseAll();
				photoView.Invalidate();
			}
		}


// DRAG AND DROP

		private void photoView_DragEnter(object sender, DragEventArgs e)
		{
			// Drops are refused while a project is still loading or has failed. With no project,
			// or a ready one, exactly one existing file is accepted; two files or a missing path
			// give None.
			if (currentModule != null && !IsModuleReady())
			{
				e.Effect = DragDropEffects.None;
			}
			else
			{
				if (e.Data != null && e.Data.GetDataPresent(DataFormats.FileDrop))
				{
					string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, false);
					if (files.Length == 1)
					{
                        if (System.IO.File.Exists(files[0]))
						{
							e.Effect = DragDropEffects.Copy;
							return;
						}
					}
				}
				e.Effect = DragDropEffects.None;
			}
		}
		private void photoView_DragDrop(object sender, DragEventArgs e)
		{
			ImageFile imageFile = null;
            // Repeats DragEnter's checks, because a drop is handled here regardless of the effect
            // shown on entry.
            string[] files = (string[]) e.Data.GetData(DataFormats.FileDrop, false);
			if (files.Length == 1)
			{
                if (!System.IO.File.Exists(files[0]))
				{
					return;
				}
				imageFile = application.CreateImageFile(files[0]);
				if (imageFile == null)
				{
					return;
				}
                FileErrorInfo errorInfo = null;
				// errorInfo starts null and is read after this call. Category Value0 counts as
				// success, and any other category shows its details and stops.
				imageFile.OpenFile(true, ErrorHandlingMode.Value1, ref errorInfo);
				if (errorInfo.Category != FileErrorCategory.Value0)
				{
					MessageDialog.ShowWarning(string.Format(Translations._("Error reading file: '{0}'."), imageFile.GetSourceName()) + " " + errorInfo.Details, Translations._("File Error:"));
					return;
				}
				if (imageFile.IsInaccessible() || imageFile.IsCorrupted())
				{
					MessageDialog.ShowWarning(string.Format(Translations._("Error reading file: '{0}'.") + " ", imageFile.GetSourceName()), Translations._("File Error:"));
					return;
				}
				// Opening is handed to the browse room view rather than bound here directly.
				application.browseRoomView.OpenImageFile(imageFile);
			}
		}
		private void EditRoom_Layout(object sender, LayoutEventArgs e)
		{

		}




		/// <summary>
		/// A double-click toggles the left column between 206 and 8 pixels. Any width other than
		/// exactly 8 collapses it to 8.
		/// </summary>
		private void HistoryPreset_SplitContainer_DoubleClick(object sender, EventArgs e)
		{
            float width;
            if (Main_table.ColumnStyles[0].Width == 8f)
                width = 206f;
            else
                width = 8f;
            Main_table.ColumnStyles[0].Width = width;
		}

		private void OnToolPanelToggled(object sender, EventArgs e)
		{
            UpdateSplitter();
		}

		/// <summary>
		/// While the preset half is hidden it does nothing. Suppose the header height is 24 and the
		/// splitter width is 3. A collapsed preset panel moves the splitter to 27. A collapsed
		/// history panel in a 514-pixel-high container moves it to 514 - 24 - 3 = 487. The first
		/// collapse saves the old distance, and it is restored once both panels are expanded again.
		/// </summary>
		private void UpdateSplitter()
        {
            if (HistoryPreset_SplitContainer.Panel1Collapsed)
                return;
            if (!presetPanel.fToolPanel.IsCollapsed() && !fHistoryPanel.fToolPanel.IsCollapsed())
            {
                if (savedSplitterDistance != -1)
                {
                    HistoryPreset_SplitContainer.SplitterDistance = savedSplitterDistance;
                    savedSplitterDistance = -1;
                }
            }
            if (presetPanel.fToolPanel.IsCollapsed())
            {
                if (savedSplitterDistance == -1)
                {
                    savedSplitterDistance = HistoryPreset_SplitContainer.SplitterDistance;
                }
                HistoryPreset_SplitContainer.SplitterDistance = presetPanel.fToolPanel.GetHeaderHeight() + HistoryPreset_SplitContainer.SplitterWidth;
            }
            else if (fHistoryPanel.fToolPanel.IsCollapsed())
            {
                if (savedSplitterDistance == -1)
                {
                    savedSplitterDistance = HistoryPreset_SplitContainer.SplitterDistance;
                }
                int splitterDistance = HistoryPreset_SplitContainer.Height - fHistoryPanel.fToolPanel.GetHeaderHeight();
                HistoryPreset_SplitContainer.SplitterDistance = splitterDistance - HistoryPreset_SplitContainer.SplitterWidth;
            }
            // The splitter can only be dragged while both panels are expanded.
            HistoryPreset_SplitContainer.IsSplitterFixed = presetPanel.fToolPanel.IsCollapsed() || fHistoryPanel.fToolPanel.IsCollapsed();
        }

		/// <summary>
		/// Replaces the designer's English label text with translated text.
		/// </summary>
		private void LocalizeLabels()
		{
            cToolPanel1.SetTitle(Translations._("Info"));
            BInfoLabel.Text = Translations._("B:") + " ";
            GInfoLabel.Text = Translations._("G:") + " ";
            RInfoLabel.Text = Translations._("R:") + " ";
        }

		/// <summary>
		/// Base disposal runs in the finally block, so it still happens if disposing the components
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}

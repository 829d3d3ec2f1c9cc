using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using AboutDialogs;
using App.Ui;
using OloLocalize;

namespace App.Presets
{
	/// <summary>
	/// The room the program opens in: a folder picker with the recent folders, the thumbnails of
	/// the folder, and the Image Selection (the bracketed images with their exposure values) from
	/// which HDR, Relight and Denoise projects are created and opened in the Edit room. Changes to
	/// the file selection and to the Image Selection are undoable through the room's ActionQueue.
	/// It also answers File › Open.
	/// </summary>
	internal class BrowseRoom : RoomControl
	{
		private MainApplication application;
		private ActionQueue actionQueue;
		private RecentFoldersManager session;
		private cFolderComboBox folderPicker;
		private TrackBar zoomTrackBar;
		private PageGridControl grid;
		private DataGridView selectionList;
		private CheckBox exposureCompensationCheckBox;
		private Label statusLabel;

		public BrowseRoom(MainApplication app, ActionQueue history, RecentFoldersManager recentFolders)
		{
			application = app;
			actionQueue = history;
			session = recentFolders;
			// The designed size: the children are laid out against it before the room is docked
			// (anchored children that start narrower than their margins lose them under Mono).
			Size = new System.Drawing.Size(1000, 700);
			BackColor = ThemeColors.RoomBackColor;
			ForeColor = ThemeColors.PanelForeColor;

			folderPicker = new cFolderComboBox();
			folderPicker.Dock = DockStyle.Fill;
			folderPicker.AddPathChanged(new EventHandler(OnFolderPathChanged));
			zoomTrackBar = new TrackBar();
			zoomTrackBar.Dock = DockStyle.Right;
			zoomTrackBar.Width = 160;
			zoomTrackBar.TickStyle = TickStyle.None;
			zoomTrackBar.Maximum = 300;
			zoomTrackBar.Value = session.GetZoomLevel();
			zoomTrackBar.ValueChanged += new EventHandler(OnZoomChanged);
			Panel topPanel = new Panel();
			topPanel.Dock = DockStyle.Top;
			topPanel.Height = 30;
			topPanel.Padding = new Padding(4);
			topPanel.Controls.Add(folderPicker);
			topPanel.Controls.Add(zoomTrackBar);

			grid = new PageGridControl(session.GetBrowser(), ScrollDirection.Value1);
			grid.Dock = DockStyle.Fill;
			grid.SetZoomLevel(session.GetZoomLevel());
			grid.selectionNotifier.AddHandler(new CountCallback(OnGridSelectionChanged));
			grid.itemActivator.AddHandler(new CountCallback(OnGridItemActivated));

			selectionList = new DataGridView();
			selectionList.Dock = DockStyle.Fill;
			selectionList.AllowUserToAddRows = false;
			selectionList.AllowUserToDeleteRows = false;
			selectionList.AllowUserToResizeRows = false;
			selectionList.RowHeadersVisible = false;
			selectionList.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			selectionList.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			selectionList.RowTemplate.Height = 50;
			DataGridViewImageColumn thumbnailColumn = new DataGridViewImageColumn();
			thumbnailColumn.ImageLayout = DataGridViewImageCellLayout.Zoom;
			thumbnailColumn.DefaultCellStyle.NullValue = null;
			thumbnailColumn.ReadOnly = true;
			selectionList.Columns.Add(thumbnailColumn);
			// Columns 2..5 are the value columns 1..4 of ImageSelection.GetColumn/SetColumn.
			string[] headers = new string[] { Translations._("File"), Translations._("Shutter Speed"), Translations._("F-Number"), Translations._("ISO"), Translations._("Exposure Compensation"), Translations._("EV") };
			for (int i = 0; i < headers.Length; i++)
			{
				DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
				column.HeaderText = headers[i];
				column.SortMode = DataGridViewColumnSortMode.NotSortable;
				column.ReadOnly = (i == 0 || i == headers.Length - 1);
				selectionList.Columns.Add(column);
			}
			selectionList.CellDoubleClick += new DataGridViewCellEventHandler(OnSelectionCellDoubleClick);
			selectionList.CellEndEdit += new DataGridViewCellEventHandler(OnSelectionCellEndEdit);

			FlowLayoutPanel editPanel = new FlowLayoutPanel();
			editPanel.Dock = DockStyle.Top;
			editPanel.AutoSize = true;
			AddButton(editPanel, Translations._("Add to Image Selection"), new EventHandler(OnAddClicked));
			AddButton(editPanel, Translations._("Remove"), new EventHandler(OnRemoveClicked));
			AddButton(editPanel, Translations._("Remove All"), new EventHandler(OnClearClicked));
			exposureCompensationCheckBox = new CheckBox();
			exposureCompensationCheckBox.AutoSize = true;
			exposureCompensationCheckBox.Text = Translations._("Use Exposure Compensation");
			exposureCompensationCheckBox.CheckedChanged += new EventHandler(OnExposureCompensationChanged);
			editPanel.Controls.Add(exposureCompensationCheckBox);
			FlowLayoutPanel createPanel = new FlowLayoutPanel();
			createPanel.Dock = DockStyle.Bottom;
			createPanel.AutoSize = true;
			AddButton(createPanel, Translations._("Create HDR Project"), new EventHandler(OnCreateHdrClicked));
			AddButton(createPanel, Translations._("Create Relight Project"), new EventHandler(OnCreateRelightClicked));
			AddButton(createPanel, Translations._("Create Denoise Project"), new EventHandler(OnCreateDenoiseClicked));
			statusLabel = new Label();
			statusLabel.Dock = DockStyle.Bottom;
			statusLabel.Height = 36;
			Panel selectionPanel = new Panel();
			selectionPanel.Dock = DockStyle.Bottom;
			selectionPanel.Height = 260;
			selectionPanel.Controls.Add(selectionList);
			selectionPanel.Controls.Add(statusLabel);
			selectionPanel.Controls.Add(createPanel);
			selectionPanel.Controls.Add(editPanel);
			Splitter splitter = new Splitter();
			splitter.Dock = DockStyle.Bottom;

			Controls.Add(grid);
			Controls.Add(splitter);
			Controls.Add(selectionPanel);
			Controls.Add(topPanel);

			session.PickerSignal.Subscribe(new VoidCallback(OnPickerChanged));
			session.FileSelectionSignal.Subscribe(new VoidCallback(OnFileSelectionChanged));
			session.ZoomSignal.Subscribe(new VoidCallback(OnZoomLevelChanged));
			session.GetBrowser().changeTracker.AddHandler(new CountCallback(OnPagesChanged));
			// File › Open has no handler of its own in the main window; the Browse room answers it.
			application.mainWindow.openToolStripMenuItem.Click += new EventHandler(OnOpenClicked);
			OnPickerChanged();
		}

		private static void AddButton(Control parent, string text, EventHandler click)
		{
			ActionButton button = new ActionButton();
			button.AutoSize = true;
			button.Text = text;
			button.Click += click;
			parent.Controls.Add(button);
		}

		/// <summary>
		/// Shows the folder of a path (the path itself when it is a folder) with the file
		/// selected, in the Browse room.
		/// </summary>
		public void ShowPath(string path)
		{
			application.ActiveRoom = Room.Value1;
			bool isFolder = Directory.Exists(path);
			folderPicker.SetCurrentPath(isFolder ? path : Path.GetDirectoryName(path));
			if (!isFolder)
			{
				session.SetSelectedFiles(new List<string> { path });
			}
		}

		/// <summary>
		/// Opens a file, already read, in the Edit room: a project file as the project it holds,
		/// a low dynamic image (JPEG, TIFF, raw) or an HDR image (OpenEXR, Radiance) as a new
		/// project of that one image.
		/// </summary>
		public void OpenImageFile(ImageFile imageFile)
		{
			ImageDocument project = null;
			try
			{
				SerializedFile projectFile = imageFile as SerializedFile;
				if (projectFile != null)
				{
					string kind = projectFile.GetSubFamily();
					if (kind == DenoiseProject.GetDenoiseProjectName())
					{
						project = DenoiseProject.CreateDenoiseFromProjectFile(true, true, 100, projectFile);
					}
					else if (kind == RelightProject.GetRelightProjectName())
					{
						project = RelightProject.CreateFromProjectFile(true, true, 100, projectFile);
					}
					else
					{
						project = HdrProject.CreateFromProjectFile(true, true, 100, projectFile);
					}
				}
				else if (imageFile is LowDynamicImageFile)
				{
					project = HdrProject.CreateFromBatch(true, true, 100, (LowDynamicImageFile)imageFile);
				}
				else if (imageFile is HighDynamicImageFile)
				{
					project = HdrProject.CreateFromHdriFile(true, true, 100, (HighDynamicImageFile)imageFile);
				}
			}
			catch (OutOfMemoryError)
			{
				MessageDialog.ShowWarning(Translations._("Cannot open file. Not enough memory to complete operation."), Translations._("File Error:"));
				return;
			}
			OpenInEditRoom(project);
		}

		/// <summary>
		/// After start-up: fills the recent folders and shows the most recent folder that still
		/// exists, else the documents folder.
		/// </summary>
		public void ShowStartFolder()
		{
			List<string> recentFolders = session.GetRecentFolders();
			folderPicker.SetRecentFolders(recentFolders);
			string folder = null;
			foreach (string recentFolder in recentFolders)
			{
				if (Directory.Exists(recentFolder))
				{
					folder = recentFolder;
					break;
				}
			}
			folderPicker.SetCurrentPath(folder ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal));
		}

		private void OpenInEditRoom(ImageDocument project)
		{
			// A null project could not be created or read; the file layer has told the user.
			if (project == null)
			{
				return;
			}
			application.ActiveRoom = Room.Value2;
			application.editRoomView.BindModule(project);
		}

		private void OnFolderPathChanged(object sender, EventArgs e)
		{
			session.NavigateTo(folderPicker.GetCurrentPath());
			folderPicker.SetRecentFolders(session.GetRecentFolders());
		}

		private void OnZoomChanged(object sender, EventArgs e)
		{
			session.SetZoomLevel(zoomTrackBar.Value);
		}

		private void OnZoomLevelChanged()
		{
			grid.SetZoomLevel(session.GetZoomLevel());
		}

		/// <summary>
		/// A click in the grid that changes the selected files is recorded as an undoable
		/// FileSelectionUndoAction; the grid then follows the session's file list.
		/// </summary>
		private void OnGridSelectionChanged(int index)
		{
			RecentFilesPresenter browser = session.GetBrowser();
			List<string> paths = new List<string>();
			foreach (int i in grid.GetSelectedIndices())
			{
				ImageFile page = browser.GetPage(i);
				if (page != null)
				{
					paths.Add(page.GetSourcePath());
				}
			}
			List<string> current = session.GetSelectedFiles();
			bool same = paths.Count == current.Count;
			for (int i = 0; same && i < paths.Count; i++)
			{
				same = paths[i] == current[i];
			}
			if (!same)
			{
				actionQueue.Record(new FileSelectionUndoAction(session, paths));
			}
		}

		/// <summary>
		/// Shows the session's selected files as the grid selection.
		/// </summary>
		private void OnFileSelectionChanged()
		{
			RecentFilesPresenter browser = session.GetBrowser();
			// The grid's live list is refilled; ClearSelection would also drop the Shift+click anchor.
			List<int> indices = grid.GetSelectedIndices();
			indices.Clear();
			foreach (string path in session.GetSelectedFiles())
			{
				int index = browser.IndexOfPage(path);
				if (index != -1)
				{
					indices.Add(index);
				}
			}
			grid.Invalidate();
		}

		private void OnPagesChanged(int index)
		{
			// -1: files were added or removed, so the selection is put back on the same files.
			// Other indices come from the loading thread and change no selection.
			if (index == -1)
			{
				OnFileSelectionChanged();
			}
		}

		/// <summary>
		/// Returns the page of a file with its preview read, or null (after a warning) when it
		/// cannot be read.
		/// </summary>
		private ImageFile GetLoadedPage(int index)
		{
			RecentFilesPresenter browser = session.GetBrowser();
			ImageFile page = browser.GetPage(index);
			if (page == null)
			{
				return null;
			}
			if (!page.IsProcessed())
			{
				// Reading one page stops the background run, which then resumes.
				browser.LoadSingle(index);
				browser.LoadAll();
			}
			if (page.IsInaccessible() || page.IsCorrupted())
			{
				MessageDialog.ShowWarning(string.Format(Translations._("Error reading file: '{0}'."), page.GetSourceName()) + " " + page.GetResultMessage(), Translations._("File Error:"));
				return null;
			}
			return page;
		}

		private void OnGridItemActivated(int index)
		{
			ImageFile page = GetLoadedPage(index);
			if (page != null)
			{
				OpenImageFile(page);
			}
		}

		private void OnAddClicked(object sender, EventArgs e)
		{
			RecentFilesPresenter browser = session.GetBrowser();
			List<ImageItem> items = new List<ImageItem>();
			foreach (string path in session.GetSelectedFiles())
			{
				ImageFile page = GetLoadedPage(browser.IndexOfPage(path));
				if (page is LowDynamicImageFile)
				{
					items.Add(new ImageItem(page));
				}
				else if (page != null)
				{
					MessageDialog.ShowWarning(string.Format(Translations._("'{0}' cannot be added to the Image Selection: only JPEG, TIFF and raw images can."), page.GetSourceName()), Translations._("Image Selection"));
				}
			}
			if (items.Count > 0)
			{
				actionQueue.Record(new AddImagesCommand(session, items));
			}
		}

		private void OnRemoveClicked(object sender, EventArgs e)
		{
			List<ImageItem> items = new List<ImageItem>();
			foreach (DataGridViewRow row in selectionList.SelectedRows)
			{
				items.Add(session.Picker.GetImage(row.Index));
			}
			actionQueue.Record(new RemoveImagesCommand(session, items));
		}

		private void OnClearClicked(object sender, EventArgs e)
		{
			if (session.Picker.GetCount() > 0)
			{
				actionQueue.Record(new ClearImagesCommand(session));
			}
		}

		private void OnExposureCompensationChanged(object sender, EventArgs e)
		{
			if (session.Picker.GetUseExposureCompensation() != exposureCompensationCheckBox.Checked)
			{
				session.Picker.SetUseExposureCompensation(exposureCompensationCheckBox.Checked);
			}
		}

		/// <summary>
		/// Lists the Image Selection again: one row per image with its values (empty where a value
		/// is missing) and, once they are computed, the exposure offsets; and the status.
		/// </summary>
		private void OnPickerChanged()
		{
			ImageSelection picker = session.Picker;
			selectionList.Rows.Clear();
			for (int i = 0; i < picker.GetCount(); i++)
			{
				ImageItem item = picker.GetImage(i);
				string ev = picker.IsReady() ? item.ExposureOffset.ToString("+0.00;-0.00;0.00") : "";
				selectionList.Rows.Add(item.Thumbnail, Path.GetFileName(item.SourcePath), FormatValue(item.ShutterSpeed, 1), FormatValue(item.FNumber, 2), FormatValue(item.Iso, 3), FormatValue(item.ExposureCompensation, 4), ev);
			}
			exposureCompensationCheckBox.Checked = picker.GetUseExposureCompensation();
			statusLabel.Text = picker.GetDescription();
		}

		private static string FormatValue(ValueColumn value, int columnId)
		{
			if (!value.HasValue)
			{
				return "";
			}
			switch (columnId)
			{
			case 1:
				// Shutter speeds under a second read as fractions, e.g. 0.004 as "1/250".
				return (value.Value > 0f && value.Value < 1f) ? "1/" + Math.Round(1.0 / value.Value).ToString(CultureInfo.CurrentCulture) : value.Value.ToString("0.##");
			case 2:
				return value.Value.ToString("0.0");
			case 3:
				return value.Value.ToString("0");
			default:
				return value.Value.ToString("+0.0;-0.0;0.0");
			}
		}

		private static bool TryParseValue(string text, out float value)
		{
			value = 0f;
			if (text == null)
			{
				return false;
			}
			string[] parts = text.Split('/');
			float numerator, denominator;
			if (parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.CurrentCulture, out numerator) && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.CurrentCulture, out denominator))
			{
				value = numerator / denominator;
				return true;
			}
			return parts.Length == 1 && float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
		}

		private void OnSelectionCellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && !selectionList.Columns[e.ColumnIndex].ReadOnly)
			{
				selectionList.BeginEdit(true);
			}
		}

		/// <summary>
		/// An edited value is recorded as an ExifEditCommand once the edit has ended (the list is
		/// rebuilt then); text that is not a number puts the old value back.
		/// </summary>
		private void OnSelectionCellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			int row = e.RowIndex;
			int columnId = e.ColumnIndex - 1;
			float value;
			bool parsed = TryParseValue(selectionList.Rows[row].Cells[e.ColumnIndex].Value as string, out value);
			BeginInvoke(new MethodInvoker(delegate
			{
				ValueColumn current = session.Picker.GetColumn(row, columnId);
				if (parsed && !(current.HasValue && current.Value == value))
				{
					actionQueue.Record(new ExifEditCommand(session, value, row, columnId));
				}
				else
				{
					OnPickerChanged();
				}
			}));
		}

		private void CreateProject(int projectKind)
		{
			ImageSelection picker = session.Picker;
			ImageDocument project = null;
			try
			{
				switch (projectKind)
				{
				case 0:
					if (!picker.IsReady())
					{
						MessageDialog.ShowWarning(Translations._("Cannot create HDR Project.") + " " + picker.GetDescription(), Translations._("Image Selection"));
						return;
					}
					project = HdrProject.CreateFromLightroom(true, true, 100, picker);
					break;
				case 1:
					if (!picker.IsReadyForRelight())
					{
						MessageDialog.ShowWarning(Translations._("Cannot create Relight project.") + " " + picker.GetRelightStatus(), Translations._("Image Selection"));
						return;
					}
					project = RelightProject.CreateFromLightroom(true, true, 100, picker);
					break;
				default:
					if (!picker.IsReadyForDenoise())
					{
						MessageDialog.ShowWarning(Translations._("Cannot create Denoise Project.") + " " + picker.GetDenoiseStatus(), Translations._("Image Selection"));
						return;
					}
					project = DenoiseProject.CreateDenoiseFromLightroom(true, true, 100, picker, picker.GetAutoAlign());
					break;
				}
			}
			catch (OutOfMemoryError)
			{
				MessageDialog.ShowWarning(Translations._("Cannot create project. Not enough memory to complete operation."), Translations._("Image Selection"));
				return;
			}
			OpenInEditRoom(project);
		}

		private void OnCreateHdrClicked(object sender, EventArgs e)
		{
			CreateProject(0);
		}

		private void OnCreateRelightClicked(object sender, EventArgs e)
		{
			CreateProject(1);
		}

		private void OnCreateDenoiseClicked(object sender, EventArgs e)
		{
			CreateProject(2);
		}

		/// <summary>
		/// File › Open: a project file or any supported image, opened in the Edit room.
		/// </summary>
		private void OnOpenClicked(object sender, EventArgs e)
		{
			string patterns = "";
			string filters = "";
			foreach (FileFormat format in application.GetFileProviders())
			{
				patterns += (patterns.Length > 0 ? ";" : "") + format.BuildPattern();
				filters += "|" + format.BuildFilter();
			}
			string path;
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = string.Format("{0} ({1})|{1}", Translations._("All supported files"), patterns) + filters;
				dialog.InitialDirectory = session.GetBrowser().GetFolder();
				if (dialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				path = dialog.FileName;
			}
			ImageFile imageFile = application.CreateImageFile(path);
			if (imageFile == null)
			{
				return;
			}
			FileErrorInfo errorInfo = null;
			imageFile.OpenFile(true, ErrorHandlingMode.Value1, ref errorInfo);
			if (errorInfo.Category != FileErrorCategory.Value0 || imageFile.IsInaccessible() || imageFile.IsCorrupted())
			{
				MessageDialog.ShowWarning(string.Format(Translations._("Error reading file: '{0}'."), imageFile.GetSourceName()) + " " + errorInfo.Details, Translations._("File Error:"));
				return;
			}
			OpenImageFile(imageFile);
		}

		public override bool CanUndo()
		{
			return actionQueue.CanUndo();
		}

		public override bool CanRedo()
		{
			return actionQueue.CanRedo();
		}

		public override string UndoDescription()
		{
			return actionQueue.GetUndoText();
		}

		public override string RedoDescription()
		{
			return actionQueue.GetRedoText();
		}

		public override void Undo()
		{
			actionQueue.Undo();
		}

		public override void Redo()
		{
			actionQueue.Redo();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				session.PickerSignal.Unsubscribe(new VoidCallback(OnPickerChanged));
				session.FileSelectionSignal.Unsubscribe(new VoidCallback(OnFileSelectionChanged));
				session.ZoomSignal.Unsubscribe(new VoidCallback(OnZoomLevelChanged));
				session.GetBrowser().changeTracker.RemoveHandler(new CountCallback(OnPagesChanged));
				application.mainWindow.openToolStripMenuItem.Click -= new EventHandler(OnOpenClicked);
			}
			base.Dispose(disposing);
		}
	}
}

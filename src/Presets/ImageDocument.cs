/*
 * Base class for editable image documents. It tracks dirty, new and export state, saves to the
 * project file held in DocumentFile, exports the rendered image to TIFF or JPEG, hands exports to
 * an external editor, and raises DirtyChanged and FileLoaded. Subclasses supply the renderer
 * pyramid, the list of temporary files and the document kind. Project saves go through
 * WriteProjectFile, which clears the dirty state when it succeeds. An export clears the dirty
 * state only for export documents. DocumentFile must be set before any save, close prompt or
 * dialog method runs, because these read its paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using OloLocalize;
using App.Ui;
using App.Color;

namespace App.Presets {

//=========================================================================================

abstract internal class ImageDocument : HistoryDocument {

   /// <summary>
   /// Created lazily by UpdateAutoSave and restarted after each autosave, so it measures the time
   /// since the last autosave.
   /// </summary>
   protected ElapsedTimer AutoSaveTimer;
   /// <summary>
   /// When set, closing first tries a silent project write and prompts only if that fails.
   /// SaveDocument also skips its first-save file dialog when this is set.
   /// </summary>
   protected bool HasHistory;
   /// <summary>
   /// Stays true until a save or an export marks the document clean. Together with no history and
   /// no export flag, it makes SaveDocument ask for a file name.
   /// </summary>
   protected bool IsNew;
   protected ProjectFile DocumentFile;
   /// <summary>
   /// Preview panel whose rendering is switched off during exports. It may be null.
   /// </summary>
   public PreviewPanel RenderGate;
   /// <summary>
   /// Export documents save through the export dialog in SaveAs instead of writing a project file.
   /// Only they delete their temporary files when they close.
   /// </summary>
   protected bool IsExport;
   protected bool NeedsTempCleanup;
   /// <summary>
   /// Backing value of IsDirty. Code in this class that writes it directly calls RaiseDirtyChanged
   /// itself.
   /// </summary>
   protected bool DirtyFlag;
   private EventHandler dirtyChanged;
   private EventHandler fileLoaded;
   /// <summary>
   /// Path of the image file whose metadata is copied into exported TIFF and JPEG files.
   /// </summary>
   public string WorkingPath;
   protected static int DefaultUndoLevel = 30;


//=========================================================================================

   abstract public ImagePyramid GetRenderer();
   abstract public bool IsEquivalentTo( ImageDocument otherDocument );
   /// <summary>
   /// CleanupTempFiles reads the first entry, so this must return a non-empty list whenever
   /// IsExport and NeedsTempCleanup are both true.
   /// </summary>
   abstract protected List<string> GetTempFiles();

   public ImageDocument( string pID, bool pHistorySupport,
                         bool pUndoSupport, int pMaxUndoLevel ) :
      base( pID, pHistorySupport, pUndoSupport, pMaxUndoLevel ) {

      bool constructed = false;
      try {
         // Starts clean, new, without a file and not as an export. If setup throws, the base is
         // disposed.
         DirtyFlag = false;
         HasHistory = false;
         IsNew = true;
         DocumentFile = null;
         WorkingPath = null;
         IsExport = false;
         NeedsTempCleanup = false;
         constructed = true;
      }
      finally {
         if( !constructed )
            base.Dispose( true );
      }
   }

//=========================================================================================
   protected virtual int GetChannelCount() { return 2; }

   /// <summary>
   /// Replaces DocumentFile with a project file object for the given path, then raises FileLoaded.
   /// Nothing is written here; callers write afterwards through WriteProjectFile.
   /// </summary>
   protected void LoadFile( string filename ) {
      ProjectFileType fileType = new ProjectFileType( MainApplication.GetInstance() );
      DocumentFile = fileType.CreateFile( filename ) as ProjectFile;
      RaiseFileLoaded();
   }

   //=====================================================================================
   public virtual bool ConfirmClose() {
      // Export temp files are removed only when the close goes ahead, with or without a prompt;
      // a cancelled close keeps them for the document that stays open.
      // While commands are enabled, closing is always allowed without saving.
      if( MainApplication.GetInstance().AreCommandsEnabled() ) {
         // Temporary files are removed even though the document may be dirty.
         CleanupTempFiles();
         return true;
      }

      // A clean document closes without a prompt.
      if( !DirtyFlag ) {
         CleanupTempFiles();
         return true;
      }

      bool res = true;
      bool askUser = false;
      // Value1 is the mode used for this silent close-time write. Only the default category and
      // Value7 count as success, the same test WriteProjectFile uses.
      if( HasHistory ) {
         FileErrorCategory status = WriteProjectFile( ErrorHandlingMode.Value1 ).Category;
         askUser = status != default( FileErrorCategory ) && status != FileErrorCategory.Value7;
      }

      // Without history the user is always asked; with history, only when the silent write failed.
      // Cancel keeps the document open. Yes closes only if SaveDocument succeeds. Any other answer
      // closes without saving.
      if( !HasHistory || askUser ) {
         string fileName = FileHelper.GetFileName( DocumentFile.GetSourcePath() );
         DialogResult resDlg = MessageDialog.ShowQuestion( string.Format( Translations._( "Save changes to file '{0}' before closing?" ), fileName ), Translations._( "File not saved" ) );
         if( resDlg == DialogResult.Cancel ) {
            res = false;
         }
         else if( resDlg == DialogResult.Yes ) {
            res = SaveDocument();
         }
      }
      if( res )
         CleanupTempFiles();
      return res;
   }

   //=====================================================================================
   private void CleanupTempFiles() {
      // Cleanup runs only for export documents that are flagged for it.
      if( !IsExport || !NeedsTempCleanup )
         return;

      List<string> files = GetTempFiles();
      foreach( string file in files ) {
         // A single file without the temp prefix stops the whole cleanup, so nothing at all is
         // deleted.
         if( !Path.GetFileName( file ).ToLowerInvariant().StartsWith( "__photoengine_temp" ) )
            return;
      }

      string directory = Path.GetDirectoryName( files[0] ).ToLowerInvariant();
      // Deletion happens only when the last path segment starts with "_photoengine_import".
      // Example: in "c:\x\_photoengine_import7", the match and the last separator share one index,
      // so files and folder are deleted. In "c:\x\_photoengine_import\sub", the last separator
      // comes later, so nothing is deleted.
      int importIndex = directory.LastIndexOf( Path.DirectorySeparatorChar + "_photoengine_import" );
      if( importIndex != -1 && directory.LastIndexOf( Path.DirectorySeparatorChar ) <= importIndex ) {
         foreach( string file in files ) {
            if( File.Exists( file ) )
               File.Delete( file );
         }
         if( Directory.Exists( directory ) )
            Directory.Delete( directory );
      }
   }

   //=====================================================================================
   protected FileErrorInfo WriteProjectFile( ErrorHandlingMode mode ) {
      FileErrorInfo result = null;
      // The thumbnail is rendered at ImageFile.DefaultSize only to be stored with the project, and
      // the using block disposes it once the save returns.
      using( Bitmap thumbnail = GetRenderer().GetThumbnail( ImageFile.DefaultSize ) ) {
         result = DocumentFile.SaveAndAddToRecent( this, GetDocumentKind(), GetChannelCount(), thumbnail, mode );
      }

      FileErrorCategory status = result.Category;
      // On success, DirtyChanged is raised only if the document was dirty. The full result is
      // returned so callers can apply their own success test.
      if( status == default( FileErrorCategory ) || status == FileErrorCategory.Value7 ) {
         if( DirtyFlag ) {
            DirtyFlag = false;
            IsNew = false;
            RaiseDirtyChanged();
         }
      }
      return result;
   }

//=========================================================================================
   public virtual bool SaveDocument() {
      // A clean document has nothing to save and reports success.
      if( !DirtyFlag )
         return true;

      // saved once, count
      ExpiryGuard.CheckCount++;
      if( ExpiryGuard.ExpiredCount > 0 ) Process.GetCurrentProcess().Kill();
      DateTime dtDeadline = new DateTime( (int)ExpiryGuard.ExpiryYear, (int)ExpiryGuard.ExpiryMonth, (int)ExpiryGuard.ExpiryDay );
      if( DateTime.Now > dtDeadline )
         ExpiryGuard.ExpiredCount++;

      bool retVal = true;
      // The first save of a new document without history asks for a path. Cancelling or choosing a
      // wrong extension returns false without writing anything. On success, the chosen path
      // becomes DocumentFile before the write below.
      if( !HasHistory && IsNew && !IsExport ) {
         ProjectFileType fileType = new ProjectFileType( MainApplication.GetInstance() );
         SaveFileDialog saveFileDialog1 = new SaveFileDialog();
         saveFileDialog1.FileName = DocumentFile.GetSourceName();
         saveFileDialog1.InitialDirectory = Path.GetDirectoryName( DocumentFile.GetSourcePath() );
         saveFileDialog1.Filter = String.Format( "{0} (*{1})|*{1}", fileType.GetDescription(), fileType.GetExtensions()[0] );

         if( saveFileDialog1.ShowDialog() == DialogResult.OK &&
             FileHelper.ValidateExtension( saveFileDialog1.FileName, fileType.GetExtensions()[0] ) ) {
            LoadFile( saveFileDialog1.FileName );
            IsNew = false;
         }
         else {
            return false;
         }
      }

      if( !IsExport ) {
         // Uses write mode Value3. The save fails on any category other than the default and
         // Value7.
         FileErrorCategory status = WriteProjectFile( ErrorHandlingMode.Value3 ).Category;
         if( status != default( FileErrorCategory ) && status != FileErrorCategory.Value7 )
            retVal = false;
      }
      else {
         // Export documents save by exporting, and SaveAs decides the format from the dialog.
         retVal = SaveAs();
      }
      return retVal;
   }

   //--------------------------------------------------------------------------------------
   protected void UpdateAutoSave() {
      if( !DirtyFlag || !HasHistory )
         return;

      if( AutoSaveTimer == null ) {
         AutoSaveTimer = new ElapsedTimer();
      }
      else if( AutoSaveTimer.GetElapsedMilliseconds() < 30000L ) {
         return;
      }

      WriteProjectFile( ErrorHandlingMode.Value3 );
      AutoSaveTimer.Stop();
      AutoSaveTimer.Reset();
      AutoSaveTimer.Start();
   }

   //=====================================================================================
   public bool SaveAs() {
      // Filter indexes are one-based. For export documents, 1 is TIFF and 2 is JPEG. For other
      // documents, 1 is the project format, 2 is TIFF and 3 is JPEG. A cancelled dialog or a
      // mismatched extension returns false without saving.
      SaveFileDialog saveFileDialog1;
      bool res = false;

      // show file save dialog
      saveFileDialog1 = new SaveFileDialog();
      saveFileDialog1.FileName = DocumentFile.GetSourceBaseName();
      saveFileDialog1.InitialDirectory = Path.GetDirectoryName( DocumentFile.GetSourcePath() );

      if( IsExport ) {
         saveFileDialog1.Filter = TiffExporter.GetFileFilter();
         saveFileDialog1.Filter += "|" + JpegExporter.GetFileFilter();
         saveFileDialog1.DefaultExt = TiffExporter.GetFileExtension();

         if( saveFileDialog1.ShowDialog() == DialogResult.OK ) {
            // saved an image, count
            ExpiryGuard.CheckCount++;
            if( ExpiryGuard.ExpiredCount > 0 ) Process.GetCurrentProcess().Kill();
            DateTime dtDeadline = new DateTime( (int)ExpiryGuard.ExpiryYear, (int)ExpiryGuard.ExpiryMonth, (int)ExpiryGuard.ExpiryDay );
            if( DateTime.Now > dtDeadline )
               ExpiryGuard.ExpiredCount++;

            if( saveFileDialog1.FilterIndex == 1 ) {
               if( FileHelper.ValidateExtension( saveFileDialog1.FileName, TiffExporter.GetFileExtension() ) ) {
                  res = ExportImageWithPreferences( saveFileDialog1.FileName );
               }
               else {
                  res = false;
               }
            }
            else if( saveFileDialog1.FilterIndex == 2 ) {
               if( FileHelper.ValidateExtension( saveFileDialog1.FileName, JpegExporter.GetFileExtension() ) ) {
                  res = ExportProjectWithPreferences( saveFileDialog1.FileName );
               }
               else {
                  res = false;
               }
            }
         }
      }
      else {
         ProjectFileType fileType = new ProjectFileType( MainApplication.GetInstance() );

         saveFileDialog1.Filter = String.Format( "{0} (*{1})|*{1}", fileType.GetDescription(), fileType.GetExtensions()[0] );
         saveFileDialog1.Filter += "|" + TiffExporter.GetFileFilter();
         saveFileDialog1.Filter += "|" + JpegExporter.GetFileFilter();
         saveFileDialog1.DefaultExt = fileType.GetExtensions()[0];

         if( saveFileDialog1.ShowDialog() == DialogResult.OK ) {
            DateTime dtDeadline;
            // saved once, count
            ExpiryGuard.CheckCount++;
            if( ExpiryGuard.ExpiredCount > 0 ) Process.GetCurrentProcess().Kill();
            dtDeadline = new DateTime( (int)ExpiryGuard.ExpiryYear, (int)ExpiryGuard.ExpiryMonth, (int)ExpiryGuard.ExpiryDay );
            if( DateTime.Now > dtDeadline )
               ExpiryGuard.ExpiredCount++;

            if( saveFileDialog1.FilterIndex == 1 ) {
               if( FileHelper.ValidateExtension( saveFileDialog1.FileName, fileType.GetExtensions()[0] ) ) {
                  // Switches DocumentFile to the chosen path before writing, so later saves and
                  // autosaves go to the new file.
                  LoadFile( saveFileDialog1.FileName );
                  // Only Value0 counts as success here, which is stricter than the success test in
                  // WriteProjectFile.
                  res = ( WriteProjectFile( ErrorHandlingMode.Value3 ).Category == FileErrorCategory.Value0 );
               }
               else {
                  res = false;
               }
            }
            else if( saveFileDialog1.FilterIndex == 2 ) {
               // the filter for saving the image
               if( FileHelper.ValidateExtension( saveFileDialog1.FileName, TiffExporter.GetFileExtension() ) ) {
                  res = ExportImageWithPreferences( saveFileDialog1.FileName );
               }
               else {
                  res = false;
               }
            }
            else if( saveFileDialog1.FilterIndex == 3 ) {
               // the filter for saving the image
               if( FileHelper.ValidateExtension( saveFileDialog1.FileName, JpegExporter.GetFileExtension() ) ) {
                  res = ExportProjectWithPreferences( saveFileDialog1.FileName );
               }
               else {
                  res = false;
               }
            }
         }
      }

      return res;
   }

   //--------------------------------------------------------------------------------------
   private bool ExportImageWithPreferences( string pFilename ) {
      UserPreferences settings = MainApplication.GetInstance().GetPreferences();
      // Exports with the TIFF settings and artist details from the user preferences, and shows the
      // exporter's dialog.
      return ExportImage( pFilename, settings.TiffSettings, settings.Artist, true );
   }

   //--------------------------------------------------------------------------------------
   public bool ExportImage( string pFilename, TiffExportSettings pSettings,
                            ArtistInfo pArtistInfo, bool pShowDialog ) {
      // Returns false without exporting while commands are enabled, the same state in which
      // ConfirmClose closes at once.
      if( MainApplication.GetInstance().AreCommandsEnabled() )
         return false;

      TiffExporter exporter = new TiffExporter( MainApplication.GetInstance().GetDisplayName() );
      exporter.SetExportSettings( pSettings );
      exporter.SetArtistInfo( pArtistInfo );

      MetaDataReader metaData = new MetaDataReader();
      metaData.SetMetaDataSource( MainApplication.GetInstance().CreateImageFile( WorkingPath ) );
      exporter.SetMetaDataReader( metaData );

      ImagePyramid pyramid = GetRenderer();
      // The thumbnail is taken before level 0 is unloaded and is passed to the exporter. The
      // finally block disposes it.
      Bitmap thumbnail = pyramid.GetThumbnail( ImageFile.DefaultSize );

      PreviewPanel panel = RenderGate;
      // Preview rendering is switched off for the export and switched back on in finally, even if
      // the export throws. RenderGate is read again there, so the panel current at that moment is
      // re-enabled.
      if( panel != null )
         panel.RenderingEnabled = false;
      pyramid.UnloadLevel( 0 );

      bool res = false;
      try {
         if( pShowDialog ) {
            res = exporter.ExportWithDialog( pFilename, pyramid.CreateExportCallback(), thumbnail );
         }
         else {
            res = exporter.Export( pFilename, pyramid.CreateExportCallback(), thumbnail );
         }
         // Preferences are saved only after a successful export.
         if( res )
            MainApplication.GetInstance().SavePreferences();
      }
      finally {
         panel = RenderGate;
         if( panel != null )
            panel.RenderingEnabled = true;
         if( thumbnail != null )
            thumbnail.Dispose();
      }

      // Only export documents become clean through an export; a project document stays dirty until
      // its project file is written.
      if( res && IsExport && DirtyFlag ) {
         DirtyFlag = false;
         IsNew = false;
         RaiseDirtyChanged();
      }
      return res;
   }

   //--------------------------------------------------------------------------------------
   public bool ExportImageDialog() {
      // TIFF-only dialog. It returns false when cancelled or when the name lacks the TIFF
      // extension.
      SaveFileDialog saveFileDialog1 = new SaveFileDialog();
      saveFileDialog1.FileName = DocumentFile.GetSourceBaseName();
      saveFileDialog1.InitialDirectory = Path.GetDirectoryName( DocumentFile.GetSourcePath() );
      saveFileDialog1.DefaultExt = TiffExporter.GetFileExtension();
      saveFileDialog1.Filter = TiffExporter.GetFileFilter();

      bool res = false;
      if( saveFileDialog1.ShowDialog() == DialogResult.OK ) {
         if( FileHelper.ValidateExtension( saveFileDialog1.FileName, TiffExporter.GetFileExtension() ) ) {
            res = ExportImageWithPreferences( saveFileDialog1.FileName );
         }
         else {
            res = false;
         }
      }
      return res;
   }

   //--------------------------------------------------------------------------------------
   private bool ExportProjectWithPreferences( string pFilename ) {
      UserPreferences settings = MainApplication.GetInstance().GetPreferences();
      // Exports with the JPEG settings and artist details from the user preferences, and shows the
      // exporter's dialog.
      return ExportProject( pFilename, settings.JpegSettings, settings.Artist, true );
   }

   //--------------------------------------------------------------------------------------
   public bool ExportProject( string pFilename, JpegExporterSettings pSettings,
                              ArtistInfo pArtistInfo, bool pShowDialog ) {
      // Follows the same steps as ExportImage but for JPEG. No thumbnail is passed, so nothing
      // needs disposing, and rendering is switched off before the pyramid is fetched.
      if( MainApplication.GetInstance().AreCommandsEnabled() )
         return false;

      JpegExporter exporter = new JpegExporter( MainApplication.GetInstance().GetDisplayName() );
      exporter.SetExportSettings( pSettings );
      exporter.SetArtistInfo( pArtistInfo );

      MetaDataReader metaData = new MetaDataReader();
      metaData.SetMetaDataSource( MainApplication.GetInstance().CreateImageFile( WorkingPath ) );
      exporter.SetMetaDataReader( metaData );

      PreviewPanel panel = RenderGate;
      if( panel != null )
         panel.RenderingEnabled = false;

      ImagePyramid pyramid = GetRenderer();
      pyramid.UnloadLevel( 0 );

      bool res = false;
      try {
         if( pShowDialog ) {
            res = exporter.ExportWithDialog( pFilename, pyramid.CreateExportCallback(), null );
         }
         else {
            res = exporter.Export( pFilename, pyramid.CreateExportCallback(), null );
         }
         if( res )
            MainApplication.GetInstance().SavePreferences();
      }
      finally {
         panel = RenderGate;
         if( panel != null )
            panel.RenderingEnabled = true;
      }

      if( res && IsExport && DirtyFlag ) {
         DirtyFlag = false;
         IsNew = false;
         RaiseDirtyChanged();
      }
      return res;
   }

   //--------------------------------------------------------------------------------------
   public bool ExportProjectDialog() {
      // JPEG-only dialog. It returns false when cancelled or when the name lacks the JPEG
      // extension.
      SaveFileDialog saveFileDialog1 = new SaveFileDialog();
      saveFileDialog1.FileName = DocumentFile.GetSourceBaseName();
      saveFileDialog1.InitialDirectory = Path.GetDirectoryName( DocumentFile.GetSourcePath() );
      saveFileDialog1.DefaultExt = JpegExporter.GetFileExtension();
      saveFileDialog1.Filter = JpegExporter.GetFileFilter();

      bool res = false;
      if( saveFileDialog1.ShowDialog() == DialogResult.OK ) {
         if( FileHelper.ValidateExtension( saveFileDialog1.FileName, JpegExporter.GetFileExtension() ) ) {
            res = ExportProjectWithPreferences( saveFileDialog1.FileName );
         }
         else {
            res = false;
         }
      }
      return res;
   }

   //=====================================================================================
   public void OpenInExternalEditor() {
      // Exports to a user-chosen file in the format set by the application's external-editor type,
      // then starts the configured editor on that file. Cancelling or a wrong extension returns
      // silently, with no message.
      MainApplication oApp = MainApplication.GetInstance();
      ExternalEditorExportFileType fileType = oApp.GetExportFileType();

      SaveFileDialog saveFileDialog1 = new SaveFileDialog();
      saveFileDialog1.Title = Translations._( "Export to External Editor" );
      saveFileDialog1.FileName = DocumentFile.GetSourceBaseName();
      saveFileDialog1.InitialDirectory = Path.GetDirectoryName( DocumentFile.GetSourcePath() );
      // The default ExternalEditorExportFileType selects TIFF. Any other value selects JPEG.
      if( fileType == default( ExternalEditorExportFileType ) ) {
         saveFileDialog1.DefaultExt = TiffExporter.GetFileExtension();
         saveFileDialog1.Filter = TiffExporter.GetFileFilter();
      }
      else {
         saveFileDialog1.DefaultExt = JpegExporter.GetFileExtension();
         saveFileDialog1.Filter = JpegExporter.GetFileFilter();
      }

      if( saveFileDialog1.ShowDialog() != DialogResult.OK )
         return;

      bool exported;
      if( fileType == default( ExternalEditorExportFileType ) ) {
         if( !FileHelper.ValidateExtension( saveFileDialog1.FileName, TiffExporter.GetFileExtension() ) )
            return;
         exported = ExportImageWithPreferences( saveFileDialog1.FileName );
      }
      else {
         if( !FileHelper.ValidateExtension( saveFileDialog1.FileName, JpegExporter.GetFileExtension() ) )
            return;
         exported = ExportProjectWithPreferences( saveFileDialog1.FileName );
      }

      // The editor is started only after a successful export.
      if( exported ) {
         string editorPath = oApp.GetExternalEditorPath();
         string arguments = saveFileDialog1.FileName;
         // A path with spaces is quoted so the editor receives it as one argument. For example,
         // C:\My Pics\a.tif becomes "C:\My Pics\a.tif".
         if( arguments.Contains( " " ) ) {
            string quote = "\"";
            arguments = quote + arguments + quote;
         }
         try {
            // With UseShellExecute set, the editor path is started through the shell. Any failure
            // to start shows a warning instead of being passed on.
            Process editor = new Process();
            editor.StartInfo.UseShellExecute = true;
            editor.StartInfo.FileName = editorPath;
            editor.StartInfo.Arguments = arguments;
            editor.Start();
         }
         catch( Exception ) {
            MessageDialog.ShowWarning( Translations._( "Unable to start external editor. Please verify settings located in 'Edit > External Editor Preferences...' menu." ), Translations._( "External Editor Error" ) );
         }
      }
   }

   //=====================================================================================
   public virtual void SavePreset() {
      // The base implementation always throws NotImplementedError, so subclasses that offer
      // presets must override it.
      throw new NotImplementedError( Translations.InternalError, "cDrabeVexModule::SavePreset() is not implemented.", 785, "XXXOLOJsEYcgUHxssjAIiQlnfAOLOXXX", "Wed Oct 23 15:23:54 2019", "XXXOLOSjSliirPRSmNhRsKhlmnyekIdKkoIKzucLbjRfnYvGUnqELpNwwpNofLOLOXXX" );
   }

   //=====================================================================================
   public virtual void ApplyPreset( ProjectPreset values ) {
      // Always throws NotImplementedError here; subclasses that apply presets must override it.
      throw new NotImplementedError( Translations.InternalError, "cDrabeVexModule::ApplyPreset() is not implemented.", 791, "XXXOLOJsEYcgUHxssjAIiQlnfAOLOXXX", "Wed Oct 23 15:23:54 2019", "XXXOLOpxlHUuDomsxfstkIRFNtKCKGYARCFQAXkArLHSbrnMdzmSBfSTofOrVEjavrixHtZqlEcdoekzoXGDnkOZDoOLOXXX" );
   }

   //=====================================================================================
   public virtual void PreviewPreset( ProjectPreset values ) {
      // Always throws NotImplementedError here; subclasses that preview presets must override it.
      throw new NotImplementedError( Translations.InternalError, "cDrabeVexModule::PreviewPreset() is not implemented.", 797, "XXXOLOJsEYcgUHxssjAIiQlnfAOLOXXX", "Wed Oct 23 15:23:54 2019", "XXXOLOIvheRGkQjVIcQFxkPmhENQpnzclrvnkNlDtrEwFERPzXWiGWRgSMnIzyyRqEIovxXHcycoLeoedrQyYzzasaGdOLOXXX" );
   }



   ///////////////////////////////////////
   //// Properties

   public bool IsDirty {
      get { return DirtyFlag; }

      set {
         // The event fires only on a real change, so setting the current value again raises
         // nothing.
         if( value != DirtyFlag ) {
            DirtyFlag = value;
            RaiseDirtyChanged();
         }
      }
   }

   public event EventHandler DirtyChanged {
      // The synchronized accessors lock on the instance, so concurrent subscribe and unsubscribe
      // calls do not lose handlers.
      [MethodImpl( MethodImplOptions.Synchronized )]
      add { dirtyChanged += value; }
      [MethodImpl( MethodImplOptions.Synchronized )]
      remove { dirtyChanged -= value; }
   }

   protected void OnDirtyChanged( Object sender, EventArgs e ) {
      // The handler is copied to a local first, so an unsubscribe between the null check and the
      // call cannot leave a null delegate.
      EventHandler handler = dirtyChanged;
      if( handler != null )
         handler( sender, e );
   }

   //--------------------------------------------------------------------------------------
   protected void RaiseDirtyChanged() {
      OnDirtyChanged( this, new EventArgs() );
   }

   public String DocumentName {
      // Returns the file name of DocumentFile's source path, or null before any file has been set.
      get {
         ProjectFile file = DocumentFile;
         if( file != null )
            return FileHelper.GetFileName( file.GetSourcePath() );
         return null;
      }
   }

   public event EventHandler FileLoaded {
      // Raised by LoadFile after DocumentFile has been replaced; add and remove are synchronized
      // on the instance.
      [MethodImpl( MethodImplOptions.Synchronized )]
      add { fileLoaded += value; }
      [MethodImpl( MethodImplOptions.Synchronized )]
      remove { fileLoaded -= value; }
   }

   protected void OnFileLoaded( Object sender, EventArgs e ) {
      EventHandler handler = fileLoaded;
      if( handler != null )
         handler( sender, e );
   }

   //--------------------------------------------------------------------------------------
   protected void RaiseFileLoaded() {
      OnFileLoaded( this, new EventArgs() );
   }
}

//=========================================================================================

} // namespace App.Presets

using System.Collections.Generic;
using App.Ui;
using OloLocalize;

namespace App.Presets
{
    /// <summary>
    /// Execute applies the addition, and Undo restores the list saved in CanExecute. Redo
    /// reapplies the addition.
    /// </summary>
    class AddImagesCommand : UndoableAction
    {
        private RecentFoldersManager m_pFrom;
        private List<ImageItem> m_vList;
        private List<ImageItem> m_vAddItems;

        public AddImagesCommand( RecentFoldersManager pFrom, List<ImageItem> pAddItems ) {
            m_pFrom = pFrom;
            m_vAddItems = pAddItems;
        }

        public override string GetDescription( ) {
            return Translations._( "Add image(s) to Image Selection" );
        }

        /// <summary>
        /// Takes the snapshot that Undo restores, so this must run before the list changes.
        /// </summary>
        public override bool CanExecute( ) {
            m_vList = m_pFrom.Picker.CloneImages( );
            return true;
        }

        public override bool Execute( ) {
            bool bDone = false;
            // With an empty list this returns false; otherwise it returns false when every image
            // was already present.
            if ( m_vAddItems.Count > 0 ) {
                bDone = m_pFrom.Picker.AddImages( m_vAddItems );
            }
            return bDone;
        }

        public override bool Undo( ) {
            m_pFrom.Picker.RestoreImages( m_vList );
            return true;
        }

        public override bool Redo( ) {
            return Execute( );
        }
    }

    /// <summary>
    /// Same pairing as AddImagesCommand. Execute applies the removal, which throws if any
    /// image is no longer present.
    /// </summary>
    class RemoveImagesCommand : UndoableAction
    {
        private RecentFoldersManager m_pFrom;
        private List<ImageItem> m_vList;
        private List<ImageItem> m_vRemoveItems;

        public RemoveImagesCommand( RecentFoldersManager pFrom, List<ImageItem> pRemoveItems ) {
            m_pFrom = pFrom;
            m_vRemoveItems = pRemoveItems;
        }

        public override string GetDescription( ) {
            return Translations._( "Remove image(s) from Image Selection" );
        }

        public override bool CanExecute( ) {
            m_vList = m_pFrom.Picker.CloneImages( );
            return true;
        }

        public override bool Execute( ) {
            bool bDone = false;
            if ( m_vRemoveItems.Count > 0 ) {
                m_pFrom.Picker.RemoveImages( m_vRemoveItems );
                bDone = true;
            }
            return bDone;
        }

        public override bool Undo( ) {
            m_pFrom.Picker.RestoreImages( m_vList );
            return true;
        }

        public override bool Redo( ) {
            return Execute( );
        }
    }

    /// <summary>
    /// Execute clears the list, and Undo restores the snapshot taken in CanExecute.
    /// </summary>
    class ClearImagesCommand : UndoableAction
    {
        private RecentFoldersManager m_pFrom;
        private List<ImageItem> m_vList;

        public ClearImagesCommand( RecentFoldersManager pFrom ) {
            m_pFrom = pFrom;
        }

        public override string GetDescription( ) {
            return Translations._( "Remove all images from Image Selection" );
        }

        public override bool CanExecute( ) {
            m_vList = m_pFrom.Picker.CloneImages( );
            return true;
        }

        public override bool Execute( ) {
            m_pFrom.Picker.ClearImages( );
            return true;
        }

        public override bool Undo( ) {
            m_pFrom.Picker.RestoreImages( m_vList );
            return true;
        }

        public override bool Redo( ) {
            return Execute( );
        }
    }
}

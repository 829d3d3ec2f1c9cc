/*
 * Base class for rooms. It keeps a room-changed event behind add, remove and raise methods, and
 * provides virtual hooks for undo, refresh, entering, leaving and clipboard actions. The defaults
 * return false or an empty string, or do nothing. ShowRoom and ActivateRoom refresh commands.
 */
using System.Windows.Forms;

namespace App.Presets
{
    internal class RoomControl : UserControl
    {
        /// <summary>
        /// Null until a handler is added.
        /// </summary>
        private System.EventHandler roomChanged;

        /// <summary>
        /// Adds a handler of the "room changed" notification, raised when the room's undo state
        /// or content changes.
        /// </summary>
        public void AddRoomChangedHandler(System.EventHandler handler)
        {
            roomChanged += handler;
        }

        public void RemoveRoomChangedHandler(System.EventHandler handler)
        {
            roomChanged -= handler;
        }

        /// <summary>
        /// The null check avoids invoking when no handler is registered.
        /// </summary>
        protected void RaiseRoomChanged()
        {
            if (roomChanged != null)
            {
                roomChanged(this, System.EventArgs.Empty);
            }
        }

        public virtual bool CanUndo()
        {
            return false;
        }
        public virtual bool CanRedo()
        {
            return false;
        }
        public virtual string UndoDescription()
        {
            return "";
        }
        public virtual string RedoDescription()
        {
            return "";
        }
        public virtual void Undo()
        {

        }
        public virtual void Redo()
        {

        }
        /// <summary>
        /// With the default NeedsRefresh returning false, nothing is refreshed unless a derived
        /// room overrides NeedsRefresh to return true.
        /// </summary>
        public virtual void RefreshState()
        {
            if (NeedsRefresh())
            {
                RefreshContent();
                RefreshCommands();
            }
        }
        public virtual bool NeedsRefresh()
        {
            return false;
        }
        public virtual bool CanLeave()
        {
            return true;
        }
        public virtual void RefreshContent()
        {

        }
        public virtual void EnterRoom()
        {

        }
        public virtual void LeaveRoom()
        {

        }
        public virtual void ShowRoom()
        {
            RefreshCommands();
        }
        public virtual void HideRoom()
        {

        }
        public virtual void RefreshCommands()
        {

        }
        public virtual void ActivateRoom()
        {
            RefreshCommands();
        }
        public virtual void CopySelection()
        {

        }
        public virtual void PasteSelection()
        {

        }
    }
}

using System;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    /// <summary>
    /// Connects a notes editor to the host's data service.
    /// </summary>
    public class NotesEditorPresenter : IDisposable
    {
        public INotesEditor View { get; set; }

        /// <summary>
        /// The host's data service; without one, notes are editable and every owner counts as present.
        /// </summary>
        public IDataService DBManager { get; set; }

        public bool IsReadOnly()
        {
            return DBManager != null && DBManager.IsReadOnly;
        }

        /// <summary>
        /// Whether the record that holds the item's note is still part of the tree.
        /// </summary>
        public bool OwnerExists(NoteItem item)
        {
            return DBManager == null || (item.Owner != null && DBManager.Exists(item.Owner));
        }

        public void Dispose()
        {
            View = null;
            DBManager = null;
        }
    }
}

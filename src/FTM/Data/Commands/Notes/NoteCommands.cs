using System;
using FTM.UI.Common;
using MyFamily.Shared.Interfaces;

namespace FTM.Data.Commands.Notes
{
    /// <summary>
    /// Brackets one change of a note in the host's data.
    /// </summary>
    public interface INoteCommand : IDisposable
    {
    }

    /// <summary>
    /// A note command: the scope of one change, keeping the note item and the data service it is
    /// given. Nothing in this library undoes it.
    /// </summary>
    public abstract class NoteCommand : INoteCommand
    {
        public NoteItem NoteItem { get; internal set; }

        public IDataService DataService { get; internal set; }

        public void Dispose()
        {
        }
    }

    public class CommandCreateNote : NoteCommand
    {
    }

    public class CommandEditNote : NoteCommand
    {
    }

    public class CommandDeleteNote : NoteCommand
    {
    }

    public class CommandSetNotePrivacy : NoteCommand
    {
        public bool IsPrivate { get; internal set; }
    }
}

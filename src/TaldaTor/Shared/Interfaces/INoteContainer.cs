using System;
using FTM.Data;

namespace TaldaTor.Shared.Interfaces
{
    /// <summary>
    /// A record that holds notes.
    /// </summary>
    public interface INoteContainer
    {
        INoteCollection Notes { get; }
    }

    /// <summary>
    /// The notes of one record.
    /// </summary>
    public interface INoteCollection
    {
        INote Find(Predicate<INote> match);

        INote Find(NoteType type);

        INote Create(NoteData data);

        void Delete(INote note);
    }
}

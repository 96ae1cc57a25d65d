using FTM.Data;
using FTM.Shared;

namespace FTM.UI.Common
{
    /// <summary>
    /// The kind of record whose note an editor shows.
    /// </summary>
    public enum NoteOwner
    {
        Person,
        Relationship,
        Fact,
        FactInContext,
        Media,
        Source,
        Place,
    }

    /// <summary>
    /// One note that an editor shows: its owner, its type and the stored note, if there is one yet.
    /// </summary>
    public class NoteItem
    {
        public NoteItem(IPerson person, INote note, NoteType noteType)
            : this(NoteOwner.Person, note, noteType)
        {
            Person = person;
        }

        public NoteItem(IRelationship relationship, INote note)
            : this(NoteOwner.Relationship, note, NoteType.General)
        {
            Relationship = relationship;
        }

        public NoteItem(IFact fact, INote note, NoteOwner noteOwner)
            : this(noteOwner, note, NoteType.General)
        {
            Fact = fact;
        }

        public NoteItem(IMedia media, INote note, NoteType noteType)
            : this(NoteOwner.Media, note, noteType)
        {
            Media = media;
        }

        public NoteItem(ICitation source, INote note, NoteType noteType)
            : this(NoteOwner.Source, note, noteType)
        {
            Source = source;
        }

        public NoteItem(IPlace place, INote note, NoteType noteType)
            : this(NoteOwner.Place, note, noteType)
        {
            Place = place;
        }

        private NoteItem(NoteOwner noteOwner, INote note, NoteType noteType)
        {
            NoteOwner = noteOwner;
            Note = note;
            NoteType = noteType;
        }

        public INote Note { get; set; }

        public NoteOwner NoteOwner { get; }

        public NoteType NoteType { get; }

        /// <summary>
        /// True when the editor holds changes not yet written to the note.
        /// </summary>
        public bool IsDirty { get; set; }

        public IPerson Person { get; }

        public IRelationship Relationship { get; }

        public IFact Fact { get; }

        public IMedia Media { get; }

        public ICitation Source { get; }

        public IPlace Place { get; }

        /// <summary>
        /// The record the note belongs to.
        /// </summary>
        public object Owner => (object)Person ?? (object)Relationship ?? (object)Fact ?? (object)Media ?? (object)Source ?? Place;
    }
}

/*
 * Provides small in-memory implementations of the note, record, fact and data-service interfaces
 * that the notes editor tests pass to the editor. Every record derives from Record, whose
 * constructor gives it a NoteList owned by that record, so a note created through WithNote or by
 * the editor carries that record as its Owner. Person, Relationship and Fact answer fact queries
 * from plain fields, and Fact renders format strings by filling in placeholders. DataService keeps
 * keyed RecordCollections and a Removed list that decides whether a record still exists. Tests set
 * IsReadOnly or Removed on it to steer the editor's presenter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Data;
using FTM.Shared;
using MyFamily.Shared;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;
using TaldaTor.Shared.Interfaces;

namespace FTM.Shared.Controls.Tests
{
    /// <summary>
    /// Small in-memory records of the kind the host application hands to the notes editor.
    /// </summary>
    internal class Note : INote
    {
        public NoteType Type { get; set; }
        public string Text { get; set; }
        public bool IsPrivate { get; set; }
        public object Owner { get; set; }
    }

    /// <summary>
    /// Notes kept in a public list so tests can count and inspect them directly; every note it
    /// creates gets the owner passed to the constructor.
    /// </summary>
    internal class NoteList : INoteCollection
    {
        private readonly object _owner;
        public readonly List<INote> All = new List<INote>();

        public NoteList(object owner)
        {
            _owner = owner;
        }

        public INote Find(Predicate<INote> match) => All.Find(match);

        /// <summary>
        /// Returns the first note of the given type, or null when there is none, which the tests
        /// use to check that a note was deleted or never created.
        /// </summary>
        public INote Find(NoteType type) => All.Find(n => n.Type == type);

        public INote Create(NoteData data)
        {
            // The owner comes from the collection, not from the data, so a note always points back
            // to the record holding this list.
            var note = new Note { Type = data.Type, Text = data.Text, IsPrivate = data.IsPrivate, Owner = _owner };
            All.Add(note);
            return note;
        }

        /// <summary>
        /// Removes by reference, since Note does not override equality; passing a note from another
        /// list changes nothing.
        /// </summary>
        public void Delete(INote note) => All.Remove(note);
    }

    internal abstract class Record : INoteContainer
    {
        private readonly string _name;

        protected Record(string name)
        {
            _name = name;
            // Passing this makes the record the owner of every note created through its list.
            Notes = new NoteList(this);
        }

        public NoteList Notes { get; }

        /// <summary>
        /// Explicit implementation exposes the concrete NoteList to tests while the editor sees
        /// only INoteCollection.
        /// </summary>
        INoteCollection INoteContainer.Notes => Notes;

        /// <summary>
        /// Adds a non-private note and returns the record itself so notes can be chained in one
        /// expression, e.g. new Person("Ann Smith").WithNote(...).WithNote(...).
        /// </summary>
        public Record WithNote(NoteType type, string text)
        {
            Notes.Create(new NoteData(type, text, false));
            return this;
        }

        public override string ToString() => _name;
    }

    internal class Person : Record, IPerson, IFactList
    {
        public readonly Dictionary<FactTypeID, IFact> Preferred = new Dictionary<FactTypeID, IFact>();

        /// <summary>
        /// The id defaults to "P1", so two people built without an id share the same ID.
        /// </summary>
        public Person(string name, string id = "P1") : base(name)
        {
            ID = id;
        }

        public PersonID ID { get; }
        public Relationship Parents { get; set; }
        public IFactList Facts => this;
        /// <summary>
        /// Facts are looked up in Preferred; a type with no entry yields null rather than throwing.
        /// </summary>
        public IFact GetPreferred(FactTypeID type) => Preferred.TryGetValue(type, out var fact) ? fact : null;
        public IRelationship GetPreferredParents() => Parents;
        /// <summary>
        /// Format "S" returns the last space-separated word of the name, e.g. "Ann Smith" gives
        /// "Smith"; any other format returns the whole name.
        /// </summary>
        public string ToString(string format, IFormatProvider provider) => format == "S" ? ToString().Split(' ').Last() : ToString();
    }

    internal class Child : IChild
    {
        public IPerson Person { get; set; }
    }

    internal class Relationship : Record, IRelationship, IFactList
    {
        public readonly List<IChild> Children = new List<IChild>();

        public Relationship(string name) : base(name) { }

        public IFact UnionType { get; set; }
        public IFactList Facts => this;
        /// <summary>
        /// Only the union type is answered; every other fact type yields null.
        /// </summary>
        public IFact GetPreferred(FactTypeID type) => type == FactTypeID.UnionType ? UnionType : null;
        /// <summary>
        /// Returns the children in the order they were added, whatever sortedByBirth says.
        /// </summary>
        public IEnumerable<IChild> GetChildren(bool sortedByBirth) => Children;
    }

    internal class Citation : Record, ICitation
    {
        public Citation(string name, int id = 0) : base(name)
        {
            ID = id;
        }

        public int ID { get; }
    }

    internal class Place : Record, IPlace
    {
        public Place(string name) : base(name) { }
    }

    internal class Media : Record, IMedia
    {
        /// <summary>
        /// The caption also becomes the record name, so ToString returns the caption, which may be
        /// empty.
        /// </summary>
        public Media(string caption, string filename, int id = 0) : base(caption)
        {
            Caption = caption;
            Filename = filename;
            ID = id;
        }

        public int ID { get; }
        public string Caption { get; }
        public string Filename { get; }
        public IList<string> Categories { get; } = new List<string>();
    }

    internal class TaskItem : ITask, IOwned
    {
        public int ID { get; set; }
        public string Text { get; set; }
        public IList<string> Categories { get; } = new List<string>();
        public object Owner { get; set; }
    }

    internal class FactType : IFactType
    {
        public FactTypeInfo Info { get; set; }
        public string Label { get; set; }
        /// <summary>
        /// Default sentence template, filled in by Fact.ToString(format, provider).
        /// </summary>
        public string SentenceFormat { get; set; } = "{owner} had a {label} on {date}.";
    }

    /// <summary>
    /// A fact whose formats are templates: {label}, {date}, {place} and {owner} are filled in.
    /// </summary>
    internal class Fact : Record, IFact, IOwned, ICitationContainer, ICitationList
    {
        public readonly List<ICitation> Cited = new List<ICitation>();

        /// <summary>
        /// The record name is the label plus " in 1901", so a "Birth" fact prints as "Birth in
        /// 1901"; the print test expects exactly that text.
        /// </summary>
        public Fact(int id, string label, object owner, FactTypeInfo info = FactTypeInfo.None) : base(label + " in 1901")
        {
            ID = id;
            Type = new FactType { Label = label, Info = info };
            Owner = owner;
        }

        public int ID { get; }
        public IFactType Type { get; }
        public object Owner { get; }
        public FactDate Date { get; set; }
        public string PlaceName { get; set; } = "";
        public ICitationList Citations => this;
        public IEnumerable<ICitation> GetAll() => Cited;

        /// <summary>
        /// Placeholders are replaced one after another. With the default sentence, owner "Ann
        /// Smith", label "Birth" and no date, the result is "Ann Smith had a Birth on ." A null
        /// owner makes the owner replacement null, and string.Replace with a null new value removes
        /// the placeholder.
        /// </summary>
        public string ToString(string format, IFormatProvider provider) => format
            .Replace("{label}", Type.Label).Replace("{date}", Date?.ToString() ?? "").Replace("{place}", PlaceName).Replace("{owner}", Owner?.ToString());
    }

    internal class RecordCollection<TKey, T> : Dictionary<TKey, T>, IRecordCollection<TKey, T>
    {
        /// <summary>
        /// Returns default(T), null for reference types, when the key is missing, instead of
        /// throwing as the dictionary indexer would.
        /// </summary>
        public T Get(TKey id) => TryGetValue(id, out var record) ? record : default(T);
    }

    internal class DataService : IDataService
    {
        /// <summary>
        /// Records added here make Exists return false, which tests use to model an owner removed
        /// while its note is open.
        /// </summary>
        public readonly List<object> Removed = new List<object>();

        /// <summary>
        /// Only Media and Location are keys; GetCategories and GetCategoryId throw
        /// KeyNotFoundException for any other category type.
        /// </summary>
        public readonly Dictionary<CategoryType, IList<string>> CategoryLists = new Dictionary<CategoryType, IList<string>>
        {
            { CategoryType.Media, new List<string>() },
            { CategoryType.Location, new List<string>() },
        };

        public bool IsReadOnly { get; set; }
        public bool Exists(object record) => !Removed.Contains(record);
        public RecordCollection<FactID, IFact> FactList { get; } = new RecordCollection<FactID, IFact>();
        public RecordCollection<PersonID, IPerson> PersonList { get; } = new RecordCollection<PersonID, IPerson>();
        public RecordCollection<int, IRelationship> RelationshipList { get; } = new RecordCollection<int, IRelationship>();
        public RecordCollection<string, ICitation> CitationList { get; } = new RecordCollection<string, ICitation>();
        public RecordCollection<int, INote> NoteList { get; } = new RecordCollection<int, INote>();
        public IRecordCollection<FactID, IFact> Facts => FactList;
        public IRecordCollection<PersonID, IPerson> People => PersonList;
        public IRecordCollection<int, IRelationship> Relationships => RelationshipList;
        public IRecordCollection<string, ICitation> Citations => CitationList;
        public IRecordCollection<int, INote> Notes => NoteList;
        public IList<string> GetCategories(CategoryType type) => CategoryLists[type];

        /// <summary>
        /// Returns a 1-based position, or null when the name is not listed; e.g. with ["Family",
        /// "Travel"], "Travel" gives 2 and "Trips" gives null.
        /// </summary>
        public int? GetCategoryId(CategoryType type, string name)
        {
            int index = CategoryLists[type].IndexOf(name);
            return index < 0 ? (int?)null : index + 1;
        }
    }
}

using System;
using System.Collections.Generic;
using FTM.Data;
using FTM.Shared;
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

    internal class NoteList : INoteCollection
    {
        private readonly object _owner;
        public readonly List<INote> All = new List<INote>();

        public NoteList(object owner)
        {
            _owner = owner;
        }

        public INote Find(Predicate<INote> match) => All.Find(match);

        public INote Find(NoteType type) => All.Find(n => n.Type == type);

        public INote Create(NoteData data)
        {
            var note = new Note { Type = data.Type, Text = data.Text, IsPrivate = data.IsPrivate, Owner = _owner };
            All.Add(note);
            return note;
        }

        public void Delete(INote note) => All.Remove(note);
    }

    internal abstract class Record : INoteContainer
    {
        private readonly string _name;

        protected Record(string name)
        {
            _name = name;
            Notes = new NoteList(this);
        }

        public NoteList Notes { get; }

        INoteCollection INoteContainer.Notes => Notes;

        public Record WithNote(NoteType type, string text)
        {
            Notes.Create(new NoteData(type, text, false));
            return this;
        }

        public override string ToString() => _name;
    }

    internal class Person : Record, IPerson
    {
        public Person(string name) : base(name) { }
    }

    internal class Relationship : Record, IRelationship
    {
        public Relationship(string name) : base(name) { }
    }

    internal class Citation : Record, ICitation
    {
        public Citation(string name) : base(name) { }
    }

    internal class Place : Record, IPlace
    {
        public Place(string name) : base(name) { }
    }

    internal class Media : Record, IMedia
    {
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
    }

    internal class Fact : Record, IFact, IOwned
    {
        public Fact(int id, string label, object owner, FactTypeInfo info = FactTypeInfo.None) : base(label + " in 1901")
        {
            ID = id;
            Type = new FactType { Label = label, Info = info };
            Owner = owner;
        }

        public int ID { get; }
        public IFactType Type { get; }
        public object Owner { get; }
    }

    internal class DataService : IDataService, IFactCollection
    {
        public readonly List<Fact> FactList = new List<Fact>();
        public readonly List<object> Removed = new List<object>();

        public readonly Dictionary<CategoryType, IList<string>> CategoryLists = new Dictionary<CategoryType, IList<string>>
        {
            { CategoryType.Media, new List<string>() },
            { CategoryType.Location, new List<string>() },
        };

        public bool IsReadOnly { get; set; }
        public IFactCollection Facts => this;
        public bool Exists(object record) => !Removed.Contains(record);
        public IFact Get(int id) => FactList.Find(f => f.ID == id);
        public IList<string> GetCategories(CategoryType type) => CategoryLists[type];

        public int? GetCategoryId(CategoryType type, string name)
        {
            int index = CategoryLists[type].IndexOf(name);
            return index < 0 ? (int?)null : index + 1;
        }
    }
}

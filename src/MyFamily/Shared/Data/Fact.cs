using System;
using FTM.Shared;

namespace MyFamily.Shared.Data
{
    /// <summary>
    /// The kinds of fact the library asks for by id.
    /// </summary>
    public enum FactTypeID
    {
        Name,
        UnionType,
    }

    /// <summary>
    /// A fact type known by its id.
    /// </summary>
    public class FactTypeData : IFactType
    {
        public FactTypeData(FactTypeID id)
        {
            ID = id;
        }

        public FactTypeID ID { get; }

        public FactTypeInfo Info => ID == FactTypeID.UnionType ? FactTypeInfo.RelationshipOwned : FactTypeInfo.None;

        public string Label => ID == FactTypeID.UnionType ? "Union type" : "Name";

        public string SentenceFormat => "";
    }

    /// <summary>
    /// What a fact records: its type and date.
    /// </summary>
    public class FactData
    {
        public FactData(FactTypeData type)
        {
            Type = type;
        }

        public FactTypeData Type { get; }

        public FactDate Date { get; set; }
    }

    /// <summary>
    /// A fact of an owner (person or relationship) that has none of this type yet; it has nothing
    /// to say, so its text is empty.
    /// </summary>
    public class Fact : IFact, IOwned
    {
        private readonly FactData _record;

        public Fact(object owner, FactData record)
        {
            Owner = owner;
            _record = record;
        }

        public object Owner { get; }

        public int ID => 0;

        public IFactType Type => _record.Type;

        public FactDate Date => _record.Date;

        public string ToString(string format, IFormatProvider formatProvider) => "";

        public override string ToString() => "";
    }

    /// <summary>
    /// An event of history, shown beside the facts of the same time.
    /// </summary>
    public class HistoricalFact : IFact
    {
        public HistoricalFact(string title, FactDate date)
        {
            Title = title;
            Date = date;
        }

        public string Title { get; }

        public int ID => 0;

        /// <summary>
        /// A historical fact has no fact type.
        /// </summary>
        public IFactType Type => null;

        public FactDate Date { get; }

        public string ToString(string format, IFormatProvider formatProvider) => Title;

        public override string ToString() => Title;
    }
}

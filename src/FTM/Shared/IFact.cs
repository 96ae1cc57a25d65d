using System;
using MyFamily.Shared;

namespace FTM.Shared
{
    /// <summary>
    /// A fact (event or attribute) of a person or relationship; formatted by the host's fact
    /// formats.
    /// </summary>
    public interface IFact : IFormattable
    {
        int ID { get; }

        IFactType Type { get; }

        /// <summary>
        /// The fact's date, or null.
        /// </summary>
        FactDate Date { get; }
    }

    /// <summary>
    /// The kind of a fact, such as Birth or Marriage.
    /// </summary>
    public interface IFactType
    {
        FactTypeInfo Info { get; }

        string Label { get; }

        /// <summary>
        /// The format that writes a fact of this type as a sentence.
        /// </summary>
        string SentenceFormat { get; }
    }

    [Flags]
    public enum FactTypeInfo
    {
        None = 0,

        /// <summary>
        /// The fact belongs to a relationship rather than to a person.
        /// </summary>
        RelationshipOwned = 1,
    }
}

using System;
using System.Collections.Generic;
using MyFamily.Shared;
using MyFamily.Shared.Data;

namespace FTM.Shared
{
    /// <summary>
    /// A person of the host's family tree; formatted by the host's person formats.
    /// </summary>
    public interface IPerson : IFormattable
    {
        PersonID ID { get; }

        IFactList Facts { get; }

        /// <summary>
        /// The relationship of the person's preferred parents, or null.
        /// </summary>
        IRelationship GetPreferredParents();
    }

    /// <summary>
    /// The facts of a person or relationship.
    /// </summary>
    public interface IFactList
    {
        /// <summary>
        /// The preferred fact of the type, or null when there is none.
        /// </summary>
        IFact GetPreferred(FactTypeID type);
    }

    /// <summary>
    /// A child of a relationship.
    /// </summary>
    public interface IChild
    {
        IPerson Person { get; }
    }

    /// <summary>
    /// A record that cites sources.
    /// </summary>
    public interface ICitationContainer
    {
        ICitationList Citations { get; }
    }

    public interface ICitationList
    {
        IEnumerable<ICitation> GetAll();
    }
}

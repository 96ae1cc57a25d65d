using System.Collections.Generic;

namespace FTM.Shared
{
    /// <summary>
    /// A relationship (couple) of the host's family tree.
    /// </summary>
    public interface IRelationship
    {
        IFactList Facts { get; }

        /// <summary>
        /// The couple's children; sorted by birth when asked.
        /// </summary>
        IEnumerable<IChild> GetChildren(bool sortedByBirth);
    }
}

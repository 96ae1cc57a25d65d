using System.Collections.Generic;
using FTM.Shared;

namespace MyFamily.Shared.Interfaces
{
    /// <summary>
    /// The host's access to the open family tree.
    /// </summary>
    public interface IDataService
    {
        /// <summary>
        /// True when the tree may not be changed.
        /// </summary>
        bool IsReadOnly { get; }

        IRecordCollection<FactID, IFact> Facts { get; }

        IRecordCollection<PersonID, IPerson> People { get; }

        IRecordCollection<int, IRelationship> Relationships { get; }

        IRecordCollection<string, ICitation> Citations { get; }

        IRecordCollection<int, FTM.Data.INote> Notes { get; }

        /// <summary>
        /// Whether the record is still part of the tree.
        /// </summary>
        bool Exists(object record);

        /// <summary>
        /// The tree's category names of the type: the live list, which callers change in place.
        /// </summary>
        IList<string> GetCategories(CategoryType type);

        /// <summary>
        /// The id of the named category, or null when there is none.
        /// </summary>
        int? GetCategoryId(CategoryType type, string name);
    }

    /// <summary>
    /// What a category list sorts: media, or research tasks by location.
    /// </summary>
    public enum CategoryType
    {
        Media,
        Location,
    }

    /// <summary>
    /// Records of one kind in the tree, by id.
    /// </summary>
    public interface IRecordCollection<TKey, T>
    {
        /// <summary>
        /// The record with the id, or null.
        /// </summary>
        T Get(TKey id);
    }
}

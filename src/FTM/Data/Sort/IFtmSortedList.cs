using FTM.Shared;

namespace FTM.Data.Sort
{
    /// <summary>
    /// A sorted list of the host's records.
    /// </summary>
    public interface IFtmSortedList<T>
    {
        bool IsDisposed { get; }
    }

    /// <summary>
    /// The host's sorted list of people.
    /// </summary>
    public interface IFtmPersonSortedList : IFtmSortedList<IPerson>
    {
        /// <summary>
        /// Gets the index of the first person whose name starts with the given name, or -1.
        /// </summary>
        int FindFirstIndexAmongName(string name, bool isUseReversedName);
    }
}

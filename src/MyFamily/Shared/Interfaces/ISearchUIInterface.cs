namespace MyFamily.Shared.Interfaces
{
    /// <summary>
    /// The user interface that a person search reports to.
    /// </summary>
    public interface ISearchUIInterface
    {
        void BeginSearch();

        void EndSearch();

        void SearchResult(int index);
    }
}

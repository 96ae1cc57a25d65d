namespace MyFamily.Shared.Data
{
    /// <summary>
    /// A historical record found by a search.
    /// </summary>
    public class Record
    {
    }
}

namespace Sync.ATM3.FMP.Model
{
    /// <summary>
    /// The result of a person search.
    /// </summary>
    public class FMPSearchResponse
    {
    }
}

namespace Sync.ATM3.Model
{
    /// <summary>
    /// The person that a fetched record names.
    /// </summary>
    public class GetPersonResponse
    {
    }
}

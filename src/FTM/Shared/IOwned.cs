namespace FTM.Shared
{
    /// <summary>
    /// A record that belongs to another record, such as a fact to its person.
    /// </summary>
    public interface IOwned
    {
        object Owner { get; }
    }
}

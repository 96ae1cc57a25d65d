namespace MyFamily.Shared.DataContract
{
    /// <summary>
    /// The family data that a person belongs to.
    /// </summary>
    public class Container
    {
    }
}

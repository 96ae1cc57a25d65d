namespace FTM.Shared
{
    /// <summary>
    /// A place of the host's family tree.
    /// </summary>
    public interface IPlace
    {
    }
}

namespace FTM.Shared.Interfaces
{
    /// <summary>
    /// Progress of a two-level operation, such as a tree export.
    /// </summary>
    public interface ICustomDoubleProgress
    {
    }
}

namespace FTM.Shared
{
    /// <summary>
    /// A source citation of the host's family tree; its text is its ToString (plain text or RTF).
    /// </summary>
    public interface ICitation
    {
        int ID { get; }
    }
}

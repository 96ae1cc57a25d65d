namespace FTM.Data
{
    /// <summary>
    /// A note stored with a record of the host's family tree.
    /// </summary>
    public interface INote
    {
        NoteType Type { get; }

        /// <summary>
        /// The note as RTF, or as plain text.
        /// </summary>
        string Text { get; set; }

        bool IsPrivate { get; set; }

        /// <summary>
        /// The record that holds the note.
        /// </summary>
        object Owner { get; }
    }

    public enum NoteType
    {
        General,
        Research,

        /// <summary>
        /// A general note of an older format; it is shown and edited as the general note.
        /// </summary>
        GeneralObsolete,
    }
}

namespace FTM.Data
{
    /// <summary>
    /// What a new note is created with.
    /// </summary>
    public class NoteData
    {
        public NoteData(NoteType type, string text, bool isPrivate)
        {
            Type = type;
            Text = text;
            IsPrivate = isPrivate;
        }

        public NoteType Type { get; }

        public string Text { get; }

        public bool IsPrivate { get; }
    }
}
